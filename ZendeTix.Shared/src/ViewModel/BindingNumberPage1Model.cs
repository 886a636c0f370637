/*
 * First page of phone binding: shows the currently bound number and moves on to the page for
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
    public class BindingNumberPage1Model : ViewModelBase
    {
        private  string _aaa;
        public BindingNumberPage1Model()
        {
            // Built once at construction from the localized label followed directly by
            // UserSession.phonenumber.
            aaa = AppResources.Language_YourPhoneNumber + UserSession.phonenumber;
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
        /// Pushes BindingNumberPage2 unless IsBusy is set.
        /// </summary>
        public RelayCommand LogoutCommand => _LogoutCommand ??
            (_LogoutCommand = new RelayCommand(async () =>
            {
                if (IsBusy)
                {
                    return;
                }
                Begin("loading...");

                BindingNumberPage2 BindingNumberPage2 = new BindingNumberPage2();
                await App.Navigation.PushAsync(BindingNumberPage2);

                End();
            }));

    }
}
