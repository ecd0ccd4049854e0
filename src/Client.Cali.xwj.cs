/*
 * Builds calibration commands for a box, or for one channel in a box, on a device, then queues
 * them on this client. Each public method gets a typed packet from CaliCmdPacketFactory, fills in
 * its fields and passes it to the SendCaliXwjPacket overload that takes a CaliXWJPacket. Commands
 * with no extra fields use the enum-based overloads instead. That central overload wraps the
 * packet in a ZWJ_MSG outer packet stamped with the next value of the shared _cailSessionID
 * counter, encodes it to bytes and copies the session and addressing onto the CaliCmdReplyMsg.
 * SendCaliXwjMsg then puts the bytes into a protobuf message whose shape depends on whether the
 * device type is a Plus type, stores the command with SaveCmd and logs it. Exceptions are caught
 * and logged at each level and never rethrown, so callers get no failure signal.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BTSCS;
using BTSPLUS;
using Common;
using Common.NewCali;
using Google.ProtocolBuffers;
using NetworkBase;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        /// <summary>
        /// Last step of the send path. It turns the encoded bytes into a protobuf command and
        /// registers it with SaveCmd under device type, device ID and box ID. It then logs a
        /// readable form built from the bytes and both packet types recorded on caliCmdReply. The
        /// reply object is attached to the command before saving, so it is stored together with it.
        /// </summary>
        private void SendCaliXwjMsg(DevType.type devType, UInt16 sDevID, int nXwjID, CaliCmdReplyMsg caliCmdReply, List<byte> listBuf)
        {
            try
            {
                // The new command already holds a proto of the type expected below, because that
                // proto is cast and rebuilt in either branch.
                CmdSendCaliXwjMsg cmd = new CmdSendCaliXwjMsg(this, devType, sDevID, nXwjID);
                cmd.CaliCmdReply = caliCmdReply;
                // Plus devices carry the bytes in TPacketCali.Buf, with device type and ID set on
                // the CmdPlus wrapper. Other devices carry them in ProtocCali.CaliValue, with
                // device type and ID inside the proto itself.
                if (DevType.IsPlus(devType))
                {
                    // Protobuf messages are immutable, so the existing proto is copied to a
                    // builder, changed and rebuilt. Assigning the built message back to Proto is
                    // what makes the change take effect.
                    TPacketCali.Builder pBuilder = ((TPacketCali)cmd.CmdPlus.Proto).ToBuilder();
                    pBuilder.Buf = ByteString.CopyFrom(listBuf.ToArray());
                    cmd.CmdPlus.Proto = pBuilder.Build();
                    // The byte cast keeps only the low 8 bits of the enum value.
                    cmd.CmdPlus.DevType = (byte)devType;
                    cmd.CmdPlus.DevID = sDevID;
                }
                else
                {
                    // Same builder round trip as the Plus branch. Here the device type is stored
                    // as an int inside the proto rather than on the wrapper.
                    ProtocCali.Builder pBuilder = ((ProtocCali)cmd.Cmd.Proto).ToBuilder();
                    pBuilder.CaliValue = ByteString.CopyFrom(listBuf.ToArray());
                    pBuilder.DevType = (int)devType;
                    pBuilder.DevID = sDevID;
                    cmd.Cmd.Proto = pBuilder.Build();
                }

                // Saving runs only after the proto is complete. An exception while building skips
                // both the save and the log line.
                SaveCmd(devType, sDevID, nXwjID, cmd);
                LogCaliPacket.LogHit(
                    GetstrPacket(listBuf, (int)caliCmdReply.ZwjPacketType, (int)caliCmdReply.XwjPacketType));
            }
            catch (Exception e)
            {
                LogNC.LogErr("SendCaliXwjMsg Exception" + e.ToString());
            }
        }

        /// <summary>
        /// Box-level overload for commands with no payload fields. It records the packet type on
        /// the reply object and builds the packet with channel index 0. nXwjID arrives 1-based and
        /// is handed to the factory 0-based, so box 3 becomes index 2.
        /// </summary>
        private void SendCaliXwjPacket(DevType.type devType, UInt16 sDevID, int nXwjID,
            CaliEnum.CaliXwjPacketTypes xwjType, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                // Set before the packet is built so the central overload can see it. The XWJ_QT
                // value is then replaced there.
                caliCmdReply.XwjPacketType = xwjType;
                CaliXWJPacket xwjPack = CaliCmdPacketFactory.CreateXwjPacketInfo(
                    xwjType, nXwjID - 1, 0);
                SendCaliXwjPacket(devType, sDevID, nXwjID, xwjPack, caliCmdReply);
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }
        }

        /// <summary>
        /// Channel-level version of the overload above. Box and channel numbers both arrive
        /// 1-based, so box 2, channel 5 are sent as indices 1 and 4.
        /// </summary>
        private void SendCaliXwjPacket(DevType.type devType, UInt16 sDevID, int nXwjID, int chlID,
            CaliEnum.CaliXwjPacketTypes xwjType, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                caliCmdReply.XwjPacketType = xwjType;
                CaliXWJPacket xwjPack = CaliCmdPacketFactory.CreateXwjPacketInfo(
                    xwjType, nXwjID - 1, chlID - 1);
                SendCaliXwjPacket(devType, sDevID, nXwjID, xwjPack, caliCmdReply);
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }
        }
        /// <summary>
        /// Central step shared by every command. It advances the session counter and wraps xwjPack
        /// inside a ZWJ_MSG outer packet carrying that session ID. It then encodes the packet into
        /// a fresh byte list and fills caliCmdReply with session, device type, device ID, box ID
        /// and outer packet type before calling SendCaliXwjMsg.
        /// </summary>
        private void SendCaliXwjPacket(DevType.type devType, UInt16 sDevID, int nXwjID,
            CaliXWJPacket xwjPack, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                // Incremented before use, so each packet gets a new value. The same value goes
                // into both the outgoing packet and caliCmdReply. The counter is shared by all
                // calls on this client instance.
                _cailSessionID++;

                List<byte> listBuf = new List<byte>();
                CaliZWJPacket zwjPacket = CaliCmdPacketFactory.CreatePacketInfo(CaliEnum.CaliZwjPacketTypes.ZWJ_MSG);
                zwjPacket.SessionID = _cailSessionID;

                // The inner packet must be attached before Encode, because Encode writes the bytes
                // of the outer packet as it stands at that moment.
                zwjPacket.SetXWJMsg(xwjPack);
                zwjPacket.Encode(listBuf);

                // A reply type of XWJ_QT is replaced by the command ID carried in the packet
                // itself. SendCaliXwjConnect arrives here with XWJ_QT set by the enum overload, so
                // its reply is typed from xwjPack.XwjCmdID. Typed callers that pass a packet
                // directly keep whatever type the caller stored, unless it is XWJ_QT.
                if (xwjPack != null && caliCmdReply.XwjPacketType == CaliEnum.CaliXwjPacketTypes.XWJ_QT)
                {
                    caliCmdReply.XwjPacketType = (CaliEnum.CaliXwjPacketTypes)xwjPack.XwjCmdID;
                }
                // These fields are overwritten on every call, so a CaliCmdReplyMsg reused across
                // sends describes only the latest packet.
                caliCmdReply.SessionID = _cailSessionID;
                caliCmdReply.DevType = devType;
                caliCmdReply.DevID = sDevID;
                caliCmdReply.XwjID = nXwjID;
                caliCmdReply.ZwjPacketType = CaliEnum.CaliZwjPacketTypes.ZWJ_MSG;
                SendCaliXwjMsg(devType, sDevID, nXwjID, caliCmdReply, listBuf);
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }
        }
        #region 校准命令

        //校准连接
        public void SendCaliXwjConnect(DevType.type devType, UInt16 sDevID, int boxID, CaliCmdReplyMsg caliCmdReply)
        {
            // Connect is sent as XWJ_QT. The central overload then retypes the reply from the
            // built packet's command ID.
            SendCaliXwjPacket(devType, sDevID, boxID, CaliEnum.CaliXwjPacketTypes.XWJ_QT, caliCmdReply);
        }
        public void SendCaliSetCartonNo(DevType.type devType, UInt16 sDevID, int boxID, int byCartonID,
            CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                // The as-cast yields null if the factory returns a different packet class. In that
                // case nothing is sent and nothing is logged.
                CaliSetCartonNo xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes.XWJ_CARTON_NO, boxID - 1, 0) as CaliSetCartonNo;
                if (xwjPacket != null)
                {
                    // The carton number arrives 1-based. Carton 1 is sent as 0, and carton 0 gives
                    // -1, which the default unchecked byte cast turns into 255.
                    xwjPacket.byCartonIndex = (byte)(byCartonID - 1);
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }
        }
        //校准基本信息
        public void SendCaliXwjGetBaseInfo(DevType.type devType, UInt16 sDevID, int boxID, CaliCmdReplyMsg caliCmdReply)
        {
            // Box-level request with no fields, so it goes through the enum overload with channel
            // index 0.
            SendCaliXwjPacket(devType, sDevID, boxID, CaliEnum.CaliXwjPacketTypes.XWJ_BASEINFO, caliCmdReply);
        }
        //校准电前基本信息
        public void SendCaliXwjGetVoltBaseInfo(DevType.type devType, UInt16 sDevID, int boxID, byte iRangeIndex, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                CaliXWJGetVoltBaseInfo xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes.XWJ_CALIVOLTBASEINFO, boxID - 1, 0) as CaliXWJGetVoltBaseInfo;
                if (xwjPacket != null)
                {
                    // The range index goes both into the packet and onto the reply object, so the
                    // reply records which range was asked for.
                    xwjPacket.rangeIndex = iRangeIndex;
                    caliCmdReply.RangeIndex = iRangeIndex;
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }
        }
        //电压最大最小值
        public void SendCaliXwjSetVoltMaxMinLimit(DevType.type devType, UInt16 sDevID, int boxID,
            double maxVal, double minVal, byte setOrNot, byte iRangeIndex, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                CaliXWJSetVoltMaxMinLimit cmd = CaliCmdPacketFactory.CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes.XWJ_SETVOLTLIMITINFO, boxID - 1, 0) as CaliXWJSetVoltMaxMinLimit;
                if (cmd != null)
                {
                    // Limits are converted with ToDisplayValue in the voltV unit and then
                    // truncated toward zero by the int cast, so a converted 4200.9 is sent as
                    // 4200. The range index is not copied onto caliCmdReply here.
                    cmd.maxLimit = (int)SystemUnit.ToDisplayValue(maxVal, Unit.UnitIndex.voltV);
                    cmd.minLimit = (int)SystemUnit.ToDisplayValue(minVal, Unit.UnitIndex.voltV);
                    // setOrNot and rangeIndex pass through unchanged from the caller.
                    cmd.setOrNot = setOrNot;
                    cmd.rangeIndex = iRangeIndex;

                    SendCaliXwjPacket(devType, sDevID, boxID, cmd, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }
        }

        //通道充电基本信息
        public void SendCaliXwjGetChgCurrBaseInfo(DevType.type devType, UInt16 sDevID, int boxID, byte iRangeIndex, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                CaliXWJGetChgCurrBaseInfo cmd = CaliCmdPacketFactory.CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes.XWJ_CALICHGCURRBASEINFO, boxID - 1, 0) as CaliXWJGetChgCurrBaseInfo;
                if (cmd != null)
                {
                    // Same pattern as the voltage base-info request: the range travels in the
                    // packet and is also kept on the reply.
                    cmd.rangeIndex = iRangeIndex;
                    caliCmdReply.RangeIndex = iRangeIndex;
                    SendCaliXwjPacket(devType, sDevID, boxID, cmd, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }
        }
        //通道放电基本信息
        public void SendCaliXwjGetDisChgCurrBaseInfo(DevType.type devType, UInt16 sDevID, int boxID, byte iRangeIndex, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                CaliXWJGetDisChgCurrBaseInfo cmd = CaliCmdPacketFactory.CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes.XWJ_CALIDISCHGCURRBASEINFO, boxID - 1, 0) as CaliXWJGetDisChgCurrBaseInfo;
                if (cmd != null)
                {
                    // Discharge counterpart of the charge request above, differing only in packet
                    // type.
                    cmd.rangeIndex = iRangeIndex;
                    caliCmdReply.RangeIndex = iRangeIndex;
                    SendCaliXwjPacket(devType, sDevID, boxID, cmd, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }
        }
        //充电电流最大最小值
        public void SendCaliXwjSetChgCurrMaxMinLimit(DevType.type devType, UInt16 sDevID, int boxID,
            double maxVal, double minVal, byte setOrNot, byte iRangeIndex, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                CaliXWJSetChgCurrMaxMinLimit cmd = CaliCmdPacketFactory.CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes.XWJ_SETCHGCURRLIMITINFO, boxID - 1, 0) as CaliXWJSetChgCurrMaxMinLimit;
                if (cmd != null)
                {
                    // The box is looked up only to decide how the current limits are encoded.
                    CaliXwjBox box = LookForCaliXwjBox(devType, sDevID, boxID);

                    // The high-precision encoding is chosen when SpecialFun reports either
                    // high-precision flag, or when the box's XwjType is EBTS_VER24. When
                    // SpecialFun is null, only the XwjType test applies. On that path the
                    // converted value goes through GetZwjCurrRange; otherwise it is truncated to
                    // int.
                    if ((box.SpecialFun != null && (box.SpecialFun.IsHighPrecVer24 || box.SpecialFun.IsCompatibilityHighPrecVer24)) || box.XwjType == CaliEnum.XwjTypes.EBTS_VER24)
                    {
                        cmd.maxLimit = SystemUnit.GetZwjCurrRange(SystemUnit.ToDisplayValue(maxVal, Unit.UnitIndex.curr0_0001ToUA));
                        cmd.minLimit = SystemUnit.GetZwjCurrRange(SystemUnit.ToDisplayValue(minVal, Unit.UnitIndex.curr0_0001ToUA));
                    }
                    else
                    {
                        // Truncation is toward zero, so a converted -12.7 becomes -12.
                        cmd.maxLimit = (int)SystemUnit.ToDisplayValue(maxVal, Unit.UnitIndex.curr0_0001ToUA);
                        cmd.minLimit = (int)SystemUnit.ToDisplayValue(minVal, Unit.UnitIndex.curr0_0001ToUA);
                    }

                    cmd.setOrNot = setOrNot;
                    cmd.rangeIndex = iRangeIndex;
                    SendCaliXwjPacket(devType, sDevID, boxID, cmd, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }
        }
        //放电电流最大最小值
        public void SendCaliXwjSetDisChgCurrMaxMinLimit(DevType.type devType, UInt16 sDevID, int boxID,
            double maxVal, double minVal, byte setOrNot, byte iRangeIndex, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                CaliXWJSetDisChgCurrMaxMinLimit cmd = CaliCmdPacketFactory.CreateXwjPacketInfo(
                    CaliEnum.CaliXwjPacketTypes.XWJ_SETDISCHGCURRLIMITINFO, boxID - 1, 0) as CaliXWJSetDisChgCurrMaxMinLimit;
                if (cmd != null)
                {
                    // Uses the same box lookup and encoding choice as the charge-current limits.
                    // Only the packet type differs.
                    CaliXwjBox box = LookForCaliXwjBox(devType, sDevID, boxID);

                    if ((box.SpecialFun != null && (box.SpecialFun.IsHighPrecVer24 || box.SpecialFun.IsCompatibilityHighPrecVer24)) || box.XwjType == CaliEnum.XwjTypes.EBTS_VER24)
                    {
                        cmd.maxLimit = SystemUnit.GetZwjCurrRange(SystemUnit.ToDisplayValue(maxVal, Unit.UnitIndex.curr0_0001ToUA));
                        cmd.minLimit = SystemUnit.GetZwjCurrRange(SystemUnit.ToDisplayValue(minVal, Unit.UnitIndex.curr0_0001ToUA));
                    }
                    else
                    {
                        cmd.maxLimit = (int)SystemUnit.ToDisplayValue(maxVal, Unit.UnitIndex.curr0_0001ToUA);
                        cmd.minLimit = (int)SystemUnit.ToDisplayValue(minVal, Unit.UnitIndex.curr0_0001ToUA);
                    }

                    cmd.setOrNot = setOrNot;
                    cmd.rangeIndex = iRangeIndex;
                    SendCaliXwjPacket(devType, sDevID, boxID, cmd, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }

        }
        //获取校准分段校准信息
        public void SendCaliXwjGetCaliSegment(DevType.type devType, UInt16 sDevID, int boxID, int chlID,
            CaliEnum.StepADTypes type, byte iRangeIndex, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                // Channel-addressed query, so box and channel are both converted to 0-based
                // indices.
                CaliXWJGetCaliSegment cmd = CaliCmdPacketFactory.CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes.XWJ_CALISEGMENTINFO, boxID - 1, chlID - 1) as CaliXWJGetCaliSegment;
                if (cmd != null)
                {
                    cmd.rangeIndex = iRangeIndex;
                    // The step type is narrowed to a byte for the packet but kept as the enum on
                    // the reply, together with the range index.
                    cmd.CaliType = (byte)type;
                    caliCmdReply.StepADType = type;
                    caliCmdReply.RangeIndex = iRangeIndex;
                    SendCaliXwjPacket(devType, sDevID, boxID, cmd, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }

        }

        //设置校准数据
        public void SendCaliXwjSetCaliData(DevType.type devType, UInt16 sDevID, int boxID, int chlID, CaliXwjKB xwjKB, bool IsAD,
    byte segIndex, byte type, bool isCurrentInfo, byte iRangeIndex, CaliCmdReplyMsg caliCmdReply, bool isFloatKB)
        {
            try
            {
                CaliXWJSetCaliData cmd = CaliCmdPacketFactory.CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes.XWJ_CALIDATAINFO, boxID - 1, chlID - 1) as CaliXWJSetCaliData;
                if (cmd != null)
                {
                    // Both the integer and float coefficient forms are filled on every call. This
                    // flag is sent alongside them.
                    cmd.IsfloatKB = isFloatKB;

                    // IsAD selects which set is sent: the AD K/B pair with the AD high and low
                    // points, or the DA pair with the DA points.
                    if (IsAD)
                    {
                        cmd.KValue = (uint)xwjKB.IntAfterKB.AD_K;
                        cmd.BValue = xwjKB.IntAfterKB.AD_B;
                        cmd.fKValue = xwjKB.FloatAfterKB.AD_K;
                        cmd.fBValue = xwjKB.FloatAfterKB.AD_B;
                        cmd.HighPoint = (uint)xwjKB.AdHighPoint;
                        cmd.LowPoint = (uint)xwjKB.AdLowPoint;
                    }
                    else
                    {
                        cmd.KValue = (uint)xwjKB.IntAfterKB.DA_K;
                        cmd.BValue = xwjKB.IntAfterKB.DA_B;
                        cmd.fKValue = xwjKB.FloatAfterKB.DA_K;
                        cmd.fBValue = xwjKB.FloatAfterKB.DA_B;
                        cmd.HighPoint = (uint)xwjKB.DaHighPoint;
                        cmd.LowPoint = (uint)xwjKB.DaLowPoint;
                    }
                    // segIndex is passed as given, without the 1-based to 0-based shift applied to
                    // box and channel.
                    cmd.CaliPlace1 = segIndex;
                    // Fixed at 2, matching the one high and one low point set above.
                    cmd.CaliPoints = 2;
                    cmd.CaliType = type;

                    // The range index goes into exactly one range field and the other is zeroed. A
                    // current calibration with range 2 sends CurRangeType 2 and VolRangeType 0; a
                    // voltage one sends the reverse.
                    if (isCurrentInfo)
                    {
                        cmd.CurRangeType = iRangeIndex;
                        cmd.VolRangeType = 0;
                    }
                    else
                    {
                        cmd.CurRangeType = 0;
                        cmd.VolRangeType = iRangeIndex;
                    }

                    SendCaliXwjPacket(devType, sDevID, boxID, cmd, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }

        }
        //设置校准基本信息数据
        public void SendCaliXwjSetCaliBaseInfo(DevType.type devType, UInt16 sDevID, int boxID, byte[] CaliTime,
            UInt32 CaliSoftVer, UInt32 nToolSoftVer, string strCaliPersion, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                CaliXWJSetCaliBaseInfo cmd = CaliCmdPacketFactory.CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes.XWJ_CALISETSAVEBASEINFO, boxID - 1, 0) as CaliXWJSetCaliBaseInfo;
                if (cmd != null)
                {
                    // The array is assigned by reference, so later changes to CaliTime by the
                    // caller are visible in the packet until it is encoded.
                    cmd.CaliDateTime = CaliTime;
                    cmd.CaliSoftVer = CaliSoftVer;
                    cmd.CaliToolSoftVer = nToolSoftVer;
                    // The person field is a fixed 8-byte array that starts as all zero bytes
                    // before the name is copied in.
                    cmd.CaliPersion = new byte[8];

                    // The name is encoded with the platform default encoding. A null name makes
                    // GetBytes throw, which is caught below, and nothing is sent.
                    byte[] bval = System.Text.Encoding.Default.GetBytes(strCaliPersion);
                    int nLen = 8;
                    // At most 8 bytes are copied and any remainder stays zero. A name encoding to
                    // 3 bytes fills bytes 0 to 2; one encoding to 12 bytes is cut to its first 8.
                    if (bval.Length < 8)
                        nLen = bval.Length;
                    Array.Copy(bval, cmd.CaliPersion, nLen);

                    SendCaliXwjPacket(devType, sDevID, boxID, cmd, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }

        }

        //读取校准基本信息
        public void SendCaliXwjGetCaliBaseInfo(DevType.type devType, UInt16 sDevID, int boxID, CaliCmdReplyMsg caliCmdReply)
        {
            // Read counterpart of the save request above, with no fields, so it uses the enum
            // overload.
            SendCaliXwjPacket(devType, sDevID, boxID, CaliEnum.CaliXwjPacketTypes.XWJ_CALIGETSAVEBASEINFO, caliCmdReply);
        }

        //出发CV 步进校准数据
        public void SendCaliXwjSetStepCV(DevType.type devType, UInt16 sDevID, int boxID, int chlID, byte nRangeIndex, uint nSetValue, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                // The four step requests (CV, DV, CC, DC) share one shape and differ only in
                // packet type.
                CaliXWJSetStepCV xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes.XWJ_SETSTEPCV, boxID - 1, chlID - 1) as CaliXWJSetStepCV;
                if (xwjPacket != null)
                {
                    xwjPacket.CurRangeType = nRangeIndex;
                    xwjPacket.SetValue = nSetValue;
                    // Always 1, so the range given by the caller is marked as user-selected on
                    // every step request.
                    xwjPacket.SelectRangeByUser = 1;

                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }

        }
        //出发dv 步进校准数据
        public void SendCaliXwjSetStepDV(DevType.type devType, UInt16 sDevID, int boxID, int chlID, byte nRangeIndex, uint nSetValue, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                // DV step request, same fields as the CV one above.
                CaliXWJSetStepDV xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes.XWJ_SETSTEPDV, boxID - 1, chlID - 1) as CaliXWJSetStepDV;
                if (xwjPacket != null)
                {
                    xwjPacket.CurRangeType = nRangeIndex;
                    xwjPacket.SetValue = nSetValue;
                    xwjPacket.SelectRangeByUser = 1;
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }

        }
        //出发CC 步进校准数据
        public void SendCaliXwjSetStepCC(DevType.type devType, UInt16 sDevID, int boxID, int chlID, byte nRangeIndex, uint nSetValue, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                // CC step request, same fields as the CV one above.
                CaliXWJSetStepCC xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes.XWJ_SETSTEPCC, boxID - 1, chlID - 1) as CaliXWJSetStepCC;
                if (xwjPacket != null)
                {
                    xwjPacket.CurRangeType = nRangeIndex;
                    xwjPacket.SetValue = nSetValue;
                    xwjPacket.SelectRangeByUser = 1;
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }

        }
        //触发 de 步进校准数据
        public void SendCaliXwjSetStepDC(DevType.type devType, UInt16 sDevID, int boxID, int chlID, byte nRangeIndex, uint nSetValue, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                // DC step request, same fields as the CV one above.
                CaliXWJSetStepDC xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes.XWJ_SETSTEPDC, boxID - 1, chlID - 1) as CaliXWJSetStepDC;
                if (xwjPacket != null)
                {
                    xwjPacket.CurRangeType = nRangeIndex;
                    xwjPacket.SetValue = nSetValue;
                    xwjPacket.SelectRangeByUser = 1;
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }
        }

        //获取单通道反馈上来的信息
        public void SendCaliXwjGetSampleInfo(DevType.type devType, UInt16 sDevID, int boxID, int chlID, byte sampleType, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                CaliXWJGetSampleInfo xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes.XWJ_GETSAMPLEINFO, boxID - 1, chlID - 1) as CaliXWJGetSampleInfo;
                if (xwjPacket != null)
                {
                    // sampleType passes through unchanged. No reply fields are filled beyond those
                    // set in the common send step.
                    xwjPacket.SampleType = sampleType;
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }
        }

        /// <summary>
        /// Starts zero-point calibration on one channel. The zero type and both range types come
        /// straight from the caller, unlike SendCaliXwjSetCaliData, which zeroes one of the range
        /// fields.
        /// </summary>
        public void SendCaliXwjStartZeroPoint(DevType.type devType, UInt16 sDevID, int boxID, int chlID, byte ZeroCaliType, byte CurRangeType,
            byte VolRangeType, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                CaliXWJStartZeroPoint xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes.XWJ_STARTZEROPOINT, boxID - 1, chlID - 1) as CaliXWJStartZeroPoint;
                if (xwjPacket != null)
                {
                    xwjPacket.ZeroCaliType = ZeroCaliType;
                    xwjPacket.CurRangeType = CurRangeType;
                    xwjPacket.VolRangeType = VolRangeType;
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }

        }

        //获取AD 采集的数据
        public void SendCaliXwjGetVoltCurr(DevType.type devType, UInt16 sDevID, int boxID, int chlID, byte sampleType, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                // Same shape as SendCaliXwjGetSampleInfo, but sent with the XWJ_GETADVALUEINFO
                // packet type.
                CaliXWJGetVoltCurr xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes.XWJ_GETADVALUEINFO, boxID - 1, chlID - 1) as CaliXWJGetVoltCurr;
                if (xwjPacket != null)
                {
                    xwjPacket.SampleType = sampleType;
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }

        }

        //触发计算校准系数
        public void SendCaliXwjSetCaliSegment(DevType.type devType, UInt16 sDevID, int boxID, int chlID,
            CaliEnum.StepADTypes stCaliType, byte CaliSegmentID, byte CurRangeIndex, byte VolRangeIndex, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                CaliXWJSetCaliSegment xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes.XWJ_SETCALISEGMENT, boxID - 1, chlID - 1) as CaliXWJSetCaliSegment;
                if (xwjPacket != null)
                {
                    // The enum is narrowed to a byte, and the segment ID is sent as given, without
                    // a 0-based shift.
                    xwjPacket.CaliType = (byte)stCaliType;
                    xwjPacket.CaliSegment = CaliSegmentID;
                    xwjPacket.CurRangeType = CurRangeIndex;
                    xwjPacket.VolRangeType = VolRangeIndex;
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }

        }

        //获取校准数据值
        public void SendCaliXwjGetCaliData(DevType.type devType, UInt16 sDevID, int boxID, int chlID, CaliEnum.StepADTypes stCaliType, byte CaliSegmentIndex,
            byte rangeIndex, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                // This request records the most on the reply of any command here: step type, range
                // and segment index.
                CaliXWJGetCaliData cmd = CaliCmdPacketFactory.CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes.XWJ_CALIGETDATAINFO, boxID - 1, chlID - 1) as CaliXWJGetCaliData;
                if (cmd != null)
                {
                    cmd.rangeIndex = rangeIndex;
                    cmd.CaliType = (byte)stCaliType;
                    cmd.CaliSegmentIndex = CaliSegmentIndex;

                    // Storing these on the reply keeps the full address of the requested data with
                    // the reply object.
                    caliCmdReply.StepADType = stCaliType;
                    caliCmdReply.RangeIndex = rangeIndex;
                    caliCmdReply.SegIndex = CaliSegmentIndex;
                    SendCaliXwjPacket(devType, sDevID, boxID, cmd, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }

        }


        public void SendCaliXwjSetChannelShut(DevType.type devType, UInt16 sDevID, int boxID, int chlID, CaliCmdReplyMsg caliCmdReply)
        {
            // Channel-addressed command without fields, so it goes through the channel overload
            // that shifts chlID to 0-based.
            SendCaliXwjPacket(devType, sDevID, boxID, chlID, CaliEnum.CaliXwjPacketTypes.XWJ_CHLSHUT, caliCmdReply);
        }
        //获取辅助通道信息
        public void SendCaliXwjGetAucChannelValue(DevType.type devType, UInt16 sDevID, int boxID, int chlID, CaliCmdReplyMsg caliCmdReply)
        {
            // Same channel overload as the shut command, with the auxiliary-value packet type.
            SendCaliXwjPacket(devType, sDevID, boxID, chlID, CaliEnum.CaliXwjPacketTypes.XWJ_GETAUXVALUE, caliCmdReply);
        }
        //获取温度
        public void SendCaliXwjGetTemperatureValue(DevType.type devType, UInt16 sDevID, int boxID, CaliCmdReplyMsg caliCmdReply)
        {
            // Box-level request, so the channel index sent is 0.
            SendCaliXwjPacket(devType, sDevID, boxID, CaliEnum.CaliXwjPacketTypes.XWJ_GETTEMPERATURE, caliCmdReply);
        }

        //设定温度校准电阻表
        public void SendCaliXwjSetTresistorTable(DevType.type devType, UInt16 sDevID, int boxID, byte PackageNo,
            byte SensorType, short MaxTemprature, short MinTemprature, byte TempratuACKace, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                // Box-level command with channel index 0. Every table field is copied into the
                // packet unchanged.
                CaliXWJSetTresistorTable cmd = CaliCmdPacketFactory.CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes.XWJ_SETRESISTORTABLE, boxID - 1, 0) as CaliXWJSetTresistorTable;
                if (cmd != null)
                {
                    cmd.PackageNo = PackageNo;
                    cmd.SensorType = SensorType;
                    cmd.MaxTemprature = MaxTemprature;
                    cmd.MinTemprature = MinTemprature;
                    cmd.TempratuACKace = TempratuACKace;
                    SendCaliXwjPacket(devType, sDevID, boxID, cmd, caliCmdReply);
                }
            }
            catch (Exception e)
            {
                LogNC.LogErr(e.ToString());
            }

        }



        #endregion
    }
}
