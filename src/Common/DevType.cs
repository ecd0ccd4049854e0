namespace Common
{
    /// <summary>
    /// Device types of the test server and the families they form. The numbers travel on the
    /// wire as one byte; callers compare them with &lt; and &gt;=, so the order is part of the
    /// meaning (classic types, then the 83 series, then the Plus family).
    /// </summary>
    public static class DevType
    {
        /// <summary>
        /// Device type byte. Several names are one value: the BTS and WBC names are two naming
        /// schemes of one generation, and the classic generations are numbered
        /// "start protocol - 58" (76 -> 18, ..., 83 -> 25).
        /// </summary>
        public enum type : byte
        {
            /// <summary>Every device type, where a type filter is expected.</summary>
            All = 0,
            /// <summary>No device: the login command and its reply use it.</summary>
            UnDef = 0,

            // Device-list classes the client asks the server for after login.
            CabPC = 1,
            CabWen = 2,
            CabDio = 3,
            CabChlAux = 4,

            /// <summary>This client's own type on the wire.</summary>
            BTSClient = 10,

            /// <summary>Combined cabinet whose channels map onto channels of real devices.</summary>
            SCS2000 = 16,

            // Classic generations, started one unit at a time (start protocols 76 to 81).
            BTS3000 = 18,
            WBC2 = 18,
            BTS3000_SPM = 20,
            WBC5 = 20,
            BTS4000 = 21,
            WBC6 = 21,
            BTS5000 = 22,
            WBC7 = 22,
            BTS7000 = 23,
            WBC8 = 23,

            // From here on one start command covers the whole device.
            BTS8000 = 24,
            WBC9 = 24,
            BTS82 = 24,
            BTSC_4C82 = 24,

            /// <summary>
            /// First type of the 83 series: from here on (Plus excepted) a device takes its map
            /// from the 83 device info, not from the classic map.
            /// </summary>
            CabTemp = 25,
            BTS83 = 25,
            BTS8000_5V6A = 25,
            WBC10 = 25,
            BTSC_4C83 = 25,
            SMU_8 = 25,
            /// <summary>First type whose start carries the step XML.</summary>
            BTSC_4C10_V22 = 25,
            BTS8000_C = 26,
            WBC11 = 26,
            BTSC_4C83F = 26,

            /// <summary>First type of the Plus (protobuf, 85-series) family.</summary>
            BTS85 = 27,

            /// <summary>Any device: each barcode names its own device.</summary>
            ANY = 255,
        }

        /// <summary>
        /// Kind of external adapter a ZWJ reports (wire byte).
        /// </summary>
        public enum AdapterTypes
        {
            Null = 0,
            Zwj = 1,
            Plc = 2,
        }

        /// <summary>
        /// True for the protobuf "Plus" (85-series) device family: every type from BTS85 up to
        /// the pseudo types (COMBIN, ANY).
        /// </summary>
        public static bool IsPlus(type t)
        {
            return t >= type.BTS85 && (byte)t < RealDevType.COMBIN;
        }

        /// <summary>
        /// True for the Plus family, given the wire byte.
        /// </summary>
        public static bool IsPlus(byte t)
        {
            return IsPlus((type)t);
        }

        /// <summary>
        /// True for the 83 series ("4S normal"): its device info and map come through the Plus
        /// device-info reply, and it has its own history-continue packet.
        /// </summary>
        public static bool Is4SNormal(type t)
        {
            return t >= type.CabTemp && t < type.BTS85;
        }
    }
}
