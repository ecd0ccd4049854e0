namespace Common
{
    /// <summary>
    /// Identity of the units this client drives.
    /// </summary>
    public static class IE
    {
        /// <summary>
        /// The ZWJ that Plus starts are routed as.
        /// </summary>
        public static class ZWJ
        {
            public const DevType.type Type = DevType.type.BTS85;
        }
    }
}
