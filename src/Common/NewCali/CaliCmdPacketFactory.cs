using Common.Cail;
using NetworkBase;

namespace Common.NewCali
{
    /// <summary>
    /// The packet factory of the new stack; its codes are the old stack's, so it hands on to
    /// <see cref="CaliPacketFactory"/>.
    /// </summary>
    public static class CaliCmdPacketFactory
    {
        /// <summary>
        /// A new XWJ packet of the type for a box and channel (both 0-based); XWJ_QT gives the
        /// connect packet. Null for a type nothing sends.
        /// </summary>
        public static CaliXWJPacket CreateXwjPacketInfo(CaliEnum.CaliXwjPacketTypes type, int box0, int chl0)
        {
            CailEnum.CaliXWJPacketType xwjType = type == CaliEnum.CaliXwjPacketTypes.XWJ_QT
                ? CailEnum.CaliXWJPacketType.ptConnect
                : (CailEnum.CaliXWJPacketType)(byte)type;
            return CaliPacketFactory.CreateXWJPrtclMsg(xwjType, box0, chl0);
        }

        /// <summary>
        /// A new ZWJ frame of the type; null for an unknown type.
        /// </summary>
        public static CaliZWJPacket CreatePacketInfo(CaliEnum.CaliZwjPacketTypes type)
        {
            return CaliPacketFactory.CreatePackageInfo((CailEnum.CaliPacketZWJType)(byte)type);
        }
    }
}
