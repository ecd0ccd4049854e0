/*
 * Carries a request that writes a device's channel map: the device's type and ID plus a list of
 * ChlMap rows, each naming a sub-unit, a main channel, an aux channel, a channel index and a
 * channel type. Each message class lists its fields with their numbers in Fields, and each
 * numbered Builder setter passes the same number to Set, so a field's number in Fields and in its
 * setter must match. Builder getters read through Peek, while setters and AddRange write through
 * Edit. The reply class carries no fields.
 */
using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSCS
{
    /// <summary>
    /// Request 221: writes a device's channel map to the server's database.
    /// </summary>
    public sealed class ProtocSetMapToDBEx : GeneratedMessage<ProtocSetMapToDBEx, ProtocSetMapToDBEx.Builder>
    {
        private int _devType;
        private int _devID;
        /// <summary>
        /// Readonly, so the list object is never replaced; the builder fills it only by appending
        /// through AddRangeChlMapInfo, and readers see it as ChlMapInfoList.
        /// </summary>
        private readonly PopsicleList<Types.ChlMap> _chlMapInfo = new PopsicleList<Types.ChlMap>();

        /// <summary>Device type (a DevType.type value).</summary>
        public int DevType => _devType;

        public int DevID => _devID;

        public IList<Types.ChlMap> ChlMapInfoList => _chlMapInfo;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _devType);
            w.Int32(2, ref _devID);
            // Field 3 is the repeated field that holds every ChlMap row of the list.
            w.Message(3, _chlMapInfo);
        }

        public static class Types
        {
            /// <summary>
            /// One row of the channel map: a main channel (AuxChlMap 0) or an aux channel of a
            /// sub-unit, as the channel-map reply lists them.
            /// </summary>
            public sealed class ChlMap : GeneratedMessage<ChlMap, ChlMap.Builder>
            {
                private int _subDevID;
                private int _mainChlMap;
                private int _auxChlMap;
                private int _realChlID;
                private int _chlType;

                /// <summary>Sub-unit (XWJ) ID.</summary>
                public int SubDevID => _subDevID;

                /// <summary>Main channel ID.</summary>
                public int MainChlMap => _mainChlMap;

                /// <summary>Aux channel ID; 0 for the main channel itself.</summary>
                public int AuxChlMap => _auxChlMap;

                /// <summary>Channel index on the unit.</summary>
                public int RealChlID => _realChlID;

                public int ChlType => _chlType;

                protected override void Fields(FieldWalker w)
                {
                    w.Int32(1, ref _subDevID);
                    w.Int32(2, ref _mainChlMap);
                    // A row with 0 here stands for the main channel itself. For example, main
                    // channel 3 with two aux channels takes one row with AuxChlMap 0 and two rows
                    // with nonzero aux IDs, all with MainChlMap 3.
                    w.Int32(3, ref _auxChlMap);
                    w.Int32(4, ref _realChlID);
                    w.Int32(5, ref _chlType);
                }

                /// <summary>
                /// Each setter returns the builder, so calls can be chained.
                /// </summary>
                public sealed class Builder : GeneratedBuilder<ChlMap, Builder>
                {
                    public Builder SetSubDevID(int value)
                    {
                        return Set(1, ref Edit()._subDevID, value);
                    }

                    public Builder SetMainChlMap(int value)
                    {
                        return Set(2, ref Edit()._mainChlMap, value);
                    }

                    public Builder SetAuxChlMap(int value)
                    {
                        return Set(3, ref Edit()._auxChlMap, value);
                    }

                    public Builder SetRealChlID(int value)
                    {
                        return Set(4, ref Edit()._realChlID, value);
                    }

                    public Builder SetChlType(int value)
                    {
                        return Set(5, ref Edit()._chlType, value);
                    }
                }
            }
        }

        public sealed class Builder : GeneratedBuilder<ProtocSetMapToDBEx, Builder>
        {
            /// <summary>Device type (a DevType.type value).</summary>
            public int DevType
            {
                get { return Peek().DevType; }
                // The setter edits field 1 through Edit, while the getter only reads through Peek.
                set { Set(1, ref Edit()._devType, value); }
            }

            public int DevID
            {
                get { return Peek().DevID; }
                set { Set(2, ref Edit()._devID, value); }
            }

            /// <summary>
            /// Appends every row of values to the field-3 list and returns this builder, so it can
            /// be called more than once to add further rows.
            /// </summary>
            public Builder AddRangeChlMapInfo(IEnumerable<Types.ChlMap> values)
            {
                return AddRange(Edit()._chlMapInfo, values);
            }
        }
    }

    /// <summary>
    /// Reply 32989 to <see cref="ProtocSetMapToDBEx"/>.
    /// </summary>
    public sealed class ProtocSetMapToDBExResp : GeneratedMessage<ProtocSetMapToDBExResp, ProtocSetMapToDBExResp.Builder>
    {
        public sealed class Builder : GeneratedBuilder<ProtocSetMapToDBExResp, Builder>
        {
            // The message has no fields to set.
        }
    }
}
