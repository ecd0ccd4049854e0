/*
 * Defines a request that names one device by type and ID, and its reply. The reply lists one
 * ProXwjInfo per non-standard XWJ at tag 1. The request builder reads fields through Peek and
 * writes through Edit under the tags Fields walks, and the reply builder appends one entry per
 * AddXwjVer call. The reply number is the request number plus 32768 (232 + 32768 = 33000).
 */
using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSCS
{
    /// <summary>
    /// Request 232: asks for the versions of a device's non-standard XWJs.
    /// </summary>
    public sealed class ProtocXwjVerEx : GeneratedMessage<ProtocXwjVerEx, ProtocXwjVerEx.Builder>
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

        public sealed class Builder : GeneratedBuilder<ProtocXwjVerEx, Builder>
        {
            /// <summary>Device type (a DevType.type value).</summary>
            public int DevType
            {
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
    /// Reply 33000 to <see cref="ProtocXwjVerEx"/>.
    /// </summary>
    public sealed class ProtocXwjVerExResp : GeneratedMessage<ProtocXwjVerExResp, ProtocXwjVerExResp.Builder>
    {
        /// <summary>
        /// The list is created empty and handed out as the same object, so a device with no
        /// non-standard XWJs yields an empty XwjVerList, never null.
        /// </summary>
        private readonly PopsicleList<ProXwjInfo> _xwjVer = new PopsicleList<ProXwjInfo>();

        public IList<ProXwjInfo> XwjVerList => _xwjVer;

        protected override void Fields(FieldWalker w)
        {
            w.Message(1, _xwjVer);
        }

        public sealed class Builder : GeneratedBuilder<ProtocXwjVerExResp, Builder>
        {
            public Builder AddXwjVer(ProXwjInfo value)
            {
                return Add(Edit()._xwjVer, value);
            }
        }
    }
}
