using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using daldelor.Logging;
using Paycard;
using Soldevo.RestServer.Contract.Shop;
using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Controller of ReadPaycardPage: NFC is on while it waits for a card; a tapped card is read
    /// and validated online, then a blank card goes to InitPaycard, a card with pending
    /// webcharges to Webcharge, else onRead gets it. A refused card leaves it waiting.
    /// </summary>
    public class ReadPaycard : BaseView, IBaseReadCardController
    {
        private readonly int _userId;
        private readonly string _loginSessionId;
        private readonly Action<PcModel> _onRead;
        private readonly Action _onCancel;

        public ReadPaycard(int userId, string loginSessionId, Action<PcModel> onRead, Action onCancel)
        {
            _userId = userId;
            _loginSessionId = loginSessionId;
            _onRead = onRead;
            _onCancel = onCancel;
            Title = Properties.Resources.titel_ReadPaycard;
            SubTitle = Properties.Resources.txt_TapCard;
            StopReadingCardUiCmd = new UiCmd(Properties.Resources.btn_Cancel, stop);
            Helper.ShowPage(new ReadPaycardPage(this));
            Platform.ActivateNfc();
            read();
        }

        public string SubTitle { get; }

        public IUiCommand StopReadingCardUiCmd { get; }

        private async void read()
        {
            var service = DependencyService.Resolve<PaycardService>();
            while (true)
            {
                PcModel card = await service.NextCard(message => Message = message);
                if (card == null)
                    return;
                IsBusy = true;
                Message = Properties.Resources.txt_ReadingCard;

                if (!card.IsInitialized)
                {
                    Platform.DeactivateNfc();
                    new InitPaycard(card, _userId, _loginSessionId, _onRead, _onCancel);
                    return;
                }

                var webcharges = card.IsValid ? await validate(card) : new List<WebchargeDto>();
                IsBusy = false;
                if (!card.IsValid)
                {
                    Message = refusal(card);
                    continue;
                }

                Platform.DeactivateNfc();
                if (webcharges.Any(w => w.Selected))
                    new Webcharge(card, webcharges, _userId, _loginSessionId, _onRead);
                else
                    _onRead(card);
                return;
            }
        }

        /// <summary>
        /// Asks the server for the card's state and pending webcharges (those not booked by a queued
        /// WebChargeState); offline or on failure the card stays NotValidated without webcharges.
        /// </summary>
        private async Task<List<WebchargeDto>> validate(PcModel card)
        {
            var request = new RequestPaycardWebchargesDto
            {
                Paycard = new PaycardDto { CardUid = card.Id.Uid, Number = card.Id.Number, Edition = card.Edition.Name, Mandant = card.Mandant },
                UserId = _userId
            };
            try
            {
                using (var client = DependencyService.Resolve<HttpClientFactory>().GetClient())
                {
                    var response = await client.PostAsJsonAsync("api/shop/paycard/webcharges", request);
                    response.EnsureSuccessStatusCode();
                    var answer = await response.Content.ReadFromJsonAsync<PaycardWebchargesDto>();
                    // Both enums list the same states in the same order.
                    card.IsValidatedByServer = (PcModel.OnlineValidationStates)answer.ValidationState;
                    // A webcharge booked here stays listed by the server until its WebChargeState
                    // is sent.
                    var booked = DependencyService.Resolve<DataService>().LoadResults().Where(r => r.WebChargeState != null).Select(r => r.WebChargeState.idWebaufladung).ToList();
                    return (answer.Webcharges ?? new List<WebchargeDto>()).Where(w => !booked.Contains(w.ID)).ToList();
                }
            }
            catch (Exception ex)
            {
                Log.OnLog(LogLevel.Warning, ex, "ReadPaycard.validate()");
                return new List<WebchargeDto>();
            }
        }

        private static string refusal(PcModel card)
        {
            switch (card.IsValidatedByServer)
            {
                case PcModel.OnlineValidationStates.CardUnknown:
                    return Properties.Resources.txt_CardUnknown;
                case PcModel.OnlineValidationStates.Blacklisted:
                    return Properties.Resources.txt_CardBlacklisted;
                case PcModel.OnlineValidationStates.Inactive:
                    return Properties.Resources.txt_CardInactive;
            }
            return card.SuspectedScam ? Properties.Resources.txt_CardSuspectedScam : Properties.Resources.txt_CardInvalid;
        }

        private void stop()
        {
            if (IsBusy)
                return;
            DependencyService.Resolve<PaycardService>().StopReading();
            Platform.DeactivateNfc();
            _onCancel();
        }
    }
}
