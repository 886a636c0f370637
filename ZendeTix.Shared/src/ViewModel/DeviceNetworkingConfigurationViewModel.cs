/*
 * Backs a settings screen whose commands push pages onto App.Navigation: the network configuration
 * list, the media page and the log page. isv is set once, in the constructor, and is true only
 * when ApiSettings reports the Beta version.
 */
using System;
using ZendeTix.Shared.Page;
using Xamarin.Forms;
using ZendeTix.Core.Foundation;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Business;
using ZendeTix.Core;
using ZendeTix.Core.Util;
using ZendeTix.Core.Service;
using ZendeTix.Shared.Services;
using Microsoft.AppCenter.Crashes;
using Acr.UserDialogs;
using ZendeTix.Shared.Resx;
using ZendeTix.Core.Helper;
using ZendeTix.Shared.Page.My;

namespace ZendeTix.Shared.ViewModel
{
    public class DeviceNetworkingConfigurationViewModel : ViewModelBase
    {
        private bool _isv;
        private RelayCommand<string> _DeviceNetworkingConfiguration;
        public DeviceNetworkingConfigurationViewModel()
        {

            if (Helpers.Settings.ApiSettings.Current.CurrentVersion == Helpers.Settings.ApiVersion.Beta)
            { 
                isv = true;
            }
        }
        public bool isv
        {
            get { return _isv; }
            set { Set(ref _isv, value); }
        }

        public RelayCommand<string> DeviceNetworkingConfiguration
        {
            get
            {
                return this._DeviceNetworkingConfiguration
                       ?? (this._DeviceNetworkingConfiguration = new RelayCommand<string>(async (pageName) =>
                       {
                           // Only this command checks IsBusy, and a page is built only when the
                           // parameter equals "DeviceNetworkingConfiguration".
                           if (IsBusy)
                               return;
                           Xamarin.Forms.Page page = null;
                           if (pageName.Equals("DeviceNetworkingConfiguration"))
                           {
                               page = new ZendeTix.Shared.Page.SetNetworkConfigListPage();
                           }
                           await App.Navigation.PushAsync(page);
                       }));
            }
        }


        private RelayCommand _MyMediaPage;
        public RelayCommand MyMediaPage
        {
            get
            {
                // The command is built once and cached, but each run pushes a new MyMediaPage
                // instance.
                return _MyMediaPage ?? (_MyMediaPage = new RelayCommand(async () =>
                {
                    await App.Navigation.PushAsync(new MyMediaPage());
                }));
            }
        }

        private RelayCommand _LogPage;
        public RelayCommand LogPage
        {
            get
            {
                // As with MyMediaPage, each run pushes a new LogPage instance, with no IsBusy
                // check.
                return _LogPage ?? (_LogPage = new RelayCommand(async () =>
                {
                    await App.Navigation.PushAsync(new LogPage());
                }));
            }
        }

    }
}
