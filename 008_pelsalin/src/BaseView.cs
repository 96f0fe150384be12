using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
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

        public BaseView()
        {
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

        private void setProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
