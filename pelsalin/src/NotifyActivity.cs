namespace pelsalin
{
    /// <summary>
    /// EventBroker event: the user or a card touched the device.
    /// </summary>
    public class NotifyActivity
    {
    }
}
