using NetworkBase;

namespace Common
{
    /// <summary>
    /// A jump condition of a step: when the watched value reaches Value, the channel goes on to
    /// NextStep.
    /// </summary>
    public class StepCnd
    {
        public const int KindCount = 5;

        public enum Kind : byte
        {
            Volt = 0,
            Curr = 1,
            Time = 2,
            Cap = 3,
            Eng = 4,
        }

        public Kind CndKind { get; set; }

        /// <summary>
        /// Threshold in the base unit (V, A, s, Ah, Wh).
        /// </summary>
        public double Value { get; set; }

        public ushort NextStep { get; set; }

        /// <summary>
        /// Aux channel whose reading is watched; 0 for the channel itself.
        /// </summary>
        public uint AuxID { get; set; }

        /// <summary>
        /// The condition's block: kind, value, next step, aux channel.
        /// </summary>
        public byte[] Encode()
        {
            return EncodedBlock.Write(Fields);
        }

        private void Fields(PacketIO io)
        {
            byte kind = (byte)CndKind;
            double value = Value;
            ushort nextStep = NextStep;
            uint auxID = AuxID;
            io.U8(ref kind);
            io.F64(ref value);
            io.U16(ref nextStep);
            io.U32(ref auxID);
            CndKind = (Kind)kind;
            Value = value;
            NextStep = nextStep;
            AuxID = auxID;
        }

        public StepCnd Clone()
        {
            return (StepCnd)MemberwiseClone();
        }
    }
}
