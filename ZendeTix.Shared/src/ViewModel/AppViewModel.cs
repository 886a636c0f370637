/*
 * Holds the single MainViewModel for the app, created on the first read of MainVM and returned for
 * every later read.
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

namespace ZendeTix.Shared.ViewModel
{
    /// <summary>
    /// 整体视图对象
    /// </summary>
    public class AppViewModel
    {
        static MainViewModel _mainViewModel;

        public static MainViewModel MainVM => _mainViewModel ?? (_mainViewModel = new MainViewModel());
    }
}
