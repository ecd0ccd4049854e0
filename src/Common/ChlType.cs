namespace Common
{
    /// <summary>
    /// Kinds of channel and of XWJ (sub unit) slot.
    /// </summary>
    public class ChlType
    {
        /// <summary>
        /// Channel or XWJ kind. The same codes fill the channel view and the XWJ type of the
        /// device info. Aux channel types are the Plus protocol's data type + 100.
        /// </summary>
        public enum type
        {
            /// <summary>No XWJ in the slot.</summary>
            NONE = 0,
            /// <summary>Empty slot of the channel view.</summary>
            EVoid = 0,
            /// <summary>XWJ that carries main channels.</summary>
            FENGE = 1,
            /// <summary>Calibration tool (calibration source) in the slot.</summary>
            CAILIDIANYLI = 2,
            /// <summary>The calibration tool as the channel view reports it.</summary>
            ESampleCorrect = 2,
            /// <summary>XWJ that carries aux channels.</summary>
            EXwj = 3,
            /// <summary>The whole-device entry of the channel lists (a Device).</summary>
            AllAllChl = 99,
            /// <summary>Temperature aux channel: data type 1 + 100.</summary>
            TempChl = 101,
        }
    }
}
