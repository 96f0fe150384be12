using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Calletia.Aux;
using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Base of the controllers: what every page binds (IBaseController).
    /// </summary>
    public class BaseView : IBaseController, INotifyPropertyChanged
    {
        /// <summary>
        /// Shows the pages and dialogs (GUIHelper).
        /// </summary>
        public interface IHelper
        {
            /// <summary>
            /// Shows RootPage as the first page.
            /// </summary>
            void Init();

            /// <summary>
            /// Shows page in place of the current one.
            /// </summary>
            void ShowPage(Page page);

            /// <summary>
            /// A dialog with the accept button and, unless cancel is null, a cancel button;
            /// result gets true for accept.
            /// </summary>
            void ShowDialog(string title, string message, string cancel, string accept, Action<bool> result);
        }

        private string _title;
        private bool _isOnline;
        private bool _isBusy;
        private string _message;
        // The EventBroker holds its handlers weakly: this field keeps the handler as long as the
        // controller lives.
        private readonly EventHandler<GenericEventArg<OnlineStatusMonitor>> _onlineChanged;
        private readonly EventHandler<GenericEventArg<IAppCustomizationService>> _customizationChanged;

        public BaseView()
        {
            // The title bar's lamp follows the OnlineStatusMonitor.
            _isOnline = DependencyService.Resolve<OnlineStatusMonitor>().IsOnline;
            _onlineChanged = (sender, e) => IsOnline = e.Value.IsOnline;
            DependencyService.Resolve<EventBroker>().Subscribe(_onlineChanged);

            // A switched customization (AppCustomizationService) shows its icon and splash at once.
            _customizationChanged = (sender, e) =>
            {
                propertyChanged(nameof(CustomizedIconFile));
                propertyChanged(nameof(CustomizedSplashFile));
            };
            DependencyService.Resolve<EventBroker>().Subscribe(_customizationChanged);

            // The title bar's NFC button opens the system's NFC settings where NFC can be controlled.
            if (CanControlNfc)
                NfcSettingsUiCmd = new UiCmd(string.Empty, Platform.NfcSettings);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected IHelper Helper => DependencyService.Resolve<IHelper>();

        protected IPlatformHelper Platform => DependencyService.Resolve<IPlatformHelper>();

        public string Title
        {
            get => _title;
            protected set => setProperty(ref _title, value);
        }

        public string CustomizedIconFile => DependencyService.Resolve<IAppCustomizationService>().CustomizedIconFile;

        public string CustomizedSplashFile => DependencyService.Resolve<IAppCustomizationService>().CustomizedSplashFile;

        public bool IsOnline
        {
            get => _isOnline;
            protected set => setProperty(ref _isOnline, value);
        }

        public bool IsBeta => DependencyService.Resolve<VersionsInfo>().IsBeta;

        public string BetaWarning => DependencyService.Resolve<VersionsInfo>().BetaWarning;

        public bool IsBusy
        {
            get => _isBusy;
            protected set => setProperty(ref _isBusy, value);
        }

        public string Message
        {
            get => _message;
            protected set => setProperty(ref _message, value);
        }

        public bool CanControlNfc => Platform.CanControlNfc;

        public IUiCommand NfcSettingsUiCmd { get; }

        public IUiCommand StartReadingCardUiCmd { get; protected set; }

        /// <summary>
        /// Writes a paycard (PaycardService's Init or Write) while busy, with the writing message;
        /// gives the written card, or null with the error as the message.
        /// </summary>
        protected async Task<Paycard.PcModel> writeCard(Func<PaycardService, Task<Paycard.PcModel>> write)
        {
            IsBusy = true;
            Message = Properties.Resources.txt_WritingCard;
            try
            {
                return await write(DependencyService.Resolve<PaycardService>());
            }
            catch (Exception ex)
            {
                Message = ex.Message;
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sets a bound property and announces the change.
        /// </summary>
        protected void setProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            propertyChanged(propertyName);
        }

        /// <summary>
        /// Announces a changed bound property; a change made on another thread (timer, scanner) is
        /// announced on the main thread.
        /// </summary>
        private void propertyChanged(string propertyName)
        {
            if (Device.IsInvokeRequired)
                Device.BeginInvokeOnMainThread(() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)));
            else
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
