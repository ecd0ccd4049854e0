using System.Collections.Generic;
using NetworkBase;

namespace Common
{
    /// <summary>
    /// A pause booked for a step or cycle, or for a preset time, of running channels.
    /// </summary>
    public class ReservePause
    {
        /// <summary>
        /// Set or cancel the booking.
        /// </summary>
        public enum Action
        {
            eSet = 1,
            eCancel = 2,
        }

        /// <summary>
        /// A step and cycle to pause at; 0 stands for any.
        /// </summary>
        public class ReservePauseStepOrCycle
        {
            public uint StepID { get; set; }

            public uint CycleID { get; set; }

            /// <summary>
            /// The step as text, blank for any.
            /// </summary>
            public string StepIDStr
            {
                get { return StepID == 0 ? string.Empty : StepID.ToString(); }
            }

            /// <summary>
            /// The cycle as text, blank for any.
            /// </summary>
            public string CycleIDStr
            {
                get { return CycleID == 0 ? string.Empty : CycleID.ToString(); }
            }
        }

        public List<ReservePauseStepOrCycle> ListReserveStepOrCycle { get; set; } = new List<ReservePauseStepOrCycle>();

        /// <summary>
        /// Time-out of the booking in s, used when HaveTimeOut is set.
        /// </summary>
        public uint TimeOut { get; set; }

        /// <summary>
        /// TimeOut is used.
        /// </summary>
        public bool HaveTimeOut { get; set; }

        /// <summary>
        /// Pause when the preset time is reached.
        /// </summary>
        public bool PreTime { get; set; }

        /// <summary>
        /// Appends the binary form: the step/cycle list, the time-out and the preset-time flag.
        /// </summary>
        public void Encode(List<byte> buf)
        {
            buf.AddRange(EncodedBlock.Write(io =>
            {
                io.Items(ListReserveStepOrCycle, () => new ReservePauseStepOrCycle(), (f, item) =>
                {
                    uint stepID = item.StepID;
                    uint cycleID = item.CycleID;
                    f.U32(ref stepID);
                    f.U32(ref cycleID);
                });
                bool haveTimeOut = HaveTimeOut;
                uint timeOut = TimeOut;
                bool preTime = PreTime;
                io.Bool(ref haveTimeOut);
                io.U32(ref timeOut);
                io.Bool(ref preTime);
            }));
        }
    }
}
