/*
 * InitPaycardPage's bindings: the identity of the card being initialised, plus buttons to cancel
 * or repeat.
 */
using Paycard;

namespace pelsalin
{
    /// <summary>
    /// InitPaycardPage
    /// </summary>
    public interface IInitPaycard : IBaseController
    {
        PcId IdOfPaycardToInit { get; }
        IUiCommand CancelUiCmd { get; }
        IUiCommand RepeatUiCmd { get; }
    }
}
