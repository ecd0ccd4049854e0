namespace Common.Resource
{
    /// <summary>
    /// Texts of the bus-index checks.
    /// </summary>
    public static class Resource2
    {
        /// <summary>
        /// {0}: the channels; {1}: CAN bus indices the step needs.
        /// </summary>
        public static string ChlBusIndexMapLessStep
        {
            get { return ResourceText.Pick("通道{0}映射的CAN总线序号数少于工步需要的{1}个", "Channels {0} map fewer CAN bus indices than the {1} the step needs"); }
        }

        /// <summary>
        /// {0}: the channels; {1}: RS485 bus indices the step needs.
        /// </summary>
        public static string ChlBusIndexMapLessStepRs485
        {
            get { return ResourceText.Pick("通道{0}映射的RS485总线序号数少于工步需要的{1}个", "Channels {0} map fewer RS485 bus indices than the {1} the step needs"); }
        }

        /// <summary>
        /// {0}: the channel; {1}: aux CAN bus indices that its own map also uses.
        /// </summary>
        public static string ChlDbcAuxBusIndexRepeat
        {
            get { return ResourceText.Pick("通道{0}的辅助通道CAN总线序号{1}与主通道总线序号重复", "Channel {0}: aux-channel CAN bus indices {1} repeat the channel's own bus indices"); }
        }
    }
}
