using Google.ProtocolBuffers;

namespace BTSPLUS
{
    /// <summary>Reply RESP_DBC.</summary>
    public sealed class TRespSetDbc
        : GeneratedMessage<TRespSetDbc, TRespSetDbc.Builder>, ProtoInterface
    {
        /// <summary>Builds a <see cref="TRespSetDbc"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TRespSetDbc, Builder>
        {
        }
    }

    /// <summary>Reply RESP_SEARCH_BMS.</summary>
    public sealed class TRespGetBmsSearch
        : GeneratedMessage<TRespGetBmsSearch, TRespGetBmsSearch.Builder>, ProtoInterface
    {
        private uint _searchType;

        /// <summary>Kind of search of the request.</summary>
        public uint SearchType => _searchType;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _searchType);
        }

        /// <summary>Builds a <see cref="TRespGetBmsSearch"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TRespGetBmsSearch, Builder>
        {
        }
    }
}
