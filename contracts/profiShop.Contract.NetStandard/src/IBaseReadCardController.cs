/*
 * ReadPaycardPage's bindings: a subtitle and a button that stops reading the card.
 */
namespace pelsalin
{
    /// <summary>
    /// ReadPaycardPage
    /// </summary>
    public interface IBaseReadCardController : IBaseController
    {
        string SubTitle { get; }
        IUiCommand StopReadingCardUiCmd { get; }
    }
}
