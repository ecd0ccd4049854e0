namespace Common
{
    /// <summary>
    /// The labels a channel is started with.
    /// </summary>
    public class BarcodeDefine
    {
        /// <summary>
        /// Device type.
        /// </summary>
        public byte DevType { get; set; }

        /// <summary>
        /// Device ID.
        /// </summary>
        public ushort DevID { get; set; }

        /// <summary>
        /// Unit of the channel.
        /// </summary>
        public byte UnitID { get; set; }

        /// <summary>
        /// The channel.
        /// </summary>
        public int ChlID { get; set; }

        /// <summary>
        /// Battery barcode.
        /// </summary>
        public string Barcode { get; set; } = string.Empty;

        /// <summary>
        /// Start remark.
        /// </summary>
        public string Remark { get; set; } = string.Empty;

        /// <summary>
        /// Barcode for the BDMS.
        /// </summary>
        public string BdmsBarcode { get; set; } = string.Empty;

        /// <summary>
        /// Battery mass as typed.
        /// </summary>
        public string BatteryMass { get; set; } = string.Empty;
    }
}
