/*
 * First page of email binding: shows the currently bound email and moves on to the page for
 * entering a new one.
 */
using ZendeTix.Core.Foundation;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using System;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    public class BindingEmailPage1Model : ViewModelBase
    {
        private  string _aaa;
        public BindingEmailPage1Model()
        {
            // Built once at construction from the localized Email label, a full-width colon, then
            // UserSession.email; later changes to the session email are not reflected.
            aaa = AppResources.Language_Email1 + "：" + UserSession.email;
        }
        public string aaa
        {
            get { return _aaa; }
            set
            {
                Set(ref _aaa, value);
            }
        }

        RelayCommand _LogoutCommand;
        /// <summary>
        /// Pushes BindingEmailPage2 unless IsBusy is set.
        /// </summary>
        public RelayCommand LogoutCommand => _LogoutCommand ??
            (_LogoutCommand = new RelayCommand(async () =>
            {
                if (IsBusy)
                {
                    return;
                }
                Begin("loading...");

                BindingEmailPage2 bindingEmailPage2 = new BindingEmailPage2();
                await App.Navigation.PushAsync(bindingEmailPage2);

                End();
            }));

    }
}
