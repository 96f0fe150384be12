namespace pelsalin
{
    /// <summary>
    /// Uploads the queued result data (registered by App).
    /// </summary>
    public class SendResultDataToServer
    {
    }
}
