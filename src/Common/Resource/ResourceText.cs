namespace Common.Resource
{
    /// <summary>
    /// Picks the text of the client's language (<see cref="BTS.Language"/>).
    /// </summary>
    internal static class ResourceText
    {
        public static string Pick(string chinese, string english)
        {
            return BTS.Language == SysConfigParam.Language_Tpye.CN ? chinese : english;
        }
    }
}
