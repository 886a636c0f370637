/*
 * Backs the Discovering screen. On construction it localizes the title and starts an expert-detail
 * request for the session's user id. Its command pushes a DiscoveringPage and uses the shared main
 * view model's IsLabelMenuEnabled flag to block repeated taps while navigation is under way.
 */
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Helper;
using ZendeTix.Shared.Page;
using Xamarin.Forms;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;

namespace ZendeTix.Shared.ViewModel
{
    public class DiscoveringViewModel : ViewModelBase
    {
        public DiscoveringViewModel()
        {
            Title = ResHelper.Localize("Discovering");

            LoadExpertDetail();
        }

        /// <summary>
        /// Being async void, this cannot be awaited by the constructor, so the request runs after
        /// construction has returned.
        /// </summary>
        private async void LoadExpertDetail()
        {
            var opt = new
            {
                id = UserSession.id,
            };
            var res = await BusinessService.Request("GetExpertDetail", opt);
        }

        private RelayCommand<string> _openPageCommand;

        public RelayCommand<string> OpenPageCommand
        {
            get
            {
                return _openPageCommand
                    ?? (_openPageCommand = new RelayCommand<string>(async (string pageName) =>
                      {
                          // The shared flag acts as a gate. It is cleared for the duration of the
                          // push, so a second tap during navigation returns here without pushing
                          // another page.
                          if (!MainVM.IsLabelMenuEnabled) return;
                          Begin("loading...", 15);
                          // The pageName argument is not consulted; every invocation pushes a
                          // DiscoveringPage.
                          Xamarin.Forms.Page page = new DiscoveringPage();

                          if (page != null)
                          {
                              MainVM.IsLabelMenuEnabled = false;
                              await App.Navigation.PushAsync(page);
                              MainVM.IsLabelMenuEnabled = true;
                          }
                          End();
                      }));
            }
        }

        public MainViewModel MainVM
        {
            get
            {
                return AppViewModel.MainVM;
            }
        }
    }
}
