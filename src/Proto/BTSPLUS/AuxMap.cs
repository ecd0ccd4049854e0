using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSPLUS
{
    /// <summary>Request SET_MAP: the aux channel map of the device, built by the caller.</summary>
    public sealed class TPacketSetAuxMap
        : GeneratedMessage<TPacketSetAuxMap, TPacketSetAuxMap.Builder>, ProtoInterface
    {
        private readonly PopsicleList<TProtoAuxChlMap> _auxChlMap = new PopsicleList<TProtoAuxChlMap>();

        /// <summary>One entry per main channel.</summary>
        public IList<TProtoAuxChlMap> AuxChlMapList => _auxChlMap;

        protected override void Fields(FieldWalker w)
        {
            w.Message(1, _auxChlMap);
        }

        public sealed class Builder : GeneratedBuilder<TPacketSetAuxMap, Builder>
        {
            /// <summary>One entry per main channel.</summary>
            public IList<TProtoAuxChlMap> AuxChlMapList => Edit()._auxChlMap;
        }
    }

    public sealed class TRespSetAuxMap
        : GeneratedMessage<TRespSetAuxMap, TRespSetAuxMap.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TRespSetAuxMap, Builder>
        {
        }
    }
}
