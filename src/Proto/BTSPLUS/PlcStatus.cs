using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;
using google.protobuf;

namespace BTSPLUS
{
    /// <summary>State of one fixture level of an MTW press bed.</summary>
    public sealed class TProtoMTWFix : GeneratedMessage<TProtoMTWFix, TProtoMTWFix.Builder>
    {
        private uint _fixLevel;
        private readonly PopsicleList<float> _setPress = new PopsicleList<float>();
        private readonly PopsicleList<float> _realPress = new PopsicleList<float>();
        private readonly PopsicleList<float> _envTemp = new PopsicleList<float>();
        private readonly PopsicleList<uint> _pressChange = new PopsicleList<uint>();
        private readonly PopsicleList<uint> _workFinish = new PopsicleList<uint>();
        private readonly PopsicleList<uint> _heart = new PopsicleList<uint>();
        private readonly PopsicleList<uint> _runStatus = new PopsicleList<uint>();
        private readonly PopsicleList<uint> _move2 = new PopsicleList<uint>();
        private readonly PopsicleList<uint> _fanStatus = new PopsicleList<uint>();
        private readonly PopsicleList<uint> _needleBedEvent = new PopsicleList<uint>();
        private UInt32Value _autoStatus;
        private UInt32Value _fixShield;
        private UInt32Value _smokeAlarm;
        private UInt32Value _fixStatus;
        private UInt32Value _material;
        private UInt32Value _fixTempRange;
        private UInt32Value _request;
        private UInt32Value _caliTrigger;
        private UInt32Value _caliFinish;
        private UInt32Value _pressErrStop;
        private UInt32Value _forecast;
        private UInt32Value _spotCheckStart;
        private UInt32Value _spotCheckResult;
        private UInt32Value _spotCheckDoing;
        private UInt32Value _tempHeartStop;
        private UInt32Value _fixPolarity;
        private UInt32Value _fixAbnormalAlarm;
        private UInt32Value _particleSmokeAlarm;
        private UInt32Value _coSmokeAlarm;
        private UInt32Value _allowFeed;
        private UInt32Value _volCurCheck;
        private UInt32Value _fire1230;
        private UInt32Value _fireSprayStart;
        private UInt32Value _sysAirPressStatus;
        private UInt32Value _smokeExhaustFanStatus;
        private UInt32Value _lightActivatStatus;
        private UInt32Value _urgentPoweroff;
        private UInt32Value _needleBedStatus;
        private UInt32Value _trayStatus;
        private UInt32Value _fireSpary;
        private UInt32Value _fireSparyFault;
        private UInt32Value _comStatus;
        private UInt32Value _needleBedClose;
        private UInt32Value _fireLevel;
        private UInt32Value _volSuddenly;
        private UInt32Value _singleCellTempAlarm;
        private UInt32Value _multiCellTempAlarm;
        private UInt32Value _singleCellEarlyTempAlarm;
        private UInt32Value _fixAbnorStop;
        private UInt32Value _move1;
        private UInt32Value _turnCap;
        private UInt32Value _globalVolUp;
        private UInt32Value _accessDoor;
        private UInt32Value _tempChangeOK;
        private UInt32Value _pressChangeOK;
        private UInt32Value _pushPollInPlace;
        private UInt32Value _pushPollReset;

        /// <summary>Level, from 1.</summary>
        public uint FixLevel => _fixLevel;

        /// <summary>Set pressure of each bed.</summary>
        public IList<float> SetPressList => _setPress;

        /// <summary>Actual pressure of each bed.</summary>
        public IList<float> RealPressList => _realPress;

        public IList<float> EnvTempList => _envTemp;

        /// <summary>Pressure-change flag of each bed.</summary>
        public IList<uint> PressChangeList => _pressChange;

        /// <summary>Work-finished flag of each bed.</summary>
        public IList<uint> WorkFinishList => _workFinish;

        /// <summary>Heartbeat of each bed.</summary>
        public IList<uint> HeartList => _heart;

        /// <summary>Run state of each bed.</summary>
        public IList<uint> RunStatusList => _runStatus;

        /// <summary>Move-2 flag of each bed.</summary>
        public IList<uint> Move2List => _move2;

        public IList<uint> FanStatusList => _fanStatus;

        public IList<uint> NeedleBedEventList => _needleBedEvent;

        /// <summary>Auto status flag: Value 1 is on, anything else off.</summary>
        public UInt32Value AutoStatus => _autoStatus ?? UInt32Value.DefaultInstance;

        /// <summary>Fix shield flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FixShield => _fixShield ?? UInt32Value.DefaultInstance;

        /// <summary>Smoke alarm flag: Value 1 is on, anything else off.</summary>
        public UInt32Value SmokeAlarm => _smokeAlarm ?? UInt32Value.DefaultInstance;

        /// <summary>Fix status flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FixStatus => _fixStatus ?? UInt32Value.DefaultInstance;

        /// <summary>Material flag: Value 1 is on, anything else off.</summary>
        public UInt32Value Material => _material ?? UInt32Value.DefaultInstance;

        /// <summary>Fix temp range flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FixTempRange => _fixTempRange ?? UInt32Value.DefaultInstance;

        /// <summary>Request flag: Value 1 is on, anything else off.</summary>
        public UInt32Value Request => _request ?? UInt32Value.DefaultInstance;

        /// <summary>Cali trigger flag: Value 1 is on, anything else off.</summary>
        public UInt32Value CaliTrigger => _caliTrigger ?? UInt32Value.DefaultInstance;

        /// <summary>Cali finish flag: Value 1 is on, anything else off.</summary>
        public UInt32Value CaliFinish => _caliFinish ?? UInt32Value.DefaultInstance;

        /// <summary>Press err stop flag: Value 1 is on, anything else off.</summary>
        public UInt32Value PressErrStop => _pressErrStop ?? UInt32Value.DefaultInstance;

        /// <summary>Forecast flag: Value 1 is on, anything else off.</summary>
        public UInt32Value Forecast => _forecast ?? UInt32Value.DefaultInstance;

        /// <summary>Spot check start flag: Value 1 is on, anything else off.</summary>
        public UInt32Value SpotCheckStart => _spotCheckStart ?? UInt32Value.DefaultInstance;

        /// <summary>Spot check result flag: Value 1 is on, anything else off.</summary>
        public UInt32Value SpotCheckResult => _spotCheckResult ?? UInt32Value.DefaultInstance;

        /// <summary>Spot check doing flag: Value 1 is on, anything else off.</summary>
        public UInt32Value SpotCheckDoing => _spotCheckDoing ?? UInt32Value.DefaultInstance;

        /// <summary>Temp heart stop flag: Value 1 is on, anything else off.</summary>
        public UInt32Value TempHeartStop => _tempHeartStop ?? UInt32Value.DefaultInstance;

        /// <summary>Fix polarity flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FixPolarity => _fixPolarity ?? UInt32Value.DefaultInstance;

        /// <summary>Fix abnormal alarm flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FixAbnormalAlarm => _fixAbnormalAlarm ?? UInt32Value.DefaultInstance;

        /// <summary>Particle smoke alarm flag: Value 1 is on, anything else off.</summary>
        public UInt32Value ParticleSmokeAlarm => _particleSmokeAlarm ?? UInt32Value.DefaultInstance;

        /// <summary>CO smoke alarm flag: Value 1 is on, anything else off.</summary>
        public UInt32Value COSmokeAlarm => _coSmokeAlarm ?? UInt32Value.DefaultInstance;

        /// <summary>Allow feed flag: Value 1 is on, anything else off.</summary>
        public UInt32Value AllowFeed => _allowFeed ?? UInt32Value.DefaultInstance;

        /// <summary>Vol cur check flag: Value 1 is on, anything else off.</summary>
        public UInt32Value VolCurCheck => _volCurCheck ?? UInt32Value.DefaultInstance;

        /// <summary>Fire 1230 flag: Value 1 is on, anything else off.</summary>
        public UInt32Value Fire1230 => _fire1230 ?? UInt32Value.DefaultInstance;

        /// <summary>Fire spray start flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FireSprayStart => _fireSprayStart ?? UInt32Value.DefaultInstance;

        /// <summary>Sys air press status flag: Value 1 is on, anything else off.</summary>
        public UInt32Value SysAirPressStatus => _sysAirPressStatus ?? UInt32Value.DefaultInstance;

        /// <summary>Smoke exhaust fan status flag: Value 1 is on, anything else off.</summary>
        public UInt32Value SmokeExhaustFanStatus => _smokeExhaustFanStatus ?? UInt32Value.DefaultInstance;

        /// <summary>Light activat status flag: Value 1 is on, anything else off.</summary>
        public UInt32Value LightActivatStatus => _lightActivatStatus ?? UInt32Value.DefaultInstance;

        /// <summary>Urgent poweroff flag: Value 1 is on, anything else off.</summary>
        public UInt32Value UrgentPoweroff => _urgentPoweroff ?? UInt32Value.DefaultInstance;

        /// <summary>Needle bed status flag: Value 1 is on, anything else off.</summary>
        public UInt32Value NeedleBedStatus => _needleBedStatus ?? UInt32Value.DefaultInstance;

        /// <summary>Tray status flag: Value 1 is on, anything else off.</summary>
        public UInt32Value TrayStatus => _trayStatus ?? UInt32Value.DefaultInstance;

        /// <summary>Fire spary flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FireSpary => _fireSpary ?? UInt32Value.DefaultInstance;

        /// <summary>Fire spary fault flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FireSparyFault => _fireSparyFault ?? UInt32Value.DefaultInstance;

        /// <summary>Com status flag: Value 1 is on, anything else off.</summary>
        public UInt32Value ComStatus => _comStatus ?? UInt32Value.DefaultInstance;

        /// <summary>Needle bed close flag: Value 1 is on, anything else off.</summary>
        public UInt32Value NeedleBedClose => _needleBedClose ?? UInt32Value.DefaultInstance;

        /// <summary>Fire level flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FireLevel => _fireLevel ?? UInt32Value.DefaultInstance;

        /// <summary>Vol suddenly flag: Value 1 is on, anything else off.</summary>
        public UInt32Value VolSuddenly => _volSuddenly ?? UInt32Value.DefaultInstance;

        /// <summary>Single cell temp alarm flag: Value 1 is on, anything else off.</summary>
        public UInt32Value SingleCellTempAlarm => _singleCellTempAlarm ?? UInt32Value.DefaultInstance;

        /// <summary>Multi cell temp alarm flag: Value 1 is on, anything else off.</summary>
        public UInt32Value MultiCellTempAlarm => _multiCellTempAlarm ?? UInt32Value.DefaultInstance;

        /// <summary>Single cell early temp alarm flag: Value 1 is on, anything else off.</summary>
        public UInt32Value SingleCellEarlyTempAlarm => _singleCellEarlyTempAlarm ?? UInt32Value.DefaultInstance;

        /// <summary>Fix abnor stop flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FixAbnorStop => _fixAbnorStop ?? UInt32Value.DefaultInstance;

        /// <summary>Move 1 flag: Value 1 is on, anything else off.</summary>
        public UInt32Value Move1 => _move1 ?? UInt32Value.DefaultInstance;

        /// <summary>Turn cap flag: Value 1 is on, anything else off.</summary>
        public UInt32Value TurnCap => _turnCap ?? UInt32Value.DefaultInstance;

        /// <summary>Global vol up flag: Value 1 is on, anything else off.</summary>
        public UInt32Value GlobalVolUp => _globalVolUp ?? UInt32Value.DefaultInstance;

        /// <summary>Access door flag: Value 1 is on, anything else off.</summary>
        public UInt32Value AccessDoor => _accessDoor ?? UInt32Value.DefaultInstance;

        /// <summary>Temp change OK flag: Value 1 is on, anything else off.</summary>
        public UInt32Value TempChangeOK => _tempChangeOK ?? UInt32Value.DefaultInstance;

        /// <summary>Press change OK flag: Value 1 is on, anything else off.</summary>
        public UInt32Value PressChangeOK => _pressChangeOK ?? UInt32Value.DefaultInstance;

        /// <summary>Push poll in place flag: Value 1 is on, anything else off.</summary>
        public UInt32Value PushPollInPlace => _pushPollInPlace ?? UInt32Value.DefaultInstance;

        /// <summary>Push poll reset flag: Value 1 is on, anything else off.</summary>
        public UInt32Value PushPollReset => _pushPollReset ?? UInt32Value.DefaultInstance;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _fixLevel);
            w.Float(2, _setPress);
            w.Float(3, _realPress);
            w.Float(4, _envTemp);
            w.UInt32(5, _pressChange);
            w.UInt32(6, _workFinish);
            w.UInt32(7, _heart);
            w.UInt32(8, _runStatus);
            w.UInt32(9, _move2);
            w.UInt32(10, _fanStatus);
            w.UInt32(11, _needleBedEvent);
            w.Message(12, ref _autoStatus);
            w.Message(13, ref _fixShield);
            w.Message(14, ref _smokeAlarm);
            w.Message(15, ref _fixStatus);
            w.Message(16, ref _material);
            w.Message(17, ref _fixTempRange);
            w.Message(18, ref _request);
            w.Message(19, ref _caliTrigger);
            w.Message(20, ref _caliFinish);
            w.Message(21, ref _pressErrStop);
            w.Message(22, ref _forecast);
            w.Message(23, ref _spotCheckStart);
            w.Message(24, ref _spotCheckResult);
            w.Message(25, ref _spotCheckDoing);
            w.Message(26, ref _tempHeartStop);
            w.Message(27, ref _fixPolarity);
            w.Message(28, ref _fixAbnormalAlarm);
            w.Message(29, ref _particleSmokeAlarm);
            w.Message(30, ref _coSmokeAlarm);
            w.Message(31, ref _allowFeed);
            w.Message(32, ref _volCurCheck);
            w.Message(33, ref _fire1230);
            w.Message(34, ref _fireSprayStart);
            w.Message(35, ref _sysAirPressStatus);
            w.Message(36, ref _smokeExhaustFanStatus);
            w.Message(37, ref _lightActivatStatus);
            w.Message(38, ref _urgentPoweroff);
            w.Message(39, ref _needleBedStatus);
            w.Message(40, ref _trayStatus);
            w.Message(41, ref _fireSpary);
            w.Message(42, ref _fireSparyFault);
            w.Message(43, ref _comStatus);
            w.Message(44, ref _needleBedClose);
            w.Message(45, ref _fireLevel);
            w.Message(46, ref _volSuddenly);
            w.Message(47, ref _singleCellTempAlarm);
            w.Message(48, ref _multiCellTempAlarm);
            w.Message(49, ref _singleCellEarlyTempAlarm);
            w.Message(50, ref _fixAbnorStop);
            w.Message(51, ref _move1);
            w.Message(52, ref _turnCap);
            w.Message(53, ref _globalVolUp);
            w.Message(54, ref _accessDoor);
            w.Message(55, ref _tempChangeOK);
            w.Message(56, ref _pressChangeOK);
            w.Message(57, ref _pushPollInPlace);
            w.Message(58, ref _pushPollReset);
        }

        public sealed class Builder : GeneratedBuilder<TProtoMTWFix, Builder>
        {
        }
    }

    /// <summary>State of an MTW press bed (PlcType 2).</summary>
    public sealed class TProtoMTWStatus : GeneratedMessage<TProtoMTWStatus, TProtoMTWStatus.Builder>
    {
        private readonly PopsicleList<TProtoMTWFix> _fix = new PopsicleList<TProtoMTWFix>();

        /// <summary>One entry per fixture level.</summary>
        public IList<TProtoMTWFix> FixList => _fix;

        protected override void Fields(FieldWalker w)
        {
            w.Message(1, _fix);
        }

        public sealed class Builder : GeneratedBuilder<TProtoMTWStatus, Builder>
        {
        }
    }

    /// <summary>State flags of one battery position of an AU press bed.</summary>
    public sealed class TProtoAUStatusItem
        : GeneratedMessage<TProtoAUStatusItem, TProtoAUStatusItem.Builder>
    {
        private UInt32Value _runStatus;
        private UInt32Value _request;
        private UInt32Value _workFinish;
        private UInt32Value _reqStop;
        private UInt32Value _move2;
        private UInt32Value _smokeAlarm1;
        private UInt32Value _material;
        private UInt32Value _fixTempRange;
        private UInt32Value _pressAlarm;
        private UInt32Value _allNG;
        private UInt32Value _pressChange;
        private UInt32Value _autoStatus;
        private UInt32Value _powerCali;
        private UInt32Value _testingAddr;
        private UInt32Value _barCodeBind;
        private UInt32Value _fixShield;
        private UInt32Value _smokeAlarmOpp;
        private UInt32Value _fixStatus;
        private UInt32Value _fixTempRangeOpp;
        private UInt32Value _heart;
        private UInt32Value _form5Verr;
        private UInt32Value _fireAlarm;
        private UInt32Value _fixDoorClose;
        private UInt32Value _fixOpen;
        private UInt32Value _wholeError;
        private UInt32Value _smokeAlarm2;
        private UInt32Value _mesFireAlarm;
        private UInt32Value _fixReqSpray;
        private UInt32Value _turnCap;
        private UInt32Value _fanStatus;

        /// <summary>Run status flag: Value 1 is on, anything else off.</summary>
        public UInt32Value RunStatus => _runStatus ?? UInt32Value.DefaultInstance;

        /// <summary>Request flag: Value 1 is on, anything else off.</summary>
        public UInt32Value Request => _request ?? UInt32Value.DefaultInstance;

        /// <summary>Work finish flag: Value 1 is on, anything else off.</summary>
        public UInt32Value WorkFinish => _workFinish ?? UInt32Value.DefaultInstance;

        /// <summary>Req stop flag: Value 1 is on, anything else off.</summary>
        public UInt32Value ReqStop => _reqStop ?? UInt32Value.DefaultInstance;

        /// <summary>Move 2 flag: Value 1 is on, anything else off.</summary>
        public UInt32Value Move2 => _move2 ?? UInt32Value.DefaultInstance;

        /// <summary>Smoke alarm 1 flag: Value 1 is on, anything else off.</summary>
        public UInt32Value SmokeAlarm1 => _smokeAlarm1 ?? UInt32Value.DefaultInstance;

        /// <summary>Material flag: Value 1 is on, anything else off.</summary>
        public UInt32Value Material => _material ?? UInt32Value.DefaultInstance;

        /// <summary>Fix temp range flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FixTempRange => _fixTempRange ?? UInt32Value.DefaultInstance;

        /// <summary>Press alarm flag: Value 1 is on, anything else off.</summary>
        public UInt32Value PressAlarm => _pressAlarm ?? UInt32Value.DefaultInstance;

        /// <summary>All NG flag: Value 1 is on, anything else off.</summary>
        public UInt32Value AllNG => _allNG ?? UInt32Value.DefaultInstance;

        /// <summary>Press change flag: Value 1 is on, anything else off.</summary>
        public UInt32Value PressChange => _pressChange ?? UInt32Value.DefaultInstance;

        /// <summary>Auto status flag: Value 1 is on, anything else off.</summary>
        public UInt32Value AutoStatus => _autoStatus ?? UInt32Value.DefaultInstance;

        /// <summary>Power cali flag: Value 1 is on, anything else off.</summary>
        public UInt32Value PowerCali => _powerCali ?? UInt32Value.DefaultInstance;

        /// <summary>Testing addr flag: Value 1 is on, anything else off.</summary>
        public UInt32Value TestingAddr => _testingAddr ?? UInt32Value.DefaultInstance;

        /// <summary>Bar code bind flag: Value 1 is on, anything else off.</summary>
        public UInt32Value BarCodeBind => _barCodeBind ?? UInt32Value.DefaultInstance;

        /// <summary>Fix shield flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FixShield => _fixShield ?? UInt32Value.DefaultInstance;

        /// <summary>Smoke alarm opp flag: Value 1 is on, anything else off.</summary>
        public UInt32Value SmokeAlarmOpp => _smokeAlarmOpp ?? UInt32Value.DefaultInstance;

        /// <summary>Fix status flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FixStatus => _fixStatus ?? UInt32Value.DefaultInstance;

        /// <summary>Fix temp range opp flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FixTempRangeOpp => _fixTempRangeOpp ?? UInt32Value.DefaultInstance;

        /// <summary>Heart flag: Value 1 is on, anything else off.</summary>
        public UInt32Value Heart => _heart ?? UInt32Value.DefaultInstance;

        /// <summary>Form 5 verr flag: Value 1 is on, anything else off.</summary>
        public UInt32Value Form5Verr => _form5Verr ?? UInt32Value.DefaultInstance;

        /// <summary>Fire alarm flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FireAlarm => _fireAlarm ?? UInt32Value.DefaultInstance;

        /// <summary>Fix door close flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FixDoorClose => _fixDoorClose ?? UInt32Value.DefaultInstance;

        /// <summary>Fix open flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FixOpen => _fixOpen ?? UInt32Value.DefaultInstance;

        /// <summary>Whole error flag: Value 1 is on, anything else off.</summary>
        public UInt32Value WholeError => _wholeError ?? UInt32Value.DefaultInstance;

        /// <summary>Smoke alarm 2 flag: Value 1 is on, anything else off.</summary>
        public UInt32Value SmokeAlarm2 => _smokeAlarm2 ?? UInt32Value.DefaultInstance;

        /// <summary>MES fire alarm flag: Value 1 is on, anything else off.</summary>
        public UInt32Value MESFireAlarm => _mesFireAlarm ?? UInt32Value.DefaultInstance;

        /// <summary>Fix req spray flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FixReqSpray => _fixReqSpray ?? UInt32Value.DefaultInstance;

        /// <summary>Turn cap flag: Value 1 is on, anything else off.</summary>
        public UInt32Value TurnCap => _turnCap ?? UInt32Value.DefaultInstance;

        /// <summary>Fan status flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FanStatus => _fanStatus ?? UInt32Value.DefaultInstance;

        protected override void Fields(FieldWalker w)
        {
            w.Message(1, ref _runStatus);
            w.Message(2, ref _request);
            w.Message(3, ref _workFinish);
            w.Message(4, ref _reqStop);
            w.Message(5, ref _move2);
            w.Message(6, ref _smokeAlarm1);
            w.Message(7, ref _material);
            w.Message(8, ref _fixTempRange);
            w.Message(9, ref _pressAlarm);
            w.Message(10, ref _allNG);
            w.Message(11, ref _pressChange);
            w.Message(12, ref _autoStatus);
            w.Message(13, ref _powerCali);
            w.Message(14, ref _testingAddr);
            w.Message(15, ref _barCodeBind);
            w.Message(16, ref _fixShield);
            w.Message(17, ref _smokeAlarmOpp);
            w.Message(18, ref _fixStatus);
            w.Message(19, ref _fixTempRangeOpp);
            w.Message(20, ref _heart);
            w.Message(21, ref _form5Verr);
            w.Message(22, ref _fireAlarm);
            w.Message(23, ref _fixDoorClose);
            w.Message(24, ref _fixOpen);
            w.Message(25, ref _wholeError);
            w.Message(26, ref _smokeAlarm2);
            w.Message(27, ref _mesFireAlarm);
            w.Message(28, ref _fixReqSpray);
            w.Message(29, ref _turnCap);
            w.Message(30, ref _fanStatus);
        }

        public sealed class Builder : GeneratedBuilder<TProtoAUStatusItem, Builder>
        {
            public Builder SetRunStatus(UInt32Value value)
            {
                return Set(1, ref Edit()._runStatus, value);
            }
        }
    }

    /// <summary>A hot fixture level of an AU press bed.</summary>
    public sealed class TProtoAUFix : GeneratedMessage<TProtoAUFix, TProtoAUFix.Builder>
    {
        private uint _fixLevel;
        private readonly PopsicleList<TProtoAUStatusItem> _status = new PopsicleList<TProtoAUStatusItem>();
        private readonly PopsicleList<ByteString> _barCode = new PopsicleList<ByteString>();
        private readonly PopsicleList<uint> _locationAddr = new PopsicleList<uint>();

        /// <summary>Level, from 1.</summary>
        public uint FixLevel => _fixLevel;

        /// <summary>One entry per battery position.</summary>
        public IList<TProtoAUStatusItem> StatusList => _status;

        /// <summary>Barcodes of the batteries (ANSI text).</summary>
        public IList<ByteString> BarCodeList => _barCode;

        /// <summary>Location addresses of the batteries.</summary>
        public IList<uint> LocationAddrList => _locationAddr;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _fixLevel);
            w.Message(2, _status);
            w.Bytes(3, _barCode);
            w.UInt32(4, _locationAddr);
        }

        public sealed class Builder : GeneratedBuilder<TProtoAUFix, Builder>
        {
            public Builder SetFixLevel(uint value)
            {
                return Set(1, ref Edit()._fixLevel, value);
            }

            public Builder AddStatus(TProtoAUStatusItem value)
            {
                return Add(Edit()._status, value);
            }

            public Builder AddBarCode(ByteString value)
            {
                return Add(Edit()._barCode, value);
            }

            public Builder AddLocationAddr(uint value)
            {
                return Add(Edit()._locationAddr, value);
            }
        }
    }

    /// <summary>A cold fixture level of an AU press bed.</summary>
    public sealed class TProtoAUColdFix : GeneratedMessage<TProtoAUColdFix, TProtoAUColdFix.Builder>
    {
        private uint _fixLevel;
        private readonly PopsicleList<TProtoAUStatusItem> _status = new PopsicleList<TProtoAUStatusItem>();
        private readonly PopsicleList<float> _setPress = new PopsicleList<float>();
        private readonly PopsicleList<float> _realPress = new PopsicleList<float>();
        private readonly PopsicleList<uint> _fixComeFrom = new PopsicleList<uint>();
        private readonly PopsicleList<float> _temp = new PopsicleList<float>();

        /// <summary>Level, from 1.</summary>
        public uint FixLevel => _fixLevel;

        /// <summary>One entry per position.</summary>
        public IList<TProtoAUStatusItem> StatusList => _status;

        public IList<float> SetPressList => _setPress;

        public IList<float> RealPressList => _realPress;

        /// <summary>Fixture the batteries came from.</summary>
        public IList<uint> FixComeFromList => _fixComeFrom;

        public IList<float> TempList => _temp;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _fixLevel);
            w.Message(2, _status);
            w.Float(3, _setPress);
            w.Float(4, _realPress);
            w.UInt32(5, _fixComeFrom);
            w.Float(6, _temp);
        }

        public sealed class Builder : GeneratedBuilder<TProtoAUColdFix, Builder>
        {
            public Builder SetFixLevel(uint value)
            {
                return Set(1, ref Edit()._fixLevel, value);
            }

            public Builder AddTemp(float value)
            {
                return Add(Edit()._temp, value);
            }
        }
    }

    /// <summary>State of an AU press bed (PlcType 3).</summary>
    public sealed class TProtoAUStatus : GeneratedMessage<TProtoAUStatus, TProtoAUStatus.Builder>
    {
        private readonly PopsicleList<TProtoAUFix> _fix = new PopsicleList<TProtoAUFix>();
        private readonly PopsicleList<TProtoAUColdFix> _coldFix = new PopsicleList<TProtoAUColdFix>();

        /// <summary>Hot fixture levels.</summary>
        public IList<TProtoAUFix> FixList => _fix;

        public IList<TProtoAUColdFix> ColdFixList => _coldFix;

        protected override void Fields(FieldWalker w)
        {
            w.Message(1, _fix);
            w.Message(2, _coldFix);
        }

        public sealed class Builder : GeneratedBuilder<TProtoAUStatus, Builder>
        {
            public Builder AddFix(TProtoAUFix value)
            {
                return Add(Edit()._fix, value);
            }

            public Builder AddColdFix(TProtoAUColdFix value)
            {
                return Add(Edit()._coldFix, value);
            }
        }
    }

    /// <summary>Whole-line state of an air (3PT) press bed.</summary>
    public sealed class TProtoAirWhole : GeneratedMessage<TProtoAirWhole, TProtoAirWhole.Builder>
    {
        private UInt32Value _nearFireAlarm;
        private UInt32Value _fixAbnormal;
        private UInt32Value _wholeDoorStatus;
        private UInt32Value _wholeHeart;
        private UInt32Value _wholeAutoState;
        private UInt32Value _wholeProtect;
        private UInt32Value _systemRun;
        private UInt32Value _mode;
        private UInt32Value _alarmReset;
        private UInt32Value _onlineDetection;

        /// <summary>Near fire alarm flag: Value 1 is on, anything else off.</summary>
        public UInt32Value NearFireAlarm => _nearFireAlarm ?? UInt32Value.DefaultInstance;

        /// <summary>Fix abnormal flag: Value 1 is on, anything else off.</summary>
        public UInt32Value FixAbnormal => _fixAbnormal ?? UInt32Value.DefaultInstance;

        /// <summary>Whole door status flag: Value 1 is on, anything else off.</summary>
        public UInt32Value WholeDoorStatus => _wholeDoorStatus ?? UInt32Value.DefaultInstance;

        /// <summary>Whole heart flag: Value 1 is on, anything else off.</summary>
        public UInt32Value WholeHeart => _wholeHeart ?? UInt32Value.DefaultInstance;

        /// <summary>Whole auto state flag: Value 1 is on, anything else off.</summary>
        public UInt32Value WholeAutoState => _wholeAutoState ?? UInt32Value.DefaultInstance;

        /// <summary>Whole protect flag: Value 1 is on, anything else off.</summary>
        public UInt32Value WholeProtect => _wholeProtect ?? UInt32Value.DefaultInstance;

        /// <summary>System run flag: Value 1 is on, anything else off.</summary>
        public UInt32Value SystemRun => _systemRun ?? UInt32Value.DefaultInstance;

        /// <summary>Mode flag: Value 1 is on, anything else off.</summary>
        public UInt32Value Mode => _mode ?? UInt32Value.DefaultInstance;

        /// <summary>Alarm reset flag: Value 1 is on, anything else off.</summary>
        public UInt32Value AlarmReset => _alarmReset ?? UInt32Value.DefaultInstance;

        /// <summary>Online detection flag: Value 1 is on, anything else off.</summary>
        public UInt32Value OnlineDetection => _onlineDetection ?? UInt32Value.DefaultInstance;

        protected override void Fields(FieldWalker w)
        {
            w.Message(1, ref _nearFireAlarm);
            w.Message(2, ref _fixAbnormal);
            w.Message(3, ref _wholeDoorStatus);
            w.Message(4, ref _wholeHeart);
            w.Message(5, ref _wholeAutoState);
            w.Message(6, ref _wholeProtect);
            w.Message(7, ref _systemRun);
            w.Message(8, ref _mode);
            w.Message(9, ref _alarmReset);
            w.Message(10, ref _onlineDetection);
        }

        public sealed class Builder : GeneratedBuilder<TProtoAirWhole, Builder>
        {
        }
    }

    /// <summary>One fixture level of an air (3PT) press bed.</summary>
    public sealed class TProtoAirFix : GeneratedMessage<TProtoAirFix, TProtoAirFix.Builder>
    {
        private uint _fixLevel;
        private readonly PopsicleList<uint> _inTray = new PopsicleList<uint>();
        private readonly PopsicleList<uint> _hasTray = new PopsicleList<uint>();
        private readonly PopsicleList<uint> _optionType = new PopsicleList<uint>();
        private readonly PopsicleList<uint> _errCode = new PopsicleList<uint>();
        private readonly PopsicleList<float> _negAirValue = new PopsicleList<float>();
        private readonly PopsicleList<float> _envTemp = new PopsicleList<float>();
        private UInt32Value _cylinderForeIn;
        private UInt32Value _cylinderBackIn;
        private UInt32Value _smokeParticls;
        private UInt32Value _smokeScope;
        private UInt32Value _doorState;
        private UInt32Value _cylinderPowerState;
        private UInt32Value _wzyAirState;
        private UInt32Value _lowAirState;
        private UInt32Value _highAirState;
        private UInt32Value _isTrayTop;
        private UInt32Value _autoState;
        private UInt32Value _lightState;
        private UInt32Value _sprayRequest;

        /// <summary>Level, from 1.</summary>
        public uint FixLevel => _fixLevel;

        /// <summary>In-tray flag of each tray slot.</summary>
        public IList<uint> InTrayList => _inTray;

        /// <summary>Tray-present flag of each tray slot.</summary>
        public IList<uint> HasTrayList => _hasTray;

        /// <summary>Control type.</summary>
        public IList<uint> OptionTypeList => _optionType;

        public IList<uint> ErrCodeList => _errCode;

        public IList<float> NegAirValueList => _negAirValue;

        public IList<float> EnvTempList => _envTemp;

        /// <summary>Cylinder fore in flag: Value 1 is on, anything else off.</summary>
        public UInt32Value CylinderForeIn => _cylinderForeIn ?? UInt32Value.DefaultInstance;

        /// <summary>Cylinder back in flag: Value 1 is on, anything else off.</summary>
        public UInt32Value CylinderBackIn => _cylinderBackIn ?? UInt32Value.DefaultInstance;

        /// <summary>Smoke particls flag: Value 1 is on, anything else off.</summary>
        public UInt32Value SmokeParticls => _smokeParticls ?? UInt32Value.DefaultInstance;

        /// <summary>Smoke scope flag: Value 1 is on, anything else off.</summary>
        public UInt32Value SmokeScope => _smokeScope ?? UInt32Value.DefaultInstance;

        /// <summary>Door state flag: Value 1 is on, anything else off.</summary>
        public UInt32Value DoorState => _doorState ?? UInt32Value.DefaultInstance;

        /// <summary>Cylinder power state flag: Value 1 is on, anything else off.</summary>
        public UInt32Value CylinderPowerState => _cylinderPowerState ?? UInt32Value.DefaultInstance;

        /// <summary>Wzy air state flag: Value 1 is on, anything else off.</summary>
        public UInt32Value WzyAirState => _wzyAirState ?? UInt32Value.DefaultInstance;

        /// <summary>Low air state flag: Value 1 is on, anything else off.</summary>
        public UInt32Value LowAirState => _lowAirState ?? UInt32Value.DefaultInstance;

        /// <summary>High air state flag: Value 1 is on, anything else off.</summary>
        public UInt32Value HighAirState => _highAirState ?? UInt32Value.DefaultInstance;

        /// <summary>Is tray top flag: Value 1 is on, anything else off.</summary>
        public UInt32Value IsTrayTop => _isTrayTop ?? UInt32Value.DefaultInstance;

        /// <summary>Auto state flag: Value 1 is on, anything else off.</summary>
        public UInt32Value AutoState => _autoState ?? UInt32Value.DefaultInstance;

        /// <summary>Light state flag: Value 1 is on, anything else off.</summary>
        public UInt32Value LightState => _lightState ?? UInt32Value.DefaultInstance;

        /// <summary>Spray request flag: Value 1 is on, anything else off.</summary>
        public UInt32Value SprayRequest => _sprayRequest ?? UInt32Value.DefaultInstance;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _fixLevel);
            w.UInt32(2, _inTray);
            w.UInt32(3, _hasTray);
            w.UInt32(4, _optionType);
            w.UInt32(5, _errCode);
            w.Float(6, _negAirValue);
            w.Float(7, _envTemp);
            w.Message(8, ref _cylinderForeIn);
            w.Message(9, ref _cylinderBackIn);
            w.Message(10, ref _smokeParticls);
            w.Message(11, ref _smokeScope);
            w.Message(12, ref _doorState);
            w.Message(13, ref _cylinderPowerState);
            w.Message(14, ref _wzyAirState);
            w.Message(15, ref _lowAirState);
            w.Message(16, ref _highAirState);
            w.Message(17, ref _isTrayTop);
            w.Message(18, ref _autoState);
            w.Message(19, ref _lightState);
            w.Message(20, ref _sprayRequest);
        }

        public sealed class Builder : GeneratedBuilder<TProtoAirFix, Builder>
        {
        }
    }

    /// <summary>State of an air (3PT) press bed (PlcType 4).</summary>
    public sealed class TProtoAirStatus : GeneratedMessage<TProtoAirStatus, TProtoAirStatus.Builder>
    {
        private TProtoAirWhole _whole;
        private readonly PopsicleList<TProtoAirFix> _fix = new PopsicleList<TProtoAirFix>();

        /// <summary>Whole-line state.</summary>
        public TProtoAirWhole Whole => _whole ?? TProtoAirWhole.DefaultInstance;

        /// <summary>One entry per fixture level.</summary>
        public IList<TProtoAirFix> FixList => _fix;

        protected override void Fields(FieldWalker w)
        {
            w.Message(1, ref _whole);
            w.Message(2, _fix);
        }

        public sealed class Builder : GeneratedBuilder<TProtoAirStatus, Builder>
        {
        }
    }

    /// <summary>
    /// Push RESP_PLC_STATUS: state of the press bed of the device named in the header.
    /// </summary>
    public sealed class TPacketPlcStatus
        : GeneratedMessage<TPacketPlcStatus, TPacketPlcStatus.Builder>, ProtoInterface
    {
        private uint _plcType;
        private uint _commStatus;
        private TProtoMTWStatus _mtw;
        private TProtoAUStatus _au;
        private TProtoAirStatus _air;

        /// <summary>
        /// Kind of press bed: 2 MTW, 3 AU, 4 air (3PT); only its block is filled.
        /// </summary>
        public uint PlcType => _plcType;

        /// <summary>Link state to the press bed (Device.PlcBase.ConnectType).</summary>
        public uint CommStatus => _commStatus;

        /// <summary>MTW state.</summary>
        public TProtoMTWStatus MTW => _mtw ?? TProtoMTWStatus.DefaultInstance;

        /// <summary>AU state.</summary>
        public TProtoAUStatus AU => _au ?? TProtoAUStatus.DefaultInstance;

        /// <summary>Air (3PT) state.</summary>
        public TProtoAirStatus Air => _air ?? TProtoAirStatus.DefaultInstance;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _plcType);
            w.UInt32(2, ref _commStatus);
            w.Message(3, ref _mtw);
            w.Message(4, ref _au);
            w.Message(5, ref _air);
        }

        public sealed class Builder : GeneratedBuilder<TPacketPlcStatus, Builder>
        {
            public Builder SetPlcType(uint value)
            {
                return Set(1, ref Edit()._plcType, value);
            }

            public Builder SetCommStatus(uint value)
            {
                return Set(2, ref Edit()._commStatus, value);
            }

            public Builder SetAU(TProtoAUStatus value)
            {
                return Set(4, ref Edit()._au, value);
            }
        }
    }
}
