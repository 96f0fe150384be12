namespace pelsalin
{
    /// <summary>
    /// Fetches a newer app package (registered by App).
    /// </summary>
    public class SoftwareUpdate
    {
    }
}
