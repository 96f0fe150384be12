/*
 * WritePaycardPage's bindings, which IWebcharge reuses unchanged: the card being written, a
 * subtitle, and cancel and repeat buttons.
 */
using Paycard;

namespace pelsalin
{
    /// <summary>
    /// WritePaycardPage
    /// </summary>
    public interface IWritePaycard : IBaseController
    {
        string SubTitle { get; }
        PcId IdOfPaycardToWrite { get; }
        IUiCommand CancelUiCmd { get; }
        IUiCommand RepeatUiCmd { get; }
    }
}
