using System;
using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Shows pages and dialogs on the main thread; each page replaces the application's
    /// navigation.
    /// </summary>
    public class GUIHelper : BaseView.IHelper
    {
        public void Init()
        {
            ShowPage(new RootPage(new BaseView()));
        }

        public void ShowPage(Page page)
        {
            onMainThread(() => Application.Current.MainPage = new NavigationPage(page));
        }

        public void ShowDialog(string title, string message, string cancel, string accept, Action<bool> result)
        {
            onMainThread(async () =>
            {
                bool accepted = true;
                // DisplayAlert with one button takes it as its cancel button.
                if (cancel == null)
                    await Application.Current.MainPage.DisplayAlert(title, message, accept);
                else
                    accepted = await Application.Current.MainPage.DisplayAlert(title, message, accept, cancel);
                result?.Invoke(accepted);
            });
        }

        private static void onMainThread(Action action)
        {
            if (Device.IsInvokeRequired)
                Device.BeginInvokeOnMainThread(action);
            else
                action();
        }
    }
}
