/*
 * Declares a view model with only an empty parameterless constructor, adding no state or commands
 * to what ViewModelBase supplies.
 */
using System.Security.Cryptography;
using ZendeTix.Core;
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Interface;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    public class SetNetworkConfigEditViewModel : ViewModelBase
    {
        public SetNetworkConfigEditViewModel()
        {
        }
    }
}
