// Part of the stand-in server: one decoded request and the values its reply copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Google.ProtocolBuffers;

namespace StandInServer
{
    /// <summary>
    /// A decoded request: its packet, its message (protobuf and Plus requests) and every member
    /// of both by name, the message's set members over the packet's header.
    /// </summary>
    internal class Request
    {
        /// <summary>
        /// A request of the code, decoded into the packet (and message, or null).
        /// </summary>
        public Request(ushort code, RequestKind kind, NetworkBase.Packet packet, IMessage message)
        {
            Code = code;
            Kind = kind;
            Packet = packet;
            Message = message;
            Members.Read(packet, Fields, false);
            if (message != null)
            {
                Members.Read(message, Fields, true);
            }
        }

        public ushort Code { get; }

        public RequestKind Kind { get; }

        public NetworkBase.Packet Packet { get; }

        /// <summary>The decoded message; null for a binary request or an unknown message.</summary>
        public IMessage Message { get; }

        public Dictionary<string, object> Fields { get; } = new Dictionary<string, object>();

        /// <summary>
        /// The class that was decoded: the message's where there is one.
        /// </summary>
        public string ClassName
        {
            get { return (Message != null ? Message.GetType() : Packet.GetType()).Name; }
        }

        /// <summary>
        /// The device the request is for: a Plus packet's header names it (the DevType of a
        /// sensor map is the sensor's kind), a classic protobuf message carries it itself.
        /// </summary>
        public int DevType
        {
            get { return Kind == RequestKind.Plus ? Packet.DevType : Number("DevType"); }
        }

        public int DevID
        {
            get { return Kind == RequestKind.Plus ? Packet.DevID : Number("DevID"); }
        }

        public int UnitID
        {
            get { return Number("UnitID"); }
        }

        /// <summary>
        /// The member of the name as an int, 0 when there is none.
        /// </summary>
        public int Number(string name)
        {
            object value;
            object number;
            return Fields.TryGetValue(name, out value) && Members.TryConvert(value, typeof(long), out number) ? (int)(long)number : 0;
        }

        /// <summary>
        /// The member of the name as a channel mask, 0 when there is none.
        /// </summary>
        public ulong Mask(string name)
        {
            object value;
            object mask;
            return Fields.TryGetValue(name, out value) && Members.TryConvert(value, typeof(ulong), out mask) ? (ulong)mask : 0;
        }

        /// <summary>
        /// The channels the request names: its channel mask, channel or list of channels.
        /// </summary>
        public string Channels
        {
            get
            {
                foreach (string name in new[] { "ChannelID", "Channel", "ChlID", "ChNoList", "ChNo", "ListStartChl", "StartChlInfoList", "ChlsList" })
                {
                    object value;
                    if (!Fields.TryGetValue(name, out value))
                    {
                        continue;
                    }
                    if (value is IEnumerable list)
                    {
                        return name + " [" + string.Join(",", list.Cast<object>().Select(Describe)) + "]";
                    }
                    return name.StartsWith("Channel") ? string.Format("mask 0x{0:X}", value) : name + " " + value;
                }
                return "-";
            }
        }

        private static string Describe(object item)
        {
            if (item is BTSCS.PacketSendStep80.StartChl start)
            {
                return string.Format("{0}:0x{1:X}", start.btUnitID, start.nChlID);
            }
            if (item is BTSCS.StartChlInfo info)
            {
                return string.Format("{0}:0x{1:X}", info.UnitID, info.ChlID);
            }
            return Convert.ToString(item);
        }

        /// <summary>
        /// The line printed for the request: code, class, device, unit and channels.
        /// </summary>
        public override string ToString()
        {
            return string.Format("req {0} {1} dev {2}/{3} unit {4} chl {5}", Code, ClassName, DevType, DevID, UnitID, Channels);
        }
    }
}
