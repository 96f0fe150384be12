/*
 * DebitPage's bindings, implemented by Debit: the card that was read, the typed amount, a keypad,
 * and buttons for history, card info and logout.
 */
using Paycard;

namespace pelsalin
{
    /// <summary>
    /// DebitPage
    /// </summary>
    public interface IDebit : IBaseController
    {
        PcModel CurrentPaycard { get; }
        /// <summary>
        /// The amount as invariant text with two decimals, for example "2.50", or empty while
        /// nothing is typed.
        /// </summary>
        string Input { get; }
        IUiCommand Digit0UiCmd { get; }
        IUiCommand Digit1UiCmd { get; }
        IUiCommand Digit2UiCmd { get; }
        IUiCommand Digit3UiCmd { get; }
        IUiCommand Digit4UiCmd { get; }
        IUiCommand Digit5UiCmd { get; }
        IUiCommand Digit6UiCmd { get; }
        IUiCommand Digit7UiCmd { get; }
        IUiCommand Digit8UiCmd { get; }
        IUiCommand Digit9UiCmd { get; }
        IUiCommand BsUiCmd { get; }
        IUiCommand MenuUiCmd { get; }
        IUiCommand ResetUiCmd { get; }
        IUiCommand OkUiCmd { get; }
        IUiCommand ExitUiCmd { get; }
        IUiCommand DebitHistoryUiCmd { get; }
        IUiCommand PaycardInfoUiCmd { get; }
        /// <summary>
        /// Fills Input with the card's credit above its lower limit, or does nothing when no card
        /// has been read.
        /// </summary>
        IUiCommand GetAllUiCmd { get; }
    }
}
