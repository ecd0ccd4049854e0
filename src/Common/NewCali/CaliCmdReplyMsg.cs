namespace Common.NewCali
{
    /// <summary>
    /// One command of the new calibration stack: what was sent (filled by the send methods), what
    /// the reply brought back and how the command ended. The caller keeps it and reads
    /// <see cref="ReplyState"/> once the reply has come.
    /// </summary>
    public class CaliCmdReplyMsg
    {
        public enum ReplyStates
        {
            /// <summary>
            /// No reply yet.
            /// </summary>
            Waiting,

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

        public DevType.type DevType { get; set; }

        public ushort DevID { get; set; }

        /// <summary>
        /// 1-based ID of the box.
        /// </summary>
        public int XwjID { get; set; }

        /// <summary>
        /// Session ID of the ZWJ frame sent; the reply carries the same.
        /// </summary>
        public uint SessionID { get; set; }

        public CaliEnum.CaliZwjPacketTypes ZwjPacketType { get; set; }

        public CaliEnum.CaliXwjPacketTypes XwjPacketType { get; set; }

        /// <summary>
        /// Range the command is about (0-based).
        /// </summary>
        public int RangeIndex { get; set; }

        /// <summary>
        /// Calibration segment the command is about (0-based).
        /// </summary>
        public int SegIndex { get; set; }

        public CaliEnum.StepADTypes StepADType { get; set; }

        /// <summary>
        /// Voltage read, in V.
        /// </summary>
        public double VoltValue { get; set; }

        /// <summary>
        /// Current read, in A.
        /// </summary>
        public double CurrValue { get; set; }

        public double TempValue { get; set; }

        /// <summary>
        /// Result code of the reply (0 = OK).
        /// </summary>
        public uint Result { get; set; }

        public ReplyStates ReplyState { get; private set; }

        public void SetRespSuccess()
        {
            ReplyState = ReplyStates.Success;
        }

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
