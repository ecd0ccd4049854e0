using System.Linq;
using Common;
using Common.NewCali;
using NetworkBase;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        #region 新校准回应分发
        /// <summary>
        /// Hands a calibration reply (32999 or 33312) to the new stack when the command it answers
        /// is one of the new stack's: an XWJ pass-through to the head of its box's queue
        /// (CmdSendCaliXwjMsg), any other frame to the head of the device queue
        /// (CmdSendCaliZwjMsg), in both cases only when the reply's session is that command's.
        /// The handlers fill the command's CaliCmdReplyMsg, then the queue moves on. False when
        /// the reply belongs to the old stack.
        /// </summary>
        private bool OnRespCaliNewStack(CaliZWJPacket pack, byte[] buf, byte btDevType, ushort sDevID, uint iResult)
        {
            DevType.type devType = (DevType.type)btDevType;
            if (pack.CmdIDEx2 == (ushort)CaliEnum.CaliZwjPacketTypes.ZWJ_MSG)
            {
                // GetXwjIdAndCmdType names the device in its log lines only.
                BTSCS.PacketProtoResp head = new BTSCS.PacketProtoResp();
                head.DevType = btDevType;
                head.DevID = sDevID;
                int nXwjID;
                CaliEnum.CaliXwjPacketTypes xwjType;
                if (!GetXwjIdAndCmdType(head, pack, out nXwjID, out xwjType))
                {
                    return false;
                }
                CaliCmdReplyMsg xwjReply = GetXwjCaliCmdReplyMsg(devType, sDevID, nXwjID);
                if (xwjReply == null || xwjReply.SessionID != pack.SessionID)
                {
                    return false;
                }
                OnCailXwjResp(pack, xwjReply);
                LogCaliPacket.LogHit(GetstrPacket(buf.ToList(), pack.CmdIDEx2, (int)xwjType, CaliReplyLogFlag(xwjReply)));
                SendNextCmd(devType, sDevID, nXwjID, CmdToSvr.CmdType.FixTask, iResult);
                return true;
            }
            CaliCmdReplyMsg zwjReply = GetZwjCaliCmdReplyMsg(devType, sDevID);
            if (zwjReply == null || zwjReply.SessionID != pack.SessionID)
            {
                return false;
            }
            OnCailZwjResp(pack, zwjReply);
            LogCaliPacket.LogHit(GetstrPacket(buf.ToList(), pack.CmdIDEx2, 0, CaliReplyLogFlag(zwjReply)));
            SendNextCmd(devType, sDevID, CmdToSvr.CmdType.FixTask, iResult);
            return true;
        }

        // Direction flag of a received packet's log line: 1 = success, 2 = failure.
        private static byte CaliReplyLogFlag(CaliCmdReplyMsg reply)
        {
            return (byte)(reply.ReplyState == CaliCmdReplyMsg.ReplyStates.Success ? 1 : 2);
        }
        #endregion
    }
}
