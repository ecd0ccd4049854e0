using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// Reply 33005 to an 83 step reset (modify).
    /// </summary>
    public sealed class ProtocModify83Resp : GeneratedMessage<ProtocModify83Resp, ProtocModify83Resp.Builder>
    {
        private int _chlID;
        private ByteString _guid = ByteString.Empty;

        public int ChlID => _chlID;

        /// <summary>GUID of the reset command (16 bytes).</summary>
        public ByteString Guid => _guid;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _chlID);
            w.Bytes(2, ref _guid);
        }

        public sealed class Builder : GeneratedBuilder<ProtocModify83Resp, Builder>
        {
        }
    }
}
