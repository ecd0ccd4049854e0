namespace Common
{
    /// <summary>
    /// The labels a channel is started with.
    /// </summary>
    public class BarcodeDefine
    {
        public byte DevType { get; set; }

        public ushort DevID { get; set; }

        public byte UnitID { get; set; }

        public int ChlID { get; set; }

        public string Barcode { get; set; } = string.Empty;

        public string Remark { get; set; } = string.Empty;

        public string BdmsBarcode { get; set; } = string.Empty;

        /// <summary>
        /// Battery mass as typed.
        /// </summary>
        public string BatteryMass { get; set; } = string.Empty;
    }
}
