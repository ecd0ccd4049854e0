using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// A lock that keeps a channel from being started, kept per device in ChlLock/ under the
    /// base folder.
    /// </summary>
    public class ChlLock
    {
        private const string Folder = "ChlLock";

        public byte UnitID { get; set; }

        public int ChlID { get; set; }

        /// <summary>
        /// The locks of a device, keyed by <see cref="ValueValidate.MakeUint32"/>(unit, channel).
        /// Empty when none are kept.
        /// </summary>
        public static Dictionary<uint, ChlLock> LoadLockedDic(string svrIP, byte devType, ushort devID)
        {
            List<ChlLock> list = BaseFolderFile.Read<List<ChlLock>>(BaseFolderFile.PathOf(Folder, svrIP, devType, devID));
            Dictionary<uint, ChlLock> dic = new Dictionary<uint, ChlLock>();
            if (list != null)
            {
                foreach (ChlLock item in list)
                {
                    dic[ValueValidate.MakeUint32(item.UnitID, (ushort)item.ChlID)] = item;
                }
            }
            return dic;
        }
    }
}
