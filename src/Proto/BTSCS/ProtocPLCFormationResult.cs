using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSCS
{
    /// <summary>
    /// Request 203: formation results, preset values or a control word for one jig of a PLC
    /// fixture. How FormationResult is packed depends on PLCDeviceType; AllNg carries the all-NG
    /// flag, the put-tray flag or the control type.
    /// </summary>
    public sealed class ProtocPLCFormationResult : GeneratedMessage<ProtocPLCFormationResult, ProtocPLCFormationResult.Builder>
    {
        private int _devType;
        private int _devID;
        private int _plcDeviceType;
        private int _zwjInteralJigID;
        private int _allNg;
        private readonly PopsicleList<int> _formationResult = new PopsicleList<int>();
        private ByteString _formationResultEx = ByteString.Empty;

        /// <summary>Device type (a DevType.type value).</summary>
        public int DevType => _devType;

        public int DevID => _devID;

        /// <summary>PLC kind (PlcDeviceType.type), which selects the layout.</summary>
        public int PLCDeviceType => _plcDeviceType;

        /// <summary>Jig (fixture) number inside the ZWJ.</summary>
        public int ZWJInteralJigID => _zwjInteralJigID;

        /// <summary>All-NG flag, or the flag or control type that the PLC kind puts here.</summary>
        public int AllNg => _allNg;

        /// <summary>One result per byte, for the PLC kinds that take bytes.</summary>
        public ByteString FormationResultEx => _formationResultEx;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _devType);
            w.Int32(2, ref _devID);
            w.Int32(3, ref _plcDeviceType);
            w.Int32(4, ref _zwjInteralJigID);
            w.Int32(5, ref _allNg);
            w.Int32(6, _formationResult);
            w.Bytes(7, ref _formationResultEx);
        }

        public sealed class Builder : GeneratedBuilder<ProtocPLCFormationResult, Builder>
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

            /// <summary>PLC kind (PlcDeviceType.type), which selects the layout.</summary>
            public int PLCDeviceType
            {
                get { return Peek().PLCDeviceType; }
                set { Set(3, ref Edit()._plcDeviceType, value); }
            }

            /// <summary>Jig (fixture) number inside the ZWJ.</summary>
            public int ZWJInteralJigID
            {
                get { return Peek().ZWJInteralJigID; }
                set { Set(4, ref Edit()._zwjInteralJigID, value); }
            }

            /// <summary>All-NG flag, or the flag or control type that the PLC kind puts here.</summary>
            public int AllNg
            {
                get { return Peek().AllNg; }
                set { Set(5, ref Edit()._allNg, value); }
            }

            public Builder AddFormationResult(int value)
            {
                return Add(Edit()._formationResult, value);
            }

            /// <summary>One result per byte, for the PLC kinds that take bytes.</summary>
            public ByteString FormationResultEx
            {
                get { return Peek().FormationResultEx; }
                set { Set(7, ref Edit()._formationResultEx, value); }
            }
        }
    }

    /// <summary>
    /// Reply 32971 to <see cref="ProtocPLCFormationResult"/>.
    /// </summary>
    public sealed class ProtocPLCFormationResultResp : GeneratedMessage<ProtocPLCFormationResultResp, ProtocPLCFormationResultResp.Builder>
    {
        public sealed class Builder : GeneratedBuilder<ProtocPLCFormationResultResp, Builder>
        {
            // The message has no fields to set.
        }
    }
}
