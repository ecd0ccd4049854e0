// Part of the stand-in server: calibration frames passed through to the boxes and back.
using System;
using System.Collections.Generic;
using BTSCS;
using BTSPLUS;
using Common.Cail;
using Google.ProtocolBuffers;
using NetworkBase;

namespace StandInServer
{
    /// <summary>
    /// Answers a calibration request (classic ProtocCali, Plus TPacketCali): the ZWJ frame it
    /// carries comes back as a reply of the same type with result 0; a frame that passes an XWJ
    /// packet through carries back a reply of the same XWJ packet type with result 0.
    /// </summary>
    internal static class Calibration
    {
        public static IEnumerable<NetworkBase.Packet> Answer(Connection c, Request req, NetworkBase.Packet reply)
        {
            bool plus = reply is PacketPlusResp;
            object value;
            req.Fields.TryGetValue(plus ? "Buf" : "CaliValue", out value);
            byte[] frame = Reply(value is ByteString buf ? buf.ToByteArray() : new byte[0], plus);
            if (frame == null)
            {
                Console.WriteLine("    calibration frame not understood");
                frame = new byte[0];
            }
            if (plus)
            {
                ((PacketPlusResp)reply).Proto = TRespCali.CreateBuilder().SetBuf(ByteString.CopyFrom(frame)).Build();
            }
            else
            {
                ((PacketProto)reply).Proto = ProtocCaliResp.CreateBuilder().SetCaliValue(ByteString.CopyFrom(frame)).Build();
            }
            yield return reply;
        }

        /// <summary>
        /// The reply frame to a request frame (always version 0), in version 1 for a Plus device;
        /// null for a frame of no known type.
        /// </summary>
        private static byte[] Reply(byte[] buf, bool plus)
        {
            CaliBasePacketResp frame = buf.Length > 2
                ? CaliPacketFactory.CreatePackageInfo((CailEnum.CaliPacketZWJType)buf[2]) as CaliBasePacketResp
                : null;
            if (frame == null || frame.Decode(buf) < 0)
            {
                return null;
            }
            CaliPacketZWJMsgTransmitResp transmit = frame as CaliPacketZWJMsgTransmitResp;
            byte[] inner = transmit == null ? null : transmit.GetXwjMsgBuffer();
            if (inner != null && inner.Length > 2)
            {
                CaliXWJPacket xwj = CaliPacketFactory.CreateXWJPrtclMsg((CailEnum.CaliXWJPacketType)inner[2], inner[0], inner[1]);
                if (xwj != null && xwj.Decode(inner) >= 0)
                {
                    xwj.Result = 0;
                    transmit.SetXWJMsg(xwj);
                }
            }
            frame.Result = 0;
            frame.ProtocolVersion = plus ? 1 : 0;
            List<byte> reply = new List<byte>();
            frame.Encode(reply);
            return reply.ToArray();
        }
    }
}
