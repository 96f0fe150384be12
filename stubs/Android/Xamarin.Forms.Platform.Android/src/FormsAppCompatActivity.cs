// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: the activity hosting the Forms application on the simulated device.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Shows the application's MainPage (the device's screen reads it) and keeps the alerts the
    /// pages display until they are answered.
    /// </summary>
    public class FormsAppCompatActivity : Activity
    {
        private Application _application;
        private bool _started;

        /// <summary>
        /// Stand-in only: the open alerts, the oldest first; an alert is answered with its
        /// SetResult (true: Accept, false: Cancel) and removed.
        /// </summary>
        public List<AlertArguments> Alerts { get; } = new List<AlertArguments>();

        protected void LoadApplication(Application application)
        {
            _application = application;
            Application.SetCurrentApplication(application);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                lock (Alerts)
                    Alerts.Add(alert);
            });
            AppProcess.Ended += () => MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            Page shown = null;
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != nameof(Application.MainPage))
                    return;
                ((IPageController)shown)?.SendDisappearing();
                shown = application.MainPage;
                ((IVisualElementController)shown).IsPlatformEnabled = true;
                ((IPageController)shown).SendAppearing();
                render(shown);
            };
        }

        /// <summary>
        /// Gives each label of the page whose type has an exported renderer (a LabelRenderer) its
        /// renderer, as the platform does when it shows a page.
        /// </summary>
        private void render(Page page)
        {
            foreach (Label label in page.Descendants().OfType<Label>())
                if (Registrar.Registered.GetHandlerTypeForObject(label) is System.Type type && typeof(LabelRenderer).IsAssignableFrom(type))
                    ((LabelRenderer)System.Activator.CreateInstance(type, this)).SetElement(label);
        }

        /// <summary>
        /// The first start of the activity starts the application (its OnStart).
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            if (_started || _application == null)
                return;
            _started = true;
            _application.SendStart();
        }
    }
}
