namespace Common.Version
{
    /// <summary>
    /// Version of the test server, compared as a number: each named value is the first server
    /// version that offers a feature.
    /// </summary>
    public enum ServerVersion
    {
        /// <summary>Oldest server this client logs in to.</summary>
        MinSupported = 1888,
        /// <summary>Start confirmation after the 82 start.</summary>
        StartConfirm = 1900,
        /// <summary>Device info, remark and DF flush requests.</summary>
        DevInfo = 1950,
        /// <summary>The Plus protocol: Plus heartbeat, device list, selection, global protection.</summary>
        PlusHeartBeat = 2048,
        /// <summary>History continue that chooses between recovering and stopping.</summary>
        HisContinueCustom = 2064,
    }
}
