namespace Common.Version
{
    /// <summary>
    /// Version of the test server, compared as a number.
    /// </summary>
    public enum ServerVersion
    {
        /// <summary>Oldest server this client logs in to.</summary>
        MinSupported = 1888,
        /// <summary>First server that takes the Plus heartbeat.</summary>
        PlusHeartBeat = 2048,
    }
}
