using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// Health of a ZWJ: CPU, memory, disks and backup battery.
    /// </summary>
    public class ZwjStatus
    {
        /// <summary>
        /// One disk of the ZWJ.
        /// </summary>
        public class DiskInfo
        {
            /// <summary>
            /// Total size.
            /// </summary>
            public double Total { get; set; }

            /// <summary>
            /// Used size.
            /// </summary>
            public double Used { get; set; }
        }

        /// <summary>
        /// CPU load.
        /// </summary>
        public class CpuInfo
        {
            /// <summary>
            /// Load in percent.
            /// </summary>
            public double Rate { get; set; }
        }

        /// <summary>
        /// Memory use.
        /// </summary>
        public class MemoryInfo
        {
            /// <summary>
            /// Total size.
            /// </summary>
            public double Total { get; set; }

            /// <summary>
            /// Used size.
            /// </summary>
            public double Used { get; set; }
        }

        /// <summary>
        /// State of the ZWJ's backup battery (wire number).
        /// </summary>
        public enum BatteryStatusType
        {
            None = 0,
            Normal = 1,
            Charging = 2,
            Low = 3,
        }

        /// <summary>
        /// CPU load.
        /// </summary>
        public CpuInfo CpuInfoo { get; } = new CpuInfo();

        /// <summary>
        /// Memory use.
        /// </summary>
        public MemoryInfo MemoryInfoo { get; } = new MemoryInfo();

        /// <summary>
        /// Disks of the ZWJ.
        /// </summary>
        public List<DiskInfo> ListDiskInfo { get; set; } = new List<DiskInfo>();

        /// <summary>
        /// State of the backup battery.
        /// </summary>
        public BatteryStatusType BatteryStatus { get; set; }
    }
}
