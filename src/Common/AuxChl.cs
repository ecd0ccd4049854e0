namespace Common
{
    /// <summary>
    /// One aux channel (temperature, voltage, ... sensor) attached to a main channel.
    /// </summary>
    public class AuxChl : ChlBase
    {
        #region Identity

        public DevType.type DevType { get; set; }

        public ushort DevID { get; set; }

        /// <summary>
        /// Unit (XWJ) of the channel; 0 on Plus devices.
        /// </summary>
        public byte UnitID { get; set; }

        /// <summary>
        /// Main channel the aux channel belongs to.
        /// </summary>
        public int ChlID { get; set; }

        /// <summary>
        /// Number of the aux channel under its main channel.
        /// </summary>
        public int AuxID { get; set; }

        /// <summary>
        /// 0-based index among the real channels of the device.
        /// </summary>
        public int RealChlID { get; set; }

        /// <summary>
        /// Sensor type within the data type (Plus).
        /// </summary>
        public uint TypeID { get; set; }

        /// <summary>
        /// 1-based number among the main channel's aux channels of the same ChlType (Plus).
        /// </summary>
        public int PlusAuxMap { get; set; }

        #endregion

        #region Ranges

        public uint VoltRange { get; set; }

        public uint TempRange { get; set; }

        public uint IrRange { get; set; }

        #endregion

        #region Readings

        /// <summary>
        /// Kind of the real-time row.
        /// </summary>
        public byte DataFlag { get; set; }

        public uint CycleID { get; set; }

        public short StepID { get; set; }

        public byte StepType { get; set; }

        /// <summary>
        /// Raw work state.
        /// </summary>
        public uint WorkType { get; set; }

        /// <summary>
        /// Run time of the current step.
        /// </summary>
        public double TestTime { get; set; }

        /// <summary>
        /// Run time of the whole test.
        /// </summary>
        public double TotalTime { get; set; }

        public double Volt { get; set; }

        public double Curr { get; set; }

        public short Temp { get; set; }

        public short IR { get; set; }

        public double CCap { get; set; }

        public double DCap { get; set; }

        public double CEng { get; set; }

        public double DEng { get; set; }

        /// <summary>
        /// Reading of a Plus aux channel.
        /// </summary>
        public double Value { get; set; }

        public float CurrStepRange { get; set; }

        /// <summary>
        /// Protection code; 0 when no protection stopped the channel.
        /// </summary>
        public uint PrtCode { get; set; }

        /// <summary>
        /// Sequence number of the latest data record.
        /// </summary>
        public uint NewSeqID { get; set; }

        /// <summary>
        /// Sequence number of the record the device is writing.
        /// </summary>
        public uint CurrSeqID { get; set; }

        public double TotalCap { get; set; }

        public double TotalEng { get; set; }

        public float VoltF { get; set; }

        public float CurrF { get; set; }

        public float CCapF { get; set; }

        public float DCapF { get; set; }

        public double CEngF { get; set; }

        public double DEngF { get; set; }

        public float CurrStepRangeF { get; set; }

        #endregion
    }
}
