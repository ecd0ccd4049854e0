using System.Collections.Generic;
using NetworkBase;

namespace BTSCS
{
    /// <summary>
    /// Request 94: the devices of one DevType.
    /// </summary>
    public class PacketGetDevList612 : Packet
    {
        public PacketGetDevList612()
            : base(94)
        {
        }
    }

    /// <summary>
    /// Reply 32862 to <see cref="PacketGetDevList612"/>: every device of the type.
    /// </summary>
    public class PacketGetDevList612Resp : PacketResult
    {
        private List<DevInfo> _listDevInfo = new List<DevInfo>();

        public PacketGetDevList612Resp()
            : base(0x8000 + 94)
        {
        }

        public List<DevInfo> ListDevInfo
        {
            get { return _listDevInfo; }
            set { _listDevInfo = value; }
        }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Items(_listDevInfo, () => new DevInfo(), (w, d) => d.Fields(w));
        }

        /// <summary>
        /// One device: its ID, firmware version and status (1 = online).
        /// </summary>
        public class DevInfo
        {
            private ushort _devID;
            private ushort _version;
            private byte _status;

            public ushort DevID { get { return _devID; } set { _devID = value; } }
            /// <summary>Firmware version.</summary>
            /// <summary>Firmware version.</summary>
        public ushort Version { get { return _version; } set { _version = value; } }
            /// <summary>1 = online.</summary>
            /// <summary>1 = online.</summary>
        public byte Status { get { return _status; } set { _status = value; } }

            public void Fields(PacketIO io)
            {
                io.U16(ref _devID);
                io.U16(ref _version);
                io.U8(ref _status);
            }
        }
    }

    /// <summary>
    /// Push 32780: a device's version and status changed (Status 1 = online).
    /// </summary>
    public class PacketUpdateDevStatusResp : Packet
    {
        private ushort _version;
        private byte _status;

        public PacketUpdateDevStatusResp()
            : base(32780)
        {
        }

        /// <summary>Firmware version.</summary>
        public ushort Version { get { return _version; } set { _version = value; } }
        /// <summary>1 = online.</summary>
        public byte Status { get { return _status; } set { _status = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U16(ref _version);
            io.U8(ref _status);
        }
    }

    /// <summary>
    /// Request 4: selects a device, so that the server pushes its real-time data. DeviceID is the
    /// low byte of DevID.
    /// </summary>
    public class PacketSelectDevID : Packet
    {
        private byte _deviceID;

        public PacketSelectDevID()
            : base(4)
        {
        }

        /// <summary>Low byte of DevID.</summary>
        public byte DeviceID { get { return _deviceID; } set { _deviceID = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _deviceID);
        }
    }

    /// <summary>
    /// Reply 32772 to <see cref="PacketSelectDevID"/>.
    /// </summary>
    public class PacketSelectDevIDResp : PacketResult
    {
        private byte _deviceID;

        public PacketSelectDevIDResp()
            : base(0x8000 + 4)
        {
        }

        /// <summary>Low byte of DevID.</summary>
        public byte DeviceID { get { return _deviceID; } set { _deviceID = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _deviceID);
        }
    }

    /// <summary>
    /// Reply 32885 to a virtual-device selection.
    /// </summary>
    public class PacketSelectVirDevIDResp : PacketResult
    {
        public PacketSelectVirDevIDResp()
            : base(0x8000 + 117)
        {
        }
    }

    /// <summary>
    /// Request 15: removes an offline device from the server.
    /// </summary>
    public class PacketDeleteOfflineDev : Packet
    {
        public PacketDeleteOfflineDev()
            : base(15)
        {
        }
    }

    /// <summary>
    /// Reply 32783 to <see cref="PacketDeleteOfflineDev"/>.
    /// </summary>
    public class PacketDeleteOfflineDevResp : PacketResult
    {
        public PacketDeleteOfflineDevResp()
            : base(0x8000 + 15)
        {
        }
    }

    /// <summary>
    /// Request 145: restarts a device's main unit.
    /// </summary>
    public class PacketRestartZwj : Packet
    {
        public PacketRestartZwj()
            : base(145)
        {
        }
    }

    /// <summary>
    /// Reply 32913 to <see cref="PacketRestartZwj"/>.
    /// </summary>
    public class PacketRestartZwjResp : PacketResult
    {
        public PacketRestartZwjResp()
            : base(0x8000 + 145)
        {
        }
    }

    /// <summary>
    /// Request 82: gives a device a new ID.
    /// </summary>
    public class PacketSetDevID : Packet
    {
        private byte _newDevID;

        public PacketSetDevID()
            : base(82)
        {
        }

        public byte NewDevID { get { return _newDevID; } set { _newDevID = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _newDevID);
        }
    }

    /// <summary>
    /// Reply 32850 to <see cref="PacketSetDevID"/>.
    /// </summary>
    public class PacketSetDevIDResp : PacketResult
    {
        public PacketSetDevIDResp()
            : base(0x8000 + 82)
        {
        }
    }
}
