/*
 * Drives a log export: it asks a server, through a DownloadSvrLogClient, to compress and send back
 * its logs, turns the client's network events into progress events, and then optionally archives
 * this program's own log files with 7za.exe. StartDownload stores the request parameters and
 * creates a fresh client. When that client reports it is online, OnSvrOnline sends the request,
 * and later message types move the export through the steps CompressSvrLog, DownloadSvrLog,
 * CompressClientLog and Finish. The error handlers and both ways of finishing set IsRunning to
 * false, which raises IsRunningChangedEvent only when the value really changes. The client-log
 * step runs on its own background thread, so its events are raised from that thread.
 */
using Common;
using System;
using System.Collections.Generic;
using System.IO;

namespace Network
{
    /// <summary>
    /// 下载日志管理类
    /// </summary>
    public class DownloadLogManager
    {
        /// <summary>
        /// 下载日志事件参数
        /// </summary>
        public class DownloadLogEventArg : EventArgs
        {
            /// <summary>
            /// 进度
            /// </summary>
            public DownloadStep Step { get; set; }
            /// <summary>
            /// 状态
            /// </summary>
            public DownloadState State { get; set; }
            /// <summary>
            /// 下载服务器日志进度
            /// </summary>
            public int Progress { get; set; }
        }

        /// <summary>
        /// 下载步骤
        /// </summary>
        public enum DownloadStep
        {
            /// <summary>
            /// Steps follow this declared order during one export; CompressClientLog is skipped
            /// when IsCompressClientLog is false.
            /// </summary>
            None = 0,
            CompressSvrLog = 1,
            DownloadSvrLog = 2,
            CompressClientLog = 3,
            Finish = 4
        }

        /// <summary>
        /// 下载状态
        /// </summary>
        public enum DownloadState
        {
            /// <summary>
            /// Finish here means the step named in the same event completed. Events that set no
            /// Step, such as SvrConnectError, carry Step None, and the final Step.Finish event
            /// carries State None.
            /// </summary>
            None = 0,
            Running = 1,
            Finish = 2,
            DecodeError = 3,
            CrcError = 4,
            SvrConnectError = 5,
            WriteFileError = 6,
        }
        /// <summary>
        /// The connection for the current export; it is replaced by each StartDownload and set to
        /// null after a connection failure.
        /// </summary>
        private DownloadSvrLogClient _client = null;
        private bool _isRunning = false;

        /// <summary>
        /// 进度下载日志事件
        /// </summary>
        public event EventHandler<DownloadLogEventArg> ProgressDownloadLogEvent;
        /// <summary>
        /// 运行状态改变事件
        /// </summary>
        public event EventHandler IsRunningChangedEvent;

        /// <summary>
        /// 服务器IP
        /// </summary>
        public string SvrIP { get; set; } = "127.0.0.1";

        /// <summary>
        /// 是否启用时间
        /// </summary>
        public bool EnableDate { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string StrFilePath { get; set; }

        /// <summary>
        /// 是否运行
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return this._isRunning;
            }
            set
            {
                // The field is written before the event is raised, so handlers that read IsRunning
                // see the new value. Setting the same value twice raises nothing.
                bool changed = this._isRunning != value;
                this._isRunning = value;
                if (changed)
                {
                    this.IsRunningChangedEvent?.Invoke(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// 是否压缩客户端日志文件
        /// </summary>
        public bool IsCompressClientLog { get; set; } = true;

        /// <summary>
        /// 类实例化
        /// </summary>
        public DownloadLogManager()
        {
        }

        /// <summary>
        /// 开始下载日志文件
        /// </summary>
        /// <param name="enableDate"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="strFilePath"></param>
        public void StartDownload(bool enableDate, DateTime startTime, DateTime endTime, string strFilePath)
        {
            this.EnableDate = enableDate;
            this.StartDate = startTime;
            this.EndDate = endTime;
            this.StrFilePath = strFilePath;

            // The old client is unsubscribed before it is disposed, so late messages from it
            // cannot reach the handlers and touch the new export.
            if (this._client != null)
            {
                _client.OnLineMsg -= _client_OnLineMsg;
                this._client.Dispose();
                this._client = null;
            }
            this._client = new DownloadSvrLogClient(SvrIP, this, 272);
            this._client.OnLineMsg += _client_OnLineMsg;
            // Set only after the new client is wired up; the request itself is sent later, when
            // the client reports svrOnline.
            this.IsRunning = true;
        }

        /// <summary>
        /// 网络消息处理
        /// </summary>
        /// <param name="e"></param>
        void _client_OnLineMsg(NetEvent e)
        {
            try
            {
                // Message types not listed here are ignored. Any exception from a handler,
                // including a failed cast of e.Msg2, is logged and swallowed, so IsRunning stays
                // true in that case.
                switch (e.MsgType)
                {
                    case Network.NetEvent.type.svrOffline:
                        this.OnSvrOffline(e);
                        break;
                    case Network.NetEvent.type.svrOnline:
                        this.OnSvrOnline(e);
                        break;
                    case Network.NetEvent.type.msg1:
                        this.OnDownloadSvrLogStart(e);
                        break;
                    case Network.NetEvent.type.msg2:
                        this.OnDownloadSvrLog(e);
                        break;
                    case Network.NetEvent.type.msg3:
                        this.OnDownloadSvrLogFinish(e);
                        break;
                    case Network.NetEvent.type.msg4:
                        this.OnDownloadSvrLogDecodeErr(e);
                        break;
                    case Network.NetEvent.type.msg5:
                        this.OnDownloadSvrLogWriteErr(e);
                        break;
                    case Network.NetEvent.type.msg6:
                        this.OnDownloadSvrLogConnectErr(e);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogErr($"_client_OnLineMsg:{ex.ToString() }");
            }
        }

        /// <summary>
        /// get接口服务器离线事件处理函数
        /// </summary>
        /// <param name="e"></param>
        void OnSvrOffline(NetEvent e)
        {
            // Comparing e.Client with the current client ignores offline events from a client that
            // has already been replaced. Below 5 connection attempts nothing is reported and the
            // export stays running.
            if (e.Client.ConnectCount >= 5 && e.Client == this._client)
            {
                LogFile.LogErr("连续5次连接服务器失败，下载失败");

                //释放客户端
                this._client.Dispose();
                this._client = null;

                //进度通知
                this.ProgressDownloadLogEvent?.Invoke(this, new DownloadLogEventArg() { State = DownloadState.SvrConnectError });
                this.IsRunning = false;
            }
        }

        /// <summary>
        /// get接口服务器上线事件处理函数
        /// </summary>
        /// <param name="e"></param>
        void OnSvrOnline(NetEvent e)
        {
            // The server is asked to compress its logs first, so the first progress event reports
            // CompressSvrLog as running.
            this._client.SendGetSvrLogData(this.EnableDate, this.StartDate, this.EndDate, this.StrFilePath);
            this.ProgressDownloadLogEvent?.Invoke(this, new DownloadLogEventArg() { Step = DownloadStep.CompressSvrLog, State = DownloadState.Running });
        }

        /// <summary>
        /// 开始下载服务器日志
        /// </summary>
        /// <param name="e"></param>
        void OnDownloadSvrLogStart(NetEvent e)
        {
            // A msg1 event closes the compress step and opens the download step at 0, so listeners
            // always get two events in this order.
            this.ProgressDownloadLogEvent?.Invoke(this, new DownloadLogEventArg() { Step = DownloadStep.CompressSvrLog, State = DownloadState.Finish });
            this.ProgressDownloadLogEvent?.Invoke(this, new DownloadLogEventArg() { Step = DownloadStep.DownloadSvrLog, State = DownloadState.Running, Progress = 0 });
        }

        /// <summary>
        /// 下载服务器日志进度
        /// </summary>
        /// <param name="e"></param>
        void OnDownloadSvrLog(NetEvent e)
        {
            // e.Msg2 must hold a boxed int for this message type; any other type throws, and the
            // dispatcher catches it.
            int progress = (int)e.Msg2;
            this.ProgressDownloadLogEvent?.Invoke(this, new DownloadLogEventArg() { Step = DownloadStep.DownloadSvrLog, State = DownloadState.Running, Progress = progress });
        }

        /// <summary>
        /// 下载服务器日志完成，校验是否成功
        /// </summary>
        /// <param name="e"></param>
        void OnDownloadSvrLogFinish(NetEvent e)
        {
            // e.Msg2 carries the server's verification result as a boxed bool; false is reported
            // as CrcError and ends the export.
            bool isSuccess = (bool)e.Msg2;
            if (isSuccess == false)
            {
                this.ProgressDownloadLogEvent?.Invoke(this, new DownloadLogEventArg() { Step = DownloadStep.DownloadSvrLog, State = DownloadState.CrcError });
                this.IsRunning = false;
                return;
            }
            this.ProgressDownloadLogEvent?.Invoke(this, new DownloadLogEventArg() { Step = DownloadStep.DownloadSvrLog, State = DownloadState.Finish });

            //是否启用压缩客户端日志
            if (this.IsCompressClientLog)
            {
                //压缩客户端日志（重新开线程）                 
                new System.Threading.Thread(this.CompressClientLog) { IsBackground = true }.Start();
            } 
            else
            {
                this.ProgressDownloadLogEvent?.Invoke(this, new DownloadLogEventArg() { Step = DownloadStep.Finish });
                this.IsRunning = false;
            }
        }

        /// <summary>
        /// 下载服务器日志解码错误
        /// </summary>
        /// <param name="e"></param>
        void OnDownloadSvrLogDecodeErr(NetEvent e)
        {
            this.ProgressDownloadLogEvent?.Invoke(this, new DownloadLogEventArg() { Step = DownloadStep.DownloadSvrLog, State = DownloadState.DecodeError });
            this.IsRunning = false;
        }

        /// <summary>
        ///  下载服务器日志写入文件失败
        /// </summary>
        /// <param name="e"></param>
        void OnDownloadSvrLogWriteErr(NetEvent e)
        {
            this.ProgressDownloadLogEvent?.Invoke(this, new DownloadLogEventArg() { Step = DownloadStep.DownloadSvrLog, State = DownloadState.WriteFileError });
            this.IsRunning = false;
        }

        /// <summary>
        /// 下载服务器日志连接错误
        /// </summary>
        /// <param name="e"></param>
        void OnDownloadSvrLogConnectErr(NetEvent e)
        {
            // Unlike OnSvrOffline, this path also unsubscribes the handler before it disposes the
            // client.
            this.ProgressDownloadLogEvent?.Invoke(this, new DownloadLogEventArg() { State = DownloadState.SvrConnectError });
            this.IsRunning = false;
            if (this._client != null)
            {
                _client.OnLineMsg -= _client_OnLineMsg;
                this._client.Dispose();
                this._client = null;
            }
        }

        /// <summary>
        /// 压缩客户端日志
        /// </summary>
        void CompressClientLog()
        {
            try
            {
                this.ProgressDownloadLogEvent?.Invoke(this, new DownloadLogEventArg() { Step = DownloadStep.CompressClientLog, State = DownloadState.Running });
                // The paths below are built by string concatenation, so they rely on BaseDirectory
                // ending with a directory separator. If the logData folder is missing, GetFiles
                // throws and the catch reports WriteFileError.
                string basePath = AppDomain.CurrentDomain.BaseDirectory;
                List<string> logFileList = new List<string>();
                logFileList.AddRange(Directory.GetFiles(basePath + "logData", "*.log"));//本地日志文件
                logFileList.AddRange(Directory.GetFiles(basePath + "logData", "*.7z"));//归档的本地日志文件

                //目录
                string exportPath = System.IO.Path.GetTempPath() + "ClientLog";
                // Deleting and recreating the folder clears copies left by an earlier run,
                // including one that failed before its cleanup, so the archive holds only this
                // run's selection.
                if (Directory.Exists(exportPath))
                {
                    Directory.Delete(exportPath, true);
                }
                Directory.CreateDirectory(exportPath);

                foreach (var f in logFileList)
                {
                    // With EnableDate false, every .log and .7z file is copied.
                    if (this.EnableDate)
                    {
                        DateTime fileDate;
                        //从文件名中获取时间
                        if (this.GetDateFromFileName(f, out fileDate) == false)
                        {
                            // Used when the name holds no parseable 8-digit date. For example,
                            // "ab1234567890" yields "34567890", which fails to parse, so the
                            // creation time decides.
                            fileDate = File.GetCreationTime(f); // 创建时间
                        }

                        //文件时间是否在导出日志范围
                        if (fileDate.Date < this.StartDate.Date || fileDate.Date > this.EndDate)
                        {
                            continue;
                        }
                    }

                    string dstFileName = Path.GetFileName(f);
                    string dstFilePath = Path.Combine(exportPath, dstFileName);
                    // Overwrite is allowed because the folder was just recreated; a .log and a .7z
                    // with the same base name keep their different extensions, so they do not
                    // collide.
                    File.Copy(f, dstFilePath, true);
                }

                string cmdPath = basePath + "7za.exe";
                // 7-Zip's "a" command adds the folder to the archive at StrFilePath, and -mx=1
                // selects its fastest compression level. The quotes keep paths with spaces intact.
                string cmdArguments = "a " + "\"" + this.StrFilePath + "\"" + " " + "\"" + exportPath + "\"" + " -mx=1";
                using System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = cmdPath;
                p.StartInfo.Arguments = cmdArguments;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
                Common.LogFile.LogHit($"压缩客户端日志文件:{p.StartInfo.Arguments}");

                //启动进程，并等待执行结束
                p.Start();
                // The wait has no timeout, so this thread blocks until the compression tool exits.
                // A nonzero exit code (the archive could not be written in full) goes to the catch
                // below as WriteFileError.
                p.WaitForExit();
                if (p.ExitCode != 0)
                {
                    throw new Exception($"压缩客户端日志失败，7za退出码:{p.ExitCode}");
                }

                // The temporary folder is removed only on success; after a failure it stays until
                // the next run deletes it.
                Directory.Delete(exportPath, true);
                this.ProgressDownloadLogEvent?.Invoke(this, new DownloadLogEventArg() { Step = DownloadStep.CompressClientLog, State = DownloadState.Finish });
                // IsRunning becomes false before the Finish event, so IsRunningChangedEvent
                // handlers run before Finish listeners.
                this.IsRunning = false;
                this.ProgressDownloadLogEvent?.Invoke(this, new DownloadLogEventArg() { Step = DownloadStep.Finish });
            }
            catch (Exception e)
            {
                LogFile.LogErr(e.ToString());
                // Every failure in this method is reported as WriteFileError under
                // CompressClientLog, whatever the cause: a missing folder, a copy error, a missing
                // tool or a nonzero exit code.
                this.ProgressDownloadLogEvent?.Invoke(this, new DownloadLogEventArg() { Step = DownloadStep.CompressClientLog, State = DownloadState.WriteFileError });
                this.IsRunning = false;
            }
        }

        /// <summary>
        /// 从文件名中截取日期
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        private bool GetDateFromFileName(string filePath, out DateTime dateTime)
        {
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            // The out value is set to default first, so every false return leaves it at
            // default(DateTime).
            dateTime = default(DateTime);
            try
            {
                //文件名长度至少8位
                if (fileName.Length < 8)
                {
                    return false;
                }
                string strDate = string.Empty;
                //从文件名最后面截取日期字符
                for (int i = fileName.Length - 1; i >= 0; i--)
                {
                    // The guard i >= 7 keeps i - 7 from going negative before the digit checks
                    // index back from i.
                    if (i >= 7 && char.IsDigit(fileName[i]) && char.IsDigit(fileName[i]) && char.IsDigit(fileName[i - 1]) && char.IsDigit(fileName[i - 2])
                        && char.IsDigit(fileName[i - 3]) && char.IsDigit(fileName[i - 4]) && char.IsDigit(fileName[i - 5]) && char.IsDigit(fileName[i - 6]) && char.IsDigit(fileName[i - 7]))
                    {
                        strDate = fileName.Substring(i - 7, 8);
                        break;
                    }
                }
                if (string.IsNullOrWhiteSpace(strDate))
                {
                    return false;
                }

                //日期字符串转换日期
                if (DateTime.TryParseExact(strDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dateTime) == false)
                {
                    LogFile.LogErr("从文件名中获取日期字符转换日期失败！字符串：" + strDate);
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                LogFile.LogErr(e.ToString());
                return false;
            }

        }
    }
}
