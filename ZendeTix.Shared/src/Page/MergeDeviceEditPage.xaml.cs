/*
 * Shows one merged device entry in text fields and lets the user remove it. The constructor stores
 * the entry and an optional callback, and sets a new view model as the binding context. The fields
 * are filled only on the page's first appearance. Removing an entry with a positive mergeid first
 * asks for confirmation, then calls the view model's DeleteDev, and only if that succeeds runs the
 * callback and pops the page. Any other entry runs the callback and pops the page at once, without
 * a delete call.
 */
using System;
using System.Linq;
using ZendeTix.Core.Model;
using ZendeTix.Core.Util;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.ViewModel;
using Acr.UserDialogs;
using ZendeTix.Shared.Resx;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MergeDeviceEditPage : ContentPage
    {
        MergeDeviceEditViewModel vm;

        /// <summary>
        /// Caches BindingContext cast to the view model. If the cast yields null, nothing is cached
        /// and the cast is retried on the next access.
        /// </summary>
        MergeDeviceEditViewModel ViewModel =>
            vm ?? (vm = BindingContext as MergeDeviceEditViewModel);

        reMergeAndDevApiModel devModel;
        Action<reMergeAndDevApiModel> action;

        public MergeDeviceEditPage(reMergeAndDevApiModel dev, Action<reMergeAndDevApiModel> action = null)
        {
            InitializeComponent();
            this.devModel = dev;
            this.action = action;
            BindingContext = new MergeDeviceEditViewModel();
            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }

        /// <summary>
        /// Makes sure later appearances, such as returning to this page, do not fill the fields
        /// again.
        /// </summary>
        bool isInitialization = false;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!isInitialization)
            {
                InitView();
                isInitialization = true;
            }
        }

        public void InitView()
        {
            if (devModel.IsNotNullOrEmpty())
            {
                // The display name comes from the shared device list, matched by devid. If no
                // device matches, Name gets null text.
                reDevsApiModel device = DB.BaseDB.devList.FirstOrDefault(d => d.id == devModel.devid);

                Name.Text = device?.name;
                IsMain.Text = devModel.main.ToString();
                X.Text = devModel.x.ToString();
                Y.Text = devModel.y.ToString();
                Row.Text = devModel.row.ToString();
                Column.Text = devModel.column.ToString();
            }
        }

        private async void Delete_Clicked(object sender, EventArgs e)
        {
            if (devModel.IsNotNullOrEmpty())
            {
                // Only entries with a positive mergeid are deleted through the view model. Any
                // other entry is just handed back to the callback.
                if (devModel.mergeid > 0)
                {
                    var response = new ConfirmConfig()
                    {
                        Message = AppResources.Language_DetermineDeleteDevice,
                        Title = AppResources.Language_AppName,
                        OkText = AppResources.Language_Confirm,
                        CancelText = AppResources.Language_Cancel,
                        OnAction = async c =>
                        {
                            if (c)
                            {
                                UserDialogs.Instance.ShowLoading();
                                try
                                {
                                    // The loading indicator is hidden on every path. On a false
                                    // result or an exception, the page stays open and the callback
                                    // is not run.
                                    if (await ViewModel.DeleteDev(devModel))
                                    {
                                        UserDialogs.Instance.HideLoading();
                                        action?.Invoke(devModel);
                                        await App.Navigation.PopAsync();
                                    }
                                    else
                                    {
                                        UserDialogs.Instance.HideLoading();
                                    }
                                }
                                catch (Exception)
                                {
                                    UserDialogs.Instance.HideLoading();
                                }
                            }
                        }
                    };
                    UserDialogs.Instance.Confirm(response);
                }
                else
                {
                    action?.Invoke(devModel);
                    await App.Navigation.PopAsync();
                }
            }
        }
    }
}
