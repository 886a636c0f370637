/*
 * Takes either a phone number or an email, sends it as an AddUserShares request and reports the
 * outcome with a toast. Both fields are trimmed when read, and SaveCommand requires exactly one of
 * them to be filled. Success and several listed error replies close the page. Any other ApiResult
 * error shows its message and leaves the page open.
 */
using System;
using Xamarin.Forms;
using ZendeTix.Core.Foundation;
using ZendeTix.Shared.Resx;
using ZendeTix.Core.Service;
using ZendeTix.Shared.Business;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Model;

namespace ZendeTix.Shared.ViewModel
{
    public class EnterPhoneSharingViewModel : ViewModelBase
    {
        private string _userPhone = "";//自己账号（手机/邮箱）
        private string _userEmail = "";//共享账号
        private string _Name;//Enter a phone number or email share
        public EnterPhoneSharingViewModel()
        {
            // A localized prompt longer than 20 characters is replaced by a short fixed English
            // text, so Name holds one or the other.
            if (AppResources.Language_EnterAPhoneNumberOrEmailShare.Length > 20)
                Name = "Enter email...";
            else
                Name = AppResources.Language_EnterAPhoneNumberOrEmailShare;
        }
        public string userPhone { get { return _userPhone.Trim(); } set { Set(ref _userPhone, value); } }
        public string userEmail { get { return _userEmail.Trim(); } set { Set(ref _userEmail, value); } }
        /// <summary>
        /// Reading Name trims it; the constructor always assigns Name, so the getter never sees the
        /// field's initial null.
        /// </summary>
        public string Name { get { return _Name.Trim(); } set { Set(ref _Name, value); } }
        private RelayCommand _saveCommand;//保存
        public RelayCommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new RelayCommand(async () =>
                {
                    // Exactly one field must be given: both empty shows one prompt, and both
                    // filled shows another.
                    if (StringHelper.IsNullOrEmpty(_userPhone) && StringHelper.IsNullOrEmpty(userEmail))
                    {
                        Toast(AppResources.Language_PleaseEnterYourPhoneNumberOrEmailAddress);
                        return;
                    }
                    if (StringHelper.IsNotNullOrEmpty(_userPhone) && StringHelper.IsNotNullOrEmpty(userEmail))
                    {
                        Toast(AppResources.Language_YouCanOnlyEnterPhoneNumberOrEmailAddress);
                        return;
                    }
                    Begin1(AppResources.Language_InTheSave, 0.5);
                    // Both values go into the request, one of them empty.
                    af<string, string> req = new af<string, string>(userPhone, userEmail);

                    ServiceResponse response = await BusinessService.Request("AddUserShares", req);


                    if(response.Exception== null)
                    {
                        ApiResult result1 = response.Message as ApiResult;
                        // Any Message other than an ApiResult counts as a successful share.
                        if (result1 == null)
                        {
                            Toast(AppResources.Language_ShareSuccess);
                            await App.Navigation.PopAsync();
                        }
                        else
                        {
                            // These two error messages are handled like success: the same toast is
                            // shown and the page closes.
                            if(result1.errmsg == "对象无效")
                            {
                                Toast(AppResources.Language_ShareSuccess);
                                await App.Navigation.PopAsync();
                            }
                            else if (result1.errmsg == "字符串不能为空")
                            {
                                Toast(AppResources.Language_ShareSuccess);
                                await App.Navigation.PopAsync();
                            }
                            else if (result1.errcode == "1060")
                            {
                                // Error code 1060 shows the cannot-share-with-myself toast and
                                // closes the page.
                                Toast(AppResources.Language_UnableToShareMyself);
                                await App.Navigation.PopAsync();
                            }
                            else if (result1.errcode == "1048")
                            {
                                // Error code 1048 shows the already-shared toast and closes the
                                // page; any other ApiResult shows its errmsg and the page stays
                                // open.
                                Toast(AppResources.Language_TheShareAlreadyExists);
                                await App.Navigation.PopAsync();
                            }

                            else

                                Toast(result1.errmsg);

                        }
                    }
                   
                }));
            }
        }

    }
}
