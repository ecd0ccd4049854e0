using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// The step program of one channel, when the channels of a start run different programs.
    /// </summary>
    public class StepDefine
    {
        public ushort DevID { get; set; }

        public byte UnitID { get; set; }

        public int ChlID { get; set; }

        public Step ChlStep { get; set; }

        /// <summary>
        /// Index of the entry whose "DevID-UnitID-ChlID" is key, or -1.
        /// </summary>
        public static int CheckIfChlExist(List<StepDefine> list, string key)
        {
            if (list == null)
            {
                return -1;
            }
            return list.FindIndex(p => string.Format("{0}-{1}-{2}", p.DevID, p.UnitID, p.ChlID) == key);
        }
    }
}
