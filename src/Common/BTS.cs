using System;
using System.Globalization;
using System.Threading;

namespace Common
{
    /// <summary>
    /// Language of the client, number narrowing, and the codes of server pushes.
    /// </summary>
    public static class BTS
    {
        private static SysConfigParam.Language_Tpye _language =
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? SysConfigParam.Language_Tpye.CN : SysConfigParam.Language_Tpye.EN;

        /// <summary>
        /// Codes of the pushes and replies that <c>OnRespPlus</c> takes besides the Plus replies.
        /// They lie apart from every Plus code (0x8000 + request).
        /// </summary>
        public static class Cmd
        {
            /// <summary>
            /// Pushes of real-time and adapter data.
            /// </summary>
            public enum CmdR : ushort
            {
                RT = 0xA001,
                ZWJ_ADAPTER = 0xA002,
            }

            /// <summary>
            /// Pushes about the main unit's own work.
            /// </summary>
            public enum CmdMaster : ushort
            {
                CMD_UPDATE_XWJ_PROGRESS = 0xA101,
            }
        }

        /// <summary>
        /// Language of the texts the client gives (see <see cref="Resource.Resource"/>).
        /// </summary>
        public static SysConfigParam.Language_Tpye Language
        {
            get { return _language; }
            set { _language = value; }
        }

        /// <summary>
        /// Sets the language; with thisThread, the current thread's UI culture follows it. A
        /// listener given as <c>Action&lt;SysConfigParam.Language_Tpye&gt;</c> is told of the
        /// change.
        /// </summary>
        public static void RefreshLanguage(SysConfigParam.Language_Tpye language, object listener, bool thisThread)
        {
            _language = language;
            if (thisThread)
            {
                string name = language == SysConfigParam.Language_Tpye.CN ? "zh-CN" : "en-US";
                try
                {
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(name);
                }
                catch (CultureNotFoundException)
                {
                    // Without culture data (invariant globalization) the thread keeps its culture;
                    // the client's own texts follow Language all the same.
                    LogFile.LogErr(string.Format("语言{0}不可用", name));
                }
            }
            Action<SysConfigParam.Language_Tpye> onChanged = listener as Action<SysConfigParam.Language_Tpye>;
            if (onChanged != null)
            {
                onChanged(language);
            }
        }

        /// <summary>
        /// The value rounded to the nearest whole number and held to the range of uint.
        /// </summary>
        public static uint ToUInt32(double value)
        {
            if (double.IsNaN(value) || value <= 0)
            {
                return 0;
            }
            if (value >= uint.MaxValue)
            {
                return uint.MaxValue;
            }
            return (uint)Math.Round(value, MidpointRounding.AwayFromZero);
        }
    }
}
