namespace Common
{
    /// <summary>
    /// One aux channel (temperature, voltage, ... sensor) attached to a main channel.
    /// </summary>
    public class AuxChl : ChlBase
    {
        #region Identity

        /// <summary>
        /// Type of the device the channel belongs to.
        /// </summary>
        public DevType.type DevType { get; set; }

        /// <summary>
        /// Number of the device.
        /// </summary>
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

        /// <summary>
        /// Voltage range of the channel.
        /// </summary>
        public uint VoltRange { get; set; }

        /// <summary>
        /// Temperature range.
        /// </summary>
        public uint TempRange { get; set; }

        /// <summary>
        /// Internal-resistance range.
        /// </summary>
        public uint IrRange { get; set; }

        #endregion

        #region Readings

        /// <summary>
        /// Kind of the real-time row.
        /// </summary>
        public byte DataFlag { get; set; }

        /// <summary>
        /// Cycle of the running step.
        /// </summary>
        public uint CycleID { get; set; }

        /// <summary>
        /// Number of the running step.
        /// </summary>
        public short StepID { get; set; }

        /// <summary>
        /// Type of the running step.
        /// </summary>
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

        /// <summary>
        /// Voltage.
        /// </summary>
        public double Volt { get; set; }

        /// <summary>
        /// Current.
        /// </summary>
        public double Curr { get; set; }

        /// <summary>
        /// Temperature.
        /// </summary>
        public short Temp { get; set; }

        /// <summary>
        /// Internal resistance.
        /// </summary>
        public short IR { get; set; }

        /// <summary>
        /// Charge capacity.
        /// </summary>
        public double CCap { get; set; }

        /// <summary>
        /// Discharge capacity.
        /// </summary>
        public double DCap { get; set; }

        /// <summary>
        /// Charge energy.
        /// </summary>
        public double CEng { get; set; }

        /// <summary>
        /// Discharge energy.
        /// </summary>
        public double DEng { get; set; }

        /// <summary>
        /// Reading of a Plus aux channel.
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// Current range of the running step.
        /// </summary>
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

        /// <summary>
        /// Capacity of the whole test.
        /// </summary>
        public double TotalCap { get; set; }

        /// <summary>
        /// Energy of the whole test.
        /// </summary>
        public double TotalEng { get; set; }

        /// <summary>
        /// Voltage (floating point).
        /// </summary>
        public float VoltF { get; set; }

        /// <summary>
        /// Current (floating point).
        /// </summary>
        public float CurrF { get; set; }

        /// <summary>
        /// Charge capacity (floating point).
        /// </summary>
        public float CCapF { get; set; }

        /// <summary>
        /// Discharge capacity (floating point).
        /// </summary>
        public float DCapF { get; set; }

        /// <summary>
        /// Charge energy (floating point).
        /// </summary>
        public double CEngF { get; set; }

        /// <summary>
        /// Discharge energy (floating point).
        /// </summary>
        public double DEngF { get; set; }

        /// <summary>
        /// Current range of the running step (floating point).
        /// </summary>
        public float CurrStepRangeF { get; set; }

        #endregion
    }
}
