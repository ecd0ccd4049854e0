/*
 * Messages for device-control requests and their replies: setting the device ID, restarting the
 * main unit, lighting channel indicators, setting or resetting alarms and setting the clock. Each
 * message lists its wire fields by number in Fields. Its Builder exposes the same fields: getters
 * read through Peek(), and setters write through Edit() and pass Set the same field number. The
 * replies declare no fields. TProtoLightenOne and TProtoVWResetOne are not ProtoInterface and only
 * appear as repeated entries inside TPacketLighten and TPacketVoiceWarmReset.
 */
using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSPLUS
{
    /// <summary>Request SET_DEVICEID: gives the device a new ID.</summary>
    public sealed class TPacketSetDevID
        : GeneratedMessage<TPacketSetDevID, TPacketSetDevID.Builder>, ProtoInterface
    {
        /// <summary>
        /// Holds 0 as a uint until a builder sets it.
        /// </summary>
        private uint _newDevID;

        public uint NewDevID => _newDevID;

        /// <summary>
        /// The number 1 here and the 1 passed to Set in the builder name the same field, so
        /// changing one means changing the other.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _newDevID);
        }

        public sealed class Builder : GeneratedBuilder<TPacketSetDevID, Builder>
        {
            public uint NewDevID
            {
                // The getter goes through the NewDevID property of the message Peek returns, and
                // the setter writes _newDevID of the message Edit returns, so both sides touch the
                // same backing field.
                get { return Peek().NewDevID; }
                set { Set(1, ref Edit()._newDevID, value); }
            }
        }
    }

    /// <summary>Reply RESP_SET_DEVICEID.</summary>
    public sealed class TRespSetDevID
        : GeneratedMessage<TRespSetDevID, TRespSetDevID.Builder>, ProtoInterface
    {
        /// <summary>
        /// No fields and an empty builder, so the message body holds nothing beyond its type.
        /// </summary>
        public sealed class Builder : GeneratedBuilder<TRespSetDevID, Builder>
        {
        }
    }

    /// <summary>Request RESTART_ZWJ: restarts the main unit named in the header.</summary>
    public sealed class TPacketRestart
        : GeneratedMessage<TPacketRestart, TPacketRestart.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TPacketRestart, Builder>
        {
        }
    }

    /// <summary>Reply RESP_RESTART_ZWJ.</summary>
    public sealed class TRespRestart
        : GeneratedMessage<TRespRestart, TRespRestart.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TRespRestart, Builder>
        {
        }
    }

    /// <summary>Indicator of one channel.</summary>
    public sealed class TProtoLightenOne
        : GeneratedMessage<TProtoLightenOne, TProtoLightenOne.Builder>
    {
        /// <summary>
        /// Unlike the requests in this file this type is not a ProtoInterface; here it only travels
        /// as an entry of TPacketLighten.LightList.
        /// </summary>
        private uint _chNo;
        private uint _state;

        public uint ChNo => _chNo;

        /// <summary>1 lights it, 0 turns it off.</summary>
        public uint State => _state;

        /// <summary>
        /// Field 1 is the channel and field 2 the state, so an entry with ChNo 3 and State 1 lights
        /// the indicator of channel 3.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _chNo);
            w.UInt32(2, ref _state);
        }

        public sealed class Builder : GeneratedBuilder<TProtoLightenOne, Builder>
        {
            public uint ChNo
            {
                get { return Peek().ChNo; }
                set { Set(1, ref Edit()._chNo, value); }
            }

            /// <summary>1 lights it, 0 turns it off.</summary>
            public uint State
            {
                get { return Peek().State; }
                set { Set(2, ref Edit()._state, value); }
            }
        }
    }

    /// <summary>Request LIGHT: lights or darkens channel indicators.</summary>
    public sealed class TPacketLighten
        : GeneratedMessage<TPacketLighten, TPacketLighten.Builder>, ProtoInterface
    {
        /// <summary>
        /// Readonly and created with the message, so LightList is never null; an empty list writes
        /// no occurrences of field 1.
        /// </summary>
        private readonly PopsicleList<TProtoLightenOne> _light = new PopsicleList<TProtoLightenOne>();

        /// <summary>One entry per channel.</summary>
        public IList<TProtoLightenOne> LightList => _light;

        protected override void Fields(FieldWalker w)
        {
            // Repeated message field: each TProtoLightenOne in the list becomes one occurrence of
            // field 1, in list order.
            w.Message(1, _light);
        }

        public sealed class Builder : GeneratedBuilder<TPacketLighten, Builder>
        {
            /// <summary>One entry per channel.</summary>
            public IList<TProtoLightenOne> LightList => Edit()._light;
        }
    }

    /// <summary>Reply RESP_LIGHT.</summary>
    public sealed class TRespLighten
        : GeneratedMessage<TRespLighten, TRespLighten.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TRespLighten, Builder>
        {
        }
    }

    /// <summary>Sound-and-light alarm of one channel.</summary>
    public sealed class TProtoVWResetOne
        : GeneratedMessage<TProtoVWResetOne, TProtoVWResetOne.Builder>
    {
        /// <summary>
        /// Same layout as TProtoLightenOne: the channel number and a state that 0 resets.
        /// </summary>
        private uint _chNo;
        private uint _state;

        public uint ChNo => _chNo;

        /// <summary>New state; 0 resets the alarm.</summary>
        public uint State => _state;

        /// <summary>
        /// Channel is field 1 and state is field 2, the numbers the builder setters use.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _chNo);
            w.UInt32(2, ref _state);
        }

        public sealed class Builder : GeneratedBuilder<TProtoVWResetOne, Builder>
        {
            public uint ChNo
            {
                get { return Peek().ChNo; }
                set { Set(1, ref Edit()._chNo, value); }
            }

            /// <summary>New state; 0 resets the alarm.</summary>
            public uint State
            {
                get { return Peek().State; }
                set { Set(2, ref Edit()._state, value); }
            }
        }
    }

    /// <summary>Request SET_ALARM: sets or resets sound-and-light alarms.</summary>
    public sealed class TPacketVoiceWarmReset
        : GeneratedMessage<TPacketVoiceWarmReset, TPacketVoiceWarmReset.Builder>, ProtoInterface
    {
        /// <summary>
        /// Readonly list of per-channel entries, so VWSetList is never null even when nothing has
        /// been added.
        /// </summary>
        private readonly PopsicleList<TProtoVWResetOne> _vwSet = new PopsicleList<TProtoVWResetOne>();

        /// <summary>One entry per channel.</summary>
        public IList<TProtoVWResetOne> VWSetList => _vwSet;

        protected override void Fields(FieldWalker w)
        {
            // Each TProtoVWResetOne is one occurrence of field 1, so one request can set some
            // channels and reset others.
            w.Message(1, _vwSet);
        }

        public sealed class Builder : GeneratedBuilder<TPacketVoiceWarmReset, Builder>
        {
            /// <summary>One entry per channel.</summary>
            public IList<TProtoVWResetOne> VWSetList => Edit()._vwSet;
        }
    }

    /// <summary>Reply RESP_SET_ALARM.</summary>
    public sealed class TRespVoiceWarmReset
        : GeneratedMessage<TRespVoiceWarmReset, TRespVoiceWarmReset.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TRespVoiceWarmReset, Builder>
        {
        }
    }

    /// <summary>Request SET_RTC: sets the clock of the device.</summary>
    public sealed class TPacketRtc
        : GeneratedMessage<TPacketRtc, TPacketRtc.Builder>, ProtoInterface
    {
        /// <summary>
        /// These four scalars are numbered 1 to 4 in Fields, in declaration order.
        /// </summary>
        private uint _processType;
        private uint _timeStamp;
        private uint _rtcType;
        /// <summary>
        /// Signed, unlike the other fields, so zones west of UTC fit: UTC+8 is 8, but UTC-5 is -5,
        /// which a uint could not hold.
        /// </summary>
        private int _timeZone;

        /// <summary>2 sets the clock.</summary>
        public uint ProcessType => _processType;

        /// <summary>Local time, in seconds since 1970.</summary>
        public uint TimeStamp => _timeStamp;

        /// <summary>Clock to set; 0 is the main unit.</summary>
        public uint RtcType => _rtcType;

        /// <summary>Time zone of the time stamp, in hours.</summary>
        public int TimeZone => _timeZone;

        /// <summary>
        /// TimeZone is written with Int32 rather than UInt32 so that a negative zone keeps its sign
        /// on the wire.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _processType);
            w.UInt32(2, ref _timeStamp);
            w.UInt32(3, ref _rtcType);
            w.Int32(4, ref _timeZone);
        }

        /// <summary>
        /// Each getter reads the public property of Peek(), and each setter passes Set the field
        /// number from Fields: ProcessType 1, TimeStamp 2, RtcType 3, TimeZone 4.
        /// </summary>
        public sealed class Builder : GeneratedBuilder<TPacketRtc, Builder>
        {
            /// <summary>2 sets the clock.</summary>
            public uint ProcessType
            {
                get { return Peek().ProcessType; }
                set { Set(1, ref Edit()._processType, value); }
            }

            /// <summary>Local time, in seconds since 1970.</summary>
            public uint TimeStamp
            {
                get { return Peek().TimeStamp; }
                set { Set(2, ref Edit()._timeStamp, value); }
            }

            /// <summary>Clock to set; 0 is the main unit.</summary>
            public uint RtcType
            {
                get { return Peek().RtcType; }
                set { Set(3, ref Edit()._rtcType, value); }
            }

            /// <summary>Time zone of the time stamp, in hours.</summary>
            public int TimeZone
            {
                get { return Peek().TimeZone; }
                set { Set(4, ref Edit()._timeZone, value); }
            }
        }
    }

    /// <summary>
    /// Reply to the clock request; like the other replies here it declares no fields and has an
    /// empty builder.
    /// </summary>
    public sealed class TRespRtc : GeneratedMessage<TRespRtc, TRespRtc.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TRespRtc, Builder>
        {
        }
    }
}
