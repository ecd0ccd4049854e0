namespace Common
{
    /// <summary>
    /// Backup task handed through a history continue to the command that carries it.
    /// </summary>
    public class BackupParam
    {
    }
}
