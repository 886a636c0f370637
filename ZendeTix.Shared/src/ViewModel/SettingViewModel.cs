/*
 * Sets the page title to the localized "Setting" text on construction.
 */
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Helper;

namespace ZendeTix.Shared.ViewModel
{
    public class SettingViewModel : ViewModelBase
    {
        public SettingViewModel()
        {
            Title = ResHelper.Localize("Setting");
        }
    }
}
