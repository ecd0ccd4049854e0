namespace Common.Cail
{
    /// <summary>
    /// One channel of a calibration box of the old stack. Each box holds eight channels, so the
    /// device-wide (real) index gives the box.
    /// </summary>
    public class CaliChannel
    {
        private const int ChannelsPerBox = 8;

        /// <param name="devType">type of the device</param>
        /// <param name="devID">ID of the device</param>
        /// <param name="realIndex">0-based index of the channel over the whole device</param>
        public CaliChannel(DevType.type devType, ushort devID, int realIndex)
        {
            DevType = devType;
            DevID = devID;
            xwjIndex = realIndex / ChannelsPerBox;
        }

        public DevType.type DevType { get; }

        public ushort DevID { get; }

        /// <summary>
        /// 0-based index of the channel's box.
        /// </summary>
        public int xwjIndex { get; }

        /// <summary>
        /// 1-based ID of the channel's box.
        /// </summary>
        public int XwjID
        {
            get { return xwjIndex + 1; }
        }

        public CailBox Box { get; set; }

        public bool IsOccupy { get; set; }
    }
}
