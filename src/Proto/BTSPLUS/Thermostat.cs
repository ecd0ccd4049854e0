using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSPLUS
{
    /// <summary>Channels mapped to a chamber, a fan or external sensors.</summary>
    public sealed class TThermostatMap : GeneratedMessage<TThermostatMap, TThermostatMap.Builder>
    {
        private uint _thermostatID;
        private uint _floorID;
        private uint _devType;
        private readonly PopsicleList<uint> _chs = new PopsicleList<uint>();
        private readonly PopsicleList<uint> _devIDs = new PopsicleList<uint>();

        /// <summary>Chamber ID (chambers only).</summary>
        public uint ThermostatID => _thermostatID;

        /// <summary>Floor ID (chambers only).</summary>
        public uint FloorID => _floorID;

        /// <summary>Kind of device (an OtherDev.type value; 0 is a chamber).</summary>
        public uint DevType => _devType;

        public IList<uint> ChsList => _chs;

        /// <summary>Device IDs (fans and sensors).</summary>
        public IList<uint> DevIDsList => _devIDs;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _thermostatID);
            w.UInt32(2, ref _floorID);
            w.UInt32(3, ref _devType);
            w.UInt32(4, _chs);
            w.UInt32(5, _devIDs);
        }

        public sealed class Builder : GeneratedBuilder<TThermostatMap, Builder>
        {
            /// <summary>Chamber ID (chambers only).</summary>
            public uint ThermostatID
            {
                get { return Peek().ThermostatID; }
                set { Set(1, ref Edit()._thermostatID, value); }
            }

            /// <summary>Floor ID (chambers only).</summary>
            public uint FloorID
            {
                get { return Peek().FloorID; }
                set { Set(2, ref Edit()._floorID, value); }
            }

            /// <summary>Kind of device (an OtherDev.type value; 0 is a chamber).</summary>
            public uint DevType
            {
                get { return Peek().DevType; }
                set { Set(3, ref Edit()._devType, value); }
            }

            public IList<uint> ChsList => Edit()._chs;

            /// <summary>Device IDs (fans and sensors).</summary>
            public IList<uint> DevIDsList => Edit()._devIDs;
        }
    }

    /// <summary>Signals of one PLC of an external adapter.</summary>
    public sealed class TExternalDevPlcInfo
        : GeneratedMessage<TExternalDevPlcInfo, TExternalDevPlcInfo.Builder>
    {
        private uint _index;
        private readonly PopsicleList<uint> _level = new PopsicleList<uint>();
        private readonly PopsicleList<uint> _signal = new PopsicleList<uint>();

        public uint Index => _index;

        /// <summary>Global index of each signal.</summary>
        public IList<uint> SignalList => _signal;

        public int SignalCount => _signal.Count;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _index);
            w.UInt32(2, _level);
            w.UInt32(3, _signal);
        }

        public sealed class Builder : GeneratedBuilder<TExternalDevPlcInfo, Builder>
        {
            public uint Index
            {
                get { return Peek().Index; }
                set { Set(1, ref Edit()._index, value); }
            }

            /// <summary>Level of each signal, from 0.</summary>
            public IList<uint> LevelList => Edit()._level;

            /// <summary>Global index of each signal.</summary>
            public IList<uint> SignalList => Edit()._signal;
        }
    }

    /// <summary>External-adapter signals mapped to one channel.</summary>
    public sealed class TExternalDevMapInfo
        : GeneratedMessage<TExternalDevMapInfo, TExternalDevMapInfo.Builder>
    {
        private uint _devType;
        private uint _virtualAuxId;
        private uint _chl;
        private readonly PopsicleList<TExternalDevPlcInfo> _plcInfo = new PopsicleList<TExternalDevPlcInfo>();

        /// <summary>Kind of device; 5 is an adapter.</summary>
        public uint DevType => _devType;

        /// <summary>Virtual aux ID the signals appear under.</summary>
        public uint VirtualAuxId => _virtualAuxId;

        public uint Chl => _chl;

        public IList<TExternalDevPlcInfo> PlcInfoList => _plcInfo;

        public int PlcInfoCount => _plcInfo.Count;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _devType);
            w.UInt32(2, ref _virtualAuxId);
            w.UInt32(3, ref _chl);
            w.Message(4, _plcInfo);
        }

        public sealed class Builder : GeneratedBuilder<TExternalDevMapInfo, Builder>
        {
            /// <summary>Kind of device; 5 is an adapter.</summary>
            public uint DevType
            {
                get { return Peek().DevType; }
                set { Set(1, ref Edit()._devType, value); }
            }

            /// <summary>Virtual aux ID the signals appear under.</summary>
            public uint VirtualAuxId
            {
                get { return Peek().VirtualAuxId; }
                set { Set(2, ref Edit()._virtualAuxId, value); }
            }

            public uint Chl
            {
                get { return Peek().Chl; }
                set { Set(3, ref Edit()._chl, value); }
            }

            public IList<TExternalDevPlcInfo> PlcInfoList => Edit()._plcInfo;
        }
    }

    /// <summary>Request SEND_TEMP_MAP: sets or removes chamber, sensor or adapter maps.</summary>
    public sealed class TPacketThermostat
        : GeneratedMessage<TPacketThermostat, TPacketThermostat.Builder>, ProtoInterface
    {
        private uint _devType;
        private uint _operation;
        private TThermostatMap _thermostat;
        private readonly PopsicleList<TThermostatMap> _devs = new PopsicleList<TThermostatMap>();
        private readonly PopsicleList<TExternalDevMapInfo> _externalDevMapInfo = new PopsicleList<TExternalDevMapInfo>();

        /// <summary>
        /// Kind of device (an OtherDev.type value; 0 is a chamber, 5 an adapter).
        /// </summary>
        public uint DevType => _devType;

        /// <summary>1 sets the map, 2 removes it.</summary>
        public uint Operation => _operation;

        /// <summary>Chamber map (DevType 0).</summary>
        public TThermostatMap Thermostat => _thermostat ?? TThermostatMap.DefaultInstance;

        /// <summary>Sensor maps.</summary>
        public IList<TThermostatMap> DevsList => _devs;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _devType);
            w.UInt32(2, ref _operation);
            w.Message(3, ref _thermostat);
            w.Message(4, _devs);
            w.Message(5, _externalDevMapInfo);
        }

        public sealed class Builder : GeneratedBuilder<TPacketThermostat, Builder>
        {
            /// <summary>
            /// Kind of device (an OtherDev.type value; 0 is a chamber, 5 an adapter).
            /// </summary>
            public uint DevType
            {
                get { return Peek().DevType; }
                set { Set(1, ref Edit()._devType, value); }
            }

            /// <summary>1 sets the map, 2 removes it.</summary>
            public uint Operation
            {
                get { return Peek().Operation; }
                set { Set(2, ref Edit()._operation, value); }
            }

            /// <summary>Chamber map (DevType 0).</summary>
            public TThermostatMap Thermostat
            {
                get { return Peek().Thermostat; }
                set { Set(3, ref Edit()._thermostat, value); }
            }

            /// <summary>Sensor maps.</summary>
            public IList<TThermostatMap> DevsList => Edit()._devs;

            /// <summary>Adapter maps (DevType 5).</summary>
            public IList<TExternalDevMapInfo> ExternalDevMapInfoList => Edit()._externalDevMapInfo;
        }
    }

    /// <summary>
    /// Reply RESP_SEND_TEMP_MAP: the maps as the device holds them after the request.
    /// </summary>
    public sealed class TRespThermostat
        : GeneratedMessage<TRespThermostat, TRespThermostat.Builder>, ProtoInterface
    {
        private uint _devType;
        private uint _operation;
        private TThermostatMap _thermostat;
        private readonly PopsicleList<TThermostatMap> _devs = new PopsicleList<TThermostatMap>();

        /// <summary>Kind of device of the request.</summary>
        public uint DevType => _devType;

        public bool HasDevType => Has(1);

        public uint Operation => _operation;

        /// <summary>Chamber map (DevType 0).</summary>
        public TThermostatMap Thermostat => _thermostat ?? TThermostatMap.DefaultInstance;

        /// <summary>Sensor maps.</summary>
        public IList<TThermostatMap> DevsList => _devs;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _devType);
            w.UInt32(2, ref _operation);
            w.Message(3, ref _thermostat);
            w.Message(4, _devs);
        }

        public sealed class Builder : GeneratedBuilder<TRespThermostat, Builder>
        {
            public Builder SetDevType(uint value)
            {
                return Set(1, ref Edit()._devType, value);
            }

            public Builder SetOperation(uint value)
            {
                return Set(2, ref Edit()._operation, value);
            }

            public Builder SetThermostat(TThermostatMap value)
            {
                return Set(3, ref Edit()._thermostat, value);
            }

            public Builder AddDevs(TThermostatMap value)
            {
                return Add(Edit()._devs, value);
            }
        }
    }
}
