namespace Common
{
    /// <summary>
    /// One signal an external adapter reads: the PLC it sits on, its level there and its index
    /// in the adapter's whole signal list.
    /// </summary>
    public class AdapterReadElement
    {
        public int PlcIndex { get; set; }

        /// <summary>
        /// Level on that PLC, counted from 1; 0 when it has none.
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// Index in the adapter's whole signal list.
        /// </summary>
        public int GloIndex { get; set; }

        public AdapterReadElement Clone()
        {
            return (AdapterReadElement)MemberwiseClone();
        }
    }
}
