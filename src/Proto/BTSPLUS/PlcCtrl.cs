using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSPLUS
{
    /// <summary>What a PLC control request does.</summary>
    public enum TPlcCtrlType
    {
        PLC_TYPE_CTRL_SEND_ACTUAL_PRESSURE = 1,

        /// <summary>Send the pressure judgement (results in ByteValues).</summary>
        PLC_TYPE_CTRL_SEND_JUDGMENT_PRESSURE = 2,

        PLC_TYPE_CTRL_SEND_ACTUAL_TEMPERATURE = 3,

        /// <summary>Send the put (work finished) state.</summary>
        PLC_TYPE_CTRL_SEND_PUT_STATUS = 4,

        /// <summary>Open (Process 1) or close (0) the bed.</summary>
        PLC_TYPE_CTRL_OPEN_CLOSE_BED = 5,

        PLC_TYPE_CTRL_SEND_PRESET_PRESSURE = 6,

        PLC_TYPE_CTRL_SEND_PRESET_TEMPERATURE = 7,

        /// <summary>Send the preset values (in FloatValues).</summary>
        PLC_TYPE_CTRL_SEND_PRESET_VALUE = 8,

        /// <summary>High vacuum on (Process 1) or off.</summary>
        PLC_TYPE_CTRL_BON_HIGH_VACUOUM = 9,

        /// <summary>Low vacuum on (Process 1) or off.</summary>
        PLC_TYPE_CTRL_BON_LOW_VACUOUM = 10,

        /// <summary>Positive pressure on (Process 1) or off.</summary>
        PLC_TYPE_CTRL_POSITIVE_PRESS = 11,

        /// <summary>
        /// Bed pressure control 1; control n is this value + n - 1, so it stays the last named
        /// value.
        /// </summary>
        PLC_TYPE_CTRL_BED_PRESS1 = 12,
    }

    /// <summary>Layout of a formation result.</summary>
    public enum TPlcResultType
    {
        /// <summary>N112 layout (TProtoPlcResult_N112).</summary>
        PLC_TYPE_RESULT_N112 = 1,
    }

    /// <summary>Request PLC_CTRL: one control of the press bed.</summary>
    public sealed class TPacketPlcCtrl
        : GeneratedMessage<TPacketPlcCtrl, TPacketPlcCtrl.Builder>, ProtoInterface
    {
        private TPlcCtrlType _ctrlType;
        private uint _process;
        private readonly PopsicleList<uint> _level = new PopsicleList<uint>();
        private readonly PopsicleList<float> _floatValues = new PopsicleList<float>();
        private ByteString _byteValues = ByteString.Empty;

        /// <summary>What to do.</summary>
        public TPlcCtrlType CtrlType => _ctrlType;

        /// <summary>Value of the control (on/off, a result, ...).</summary>
        public uint Process => _process;

        /// <summary>Fixture levels it applies to.</summary>
        public IList<uint> LevelList => _level;

        protected override void Fields(FieldWalker w)
        {
            w.Enum(1, ref _ctrlType);
            w.UInt32(2, ref _process);
            w.UInt32(3, _level);
            w.Float(4, _floatValues);
            w.Bytes(5, ref _byteValues);
        }

        public sealed class Builder : GeneratedBuilder<TPacketPlcCtrl, Builder>
        {
            /// <summary>What to do.</summary>
            public TPlcCtrlType CtrlType
            {
                get { return Peek().CtrlType; }
                set { Set(1, ref Edit()._ctrlType, value); }
            }

            /// <summary>Value of the control (on/off, a result, ...).</summary>
            public uint Process
            {
                get { return Peek().Process; }
                set { Set(2, ref Edit()._process, value); }
            }

            public Builder AddLevel(uint value)
            {
                return Add(Edit()._level, value);
            }

            public Builder AddRangeFloatValues(IEnumerable<float> values)
            {
                return AddRange(Edit()._floatValues, values);
            }

            /// <summary>Per-battery results, four bytes (int, little-endian) each.</summary>
            public Builder SetByteValues(ByteString value)
            {
                return Set(5, ref Edit()._byteValues, value);
            }
        }
    }

    /// <summary>Formation result of one level, N112 layout.</summary>
    public sealed class TProtoPlcResult_N112
        : GeneratedMessage<TProtoPlcResult_N112, TProtoPlcResult_N112.Builder>
    {
        private uint _levelNo;
        private uint _allNG;
        private ByteString _result = ByteString.Empty;

        /// <summary>Fixture level.</summary>
        public uint LevelNo => _levelNo;

        /// <summary>1 if every battery of the level failed.</summary>
        public uint AllNG => _allNG;

        /// <summary>The results, four bytes each.</summary>
        public ByteString Result => _result;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _levelNo);
            w.UInt32(2, ref _allNG);
            w.Bytes(3, ref _result);
        }

        public sealed class Builder : GeneratedBuilder<TProtoPlcResult_N112, Builder>
        {
            /// <summary>Fixture level.</summary>
            public uint LevelNo
            {
                get { return Peek().LevelNo; }
                set { Set(1, ref Edit()._levelNo, value); }
            }

            /// <summary>1 if every battery of the level failed.</summary>
            public uint AllNG
            {
                get { return Peek().AllNG; }
                set { Set(2, ref Edit()._allNG, value); }
            }

            /// <summary>Per-battery results.</summary>
            public Builder SetResult(ByteString value)
            {
                return Set(3, ref Edit()._result, value);
            }
        }
    }

    /// <summary>Request PLC_RESULT: formation results for the press bed.</summary>
    public sealed class TPacketPlcFormatResult
        : GeneratedMessage<TPacketPlcFormatResult, TPacketPlcFormatResult.Builder>, ProtoInterface
    {
        private TProtoPlcResult_N112 _n112Result;
        private uint _plcType;

        public TProtoPlcResult_N112 N112Result => _n112Result ?? TProtoPlcResult_N112.DefaultInstance;

        /// <summary>Layout of the result (a TPlcResultType value).</summary>
        public uint PlcType => _plcType;

        protected override void Fields(FieldWalker w)
        {
            w.Message(1, ref _n112Result);
            w.UInt32(2, ref _plcType);
        }

        public sealed class Builder : GeneratedBuilder<TPacketPlcFormatResult, Builder>
        {
            public Builder SetN112Result(TProtoPlcResult_N112.Builder builder)
            {
                return Set(1, ref Edit()._n112Result, builder.Build());
            }

            /// <summary>Layout of the result (a TPlcResultType value).</summary>
            public uint PlcType
            {
                get { return Peek().PlcType; }
                set { Set(2, ref Edit()._plcType, value); }
            }
        }
    }
}
