using System;
using System.Text;
using Google.ProtocolBuffers;

namespace Common
{
    /// <summary>
    /// Conversions between bytes and text.
    /// </summary>
    public static class StrChg
    {
        /// <summary>
        /// The bytes as upper-case hex, two digits each, separated by spaces when spaced is set.
        /// </summary>
        public static string BufToStr16(byte[] buf, bool spaced = true)
        {
            if (buf == null)
            {
                return string.Empty;
            }
            StringBuilder text = new StringBuilder(buf.Length * 3);
            for (int i = 0; i < buf.Length; i++)
            {
                if (spaced && i > 0)
                {
                    text.Append(' ');
                }
                text.Append(buf[i].ToString("X2"));
            }
            return text.ToString();
        }

        /// <summary>
        /// UTF-8 text of the bytes: up to the first zero byte (a C string), or with whole set, of
        /// every byte.
        /// </summary>
        public static string ByteToStr(byte[] buf, bool whole = false)
        {
            if (buf == null)
            {
                return string.Empty;
            }
            int len = whole ? buf.Length : Array.IndexOf(buf, (byte)0);
            if (len < 0)
            {
                len = buf.Length;
            }
            return Encoding.UTF8.GetString(buf, 0, len);
        }

        /// <summary>
        /// The text as UTF-8 bytes.
        /// </summary>
        public static byte[] StrToByte(string text)
        {
            return Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        /// <summary>
        /// Dotted text of an IPv4 address whose first part is the lowest byte, as it comes off
        /// the little-endian wire.
        /// </summary>
        public static string GetIpFromUint32(uint ip)
        {
            return string.Format("{0}.{1}.{2}.{3}", ip & 0xFF, (ip >> 8) & 0xFF, (ip >> 16) & 0xFF, ip >> 24);
        }

        /// <summary>
        /// Text of a remark that travels as UTF-8 bytes.
        /// </summary>
        public static string Utf8ToUnicode(ByteString remark)
        {
            return remark.ToStringUtf8();
        }

        /// <summary>
        /// A remark as the UTF-8 bytes it travels in.
        /// </summary>
        public static ByteString UnicodeToUtf8Str(string remark)
        {
            return ByteString.CopyFromUtf8(remark ?? string.Empty);
        }
    }
}
