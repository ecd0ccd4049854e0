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

        private static DownloadLogManager.DownloadLogEventArg Export(string archivePath, Func<DownloadLogManager.DownloadLogEventArg, bool> last)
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
            manager.StartDownload(false, DateTime.Today, DateTime.Today, archivePath);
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
                DownloadLogManager.DownloadLogEventArg end = Export(archive, e => e.Step == DownloadLogManager.DownloadStep.Finish || e.State > DownloadLogManager.DownloadState.Finish);
                Assert.Equal(DownloadLogManager.DownloadStep.Finish, end.Step);
                string listing = Run7za("l \"" + archive + "\"", folder);
                Assert.Contains("server_20261201.log", listing);
                Assert.Contains(Path.Combine("ClientLog", DateTime.Now.ToString("yyyyMMdd") + ".log"), listing);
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
