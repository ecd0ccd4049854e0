using System.Collections.Generic;
using NetworkBase;

namespace Common
{
    /// <summary>
    /// Global protection of a device. The text settings hold base-unit numbers (V, degree
    /// Celsius, kPa, s); blank means not set.
    /// </summary>
    public class SysGlobalPrt
    {
        public string FireTempH { get; set; } = string.Empty;

        public string FireTempL { get; set; } = string.Empty;

        /// <summary>
        /// Fixture fault voltage, upper limit.
        /// </summary>
        public string FixErrVoltH { get; set; } = string.Empty;

        /// <summary>
        /// Fixture fault voltage, lower limit.
        /// </summary>
        public string FixErrVoltL { get; set; } = string.Empty;

        /// <summary>
        /// Fixture fault aux voltage, upper limit.
        /// </summary>
        public string FixErrAuxVoltH { get; set; } = string.Empty;

        /// <summary>
        /// Fixture fault aux voltage, lower limit.
        /// </summary>
        public string FixErrAuxVoltL { get; set; } = string.Empty;

        /// <summary>
        /// Air release, first pressure.
        /// </summary>
        public string ReleaseP1 { get; set; } = string.Empty;

        /// <summary>
        /// Air release, second pressure.
        /// </summary>
        public string ReleaseP2 { get; set; } = string.Empty;

        /// <summary>
        /// Air release, first time-out.
        /// </summary>
        public string ReleaseT1 { get; set; } = string.Empty;

        /// <summary>
        /// Air release, second time-out.
        /// </summary>
        public string ReleaseT2 { get; set; } = string.Empty;

        /// <summary>
        /// Idle check pressure.
        /// </summary>
        public string PressCheckCnd { get; set; } = string.Empty;

        /// <summary>
        /// Idle check voltage, lower limit.
        /// </summary>
        public string PressCheckVoltL { get; set; } = string.Empty;

        /// <summary>
        /// Time-out of the link to the unit.
        /// </summary>
        public string CommunicateErrTime { get; set; } = string.Empty;

        public string FanOpenTime { get; set; } = string.Empty;

        public string FanCloseTime { get; set; } = string.Empty;


        /// <summary>
        /// Zero-current record time; 0 for not set.
        /// </summary>
        public byte ZeroRecord { get; set; }

        /// <summary>
        /// Protect at a step change when a fan fails.
        /// </summary>
        public byte PrtWhenPanErr { get; set; }

        /// <summary>
        /// Count step time only once the unit's data has arrived after a step change.
        /// </summary>
        public bool IsRevDataAddTime { get; set; }

        /// <summary>
        /// Sample late in constant-current steps.
        /// </summary>
        public bool IsCCDelaySampling { get; set; }

        /// <summary>
        /// The protection also applies when the server is not on this computer.
        /// </summary>
        public bool RemoteServer { get; set; }

        /// <summary>
        /// Appends the binary form for a classic device: each text setting as a set flag and a
        /// float in its wire unit, then the two byte settings, and for devices of type 26 and up
        /// the two later flags.
        /// </summary>
        public void Encode(List<byte> buf, Device dev)
        {
            bool extended = (int)dev.DevType >= 26;
            buf.AddRange(EncodedBlock.Write(io =>
            {
                Setting(io, FireTempH, Unit.UnitIndex.温度);
                Setting(io, FireTempL, Unit.UnitIndex.温度);
                Setting(io, FixErrVoltH, Unit.UnitIndex.电压);
                Setting(io, FixErrVoltL, Unit.UnitIndex.电压);
                Setting(io, FixErrAuxVoltH, Unit.UnitIndex.电压);
                Setting(io, FixErrAuxVoltL, Unit.UnitIndex.电压);
                Setting(io, ReleaseP1, Unit.UnitIndex.气压);
                Setting(io, ReleaseP2, Unit.UnitIndex.气压);
                Setting(io, ReleaseT1, Unit.UnitIndex.时间);
                Setting(io, ReleaseT2, Unit.UnitIndex.时间);
                Setting(io, PressCheckCnd, Unit.UnitIndex.压力);
                Setting(io, PressCheckVoltL, Unit.UnitIndex.电压);
                Setting(io, CommunicateErrTime, Unit.UnitIndex.时间);
                Setting(io, FanOpenTime, Unit.UnitIndex.时长);
                Setting(io, FanCloseTime, Unit.UnitIndex.时长);
                byte zeroRecord = ZeroRecord;
                byte prtWhenPanErr = PrtWhenPanErr;
                io.U8(ref zeroRecord);
                io.U8(ref prtWhenPanErr);
                if (extended)
                {
                    bool revDataAddTime = IsRevDataAddTime;
                    bool ccDelaySampling = IsCCDelaySampling;
                    io.Bool(ref revDataAddTime);
                    io.Bool(ref ccDelaySampling);
                }
            }));
        }

        private static void Setting(PacketIO io, string text, Unit.UnitIndex unit)
        {
            bool isSet = !string.IsNullOrWhiteSpace(text);
            float value = isSet ? (float)text.ToDisplayValue(unit) : 0;
            io.Bool(ref isSet);
            io.F32(ref value);
        }
    }
}
