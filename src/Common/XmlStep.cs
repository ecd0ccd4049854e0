using System.Xml.Linq;

namespace Common
{
    /// <summary>
    /// XML texts of a step that travel with its start.
    /// </summary>
    public static class XmlStep
    {
        /// <summary>
        /// The step's adapter data as XML: an AdapterRtDf element with the AdapterID and one
        /// Signal element (Plc, Level, GloIndex) per signal. Empty when the step has no adapter
        /// signals.
        /// </summary>
        public static string GetStepAdapterRtDfXmlStr(Step step)
        {
            AdapterRtDf rtDf = step.StepGlobalPrt == null ? null : step.StepGlobalPrt.AdapterRtDf;
            if (rtDf == null || rtDf.ListSignal.Count == 0)
            {
                return string.Empty;
            }
            XElement root = new XElement("AdapterRtDf", new XAttribute("AdapterID", rtDf.AdapterID));
            foreach (AdapterReadElement signal in rtDf.ListSignal)
            {
                root.Add(new XElement("Signal",
                    new XAttribute("Plc", signal.PlcIndex),
                    new XAttribute("Level", signal.Level),
                    new XAttribute("GloIndex", signal.GloIndex)));
            }
            return root.ToString(SaveOptions.DisableFormatting);
        }
    }
}
