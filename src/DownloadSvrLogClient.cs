/*
 * Downloads a server log file into a local path. SendGetSvrLogData stores the date range and
 * target path, and OnRespEx routes each 0x804E reply to OnRespGetSvrLogData, which acts on the
 * reply's Progress stage. START deletes the old file and reads the total length. DOING adds bytes
 * to an in-memory buffer that is written to disk in chunks of at least 1 MiB. END writes the rest
 * and compares a running CRC with the server's. Transfer fields are reset only on START, and the
 * parent is told of progress and outcome through NetEvent msg1 to msg6.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using Common;
using System.Linq;
using BTSCS;
using Google.ProtocolBuffers;
using MISC;

namespace Network
{
    public class DownloadSvrLogClient : DownloadClient
    {
        private bool _enableTime = false;
        private DateTime _startTime;
        private DateTime _endTime;
        private string _strFilePath = string.Empty;
        /// <summary>
        /// Total size read from the START reply; it is the divisor of the progress percent.
        /// </summary>
        private UInt64 _fileLen = 0;
        /// <summary>
        /// Total bytes received since START; unlike the pending list, it is not reduced when a
        /// chunk is written to the file.
        /// </summary>
        private int _dataBufLen = 0;
        private int _currDataBufLen = 0;
        /// <summary>
        /// File offset where the next chunk is written; it grows by each chunk's length.
        /// </summary>
        private int _currFilePos = 0;
        /// <summary>
        /// Received bytes not yet written to the file.
        /// </summary>
        private List<byte> _listCurrDataBuf = new List<byte>();
        /// <summary>
        /// Checksum fed with each chunk as it is written, so at END it covers the file's bytes in
        /// order.
        /// </summary>
        private Crc32 crc32 = new Crc32();

        public DownloadSvrLogClient(string strIP, object parent, UInt16 version = 0x110)
            : base(strIP, parent, version)
        {
        }

        protected override void SendLogin()
        {
            PacketConnect pc = new PacketConnect();
            // Login sends client type 26 and the version passed to the constructor, 0x110 by
            // default.
            pc.ClientType = 26;
            pc.Version = base._version;
            this.LogHit("DownloadSvrLogClient 发送登录命令");
            SendCmd(pc);
        }

        protected override void OnDisconnet()
        {
            // Base handling runs first, then the parent gets msg6; a disconnect in the middle of a
            // transfer raises no msg4 or msg5.
            base.OnDisconnet();
            SendMsgToParent(NetEvent.type.msg6);
        }

        protected override void OnRespEx(ushort sCmd, List<byte> listRecBuf)
        {
            try
            {
                // Reply codes are request ids with the high bit set: 0x804D answers request 77
                // (0x4D) and 0x804E answers request 78 (0x4E).
                switch (sCmd)
                {
                    case 0x804D: //获得服务器日志信息
                        OnRespGetSvrLogInfo(listRecBuf);
                        break;
                    case 0x804E: //获得服务器日志数据
                        OnRespGetSvrLogData(listRecBuf);
                        break;
                      default:
                        LogErr(string.Format("不识别命令：0x{0:x}", sCmd));
                        break;
                }
            }
            catch (Exception ex)
            {
                this.LogErr(string.Format("解析回应扩展包异常2:{0}", ex.ToString()));
            }
            // The handled message is removed from the shared receive buffer even if the handler
            // threw, because the exception is caught above; if the header claims more bytes than
            // are buffered, the whole buffer is discarded instead.
            ushort nMsgLen = Packet.GetMsgLenFromData(listRecBuf);
            if (nMsgLen <= listRecBuf.Count)
            {
                listRecBuf.RemoveRange(0, nMsgLen);
                return;
            }
            listRecBuf.Clear();
        }

        public void SendGetSvrLogInfo(bool enableTime, DateTime startDate, DateTime endDate, string strFilePath)
        {
            _enableTime = enableTime;
            _startTime = startDate;
            _endTime = endDate;
            _strFilePath = strFilePath;

            // Request 77 attaches the date range only when enableTime is true, otherwise both time
            // fields stay unset; only year, month and day are sent, so the time of day is dropped.
            PacketProto packet = new PacketProto(77, ProtocGetLogInfo.DefaultInstance);
            ProtocGetLogInfo.Builder builder = (packet.Proto as ProtocGetLogInfo).ToBuilder();
            if (enableTime)
            {
                ProtocTime.Builder startBuilder = ProtocTime.CreateBuilder();
                startBuilder.SetYear(startDate.Year);
                startBuilder.SetMonth(startDate.Month);
                startBuilder.SetDay(startDate.Day);

                ProtocTime.Builder endBuilder = ProtocTime.CreateBuilder();
                endBuilder.SetYear(endDate.Year);
                endBuilder.SetMonth(endDate.Month);
                endBuilder.SetDay(endDate.Day);

                builder.StartTime = startBuilder.Build();
                builder.EndTime = endBuilder.Build();
            }
            packet.Proto = builder.Build();
            this.LogHit(string.Format("获取服务器日志信息，{0}-{1}-{2}",enableTime, startDate, endDate));
            SendCmd(packet);
        }

        private void OnRespGetSvrLogInfo(List<byte> data)
        {
            // The result of this reply is only logged; no transfer field changes here.
            PacketProtoResp packet = new PacketProtoResp(0, null);
            packet.ParseProto += ProtocGetLogInfoResp.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                this.LogErr(string.Format("获取服务器日志信息回应解包失败"));
                return;
            }
            PacketGetZwjFileInfoResp.ResultType ret = (PacketGetZwjFileInfoResp.ResultType)packet.Result;
            this.LogHit(string.Format("获取服务器日志信息回应:{0}", ret));
        }

        public void SendGetSvrLogData(bool enableTime, DateTime startDate, DateTime endDate, string strFilePath)
        {
            _enableTime = enableTime;
            _startTime = startDate;
            _endTime = endDate;
            _strFilePath = strFilePath;

            // Request 78 always sets StartTime and EndTime, unlike the info request; with
            // enableTime false both are empty ProtocTime messages.
            PacketProto packet = new PacketProto(78, ProtocGetLogData.DefaultInstance);
            ProtocGetLogData.Builder builder = (packet.Proto as ProtocGetLogData).ToBuilder();
            ProtocTime.Builder startBuilder = ProtocTime.CreateBuilder();
            ProtocTime.Builder endBuilder = ProtocTime.CreateBuilder();
            if (_enableTime)
            {
                startBuilder.SetYear(_startTime.Year);
                startBuilder.SetMonth(_startTime.Month);
                startBuilder.SetDay(_startTime.Day);

                endBuilder.SetYear(_endTime.Year);
                endBuilder.SetMonth(_endTime.Month);
                endBuilder.SetDay(_endTime.Day);
            }
            builder.StartTime = startBuilder.Build();
            builder.EndTime = endBuilder.Build();
            packet.Proto = builder.Build();
            this.LogHit(string.Format("获取服务器日志数据：enableTime:{0},start:{1},end:{2}",_enableTime, _startTime, _endTime));
            SendCmd(packet);
        }

        private void OnRespGetSvrLogData(List<byte> data)
        {
            PacketProtoResp packet = new PacketProtoResp(0, null);
            packet.ParseProto += ProtocGetLogDataResp.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                this.LogErr(string.Format("获取服务器日志数据回应解包失败"));
                SendMsgToParent(NetEvent.type.msg4);
                return;
            }
            // Result carries the stage, and DataBuf holds the file length at START, file bytes
            // during DOING and a checksum at END.
            ProtocGetLogDataResp.Types.Progress operate = (ProtocGetLogDataResp.Types.Progress)packet.Result;
            ProtocGetLogDataResp resp = packet.Proto as ProtocGetLogDataResp;

            if (operate == ProtocGetLogDataResp.Types.Progress.START)
            {
                // Every counter and the checksum restart so that a new download does not mix with
                // an earlier one.
                _fileLen = 0;
                _dataBufLen = 0;
                _currDataBufLen = 0;
                _currFilePos = 0;
                crc32 = new Crc32();
                _listCurrDataBuf.Clear();
                // 删除旧文件
                if (File.Exists(_strFilePath))
                {
                    // The file is later opened with OpenOrCreate, which does not truncate, so a
                    // longer old file would otherwise keep stale bytes past the new end.
                    File.Delete(_strFilePath);
                }

                // The first 8 bytes are the length in the machine's byte order; with fewer bytes
                // ToUInt64 throws, and OnRespEx catches and logs it.
                byte[] arrLenBuf = resp.DataBuf.ToArray().Take(8).ToArray();
                _fileLen = BitConverter.ToUInt64(arrLenBuf, 0);

                SendMsgToParent(NetEvent.type.msg1, 0, 0, 0, operate);
            }
            else if (operate == ProtocGetLogDataResp.Types.Progress.DOING)
            {
                if (resp != null && resp.HasDataBuf)
                {
                    byte[] arrBuf = resp.DataBuf.ToArray();
                    if (arrBuf.Length > 0)
                    {
                        AddDataBuf(arrBuf);
                    }
                    // Writes once at least 1 << 20 = 1048576 bytes are pending; the whole buffer
                    // is written, so a chunk can be larger than 1 MiB.
                    if (_listCurrDataBuf.Count >= 1 << 20)
                    {
                        if (SaveDataToFile() == false)
                        {
                            SendMsgToParent(NetEvent.type.msg5);
                            return;
                        }
                    }

                    // Integer percent of the total: with 524288 of 2097152 bytes received, 100 *
                    // 524288 / 2097152 = 25; multiplying before dividing keeps the precision.
                    ulong ratio = 100 * (UInt64)_dataBufLen / _fileLen;
                    SendMsgToParent(NetEvent.type.msg2, 0, 0, 0, operate, (Int32)ratio);
                }
            }
            else if (operate == ProtocGetLogDataResp.Types.Progress.END)
            {
                // 将剩下的数据保存
                if (!SaveDataToFile())
                {
                    SendMsgToParent(NetEvent.type.msg5);
                    return;
                }
                // The first 4 bytes hold the server's CRC; msg3 is sent with the match result
                // whether it passed or failed.
                byte[] arrCrcBuf = resp.DataBuf.ToArray().Take(4).ToArray();
                uint crc = BitConverter.ToUInt32(arrCrcBuf, 0);
                bool isSuccess = crc32.Get() == crc;
                if (!isSuccess)
                {
                    Common.LogFile.LogErr("OnRespGetSvrLogData 下载服务器日志文件结束时crc校验失败");
                }
                SendMsgToParent(NetEvent.type.msg3, 0, 0, 0, operate, isSuccess);
            }
        }

        /// <summary>
        /// Writes the pending bytes at _currFilePos, then feeds them to the checksum, advances the
        /// position and empties the buffer; an empty buffer returns true without touching the file.
        /// Any exception is logged and gives false with buffer and position unchanged, and the
        /// callers then send msg5 and stop handling that reply.
        /// </summary>
        private bool SaveDataToFile()
        {
            try
            {
                if (_listCurrDataBuf == null)
                {
                    return true;
                }
                Int32 lenBuf = _listCurrDataBuf.Count;
                if (lenBuf <= 0)
                {
                    return true;
                }
                using FileStream fs = new FileStream(_strFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                // Seeking to the running offset places each chunk right after the one before, even
                // though the stream is reopened for every chunk.
                fs.Seek(_currFilePos, SeekOrigin.Begin);
                fs.Write(_listCurrDataBuf.ToArray(), 0, lenBuf);
                fs.Flush();
                fs.Close();

                // crc校验
                crc32.CalcCrc32(_listCurrDataBuf.ToArray(), lenBuf);

                _currFilePos += lenBuf;
                _listCurrDataBuf.Clear();
                return true;
            }
            catch (Exception exp)
            {
                Common.LogFile.LogErr(exp.ToString());
                return false;
            }
        }

        /// <summary>
        /// Puts each byte into the pending buffer at index _dataBufLen + i, adding it when that
        /// index is past the end, then adds data's length to the running total used for the
        /// percent.
        /// </summary>
        private void AddDataBuf(byte[] data)
        {
            for (Int32 i = 0; i < data.Count(); ++i)
            {
                if (_dataBufLen + i >= _listCurrDataBuf.Count)
                {
                    _listCurrDataBuf.Add(data[i]);
                }
                else
                {
                    _listCurrDataBuf[_dataBufLen + i] = data[i];
                }
            }
            _dataBufLen += data.Count();
        }

        /// <summary>
        /// Resets only the received total; pending bytes, file position and checksum stay as they
        /// are.
        /// </summary>
        private void ClearDataBuf()
        {
            _dataBufLen = 0;
        }
    }
}
