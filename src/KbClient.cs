/*
 * Talks to a test fixture over a plain-text TCP link on port 8100. SendCmdkb sends strings.
 * OnReceive decodes each received block as UTF-8, acts on the first keyword it finds and stores
 * the result in Startsignset, ClError and the parsed barcode, count, mode and channel fields,
 * which are exposed through properties. Repeated "Inf:" and "TestStart" messages are counted and
 * raise an error code, and "TestConnect" messages are ignored. Resend and heartbeat do nothing,
 * and a disconnect reaches the parent as svrOffline.
 */
using System;
using System.Net.Sockets;
using System.Data;
using Common;
using BTSCS;
using Google.ProtocolBuffers;
using System.Text;

namespace Network
{
    /// <summary>
    /// /kb夹具
    /// </summary>
    public class KbClient : OnLine
    {
        /// <summary>
        /// Counts "Inf:" messages since the last "TestStart"; the fourth in a row sets Inferror.
        /// </summary>
        private int InfCount = 0;   //发送通道请求次数
        /// <summary>
        /// Counts "TestStart" messages since the last "TestOver"; the fourth in a row sets
        /// TestStarterror.
        /// </summary>
        private int TestCount = 0;   //发送启动测试动作次数
        private string SNcl;   //条码号
        private int countcl;    //数量
        private string Modecl;      //测试模式
        /// <summary>
        /// Set by every message except "TestConnect"; only the BTcpinfo setter clears it.
        /// </summary>
        private bool _bTcpinfo = false;     //TCP数据收到状态置位就置低
        /// <summary>
        /// This class sets the error but never clears it; the owner resets it through ClError.
        /// </summary>
        private Scommanderror _clerror;
        public string GetSNcl
        {
            get { return SNcl; }
        }
        public int Getcountcl
        {
            get { return countcl; }
        }
        public string GetModecl
        {
            get { return Modecl; }
        }
        /// <summary>
        /// Holds one digit per channel from the "Inf:" message; slots past the parsed count keep
        /// their earlier values.
        /// </summary>
        private int[] _istartchl = new int[240];
        public int[] IStartChl
        {
            get { return _istartchl; }
        }
        private string _gettcpinfo = string.Empty;    //收到TCP数据
        public string GetTcpinfo
        {
            get { return _gettcpinfo; }
        }
        public bool BTcpinfo
        {
            get { return _bTcpinfo; }
            set { _bTcpinfo = value; }
        }
        public Scommanderror ClError
        {
            get { return _clerror; }
            set { _clerror = value; }
        }
        public Scommand Startsignset
        {
            get { return startsign; }
            set { startsign = value; }
        }
        private KbClient.Scommand startsign;

        public KbClient(string strIP, object parent):base(strIP, parent, true)
        {

            this._port = "8100";
            this.startsign = Scommand.nostatus;
            this.InfCount = 0;
            this.TestCount = 0;
        }

        protected override void ResendCmd()
        {

        }

        protected override void SendCmdHeartBeat()
        {
        }

        /// <summary>
        /// 给夹具发送数据
        /// </summary>
        public void SendCmdkb(string StrsendDa)
        {            
            this.SendData(Encoding.Default.GetBytes(StrsendDa));
        }

        protected override void OnReceive(byte[] data, int nLen)
        {
            string getmsg = System.Text.Encoding.UTF8.GetString(data, 0, nLen);
            // The check runs before _gettcpinfo and BTcpinfo are touched, so these messages leave
            // the last text and the flag as they were.
            if (getmsg.IndexOf("TestConnect") != -1)
            {
                return;
            }
            _gettcpinfo = getmsg;
            BTcpinfo = true;
            // Keywords are tested in this order and only the first match acts, so a block that
            // contains several keywords is handled as the first one listed.
            if (_gettcpinfo.IndexOf("Inf:") != -1)         //获得信息
            {
                //判断是否获得了夹具信息
                if (InfCount == 3)
                {
                    // The check comes before the increment: calls one to three raise the count to
                    // 3, and the fourth resets it, sets the error and leaves the count at 1.
                    InfCount = 0;
                    _clerror = Scommanderror.Inferror;
                }
                InfCount++;

                // Fields are read by position, not by key: each value runs from the next "=" to
                // the next ",". For "Inf:SN=A1,N=4,M=CC,(1011)" this gives SNcl "A1", countcl 4
                // and Modecl "CC", and the text between the last "(" and the last ")" gives
                // channels 1, 0, 1, 1.
                int stidx = _gettcpinfo.IndexOf("=") + 1;    //条码
                int edidx = _gettcpinfo.IndexOf(",");
                SNcl = _gettcpinfo.Substring(stidx, edidx - stidx);
                stidx = _gettcpinfo.IndexOf("=", stidx) + 1;
                edidx = _gettcpinfo.IndexOf(",", edidx + 1);     //数量
                string st = _gettcpinfo.Substring(stidx, edidx - stidx);
                // A blank count keeps the earlier countcl.
                if (!string.IsNullOrWhiteSpace(st))
                {
                    countcl = int.Parse(st);
                }

                stidx = _gettcpinfo.IndexOf("=", stidx) + 1;   //测试模式
                edidx = _gettcpinfo.IndexOf(",", edidx + 1);
                Modecl = _gettcpinfo.Substring(stidx, edidx - stidx);

                stidx = _gettcpinfo.LastIndexOf("(") + 1;  //通道位置
                edidx = _gettcpinfo.LastIndexOf(")");
                char[] arrchl = _gettcpinfo.Substring(stidx, edidx - stidx).ToCharArray();
                // Channels filled = countcl, made at least 0 and capped by the digit count and the
                // 240 slots; with count 4 and "1011" that is 4.
                int nChl = Math.Min(Math.Max(countcl, 0), Math.Min(arrchl.Length, _istartchl.Length));
                for (int i = 0; i < nChl; i++)
                {
                    // Subtracting 48, the code of '0', turns a digit character into its value.
                    _istartchl[i] = Convert.ToInt32(arrchl[i]) - 48;
                }

                Startsignset = Scommand.connect;
            }
            else if (_gettcpinfo.IndexOf("TestStart") != -1)    //开始测试
            {
                //发送测试，清除请求信息计数
                InfCount = 0;
                if (TestCount == 3) //超时报警
                {
                    TestCount = 0;
                    _clerror = Scommanderror.TestStarterror;
                }
                TestCount++;

                Startsignset = Scommand.start;
            }
            else if (_gettcpinfo.IndexOf("Fixture:Reset") != -1)    //报清零
            {
                Startsignset = Scommand.Reset;
            }
            else if (_gettcpinfo.IndexOf("Fixture:EMG") != -1)    //报停止
            {
                Startsignset = Scommand.stop;
            }
            else if (_gettcpinfo.IndexOf("TestOver:IsOver") != -1)    //测试结束
            {
                // The end of a test restarts the TestStart count, so the next run gets three more
                // tries before an error.
                TestCount = 0;
                Startsignset = Scommand.TestOver;
            }
            else if (_gettcpinfo.IndexOf("TestData:Require") != -1)    //请求测试数据
            {
                Startsignset = Scommand.Request;
            }
        }

        protected override void OnConnectSuccess()
        {
           
        }

        protected override void OnDisconnet()
        {
            // The base handler is not called; the parent gets svrOffline with this client as the
            // payload.
            SendMsgToParent(NetEvent.type.svrOffline, 0, 0, 0, this);
        }
        //命令类型
        public enum Scommand
        {
            /// <summary>
            /// Set by the constructor; OnReceive never sets it back.
            /// </summary>
            nostatus = 0,
            connect,
            start,
            TestOver,
            Request,
            Reset,
            stop
        }
        //失败命令
        public enum Scommanderror
        {
            nostatus = 0,
            Inferror,
            TestStarterror
        }
    }
}
