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
        private Types.Cpu _cpu;
        private Types.Memory _memory;

        /// <summary>State of each fan; 2 is a fault.</summary>
        public IList<int> PanStatusList => _panStatus;

        /// <summary>Number of entries in <see cref="PanStatusList"/>.</summary>
        public int PanStatusCount => _panStatus.Count;

        /// <summary>State of each blower.</summary>
        public IList<int> DraughtFanList => _draughtFan;

        /// <summary>Number of entries in <see cref="DraughtFanList"/>.</summary>
        public int DraughtFanCount => _draughtFan.Count;

        /// <summary>Temperature sensors.</summary>
        public IList<Types.Temperature> TemperatureList => _temperature;

        /// <summary>Number of entries in <see cref="TemperatureList"/>.</summary>
        public int TemperatureCount => _temperature.Count;

        /// <summary>Disks.</summary>
        public IList<Types.Disk> DiskList => _disk;

        /// <summary>Number of entries in <see cref="DiskList"/>.</summary>
        public int DiskCount => _disk.Count;

        /// <summary>CPU load.</summary>
        public Types.Cpu Cpu => _cpu ?? Types.Cpu.DefaultInstance;

        /// <summary>True if <see cref="Cpu"/> was sent.</summary>
        public bool HasCpu => Has(5);

        /// <summary>Memory use.</summary>
        public Types.Memory Memory => _memory ?? Types.Memory.DefaultInstance;

        /// <summary>True if <see cref="Memory"/> was sent.</summary>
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

        /// <summary>Nested types.</summary>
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

                /// <summary>Sensor type.</summary>
                public int Type => _type;

                /// <summary>Sensor state.</summary>
                public int Status => _status;

                /// <summary>Error code.</summary>
                public int ErrCode => _errCode;

                protected override void Fields(FieldWalker w)
                {
                    w.Int32(1, ref _type);
                    w.Int32(2, ref _status);
                    w.Int32(3, ref _errCode);
                }

                /// <summary>Builds a <see cref="Temperature"/>.</summary>
                public sealed class Builder : GeneratedBuilder<Temperature, Builder>
                {
                    /// <summary>Sets <see cref="Temperature.Type"/>.</summary>
                    public Builder SetType(int value)
                    {
                        return Set(1, ref Edit()._type, value);
                    }

                    /// <summary>Sets <see cref="Temperature.Status"/>.</summary>
                    public Builder SetStatus(int value)
                    {
                        return Set(2, ref Edit()._status, value);
                    }

                    /// <summary>Sets <see cref="Temperature.ErrCode"/>.</summary>
                    public Builder SetErrCode(int value)
                    {
                        return Set(3, ref Edit()._errCode, value);
                    }
                }
            }

            /// <summary>
            /// One disk of the ZWJ.
            /// </summary>
            public sealed class Disk : GeneratedMessage<Disk, Disk.Builder>
            {
                private double _total;
                private double _used;

                /// <summary>Size.</summary>
                public double Total => _total;

                /// <summary>Space used.</summary>
                public double Used => _used;

                protected override void Fields(FieldWalker w)
                {
                    w.Double(1, ref _total);
                    w.Double(2, ref _used);
                }

                /// <summary>Builds a <see cref="Disk"/>.</summary>
                public sealed class Builder : GeneratedBuilder<Disk, Builder>
                {
                    /// <summary>Sets <see cref="Disk.Total"/>.</summary>
                    public Builder SetTotal(double value)
                    {
                        return Set(1, ref Edit()._total, value);
                    }

                    /// <summary>Sets <see cref="Disk.Used"/>.</summary>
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

                protected override void Fields(FieldWalker w)
                {
                    w.Double(1, ref _rate);
                }

                /// <summary>Builds a <see cref="Cpu"/>.</summary>
                public sealed class Builder : GeneratedBuilder<Cpu, Builder>
                {
                    /// <summary>Sets <see cref="Cpu.Rate"/>.</summary>
                    public Builder SetRate(double value)
                    {
                        return Set(1, ref Edit()._rate, value);
                    }
                }
            }

            /// <summary>
            /// Memory of the ZWJ.
            /// </summary>
            public sealed class Memory : GeneratedMessage<Memory, Memory.Builder>
            {
                private double _total;
                private double _used;

                /// <summary>Size.</summary>
                public double Total => _total;

                /// <summary>Memory used.</summary>
                public double Used => _used;

                protected override void Fields(FieldWalker w)
                {
                    w.Double(1, ref _total);
                    w.Double(2, ref _used);
                }

                /// <summary>Builds a <see cref="Memory"/>.</summary>
                public sealed class Builder : GeneratedBuilder<Memory, Builder>
                {
                    /// <summary>Sets <see cref="Memory.Total"/>.</summary>
                    public Builder SetTotal(double value)
                    {
                        return Set(1, ref Edit()._total, value);
                    }

                    /// <summary>Sets <see cref="Memory.Used"/>.</summary>
                    public Builder SetUsed(double value)
                    {
                        return Set(2, ref Edit()._used, value);
                    }
                }
            }
        }

        /// <summary>Builds a <see cref="ProtocZwjTotalRT"/>.</summary>
        public sealed class Builder : GeneratedBuilder<ProtocZwjTotalRT, Builder>
        {
            /// <summary>Appends an entry to <see cref="ProtocZwjTotalRT.PanStatusList"/>.</summary>
            public Builder AddPanStatus(int value)
            {
                return Add(Edit()._panStatus, value);
            }

            /// <summary>Appends an entry to <see cref="ProtocZwjTotalRT.DraughtFanList"/>.</summary>
            public Builder AddDraughtFan(int value)
            {
                return Add(Edit()._draughtFan, value);
            }

            /// <summary>Appends an entry to <see cref="ProtocZwjTotalRT.TemperatureList"/>.</summary>
            public Builder AddTemperature(Types.Temperature value)
            {
                return Add(Edit()._temperature, value);
            }

            /// <summary>Appends an entry to <see cref="ProtocZwjTotalRT.DiskList"/>.</summary>
            public Builder AddDisk(Types.Disk value)
            {
                return Add(Edit()._disk, value);
            }

            /// <summary>Sets <see cref="ProtocZwjTotalRT.Cpu"/>.</summary>
            public Builder SetCpu(Types.Cpu value)
            {
                return Set(5, ref Edit()._cpu, value);
            }

            /// <summary>Sets <see cref="ProtocZwjTotalRT.Memory"/>.</summary>
            public Builder SetMemory(Types.Memory value)
            {
                return Set(6, ref Edit()._memory, value);
            }
        }
    }
}
