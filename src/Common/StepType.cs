namespace Common
{
    /// <summary>
    /// Step types of a step file.
    /// </summary>
    public class StepType
    {
        /// <summary>
        /// Step type code as the device reports it in real-time data; only cast from numbers.
        /// </summary>
        public enum type
        {
        }
    }
}
