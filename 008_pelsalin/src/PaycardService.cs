namespace pelsalin
{
    /// <summary>
    /// Reads and writes the paycards on the reader (registered by App).
    /// </summary>
    public class PaycardService
    {
    }
}
