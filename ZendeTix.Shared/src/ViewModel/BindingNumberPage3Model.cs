/*
 * Confirms a phone-number binding with the code the user typed, using the number held in
 * UserSession.inputPhoneNumber and the user's id. After a successful bind it updates the stored
 * login info, clears local data and the session, closes App._ws and opens the login page, so the
 * user signs in again with the bound number. A failed bind leaves the session as it was and shows
 * a message.
 */
using ZendeTix.Core.Foundation;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using System;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    /// <summary>
    /// 手机号码绑定
    /// </summary>
    public class BindingNumberPage3Model : ViewModelBase
    {
        /// <summary>
        /// 验证码
        /// </summary>
        private string _Verification;
        public string Verification
        {
            get { return _Verification; }
            set { Set(ref _Verification, value); }
        }


        private RelayCommand _SaveCommand;

        public RelayCommand SaveCommand
        {
            get
            {
                return _SaveCommand ?? (_SaveCommand = new RelayCommand(async () =>
                {
                    // An empty code, or one that ObjToInt converts to 0, is refused before any
                    // request is made.
                    if (Core.Util.StringHelper.IsNullOrEmpty(Verification))
                    {
                        Toast(AppResources.Language_VerificationCodeNotNull);
                        return;
                    }
                    if (Core.ConvertHelper.ObjToInt(Verification) == 0)
                    {
                        Toast(AppResources.Language_CodeIllegal);
                        return;
                    }
                    try
                    {
                        // The number comes from the session rather than from this page, so
                        // UserSession.inputPhoneNumber must already hold the number to bind.
                        var session = new
                        {
                            inputPhoneNumber = UserSession.inputPhoneNumber,
                            code = Verification,
                            id = UserSession.id
                        };
                        Begin(AppResources.Language_Binding);
                        var result = await BusinessService.Request("UserBindingVerifyCode", session);
                        var parameters = new System.Collections.Generic.Dictionary<string, string>();
                        if (result.Exception == null)
                        {
                            var msg = result.Message as Core.Service.ApiResult;
                            // A Message that is not an ApiResult means success; an ApiResult
                            // carries the error code and text.
                            if (msg == null)
                            {
                                Toast(AppResources.Language_BindingSuccess);
                                // UserSession.inputPhoneNumber is read here and below while the
                                // session still holds it, and it is not used again after
                                // UserSession.Clear.
                                UserSession.phonenumber = UserSession.inputPhoneNumber;
                                MyInfoListPage page = new MyInfoListPage();

                                UserInfo UserInfoGetLogin = new UserInfo();
                                var LoginData = UserInfoGetLogin.GetLoginInfo();
                                // Auto-login is switched off and the new number stored before the
                                // session is cleared, so the login page asks for the new number's
                                // credentials.
                                if (Core.Util.StringHelper.IsNotNullOrEmpty(LoginData))
                                {
                                    LoginData.AutoLogin = false;
                                    LoginData.phonenumber = UserSession.inputPhoneNumber;
                                    UserInfoGetLogin.SetLoginInfo(LoginData);
                                }

                                DB.BaseDB.ClearData();
                                UserSession.Clear();
                                App._ws.Close();
                                await App.Navigation.PushAsync(new LoginPage());
                                End();
                            }
                            else
                            {
                                // Error code "1047" is shown with the app's own
                                // Language_VerificationCodeError text; any other code shows the
                                // server's errmsg.
                                if (msg.errcode == "1047")
                                {

                                    Toast(AppResources.Language_VerificationCodeError);
                                }
                                else
                                {
                                    Toast(msg.errmsg);
                                }
                            }
                        }
                        else
                        {
                            Toast(AppResources.Language_BindingFailure);
                        }
                        End();
                    }
                    catch (Exception)
                    {
                        // An exception thrown during the request or the logout steps ends the busy
                        // state and reports a binding failure.
                        End();
                        Toast(AppResources.Language_BindingFailure);
                    }
                }));
            }
        }
    }
}
