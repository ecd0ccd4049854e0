using System;
using System.Globalization;

namespace Common.Nda
{
    /// <summary>
    /// The fixed-size records of version and serial-number data that units report.
    /// </summary>
    public class NdaDefine
    {
        public struct SYSTEMTIME
        {
            public ushort wYear;

            /// <summary>
            /// Month, 1 to 12.
            /// </summary>
            public ushort wMonth;

            /// <summary>
            /// Day of the week, 0 = Sunday.
            /// </summary>
            public ushort wDayOfWeek;

            public ushort wDay;

            public ushort wHour;

            public ushort wMinute;

            public ushort wSecond;

            public ushort wMilliseconds;
        }

        /// <summary>
        /// Versions of the server, the main unit and its sub units.
        /// </summary>
        public struct NdaVersionInfo
        {
            /// <summary>50 bytes.</summary>
            public byte[] btServerVer;

            /// <summary>50 bytes.</summary>
            public byte[] btCurServerVer;

            /// <summary>30 bytes.</summary>
            public byte[] btZwjVer;

            /// <summary>32 bytes.</summary>
            public byte[] btZwjSN;

            /// <summary>30 bytes.</summary>
            public byte[] btMainXwjVer;

            /// <summary>32 slots, the first btAuxXwjCount of them used.</summary>
            public NdaAuxXwjVer[] auxXwjVer;

            public byte btAuxXwjCount;
        }

        public struct NdaAuxXwjVer
        {
            public byte btXwjID;

            /// <summary>30 bytes.</summary>
            public byte[] btXwjVer;
        }

        /// <summary>
        /// Serial-number record of a main unit.
        /// </summary>
        public struct NdaZwjSn
        {
            /// <summary>16 bytes.</summary>
            public byte[] btGuid;

            public SYSTEMTIME stGuidTime;

            public byte[] btSN;

            public SYSTEMTIME stProductionTime;

            /// <summary>
            /// Copy counter.
            /// </summary>
            public uint dwCnp;

            /// <summary>
            /// Copy time.
            /// </summary>
            public SYSTEMTIME stCpnTime;

            /// <summary>
            /// Copy language.
            /// </summary>
            public byte btCpnLanguate;

            /// <summary>
            /// Compatibility level.
            /// </summary>
            public byte btCompatibility;
        }

        /// <summary>
        /// Serial-number record of a sub unit.
        /// </summary>
        public struct NdaXwjSn
        {
            /// <summary>
            /// Sub unit.
            /// </summary>
            public byte btXwjID;

            /// <summary>16 bytes.</summary>
            public byte[] btGuid;

            public SYSTEMTIME stGuidTime;

            /// <summary>13 bytes.</summary>
            public byte[] btSN;

            public SYSTEMTIME stProductionTime;

            /// <summary>
            /// End of the licensed use.
            /// </summary>
            public SYSTEMTIME stEffectiveUseOf;

            /// <summary>Bit 31 set: the unit speaks English.</summary>
            public uint dwXwjFuncTion;

            /// <summary>
            /// Calibration changes.
            /// </summary>
            public uint dwKbChangeCount;

            /// <summary>
            /// First calibration.
            /// </summary>
            public SYSTEMTIME stFirstCaliTime;

            /// <summary>
            /// Latest calibration.
            /// </summary>
            public SYSTEMTIME stLatestCaliTime;

            /// <summary>
            /// Software version of the latest calibration.
            /// </summary>
            public uint dwLatestCaliSoftWareVer;

            /// <summary>
            /// Fixture version of the latest calibration.
            /// </summary>
            public uint dwLatestCaliToolingVer;

            /// <summary>
            /// Worker of the latest calibration.
            /// </summary>
            public byte btLatestCaliWorker;

            /// <summary>
            /// Copy counter.
            /// </summary>
            public uint dwCpn;

            /// <summary>
            /// Copy time.
            /// </summary>
            public SYSTEMTIME stCpnTime;
        }

        /// <summary>
        /// A copy of src exactly len long: cut, or padded with default values.
        /// </summary>
        public static T[] ToArray<T>(T[] src, int len)
        {
            T[] dst = new T[len];
            if (src != null)
            {
                Array.Copy(src, dst, Math.Min(src.Length, len));
            }
            return dst;
        }

        /// <summary>
        /// The time a text such as "2024-05-01 08:30:00" names; text that names no time gives
        /// all zeros.
        /// </summary>
        public static SYSTEMTIME ToSystemTime(string text)
        {
            SYSTEMTIME st = new SYSTEMTIME();
            DateTime time;
            if (string.IsNullOrWhiteSpace(text)
                || !DateTime.TryParse(text.Trim('\0', ' '), CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
            {
                return st;
            }
            st.wYear = (ushort)time.Year;
            st.wMonth = (ushort)time.Month;
            st.wDayOfWeek = (ushort)time.DayOfWeek;
            st.wDay = (ushort)time.Day;
            st.wHour = (ushort)time.Hour;
            st.wMinute = (ushort)time.Minute;
            st.wSecond = (ushort)time.Second;
            st.wMilliseconds = (ushort)time.Millisecond;
            return st;
        }
    }
}
