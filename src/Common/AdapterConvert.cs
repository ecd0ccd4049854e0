using System.Collections.Generic;

namespace Common
{
    public static class AdapterConvert
    {
        /// <summary>
        /// Dotted text of the IPv4 address in the first four bytes.
        /// </summary>
        public static string BytesToIp(List<byte> bytes)
        {
            return string.Format("{0}.{1}.{2}.{3}", bytes[0], bytes[1], bytes[2], bytes[3]);
        }
    }
}
