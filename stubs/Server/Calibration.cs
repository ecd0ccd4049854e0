// Part of the stand-in server: the calibration fixture (ZWJ) and boxes (XWJ) the frames pass through.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using BTSCS;
using BTSPLUS;
using Common.Cail;
using Google.ProtocolBuffers;
using NetworkBase;
using XwjType = Common.Cail.CailEnum.CaliXWJPacketType;

namespace StandInServer
{
    /// <summary>
    /// Answers a calibration request (classic ProtocCali, Plus TPacketCali) as the fixture and the
    /// boxes of the table: the ZWJ frame comes back as a reply of its type, a frame passed on to a
    /// box with a reply of the same XWJ packet type. A box answers a get with what the sets wrote
    /// (a field sent as 0, as a get sends its reply fields, leaves the value kept), a measurement
    /// with the value its channel was last driven to or else the channel's real-time value, and
    /// its type, number and channels from the table. The fixture keeps the channels occupied. A
    /// device or box the table does not have answers with result 1.
    /// </summary>
    internal static class Calibration
    {
        private const byte Failed = 1;

        /// <summary>
        /// Calibration packets carry voltage in whole 0.1 mV.
        /// </summary>
        private const double VoltUnitsPerVolt = 10000;

        /// <summary>
        /// The get of each set the enum names do not pair (a set whose name has Set or SET pairs
        /// with the type of the name with Get or GET); any other type keeps and reads its own.
        /// </summary>
        private static readonly Dictionary<XwjType, XwjType> Gets = new Dictionary<XwjType, XwjType>
        {
            { XwjType.ptSetVoltMaxMinLimit, XwjType.ptGetVoltBasInfo },
            { XwjType.PRTCL_CALI_SET_CHGCURR_MAXMIN_POINT, XwjType.GetChgCurrBaseInfoResp },
            { XwjType.PRTCL_CALI_SET_DISCHGCURR_MAXMIN_POINT, XwjType.PRTCL_CALI_GET_DISCHGCURR_BASEINFO },
            { XwjType.PRTCL_CALI_SET_TPRTURE_RESIST, XwjType.PRTCL_CALI_GET_AUX_TPRTURE_RESIST },
            { XwjType.PRTCL_CALI_SET_TEMP_TYPE, XwjType.PRTCL_CALI_GET_AUX_TPRTURE_RESIST },
            { XwjType.ECaliXWJPacketType_SetEffectiveFunc, XwjType.ECaliXWJPacketType_GetFixInfo },
        };

        /// <summary>
        /// Fields a set names otherwise than its get.
        /// </summary>
        private static readonly Dictionary<string, string> Renamed = new Dictionary<string, string>
        {
            { "TempType", "TemperatureType" },
            { "MaxTemprature", "MaxTemperatureLimit" },
            { "MinTemprature", "MinTemperatureLimit" },
            { "NewValue", "ResisValue" },
            { "never", "Never" },
            { "effective", "efectiveDate" },
            { "MutiMeterSN", "BindMutiMeterSn" },
            { "BindSNTime", "BindTime" },
        };

        /// <summary>
        /// What a value is kept under besides box, channel and get: the range, the step, the
        /// segment and what a pressure / temperature packet reads; of each group the first field
        /// that is not 0.
        /// </summary>
        private static readonly string[][] Where =
        {
            new[] { "rangeIndex", "rangeIndexNum", "CurRangeType", "VolRangeType" },
            new[] { "CaliType" },
            new[] { "CaliSegmentIndex", "CaliPlace1" },
            new[] { "CmdType" },
        };

        /// <summary>
        /// Fields a reply keeps from its own request: the header and whether a config is read.
        /// </summary>
        private static readonly string[] Own = { "BoardAddr", "ChannelAddr", "XwjCmdID", "readOrSet" };

        private static readonly string[] Volts = { "VolValue", "RealValue" };

        private static readonly string[] Amps = { "CurValue", "CurrValue" };

        /// <summary>
        /// The packets that drive a channel: the field of the value, and the readings it becomes.
        /// </summary>
        private static readonly Dictionary<XwjType, Tuple<string, string[]>> Drives = new Dictionary<XwjType, Tuple<string, string[]>>
        {
            { XwjType.PRTCL_CALI_SET_STEP_CV, Tuple.Create("SetValue", Volts) },
            { XwjType.PRTCL_CALI_SET_STEP_DV, Tuple.Create("SetValue", Volts) },
            { XwjType.PRTCL_CALI_SET_STEP_CC, Tuple.Create("SetValue", Amps) },
            { XwjType.PRTCL_CALI_SET_STEP_DC, Tuple.Create("SetValue", Amps) },
            { XwjType.SetToolOutPutVoltage, Tuple.Create("Voltage", Volts) },
            { XwjType.PRTCL_CALI_CTRL_POWER, Tuple.Create("Status", new[] { "pwrStatus" }) },
        };

        private static readonly ConditionalWeakTable<DeviceEntry, Fixture> Fixtures = new ConditionalWeakTable<DeviceEntry, Fixture>();

        /// <summary>
        /// What a device's fixture and boxes hold; lock it to read or change it.
        /// </summary>
        private sealed class Fixture
        {
            /// <summary>Fields the requests wrote, by box, channel, get and where.</summary>
            public readonly Dictionary<string, Dictionary<string, object>> Kept = new Dictionary<string, Dictionary<string, object>>();

            /// <summary>Readings the drives left, by box and channel.</summary>
            public readonly Dictionary<string, Dictionary<string, object>> Driven = new Dictionary<string, Dictionary<string, object>>();

            /// <summary>Occupied channels: the group of eight (the box, from 0) and its bit mask.</summary>
            public readonly SortedDictionary<int, byte> Occupied = new SortedDictionary<int, byte>();
        }

        public static IEnumerable<NetworkBase.Packet> Answer(Connection c, Request req, NetworkBase.Packet reply)
        {
            bool plus = reply is PacketPlusResp;
            object value;
            req.Fields.TryGetValue(plus ? "Buf" : "CaliValue", out value);
            CaliBasePacketResp frame = Frame(c, req, value is ByteString buf ? buf.ToByteArray() : new byte[0]);
            List<byte> bytes = new List<byte>();
            if (frame == null)
            {
                Console.WriteLine("    calibration frame not understood");
            }
            else
            {
                // A Plus device answers in version 1, whose result is the Plus reply's.
                frame.ProtocolVersion = plus ? 1 : 0;
                frame.Encode(bytes);
            }
            if (plus)
            {
                ((PacketPlusResp)reply).ResultEx = frame == null ? 0 : frame.Result;
                ((PacketPlusResp)reply).Proto = TRespCali.CreateBuilder().SetBuf(ByteString.CopyFrom(bytes.ToArray())).Build();
            }
            else
            {
                ((PacketProto)reply).Proto = ProtocCaliResp.CreateBuilder().SetCaliValue(ByteString.CopyFrom(bytes.ToArray())).Build();
            }
            yield return reply;
        }

        /// <summary>
        /// The answered frame of a request frame (always version 0); null for a frame of no
        /// known type.
        /// </summary>
        private static CaliBasePacketResp Frame(Connection c, Request req, byte[] buf)
        {
            CaliBasePacketResp frame = buf.Length > 2
                ? CaliPacketFactory.CreatePackageInfo((CailEnum.CaliPacketZWJType)buf[2]) as CaliBasePacketResp
                : null;
            if (frame == null || frame.Decode(buf) < 0)
            {
                return null;
            }
            DeviceEntry d = c.Table.Find(req.DevType, req.DevID);
            frame.Result = d == null ? Failed : 0u;
            Fixture f = d == null ? new Fixture() : Fixtures.GetOrCreateValue(d);
            lock (f)
            {
                Occupy(f, frame);
                CaliPacketZWJMsgTransmitResp transmit = frame as CaliPacketZWJMsgTransmitResp;
                byte[] inner = transmit == null ? null : transmit.GetXwjMsgBuffer();
                CaliXWJPacket xwj = inner != null && inner.Length > 2
                    ? CaliPacketFactory.CreateXWJPrtclMsg((XwjType)inner[2], inner[0], inner[1])
                    : null;
                if (xwj != null)
                {
                    // A get sends the fields it asks for as 0 or not at all: what it sends is read.
                    xwj.Decode(inner);
                    UnitEntry unit = d == null ? null : d.Units.FirstOrDefault(u => u.No == xwj.BoardAddr + 1);
                    xwj.Result = unit == null ? Failed : (byte)0;
                    if (unit != null)
                    {
                        Box(c, d, unit, f, xwj);
                    }
                    transmit.SetXWJMsg(xwj);
                }
            }
            return frame;
        }

        /// <summary>
        /// Occupies or releases the channels of an occupy frame; the occupancy and the check of
        /// work (a box works while it has occupied channels) report every group it has held, a
        /// freed one with 0.
        /// </summary>
        private static void Occupy(Fixture f, CaliBasePacketResp frame)
        {
            CaliPacketZWJOccupy occupy = frame as CaliPacketZWJOccupy;
            if (occupy != null)
            {
                foreach (KeyValuePair<int, byte> group in occupy.SubDevChlID)
                {
                    byte held;
                    f.Occupied.TryGetValue(group.Key, out held);
                    f.Occupied[group.Key] = (byte)(occupy.Occupy != 0 ? held | group.Value : held & ~group.Value);
                }
            }
            List<KeyValuePair<int, byte>> report = frame is CaliPacketZWJCheckOccupyResp occupancy ? occupancy.SubDevChlID
                : frame is CaliPacketZWJCheckWorkResp work ? work.DevWorkStatusList
                : null;
            if (report != null)
            {
                report.AddRange(f.Occupied);
            }
        }

        /// <summary>
        /// The box keeps what the request writes and answers with what it holds, its readings
        /// and what the table says of it.
        /// </summary>
        private static void Box(Connection c, DeviceEntry d, UnitEntry unit, Fixture f, CaliXWJPacket xwj)
        {
            Dictionary<string, object> sent = new Dictionary<string, object>();
            Members.Read(xwj, sent, false);
            Dictionary<string, object> kept = Keep(f, xwj, sent);
            Members.Write(xwj, kept);
            Members.Write(xwj, kept.Where(field => Renamed.ContainsKey(field.Key)).ToDictionary(field => Renamed[field.Key], field => field.Value));
            Members.Write(xwj, Readings(c, d, f, xwj, sent));
            Members.Write(xwj, new Dictionary<string, object>
            {
                { "ClientType", unit.BoxType },
                { "BoardType", unit.BoxType },
                { "BoardNo", xwj.BoardAddr },
                { "LogicChannelNum", unit.Channels },
                { "BoardGUID", d.Guid(unit.No) },
                { "PSN", unit.SN },
            });
        }

        /// <summary>
        /// What is kept for the get of the request, with the fields the request sent that are not
        /// 0 written in.
        /// </summary>
        private static Dictionary<string, object> Keep(Fixture f, CaliXWJPacket xwj, Dictionary<string, object> sent)
        {
            IEnumerable<object> where = Where.Select(names => (object)names.Select(name => Number(sent, name)).FirstOrDefault(n => n != 0));
            string key = string.Join("/", new object[] { xwj.BoardAddr, xwj.ChannelAddr, GetOf((XwjType)xwj.XwjCmdID) }.Concat(where));
            Dictionary<string, object> kept = Entry(f.Kept, key);
            foreach (KeyValuePair<string, object> field in sent.Where(field => !Own.Contains(field.Key) && !Where.Any(names => names.Contains(field.Key))))
            {
                if (!kept.ContainsKey(field.Key) || !IsZero(field.Value))
                {
                    kept[field.Key] = field.Value;
                }
            }
            return kept;
        }

        /// <summary>
        /// The readings of the request's channel: what a drive (this one or an earlier) left, or
        /// else the real-time ones.
        /// </summary>
        private static Dictionary<string, object> Readings(Connection c, DeviceEntry d, Fixture f, CaliXWJPacket xwj, Dictionary<string, object> sent)
        {
            string channel = xwj.BoardAddr + "/" + xwj.ChannelAddr;
            Tuple<string, string[]> drive;
            if (Drives.TryGetValue((XwjType)xwj.XwjCmdID, out drive))
            {
                foreach (string reading in drive.Item2)
                {
                    Entry(f.Driven, channel)[reading] = sent[drive.Item1];
                }
            }
            Dictionary<string, object> readings = RealTimeOf(c, d, xwj.BoardAddr + 1, xwj.ChannelAddr + 1);
            Dictionary<string, object> driven;
            if (f.Driven.TryGetValue(channel, out driven))
            {
                foreach (KeyValuePair<string, object> reading in driven)
                {
                    readings[reading.Key] = reading.Value;
                }
            }
            return readings;
        }

        /// <summary>
        /// The readings of a main channel or aux input as the real-time data reports it: a
        /// channel's voltage, an input's value as voltage and temperature (tenths of a degree).
        /// </summary>
        private static Dictionary<string, object> RealTimeOf(Connection c, DeviceEntry d, int unitNo, int no)
        {
            Dictionary<string, object> readings = new Dictionary<string, object>();
            ChannelEntry chl = d.Channels().FirstOrDefault(ch => ch.Unit.No == unitNo && ch.ChlID == no);
            AuxEntry aux = d.AuxChannels().FirstOrDefault(a => a.Unit.No == unitNo && a.Input == no);
            float? volt = chl != null ? RealTime.Volt(chl, c.Seconds) : aux != null ? RealTime.AuxValue(aux) : (float?)null;
            foreach (string name in volt == null ? new string[0] : Volts)
            {
                readings[name] = (int)Math.Round(volt.Value * VoltUnitsPerVolt);
            }
            if (aux != null)
            {
                readings["TempValue"] = (int)(RealTime.AuxValue(aux) * 10);
            }
            return readings;
        }

        private static XwjType GetOf(XwjType type)
        {
            XwjType get;
            if (Gets.TryGetValue(type, out get))
            {
                return get;
            }
            foreach (string name in Enum.GetNames(typeof(XwjType)).Where(n => (XwjType)Enum.Parse(typeof(XwjType), n) == type))
            {
                string swapped = name.Replace("Set", "Get").Replace("SET", "GET");
                if (swapped != name && Enum.TryParse(swapped, out get))
                {
                    return get;
                }
            }
            return type;
        }

        /// <summary>
        /// True for 0, and for text or bytes that are empty or all 0: what a get sends in the
        /// fields it asks for.
        /// </summary>
        private static bool IsZero(object value)
        {
            if (value is string text)
            {
                return text.Length == 0;
            }
            if (value is byte[] bytes)
            {
                return bytes.All(b => b == 0);
            }
            return value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType()));
        }

        private static long Number(Dictionary<string, object> fields, string name)
        {
            object value;
            object number;
            return fields.TryGetValue(name, out value) && Members.TryConvert(value, typeof(long), out number) ? (long)number : 0;
        }

        private static Dictionary<string, object> Entry(Dictionary<string, Dictionary<string, object>> entries, string key)
        {
            Dictionary<string, object> entry;
            if (!entries.TryGetValue(key, out entry))
            {
                entry = new Dictionary<string, object>();
                entries[key] = entry;
            }
            return entry;
        }
    }
}
