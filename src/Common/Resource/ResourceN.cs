namespace Common.Resource
{
    /// <summary>
    /// Texts of the CAN sampling checks.
    /// </summary>
    public static class ResourceN
    {
        /// <summary>
        /// {0}: sampling points the step needs; {1}: the channel; {2}: points it maps.
        /// </summary>
        public static string StepCanSampling
        {
            get { return ResourceText.Pick("工步需要{0}个CAN通讯采样点，通道{1}只映射了{2}个", "The step needs {0} CAN sampling points, channel {1} maps only {2}"); }
        }
    }
}
