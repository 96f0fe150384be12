/*
 * PaycardInfoPage's bindings: the card whose details are shown and a button that closes the page.
 */
using Paycard;

namespace pelsalin
{
    /// <summary>
    /// PaycardInfoPage
    /// </summary>
    public interface IPaycardInfo : IBaseController
    {
        PcModel Paycard { get; }
        IUiCommand CloseUiCmd { get; }
    }
}
