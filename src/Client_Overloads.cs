using System.Collections.Generic;
using BTSCS;
using Common;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        #region 命令队列
        /// <summary>
        /// The login reply: the login command at the head of the queue it was saved under is
        /// done, and the next command of that queue goes out.
        /// </summary>
        protected CmdToSvr SendNextCmd(DevType.type devType, ushort sDevID)
        {
            return SendNextCmd(devType, sDevID, CmdToSvr.CmdType.CMD_LOGIN, (uint)PacketResp.ResultType.Success);
        }

        /// <summary>
        /// A reply that carries no result of its own: the head of the queue moves on as after a
        /// success when it waits in cmdType.
        /// </summary>
        protected CmdToSvr SendNextCmd(DevType.type devType, ushort sDevID, CmdToSvr.CmdType cmdType)
        {
            return SendNextCmd(devType, sDevID, cmdType, (uint)PacketResp.ResultType.Success);
        }
        #endregion

        #region 设备初始化时的查询
        // The device set-up asks with the client itself as parent: the replies update the device
        // and are not meant for a window (OnRespGetXwjSn returns early for them).

        private void SendGetZwjIP(DevType.type devType, ushort sDevID)
        {
            SendGetZwjIP(devType, sDevID, this);
        }

        /// <summary>
        /// Reads the ZWJ serial number of a device (unit 0, channel 0, no test).
        /// </summary>
        private void SendGetZwjSnEx(DevType.type devType, ushort sDevID)
        {
            SendGetZwjSnEx(devType, sDevID, 0, 0, 0, this);
        }

        /// <summary>
        /// Reads the XWJ serial numbers of a device (unit 0, channel 0, no test).
        /// </summary>
        private void SendGetXwjSn(DevType.type devType, ushort sDevID)
        {
            SendGetXwjSn(devType, sDevID, 0, 0, 0, this);
        }

        /// <summary>
        /// Reads the versions of a device (unit 0, channel 0, no test).
        /// </summary>
        private void SendGetVersionInfo(DevType.type devType, ushort sDevID)
        {
            SendGetVersionInfo(devType, sDevID, 0, 0, 0, this);
        }

        /// <summary>
        /// Reads the channel view to refresh the XWJ online state and the calibration fixture
        /// (no parent: the reply updates the channels instead of handing the view back).
        /// </summary>
        private void SendGetChlView(DevType.type devType, ushort sDevID)
        {
            SendGetChlView(devType, sDevID, null);
        }
        #endregion

        #region 校准日志
        private string GetstrPacket(List<byte> listBuf, int nzwjPackType, int nxwjPackType)
        {
            return GetstrPacket(listBuf, nzwjPackType, nxwjPackType, 0);
        }
        #endregion
    }
}
