using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// Configuration of an external adapter: its GUID and every signal it can read, in
    /// <see cref="AdapterReadElement.GloIndex"/> order.
    /// </summary>
    public class AdapterInfo
    {
        /// <summary>
        /// GUID of the configuration, as Guid text.
        /// </summary>
        public string GUID { get; set; } = string.Empty;

        public List<AdapterReadElement> ListReadElement { get; set; } = new List<AdapterReadElement>();
    }
}
