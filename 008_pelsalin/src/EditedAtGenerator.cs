namespace pelsalin
{
    /// <summary>
    /// Gives the EditedAt order of the result data (registered by App).
    /// </summary>
    public class EditedAtGenerator
    {
    }
}
