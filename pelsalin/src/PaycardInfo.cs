/*
 * The constructor both builds and shows the page, and Close only runs the caller's onClose, which
 * for Debit is its show and so brings up a fresh debit page.
 */
using System;
using Paycard;

namespace pelsalin
{
    /// <summary>
    /// Controller of PaycardInfoPage: shows the read card until closed.
    /// </summary>
    public class PaycardInfo : BaseView, IPaycardInfo
    {
        public PaycardInfo(PcModel card, Action onClose)
        {
            Title = Properties.Resources.titel_PaycardInfo;
            Paycard = card;
            CloseUiCmd = new UiCmd(Properties.Resources.btn_Close, onClose);
            // Callers therefore just write new PaycardInfo(...) and keep no reference.
            Helper.ShowPage(new PaycardInfoPage(this));
        }

        public PcModel Paycard { get; }

        public IUiCommand CloseUiCmd { get; }
    }
}
