// Part of the stand-in server: the listener that serves each client on its own thread.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandInServer
{
    /// <summary>
    /// Accepts clients on 127.0.0.1 and serves each on its own thread.
    /// </summary>
    public class Server
    {
        private readonly string _logArchive;
        private readonly DeviceTable _table;
        private readonly List<Connection> _clients = new List<Connection>();
        private readonly List<string> _heard = new List<string>();
        private readonly HashSet<ushort> _unanswered = new HashSet<ushort>();
        private readonly HashSet<ushort> _failing = new HashSet<ushort>();
        private TcpListener _listener;

        /// <summary>
        /// logArchive: the file sent to the log-download client, or null; the devices are those of
        /// devices.json beside the program.
        /// </summary>
        public Server(string logArchive)
            : this(logArchive, DeviceTable.Load(DeviceTable.DefaultPath))
        {
        }

        /// <summary>
        /// logArchive: the file sent to the log-download client, or null; table: the devices.
        /// </summary>
        public Server(string logArchive, DeviceTable table)
        {
            _logArchive = logArchive;
            _table = table;
        }

        /// <summary>
        /// Listens on the port and accepts on a background thread.
        /// </summary>
        public void Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    Connection client = new Connection(_listener.AcceptTcpClient(), _logArchive, _table, this);
                    lock (_clients)
                    {
                        _clients.Add(client);
                    }
                    new Thread(client.Run) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // Stop closed the listener.
            }
        }

        /// <summary>
        /// The requests heard so far, oldest first, each as its printed line.
        /// </summary>
        public List<string> Heard()
        {
            lock (_heard)
            {
                return new List<string>(_heard);
            }
        }

        /// <summary>
        /// Sends the packet to every connected client as a push of the server's own.
        /// </summary>
        public void Push(NetworkBase.Packet packet)
        {
            lock (_clients)
            {
                _clients.ForEach(client => client.SendAll(new[] { packet }));
            }
        }

        /// <summary>
        /// From now on requests of the code are read but not answered, as by a device that has
        /// stopped replying; false answers them again.
        /// </summary>
        public void SetUnanswered(ushort code, bool unanswered)
        {
            Switch(_unanswered, code, unanswered);
        }

        /// <summary>
        /// From now on requests of the code are answered with a failure result (1) and nothing
        /// more; false answers them with success again.
        /// </summary>
        public void SetFailing(ushort code, bool failing)
        {
            Switch(_failing, code, failing);
        }

        internal void Hear(string line)
        {
            lock (_heard)
            {
                _heard.Add(line);
            }
        }

        /// <summary>
        /// Raised with every request heard, before it is answered: its packet and its message
        /// (null for a binary request), on the thread of the client that sent it.
        /// </summary>
        public event System.Action<NetworkBase.Packet, Google.ProtocolBuffers.IMessage> Requested;

        internal void OnRequested(NetworkBase.Packet packet, Google.ProtocolBuffers.IMessage message)
        {
            Requested?.Invoke(packet, message);
        }

        internal bool IsUnanswered(ushort code)
        {
            lock (_unanswered)
            {
                return _unanswered.Contains(code);
            }
        }

        internal bool IsFailing(ushort code)
        {
            lock (_failing)
            {
                return _failing.Contains(code);
            }
        }

        private static void Switch(HashSet<ushort> codes, ushort code, bool on)
        {
            lock (codes)
            {
                if (on)
                {
                    codes.Add(code);
                }
                else
                {
                    codes.Remove(code);
                }
            }
        }

        public void Stop()
        {
            _listener.Stop();
            lock (_clients)
            {
                _clients.ForEach(client => client.Close());
            }
        }
    }
}
