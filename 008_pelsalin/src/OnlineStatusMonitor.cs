namespace pelsalin
{
    /// <summary>
    /// Keeps the online state of the title bar (registered by App).
    /// </summary>
    public class OnlineStatusMonitor
    {
    }
}
