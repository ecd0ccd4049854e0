using System;
using System.Collections.Generic;
using BTSCS;
using Common;
using Common.Nda;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        #region RTC回应
        /// <summary>
        /// Reply to a clock setting of a classic device; only logged, as the Plus reply is.
        /// </summary>
        private void OnRespSetRtc(List<byte> data)
        {
            PacketSetRtcResp resp = new PacketSetRtcResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("设置RTC回应解包失败"));
                return;
            }
            if (!ResultSuccess(resp.Result))
            {
                LogErr(string.Format("{0}-{1}设置RTC回应失败:{2}", (DevType.type)resp.DevType, resp.DevID, (PacketResp.Result)resp.Result));
                return;
            }
            LogDebug(string.Format("{0}-{1}设置RTC回应:{2}", (DevType.type)resp.DevType, resp.DevID, (PacketResp.Result)resp.Result));
        }
        #endregion

        #region 刷新Df回应
        /// <summary>
        /// Reply to <see cref="SendFlushDf"/>; it carries only the result, which is logged.
        /// </summary>
        private void OnRespFlushDf(List<byte> data)
        {
            PacketProtoResp resp = new PacketProtoResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("DF缓存数据分解保存回应解包失败"));
                return;
            }
            if (!ResultSuccess(resp.Result))
            {
                LogErr(string.Format("设备{0}-{1}DF缓存数据分解保存失败，result:{2}", (DevType.type)resp.DevType, resp.DevID, (PacketResp.Result)resp.Result));
                return;
            }
            LogDebug(string.Format("设备{0}-{1}DF缓存数据分解保存回应，result:{2}", (DevType.type)resp.DevType, resp.DevID, (PacketResp.Result)resp.Result));
        }
        #endregion

        #region TFTP回应
        /// <summary>
        /// Reply to a TFTP command of a classic device; as with the Plus reply, ZWJ and XWJ files
        /// are passed on as SetTftp.
        /// </summary>
        private void OnRespSetTftp(List<byte> data)
        {
            PacketSetTftpResp resp = new PacketSetTftpResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送TFTP指令回应解包失败"));
                return;
            }
            LogDebug(string.Format("发送TFTP指令回应，{0}-{1}，result:{2},type:{3}", (DevType.type)resp.DevType, resp.DevID, resp.Result, resp.FileType));
            if (resp.FileType == (uint)FtpUpgradeType.UpgradeType.Zwj || resp.FileType == (uint)FtpUpgradeType.UpgradeType.Xwj)
            {
                SendMsgToParent(null, resp, NetEvent.type.SetTftp, resp.Result, resp.FileType);
            }
        }
        #endregion

        #region 发送DBC回应
        /// <summary>
        /// Reply to BMS (DBC) frames sent to a classic device; it carries only the result, which is
        /// logged.
        /// </summary>
        private void OnRespSendDBC(List<byte> data)
        {
            PacketProtoResp resp = new PacketProtoResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送DBC回应解包失败"));
                return;
            }
            if (!ResultSuccess(resp.Result))
            {
                LogErr(string.Format("发送DBC信息回应失败，{0}-{1}-{2},result:{3}", (DevType.type)resp.DevType, resp.DevID, resp.UnitID, (PacketResp.Result)resp.Result));
                return;
            }
            LogDebug(string.Format("发送DBC信息回应，{0}-{1}-{2},result:{3}", (DevType.type)resp.DevType, resp.DevID, resp.UnitID, (PacketResp.Result)resp.Result));
        }
        #endregion

        #region 最后一条DF数据时间
        /// <summary>
        /// The time of a channel's last saved data-file record: GetLastDfTime with Msg1 the
        /// result, Msg2 the channel and Msg3 the time (DateTime.MinValue when the server has none).
        /// </summary>
        private void OnRespGetLastRecDfTime(List<byte> data)
        {
            PacketGetLastRecDfTimeResp resp = new PacketGetLastRecDfTimeResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("获取最后一条DF数据时间回应解包失败"));
                return;
            }
            DateTime lastTime = ToDateTime(resp.LastTime);
            LogDebug(string.Format("获取最后一条DF数据时间回应，{0}-{1}-{2}-{3}，result:{4}，time:{5}",
                (DevType.type)resp.DevType, resp.DevID, resp.UnitID, resp.ChlID, (PacketResp.Result)resp.Result, lastTime));
            SendMsgToParent(null, resp, NetEvent.type.GetLastDfTime, resp.Result, (int)resp.ChlID, lastTime);
        }

        // A calendar time of the wire; DateTime.MinValue when its fields are no date.
        private static DateTime ToDateTime(NdaDefine.SYSTEMTIME t)
        {
            try
            {
                return new DateTime(t.wYear, t.wMonth, t.wDay, t.wHour, t.wMinute, t.wSecond, t.wMilliseconds);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MinValue;
            }
        }
        #endregion

        #region 外部设备控制回应
        /// <summary>
        /// Reply to a control command for an external device (chamber, water probe, pressure box):
        /// a failure is passed on as the failed event of that kind of device.
        /// </summary>
        private void OnRespSendOtherDevCtrl(List<byte> data)
        {
            PacketSendOtherDevCtrlResp resp = new PacketSendOtherDevCtrlResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("外部设备控制回应解包失败"));
                return;
            }
            OtherDev.type otherDevType = (OtherDev.type)resp.OtherDevType;
            if (ResultSuccess(resp.Result))
            {
                LogDebug(string.Format("外部设备控制回应，{0}-{1}，{2}-{3}", (DevType.type)resp.DevType, resp.DevID, otherDevType, resp.OtherDevID));
                return;
            }
            LogErr(string.Format("外部设备控制失败，{0}-{1}，{2}-{3}，result:{4}", (DevType.type)resp.DevType, resp.DevID, otherDevType, resp.OtherDevID, (PacketResp.Result)resp.Result));
            switch (otherDevType)
            {
                case OtherDev.type.TempBox:
                    SendMsgToParent(null, resp, NetEvent.type.failedTempBoxCtrl, resp.Result, resp.OtherDevID);
                    break;
                case OtherDev.type.WaterProbe:
                    SendMsgToParent(null, resp, NetEvent.type.failedWaterCtrl, resp.Result, resp.OtherDevID);
                    break;
                case OtherDev.type.PressuerTempbox:
                    SendMsgToParent(null, resp, NetEvent.type.failedPressureCtrl, resp.Result, resp.OtherDevID);
                    break;
                default:
                    // Other kinds have no failed event of their own; the log line above is all.
                    break;
            }
        }
        #endregion
    }
}
