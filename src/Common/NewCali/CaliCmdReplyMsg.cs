namespace Common.NewCali
{
    /// <summary>
    /// One command of the new calibration stack: what was sent (filled by the send methods), what
    /// the reply brought back and how the command ended. The caller keeps it and reads
    /// <see cref="ReplyState"/> once the reply has come.
    /// </summary>
    public class CaliCmdReplyMsg
    {
        /// <summary>
        /// How a command ended.
        /// </summary>
        public enum ReplyStates
        {
            /// <summary>
            /// No reply yet.
            /// </summary>
            Waiting,

            /// <summary>
            /// The box carried the command out.
            /// </summary>
            Success,

            /// <summary>
            /// The box refused the command or reported a failure.
            /// </summary>
            Fail,

            /// <summary>
            /// The reply could not be read or filed.
            /// </summary>
            Exception,
        }

        /// <summary>
        /// Type of the device.
        /// </summary>
        public DevType.type DevType { get; set; }

        /// <summary>
        /// ID of the device.
        /// </summary>
        public ushort DevID { get; set; }

        /// <summary>
        /// 1-based ID of the box.
        /// </summary>
        public int XwjID { get; set; }

        /// <summary>
        /// Session ID of the ZWJ frame sent; the reply carries the same.
        /// </summary>
        public uint SessionID { get; set; }

        /// <summary>
        /// Type of the ZWJ frame sent.
        /// </summary>
        public CaliEnum.CaliZwjPacketTypes ZwjPacketType { get; set; }

        /// <summary>
        /// Type of the XWJ packet sent inside it.
        /// </summary>
        public CaliEnum.CaliXwjPacketTypes XwjPacketType { get; set; }

        /// <summary>
        /// Range the command is about (0-based).
        /// </summary>
        public int RangeIndex { get; set; }

        /// <summary>
        /// Calibration segment the command is about (0-based).
        /// </summary>
        public int SegIndex { get; set; }

        /// <summary>
        /// Calibration step the command is about.
        /// </summary>
        public CaliEnum.StepADTypes StepADType { get; set; }

        /// <summary>
        /// Voltage read, in V.
        /// </summary>
        public double VoltValue { get; set; }

        /// <summary>
        /// Current read, in A.
        /// </summary>
        public double CurrValue { get; set; }

        /// <summary>
        /// Temperature read, as the box sent it.
        /// </summary>
        public double TempValue { get; set; }

        /// <summary>
        /// Result code of the reply (0 = OK).
        /// </summary>
        public uint Result { get; set; }

        /// <summary>
        /// How the command ended.
        /// </summary>
        public ReplyStates ReplyState { get; private set; }

        /// <summary>
        /// Marks the command as carried out.
        /// </summary>
        public void SetRespSuccess()
        {
            ReplyState = ReplyStates.Success;
        }

        /// <summary>
        /// Marks the command as refused or failed.
        /// </summary>
        public void SetRespFail()
        {
            ReplyState = ReplyStates.Fail;
        }

        /// <summary>
        /// Marks the reply as unreadable.
        /// </summary>
        public void SetRespException()
        {
            ReplyState = ReplyStates.Exception;
        }

        /// <summary>
        /// Keeps the reply's result code and marks the command as carried out or failed.
        /// </summary>
        public void SetReplyType(bool success, uint result)
        {
            Result = result;
            ReplyState = success ? ReplyStates.Success : ReplyStates.Fail;
        }
    }
}
