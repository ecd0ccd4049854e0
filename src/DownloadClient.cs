using System.Collections.Generic;
using NetworkBase;

namespace Network
{
    /// <summary>
    /// Base of the download links: connects on the server's port, logs in through
    /// <see cref="SendLogin"/>, and raises svrOnline when the login reply (code 128) arrives.
    /// </summary>
    public abstract class DownloadClient : OnLine
    {
        protected DownloadClient(string svrIP, object parent, ushort version)
            : base(svrIP, parent, true)
        {
            _version = version;
        }

        protected abstract void SendLogin();

        protected override void OnConnectSuccess()
        {
            base.OnConnectSuccess();
            SendLogin();
        }

        protected override void OnResp(byte cmd, List<byte> buf)
        {
            if (cmd != 128)
            {
                base.OnResp(cmd, buf);
                return;
            }
            PacketConnectResp resp = new PacketConnectResp();
            if (resp.Decode(buf.ToArray()) < 0)
            {
                LogErr("登录回应解包失败");
                return;
            }
            LogHit("登录成功");
            SendMsgToParent(NetEvent.type.svrOnline, resp.DevType, resp.DevID);
        }
    }
}
