/*
 * Handles the reply packets for a multi-step send sequence: SIM file, start confirmation,
 * DBC/SMBUS settings, global step protection and remark. Each handler decodes the raw bytes into a
 * reply packet and stops after logging if decoding returns a negative value. It then calls
 * SendNextCmd with the device type, device ID, the accepted command types and the reply result.
 * Some handlers pass the CmdToSvr that SendNextCmd returns to SendMsgToParent, which reports
 * success or failure to the parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using BTSCS;
using BTSPLUS;
using Common.NewCali;

namespace Network
{
	/// <summary>
	/// 客户端网络类，放置纯粹是我们自己的函数方法
	/// </summary>
	public partial class Client : OnLineEx, IClient
	{
		#region 专用类
		/// <summary>
		/// 校准结果
		/// </summary>
		private class CaliResult
		{
			public byte DevType { get; set; }
			public ushort DevID { get; set; }
			public bool cailResult { get; set; }
		}
		#endregion

        /// <summary>
        /// 收到SIM校准文件回应
        /// </summary>
        /// <param name="data">包内容</param>
        private void OnRespSendSimFile(List<byte> data)
        {
            PacketSendSimFileResp resp = new PacketSendSimFileResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr("发送SIM文件回应解包失败");
                return;
            }
            LogDebug(string.Format("SIM回应:{0}", resp.CmdTypee));

            //====获取下一步发给谁
            List<CmdToSvr.CmdType> cmdTypeList = new List<CmdToSvr.CmdType>()
            {
                CmdToSvr.CmdType.SetDBC,CmdToSvr.CmdType.SetSMBUS,CmdToSvr.CmdType.SaveSimFile,CmdToSvr.CmdType.UpgradeMove
            };
            // SendNextCmd is called before the result is checked, so it runs for failed and
            // successful replies alike; its returned command feeds the parent messages below.
            CmdToSvr tsvr = SendNextCmd((DevType.type)resp.DevType, resp.DevID, cmdTypeList, (uint)resp.Result);
            // ResultSuccess picks the branch; both branches report the step to the parent, using
            // the start channel, step and parent taken from the returned command.
            if (!ResultSuccess((int)resp.Result))
            {
                LogErr(string.Format("发送SIM文件失败,失败原因：{0}, cmdType:{1}", resp.Result, resp.CmdTypee));
                //========向技师反馈当前命令失败
                //Send two Msgs
                SendMsgToParent(tsvr, resp, NetEvent.type.failedSendStep, resp.Result, GetStartChl(tsvr), GetStartStep(tsvr), GetStartParent(tsvr), null);               
                //========向技师反馈容器及通道
                if(tsvr!=null && tsvr.CurrCmdType == CmdToSvr.CmdType.UpgradeMove)
                {
                    // The cast to CmdUpgradeMove83 relies on the null and CurrCmdType checks
                    // above. The target channel ID and channel index take the argument slots that
                    // carry the start channel and step in the other messages.
                    SendMsgToParent(tsvr, resp, NetEvent.type.failedUpgradeMove, resp.Result, (ulong)((CmdUpgradeMove83)tsvr).MoveToChl.ChlID, ((CmdUpgradeMove83)tsvr).ChlIndex, null, null);
                }
            }
            else
            {
                //========向技师反馈当前命令成功
                SendMsgToParent(tsvr, resp, NetEvent.type.successSendStep, resp.Result, GetStartChl(tsvr), GetStartStep(tsvr), GetStartParent(tsvr), null);
            }
        }

        /// <summary>
        /// 收到启动确认回应
        /// </summary>
        /// <param name="data">包内容</param>
        private void OnRespStartConfirm(List<byte> data)
        {
            //解出响应包
            PacketProtoResp resp = new PacketProtoResp(0);
            // The parser is attached before Decode so the payload is parsed as
            // ProtocStartConfirmResp; the later cast of resp.Proto depends on this.
            resp.ParseProto += ProtocStartConfirmResp.ParseFrom;
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr("启动确认回应解包失败");
                return;
            }
            //取出协议部分
            ProtocStartConfirmResp proto = (ProtocStartConfirmResp)resp.Proto;

            LogDebug(string.Format("发送启动确认回应，{0}-{1}-{2} GUID:{3}，result:{4}",
                (DevType.type)resp.DevType, resp.DevID, resp.UnitID, StrChg.BufToStr16(proto.Guid.ToArray()), resp.Result));

            //====获取下一个命令====
            //根据不同命令获取下一个命令
            CmdToSvr cmd = SendNextCmd((DevType.type)resp.DevType, resp.DevID, CmdToSvr.CmdType.SetDBC, (uint)resp.Result);
            //========向父对象反馈
            if (!ResultSuccess(resp.Result))
            {
                // Returning here means no channel list is built for a failed start.
                SendMsgToParent(cmd, resp, NetEvent.type.failedSendStart, resp.Result, null, null, null, null);
                return;
            }
            //组织回应数据
            List<Channel> listChl = new List<Channel>();
            // Each confirmed channel becomes a Channel holding only unit and channel IDs; an empty
            // ChlsList yields an empty list that is still reported as success.
            foreach (ConfirmChl cc in proto.ChlsList)
            {
                Channel chl = new Channel();
                // The casts to byte keep only the low eight bits, so an ID of 300 would become 44.
                chl.UnitID = (byte)cc.UnitID;
                chl.ChlID = (byte)cc.ChlID;
                //DevID在具体业务处设置，因为回来的回应包里是没有devid的
                listChl.Add(chl);
            }
            // On success the result argument is a literal 0 rather than resp.Result.
            SendMsgToParent(cmd, resp, NetEvent.type.successSendStart, 0, listChl, null, null, null);
        }

		/// <summary>
        /// 收到发送探测器协议信息回应
		/// </summary>
		/// <param name="data">包内容</param>
		private void OnRespSetDBC(List<byte> data)
		{
			PacketProtoResp resp = new PacketProtoResp(0);
			// Replies to both SetDBC and SetSMBUS are parsed with the same ProtocSetDBCResp
			// parser.
			resp.ParseProto += ProtocSetDBCResp.ParseFrom;
			if (resp.Decode(data.ToArray()) < 0)
			{
				LogErr("发送DBC或SMBUS信息回应解包失败");
				return;
			}
            LogDebug(string.Format("发送DBC信息回应，{0}-{1}-{2},result:{3}", 
				(DevType.type)resp.DevType, resp.DevID, resp.UnitID, resp.Result));

            //====获取下一个命令====
            //根据不同命令获取下一个命令
            List<CmdToSvr.CmdType> cmdTypeList = new List<CmdToSvr.CmdType>() { CmdToSvr.CmdType.SetDBC, CmdToSvr.CmdType.SetSMBUS, CmdToSvr.CmdType.SaveSimFile, CmdToSvr.CmdType.UpgradeMove };
            CmdToSvr cmd = SendNextCmd((DevType.type)resp.DevType, resp.DevID, cmdTypeList, (uint)resp.Result);
            // Only a failed UpgradeMove is reported to the parent here; a success or any other
            // failure sends no parent message. The null check must come before the cast.
            if (!ResultSuccess(resp.Result) && cmd != null && cmd.CurrCmdType == CmdToSvr.CmdType.UpgradeMove)
            {
                SendMsgToParent(cmd, resp, NetEvent.type.failedUpgradeMove, resp.Result, (ulong)((CmdUpgradeMove83)cmd).MoveToChl.ChlID, ((CmdUpgradeMove83)cmd).ChlIndex, null, null);
            }
		}

		/// <summary>
		/// 收到工步全局保护信息回应
		/// </summary>
		/// <param name="data">包内容</param>
		private void OnRespSetStepGlobal(List<byte> data)
		{
			PacketProtoResp resp = new PacketProtoResp(0);
			resp.ParseProto += ProtocSetStepGlobalResp.ParseFrom;
			if (resp.Decode(data.ToArray()) < 0)
			{
				LogErr("发送工步全局保护信息回应解包失败");
				return;
			}
			LogDebug(string.Format("发送工步全局保护信息回应，{0}-{1}-{2},result:{3}", 
				(DevType.type)resp.DevType, resp.DevID, resp.UnitID, resp.Result));

            //====获取下一个命令====
            //根据不同命令获取下一个命令
			List<CmdToSvr.CmdType> cmdTypeList = new List<CmdToSvr.CmdType>() { CmdToSvr.CmdType.SetDBC, CmdToSvr.CmdType.SetSMBUS,CmdToSvr.CmdType.SaveSimFile,CmdToSvr.CmdType.UpgradeMove };
            // The returned command is discarded, so this reply never produces a parent message.
            SendNextCmd((DevType.type)resp.DevType, resp.DevID, cmdTypeList, (uint)resp.Result);
        }

		/// <summary>
        /// 收到备注信息回应
		/// </summary>
		/// <param name="data">包内容</param>
        private void OnRespSetRemark(List<byte> data)
		{
			PacketProtoResp resp = new PacketProtoResp(0);
			resp.ParseProto += ProtocSetStepGlobalResp.ParseFrom;
			if (resp.Decode(data.ToArray()) < 0)
			{
				LogErr("发送备注信息回应解包失败");
				return;
			}
			LogDebug(string.Format("发送备注信息回应，{0}-{1}-{2},result:{3}",
				(DevType.type)resp.DevType, resp.DevID, resp.UnitID, resp.Result));

            //====获取下一个命令====
            //根据不同命令获取下一个命令
			List<CmdToSvr.CmdType> cmdTypeList = new List<CmdToSvr.CmdType>() { CmdToSvr.CmdType.SetDBC, CmdToSvr.CmdType.SetSMBUS};
			// Only SetDBC and SetSMBUS are accepted here, compared with the four command types in
			// the other handlers; the returned command is discarded.
			SendNextCmd((DevType.type)resp.DevType, resp.DevID, cmdTypeList, (uint)resp.Result);
        }

	}

}
