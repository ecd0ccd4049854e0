using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using Common;
using NetworkBase;

namespace Network
{
    /// <summary>
    /// Receives every NetEvent that a connection raises.
    /// </summary>
    public delegate void NetMsg(NetEvent e);

    /// <summary>
    /// TCP link to the server: connects to the host given at construction on <c>_port</c>,
    /// reconnects after a drop, frames what it receives, and runs one periodic timer.
    /// </summary>
    public class OnLine : IDisposable
    {
        /// <summary>
        /// Port of the test server, read from the setting BTS_SERVER_PORT where it is set.
        /// </summary>
        public static readonly string DefaultPort = Environment.GetEnvironmentVariable("BTS_SERVER_PORT") ?? "8000";

        /// <summary>
        /// Timer period in milliseconds.
        /// </summary>
        private const int TimerPeriod = 1000;

        /// <summary>
        /// Longest wait for one connect, in milliseconds.
        /// </summary>
        private const int ConnectTimeout = 5000;

        protected string _port = DefaultPort;
        protected ushort _version;
        private readonly string _svrIP;
        private readonly object _sync = new object();
        private readonly object _sendSync = new object();
        private readonly List<byte> _listRecBuf = new List<byte>();
        private TcpClient _tcp;
        private NetworkStream _stream;
        private Timer _timer;
        private int _connectCount;
        private bool _disposed;

        public event NetMsg OnLineMsg;

        /// <summary>
        /// bStart starts the link's thread and the timer. The first connect comes one timer period
        /// later, so that subclasses may still set <c>_port</c> in their constructors.
        /// </summary>
        public OnLine(string svrIP, object parent, bool bStart)
        {
            _svrIP = svrIP;
            if (bStart)
            {
                new Thread(LinkLoop) { IsBackground = true, Name = "OnLine " + svrIP }.Start();
                _timer = new Timer(OnTimerTick, null, TimerPeriod, TimerPeriod);
            }
        }

        public string SvrIP
        {
            get { return _svrIP; }
        }

        public bool Connected
        {
            get { return _tcp != null && _tcp.Connected; }
        }

        /// <summary>
        /// Connection attempts since the last successful one.
        /// </summary>
        public int ConnectCount
        {
            get { return _connectCount; }
        }

        private void OnTimerTick(object state)
        {
            lock (_sync)
            {
                if (_disposed)
                {
                    return;
                }
                try
                {
                    OnTimer();
                }
                catch (Exception ex)
                {
                    LogErr(string.Format("OnTimer:{0}", ex));
                }
            }
        }

        /// <summary>
        /// Called every timer period: resends overdue commands and sends the heartbeat while the
        /// link is up.
        /// </summary>
        protected virtual void OnTimer()
        {
            if (Connected)
            {
                ResendCmd();
                SendCmdHeartBeat();
            }
        }

        /// <summary>
        /// Connects, reads until the link drops, and connects again one timer period later, until
        /// the connection is disposed.
        /// </summary>
        private void LinkLoop()
        {
            while (true)
            {
                Thread.Sleep(TimerPeriod);
                if (_disposed)
                {
                    return;
                }
                TcpClient tcp = Connect();
                if (_disposed)
                {
                    if (tcp != null)
                    {
                        tcp.Dispose();
                    }
                    return;
                }
                if (tcp != null)
                {
                    ReadUntilDrop(tcp);
                }
            }
        }

        private TcpClient Connect()
        {
            _connectCount++;
            TcpClient tcp = new TcpClient();
            try
            {
                tcp.ConnectAsync(_svrIP, int.Parse(_port)).Wait(ConnectTimeout);
                if (!tcp.Connected)
                {
                    throw new SocketException((int)SocketError.TimedOut);
                }
            }
            catch (Exception ex)
            {
                tcp.Dispose();
                LogErr(string.Format("连接{0}:{1}失败:{2}", _svrIP, _port, ex.GetBaseException().Message));
                SendMsgToParent(NetEvent.type.svrOffline, 0, 0, 0, this);
                return null;
            }
            lock (_sync)
            {
                _tcp = tcp;
                _stream = tcp.GetStream();
                _listRecBuf.Clear();
                _connectCount = 0;
                OnConnectSuccess();
            }
            return tcp;
        }

        private void ReadUntilDrop(TcpClient tcp)
        {
            byte[] buf = new byte[65536];
            try
            {
                NetworkStream stream = tcp.GetStream();
                while (true)
                {
                    int n = stream.Read(buf, 0, buf.Length);
                    if (n <= 0)
                    {
                        break;
                    }
                    lock (_sync)
                    {
                        OnReceive(buf, n);
                    }
                }
            }
            catch (Exception ex)
            {
                LogDebug(string.Format("接收结束:{0}", ex.GetBaseException().Message));
            }
            lock (_sync)
            {
                if (_tcp == tcp && !_disposed)
                {
                    CloseLink();
                    OnDisconnet();
                }
            }
        }

        /// <summary>
        /// Raw bytes of one read: collected and handed on frame by frame to OnResp or OnRespEx.
        /// </summary>
        protected virtual void OnReceive(byte[] data, int nLen)
        {
            for (int i = 0; i < nLen; i++)
            {
                _listRecBuf.Add(data[i]);
            }
            while (_listRecBuf.Count >= Packet.HeaderLen)
            {
                int len = Packet.GetMsgLenFromData(_listRecBuf);
                if (len < Packet.HeaderLen)
                {
                    LogErr(string.Format("帧长度错误:{0}", len));
                    _listRecBuf.Clear();
                    return;
                }
                if (len > _listRecBuf.Count)
                {
                    return;
                }
                int before = _listRecBuf.Count;
                ushort code = Packet.GetCodeFromData(_listRecBuf);
                if (Packet.IsExFrame(_listRecBuf))
                {
                    OnRespEx(code, _listRecBuf);
                }
                else
                {
                    OnResp((byte)code, _listRecBuf);
                }
                // A handler that left its frame in place has it removed here.
                if (_listRecBuf.Count == before)
                {
                    _listRecBuf.RemoveRange(0, len);
                }
            }
        }

        /// <summary>
        /// A frame with a one-byte code; the handler removes the frame.
        /// </summary>
        protected virtual void OnResp(byte cmd, List<byte> buf)
        {
            LogErr(string.Format("不识别命令：0x{0:x}", cmd));
        }

        /// <summary>
        /// A frame with a two-byte code; the handler removes the frame.
        /// </summary>
        protected virtual void OnRespEx(ushort cmd, List<byte> buf)
        {
            LogErr(string.Format("不识别命令：0x{0:x}", cmd));
        }

        /// <summary>
        /// Called on the reader's first turn after a connect.
        /// </summary>
        protected virtual void OnConnectSuccess()
        {
            LogHit("连接成功");
        }

        /// <summary>
        /// The link dropped and is already closed; the link's thread connects again.
        /// </summary>
        protected virtual void OnDisconnet()
        {
        }

        /// <summary>
        /// Resends commands whose reply is overdue; called by the timer while connected.
        /// </summary>
        protected virtual void ResendCmd()
        {
        }

        /// <summary>
        /// Sends the heartbeat; called by the timer while connected.
        /// </summary>
        protected virtual void SendCmdHeartBeat()
        {
        }

        private void CloseLink()
        {
            TcpClient tcp = _tcp;
            _tcp = null;
            _stream = null;
            _listRecBuf.Clear();
            if (tcp != null)
            {
                tcp.Dispose();
            }
        }

        /// <summary>
        /// Closes the link; the timer connects again.
        /// </summary>
        public void Disconnect()
        {
            lock (_sync)
            {
                if (_tcp != null)
                {
                    CloseLink();
                    OnDisconnet();
                }
            }
        }

        /// <summary>
        /// Writes raw bytes; false when the link is down or the write fails.
        /// </summary>
        public bool SendData(byte[] data)
        {
            NetworkStream stream = _stream;
            if (stream == null)
            {
                LogErr("未连接，发送失败");
                return false;
            }
            try
            {
                lock (_sendSync)
                {
                    stream.Write(data, 0, data.Length);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogErr(string.Format("发送失败:{0}", ex.GetBaseException().Message));
                return false;
            }
        }

        public bool SendCmd(Packet pkt)
        {
            return SendData(pkt.Encode());
        }

        /// <summary>
        /// Raises a NetEvent with this connection as its Client.
        /// </summary>
        public void SendMsgToParent(NetEvent.type t, byte devType = 0, ushort devID = 0, byte unitID = 0,
            object m1 = null, object m2 = null, object m3 = null, object m4 = null, object m5 = null)
        {
            RaiseMsg(new NetEvent() { MsgType = t, DevType = devType, DevID = devID, UnitID = unitID, Msg1 = m1, Msg2 = m2, Msg3 = m3, Msg4 = m4, Msg5 = m5 });
        }

        /// <summary>
        /// Fills the connection's own fields of e and raises it.
        /// </summary>
        protected void RaiseMsg(NetEvent e)
        {
            e.Client = this;
            e.SvrIP = _svrIP;
            OnLineMsg?.Invoke(e);
        }

        public void LogErr(string msg)
        {
            LogFile.LogErr(string.Format("[{0}] {1}", _svrIP, msg));
        }

        public void LogHit(string msg)
        {
            LogFile.LogHit(string.Format("[{0}] {1}", _svrIP, msg));
        }

        public void LogDebug(string msg)
        {
            LogFile.LogDebug(string.Format("[{0}] {1}", _svrIP, msg));
        }

        public void LogNetWork(Common.Log.Leaver level, string msg)
        {
            LogFile.LogHit(string.Format("[{0}] {1} {2}", _svrIP, level, msg));
        }

        /// <summary>
        /// Stops the timer and closes the link for good.
        /// </summary>
        public void Dispose()
        {
            lock (_sync)
            {
                _disposed = true;
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
                CloseLink();
            }
        }
    }
}
