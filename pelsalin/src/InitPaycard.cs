using System;
using System.Linq;
using Paycard;
using Soldevo.RestServer.Contract.Shop;
using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Controller of InitPaycardPage: makes the blank card on the reader a paycard with a new
    /// number (the device's Nr * 1000000 + its next running card number), the config's first
    /// edition and mandator, issued; records and sends CardActivated and hands the card to onDone.
    /// A failed write can be repeated with the card back on the reader.
    /// </summary>
    public class InitPaycard : BaseView, IInitPaycard
    {
        private readonly PcModel _card;
        private readonly int _userId;
        private readonly string _loginSessionId;
        private readonly Action<PcModel> _onDone;
        private readonly Action _onCancel;

        public InitPaycard(PcModel blank, int userId, string loginSessionId, Action<PcModel> onDone, Action onCancel)
        {
            var data = DependencyService.Resolve<DataService>();
            var config = data.LoadConfig();
            var edition = config.Editions.First();
            _card = (PcModel)blank.Clone();
            _card.Id.Number = (config.Device.Nr * 1000000 + data.NextCardNumber()).ToString();
            _card.Edition = new PaycardEdition { Name = edition.Id, Description = edition.Description, LowerLimit = edition.MinCardLimit, UpperLimit = edition.MaxCardLimit };
            _card.Mandant = config.Mandators.First().Id;
            _card.IsIssued = true;
            _card.WasIssued = true;
            _userId = userId;
            _loginSessionId = loginSessionId;
            _onDone = onDone;
            _onCancel = onCancel;
            Title = Properties.Resources.titel_InitPaycard;
            CancelUiCmd = new UiCmd(Properties.Resources.btn_Cancel, cancel);
            RepeatUiCmd = new UiCmd(Properties.Resources.btn_Repeat, write);
            Helper.ShowPage(new InitPaycardPage(this));
            Platform.ActivateNfc();
            write();
        }

        public PcId IdOfPaycardToInit => _card.Id;

        public IUiCommand CancelUiCmd { get; }

        public IUiCommand RepeatUiCmd { get; }

        private async void write()
        {
            if (IsBusy)
                return;

            PcModel card = await writeCard(paycards => paycards.Init(_card));
            if (card == null)
                return;

            DependencyService.Resolve<DataService>().AddResult(new ProfiShopResultDataDto
            {
                CardActivated = new CardActivatedDto
                {
                    Id = int.Parse(card.Id.Number),
                    CardUid = card.Id.Uid,
                    Number = int.Parse(card.Id.Number),
                    Edition = card.Edition.Name,
                    Mandant = card.Mandant,
                    LoginSessionID = _loginSessionId,
                    TrxTimestamp = DateTime.Now,
                    UserID = _userId
                }
            });
            _ = DependencyService.Resolve<SendResultDataToServer>().Send();
            Platform.DeactivateNfc();
            _onDone(card);
        }

        private void cancel()
        {
            if (IsBusy)
                return;
            Platform.DeactivateNfc();
            _onCancel();
        }
    }
}
