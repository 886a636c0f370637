/*
 * Exposes one close command, built on first read and then reused for every later read.
 */
using ZendeTix.Core.Model;
using Xamarin.Forms;
using ZendeTix.Core.Config;
using ZendeTix.Core.Foundation;

namespace ZendeTix.Core.ViewModel
{
    public class ShowImageViewModel : ViewModelBase
    {
        RelayCommand _closePageCommand;
        public RelayCommand ClosePageCommand =>
        _closePageCommand ??
            (_closePageCommand = new RelayCommand(() =>
           {
           }));
    }
}
