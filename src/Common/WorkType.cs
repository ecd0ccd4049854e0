using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// Work state of a channel and the commands each state allows.
    /// Classic devices report the raw state as 0 idle, 1 working, 2 paused, 3 stopped,
    /// 4 finished, 5 DCR, 6 Wh, 7 CoverWh. Plus devices report 0 idle, 1 working, 2 waiting
    /// (working, held by the device), 3 paused, 4 stopped, 5 finished, 6 DCR, 7 Wh, 8 CoverWh.
    /// </summary>
    public static class WorkType
    {
        public enum type
        {
            /// <summary>Idle: no test on the channel.</summary>
            eNormal = 0,
            /// <summary>A test runs and records data.</summary>
            WorkingRecord,
            Pause,
            /// <summary>Stopped by the user.</summary>
            Stop,
            /// <summary>The step file ran to its end.</summary>
            Finish,
            // The three protection stops: the device stopped the test and reports the cause in
            // the channel's protection code.
            DCR,
            Wh,
            CoverWh,
            /// <summary>A raw state this client does not know.</summary>
            Unknown,
        }

        private static readonly type[] _classic =
        {
            type.eNormal, type.WorkingRecord, type.Pause, type.Stop, type.Finish,
            type.DCR, type.Wh, type.CoverWh,
        };

        private static readonly type[] _plus =
        {
            type.eNormal, type.WorkingRecord, type.WorkingRecord, type.Pause, type.Stop, type.Finish,
            type.DCR, type.Wh, type.CoverWh,
        };

        private static readonly Dictionary<type, string> _text = new Dictionary<type, string>
        {
            { type.eNormal, "Idle" },
            { type.WorkingRecord, "Working" },
            { type.Pause, "Paused" },
            { type.Stop, "Stopped" },
            { type.Finish, "Finished" },
            { type.DCR, "Protected (DCR)" },
            { type.Wh, "Protected (Wh)" },
            { type.CoverWh, "Protected (CoverWh)" },
            { type.Unknown, "Unknown" },
        };

        /// <summary>
        /// Work state from the raw state of a classic device.
        /// </summary>
        public static type ToType(uint raw)
        {
            return raw < _classic.Length ? _classic[raw] : type.Unknown;
        }

        /// <summary>
        /// Work state from the raw state of a Plus device.
        /// </summary>
        public static type ToPlusType(uint raw)
        {
            return raw < _plus.Length ? _plus[raw] : type.Unknown;
        }

        /// <summary>
        /// Display text of a work state.
        /// </summary>
        public static string Text(type t)
        {
            return _text[t];
        }

        /// <summary>
        /// True for the three protection stops.
        /// </summary>
        private static bool IsProtected(type t)
        {
            return t == type.DCR || t == type.Wh || t == type.CoverWh;
        }

        /// <summary>
        /// A test may start on a channel that runs nothing and is not paused.
        /// </summary>
        public static bool AllowStart(type t)
        {
            return t == type.eNormal || t == type.Stop || t == type.Finish || IsProtected(t);
        }

        public static bool AllowStop(type t)
        {
            return t == type.WorkingRecord;
        }

        /// <summary>
        /// A paused test may be stopped when the caller allows stopping from pause.
        /// </summary>
        public static bool AllowStopWhenPause(type t)
        {
            return t == type.Pause;
        }

        /// <summary>
        /// Stop test for one device type: a running test, a paused one when allowed, and on Plus
        /// devices also a protection stop, which they hold open until it is continued or stopped.
        /// </summary>
        public static bool AllowStop(type t, DevType.type devType, bool allowWhenPause)
        {
            return AllowStop(t)
                || (allowWhenPause && AllowStopWhenPause(t))
                || (DevType.IsPlus(devType) && IsProtected(t));
        }

        /// <summary>
        /// A running or paused test may jump to another step.
        /// </summary>
        public static bool AllowJump(type t)
        {
            return t == type.WorkingRecord || t == type.Pause;
        }

        /// <summary>
        /// A test may be continued after a pause, a user stop or a protection stop.
        /// </summary>
        public static bool AllowContinue(type t)
        {
            return t == type.Pause || t == type.Stop || IsProtected(t);
        }

        /// <summary>
        /// The end mark of a stopped, finished or protected test may be cleared (back to idle).
        /// </summary>
        public static bool AllowResetChlStatus(type t)
        {
            return t == type.Stop || t == type.Finish || IsProtected(t);
        }

        /// <summary>
        /// A paused channel may be cleared when the caller allows it.
        /// </summary>
        public static bool AllowResetChlWhenPause(type t)
        {
            return t == type.Pause;
        }

        /// <summary>
        /// The locating light may be switched on a channel that runs no test.
        /// </summary>
        public static bool AllowLight(type t)
        {
            return t != type.WorkingRecord && t != type.Unknown;
        }
    }
}
