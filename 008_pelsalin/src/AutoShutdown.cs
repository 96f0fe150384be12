namespace pelsalin
{
    /// <summary>
    /// Starts Unload at the device's shutdown time (registered by App).
    /// </summary>
    public class AutoShutdown
    {
    }
}
