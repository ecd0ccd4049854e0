namespace Common
{
    /// <summary>
    /// Custom-variable group of a channel's test; a new test starts with an empty one.
    /// </summary>
    public class Grouping
    {
    }
}
