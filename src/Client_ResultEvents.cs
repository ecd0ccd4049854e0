using Common;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        #region 重置工步结果
        /// <summary>
        /// Result of a step reset on one channel (ResetStepResult, a NetEventResetStep): Parent is
        /// who asked, Msg1 the new steps and Msg2 their XML info when the reset succeeded.
        /// </summary>
        private void SendEventResetStep(object parent, byte btDevType, ushort sDevID, byte btUnitID, int nChlID,
            uint iResult, Step step = null, StepStartXmlInfo xmlInfo = null)
        {
            NetEventResetStep e = new NetEventResetStep();
            e.MsgType = NetEvent.type.ResetStepResult;
            e.Parent = parent;
            e.DevType = btDevType;
            e.DevID = sDevID;
            e.UnitID = btUnitID;
            e.ChlID = nChlID;
            e.Result = iResult;
            e.Msg1 = step;
            e.Msg2 = xmlInfo;
            LogHit(string.Format("重置工步结果，{0}-{1}-{2}-{3}，result:{4}", (DevType.type)btDevType, sDevID, btUnitID, nChlID, iResult));
            RaiseMsg(e);
        }

        /// <summary>
        /// Result of a step reset on the channels of a unit's mask (bit i = channel i + 1): one
        /// event per channel, or one for channel 0 when the mask names none.
        /// </summary>
        private void SendEventResetStep(object parent, byte btDevType, ushort sDevID, byte btUnitID, ulong nChlMask,
            uint iResult, Step step = null, StepStartXmlInfo xmlInfo = null)
        {
            if (nChlMask == 0)
            {
                SendEventResetStep(parent, btDevType, sDevID, btUnitID, 0, iResult, step, xmlInfo);
                return;
            }
            for (int i = 0; i < 64; i++)
            {
                if ((nChlMask & (1UL << i)) != 0)
                {
                    SendEventResetStep(parent, btDevType, sDevID, btUnitID, i + 1, iResult, step, xmlInfo);
                }
            }
        }
        #endregion

        #region 迁移成功
        /// <summary>
        /// A classic move finished: the test runs on the target channel.
        /// </summary>
        private void SendEventMove(CmdMove cmd)
        {
            SendEventMove(cmd, cmd.MoveFromChl, cmd.MoveToChl, null);
        }

        /// <summary>
        /// An upgrade move of an 83-series device finished; Msg3 is the caller's channel index.
        /// </summary>
        private void SendEventMove(CmdUpgradeMove83 cmd)
        {
            SendEventMove(cmd, cmd.MoveFromChl, cmd.MoveToChl, cmd.ChlIndex);
        }

        private void SendEventMove(CmdMovePlus cmd)
        {
            SendEventMove(cmd, cmd.MoveFromChl, cmd.MoveToChl, null);
        }

        /// <summary>
        /// A Plus upgrade move finished; Msg3 is the caller's channel index.
        /// </summary>
        private void SendEventMove(CmdUpgradeMovePlus cmd)
        {
            SendEventMove(cmd, cmd.MoveFromChl, cmd.MoveToChl, cmd.ChlIndex);
        }

        /// <summary>
        /// MoveSuccess (a NetEventMove): the source in the MoveFrom fields, the target in the
        /// device fields and ChlID; Msg1 and Msg2 are the two channels; Parent and GlobalCmdIndex
        /// come from the command.
        /// </summary>
        private void SendEventMove(CmdToSvr cmd, Channel chlFrom, Channel chlTo, object chlIndex)
        {
            NetEventMove e = new NetEventMove();
            e.MsgType = NetEvent.type.MoveSuccess;
            e.Parent = cmd.Parent;
            e.GlobalCmdIndex = cmd.GlobalPacketIndex;
            e.MoveFromDevTypee = chlFrom.DevType;
            e.MoveFromDevID = chlFrom.DevID;
            e.MoveFromUnitID = chlFrom.UnitID;
            e.MoveFromChlID = chlFrom.ChlID;
            e.DevTypee = chlTo.DevType;
            e.DevID = chlTo.DevID;
            e.UnitID = chlTo.UnitID;
            e.ChlID = chlTo.ChlID;
            e.Msg1 = chlFrom;
            e.Msg2 = chlTo;
            e.Msg3 = chlIndex;
            LogHit(string.Format("迁移成功，{0} -> {1}", chlFrom.ToString(), chlTo.ToString()));
            RaiseMsg(e);
        }
        #endregion

        #region 历史数据接续成功
        /// <summary>
        /// A history continue of an 83-series device finished.
        /// </summary>
        private void SendEventHisConginue(CmdHisContinue83 cmd)
        {
            Channel hisChl = cmd.HisChl;
            SendEventHisConginue(cmd, hisChl.DevType, hisChl.DevID, hisChl.UnitID, hisChl.ChlID, hisChl.TestID,
                cmd.Chl.DevType, cmd.Chl.DevID, cmd.Chl.UnitID, cmd.Chl.ChlID);
        }

        private void SendEventHisConginue(CmdHisContinue cmd)
        {
            Channel hisChl = cmd.HisContinueChl;
            SendEventHisConginue(cmd, hisChl.DevType, hisChl.DevID, hisChl.UnitID, hisChl.ChlID, cmd.HisContinueTestID,
                (DevType.type)cmd.DevType, cmd.DevID, 0, (int)cmd.ChlID);
        }

        /// <summary>
        /// HisContinueSuccess (a NetEventHisContinue): the history's channel in the MoveFrom
        /// fields and its test in HisTestID, the continuing channel in the device fields and
        /// ChlID; Parent and GlobalCmdIndex (the index the send returned) come from the command.
        /// </summary>
        private void SendEventHisConginue(CmdToSvr cmd, DevType.type hisDevType, ushort sHisDevID, byte btHisUnitID, int nHisChlID,
            uint nHisTestID, DevType.type devType, ushort sDevID, byte btUnitID, int nChlID)
        {
            NetEventHisContinue e = new NetEventHisContinue();
            e.MsgType = NetEvent.type.HisContinueSuccess;
            e.Parent = cmd.Parent;
            e.GlobalCmdIndex = cmd.GlobalPacketIndex;
            e.MoveFromDevTypee = hisDevType;
            e.MoveFromDevID = sHisDevID;
            e.MoveFromUnitID = btHisUnitID;
            e.MoveFromChlID = nHisChlID;
            e.HisTestID = nHisTestID;
            e.DevTypee = devType;
            e.DevID = sDevID;
            e.UnitID = btUnitID;
            e.ChlID = nChlID;
            LogHit(string.Format("历史数据接续成功，{0}-{1}-{2}-{3}，历史测试ID:{4}", devType, sDevID, btUnitID, nChlID, nHisTestID));
            RaiseMsg(e);
        }
        #endregion
    }
}
