using Google.ProtocolBuffers;

namespace BTSPLUS
{
    /// <summary>Request HEART_BEAT: the client's heartbeat.</summary>
    public sealed class TPacketClientHeart
        : GeneratedMessage<TPacketClientHeart, TPacketClientHeart.Builder>, ProtoInterface
    {
        private uint _counter;

        /// <summary>Counts up with every heartbeat.</summary>
        public uint Counter => _counter;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _counter);
        }

        public sealed class Builder : GeneratedBuilder<TPacketClientHeart, Builder>
        {
            /// <summary>Counts up with every heartbeat.</summary>
            public uint Counter
            {
                get { return Peek().Counter; }
                set { Set(1, ref Edit()._counter, value); }
            }
        }
    }

    /// <summary>Reply RESP_HEART_BEAT: health of the server.</summary>
    public sealed class TRespClientHeart
        : GeneratedMessage<TRespClientHeart, TRespClientHeart.Builder>, ProtoInterface
    {
        private int _diskStatus;
        private int _memoryStatus;
        private int _threadStatus;
        private int _mysqlStatus;
        private int _ndcRootFreeDisk;
        private int _ndcRootTotalDisk;
        private int _dbRootFreeDisk;
        private int _dbRootTotalDisk;
        private string _dbRoot = string.Empty;
        private string _ndcRoot = string.Empty;

        /// <summary>Disk space: 0 is normal.</summary>
        public int DiskStatus => _diskStatus;

        /// <summary>Memory: 0 is normal.</summary>
        public int MemoryStatus => _memoryStatus;

        /// <summary>Load: 0 is normal.</summary>
        public int ThreadStatus => _threadStatus;

        /// <summary>Database: 0 is normal.</summary>
        public int MysqlStatus => _mysqlStatus;

        /// <summary>Free space of the data path, in MB.</summary>
        public int NdcRootFreeDisk => _ndcRootFreeDisk;

        /// <summary>Size of the data path, in MB.</summary>
        public int NdcRootTotalDisk => _ndcRootTotalDisk;

        /// <summary>Free space of the extended store, in MB.</summary>
        public int DbRootFreeDisk => _dbRootFreeDisk;

        /// <summary>Size of the extended store, in MB.</summary>
        public int DbRootTotalDisk => _dbRootTotalDisk;

        /// <summary>Path of the extended store.</summary>
        public string DbRoot => _dbRoot;

        /// <summary>Path of the data files.</summary>
        public string NdcRoot => _ndcRoot;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _diskStatus);
            w.Int32(2, ref _memoryStatus);
            w.Int32(3, ref _threadStatus);
            w.Int32(4, ref _mysqlStatus);
            w.Int32(5, ref _ndcRootFreeDisk);
            w.Int32(6, ref _ndcRootTotalDisk);
            w.Int32(7, ref _dbRootFreeDisk);
            w.Int32(8, ref _dbRootTotalDisk);
            w.String(9, ref _dbRoot);
            w.String(10, ref _ndcRoot);
        }

        public sealed class Builder : GeneratedBuilder<TRespClientHeart, Builder>
        {
            public Builder SetNdcRootFreeDisk(int value)
            {
                return Set(5, ref Edit()._ndcRootFreeDisk, value);
            }

            public Builder SetNdcRootTotalDisk(int value)
            {
                return Set(6, ref Edit()._ndcRootTotalDisk, value);
            }

            public Builder SetDbRootFreeDisk(int value)
            {
                return Set(7, ref Edit()._dbRootFreeDisk, value);
            }

            public Builder SetDbRootTotalDisk(int value)
            {
                return Set(8, ref Edit()._dbRootTotalDisk, value);
            }

            public Builder SetDbRoot(string value)
            {
                return Set(9, ref Edit()._dbRoot, value);
            }

            public Builder SetNdcRoot(string value)
            {
                return Set(10, ref Edit()._ndcRoot, value);
            }
        }
    }
}
