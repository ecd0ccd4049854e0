using System;
using System.Collections.Generic;
using System.Linq;
using NetworkBase;

namespace Common
{
    /// <summary>
    /// One step of a step program, and its conditions as encoded for the command being built.
    /// </summary>
    public class StepItem
    {
        public ushort StepID { get; set; }

        public StepType.type StepType { get; set; }

        /// <summary>
        /// Set values.
        /// </summary>
        public StepLimit Limit { get; set; } = new StepLimit();

        /// <summary>
        /// Jump conditions.
        /// </summary>
        public List<StepCnd> ListCnd { get; set; } = new List<StepCnd>();

        /// <summary>
        /// Encoded condition blocks of the command being built: blocks taken over from another
        /// channel's step first, then this step's own (<see cref="EncodeCnd"/>). Emptied before
        /// each command.
        /// </summary>
        public List<byte> ListEncodeCndBuf { get; set; } = new List<byte>();

        /// <summary>
        /// How many blocks of each <see cref="StepCnd.Kind"/> ListEncodeCndBuf holds.
        /// </summary>
        public int[] AllEncodeCndMap { get; set; } = new int[StepCnd.KindCount];

        /// <summary>
        /// Appends this step's conditions to ListEncodeCndBuf and counts the blocks it then holds
        /// into AllEncodeCndMap.
        /// </summary>
        public void EncodeCnd()
        {
            foreach (StepCnd cnd in ListCnd)
            {
                ListEncodeCndBuf.AddRange(cnd.Encode());
            }
            byte[] buf = ListEncodeCndBuf.ToArray();
            Array.Clear(AllEncodeCndMap, 0, AllEncodeCndMap.Length);
            for (int offset = 0; offset < buf.Length; offset += EncodedBlock.Length(buf, offset))
            {
                // The kind is the first field after the block's length.
                AllEncodeCndMap[buf[offset + 2]]++;
            }
        }

        /// <summary>
        /// The step's fields, written or read through io: ID, type, limit, the condition counts
        /// and ListEncodeCndBuf.
        /// </summary>
        public void Fields(PacketIO io)
        {
            ushort stepID = StepID;
            byte stepType = (byte)StepType;
            io.U16(ref stepID);
            io.U8(ref stepType);
            StepID = stepID;
            StepType = (StepType.type)stepType;
            Limit.Fields(io);
            for (int k = 0; k < StepCnd.KindCount; k++)
            {
                ushort count = (ushort)AllEncodeCndMap[k];
                io.U16(ref count);
                AllEncodeCndMap[k] = count;
            }
            byte[] cndBuf = ListEncodeCndBuf.ToArray();
            io.Blob(ref cndBuf);
            if (io.IsReading)
            {
                ListEncodeCndBuf = cndBuf.ToList();
            }
        }

        /// <summary>
        /// A deep copy.
        /// </summary>
        public StepItem Clone()
        {
            StepItem copy = (StepItem)MemberwiseClone();
            copy.Limit = Limit.Clone();
            copy.ListCnd = ListCnd.Select(p => p.Clone()).ToList();
            copy.ListEncodeCndBuf = new List<byte>(ListEncodeCndBuf);
            copy.AllEncodeCndMap = (int[])AllEncodeCndMap.Clone();
            return copy;
        }
    }
}
