/*
 * Defines a request that names one device by type and ID, and its reply. The reply carries the
 * device's remark bytes and four integer lists of external device IDs, one per kind: water,
 * pressure, height gauge and temperature. Request fields are set through properties that read
 * through Peek and write through Edit under the tag Fields uses. The reply's builder instead
 * offers SetRemark and one Add method per list. The reply number is the request number plus 32768
 * (225 + 32768 = 32993).
 */
using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSCS
{
    /// <summary>
    /// Request 225: asks for a device's remark and the IDs of its external devices.
    /// </summary>
    public sealed class ProtocGetDevInfo : GeneratedMessage<ProtocGetDevInfo, ProtocGetDevInfo.Builder>
    {
        private int _devType;
        private int _devID;

        /// <summary>Device type (a DevType.type value).</summary>
        public int DevType => _devType;

        public int DevID => _devID;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _devType);
            w.Int32(2, ref _devID);
        }

        public sealed class Builder : GeneratedBuilder<ProtocGetDevInfo, Builder>
        {
            /// <summary>Device type (a DevType.type value).</summary>
            public int DevType
            {
                // The getter reads the builder's current state through Peek, and the setter writes
                // through Edit under tag 1. The value Set returns is discarded, so this property
                // form cannot be chained the way the reply's Set methods can.
                get { return Peek().DevType; }
                set { Set(1, ref Edit()._devType, value); }
            }

            public int DevID
            {
                get { return Peek().DevID; }
                set { Set(2, ref Edit()._devID, value); }
            }
        }
    }

    /// <summary>
    /// Reply 32993 to <see cref="ProtocGetDevInfo"/>.
    /// </summary>
    public sealed class ProtocGetDevInfoResp : GeneratedMessage<ProtocGetDevInfoResp, ProtocGetDevInfoResp.Builder>
    {
        /// <summary>
        /// Remark starts as ByteString.Empty, so an unset remark reads as zero bytes rather than
        /// null.
        /// </summary>
        private ByteString _remark = ByteString.Empty;
        private readonly PopsicleList<int> _waterDevID = new PopsicleList<int>();
        private readonly PopsicleList<int> _pressureDevID = new PopsicleList<int>();
        private readonly PopsicleList<int> _heightGuageDevID = new PopsicleList<int>();
        private readonly PopsicleList<int> _tempDevID = new PopsicleList<int>();

        /// <summary>The device's remark, UTF-8.</summary>
        public ByteString Remark => _remark;

        public IList<int> WaterDevIDList => _waterDevID;

        public IList<int> PressureDevIDList => _pressureDevID;

        public IList<int> HeightGuageDevIDList => _heightGuageDevID;

        public IList<int> TempDevIDList => _tempDevID;

        /// <summary>
        /// Each kind of ID has its own tag, 2 to 5, and its own list. Nothing here links the lists
        /// or stops the same ID from appearing in more than one.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _remark);
            w.Int32(2, _waterDevID);
            w.Int32(3, _pressureDevID);
            w.Int32(4, _heightGuageDevID);
            w.Int32(5, _tempDevID);
        }

        public sealed class Builder : GeneratedBuilder<ProtocGetDevInfoResp, Builder>
        {
            public Builder SetRemark(ByteString value)
            {
                return Set(1, ref Edit()._remark, value);
            }

            /// <summary>
            /// Each Add method picks its target list by field, not by tag. When adding a kind, its
            /// Add method must point at the same list that Fields walks under the intended tag.
            /// </summary>
            public Builder AddWaterDevID(int value)
            {
                return Add(Edit()._waterDevID, value);
            }

            public Builder AddPressureDevID(int value)
            {
                return Add(Edit()._pressureDevID, value);
            }

            public Builder AddHeightGuageDevID(int value)
            {
                return Add(Edit()._heightGuageDevID, value);
            }

            public Builder AddTempDevID(int value)
            {
                return Add(Edit()._tempDevID, value);
            }
        }
    }
}
