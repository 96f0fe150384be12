namespace pelsalin
{
    /// <summary>
    /// Gives the HTTP clients for the server (registered by App).
    /// </summary>
    public class HttpClientFactory
    {
    }
}
