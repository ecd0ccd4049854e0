using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSPLUS
{
    /// <summary>Request GET_DEV_LIST: asks for every device the server knows.</summary>
    public sealed class TPacketGetDeviceList
        : GeneratedMessage<TPacketGetDeviceList, TPacketGetDeviceList.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TPacketGetDeviceList, Builder>
        {
        }
    }

    /// <summary>One device of the server: its type, ID, version and state.</summary>
    public sealed class TDevParam : GeneratedMessage<TDevParam, TDevParam.Builder>
    {
        private uint _devType;
        private uint _devID;
        private uint _version;
        private uint _onLineStatus;

        /// <summary>Device type (a DevType.type value).</summary>
        public uint DevType => _devType;

        public uint DevID => _devID;

        /// <summary>Protocol version of the device.</summary>
        public uint Version => _version;

        /// <summary>State: 1 is online, 0 offline; other values mark an abnormal device.</summary>
        public uint OnLineStatus => _onLineStatus;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _devType);
            w.UInt32(2, ref _devID);
            w.UInt32(3, ref _version);
            w.UInt32(4, ref _onLineStatus);
        }

        public sealed class Builder : GeneratedBuilder<TDevParam, Builder>
        {
            public Builder SetDevType(uint value)
            {
                return Set(1, ref Edit()._devType, value);
            }

            public Builder SetDevID(uint value)
            {
                return Set(2, ref Edit()._devID, value);
            }

            public Builder SetVersion(uint value)
            {
                return Set(3, ref Edit()._version, value);
            }

            public Builder SetOnLineStatus(uint value)
            {
                return Set(4, ref Edit()._onLineStatus, value);
            }
        }
    }

    /// <summary>
    /// Reply RESP_GET_DEV_LIST: the devices, and apart from them the devices whose state is
    /// abnormal.
    /// </summary>
    public sealed class TRespGetDeviceList
        : GeneratedMessage<TRespGetDeviceList, TRespGetDeviceList.Builder>, ProtoInterface
    {
        private readonly PopsicleList<TDevParam> _devs = new PopsicleList<TDevParam>();
        private readonly PopsicleList<TDevParam> _abnDevs = new PopsicleList<TDevParam>();

        /// <summary>Every device, online or not.</summary>
        public IList<TDevParam> DevsList => _devs;

        /// <summary>Devices in an abnormal state; each goes to the parent as it is.</summary>
        public IList<TDevParam> AbnDevsList => _abnDevs;

        protected override void Fields(FieldWalker w)
        {
            w.Message(1, _devs);
            w.Message(2, _abnDevs);
        }

        public sealed class Builder : GeneratedBuilder<TRespGetDeviceList, Builder>
        {
            public Builder AddDevs(TDevParam value)
            {
                return Add(Edit()._devs, value);
            }
        }
    }

    /// <summary>Push RESP_ALNORMAL_DEV_INFO: a device turned abnormal.</summary>
    public sealed class TRespAbnormalDevStatus
        : GeneratedMessage<TRespAbnormalDevStatus, TRespAbnormalDevStatus.Builder>, ProtoInterface
    {
        private TDevParam _status;

        /// <summary>The device and its state; it goes to the parent as it is.</summary>
        public TDevParam Status => _status ?? TDevParam.DefaultInstance;

        protected override void Fields(FieldWalker w)
        {
            w.Message(1, ref _status);
        }

        public sealed class Builder : GeneratedBuilder<TRespAbnormalDevStatus, Builder>
        {
            public Builder SetStatus(TDevParam value)
            {
                return Set(1, ref Edit()._status, value);
            }
        }
    }

    /// <summary>
    /// Push RESP_UPDATEDEVSTATUS: the state of the device named in the header changed.
    /// </summary>
    public sealed class TRespUpdateDevStatus
        : GeneratedMessage<TRespUpdateDevStatus, TRespUpdateDevStatus.Builder>, ProtoInterface
    {
        private uint _status;

        /// <summary>New state: 1 is online, 0 offline.</summary>
        public uint Status => _status;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _status);
        }

        public sealed class Builder : GeneratedBuilder<TRespUpdateDevStatus, Builder>
        {
            public Builder SetStatus(uint value)
            {
                return Set(1, ref Edit()._status, value);
            }
        }
    }

    /// <summary>
    /// Request DELOFFLINEDEV: the server forgets the offline device named in the header.
    /// </summary>
    public sealed class TPacketDeleteOfflineDev
        : GeneratedMessage<TPacketDeleteOfflineDev, TPacketDeleteOfflineDev.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TPacketDeleteOfflineDev, Builder>
        {
        }
    }

    /// <summary>Reply RESP_DELOFFLINEDEV.</summary>
    public sealed class TRespDeleteOfflineDev
        : GeneratedMessage<TRespDeleteOfflineDev, TRespDeleteOfflineDev.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TRespDeleteOfflineDev, Builder>
        {
        }
    }

    /// <summary>
    /// Request SELECTDEV: the client watches the device named in the header (its real-time data is
    /// sent).
    /// </summary>
    public sealed class TPacketSelectDev
        : GeneratedMessage<TPacketSelectDev, TPacketSelectDev.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TPacketSelectDev, Builder>
        {
        }
    }

    /// <summary>Reply RESP_SELECTDEV.</summary>
    public sealed class TRespSelectDev
        : GeneratedMessage<TRespSelectDev, TRespSelectDev.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TRespSelectDev, Builder>
        {
        }
    }
}
