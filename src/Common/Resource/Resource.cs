namespace Common.Resource
{
    /// <summary>
    /// Texts of the start checks.
    /// </summary>
    public static class Resource
    {
        /// <summary>
        /// The step reads DBCs on aux channels, but no aux CAN map is set.
        /// </summary>
        public static string StepExistDbcAux
        {
            get { return ResourceText.Pick("工步含辅助通道DBC，但未设置辅助通道CAN通讯采样点映射", "The step reads DBCs on aux channels, but no aux-channel CAN sampling map is set"); }
        }

        /// <summary>
        /// Follows a channel key: the channel does not exist.
        /// </summary>
        public static string chlNotExit
        {
            get { return ResourceText.Pick("通道不存在", " : channel does not exist"); }
        }
    }
}
