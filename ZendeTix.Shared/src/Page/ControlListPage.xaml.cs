/*
 * A list page with three tabs that shows one of three lists, opens a detail page for a tapped
 * item, and runs the view model's refresh command once the current tab's next-refresh time has
 * passed. The constructor sets a new ControlListViewModel before InitViews wires the tab and list
 * handlers. OnAppearing records network availability and calls RefreshPage, and so does each tab
 * change.
 */
using ZendeTix.Shared.ViewModel;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Interface;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControlListPage : ContentPage
    {
        private ControlListViewModel vm;
        /// <summary>
        /// The view model is read from BindingContext on first access and cached, so a later change
        /// of BindingContext is not seen here.
        /// </summary>
        ControlListViewModel ViewModel => vm ?? (vm = BindingContext as ControlListViewModel);

        public void Toast(string sMessage)
        {
            DependencyService.Get<IToast>().Send(sMessage);
        }

        public ControlListPage()
        {
            InitializeComponent();
            // This must come before anything reads ViewModel, because the first read caches
            // whatever BindingContext holds at that moment.
            BindingContext = new ControlListViewModel();
            On<iOS>().SetUseSafeArea(true);
            InitViews();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                ViewModel.NetworkUnavailable = false;
            }
            else
            {
                ViewModel.NetworkUnavailable = true;
            }
            RefreshPage();
        }

        private void InitViews()
        {
            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
            record_selected.Titles = new List<string>
            {
                AppResources.Language_Device,
                AppResources.Language_Splicing,
                AppResources.Language_Clusters
            };
            record_selected.SelectedEvent += (sender, e) =>
            {
                // The sender carries the selected tab index, which follows the order of Titles: 0
                // device, 1 splicing, 2 clusters.
                int x = (int)sender;
                switch (x)
                {
                    case 0:
                        listDevice.IsVisible = true;
                        listMerge.IsVisible = false;
                        listHouse.IsVisible = false;
                        break;
                    // Tab 1 hides all three lists and only shows a toast, but its index is still
                    // stored and its refresh time still checked.
                    case 1:
                        Toast(AppResources.Language_CGNJJKF);
                        listDevice.IsVisible = false;
                        listMerge.IsVisible = false;
                        listHouse.IsVisible = false;
                        break;
                    case 2:
                        listDevice.IsVisible = false;
                        listMerge.IsVisible = false;
                        listHouse.IsVisible = true;
                        break;
                }
                ViewModel.SelectedTabIndex = x;
                RefreshPage();
            };
            listDevice.ItemSelected += async (a, c) =>
            {
                reDevsApiModel model = listDevice.SelectedItem as reDevsApiModel;
                // Clearing the selection lets the same row be tapped again. It also raises
                // ItemSelected with no item, which the null check below ignores.
                listDevice.SelectedItem = null;
                if (model == null) return;
                await NavigationHelper.PushAsync(this.Navigation, new ControlDeviceDetailsPage(model));
            };
            listMerge.ItemSelected += async (a, c) =>
            {
                reMergeApiModel model = listMerge.SelectedItem as reMergeApiModel;
                listMerge.SelectedItem = null;
                if (model == null) return;
                await NavigationHelper.PushAsync(this.Navigation, new ControlDeviceDetailsPage(model));
            };
            listHouse.ItemSelected += async (a, c) =>
            {
                reHouseBaseApiModel model = listHouse.SelectedItem as reHouseBaseApiModel;
                listHouse.SelectedItem = null;
                if (model == null) return;
                await NavigationHelper.PushAsync(this.Navigation, new ControlHouseDetailsPage(model));
            };
        }

        private void RefreshPage()
        {
            // For any index outside 0 to 2, b stays false and nothing is refreshed.
            var b = false;
            switch (ViewModel.SelectedTabIndex)
            {
                case 0:
                    // The left DateTime.Now is read first, so a null time gives false. A stored
                    // time of 10:00 checked at 10:01 gives true and runs the command.
                    b = DateTime.Now > (ViewModel?.NextRefreshTime0 ?? DateTime.Now);
                    break;
                case 1:
                    b = DateTime.Now > (ViewModel?.NextRefreshTime1 ?? DateTime.Now);
                    break;
                case 2:
                    b = DateTime.Now > (ViewModel?.NextRefreshTime2 ?? DateTime.Now);
                    break;
            }
            if (b)
            {
                ViewModel.RefreshCommand.Execute(null);
            }
        }
    }
}
