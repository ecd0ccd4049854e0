namespace Common
{
    /// <summary>
    /// What main and aux channels share: the lookup by real channel index returns either.
    /// </summary>
    public class ChlBase
    {
        public ChlType.type ChlType { get; set; }

        /// <summary>
        /// True while the XWJ that carries the channel is online.
        /// </summary>
        public bool IsXwjOnline { get; set; }

        /// <summary>
        /// True when a temperature aux channel is mapped to this channel.
        /// </summary>
        public bool isMaped { get; set; }
    }
}
