/*
 * Drives a KbClient against a TcpListener on the loopback address that plays the KB fixture: the
 * test writes the fixture's lines by hand and reads back what the client sends. The client
 * connects by itself once it is built, so each test starts the listener first and then accepts the
 * client's socket. State changes arrive on the client's own thread, so every check on them goes
 * through WaitFor rather than being asserted at once.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Network;
using Xunit;

namespace Network.Tests
{
    /// <summary>
    /// The KB fixture link (J64): a KbClient against a fixture played by a TcpListener on port 8100.
    /// </summary>
    public class KbClientTests
    {
        /// <summary>
        /// Polls the condition every 20 ms for up to ten seconds, then asserts it once more, so a
        /// condition still false at the deadline fails the test instead of returning quietly.
        /// </summary>
        private static void WaitFor(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                Thread.Sleep(20);
            }
            Assert.True(done());
        }

        private static void Send(NetworkStream stream, string text)
        {
            byte[] buf = Encoding.UTF8.GetBytes(text);
            stream.Write(buf, 0, buf.Length);
        }

        [Fact]
        public void InfThenTestStartUpdatesTheStateAndADropIsReportedAndReconnected()
        {
            TcpListener fixture = new TcpListener(IPAddress.Loopback, 8100);
            fixture.Start();
            KbClient client = new KbClient("127.0.0.1", null);
            bool offline = false;
            // The |= keeps the flag set once a svrOffline event for this client has come, whatever
            // is raised after it.
            client.OnLineMsg += e => offline |= e.MsgType == NetEvent.type.svrOffline && e.Msg1 == client;
            try
            {
                using (TcpClient peer = fixture.AcceptTcpClient())
                {
                    NetworkStream stream = peer.GetStream();
                    Send(stream, "Inf:SN=ABC123,Count=4,Mode=CC,Chl=(1101)");
                    WaitFor(() => client.Startsignset == KbClient.Scommand.connect);
                    Assert.Equal("ABC123", client.GetSNcl);
                    Assert.Equal(4, client.Getcountcl);
                    Assert.Equal("CC", client.GetModecl);
                    // Chl=(1101) fills the first four start flags as 1, 1, 0, 1; the fifth has no
                    // digit and stays 0.
                    Assert.Equal(new[] { 1, 1, 0, 1, 0 }, client.IStartChl[0..5]);
                    Assert.True(client.BTcpinfo);

                    client.SendCmdkb("TestConnect");
                    byte[] buf = new byte[64];
                    int n = stream.Read(buf, 0, buf.Length);
                    Assert.Equal("TestConnect", Encoding.UTF8.GetString(buf, 0, n));

                    Send(stream, "TestStart");
                    WaitFor(() => client.Startsignset == KbClient.Scommand.start);
                    Assert.Equal(KbClient.Scommanderror.nostatus, client.ClError);
                    Assert.True(client.Connected);
                    // Stopping the listener and then leaving the using block closes the accepted
                    // socket, and that is the drop the client reports.
                    fixture.Stop();
                }
                WaitFor(() => offline);
                Assert.False(client.Connected);
                // The fixture comes back: the client connects again.
                fixture.Start();
                using (TcpClient again = fixture.AcceptTcpClient())
                {
                    WaitFor(() => client.Connected);
                }
            }
            finally
            {
                // The listener on port 8100 is stopped in every case, so the next test can bind
                // the port again.
                client.Dispose();
                fixture.Stop();
            }
        }

        [Fact]
        public void TheFourthInfWithoutAStartIsAnError()
        {
            TcpListener fixture = new TcpListener(IPAddress.Loopback, 8100);
            fixture.Start();
            KbClient client = new KbClient("127.0.0.1", null);
            try
            {
                using (TcpClient peer = fixture.AcceptTcpClient())
                {
                    NetworkStream stream = peer.GetStream();
                    for (int i = 1; i <= 4; i++)
                    {
                        // Reset before each line, so WaitFor waits for this Inf's connect state
                        // and not the one the previous pass left.
                        client.Startsignset = KbClient.Scommand.nostatus;
                        Send(stream, string.Format("Inf:SN=B{0},Count=1,Mode=CC,Chl=(1)", i));
                        WaitFor(() => client.Startsignset == KbClient.Scommand.connect);
                        // Only the fourth Inf, with no TestStart between any of them, sets ClError
                        // to Inferror; the first three leave it at nostatus.
                        Assert.Equal(i < 4 ? KbClient.Scommanderror.nostatus : KbClient.Scommanderror.Inferror, client.ClError);
                    }
                }
            }
            finally
            {
                client.Dispose();
                fixture.Stop();
            }
        }
    }
}
