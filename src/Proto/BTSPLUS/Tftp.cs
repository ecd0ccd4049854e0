/*
 * Defines the SEND_TFTP request, which carries an upgrade kind, a file path and a TFTP port, and
 * its RESP_SEND_TFTP reply, which carries the upgrade kind. Each message lists its fields once in
 * Fields, which FieldWalker uses to write, parse or freeze the message. Each builder edits the
 * same fields through Edit and Set under the same numbers.
 */
using Google.ProtocolBuffers;

namespace BTSPLUS
{
    /// <summary>Request SEND_TFTP: the device opens or closes its TFTP transfer.</summary>
    public sealed class TPacketTftpFile
        : GeneratedMessage<TPacketTftpFile, TPacketTftpFile.Builder>, ProtoInterface
    {
        private uint _fileType;
        private ByteString _fileName = ByteString.Empty;
        private uint _tftpPort;

        /// <summary>Kind of upgrade (FtpUpgradeType.UpgradeType).</summary>
        public uint FileType => _fileType;

        /// <summary>File path (UTF-8 text).</summary>
        public ByteString FileName => _fileName;

        public uint TftpPort => _tftpPort;

        /// <summary>
        /// FileName is bytes rather than a string, so the path goes on the wire as given, with no
        /// UTF-8 check. A field that is never marked present, such as an unset port, is left out
        /// when writing and reads back as 0.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _fileType);
            w.Bytes(2, ref _fileName);
            w.UInt32(3, ref _tftpPort);
        }

        public sealed class Builder : GeneratedBuilder<TPacketTftpFile, Builder>
        {
            /// <summary>Kind of upgrade (FtpUpgradeType.UpgradeType).</summary>
            public uint FileType
            {
                get { return Peek().FileType; }
                set { Set(1, ref Edit()._fileType, value); }
            }

            /// <summary>File path (UTF-8 text).</summary>
            public ByteString FileName
            {
                get { return Peek().FileName; }
                set { Set(2, ref Edit()._fileName, value); }
            }

            public uint TftpPort
            {
                get { return Peek().TftpPort; }
                set { Set(3, ref Edit()._tftpPort, value); }
            }
        }
    }

    /// <summary>Reply RESP_SEND_TFTP.</summary>
    public sealed class TRespTftpFile
        : GeneratedMessage<TRespTftpFile, TRespTftpFile.Builder>, ProtoInterface
    {
        private uint _fileType;

        /// <summary>Kind of upgrade of the request.</summary>
        public uint FileType => _fileType;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _fileType);
        }

        public sealed class Builder : GeneratedBuilder<TRespTftpFile, Builder>
        {
            public Builder SetFileType(uint value)
            {
                return Set(1, ref Edit()._fileType, value);
            }
        }
    }
}
