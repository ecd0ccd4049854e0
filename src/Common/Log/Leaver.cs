namespace Common.Log
{
    /// <summary>
    /// Area of a log line.
    /// </summary>
    public enum Leaver
    {
        NETWORK,
    }
}
