/*
 * Shows a two-tab log page that toggles between a sent-log list and a received-log list and
 * refreshes the view model's data only once its next refresh time has passed. Tab changes and page
 * appearance both go through RefreshPage.
 */
using ZendeTix.Shared.ViewModel;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page.My
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LogPage : ContentPage
	{

        LogViewModel vm;

        /// <summary>
        /// Caches the BindingContext cast on first use; if the context is not a LogViewModel, this
        /// stays null and the cast is retried on the next access.
        /// </summary>
        LogViewModel ViewModel => vm ?? (vm = this.BindingContext as LogViewModel);
		public LogPage()
		{
			InitializeComponent();
            BindingContext = new LogViewModel();

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            InitViews();
		}

        private void InitViews()
        {
            record_selected.Titles = new List<string>
            {
                "发送的日志",
                "接收的日志"
            };
            record_selected.SelectedEvent += (o, e) =>
            {
                // The sender carries the selected tab index as a boxed int. An index other than 0
                // or 1 leaves both lists' visibility unchanged but is still stored.
                var index = (int)o;
                switch (index)
                {
                    case 0:
                        listSendLog.IsVisible = true;
                        listReceivedLog.IsVisible = false;
                        break;
                    case 1:
                        listSendLog.IsVisible = false;
                        listReceivedLog.IsVisible = true;
                        break;
                }
                ViewModel.SelectedTabIndex = index;
                RefreshPage();
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            RefreshPage();
        }

        private void RefreshPage()
        {
            // With no view model or no NextRefreshTime, the fallback is the current time, so the
            // comparison is false and nothing is refreshed.
            if (DateTime.Now > (ViewModel?.NextRefreshTime ?? DateTime.Now))
            {
                ViewModel.RefreshCommand.Execute(null);
            }
        }
    }
}
