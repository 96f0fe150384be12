/*
 * Posts and cancels Android status-bar notifications described by the app's own notification
 * object. The constructor creates one high-importance channel on Android 8.0 and later, keyed by
 * the package name, and caches the application icon. BuildAndNotify then builds each notification
 * against that channel and posts it under the object's id, and Remove cancels by id. Errors while
 * creating the channel, posting or cancelling are logged and not thrown.
 */
namespace pelsalin
{
    using Android.App;
    using Android.OS;
    using daldelor.Logging;

    public class NotifyHelper : INotifyHelper
    {
        /// <summary>
        /// Set only on API 26 and later and stays null below that; BuildAndNotify reads it only
        /// under the same version check.
        /// </summary>
        private NotificationChannel _channel;
        /// <summary>
        /// Resource id of the application icon, used as the small icon of every notification, which
        /// Android requires.
        /// </summary>
        private int _icon_res;

        public NotifyHelper()
        {
            string CN = "NotifyHelper.BuildAndNotify()";

            try
            {
                // Notification channels exist only from Android 8.0 (O); older versions post
                // without one.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    var notificationManager = (NotificationManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.NotificationService);

                    _channel = new NotificationChannel(Android.App.Application.Context.PackageName, "profiShop", NotificationImportance.High);
                    notificationManager.CreateNotificationChannel(_channel);
                }
            }
            catch (System.Exception e)
            {
                Log.OnLog(LogLevel.Error, e.Message, CN);
            }

            // This lookup is outside the try, so a failure here escapes the constructor.
            var info = Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, Android.Content.PM.PackageInfoFlags.MetaData);
            _icon_res = info.ApplicationInfo.Icon;
        }

        public void BuildAndNotify(Notification notification)
        {
            string CN = "NotifyHelper.BuildAndNotify()";

            var notificationManager = (NotificationManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.NotificationService);

            // create the notification notification builder
            try
            {
                Android.App.Notification.Builder builder = null;

                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    // From O on, the builder must name a channel; the channel-less constructor is
                    // used only below O.
                    builder = new Android.App.Notification.Builder(Android.App.Application.Context, _channel.Id);
                }
                else
                {
                    builder = new Android.App.Notification.Builder(Android.App.Application.Context);
                }

                builder.SetContentTitle(notification.Titel);
                builder.SetContentText(notification.Text);
                builder.SetSmallIcon(_icon_res);
                // With indeterminate true a moving bar is shown whatever the numbers are; with max
                // 0 and indeterminate false no bar is shown.
                builder.SetProgress(notification.ProgressMax, notification.Progress, notification.ProgressIndeterminate);

                // Posting again with an id that is already shown replaces that notification
                // instead of adding a second one.
                notificationManager.Notify(notification.Id, builder.Build());
            }
            catch (System.Exception e)
            {
                Log.OnLog(LogLevel.Error, e.Message, CN);
            }
        }

        public void Remove(int id)
        {
            string CN = "NotifyHelper.Remove()";

            var notificationManager = (NotificationManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.NotificationService);
            try
            {
                // Cancelling an id that is not currently shown has no effect.
                notificationManager.Cancel(id);
            }
            catch (System.Exception e)
            {
                Log.OnLog(LogLevel.Error, e.Message, CN);
            }
        }
    }
}
