/*
 * View model for the about page; its only behavior is exposing the app-wide MainViewModel, and it
 * creates its own UserInfoViewModel instance.
 */
using Acr.UserDialogs;
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Util;
using ZendeTix.Core.Service;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using Xamarin.Forms;
using FormsToolkit;
using ZendeTix.Shared.Services;
using ZendeTix.Core.Interface;
using Xamarin.Essentials;
using ZendeTix.Shared.Page;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using ZendeTix.Core.Helper;

namespace ZendeTix.Shared.ViewModel
{
    public class AboutViewModel : ViewModelBase
    {
        UserInfoViewModel Model = new UserInfoViewModel();

        public AboutViewModel()
        {
        }
        /// <summary>
        /// Every view model that reads MainVM gets the same instance held by AppViewModel.
        /// </summary>
        public MainViewModel MainVM
        {
            get
            {
                return AppViewModel.MainVM;
            }
        }
    }
}
