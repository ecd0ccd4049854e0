namespace Common
{
    /// <summary>
    /// Protection settings a step program carries for its whole run.
    /// </summary>
    public class StepGlobalPrt
    {
        /// <summary>
        /// Adapter data the channel records during the run.
        /// </summary>
        public AdapterRtDf AdapterRtDf { get; set; }
    }
}
