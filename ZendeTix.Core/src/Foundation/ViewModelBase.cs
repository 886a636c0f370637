using System;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace ZendeTix.Core.Foundation
{
    /// <summary>
    /// Base of the view models: busy and refresh flags, the page title, and the toast, alert and
    /// loading helpers. Begin marks the model busy and shows the loading note; End clears both.
    /// </summary>
    public class ViewModelBase : ObservableObject
    {
        bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set { Set(ref isBusy, value); }
        }

        bool isRefreshing;
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set { Set(ref isRefreshing, value); }
        }

        bool networkUnavailable;
        public bool NetworkUnavailable
        {
            get { return networkUnavailable; }
            set { Set(ref networkUnavailable, value); }
        }

        string title;
        public string Title
        {
            get { return title; }
            set { Set(ref title, value); }
        }

        public void Toast(string message, int milliseconds = 2000)
        {
            UserDialogs.Instance.Toast(message, TimeSpan.FromMilliseconds(milliseconds));
        }

        public void Alert(string message, string title = "", string ok = "OK")
        {
            Device.BeginInvokeOnMainThread(async () => await Application.Current.MainPage.DisplayAlert(title, message, ok));
        }

        /// <summary>
        /// Busy with the loading note; it hides itself after timeoutSeconds when that is above 0.
        /// </summary>
        public void Begin(string message, int timeoutSeconds = 0)
        {
            Begin1(message, timeoutSeconds);
        }

        public void Begin1(string message, double timeoutSeconds)
        {
            IsBusy = true;
            ShowLoading(message, timeoutSeconds);
        }

        public void End()
        {
            IsBusy = false;
            HideLoading();
        }

        public void ShowLoading(string message = null, double timeoutSeconds = 0)
        {
            UserDialogs.Instance.ShowLoading(message);
            if (timeoutSeconds > 0)
                Device.StartTimer(TimeSpan.FromSeconds(timeoutSeconds), () => { HideLoading(); return false; });
        }

        public void HideLoading()
        {
            UserDialogs.Instance.HideLoading();
        }
    }
}
