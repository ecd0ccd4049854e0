/*
 * Carries one network notification from a client to its parent. It holds the device identity
 * (server IP, device type, device, unit and id fields), a result code, the event kind in MsgType,
 * the sending OnLine client and five untyped payload slots whose meaning depends on the kind. The
 * nested type enum lists the kinds; the clients here raise svrOffline from KbClient and msg1 to
 * msg6 from DownloadSvrLogClient. NetEventResetStep adds a channel id, NetEventMove adds a source
 * device, unit and channel plus a channel id, and NetEventHisContinue adds a test id on top of
 * NetEventMove.
 */
using System;
using Common;

namespace Network
{
    /// <summary>
    /// 网络数据事件.
    /// </summary>
    public class NetEvent : EventArgs
    {
        private string _svrIP = string.Empty;
        public string SvrIP
        {
            get { return _svrIP; }
            set { _svrIP = value; }
        }

        /// <summary>
        /// DevType and DevTypee share this byte, so setting either changes both; DevTypee casts to
        /// byte, so only enum values 0 to 255 survive the round trip.
        /// </summary>
        private byte _devType = 0;
        public byte DevType
        {
            get { return _devType; }
            set { _devType = value; }
        }
        public DevType.type DevTypee
        {
            get { return (DevType.type)_devType; }
            set { _devType = (byte)value; }
        }

        private ushort _devID = 0;
        public ushort DevID
        {
            get { return _devID; }
            set { _devID = value; }
        }

        private byte _unitID = 0;
        public byte UnitID
        {
            get { return _unitID; }
            set { _unitID = value; }
        }
        private uint _nuid = 0;
        public uint Nuid
        {
            get { return _nuid; }
            set { _nuid = value; }
        }
        private ushort _midType = 0;
        public ushort MidType
        {
            get { return _midType; }
            set { _midType = value; }
        }

        public uint GlobalCmdIndex { get; set; }
        private object _parent = null;
        public object Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        private UInt32 _result = 0;
        public UInt32 Result
        {
            get { return _result; }
            set { _result = value; }
        }

        /// <summary>
        /// A new event reads as undefine until MsgType is set.
        /// </summary>
        private type _type = type.undefine;
        public type MsgType
        {
            get { return _type; }
            set { _type = value; }
        }

        private OnLine _client = null;
        public OnLine Client
        {
            get { return _client; }
            set { _client = value; }
        }

        /// <summary>
        /// Msg1 to Msg5 are untyped: a reader must cast each one to what the sender stored for that
        /// MsgType, and a wrong cast throws InvalidCastException in the reader.
        /// </summary>
        private Object _msg1 = null;
        public Object Msg1
        {
            get { return _msg1; }
            set { _msg1 = value; }
        }

        private Object _msg2 = null;
        public Object Msg2
        {
            get { return _msg2; }
            set { _msg2 = value; }
        }

        private Object _msg3 = null;
        public Object Msg3
        {
            get { return _msg3; }
            set { _msg3 = value; }
        }

        private Object _msg4 = null;
        public Object Msg4
        {
            get { return _msg4; }
            set { _msg4 = value; }
        }

        private Object _msg5 = null;
        public Object Msg5
        {
            get { return _msg5; }
            set { _msg5 = value; }
        }

        public NetEvent()
        {

        }

        /// <summary>
        /// Values count up from the last explicit one, so svrOnline is 1 and svrOffline is 2. Each
        /// explicit value starts a new run. Inserting a member shifts every later value in its run,
        /// which matters wherever the number is stored or compared.
        /// </summary>
        public enum type
        {
            undefine = 0,
            svrOnline,
            svrOffline,
            updateDev,
            updateChlMap,
            updateParal,
            getChlInfo,
            GetChlView,
            RecRtData,
            RecPlcData,
            OnGetDevList,
            OnUpDevStatus,
            GetSvrVersion,
            failedGetChlView,
            failedDelMapDb,
            failedSetMapDb,
            failedSendBarcode,
            failedSendMap,
            failedSendAux,
            failedSendStep,
            failedSendStart,
            successSendStart,
            successStartStep,
            StartTestID,
            failedMove,
            getPopedom,
            SetPopedom,
            GetVersionInfo,
            GetZwjSnEx,
            GetXwjSn,
            GetZwjIP,
            GetZwjSn,
            GetZwjVer,
            GetXwjVer,
            SendUpdateZwj,
            UpdateZwjTimeOut,
            SendUpdateXwj,
            UpdateXwjTimeOut,
            updateXwjProgress,
            FormationResult,
            StartTestTimeOut,
            DiskAlarm,
            PrtChanged,
            failedSetParal,
            failedReservePause,
            getReservePause,
            specialContinue,
            getDevInfo,
            failedSendTempMap,
            updateTempBoxMap,
            DelCombMap,
            failedSendChlInfo,		//没有给电脑单元发startdata
            failedStartConfirm,		//用户界面启动确认失败
            failedSendStartRemark,
            SetTftp,
            successSendBarcode,
            successSendMap,
            successSendAux,
            successSendStep,
            ServiceStatus,
            FailedModifyDevID,
            UpdateDevCailToolStatus,	//一个夹具刷新结束
            SetParal,					//下一次启动时串联启动
            getReservePausePlus,
            GetXwjVerEx,
            failedHisContinue,
            failedUpgradeMove,
            UpgradeMoveTimeOut,
            failedSetTempMap,
            successSetTempMap,
            PanException,
            failedGetDevList,
            AbnormalDevStatus,
            DevInfoPlus,
            ClientHeartBeatResp,	//客户端心跳回应
            GetLastDfTime,
            EncodeStepFailed,
            failedSendWaterMap,
            failedSendPressureMap,
            failedSendHeightGaugeMap,
            failedTempBoxCtrl,
            failedWaterCtrl,
            failedPressureCtrl,
            ClearFlag,
            Continue,
            ResetStep,
            DelOfflineDev,
            SetParalToDb,
            DelParalToDb,
            HisContinueTimeout,
            successSetMapDb,
            failedUpgradeContinue,
            SetTempBoxResult,
            ResetStepResult,
            MoveSuccess,
            HisContinueSuccess,
            SearchBmsIdSuccess,
            SearchBmsIdFail,
            RefreshZwjStatus,
            GetZwjAdapterSuccess,
            GetZwjAdapterFail,
            SendAdapterMapFailed,
            SendAdapterMapSuccess,
            SendAdapterJsonConfSuccess,
            SendAdapterJsonConfFail,
            SendGlobalPrtSuccess,
            /// <summary>
            /// The run starts here, so GetChlList9 is 6001, SetStep9 is 6002 and Start9 is 6003.
            /// </summary>
            updateDev9 = 6000,		// 单元状态上报
            GetChlList9,
            SetStep9,
            Start9,
            Stop9,
            Continue9,
            Jump9,
            ClearAlarm9,
            ResetStep9,
            RestBarcode9,			// 绑定条码
            SetChlImage9,
            ChlMove9,
            SetChlTestInfoSrc9,
            SetChlStatus9,			// 设置通道状态专用-一般为启动测试后变为准备完成
            CheckChlUploadDF9,		// 触发上传一次df数据
            ChlBindTempBox9,		// 绑定温箱
            ChlUnBindTempBox9,		// 解绑温箱
            SendTempBoxProtocalSuccess9,//设置温箱成功返回
            SendTempBoxProtocalFail9,	//设置温箱失败返回
            SetTempBoxCtrlName9,		//设置温箱名称
            GetTempBoxCtrlList9,
            GetTempBoxCtrlRunDatas9,
            /// <summary>
            /// Two more runs follow: CaliOk is 7001, and GetNdcInfoSuccess is 9001 up to
            /// GetNdcDataSuccess at 9003.
            /// </summary>
            CaliInfoRemove = 7000,
            CaliOk,
            GetNdcInfoFailed = 9000,
            GetNdcInfoSuccess,
            GetNdcDataFailed,	//接收ndc数据失败
            GetNdcDataSuccess,	//接收ndc数据成功
            /// <summary>
            /// DownloadSvrLogClient sends these at download events. msg1 is sent at START, msg2
            /// with each progress percent and msg3 at END with the CRC result. msg4 is sent when a
            /// data reply fails to decode, msg5 when writing the file fails and msg6 on disconnect.
            /// msg1 is 10000 and msg6 is 10005.
            /// </summary>
            msg1 = 10000,	//接收到改变状态，如服务器升级的第一个包，更新断点续传的日志文件
            msg2,	//接收到续传的服务器升级的包
            msg3,	//服务器升级完毕
            msg4,	//断点续传过程中，服务器断开
            msg5,	//写入dll升级包时出现异常
            msg6,
            msg7,
            msg8,
            msg9,
            msg10,
        }
    }

    /// <summary>
    /// Adds only a channel number to the base fields; ChlID starts at 0.
    /// </summary>
    public class NetEventResetStep : NetEvent
    {
        public NetEventResetStep()
        {

        }

        private Int32 _channel = 0;
        public Int32 ChlID
        {
            get { return _channel; }
            set { _channel = value; }
        }
    }

    /// <summary>
    /// Keeps the source device type, device, unit and channel in the MoveFrom fields next to its
    /// own ChlID; MoveFromDevType and MoveFromDevTypee share one byte with the same 0 to 255 limit
    /// as DevType.
    /// </summary>
    public class NetEventMove : NetEvent
    {
        public NetEventMove()
        {
        }
        private byte _MoveFromDevType = 0;
        public byte MoveFromDevType
        {
            get { return _MoveFromDevType; }
            set { _MoveFromDevType = value; }
        }
        public DevType.type MoveFromDevTypee
        {
            get { return (DevType.type)_MoveFromDevType; }
            set { _MoveFromDevType = (byte)value; }
        }

        private ushort _moveFromDevID = 0;
        public ushort MoveFromDevID
        {
            get { return _moveFromDevID; }
            set { _moveFromDevID = value; }
        }

        private byte _moveFromUnitID = 0;
        public byte MoveFromUnitID
        {
            get { return _moveFromUnitID; }
            set { _moveFromUnitID = value; }
        }

        private Int32 _moveFromChlID = 0;
        public Int32 MoveFromChlID
        {
            get { return _moveFromChlID; }
            set { _moveFromChlID = value; }
        }

        private Int32 _chlID = 0;
        public Int32 ChlID
        {
            get { return _chlID; }
            set { _chlID = value; }
        }
    }

    /// <summary>
    /// Inherits every NetEventMove field and adds HisTestID; because of that base, a handler that
    /// tests for NetEventMove also matches these events.
    /// </summary>
    public class NetEventHisContinue : NetEventMove
    {
        public NetEventHisContinue()
        {
        }
        private UInt32 _hisTestID = 0;
        public UInt32 HisTestID
        {
            get { return _hisTestID; }
            set { _hisTestID = value; }
        }
    }
}
