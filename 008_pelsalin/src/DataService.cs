namespace pelsalin
{
    /// <summary>
    /// Stores settings, config and results on the device (registered by App).
    /// </summary>
    public class DataService
    {
    }
}
