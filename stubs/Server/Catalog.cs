// Part of the stand-in server: which class reads each request and which writes its reply.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BTSCS;
using BTSPLUS;
using Google.ProtocolBuffers;

namespace StandInServer
{
    /// <summary>
    /// How a request travels: a binary classic packet, a protobuf message in a classic
    /// <see cref="PacketProto"/>, or a Plus packet.
    /// </summary>
    internal enum RequestKind
    {
        Classic,
        Proto,
        Plus,
    }

    /// <summary>
    /// The code-to-class maps, built once by reflection over the client's library: every packet
    /// class knows its code (a reply's is 0x8000 + its request's), every message class its name.
    /// </summary>
    internal static class Catalog
    {
        private static readonly Assembly Library = typeof(NetworkBase.Packet).Assembly;

        /// <summary>
        /// Packet classes by code: requests (below 0x8000), replies and pushes.
        /// </summary>
        private static readonly Dictionary<ushort, Type> Packets = new Dictionary<ushort, Type>();

        private static readonly Dictionary<string, Type> Messages = new Dictionary<string, Type>();

        /// <summary>
        /// Message names of the classic protobuf requests: ProtoType's names, then the codes the
        /// client sends by number; each reply is the name + "Resp".
        /// </summary>
        private static readonly Dictionary<ushort, string> ProtoNames = new Dictionary<ushort, string>
        {
            { 77, "ProtocGetLogInfo" },
            { 78, "ProtocGetLogData" },
            { 200, "ProtocBonCtrl81" },
            { 208, "ProtocDeleteSelectVirtualDevID" },
            { 215, "ProtocSetGrobalProtect82" },
            { 220, "ProtocSendChlCtrl" },
            { 221, "ProtocSetMapToDBEx" },
            { (ushort)PacketProtoSend.type.XwjVerEx, "ProtocXwjVerEx" },
            { 236, "ProtocJump83" },
        };

        /// <summary>
        /// Request and reply message names of the Plus commands (null: the packet carries none the
        /// server reads or writes).
        /// </summary>
        private static readonly Dictionary<Cmd.CmdPlus, string[]> PlusNames = new Dictionary<Cmd.CmdPlus, string[]>
        {
            { Cmd.CmdPlus.GET_DEVICE_INFO, new[] { "TPacketGetDeviceInfo", "TRespGetDeviceInfo" } },
            { Cmd.CmdPlus.START_INFO, new[] { "TPacketStartInfo", "TRespStartInfo" } },
            { Cmd.CmdPlus.START_REMARK_INFO, new[] { null, "TRespRemarkInfo" } },
            { Cmd.CmdPlus.SEND_STEP, new[] { null, "TRespStepData" } },
            { Cmd.CmdPlus.SET_STEP_DBC, new[] { null, "TRespSetStepDBC" } },
            { Cmd.CmdPlus.START, new[] { "TPacketStart", "TRespStart" } },
            { Cmd.CmdPlus.START_CONFIRM, new[] { "TPacketStartConfirm", "TRespStartConfirm" } },
            { Cmd.CmdPlus.STOP, new[] { "TPacketStop", "TRespStop" } },
            { Cmd.CmdPlus.CTNUE, new[] { "TPacketResume", "TRespResume" } },
            { Cmd.CmdPlus.JUMP, new[] { "TPacketJump", "TRespJump" } },
            { Cmd.CmdPlus.CLEAR, new[] { "TPacketClear", "TRespClear" } },
            { Cmd.CmdPlus.GET_VERSION_INFO, new[] { "TPacketGetVersionInfo", "TRespGetVersionInfo" } },
            { Cmd.CmdPlus.SET_MAP, new[] { "TPacketSetAuxMap", "TRespSetAuxMap" } },
            { Cmd.CmdPlus.PUT_FILE, new[] { "TPacketPutFile", "TRespPutFile" } },
            { Cmd.CmdPlus.RESET_STEP, new[] { "TPacketStepReset", "TRespStepReset" } },
            { Cmd.CmdPlus.MOVE, new[] { "TPacketMove", "TRespMove" } },
            { Cmd.CmdPlus.HEART_BEAT, new[] { "TPacketClientHeart", "TRespClientHeart" } },
            { Cmd.CmdPlus.SEND_TFTP, new[] { "TPacketTftpFile", "TRespTftpFile" } },
            { Cmd.CmdPlus.SET_PARALDB, new[] { "TPacketParallel", "TRespParallel" } },
            { Cmd.CmdPlus.RESERVE_PAUSE, new[] { "TPacketReserveSet", "TRespReserveSet" } },
            { Cmd.CmdPlus.GET_RESERVE_PAUSE, new[] { "TPacketReserveGet", "TRespReserveGet" } },
            { Cmd.CmdPlus.SET_DEVICEID, new[] { "TPacketSetDevID", "TRespSetDevID" } },
            { Cmd.CmdPlus.RESTART_ZWJ, new[] { "TPacketRestart", "TRespRestart" } },
            { Cmd.CmdPlus.LIGHT, new[] { "TPacketLighten", "TRespLighten" } },
            { Cmd.CmdPlus.TF_CTNUE, new[] { "TPacketESFileInfo", "TRespESFileInfo" } },
            { Cmd.CmdPlus.SEND_TEMP_MAP, new[] { "TPacketThermostat", "TRespThermostat" } },
            { Cmd.CmdPlus.GET_DEV_LIST, new[] { "TPacketGetDeviceList", "TRespGetDeviceList" } },
            { Cmd.CmdPlus.DELOFFLINEDEV, new[] { "TPacketDeleteOfflineDev", "TRespDeleteOfflineDev" } },
            { Cmd.CmdPlus.SELECTDEV, new[] { "TPacketSelectDev", "TRespSelectDev" } },
            { Cmd.CmdPlus.CALI, new[] { "TPacketCali", "TRespCali" } },
            { Cmd.CmdPlus.SEND_GLOBAL_PRT, new[] { "TPacketGlobalPrt", "TRespGlobalPrt" } },
            { Cmd.CmdPlus.SET_ALARM, new[] { "TPacketVoiceWarmReset", "TRespVoiceWarmReset" } },
            { Cmd.CmdPlus.SET_RTC, new[] { "TPacketRtc", "TRespRtc" } },
            { Cmd.CmdPlus.DBC, new[] { "TPacketSetDbc", "TRespSetDbc" } },
            { Cmd.CmdPlus.SEARCH_BMS, new[] { "TPacketBmsSearch", "TRespGetBmsSearch" } },
            { Cmd.CmdPlus.PLC_CTRL, new[] { "TPacketPlcCtrl", null } },
            { Cmd.CmdPlus.PLC_RESULT, new[] { "TPacketPlcFormatResult", null } },
            { Cmd.CmdPlus.GET_ADAPTER_CONFIG, new[] { "TPacketGetAdapterConfig", "TRespGetAdapterConfig" } },
        };

        static Catalog()
        {
            foreach (Type t in Library.GetTypes().OrderBy(t => t.FullName))
            {
                if (t.IsAbstract || t.IsGenericTypeDefinition)
                {
                    continue;
                }
                if (typeof(IMessage).IsAssignableFrom(t) && !t.IsNested && !Messages.ContainsKey(t.Name))
                {
                    Messages[t.Name] = t;
                }
                ConstructorInfo ctor = t.GetConstructor(Type.EmptyTypes);
                if (typeof(NetworkBase.Packet).IsAssignableFrom(t) && ctor != null)
                {
                    ushort code;
                    try
                    {
                        code = ((NetworkBase.Packet)ctor.Invoke(null)).Code;
                    }
                    catch (TargetInvocationException)
                    {
                        // A packet that cannot be made on its own reads no request.
                        continue;
                    }
                    if (code != 0 && !Packets.ContainsKey(code))
                    {
                        Packets[code] = t;
                    }
                }
            }
            foreach (ProtoType type in Enum.GetValues(typeof(ProtoType)))
            {
                ProtoNames[(ushort)type] = type.ToString();
            }
        }

        /// <summary>
        /// The message class of the name, or null.
        /// </summary>
        public static Type Message(string name)
        {
            Type t;
            return name != null && Messages.TryGetValue(name, out t) ? t : null;
        }

        public static RequestKind KindOf(ushort code)
        {
            if (Enum.IsDefined(typeof(Cmd.CmdPlus), code) && code < 0x8000)
            {
                return RequestKind.Plus;
            }
            return ProtoNames.ContainsKey(code) ? RequestKind.Proto : RequestKind.Classic;
        }

        /// <summary>
        /// Request and reply message classes of a protobuf or Plus request (either may be null).
        /// </summary>
        public static Type[] MessagesOf(ushort code)
        {
            string name;
            string[] names;
            if (KindOf(code) == RequestKind.Plus && PlusNames.TryGetValue((Cmd.CmdPlus)code, out names))
            {
                return new[] { Message(names[0]), Message(names[1]) };
            }
            if (ProtoNames.TryGetValue(code, out name))
            {
                return new[] { Message(name), Message(name + "Resp") };
            }
            return new Type[2];
        }

        /// <summary>
        /// Code of the reply: 0x8000 + the request's; the Plus adapter configuration comes back
        /// as its own push code.
        /// </summary>
        public static ushort ReplyCode(ushort code)
        {
            if (code == (ushort)Cmd.CmdPlus.GET_ADAPTER_CONFIG)
            {
                return (ushort)Common.BTS.Cmd.CmdR.ZWJ_ADAPTER;
            }
            return (ushort)(0x8000 + code);
        }

        /// <summary>
        /// Decodes a classic binary request with its class, or reads only its header when no
        /// class has the code.
        /// </summary>
        public static Request DecodeClassic(ushort code, byte[] frame)
        {
            Type t;
            NetworkBase.Packet packet = Packets.TryGetValue(code, out t) && code < 0x8000
                ? (NetworkBase.Packet)Activator.CreateInstance(t)
                : new AnyRequest();
            if (packet.Decode(frame) < 0)
            {
                packet = new AnyRequest();
                packet.Decode(frame);
            }
            return new Request(code, RequestKind.Classic, packet, null);
        }

        /// <summary>
        /// Decodes a classic protobuf request, parsing its message when the class is known.
        /// </summary>
        public static Request DecodeProto(ushort code, byte[] frame)
        {
            Type messageType = MessagesOf(code)[0];
            PacketProto packet = new PacketProto(code, null);
            if (messageType != null)
            {
                packet.ParseProto += data => Members.Parse(messageType, data);
            }
            packet.Decode(frame);
            return new Request(code, RequestKind.Proto, packet, packet.Proto);
        }

        /// <summary>
        /// A whole Plus request (its parts already joined into one body).
        /// </summary>
        public static Request PlusRequest(PacketPlus packet, byte[] body)
        {
            Type messageType = MessagesOf(packet.Code)[0];
            IMessage message = messageType == null ? null : Members.Parse(messageType, body);
            return new Request(packet.Code, RequestKind.Plus, packet, message);
        }

        /// <summary>
        /// A new reply to the request: the reply class of its code (a classic reply with only a
        /// result where no class has the code), its header and every same-named member copied,
        /// and result success. A protobuf or Plus reply carries a message of the reply class
        /// built the same way.
        /// </summary>
        public static NetworkBase.Packet NewReply(Request req)
        {
            ushort code = ReplyCode(req.Code);
            NetworkBase.Packet reply;
            Type t;
            switch (req.Kind)
            {
                case RequestKind.Plus:
                    // The reply's message copies the request message's own fields: a field that
                    // shares a header name (a map's DevType, the kind of external device) keeps
                    // its value, even the default one, and the header's does not leak in.
                    Dictionary<string, object> fields = req.Fields;
                    if (req.Message != null)
                    {
                        fields = new Dictionary<string, object>();
                        Members.Read(req.Message, fields, false);
                    }
                    PacketPlusResp plus = new PacketPlusResp(code, (ProtoInterface)Members.Build(MessagesOf(req.Code)[1], fields));
                    // A query is answered as a query.
                    if (((PacketPlus)req.Packet).SubFlagg == PacketPlus.SubFlag.Query)
                    {
                        plus.SubFlagg = PacketPlus.SubFlag.Query;
                    }
                    reply = plus;
                    break;
                case RequestKind.Proto:
                    reply = new PacketProtoResp(code, Members.Build(MessagesOf(req.Code)[1], req.Fields));
                    break;
                default:
                    reply = Packets.TryGetValue(code, out t) ? (NetworkBase.Packet)Activator.CreateInstance(t) : new AnyReply(code);
                    break;
            }
            Members.Write(reply, req.Fields);
            if (req.Kind == RequestKind.Plus)
            {
                // The Plus header names the device; a message field of the same name (the kind of
                // external device of a map, for one) is not the device.
                reply.DevType = req.Packet.DevType;
                reply.DevID = req.Packet.DevID;
            }
            return reply;
        }

        /// <summary>
        /// A classic request of a code no class reads: only its header.
        /// </summary>
        private sealed class AnyRequest : BTSCS.Packet
        {
            private byte[] _rest;

            public AnyRequest()
                : base(0)
            {
            }

            protected override void Fields(NetworkBase.PacketIO io)
            {
                base.Fields(io);
                io.Rest(ref _rest);
            }
        }

        /// <summary>
        /// A classic reply of a code no class writes: the header and the result.
        /// </summary>
        private sealed class AnyReply : PacketResult
        {
            public AnyReply(ushort code)
                : base(code)
            {
            }
        }
    }
}
