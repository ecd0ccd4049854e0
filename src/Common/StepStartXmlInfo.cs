using System;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// The XML texts filed with a started test: step program, advanced protection, adapter
    /// configuration and map, and the test IDs the channels got.
    /// </summary>
    public class StepStartXmlInfo
    {
        public StepStartXmlInfo()
        {
        }

        /// <summary>
        /// The step and advanced-protection XML of a program file.
        /// </summary>
        public StepStartXmlInfo(string stepFileName, string stepXml, string advancedPrtXml)
        {
            StepFileName = stepFileName;
            StepXmlInfo = stepXml;
            AdvancedPrtXmlInfo = advancedPrtXml;
        }

        /// <summary>
        /// The same, with the version of the XML layout.
        /// </summary>
        public StepStartXmlInfo(string stepFileName, string stepXml, string advancedPrtXml, int version)
            : this(stepFileName, stepXml, advancedPrtXml)
        {
            Version = version;
        }

        public string StepFileName { get; set; } = string.Empty;

        public string StepXmlInfo { get; set; } = string.Empty;

        public string AdvancedPrtXmlInfo { get; set; } = string.Empty;

        /// <summary>
        /// The adapter data map as XML (see XmlStep).
        /// </summary>
        public string AdapterMapXmlInfo { get; set; } = string.Empty;

        public string AdapterXmlInfo { get; set; } = string.Empty;

        /// <summary>
        /// Version of the XML layout.
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// (device UID, unit, channel, test ID) of each started channel.
        /// </summary>
        public List<Tuple<uint, uint, int, uint>> ListChlTestID { get; set; } = new List<Tuple<uint, uint, int, uint>>();

        /// <summary>
        /// A copy with its own test-ID list.
        /// </summary>
        public StepStartXmlInfo Clone()
        {
            StepStartXmlInfo copy = (StepStartXmlInfo)MemberwiseClone();
            copy.ListChlTestID = new List<Tuple<uint, uint, int, uint>>(ListChlTestID);
            return copy;
        }
    }
}
