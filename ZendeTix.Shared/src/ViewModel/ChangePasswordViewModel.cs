/*
 * Changes the user's password. SaveCommand checks the three typed fields locally, then sends the
 * old password, the new one and its confirmation in one ChangePassword request. On a success
 * answer it opens the login page so the user signs in with the new password; otherwise it shows
 * the server's error or a local one.
 */
using ZendeTix.Core.Foundation;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using System;

namespace ZendeTix.Shared.ViewModel
{
    /// <summary>
    /// 修改密码
    /// </summary>
    public class ChangePasswordViewModel : ViewModelBase
    {
        /// <summary>
        /// 原密码
        /// </summary>
        private string _oldPassword;
        public string OldPassword
        {
            get { return _oldPassword; }
            set { Set(ref _oldPassword, value); }
        }

        /// <summary>
        /// 新密码
        /// </summary>          
        private string _password;
        public string Password
        {
            get { return _password; }
            set { Set(ref _password, value); }
        }

        /// <summary>
        /// 确认密码
        /// </summary>
        private string _newpassword;
        public string NewPassword
        {
            get { return _newpassword; }
            set { Set(ref _newpassword, value); }
        }

        private RelayCommand _saveCommand;
        public RelayCommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new RelayCommand(async () =>
                {
                    // The checks stop at the first failure: empty old password, empty new
                    // password, a new password shorter than 6 characters ("12345" fails, "123456"
                    // passes), a confirmation that does not match, and finally a new password
                    // equal to UserSession.pwd1, which shows Language_XMMJMM.
                    if (Core.Util.StringHelper.IsNullOrEmpty(OldPassword))
                    {
                        Toast(AppResources.Language_TheOldPasswordCannotBeEmpty);
                        return;
                    }
                    if (Core.Util.StringHelper.IsNullOrEmpty(Password))
                    {
                        Toast(AppResources.Language_TheNewPasswordCannotBeEmpty);
                        return;
                    }
                    if (Password.Length < 6)
                    {
                        Toast(AppResources.Language_TheNewPasswordC);
                        return;
                    }
                    // NewPassword is the confirmation field: it must match Password exactly and is
                    // sent as pwd2.
                    if (Password != NewPassword)
                    {
                        Toast(AppResources.Language_aaaa);
                        return;
                    }
                    if (Password == UserSession.pwd1)
                    {
                        Toast(AppResources.Language_XMMJMM);
                        return;
                    }
                    Begin(AppResources.Language_InTheSave);
                    var parameters = new
                    {
                        oldpwd = OldPassword,
                        pwd = Password,
                        pwd2 = NewPassword
                    };
                    var result = await BusinessService.Request("ChangePassword", parameters);
                    if (result.Exception == null)
                    {
                        var msg = result.Message as Core.Service.ApiResult;
                        // Success needs a Message that is not an ApiResult and that ObjToBool also
                        // reads as true; a false value shows Language_EditFailure instead.
                        if (msg == null)
                        {
                            if (Core.ConvertHelper.ObjToBool(result.Message))
                            {
                                Toast(AppResources.Language_EditSuccessful);
                                await App.Navigation.PushAsync(new LoginPage());

                            }
                            else
                            {
                                Toast(AppResources.Language_EditFailure);
                            }
                        }
                        else
                        {
                            Toast(msg.errmsg);
                        }
                    }
                    // When the result carries an exception no toast is shown, and End runs on
                    // every path that reaches the request.
                    End();
                }));
            }
        }
    }
}
