using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSPLUS
{
    /// <summary>
    /// Kind of data a channel carries. Aux kinds are numbers: the aux channel type (ChlType.type)
    /// is the kind + 100.
    /// </summary>
    public enum TDataType
    {
        /// <summary>Main channel data (voltage, current, capacity ...).</summary>
        ChlData = 0,
    }

    /// <summary>Kind of XWJ (sub unit); the codes are those of ChlType.type.</summary>
    public enum TProtoXWJType
    {
        /// <summary>Calibration tool (ChlType.type.CAILIDIANYLI).</summary>
        XwjCl = 2,
    }

    /// <summary>
    /// Request GET_DEVICE_INFO: asks for the device info of the device named in the header.
    /// </summary>
    public sealed class TPacketGetDeviceInfo
        : GeneratedMessage<TPacketGetDeviceInfo, TPacketGetDeviceInfo.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TPacketGetDeviceInfo, Builder>
        {
        }
    }

    /// <summary>One kind of data an XWJ delivers.</summary>
    public sealed class TAuxData : GeneratedMessage<TAuxData, TAuxData.Builder>
    {
        private TDataType _dataType;

        public TDataType DataType => _dataType;

        protected override void Fields(FieldWalker w)
        {
            w.Enum(1, ref _dataType);
        }

        public sealed class Builder : GeneratedBuilder<TAuxData, Builder>
        {
            public Builder SetDataType(TDataType value)
            {
                return Set(1, ref Edit()._dataType, value);
            }
        }
    }

    /// <summary>One XWJ (sub unit) of a Plus device.</summary>
    public sealed class TProtoXwjInfo : GeneratedMessage<TProtoXwjInfo, TProtoXwjInfo.Builder>
    {
        private uint _xwjNo;
        private uint _language;
        private ByteString _guidNo = ByteString.Empty;
        private ByteString _guidTime = ByteString.Empty;
        private ByteString _softVersion = ByteString.Empty;
        private TProtoXWJType _xwjType;
        private readonly PopsicleList<TAuxData> _dataType = new PopsicleList<TAuxData>();
        private uint _xwjChannel;
        private readonly PopsicleList<float> _chgCurRange = new PopsicleList<float>();
        private readonly PopsicleList<float> _dchgCurRange = new PopsicleList<float>();
        private float _volRange;

        /// <summary>XWJ number, from 1.</summary>
        public uint XwjNo => _xwjNo;

        /// <summary>Language: 0 is English, anything else Chinese.</summary>
        public uint Language => _language;

        /// <summary>Serial GUID (16 bytes).</summary>
        public ByteString GuidNo => _guidNo;

        /// <summary>Time the GUID was given (text).</summary>
        public ByteString GuidTime => _guidTime;

        /// <summary>Software version (text).</summary>
        public ByteString SoftVersion => _softVersion;

        public TProtoXWJType XwjType => _xwjType;

        /// <summary>
        /// Kinds of data it delivers; main channels come from an XWJ whose first kind is ChlData.
        /// </summary>
        public IList<TAuxData> DataTypeList => _dataType;

        public int DataTypeCount => _dataType.Count;

        /// <summary>Number of main channels; at most 8 are used.</summary>
        public uint XwjChannel => _xwjChannel;

        /// <summary>Charge current ranges, in mA; the last is the channel range.</summary>
        public IList<float> ChgCurRangeList => _chgCurRange;

        public int ChgCurRangeCount => _chgCurRange.Count;

        /// <summary>Discharge current ranges, in mA; the last is the channel range.</summary>
        public IList<float> DchgCurRangeList => _dchgCurRange;

        public int DchgCurRangeCount => _dchgCurRange.Count;

        /// <summary>Voltage range, in mV.</summary>
        public float VolRange => _volRange;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _xwjNo);
            w.UInt32(2, ref _language);
            w.Bytes(3, ref _guidNo);
            w.Bytes(4, ref _guidTime);
            w.Bytes(5, ref _softVersion);
            w.Enum(6, ref _xwjType);
            w.Message(7, _dataType);
            w.UInt32(8, ref _xwjChannel);
            w.Float(9, _chgCurRange);
            w.Float(10, _dchgCurRange);
            w.Float(11, ref _volRange);
        }

        public sealed class Builder : GeneratedBuilder<TProtoXwjInfo, Builder>
        {
            public Builder SetXwjNo(uint value)
            {
                return Set(1, ref Edit()._xwjNo, value);
            }

            public Builder SetGuidNo(ByteString value)
            {
                return Set(3, ref Edit()._guidNo, value);
            }

            public Builder SetGuidTime(ByteString value)
            {
                return Set(4, ref Edit()._guidTime, value);
            }

            public Builder SetSoftVersion(ByteString value)
            {
                return Set(5, ref Edit()._softVersion, value);
            }

            public Builder SetXwjType(TProtoXWJType value)
            {
                return Set(6, ref Edit()._xwjType, value);
            }

            public Builder AddDataType(TAuxData value)
            {
                return Add(Edit()._dataType, value);
            }

            public Builder SetXwjChannel(uint value)
            {
                return Set(8, ref Edit()._xwjChannel, value);
            }

            public Builder AddChgCurRange(float value)
            {
                return Add(Edit()._chgCurRange, value);
            }

            public Builder AddDchgCurRange(float value)
            {
                return Add(Edit()._dchgCurRange, value);
            }

            public Builder SetVolRange(float value)
            {
                return Set(11, ref Edit()._volRange, value);
            }
        }
    }

    /// <summary>One aux channel of a main channel.</summary>
    public sealed class TProtoAuxChl : GeneratedMessage<TProtoAuxChl, TProtoAuxChl.Builder>
    {
        private uint _auxChlID;
        private TDataType _dataType;
        private uint _typeID;

        /// <summary>Aux channel ID, from 1.</summary>
        public uint AuxChlID => _auxChlID;

        /// <summary>Kind of data it carries.</summary>
        public TDataType DataType => _dataType;

        /// <summary>Type ID within the kind.</summary>
        public uint TypeID => _typeID;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _auxChlID);
            w.Enum(2, ref _dataType);
            w.UInt32(3, ref _typeID);
        }

        public sealed class Builder : GeneratedBuilder<TProtoAuxChl, Builder>
        {
            /// <summary>Aux channel ID, from 1.</summary>
            public uint AuxChlID
            {
                get { return Peek().AuxChlID; }
                set { Set(1, ref Edit()._auxChlID, value); }
            }

            /// <summary>Kind of data it carries.</summary>
            public TDataType DataType
            {
                get { return Peek().DataType; }
                set { Set(2, ref Edit()._dataType, value); }
            }
        }
    }

    /// <summary>The aux channels mapped to one main channel.</summary>
    public sealed class TProtoAuxChlMap : GeneratedMessage<TProtoAuxChlMap, TProtoAuxChlMap.Builder>
    {
        private uint _mainChlID;
        private readonly PopsicleList<TProtoAuxChl> _auxChl = new PopsicleList<TProtoAuxChl>();

        /// <summary>Main channel ID, from 1.</summary>
        public uint MainChlID => _mainChlID;

        public IList<TProtoAuxChl> AuxChlList => _auxChl;

        public int AuxChlCount => _auxChl.Count;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _mainChlID);
            w.Message(2, _auxChl);
        }

        public sealed class Builder : GeneratedBuilder<TProtoAuxChlMap, Builder>
        {
            /// <summary>Main channel ID, from 1.</summary>
            public uint MainChlID
            {
                get { return Peek().MainChlID; }
                set { Set(1, ref Edit()._mainChlID, value); }
            }

            public IList<TProtoAuxChl> AuxChlList => Edit()._auxChl;
        }
    }

    /// <summary>The external devices of one kind.</summary>
    public sealed class TProtoExternalDev
        : GeneratedMessage<TProtoExternalDev, TProtoExternalDev.Builder>
    {
        private uint _devType;
        private readonly PopsicleList<uint> _devIDs = new PopsicleList<uint>();

        /// <summary>
        /// Kind: 1 water gauge, 2 pressure gauge, 3 height gauge, 4 ambient chamber.
        /// </summary>
        public uint DevType => _devType;

        public IList<uint> DevIDsList => _devIDs;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _devType);
            w.UInt32(2, _devIDs);
        }

        public sealed class Builder : GeneratedBuilder<TProtoExternalDev, Builder>
        {
            public Builder SetDevType(uint value)
            {
                return Set(1, ref Edit()._devType, value);
            }

            public Builder AddDevIDs(uint value)
            {
                return Add(Edit()._devIDs, value);
            }
        }
    }

    /// <summary>An external adapter of the device.</summary>
    public sealed class TProtoExtAdapter
        : GeneratedMessage<TProtoExtAdapter, TProtoExtAdapter.Builder>
    {
        private uint _adapterType;
        private ByteString _adapterZwjIP = ByteString.Empty;
        private ByteString _adapterConfigFileGUID = ByteString.Empty;

        /// <summary>Adapter type (DevType.AdapterTypes in the low byte).</summary>
        public uint AdapterType => _adapterType;

        /// <summary>IP of the adapter's main unit (4 bytes).</summary>
        public ByteString AdapterZwjIP => _adapterZwjIP;

        /// <summary>GUID of its configuration file (16 bytes; all zero if none).</summary>
        public ByteString AdapterConfigFileGUID => _adapterConfigFileGUID;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _adapterType);
            w.Bytes(2, ref _adapterZwjIP);
            w.Bytes(3, ref _adapterConfigFileGUID);
        }

        public sealed class Builder : GeneratedBuilder<TProtoExtAdapter, Builder>
        {
            public Builder SetAdapterType(uint value)
            {
                return Set(1, ref Edit()._adapterType, value);
            }

            public Builder SetAdapterZwjIP(ByteString value)
            {
                return Set(2, ref Edit()._adapterZwjIP, value);
            }

            public Builder SetAdapterConfigFileGUID(ByteString value)
            {
                return Set(3, ref Edit()._adapterConfigFileGUID, value);
            }
        }
    }

    /// <summary>External-device mapping stored on the device.</summary>
    public sealed class TProtoExtDevConfigInfo
        : GeneratedMessage<TProtoExtDevConfigInfo, TProtoExtDevConfigInfo.Builder>
    {
        private readonly PopsicleList<TExternalDevMapInfo> _extDevMapInfo = new PopsicleList<TExternalDevMapInfo>();

        /// <summary>One entry per mapped channel.</summary>
        public IList<TExternalDevMapInfo> ExtDevMapInfoList => _extDevMapInfo;

        public int ExtDevMapInfoCount => _extDevMapInfo.Count;

        protected override void Fields(FieldWalker w)
        {
            w.Message(1, _extDevMapInfo);
        }

        public sealed class Builder : GeneratedBuilder<TProtoExtDevConfigInfo, Builder>
        {
            public Builder AddExtDevMapInfo(TExternalDevMapInfo value)
            {
                return Add(Edit()._extDevMapInfo, value);
            }
        }
    }

    /// <summary>Device info of a Plus device.</summary>
    public sealed class TProtoDeviceInfo
        : GeneratedMessage<TProtoDeviceInfo, TProtoDeviceInfo.Builder>
    {
        private ByteString _guidNo = ByteString.Empty;
        private ByteString _softVersion = ByteString.Empty;
        private readonly PopsicleList<uint> _zwjFunc = new PopsicleList<uint>();
        private readonly PopsicleList<TProtoXwjInfo> _xwjInfo = new PopsicleList<TProtoXwjInfo>();
        private readonly PopsicleList<TProtoAuxChlMap> _auxChlMap = new PopsicleList<TProtoAuxChlMap>();
        private readonly PopsicleList<TParallelMap> _parallel = new PopsicleList<TParallelMap>();
        private readonly PopsicleList<TThermostatMap> _thermostat = new PopsicleList<TThermostatMap>();
        private readonly PopsicleList<TProtoExternalDev> _externalDev = new PopsicleList<TProtoExternalDev>();
        private readonly PopsicleList<TProtoExtAdapter> _extAdapter = new PopsicleList<TProtoExtAdapter>();
        private TProtoExtDevConfigInfo _extDevConfigInfo;

        /// <summary>Serial GUID of the main unit (16 bytes).</summary>
        public ByteString GuidNo => _guidNo;

        /// <summary>Software version of the main unit (text).</summary>
        public ByteString SoftVersion => _softVersion;

        /// <summary>Function words of the main unit.</summary>
        public IList<uint> ZwjFuncList => _zwjFunc;

        public int ZwjFuncCount => _zwjFunc.Count;

        public IList<TProtoXwjInfo> XwjInfoList => _xwjInfo;

        public IList<TProtoAuxChlMap> AuxChlMapList => _auxChlMap;

        public IList<TParallelMap> ParallelList => _parallel;

        /// <summary>Chamber (DevType 0), fan (1) and sensor maps.</summary>
        public IList<TThermostatMap> ThermostatList => _thermostat;

        public IList<TProtoExternalDev> ExternalDevList => _externalDev;

        /// <summary>External adapters; the first one counts.</summary>
        public IList<TProtoExtAdapter> ExtAdapterList => _extAdapter;

        /// <summary>External-device mapping.</summary>
        public TProtoExtDevConfigInfo ExtDevConfigInfo => _extDevConfigInfo ?? TProtoExtDevConfigInfo.DefaultInstance;

        public bool HasExtDevConfigInfo => Has(10);

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _guidNo);
            w.Bytes(2, ref _softVersion);
            w.UInt32(3, _zwjFunc);
            w.Message(4, _xwjInfo);
            w.Message(5, _auxChlMap);
            w.Message(6, _parallel);
            w.Message(7, _thermostat);
            w.Message(8, _externalDev);
            w.Message(9, _extAdapter);
            w.Message(10, ref _extDevConfigInfo);
        }

        public sealed class Builder : GeneratedBuilder<TProtoDeviceInfo, Builder>
        {
            public Builder SetGuidNo(ByteString value)
            {
                return Set(1, ref Edit()._guidNo, value);
            }

            public Builder SetSoftVersion(ByteString value)
            {
                return Set(2, ref Edit()._softVersion, value);
            }

            public Builder AddZwjFunc(uint value)
            {
                return Add(Edit()._zwjFunc, value);
            }

            public Builder AddXwjInfo(TProtoXwjInfo value)
            {
                return Add(Edit()._xwjInfo, value);
            }

            public Builder AddAuxChlMap(TProtoAuxChlMap value)
            {
                return Add(Edit()._auxChlMap, value);
            }

            public Builder AddParallel(TParallelMap value)
            {
                return Add(Edit()._parallel, value);
            }

            public Builder AddThermostat(TThermostatMap value)
            {
                return Add(Edit()._thermostat, value);
            }

            public Builder AddExternalDev(TProtoExternalDev value)
            {
                return Add(Edit()._externalDev, value);
            }

            public Builder AddExtAdapter(TProtoExtAdapter value)
            {
                return Add(Edit()._extAdapter, value);
            }

            public Builder SetExtDevConfigInfo(TProtoExtDevConfigInfo value)
            {
                return Set(10, ref Edit()._extDevConfigInfo, value);
            }
        }
    }

    /// <summary>
    /// Reply RESP_GET_DEVICE_INFO: the device info. Long replies come in parts; the last part
    /// carries SubFlag.GetDeviceInfo.
    /// </summary>
    public sealed class TRespGetDeviceInfo
        : GeneratedMessage<TRespGetDeviceInfo, TRespGetDeviceInfo.Builder>, ProtoInterface
    {
        private uint _version;
        private ByteString _ip = ByteString.Empty;
        private ByteString _remark = ByteString.Empty;
        private TProtoDeviceInfo _deviceInfo;
        private DevInfo83 _deviceInfo83;

        /// <summary>Protocol version of the device.</summary>
        public uint Version => _version;

        /// <summary>IP of the device (UTF-8 text).</summary>
        public ByteString IP => _ip;

        /// <summary>Remark (UTF-8 text).</summary>
        public ByteString Remark => _remark;

        /// <summary>Device info of a Plus device.</summary>
        public TProtoDeviceInfo DeviceInfo => _deviceInfo ?? TProtoDeviceInfo.DefaultInstance;

        /// <summary>Device info of a 4S device.</summary>
        public DevInfo83 DeviceInfo83 => _deviceInfo83 ?? DevInfo83.DefaultInstance;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _version);
            w.Bytes(2, ref _ip);
            w.Bytes(3, ref _remark);
            w.Message(4, ref _deviceInfo);
            w.Message(5, ref _deviceInfo83);
        }

        public sealed class Builder : GeneratedBuilder<TRespGetDeviceInfo, Builder>
        {
            public Builder SetVersion(uint value)
            {
                return Set(1, ref Edit()._version, value);
            }

            public Builder SetIP(ByteString value)
            {
                return Set(2, ref Edit()._ip, value);
            }

            public Builder SetRemark(ByteString value)
            {
                return Set(3, ref Edit()._remark, value);
            }

            public Builder SetDeviceInfo(TProtoDeviceInfo value)
            {
                return Set(4, ref Edit()._deviceInfo, value);
            }

            public Builder SetDeviceInfo83(DevInfo83 value)
            {
                return Set(5, ref Edit()._deviceInfo83, value);
            }
        }
    }
}
