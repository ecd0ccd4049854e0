/*
 * Holds two replies: an empty one for a DBC set, and one for a BMS search that returns the
 * request's search kind as field 1.
 */
using Google.ProtocolBuffers;

namespace BTSPLUS
{
    /// <summary>
    /// Carries no fields.
    /// </summary>
    public sealed class TRespSetDbc
        : GeneratedMessage<TRespSetDbc, TRespSetDbc.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TRespSetDbc, Builder>
        {
        }
    }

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

        /// <summary>
        /// Has no setter, so SearchType gets a value only through the walker in Fields.
        /// </summary>
        public sealed class Builder : GeneratedBuilder<TRespGetBmsSearch, Builder>
        {
        }
    }
}
