using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Soldevo.RestServer.Contract.Shop;
using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Controller of LoginPage: the event valid now, its point of sale and the user. A picker
    /// whose list has one entry is hidden and that entry chosen. A login records SessionStart and
    /// opens Debit.
    /// </summary>
    public class Login : BaseView, ILogin
    {
        private bool _eventsVisible;
        private IList _events;
        private object _event;
        private bool _pointOfSalesVisible;
        private IList _pointOfSales;
        private object _pointOfSale;

        public Login()
        {
            Title = Properties.Resources.titel_Login;
            ExitUiCmd = new UiCmd(Properties.Resources.btn_Exit, () => new Unload());
            DownloadConfigUiCmd = new UiCmd(Properties.Resources.btn_Download, downloadConfig);
            EnterUiCmd = new UiCmd(Properties.Resources.btn_Login, enter);
            fill();
            DependencyService.Resolve<AutoShutdown>().Start();
            Helper.ShowPage(new LoginPage(this));
        }

        /// <summary>
        /// The logged-in session; null when nobody is logged in.
        /// </summary>
        public static LoginSession Session { get; private set; }

        public bool EventsVisible
        {
            get => _eventsVisible;
            private set => setProperty(ref _eventsVisible, value);
        }

        public IList Events
        {
            get => _events;
            private set => setProperty(ref _events, value);
        }

        public object Event
        {
            get => _event;
            set
            {
                setProperty(ref _event, value);
                var pointOfSales = (value as ShopEventDto)?.PointOfSales?.ToList() ?? new List<ShopPointOfSalesDto>();
                PointOfSales = pointOfSales;
                PointOfSalesVisible = pointOfSales.Count != 1;
                PointOfSale = pointOfSales.Count == 1 ? pointOfSales[0] : null;
            }
        }

        public bool PointOfSalesVisible
        {
            get => _pointOfSalesVisible;
            private set => setProperty(ref _pointOfSalesVisible, value);
        }

        public IList PointOfSales
        {
            get => _pointOfSales;
            private set => setProperty(ref _pointOfSales, value);
        }

        public object PointOfSale
        {
            get => _pointOfSale;
            set => setProperty(ref _pointOfSale, value);
        }

        public string User { get; set; }

        public string Password { get; set; }

        public IUiCommand ExitUiCmd { get; }

        public IUiCommand DownloadConfigUiCmd { get; }

        public IUiCommand EnterUiCmd { get; }

        /// <summary>
        /// Records the session's SessionFinish and ends it; nothing when nobody is logged in.
        /// </summary>
        public static void Logout()
        {
            if (Session == null)
                return;

            DependencyService.Resolve<DataService>().AddResult(new ProfiShopResultDataDto { SessionFinish = new SessionFinishDto { ID = Session.Id, End = DateTime.Now } });
            Session = null;
        }

        /// <summary>
        /// The events of the stored config valid now.
        /// </summary>
        private void fill()
        {
            var now = DateTime.Now;
            var events = DependencyService.Resolve<DataService>().LoadConfig().Events.Where(e => e.From <= now && now <= e.To).ToList();
            Events = events;
            EventsVisible = events.Count != 1;
            Event = events.Count == 1 ? events[0] : null;
        }

        /// <summary>
        /// Logs the user in with the chosen event and point of sale when the password is the
        /// user's.
        /// </summary>
        private void enter()
        {
            if (IsBusy)
                return;

            var data = DependencyService.Resolve<DataService>();
            var config = data.LoadConfig();
            var user = config.Users?.FirstOrDefault(u => u.Name == User);
            if (string.IsNullOrEmpty(user?.Password) || user.Password != Password)
                Message = Properties.Resources.txt_LoginFailed;
            else if (Event == null)
                Message = Properties.Resources.label_pick_event;
            else if (PointOfSale == null)
                Message = Properties.Resources.label_pick_PointOfSale;
            else
            {
                var shopEvent = (ShopEventDto)Event;
                var pointOfSale = (ShopPointOfSalesDto)PointOfSale;
                var settings = data.LoadSettings();
                Session = new LoginSession(Guid.NewGuid().ToString(), user, shopEvent, pointOfSale);
                data.AddResult(new ProfiShopResultDataDto
                {
                    SessionStart = new SessionStartDto
                    {
                        ID = Session.Id,
                        DeviceID = settings.DeviceId,
                        UserID = user.Id,
                        Start = DateTime.Now,
                        EventID = shopEvent.Id,
                        PointOfSaleID = pointOfSale.Id,
                        SyncTimestamp = config.DataProperties?.SyncTimeStamp ?? default,
                        AbrPartnerId = settings.AccountingPartnerId
                    }
                });
                _ = DependencyService.Resolve<SendResultDataToServer>().Send();
                new Debit();
            }
        }

        private async void downloadConfig()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            Message = null;
            try
            {
                await Config.DownloadConfig();
                fill();
                DependencyService.Resolve<AutoShutdown>().Start();
            }
            catch (Exception ex)
            {
                Log.OnLog(daldelor.Logging.LogLevel.Warning, ex, "Login.downloadConfig()");
                Message = string.Format(Properties.Resources.txt_DownloadFailed, ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
