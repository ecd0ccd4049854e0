namespace Network
{
    /// <summary>
    /// Marks the connection that holds the devices and channels of one server.
    /// </summary>
    public interface IClient
    {
    }
}
