namespace BTSPLUS
{
    /// <summary>
    /// Command codes of the Plus protocol.
    /// </summary>
    public static class Cmd
    {
        /// <summary>
        /// Request codes, and the codes of the replies and pushes the server sends. A reply's code
        /// is 0x8000 + its request's code. The codes 0x8201-0x822A stay clear of every code that
        /// OnRespEx takes itself (only 0x8220, the CALI reply, lies in that range), so all of them
        /// reach OnRespPlus.
        /// </summary>
        public enum CmdPlus : ushort
        {
            /// <summary>Device info (TPacketGetDeviceInfo).</summary>
            GET_DEVICE_INFO = 0x201,

            /// <summary>Channels and step files of a start (TPacketStartInfo).</summary>
            START_INFO = 0x202,

            /// <summary>Start remarks of the channels.</summary>
            START_REMARK_INFO = 0x203,

            /// <summary>Step file data.</summary>
            SEND_STEP = 0x204,

            /// <summary>DBC settings of a step file.</summary>
            SET_STEP_DBC = 0x205,

            /// <summary>Start of a test.</summary>
            START = 0x206,

            /// <summary>Confirmation of a started test.</summary>
            START_CONFIRM = 0x207,

            /// <summary>Stop (TPacketStop).</summary>
            STOP = 0x208,

            /// <summary>Resume (TPacketResume).</summary>
            CTNUE = 0x209,

            /// <summary>Jump to a step (TPacketJump).</summary>
            JUMP = 0x20A,

            /// <summary>Clear the step flags (TPacketClear).</summary>
            CLEAR = 0x20B,

            /// <summary>Versions and serial numbers (TPacketGetVersionInfo).</summary>
            GET_VERSION_INFO = 0x20C,

            /// <summary>Aux channel map (TPacketSetAuxMap).</summary>
            SET_MAP = 0x20D,

            /// <summary>One block of a file (step, firmware or configuration file).</summary>
            PUT_FILE = 0x20E,

            /// <summary>Reset a channel's step file.</summary>
            RESET_STEP = 0x20F,

            /// <summary>Move a test to another channel.</summary>
            MOVE = 0x210,

            /// <summary>Heartbeat (TPacketClientHeart).</summary>
            HEART_BEAT = 0x211,

            /// <summary>TFTP transfer (TPacketTftpFile).</summary>
            SEND_TFTP = 0x212,

            /// <summary>Parallel group (TPacketParallel).</summary>
            SET_PARALDB = 0x213,

            /// <summary>Set a reserved pause (TPacketReserveSet).</summary>
            RESERVE_PAUSE = 0x214,

            /// <summary>Read a reserved pause (TPacketReserveGet).</summary>
            GET_RESERVE_PAUSE = 0x215,

            /// <summary>New device ID (TPacketSetDevID).</summary>
            SET_DEVICEID = 0x216,

            /// <summary>Restart the main unit (TPacketRestart).</summary>
            RESTART_ZWJ = 0x217,

            /// <summary>Channel indicators (TPacketLighten).</summary>
            LIGHT = 0x218,

            /// <summary>History continue.</summary>
            TF_CTNUE = 0x219,

            /// <summary>Chamber, sensor and adapter maps (TPacketThermostat).</summary>
            SEND_TEMP_MAP = 0x21A,

            /// <summary>Device list (TPacketGetDeviceList).</summary>
            GET_DEV_LIST = 0x21B,

            /// <summary>Forget an offline device (TPacketDeleteOfflineDev).</summary>
            DELOFFLINEDEV = 0x21E,

            /// <summary>Watch a device (TPacketSelectDev).</summary>
            SELECTDEV = 0x21F,

            /// <summary>Calibration pass-through (TPacketCali); OnRespEx takes its reply.</summary>
            CALI = 0x220,

            /// <summary>Global protection (TPacketGlobalPrt).</summary>
            SEND_GLOBAL_PRT = 0x221,

            /// <summary>Sound-and-light alarms (TPacketVoiceWarmReset).</summary>
            SET_ALARM = 0x222,

            /// <summary>Device clock (TPacketRtc).</summary>
            SET_RTC = 0x223,

            /// <summary>DBC and BMS frames.</summary>
            DBC = 0x224,

            /// <summary>BMS ID search.</summary>
            SEARCH_BMS = 0x225,

            /// <summary>Press-bed control (TPacketPlcCtrl).</summary>
            PLC_CTRL = 0x227,

            /// <summary>Formation results for the press bed (TPacketPlcFormatResult).</summary>
            PLC_RESULT = 0x229,

            /// <summary>
            /// Adapter configuration (TPacketGetAdapterConfig); its reply arrives as
            /// Common.BTS.Cmd.CmdR.ZWJ_ADAPTER.
            /// </summary>
            GET_ADAPTER_CONFIG = 0x22A,

            RESP_GET_DEVICE_INFO = 0x8000 + GET_DEVICE_INFO,

            RESP_START_INFO = 0x8000 + START_INFO,

            RESP_START_REMARK_INFO = 0x8000 + START_REMARK_INFO,

            RESP_SEND_STEP = 0x8000 + SEND_STEP,

            RESP_SET_STEP_DBC = 0x8000 + SET_STEP_DBC,

            RESP_START = 0x8000 + START,

            RESP_START_CONFIRM = 0x8000 + START_CONFIRM,

            RESP_STOP = 0x8000 + STOP,

            RESP_CTNUE = 0x8000 + CTNUE,

            RESP_JUMP = 0x8000 + JUMP,

            RESP_CLEAR = 0x8000 + CLEAR,

            RESP_GET_VERSION_INFO = 0x8000 + GET_VERSION_INFO,

            RESP_SET_MAP = 0x8000 + SET_MAP,

            RESP_PUT_FILE = 0x8000 + PUT_FILE,

            RESP_RESET_STEP = 0x8000 + RESET_STEP,

            RESP_MOVE = 0x8000 + MOVE,

            RESP_HEART_BEAT = 0x8000 + HEART_BEAT,

            RESP_SEND_TFTP = 0x8000 + SEND_TFTP,

            RESP_SET_PARALDB = 0x8000 + SET_PARALDB,

            RESP_RESERVE_PAUSE = 0x8000 + RESERVE_PAUSE,

            RESP_GET_RESERVE_PAUSE = 0x8000 + GET_RESERVE_PAUSE,

            RESP_SET_DEVICEID = 0x8000 + SET_DEVICEID,

            RESP_RESTART_ZWJ = 0x8000 + RESTART_ZWJ,

            RESP_LIGHT = 0x8000 + LIGHT,

            RESP_TF_CTNUE = 0x8000 + TF_CTNUE,

            RESP_SEND_TEMP_MAP = 0x8000 + SEND_TEMP_MAP,

            RESP_GET_DEV_LIST = 0x8000 + GET_DEV_LIST,

            /// <summary>Push: a device turned abnormal (TRespAbnormalDevStatus).</summary>
            RESP_ALNORMAL_DEV_INFO = 0x821C,

            /// <summary>Push: a device's state changed (TRespUpdateDevStatus).</summary>
            RESP_UPDATEDEVSTATUS = 0x821D,

            RESP_DELOFFLINEDEV = 0x8000 + DELOFFLINEDEV,

            RESP_SELECTDEV = 0x8000 + SELECTDEV,

            RESP_SEND_GLOBAL_PRT = 0x8000 + SEND_GLOBAL_PRT,

            RESP_SET_ALARM = 0x8000 + SET_ALARM,

            RESP_SET_RTC = 0x8000 + SET_RTC,

            RESP_DBC = 0x8000 + DBC,

            RESP_SEARCH_BMS = 0x8000 + SEARCH_BMS,

            /// <summary>Push: state of the press bed (TPacketPlcStatus).</summary>
            RESP_PLC_STATUS = 0x8226,
        }
    }
}
