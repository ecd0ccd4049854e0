/*
 * Defines the messages that send a device its global protection settings and return them as the
 * reply. TPacketGlobalPrt holds every threshold and time in a protobuf wrapper (FloatValue or
 * UInt32Value) or in a small nested message, so an absent setting is a null field, while a setting
 * of zero is a wrapper that holds 0. TRespGlobalPrt wraps one TPacketGlobalPrt. Each message lists
 * its fields to a FieldWalker in Fields. Each nested Builder reads through Peek() and writes
 * through Edit() with the same field number. A field's number appears in Fields, in its builder's
 * Set call and, where present, in its Has check, so changing it means changing all of them.
 */
using Google.ProtocolBuffers;
using google.protobuf;

namespace BTSPLUS
{
    /// <summary>Air-pressure release protection.</summary>
    public sealed class TReleaseAirPressureTimeOut
        : GeneratedMessage<TReleaseAirPressureTimeOut, TReleaseAirPressureTimeOut.Builder>
    {
        /// <summary>
        /// Field numbers 1 to 4 follow the declaration order of these fields, in Fields and in the
        /// builder setters alike. Each field stays 0 until the walker or a setter writes it.
        /// </summary>
        private float _p1;
        private float _p2;
        private uint _t1;
        private uint _t2;

        /// <summary>First pressure.</summary>
        public float P1 => _p1;

        /// <summary>Second pressure.</summary>
        public float P2 => _p2;

        /// <summary>First time.</summary>
        public uint T1 => _t1;

        /// <summary>Second time.</summary>
        public uint T2 => _t2;

        /// <summary>
        /// Hands each field to the walker by ref with its field number and wire type: P1 and P2 as
        /// floats 1 and 2, T1 and T2 as uint32 3 and 4. Passing by ref lets the walker assign the
        /// fields as well as read them.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.Float(1, ref _p1);
            w.Float(2, ref _p2);
            w.UInt32(3, ref _t1);
            w.UInt32(4, ref _t2);
        }

        /// <summary>
        /// Getters read the message returned by Peek(). Setters give Set the field number and a ref
        /// to the backing field of the message returned by Edit(). Each number must equal the one
        /// that Fields uses for that field.
        /// </summary>
        public sealed class Builder : GeneratedBuilder<TReleaseAirPressureTimeOut, Builder>
        {
            /// <summary>First pressure.</summary>
            public float P1
            {
                get { return Peek().P1; }
                // Field number 1 matches w.Float(1, ref _p1) in Fields. The other setters pair up
                // the same way: 2, 3 and 4.
                set { Set(1, ref Edit()._p1, value); }
            }

            /// <summary>Second pressure.</summary>
            public float P2
            {
                get { return Peek().P2; }
                set { Set(2, ref Edit()._p2, value); }
            }

            /// <summary>First time.</summary>
            public uint T1
            {
                get { return Peek().T1; }
                set { Set(3, ref Edit()._t1, value); }
            }

            /// <summary>Second time.</summary>
            public uint T2
            {
                get { return Peek().T2; }
                set { Set(4, ref Edit()._t2, value); }
            }
        }
    }

    /// <summary>Idle voltage check under pressure.</summary>
    public sealed class TIdleVoltPress : GeneratedMessage<TIdleVoltPress, TIdleVoltPress.Builder>
    {
        private float _press;
        private float _volt;

        /// <summary>Pressure condition.</summary>
        public float Press => _press;

        /// <summary>Lower voltage limit.</summary>
        public float Volt => _volt;

        /// <summary>
        /// Press is field 1 and Volt is field 2, both floats. The builder setters below use the
        /// same numbers.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.Float(1, ref _press);
            w.Float(2, ref _volt);
        }

        public sealed class Builder : GeneratedBuilder<TIdleVoltPress, Builder>
        {
            /// <summary>Pressure condition.</summary>
            public float Press
            {
                get { return Peek().Press; }
                set { Set(1, ref Edit()._press, value); }
            }

            /// <summary>Lower voltage limit.</summary>
            public float Volt
            {
                get { return Peek().Volt; }
                set { Set(2, ref Edit()._volt, value); }
            }
        }
    }

    /// <summary>Fan control times.</summary>
    public sealed class TProtoFanCtrl : GeneratedMessage<TProtoFanCtrl, TProtoFanCtrl.Builder>
    {
        private uint _openTime;
        private uint _closeTime;

        /// <summary>Time the fan stays on.</summary>
        public uint OpenTime => _openTime;

        /// <summary>Time the fan stays off.</summary>
        public uint CloseTime => _closeTime;

        /// <summary>
        /// OpenTime and CloseTime are uint32 fields 1 and 2, so neither time can be negative.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _openTime);
            w.UInt32(2, ref _closeTime);
        }

        public sealed class Builder : GeneratedBuilder<TProtoFanCtrl, Builder>
        {
            /// <summary>Time the fan stays on.</summary>
            public uint OpenTime
            {
                get { return Peek().OpenTime; }
                set { Set(1, ref Edit()._openTime, value); }
            }

            /// <summary>Time the fan stays off.</summary>
            public uint CloseTime
            {
                get { return Peek().CloseTime; }
                set { Set(2, ref Edit()._closeTime, value); }
            }
        }
    }

    /// <summary>
    /// Request SEND_GLOBAL_PRT: the global protection of a device; an absent field is not set. The
    /// reply carries it back.
    /// </summary>
    public sealed class TPacketGlobalPrt
        : GeneratedMessage<TPacketGlobalPrt, TPacketGlobalPrt.Builder>, ProtoInterface
    {
        /// <summary>
        /// Every setting field is null until a setter or the walker fills it. The public getters
        /// turn null into the type's DefaultInstance, so a caller never gets null and must use the
        /// matching Has property to tell an unsent setting from one sent as 0.
        /// </summary>
        private FloatValue _fireTempUpper;
        private FloatValue _fireTempLower;
        private FloatValue _fixErrVoltUpper;
        private FloatValue _fixErrVoltLower;
        /// <summary>
        /// Unlike the wrapper fields, this field and fields 8 and 9 are nested messages that group
        /// several plain scalars under one field number.
        /// </summary>
        private TReleaseAirPressureTimeOut _releaseAirPressureTimeOut;
        private FloatValue _fixErrAuxVoltUpper;
        private FloatValue _fixErrAuxVoltLower;
        private TIdleVoltPress _idleVoltPress;
        private TProtoFanCtrl _fanCtrl;
        /// <summary>
        /// Fields 10 to 15 wrap unsigned 32-bit values, so a time or flag of 0 can still be sent
        /// and seen as present.
        /// </summary>
        private UInt32Value _recordZeroTime;
        private UInt32Value _commAbnormalTimeout;
        private UInt32Value _stepSwitchProtWhenFanAbor;
        private UInt32Value _stepSwitchCountTimeWhenRecvXwjData;
        private UInt32Value _ccDelaySampling;
        private UInt32Value _processType;

        /// <summary>
        /// Returns FloatValue.DefaultInstance instead of null when field 1 was never set.
        /// </summary>
        public FloatValue FireTempUpper => _fireTempUpper ?? FloatValue.DefaultInstance;

        /// <summary>
        /// Checks field number 1, the number that Fields and the builder setter use for
        /// _fireTempUpper. Each Has property passes its own field's number, from 1 up to 14.
        /// </summary>
        public bool HasFireTempUpper => Has(1);

        public FloatValue FireTempLower => _fireTempLower ?? FloatValue.DefaultInstance;

        public bool HasFireTempLower => Has(2);

        public FloatValue FixErrVoltUpper => _fixErrVoltUpper ?? FloatValue.DefaultInstance;

        public bool HasFixErrVoltUpper => Has(3);

        public FloatValue FixErrVoltLower => _fixErrVoltLower ?? FloatValue.DefaultInstance;

        public bool HasFixErrVoltLower => Has(4);

        /// <summary>Air-pressure release protection.</summary>
        public TReleaseAirPressureTimeOut ReleaseAirPressureTimeOut => _releaseAirPressureTimeOut ?? TReleaseAirPressureTimeOut.DefaultInstance;

        /// <summary>
        /// Field 5 is the nested TReleaseAirPressureTimeOut. ReleaseAirPressureTimeOut returns that
        /// type's DefaultInstance when this property is false.
        /// </summary>
        public bool HasReleaseAirPressureTimeOut => Has(5);

        public FloatValue FixErrAuxVoltUpper => _fixErrAuxVoltUpper ?? FloatValue.DefaultInstance;

        public bool HasFixErrAuxVoltUpper => Has(6);

        public FloatValue FixErrAuxVoltLower => _fixErrAuxVoltLower ?? FloatValue.DefaultInstance;

        public bool HasFixErrAuxVoltLower => Has(7);

        /// <summary>Idle voltage check under pressure.</summary>
        public TIdleVoltPress IdleVoltPress => _idleVoltPress ?? TIdleVoltPress.DefaultInstance;

        public bool HasIdleVoltPress => Has(8);

        /// <summary>Fan control times.</summary>
        public TProtoFanCtrl FanCtrl => _fanCtrl ?? TProtoFanCtrl.DefaultInstance;

        public bool HasFanCtrl => Has(9);

        public UInt32Value RecordZeroTime => _recordZeroTime ?? UInt32Value.DefaultInstance;

        public bool HasRecordZeroTime => Has(10);

        /// <summary>Time-out of a broken link.</summary>
        public UInt32Value CommAbnormalTimeout => _commAbnormalTimeout ?? UInt32Value.DefaultInstance;

        /// <summary>
        /// Field 11. Check this before reading CommAbnormalTimeout, because an unsent time-out and
        /// one sent as 0 both return a wrapper.
        /// </summary>
        public bool HasCommAbnormalTimeout => Has(11);

        /// <summary>Protection on a fan fault at a step switch.</summary>
        public UInt32Value StepSwitchProtWhenFanAbor => _stepSwitchProtWhenFanAbor ?? UInt32Value.DefaultInstance;

        public bool HasStepSwitchProtWhenFanAbor => Has(12);

        /// <summary>1 if step time counts from the XWJ data.</summary>
        public UInt32Value StepSwitchCountTimeWhenRecvXwjData => _stepSwitchCountTimeWhenRecvXwjData ?? UInt32Value.DefaultInstance;

        public bool HasStepSwitchCountTimeWhenRecvXwjData => Has(13);

        /// <summary>1 if CC sampling is delayed.</summary>
        public UInt32Value CCDelaySampling => _ccDelaySampling ?? UInt32Value.DefaultInstance;

        public bool HasCCDelaySampling => Has(14);

        /// <summary>2 to apply the protection, 1 to only check it.</summary>
        public UInt32Value ProcessType => _processType ?? UInt32Value.DefaultInstance;

        /// <summary>
        /// Every entry goes through w.Message, including the thresholds that hold a single number,
        /// because each is a wrapper or a nested message. On the wire each present setting is its
        /// own embedded message and an unsent one is left out. The numbers run 1 to 15 in
        /// declaration order.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.Message(1, ref _fireTempUpper);
            w.Message(2, ref _fireTempLower);
            w.Message(3, ref _fixErrVoltUpper);
            w.Message(4, ref _fixErrVoltLower);
            w.Message(5, ref _releaseAirPressureTimeOut);
            w.Message(6, ref _fixErrAuxVoltUpper);
            w.Message(7, ref _fixErrAuxVoltLower);
            w.Message(8, ref _idleVoltPress);
            w.Message(9, ref _fanCtrl);
            w.Message(10, ref _recordZeroTime);
            w.Message(11, ref _commAbnormalTimeout);
            w.Message(12, ref _stepSwitchProtWhenFanAbor);
            w.Message(13, ref _stepSwitchCountTimeWhenRecvXwjData);
            w.Message(14, ref _ccDelaySampling);
            // Field 15 is ProcessType; per its summary, 2 applies the protection and 1 only checks
            // it.
            w.Message(15, ref _processType);
        }

        /// <summary>
        /// Assigning a property stores the given wrapper or nested message under its field number
        /// through Set. To send a zero threshold, assign a wrapper holding 0; it is a non-null
        /// message, unlike a field that was never assigned.
        /// </summary>
        public sealed class Builder : GeneratedBuilder<TPacketGlobalPrt, Builder>
        {
            public FloatValue FireTempUpper
            {
                get { return Peek().FireTempUpper; }
                // Uses field number 1, the number that HasFireTempUpper checks.
                set { Set(1, ref Edit()._fireTempUpper, value); }
            }

            public FloatValue FireTempLower
            {
                get { return Peek().FireTempLower; }
                set { Set(2, ref Edit()._fireTempLower, value); }
            }

            public FloatValue FixErrVoltUpper
            {
                get { return Peek().FixErrVoltUpper; }
                set { Set(3, ref Edit()._fixErrVoltUpper, value); }
            }

            public FloatValue FixErrVoltLower
            {
                get { return Peek().FixErrVoltLower; }
                set { Set(4, ref Edit()._fixErrVoltLower, value); }
            }

            /// <summary>Air-pressure release protection.</summary>
            public TReleaseAirPressureTimeOut ReleaseAirPressureTimeOut
            {
                get { return Peek().ReleaseAirPressureTimeOut; }
                // Field 5 takes the whole nested message. Build a TReleaseAirPressureTimeOut with
                // its own Builder first, then assign it here.
                set { Set(5, ref Edit()._releaseAirPressureTimeOut, value); }
            }

            public FloatValue FixErrAuxVoltUpper
            {
                get { return Peek().FixErrAuxVoltUpper; }
                set { Set(6, ref Edit()._fixErrAuxVoltUpper, value); }
            }

            public FloatValue FixErrAuxVoltLower
            {
                get { return Peek().FixErrAuxVoltLower; }
                set { Set(7, ref Edit()._fixErrAuxVoltLower, value); }
            }

            /// <summary>Idle voltage check under pressure.</summary>
            public TIdleVoltPress IdleVoltPress
            {
                get { return Peek().IdleVoltPress; }
                set { Set(8, ref Edit()._idleVoltPress, value); }
            }

            /// <summary>Fan control times.</summary>
            public TProtoFanCtrl FanCtrl
            {
                get { return Peek().FanCtrl; }
                set { Set(9, ref Edit()._fanCtrl, value); }
            }

            public UInt32Value RecordZeroTime
            {
                get { return Peek().RecordZeroTime; }
                set { Set(10, ref Edit()._recordZeroTime, value); }
            }

            /// <summary>Time-out of a broken link.</summary>
            public UInt32Value CommAbnormalTimeout
            {
                get { return Peek().CommAbnormalTimeout; }
                set { Set(11, ref Edit()._commAbnormalTimeout, value); }
            }

            /// <summary>Protection on a fan fault at a step switch.</summary>
            public UInt32Value StepSwitchProtWhenFanAbor
            {
                get { return Peek().StepSwitchProtWhenFanAbor; }
                set { Set(12, ref Edit()._stepSwitchProtWhenFanAbor, value); }
            }

            /// <summary>1 if step time counts from the XWJ data.</summary>
            public UInt32Value StepSwitchCountTimeWhenRecvXwjData
            {
                get { return Peek().StepSwitchCountTimeWhenRecvXwjData; }
                set { Set(13, ref Edit()._stepSwitchCountTimeWhenRecvXwjData, value); }
            }

            /// <summary>1 if CC sampling is delayed.</summary>
            public UInt32Value CCDelaySampling
            {
                get { return Peek().CCDelaySampling; }
                set { Set(14, ref Edit()._ccDelaySampling, value); }
            }

            /// <summary>2 to apply the protection, 1 to only check it.</summary>
            public UInt32Value ProcessType
            {
                get { return Peek().ProcessType; }
                // Field 15, the last entry in Fields.
                set { Set(15, ref Edit()._processType, value); }
            }
        }
    }

    /// <summary>Reply RESP_SEND_GLOBAL_PRT: the global protection as the device holds it.</summary>
    public sealed class TRespGlobalPrt
        : GeneratedMessage<TRespGlobalPrt, TRespGlobalPrt.Builder>, ProtoInterface
    {
        /// <summary>
        /// Holds the device's copy of the settings at field 1. It has the same type as the request,
        /// so its Has properties tell which settings the reply carries.
        /// </summary>
        private TPacketGlobalPrt _respGlobalPrt;

        /// <summary>
        /// Returns TPacketGlobalPrt.DefaultInstance instead of null when field 1 was never set.
        /// </summary>
        public TPacketGlobalPrt RespGlobalPrt => _respGlobalPrt ?? TPacketGlobalPrt.DefaultInstance;

        protected override void Fields(FieldWalker w)
        {
            w.Message(1, ref _respGlobalPrt);
        }

        public sealed class Builder : GeneratedBuilder<TRespGlobalPrt, Builder>
        {
            /// <summary>
            /// Returns the builder that Set gives back, so calls can be chained. The reply builder
            /// offers this setter only, and no getter.
            /// </summary>
            public Builder SetRespGlobalPrt(TPacketGlobalPrt value)
            {
                return Set(1, ref Edit()._respGlobalPrt, value);
            }
        }
    }
}
