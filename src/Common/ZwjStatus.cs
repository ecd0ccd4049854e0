using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// Health of a ZWJ: CPU, memory, disks and backup battery.
    /// </summary>
    public class ZwjStatus
    {
        public class DiskInfo
        {
            public double Total { get; set; }

            public double Used { get; set; }
        }

        public class CpuInfo
        {
            /// <summary>
            /// Load in percent.
            /// </summary>
            public double Rate { get; set; }
        }

        public class MemoryInfo
        {
            public double Total { get; set; }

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

        public CpuInfo CpuInfoo { get; } = new CpuInfo();

        public MemoryInfo MemoryInfoo { get; } = new MemoryInfo();

        public List<DiskInfo> ListDiskInfo { get; set; } = new List<DiskInfo>();

        /// <summary>
        /// State of the backup battery.
        /// </summary>
        public BatteryStatusType BatteryStatus { get; set; }
    }
}
