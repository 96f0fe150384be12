// Stand-in for android.app notifications (Xamarin.Android binding): NotificationManager, NotificationChannel, Notification.Builder.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.StandIn;

namespace Android.App
{
    public enum NotificationImportance
    {
        High = 4
    }

    public sealed class NotificationChannel
    {
        /// <summary>
        /// The importance is dropped in this stub; Android keeps it on the channel.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }

        public string Name { get; }
    }

    public sealed class Notification
    {
        internal string Title;
        internal string Text;
        internal string Progress;

        public override string ToString()
        {
            return Title + ": " + Text + Progress;
        }

        public sealed class Builder
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId)
            {
            }

            public Builder SetContentTitle(string title)
            {
                _notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _notification.Text = text;
                return this;
            }

            /// <summary>
            /// The icon is ignored here, whereas Android refuses to post a notification without a
            /// valid small icon.
            /// </summary>
            public Builder SetSmallIcon(int icon)
            {
                return this;
            }

            public Builder SetProgress(int max, int progress, bool indeterminate)
            {
                _notification.Progress = indeterminate ? " (...)" : max > 0 ? $" ({progress}/{max})" : "";
                return this;
            }

            public Notification Build()
            {
                return _notification;
            }
        }
    }

    /// <summary>
    /// Keeps the shown notifications by id; each one shown is also told to the user
    /// (Device.Notices).
    /// </summary>
    public sealed class NotificationManager
    {
        private readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

        private NotificationManager() { }

        internal static NotificationManager Instance { get; } = new NotificationManager();

        /// <summary>
        /// The notifications shown now, by id.
        /// </summary>
        internal Dictionary<int, Notification> Shown { get; } = new Dictionary<int, Notification>();

        /// <summary>
        /// Stand-in only: the notifications shown now, "id: title: text" each.
        /// </summary>
        public IEnumerable<string> Active
        {
            get { return Shown.Select(n => n.Key + ": " + n.Value); }
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            _channels[channel.Id] = channel;
        }

        public void Notify(int id, Notification notification)
        {
            Shown[id] = notification;
            Device.Notices.Enqueue("notification " + id + ": " + notification);
        }

        public void Cancel(int id)
        {
            Shown.Remove(id);
        }
    }
}
