/*
 * Books the selected webcharges onto the card on the reader and records one transaction and one
 * booking state per webcharge as result data. The constructor picks the webcharges, shows the
 * page, turns NFC on and writes at once if any charge fits. write raises the credit by the sum of
 * all picked charges in a single card write. It records results only when that write gives back a
 * card; otherwise NFC stays on for Repeat. write and cancel both do nothing while IsBusy, and both
 * turn NFC off before calling onDone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paycard;
using Soldevo.RestServer.Contract.Shop;
using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Controller of WebchargePage: books the selected webcharges that fit below the edition's
    /// upper limit onto the card on the reader and records a KartenTransaktion (Type 1, charge)
    /// and a WebChargeState ("Booked") for each; Repeat retries a failed write, Cancel leaves
    /// them pending. Both hand the card (as written, or as read) to onDone.
    /// </summary>
    public class Webcharge : BaseView, IWebcharge
    {
        private readonly PcModel _card;
        private readonly List<WebchargeDto> _webcharges = new List<WebchargeDto>();
        private readonly int _userId;
        private readonly string _loginSessionId;
        private readonly Action<PcModel> _onDone;

        public Webcharge(PcModel card, List<WebchargeDto> webcharges, int userId, string loginSessionId, Action<PcModel> onDone)
        {
            _card = card;
            decimal credit = card.Credit;
            // Charges are taken in list order against a running credit, so one that would exceed
            // the limit is skipped while later, smaller ones can still fit. With credit 10, limit
            // 50 and charges 30, 20, 5: 40 is kept, 60 is skipped, 45 is kept.
            foreach (var webcharge in webcharges.Where(w => w.Selected))
            {
                if (credit + webcharge.ChargeAmount > card.CreditUpperLimit)
                    continue;
                credit += webcharge.ChargeAmount;
                _webcharges.Add(webcharge);
            }
            _userId = userId;
            _loginSessionId = loginSessionId;
            _onDone = onDone;
            Title = Properties.Resources.titel_Webcharge;
            // Shows the total of the picked charges only, such as 35 in the example above.
            SubTitle = string.Format(Properties.Resources.txt_WebchargeTotal, credit - card.Credit);
            CancelUiCmd = new UiCmd(Properties.Resources.btn_Cancel, cancel);
            RepeatUiCmd = new UiCmd(Properties.Resources.btn_Repeat, write);
            Helper.ShowPage(new WebchargePage(this));
            Platform.ActivateNfc();
            // With nothing picked, write would return at once anyway, so only Cancel leads on.
            if (_webcharges.Count > 0)
                write();
            else
                Message = Properties.Resources.txt_CreditLimitExceeded;
        }

        public string SubTitle { get; }

        public PcId IdOfPaycardToWrite => _card.Id;

        public IUiCommand CancelUiCmd { get; }

        public IUiCommand RepeatUiCmd { get; }

        private async void write()
        {
            if (IsBusy || _webcharges.Count == 0)
                return;

            // The credit is raised on the clone. _card stays the card as read: its Credit starts
            // the chain below, and cancel hands it to onDone.
            var next = (PcModel)_card.Clone();
            next.Credit += _webcharges.Sum(w => w.ChargeAmount);
            PcModel card = await writeCard(paycards => paycards.Write(next));
            // With no card back, nothing is recorded and NFC stays active, so Repeat can try the
            // same write again.
            if (card == null)
                return;

            var data = DependencyService.Resolve<DataService>();
            var now = DateTime.Now;
            decimal credit = _card.Credit;
            // Each transaction's CreditOld is the previous one's CreditNew: 10→40, then 40→45. All
            // of them share one timestamp and the write counter of the single write.
            foreach (var webcharge in _webcharges)
            {
                var transaction = new KartenTransaktionDto
                {
                    ID = Guid.NewGuid().ToString(),
                    CardUID = card.Id.Uid,
                    TrxTimestamp = now,
                    CreditOld = credit,
                    Amount = webcharge.ChargeAmount,
                    CreditNew = credit + webcharge.ChargeAmount,
                    TrxCountCard = (int)card.WriteCounter,
                    Type = 1,
                    LoginSessionID = _loginSessionId
                };
                credit = transaction.CreditNew;
                data.AddResult(new ProfiShopResultDataDto { KartenTransaktion = transaction });
                data.AddResult(new ProfiShopResultDataDto
                {
                    WebChargeState = new WebChargeStateDto { idWebaufladung = webcharge.ID, KartenTransaktionID = transaction.ID, TrxTimestamp = now, UserID = _userId, State = "Booked" }
                });
            }
            Platform.DeactivateNfc();
            _onDone(card);
        }

        private void cancel()
        {
            if (IsBusy)
                return;
            Platform.DeactivateNfc();
            _onDone(_card);
        }
    }
}
