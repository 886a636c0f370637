/*
 * Edits a house in a Xamarin.Forms page, binding a HouseEditViewModel built from the optional
 * house model. Each time the page appears it asks the view model to refresh once NextRefreshTime
 * has passed. A device's delete menu item confirms with the user first, then runs the view model's
 * delete with a loading indicator shown around it.
 */
using System;
using ZendeTix.Core.Interface;
using ZendeTix.Shared;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HouseEditPage : ContentPage
    {
        HouseEditViewModel vm;
        /// <summary>
        /// Caches the view model on first read; if BindingContext is not a HouseEditViewModel, vm
        /// stays null and the cast is retried on each read.
        /// </summary>
        HouseEditViewModel ViewModel => vm ?? (vm = BindingContext as HouseEditViewModel);
        IBarcodeService barcodeService = DependencyService.Get<IBarcodeService>();
        /// <summary>
        /// Null when no house is passed in, which also stops RefreshPage from refreshing.
        /// </summary>
        reHouseBaseApiModel houseModel;
        public HouseEditPage(reHouseBaseApiModel houseModel = null)
        {
            InitializeComponent();
            this.houseModel = houseModel;
            BindingContext = new HouseEditViewModel(houseModel);
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            RefreshPage();
        }
        async void RefreshPage()
        {
            // With a null view model the comparison is against the current time, which is never
            // later, so no refresh runs.
            if(DateTime.Now > (ViewModel?.NextRefreshTime ?? DateTime.Now) && houseModel!=null)
            {
                await ViewModel.ExecuteRefreshCommandAsync();
            }
        }
        void DeviceDeleteClicked(object sender, EventArgs e)
        {
            var menu = sender as MenuItem;
            var model = menu.CommandParameter as reDevsBaseApiModel;
            var config = new Acr.UserDialogs.ConfirmConfig()
            {
                Message = AppResources.Language_DetermineDeleteDevice,
                Title = AppResources.Language_AppName,
                OkText = AppResources.Language_Confirm,
                CancelText = AppResources.Language_Cancel,
                OnAction = new Action<bool>(result =>
                {
                    if (result)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
                            // ContinueWith hides the loader even when the delete task faults.
                            await ViewModel.DeleteCommand(model).ContinueWith((data)=> {
                                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                            });
                        });
                    }
                })
            };
            Acr.UserDialogs.UserDialogs.Instance.Confirm(config);
        }
    }
}
