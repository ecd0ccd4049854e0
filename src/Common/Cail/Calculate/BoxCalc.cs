namespace Common.Cail.Calculate
{
    /// <summary>
    /// What kind of fixture an old-stack box is.
    /// </summary>
    public static class BoxCalc
    {
        /// <summary>
        /// True for voltage-regulating and other check fixtures, which keep one shunt per range.
        /// </summary>
        public static bool IsCheckTool(CailBox box)
        {
            return box.RangeType == CailEnum.eToolRangeType.CheckTool;
        }

        /// <summary>
        /// True for multi-range fixtures, which keep one shunt per channel and range.
        /// </summary>
        public static bool IsMultRangeTool(CailBox box)
        {
            return box.RangeType == CailEnum.eToolRangeType.MultiRangeTool;
        }
    }
}
