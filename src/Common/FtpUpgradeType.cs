namespace Common
{
    /// <summary>
    /// Kinds of files a unit fetches over TFTP.
    /// </summary>
    public class FtpUpgradeType
    {
        /// <summary>
        /// The file's kind as the TFTP command sends it.
        /// </summary>
        public enum UpgradeType
        {
            Zwj = 1,
            Xwj = 2,
        }
    }
}
