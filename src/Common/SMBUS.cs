namespace Common
{
    /// <summary>
    /// SMBus data of a channel's test; a new test starts with an empty one.
    /// </summary>
    public class SMBUS
    {
    }
}
