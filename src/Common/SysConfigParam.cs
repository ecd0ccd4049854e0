namespace Common
{
    /// <summary>
    /// Settings of the client that the start, reset and move commands carry.
    /// </summary>
    public class SysConfigParam
    {
        /// <summary>
        /// Language of a unit or of the client. The several spellings name the same two values.
        /// </summary>
        public enum Language_Tpye
        {
            CN = 0,
            China = CN,
            Chinese = CN,
            EN = 1,
            English = EN,
        }
    }
}
