namespace Common
{
    /// <summary>
    /// One entry of a BMS ID search, handed to the command that sends the search.
    /// </summary>
    public class SearchBmsID
    {
    }
}
