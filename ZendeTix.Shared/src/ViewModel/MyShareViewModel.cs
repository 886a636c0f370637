/*
 * Exposes two navigation commands that push MySharingAccountPage or SharedAccountPage onto
 * App.Navigation when given the matching name, and they do nothing while IsBusy is set.
 */
using ZendeTix.Core.Foundation;
using ZendeTix.Shared.Page;
using System;

namespace ZendeTix.Shared.ViewModel
{
    public class MyShareViewModel : ViewModelBase
    {
        #region MyShareViewModel
        private RelayCommand<string> _MySharingAccount;
        private RelayCommand<string> _SharedAccount;
        public MyShareViewModel()
        {

        }
        #endregion
        #region Nvigation
        /// <summary>
        /// Created on first read and cached in _MySharingAccount, so repeated reads of the property
        /// share one command instance.
        /// </summary>
        public RelayCommand<string> MySharingAccount => _MySharingAccount ??
            (_MySharingAccount = new RelayCommand<string>(async pageName =>
            {
                if (IsBusy)
                {
                    return;
                }
                Xamarin.Forms.Page page = null;
                if (pageName.Equals("MySharingAccount"))
                {
                    page = new MySharingAccountPage();
                }
                await App.Navigation.PushAsync(page);
            }));
        /// <summary>
        /// Uses the same caching pattern in _SharedAccount. Only the exact string SharedAccount
        /// selects SharedAccountPage, since string.Equals compares case-sensitively.
        /// </summary>
        public RelayCommand<string> SharedAccount => _SharedAccount ??
            (_SharedAccount = new RelayCommand<string>(async pageName =>
            {
                if (IsBusy)
                {
                    return;
                }
                Xamarin.Forms.Page page = null;
                if (pageName.Equals("SharedAccount"))
                {
                    page = new SharedAccountPage();
                }
                await App.Navigation.PushAsync(page);
            }));

        
        #endregion
    }
}
