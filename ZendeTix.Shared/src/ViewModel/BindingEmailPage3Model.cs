/*
 * Last page of email binding: checks the entered code and sends it with the stored email and user
 * id to UserBindingVerifyCode. On success, auto login is turned off in the saved login, local data
 * and the session are cleared, the WebSocket is closed and the login page is pushed, so the user
 * signs in again. Failures show a toast and leave the page open.
 */
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Model;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    public class BindingEmailPage3Model : ViewModelBase
    {
        public BindingEmailPage3Model()
        {

        }
        private string _Verification;
        public string Verification
        {
            get { return _Verification; }
            set
            {
                Set(ref _Verification, value);
            }
        }

        RelayCommand _SaveCommand;
        public RelayCommand SaveCommand => _SaveCommand ??
            (_SaveCommand = new RelayCommand(async () =>
            {
                // An empty code is rejected first; then any code that ObjToInt turns into 0 is
                // rejected as illegal.
                if (StringHelper.IsNullOrEmpty(Verification))
                {
                    Toast(AppResources.Language_VerificationCodeNotNull);
                    return;
                }

                if (ConvertHelper.ObjToInt(Verification) == 0)
                {
                    Toast(AppResources.Language_CodeIllegal);
                    return;
                }

                try
                {
                    // inputEmail was set by BindingEmailPage2Model when the code was requested;
                    // UserSession.id is read here, before the session is cleared below.
                    var mRegister = new { Email = UserSession.inputEmail, Code = Verification, UserId = UserSession.id };

                    Begin(AppResources.Language_Binding);
                    ServiceResponse serviceResponse = await BusinessService.Request("UserBindingVerifyCode", mRegister);

                    Dictionary<string, string> UserPostsDic = new Dictionary<string, string>();
                    if (serviceResponse.Exception == null)
                    {
                        ApiResult ApiResult = serviceResponse.Message as ApiResult;
                        // A null ApiResult means the server accepted the code.
                        if (ApiResult == null)
                        {
                            Toast(AppResources.Language_BindingSuccess);

                            UserSession.phonenumber = UserSession.inputPhoneNumber;



                            MyInfoListPage MyInfoListPage = new MyInfoListPage();

                            UserInfo userInfo = new UserInfo();
                            // AutoLogin is switched off and saved only when a stored login exists;
                            // the rest of the stored login is kept.
                            Login loginInfo = userInfo.GetLoginInfo();
                            if (StringHelper.IsNotNullOrEmpty(loginInfo))
                            {
                                loginInfo.AutoLogin = false;
                                userInfo.SetLoginInfo(loginInfo);
                            }

                            // Clears local database and session state, so the user id and email
                            // used for the request are no longer held after this.
                            BaseDB.ClearData();
                            UserSession.Clear();

                            //刷新
                            UserSession.inputEmail = UserSession.inputEmail1;
                            UserSession.inputEmail = UserSession.email;
                            App._ws.Close();


                            LoginPage LoginPage = new LoginPage();
                            await App.Navigation.PushAsync(LoginPage);
                            End();
                        }
                        else
                        {

                            // Code 1047 gets a localized wrong-code message; any other code shows
                            // the server's errmsg.
                            if (ApiResult.errcode == "1047")
                            {
                                Toast(AppResources.Language_VerificationCodeError);
                            }
                            else
                            {
                                Toast(ApiResult.errmsg);
                            }
                        }
                    }
                    else
                    {
                        Toast(AppResources.Language_BindingFailure);
                    }
                    End();
                }
                catch (Exception ex)
                {
                }


            }));

    }
}
