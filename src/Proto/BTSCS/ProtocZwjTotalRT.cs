/*
 * Gathers a ZWJ's whole-machine state into one push. It holds integer lists for fan and blower
 * states, message lists for temperature sensors and disks, and single CPU and memory messages.
 * Fields walks these at tags 1 to 6: the lists first, then the two single messages, passed by ref
 * so the walk can assign them. Cpu and Memory never return null, since an unset value falls back
 * to its type's DefaultInstance. HasCpu and HasMemory tell an unset value apart from a default
 * one.
 */
using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSCS
{
    /// <summary>
    /// Push 32996: whole-machine state of a ZWJ: fans, blowers, temperatures, disks, CPU and
    /// memory.
    /// </summary>
    public sealed class ProtocZwjTotalRT : GeneratedMessage<ProtocZwjTotalRT, ProtocZwjTotalRT.Builder>
    {
        private readonly PopsicleList<int> _panStatus = new PopsicleList<int>();
        private readonly PopsicleList<int> _draughtFan = new PopsicleList<int>();
        private readonly PopsicleList<Types.Temperature> _temperature = new PopsicleList<Types.Temperature>();
        private readonly PopsicleList<Types.Disk> _disk = new PopsicleList<Types.Disk>();
        /// <summary>
        /// These stay null until a value arrives at tag 5 or 6. Read them through Cpu and Memory,
        /// which substitute DefaultInstance.
        /// </summary>
        private Types.Cpu _cpu;
        private Types.Memory _memory;

        /// <summary>State of each fan; 2 is a fault.</summary>
        public IList<int> PanStatusList => _panStatus;

        /// <summary>State of each blower.</summary>
        public IList<int> DraughtFanList => _draughtFan;

        public IList<Types.Temperature> TemperatureList => _temperature;

        public IList<Types.Disk> DiskList => _disk;

        /// <summary>CPU load.</summary>
        public Types.Cpu Cpu => _cpu ?? Types.Cpu.DefaultInstance;

        /// <summary>
        /// Needed because Cpu alone cannot show absence: an unset CPU and one reporting a Rate of
        /// 0.0 both read 0.0. Has(5) checks the tag that Fields gives _cpu, so the two numbers must
        /// change together.
        /// </summary>
        public bool HasCpu => Has(5);

        public Types.Memory Memory => _memory ?? Types.Memory.DefaultInstance;

        /// <summary>
        /// Works like HasCpu, but for tag 6: an absent Memory reads 0.0 for both Total and Used.
        /// </summary>
        public bool HasMemory => Has(6);

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, _panStatus);
            w.Int32(2, _draughtFan);
            w.Message(3, _temperature);
            w.Message(4, _disk);
            w.Message(5, ref _cpu);
            w.Message(6, ref _memory);
        }

        public static class Types
        {
            /// <summary>
            /// One temperature sensor of the ZWJ.
            /// </summary>
            public sealed class Temperature : GeneratedMessage<Temperature, Temperature.Builder>
            {
                private int _type;
                private int _status;
                private int _errCode;

                public int Type => _type;

                public int Status => _status;

                public int ErrCode => _errCode;

                /// <summary>
                /// ErrCode and Status sit beside Type at tags 3 and 2. An entry whose ErrCode was
                /// not sent reads 0.
                /// </summary>
                protected override void Fields(FieldWalker w)
                {
                    w.Int32(1, ref _type);
                    w.Int32(2, ref _status);
                    w.Int32(3, ref _errCode);
                }

                public sealed class Builder : GeneratedBuilder<Temperature, Builder>
                {
                }
            }

            /// <summary>
            /// One disk of the ZWJ.
            /// </summary>
            public sealed class Disk : GeneratedMessage<Disk, Disk.Builder>
            {
                /// <summary>
                /// Total and Used are doubles in units this class does not state. Dividing Used by
                /// Total gives a fraction (50.0 over 200.0 is 0.25). A Total of 0.0 gives Infinity
                /// or NaN in C# rather than an exception.
                /// </summary>
                private double _total;
                private double _used;

                public double Total => _total;

                public double Used => _used;

                protected override void Fields(FieldWalker w)
                {
                    w.Double(1, ref _total);
                    w.Double(2, ref _used);
                }

                public sealed class Builder : GeneratedBuilder<Disk, Builder>
                {
                    public Builder SetTotal(double value)
                    {
                        return Set(1, ref Edit()._total, value);
                    }

                    public Builder SetUsed(double value)
                    {
                        return Set(2, ref Edit()._used, value);
                    }
                }
            }

            /// <summary>
            /// CPU load of the ZWJ.
            /// </summary>
            public sealed class Cpu : GeneratedMessage<Cpu, Cpu.Builder>
            {
                private double _rate;

                /// <summary>Load in percent.</summary>
                public double Rate => _rate;

                /// <summary>
                /// Rate is the only field, at tag 1. An unset CPU reads 0.0 here, which cannot be
                /// told apart from an idle one without HasCpu.
                /// </summary>
                protected override void Fields(FieldWalker w)
                {
                    w.Double(1, ref _rate);
                }

                public sealed class Builder : GeneratedBuilder<Cpu, Builder>
                {
                }
            }

            /// <summary>
            /// Memory of the ZWJ.
            /// </summary>
            public sealed class Memory : GeneratedMessage<Memory, Memory.Builder>
            {
                private double _total;
                private double _used;

                public double Total => _total;

                public double Used => _used;

                /// <summary>
                /// Uses the same layout as Disk, with Total at tag 1 and Used at tag 2, so the same
                /// Used-over-Total fraction and the same care with a zero Total apply.
                /// </summary>
                protected override void Fields(FieldWalker w)
                {
                    w.Double(1, ref _total);
                    w.Double(2, ref _used);
                }

                public sealed class Builder : GeneratedBuilder<Memory, Builder>
                {
                }
            }
        }

        public sealed class Builder : GeneratedBuilder<ProtocZwjTotalRT, Builder>
        {
            /// <summary>
            /// This outer builder appends only fan states and disks. Each call adds one entry to
            /// the list that Fields walks at tag 1 or tag 4.
            /// </summary>
            public Builder AddPanStatus(int value)
            {
                return Add(Edit()._panStatus, value);
            }

            public Builder AddDisk(Types.Disk value)
            {
                return Add(Edit()._disk, value);
            }
        }
    }
}
