using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Common;
using Network;
using StandInServer;
using Xunit;

// The tests share the server's port and the fixture's port, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Network.Tests
{
    /// <summary>
    /// The log export (J65, J66): the server's archive is downloaded and the client's logs are added.
    /// </summary>
    public class DownloadLogManagerTests
    {
        private static string Run7za(string args, string folder)
        {
            ProcessStartInfo start = new ProcessStartInfo("7za", args) { WorkingDirectory = folder, RedirectStandardOutput = true };
            using (Process p = Process.Start(start))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                return output;
            }
        }

        private static DownloadLogManager.DownloadLogEventArg Export(string archivePath, Func<DownloadLogManager.DownloadLogEventArg, bool> last, bool enableDate = false)
        {
            DownloadLogManager manager = new DownloadLogManager();
            DownloadLogManager.DownloadLogEventArg seen = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            manager.ProgressDownloadLogEvent += (sender, e) =>
            {
                if (last(e))
                {
                    seen = e;
                    done.Set();
                }
            };
            // Now, not Today: a start date with a time of day still takes in that whole day.
            manager.StartDownload(enableDate, DateTime.Now, DateTime.Now, archivePath);
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            // The manager may clear IsRunning just after its last event.
            Assert.True(SpinWait.SpinUntil(() => !manager.IsRunning, 5000));
            return seen;
        }

        [Fact]
        public void TheExportHoldsTheServersLogAndTheClientsLog()
        {
            string folder = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "server_20261201.log"), "server line\n");
            Run7za("a svr.7z server_20261201.log", folder);
            LogFile.LogHit("client line");
            Server server = new Server(Path.Combine(folder, "svr.7z"));
            server.Start(int.Parse(OnLine.DefaultPort));
            try
            {
                string archive = Path.Combine(folder, "export.7z");
                Func<DownloadLogManager.DownloadLogEventArg, bool> over = e => e.Step == DownloadLogManager.DownloadStep.Finish || e.State > DownloadLogManager.DownloadState.Finish;
                string clientLog = Path.Combine("ClientLog", DateTime.Now.ToString("yyyyMMdd") + ".log");
                DownloadLogManager.DownloadLogEventArg end = Export(archive, over);
                Assert.Equal(DownloadLogManager.DownloadStep.Finish, end.Step);
                string listing = Run7za("l \"" + archive + "\"", folder);
                Assert.Contains("server_20261201.log", listing);
                Assert.Contains(clientLog, listing);

                // With the date filter on, today's client log is still packed.
                archive = Path.Combine(folder, "dated.7z");
                Assert.Equal(DownloadLogManager.DownloadStep.Finish, Export(archive, over, true).Step);
                Assert.Contains(clientLog, Run7za("l \"" + archive + "\"", folder));

                // Two downloads on one client: the second file is the server's file again, and its
                // CRC checks.
                using (DownloadSvrLogClient client = new DownloadSvrLogClient("127.0.0.1", null, 272))
                {
                    ManualResetEventSlim online = new ManualResetEventSlim();
                    AutoResetEvent ended = new AutoResetEvent(false);
                    bool crcOk = false;
                    client.OnLineMsg += e =>
                    {
                        if (e.MsgType == NetEvent.type.svrOnline)
                        {
                            online.Set();
                        }
                        else if (e.MsgType == NetEvent.type.msg3)
                        {
                            crcOk = (bool)e.Msg2;
                            ended.Set();
                        }
                    };
                    Assert.True(online.Wait(TimeSpan.FromSeconds(10)));
                    string copy = Path.Combine(folder, "copy.7z");
                    for (int i = 0; i < 2; i++)
                    {
                        client.SendGetSvrLogData(false, DateTime.Today, DateTime.Today, copy);
                        Assert.True(ended.WaitOne(TimeSpan.FromSeconds(10)));
                        Assert.True(crcOk);
                        Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "svr.7z")), File.ReadAllBytes(copy));
                    }
                }

                // A server file that is no 7z archive: 7za cannot add the client's logs, and the
                // export ends in a write error, not in Finish.
                File.WriteAllText(Path.Combine(folder, "svr.7z"), "server line\n");
                end = Export(Path.Combine(folder, "plain.7z"), over);
                Assert.Equal(DownloadLogManager.DownloadStep.CompressClientLog, end.Step);
                Assert.Equal(DownloadLogManager.DownloadState.WriteFileError, end.State);
            }
            finally
            {
                server.Stop();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void WithNoServerTheExportEndsInAConnectError()
        {
            string archive = Path.Combine(Path.GetTempPath(), "none-" + Guid.NewGuid().ToString("N") + ".7z");
            DownloadLogManager.DownloadLogEventArg end = Export(archive, e => e.State == DownloadLogManager.DownloadState.SvrConnectError);
            Assert.Equal(DownloadLogManager.DownloadStep.None, end.Step);
            Assert.False(File.Exists(archive));
        }
    }
}
