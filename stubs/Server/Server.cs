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
        private readonly List<TcpClient> _clients = new List<TcpClient>();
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
                    TcpClient tcp = _listener.AcceptTcpClient();
                    lock (_clients)
                    {
                        _clients.Add(tcp);
                    }
                    new Thread(new Connection(tcp, _logArchive, _table).Run) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // Stop closed the listener.
            }
        }

        /// <summary>
        /// Stops listening and drops every client.
        /// </summary>
        public void Stop()
        {
            _listener.Stop();
            lock (_clients)
            {
                foreach (TcpClient tcp in _clients)
                {
                    tcp.Dispose();
                }
            }
        }
    }
}
