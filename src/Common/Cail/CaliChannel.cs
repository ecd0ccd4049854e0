namespace Common.Cail
{
    /// <summary>
    /// One channel of a calibration box of the old stack. Each box holds eight channels, so the
    /// device-wide (real) index gives the box.
    /// </summary>
    public class CaliChannel
    {
        /// <summary>
        /// Channels on one box.
        /// </summary>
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

        /// <summary>
        /// Type of the device.
        /// </summary>
        public DevType.type DevType { get; }

        /// <summary>
        /// ID of the device.
        /// </summary>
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

        /// <summary>
        /// The channel's box.
        /// </summary>
        public CailBox Box { get; set; }

        /// <summary>
        /// True while the channel is occupied by a calibration.
        /// </summary>
        public bool IsOccupy { get; set; }
    }
}
