using System;
using NetworkBase;

namespace Common
{
    /// <summary>
    /// The set values of a step.
    /// </summary>
    public class StepLimit
    {
        /// <summary>
        /// The channel resolves 0.1 mA: currents travel in 0.1 mA instead of mA.
        /// </summary>
        public bool Is10000Accuracy { get; set; }

        /// <summary>
        /// Voltage in V; it travels in 0.1 mV.
        /// </summary>
        public double Volt { get; set; }

        /// <summary>
        /// Current in A.
        /// </summary>
        public double Curr { get; set; }

        /// <summary>
        /// Duration in s; it travels in ms.
        /// </summary>
        public double Time { get; set; }

        public void Fields(PacketIO io)
        {
            bool accuracy = Is10000Accuracy;
            io.Bool(ref accuracy);
            double currUnits = accuracy ? 10000 : 1000;
            int volt = (int)Math.Round(SystemUnit.ToDisplayValue(Volt, Unit.UnitIndex.V));
            int curr = (int)Math.Round(Curr * currUnits);
            uint time = BTS.ToUInt32(SystemUnit.ToDisplayValue(Time, Unit.UnitIndex.时间));
            io.I32(ref volt);
            io.I32(ref curr);
            io.U32(ref time);
            if (io.IsReading)
            {
                Is10000Accuracy = accuracy;
                Volt = SystemUnit.ToBaseValue(volt, Unit.UnitIndex.V);
                Curr = curr / currUnits;
                Time = SystemUnit.ToBaseValue(time, Unit.UnitIndex.时间);
            }
        }

        public StepLimit Clone()
        {
            return (StepLimit)MemberwiseClone();
        }
    }
}
