namespace Common.NewCali
{
    /// <summary>
    /// What the occupancy reply sets on a calibration channel.
    /// </summary>
    public class CaliXwjChannel
    {
        public bool IsOccupy { get; set; }
    }

    /// <summary>
    /// One channel of a calibration box of the new stack. Each box holds eight channels.
    /// </summary>
    public class CaliChannel : CaliXwjChannel
    {
        private const int ChannelsPerBox = 8;

        /// <param name="box">the channel's box</param>
        /// <param name="realIndex">0-based index of the channel over the whole device</param>
        public CaliChannel(CaliXwjBox box, int realIndex)
        {
            XwjID = box.XwjID;
            ChlID = realIndex % ChannelsPerBox + 1;
        }

        /// <summary>
        /// 1-based ID of the channel's box.
        /// </summary>
        public int XwjID { get; }

        /// <summary>
        /// 1-based channel on its box.
        /// </summary>
        public int ChlID { get; }
    }
}
