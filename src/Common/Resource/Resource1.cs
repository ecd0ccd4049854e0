namespace Common.Resource
{
    /// <summary>
    /// Texts of the adapter checks.
    /// </summary>
    public static class Resource1
    {
        /// <summary>
        /// {0}: the channels whose adapter map has another GUID than the step's adapter.
        /// </summary>
        public static string StepMapGUID
        {
            get { return ResourceText.Pick("通道{0}的转换器映射与工步的转换器配置不一致", "The adapter map of channels {0} does not belong to the step's adapter"); }
        }
    }
}
