using System;
using System.Collections.Generic;
using System.Linq;

namespace Common
{
    /// <summary>
    /// The labels typed for channels before a start, kept per device in TempBarcode/ under the
    /// base folder until the start clears them.
    /// </summary>
    public static class BarcodeFile
    {
        private const string Folder = "TempBarcode";

        /// <summary>
        /// The labels of a device, keyed by <see cref="ValueValidate.MakeUint32"/>(unit, channel):
        /// (barcode, start remark, BDMS barcode, battery mass). Empty when none are kept.
        /// </summary>
        public static Dictionary<uint, Tuple<string, string, string, string>> LoadTempBarcode(string svrIP, byte devType, ushort devID)
        {
            Dictionary<uint, Tuple<string, string, string, string>> dic = new Dictionary<uint, Tuple<string, string, string, string>>();
            List<BarcodeDefine> list = BaseFolderFile.Read<List<BarcodeDefine>>(BaseFolderFile.PathOf(Folder, svrIP, devType, devID));
            if (list == null)
            {
                return dic;
            }
            foreach (BarcodeDefine item in list)
            {
                dic[ValueValidate.MakeUint32(item.UnitID, (ushort)item.ChlID)] =
                    new Tuple<string, string, string, string>(item.Barcode, item.Remark, item.BdmsBarcode, item.BatteryMass);
            }
            return dic;
        }

        /// <summary>
        /// Replaces the kept labels of each device in the list with its entries.
        /// </summary>
        public static void SaveTempBarcode(string svrIP, List<BarcodeDefine> list)
        {
            foreach (var dev in list.GroupBy(p => new { p.DevType, p.DevID }))
            {
                BaseFolderFile.Write(BaseFolderFile.PathOf(Folder, svrIP, dev.Key.DevType, dev.Key.DevID), dev.ToList());
            }
        }
    }
}
