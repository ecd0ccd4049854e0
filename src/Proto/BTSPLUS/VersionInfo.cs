/*
 * Defines GET_VERSION_INFO: a request naming a channel and a test, and a reply carrying server,
 * main-unit and copy-protection data plus one TProtoXwjVerInfo record per XWJ. Each message lists
 * its fields once in Fields, which FieldWalker walks to write the present fields, to fill fields
 * from parsed bytes, or to freeze the repeated list. The nested builders change values through
 * Edit and Set, using the same field numbers. Text values such as versions and times stay raw
 * ByteString bytes and are never decoded here. In PlusVersionInfo the first unit fills field 14
 * and every later unit is appended to the repeated field 15.
 */
using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSPLUS
{
    /// <summary>Request GET_VERSION_INFO: versions and serial numbers of a device.</summary>
    public sealed class TPacketGetVersionInfo
        : GeneratedMessage<TPacketGetVersionInfo, TPacketGetVersionInfo.Builder>, ProtoInterface
    {
        private uint _chlID;
        private uint _testID;

        /// <summary>Channel asked about.</summary>
        public uint ChlID => _chlID;

        /// <summary>Test asked about.</summary>
        public uint TestID => _testID;

        /// <summary>
        /// Both IDs are varints. The walker's UInt32 codec keeps only the low 32 bits of what it
        /// reads, so a wire value of 4294967301 (2^32 + 5) comes back as 5.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _chlID);
            w.UInt32(2, ref _testID);
        }

        public sealed class Builder : GeneratedBuilder<TPacketGetVersionInfo, Builder>
        {
            /// <summary>Channel asked about.</summary>
            public uint ChlID
            {
                get { return Peek().ChlID; }
                set { Set(1, ref Edit()._chlID, value); }
            }

            /// <summary>Test asked about.</summary>
            public uint TestID
            {
                get { return Peek().TestID; }
                set { Set(2, ref Edit()._testID, value); }
            }
        }
    }

    /// <summary>Version and serial data of one XWJ.</summary>
    public sealed class TProtoXwjVerInfo
        : GeneratedMessage<TProtoXwjVerInfo, TProtoXwjVerInfo.Builder>
    {
        /// <summary>
        /// Unlike the other messages in this file, this one does not implement ProtoInterface. Here
        /// it travels nested inside TRespGetVersionInfo fields 14 and 15, as a length-delimited
        /// copy of its own encoded fields.
        /// </summary>
        private uint _xwjNo;
        private ByteString _softVersion = ByteString.Empty;
        private ByteString _guidNo = ByteString.Empty;
        private ByteString _guidTime = ByteString.Empty;
        private ByteString _factorySN = ByteString.Empty;
        private ByteString _factoryTime = ByteString.Empty;
        private uint _language;

        public uint XwjNo => _xwjNo;

        /// <summary>Software version (text).</summary>
        public ByteString SoftVersion => _softVersion;

        /// <summary>Serial GUID (16 bytes).</summary>
        public ByteString GuidNo => _guidNo;

        /// <summary>Time the GUID was given (text).</summary>
        public ByteString GuidTime => _guidTime;

        /// <summary>Factory serial number (13 bytes).</summary>
        public ByteString FactorySN => _factorySN;

        /// <summary>Production time (text).</summary>
        public ByteString FactoryTime => _factoryTime;

        /// <summary>Language: 0 is Chinese, anything else English.</summary>
        public uint Language => _language;

        /// <summary>
        /// Field 7 (Language) is walked like the others, but the builder below has no setter for
        /// it. In this class only the read walk assigns _language, so it stays 0 unless parsed, and
        /// the property maps 0 to Chinese.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _xwjNo);
            w.Bytes(2, ref _softVersion);
            // GuidNo and FactorySN are documented as 16 and 13 bytes, but nothing here checks the
            // length, so any byte string is written and read as is.
            w.Bytes(3, ref _guidNo);
            w.Bytes(4, ref _guidTime);
            w.Bytes(5, ref _factorySN);
            w.Bytes(6, ref _factoryTime);
            w.UInt32(7, ref _language);
        }

        public sealed class Builder : GeneratedBuilder<TProtoXwjVerInfo, Builder>
        {
            public Builder SetXwjNo(uint value)
            {
                return Set(1, ref Edit()._xwjNo, value);
            }

            public Builder SetSoftVersion(ByteString value)
            {
                return Set(2, ref Edit()._softVersion, value);
            }

            public Builder SetGuidNo(ByteString value)
            {
                return Set(3, ref Edit()._guidNo, value);
            }

            public Builder SetGuidTime(ByteString value)
            {
                return Set(4, ref Edit()._guidTime, value);
            }

            public Builder SetFactorySN(ByteString value)
            {
                return Set(5, ref Edit()._factorySN, value);
            }

            public Builder SetFactoryTime(ByteString value)
            {
                return Set(6, ref Edit()._factoryTime, value);
            }
        }
    }

    public sealed class TRespGetVersionInfo
        : GeneratedMessage<TRespGetVersionInfo, TRespGetVersionInfo.Builder>, ProtoInterface
    {
        private uint _chlID;
        private uint _testID;
        private ByteString _serverVer = ByteString.Empty;
        private ByteString _curServerVer = ByteString.Empty;
        private ByteString _zwjVer = ByteString.Empty;
        private ByteString _zwjSn = ByteString.Empty;
        private ByteString _guidNo = ByteString.Empty;
        private ByteString _guidTime = ByteString.Empty;
        private ByteString _factoryTime = ByteString.Empty;
        /// <summary>
        /// The builder has no setters for CopyCounter, CNPLanguage and CNPCompatib (fields 10, 12
        /// and 13). In this class only the read walk in Fields assigns them, so they read as 0
        /// unless parsed.
        /// </summary>
        private uint _copyCounter;
        private ByteString _cnpTime = ByteString.Empty;
        private uint _cnpLanguage;
        private uint _cnpCompatib;
        private TProtoXwjVerInfo _mainXwjInfo;
        /// <summary>
        /// The list is created once and never replaced. Reading appends each field 15 entry in wire
        /// order, and the freeze walk makes it read-only through MakeReadOnly.
        /// </summary>
        private readonly PopsicleList<TProtoXwjVerInfo> _auxXwjInfo = new PopsicleList<TProtoXwjVerInfo>();

        public uint ChlID => _chlID;

        public uint TestID => _testID;

        /// <summary>Server version the test ran with (text).</summary>
        public ByteString ServerVer => _serverVer;

        /// <summary>Current server version (text).</summary>
        public ByteString CurServerVer => _curServerVer;

        /// <summary>Main unit version (text).</summary>
        public ByteString ZwjVer => _zwjVer;

        /// <summary>Main unit serial number.</summary>
        public ByteString ZwjSn => _zwjSn;

        /// <summary>Main unit serial GUID (16 bytes).</summary>
        public ByteString GuidNo => _guidNo;

        /// <summary>Time the GUID was given (text).</summary>
        public ByteString GuidTime => _guidTime;

        /// <summary>Production time (text).</summary>
        public ByteString FactoryTime => _factoryTime;

        /// <summary>Copy-protection counter.</summary>
        public uint CopyCounter => _copyCounter;

        /// <summary>Copy-protection time (text).</summary>
        public ByteString CNPTime => _cnpTime;

        /// <summary>Copy-protection language.</summary>
        public uint CNPLanguage => _cnpLanguage;

        /// <summary>Copy-protection compatibility.</summary>
        public uint CNPCompatib => _cnpCompatib;

        /// <summary>
        /// This never returns null: an absent field 14 gives TProtoXwjVerInfo.DefaultInstance, so
        /// callers can read its properties without a check. The backing field itself stays null
        /// until it is set or parsed.
        /// </summary>
        public TProtoXwjVerInfo MainXwjInfo => _mainXwjInfo ?? TProtoXwjVerInfo.DefaultInstance;

        /// <summary>
        /// Returns the backing list itself, not a copy.
        /// </summary>
        public IList<TProtoXwjVerInfo> AuxXwjInfoList => _auxXwjInfo;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _chlID);
            w.UInt32(2, ref _testID);
            w.Bytes(3, ref _serverVer);
            w.Bytes(4, ref _curServerVer);
            w.Bytes(5, ref _zwjVer);
            w.Bytes(6, ref _zwjSn);
            w.Bytes(7, ref _guidNo);
            w.Bytes(8, ref _guidTime);
            w.Bytes(9, ref _factoryTime);
            w.UInt32(10, ref _copyCounter);
            w.Bytes(11, ref _cnpTime);
            w.UInt32(12, ref _cnpLanguage);
            w.UInt32(13, ref _cnpCompatib);
            // The nested message is written as its encoded bytes under a length-delimited tag and
            // parsed back with AbstractMessage.Parse. If field 14 arrives twice, the walker keeps
            // the second.
            w.Message(14, ref _mainXwjInfo);
            // Messages are not packable, so each element goes out under its own field-15 tag:
            // three aux XWJs give three tagged entries, and reading rebuilds them in the same
            // order.
            w.Message(15, _auxXwjInfo);
        }

        public sealed class Builder : GeneratedBuilder<TRespGetVersionInfo, Builder>
        {
            public Builder SetChlID(uint value)
            {
                return Set(1, ref Edit()._chlID, value);
            }

            public Builder SetTestID(uint value)
            {
                return Set(2, ref Edit()._testID, value);
            }

            public Builder SetServerVer(ByteString value)
            {
                return Set(3, ref Edit()._serverVer, value);
            }

            public Builder SetCurServerVer(ByteString value)
            {
                return Set(4, ref Edit()._curServerVer, value);
            }

            public Builder SetZwjVer(ByteString value)
            {
                return Set(5, ref Edit()._zwjVer, value);
            }

            public Builder SetZwjSn(ByteString value)
            {
                return Set(6, ref Edit()._zwjSn, value);
            }

            public Builder SetGuidNo(ByteString value)
            {
                return Set(7, ref Edit()._guidNo, value);
            }

            public Builder SetGuidTime(ByteString value)
            {
                return Set(8, ref Edit()._guidTime, value);
            }

            public Builder SetFactoryTime(ByteString value)
            {
                return Set(9, ref Edit()._factoryTime, value);
            }

            public Builder SetCNPTime(ByteString value)
            {
                return Set(11, ref Edit()._cnpTime, value);
            }

            public Builder SetMainXwjInfo(TProtoXwjVerInfo value)
            {
                return Set(14, ref Edit()._mainXwjInfo, value);
            }

            public Builder AddAuxXwjInfo(TProtoXwjVerInfo value)
            {
                // Appends one record. Calling it once for each unit after the first, as
                // PlusVersionInfo does, yields the aux list in unit order.
                return Add(Edit()._auxXwjInfo, value);
            }
        }
    }
}
