namespace pelsalin
{
    /// <summary>
    /// EventBroker event: a tag was handed to the RFID driver.
    /// </summary>
    public class NewTag
    {
    }
}
