namespace pelsalin
{
    /// <summary>
    /// Shows and removes system notifications.
    /// </summary>
    public interface INotifyHelper
    {
        void BuildAndNotify(Notification notification);
        void Remove(int id);
    }
}
