namespace pelsalin
{
    /// <summary>
    /// WebchargePage: binds the same members as WritePaycardPage.
    /// </summary>
    public interface IWebcharge : IWritePaycard
    {
    }
}
