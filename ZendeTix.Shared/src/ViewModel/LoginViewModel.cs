/*
 * Drives the login screen: it restores the last saved phone number and region, validates the
 * entered credentials, exchanges them for an access token with an HTTP form post, and then loads
 * the user's profile, devices and houses before saving the login and returning to the root page.
 * LoginCommand and OnEndEvent both go through Login, which calls LoginAndInitServerTokenAsync and
 * then BusinessService requests in sequence. State is shared through the static UserSession,
 * BaseDB.devList and the stored Login record, and other screens learn of the result through
 * MessagingService messages. The region, forgot-password, server and register commands only push
 * other pages.
 */
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using Xamarin.Forms;
using ZendeTix.Shared.Helpers.Settings;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading;
using FormsToolkit;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Distribute;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter;

using ZendeTix.Shared.Business;
using ZendeTix.Core.Model;
using ZendeTix.Core.Service;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Helpers;
using ZendeTix.Shared.DB;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Config;
using ZendeTix.Core;

namespace ZendeTix.Shared.ViewModel
{
    public class LoginViewModel : ViewModelBase
    {

        #region 字段
        /// <summary>
        /// Read from the localized resources on every get, so it follows the current app language.
        /// </summary>
        public string AppName { get { return AppResources.Language_AppName; } }
        private string _phoneNumber;
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set { Set<string>(ref this._phoneNumber, value); }
        }
        private string _passWord;
        public string PassWord
        {
            get { return _passWord; }
            set { Set<string>(ref this._passWord, value); }
        }
        /// <summary>
        /// Starts as true, and nothing in this class sets it; only outside bindings can change it.
        /// </summary>
        private bool _isFirstLogin = true;
        public bool IsFirstLogin
        {
            get { return _isFirstLogin; }
            set
            {
                Set<bool>(ref this._isFirstLogin, value);
            }
        }
        /// <summary>
        /// Builds a new file-based image source from ResHelper.Path on every read, so the avatar
        /// shown here is always the bundled default.
        /// </summary>
        public ImageSource Avatar { get { return ImageSource.FromFile(ResHelper.Path + "defaultavatar.png"); } }
        /// <summary>
        /// Pattern text for the password check; Login assigns it right before building the Regex.
        /// </summary>
        private string RegexStr = string.Empty;
        #endregion

        #region 构造
        public LoginViewModel()
        {

            // Only the saved phone number and its region are restored here; the saved auto-login
            // flag is read into a local and not acted on.
            Login u = new UserInfo().GetLoginInfo();

            // When no login is stored, PhoneNumber stays null and the session region is left for
            // InitData to default.
            if (StringHelper.IsNotNullOrEmpty<Login>(u))
            {
                this.PhoneNumber = u.phonenumber;
                // The number is stored as "<region>_<number>": the region goes back to the
                // session, so log-in prefixes it once.
                var stored = u.phonenumber?.Split('_');
                if (stored?.Length == 2)
                {
                    if (UserSession.RegionNumber != stored[0])
                    {
                        UserSession.RegionNumber = stored[0];
                        UserSession.RegionName = new RegionViewModel().RegionList.Find(r => r.number == stored[0])?.name;
                    }
                    this.PhoneNumber = stored[1];
                }
                var Auto = u.AutoLogin;
            }
        }

        /// <summary>
        /// Display text of the chosen region for the region button, filled by InitData.
        /// </summary>
        string _Region1;
        public string Region1
        {
            get { return _Region1; }
            set { Set<string>(ref this._Region1, value); }
        }

        /// <summary>
        /// Falls back to the localized name for China with code 86 only when both session values
        /// are null; otherwise it shows what the session holds, e.g. the name plus "（+86）" with
        /// full-width parentheses, so a region restored by the constructor wins over the default.
        /// </summary>
        public void InitData()
        {
            if (UserSession.RegionName == null && UserSession.RegionNumber == null)
            {
                UserSession.RegionName = AppResources.Language_RChina;
                UserSession.RegionNumber = "86";
                Region1 = UserSession.RegionName + "（+" + UserSession.RegionNumber + "）";
            }
            else
            {
                Region1 = UserSession.RegionName + "（+" + UserSession.RegionNumber + "）";
            }
        }

        RelayCommand _Region;
        /// <summary>
        /// 区域
        /// </summary>
        /// <value>The region.</value>
        public RelayCommand Region
        {
            get
            {
                // Created on first read and cached, so every binding shares one command instance;
                // the page push is awaited inside the async lambda.
                return _Region ?? (_Region = new RelayCommand(async () =>
                {
                    RegionPage detailView = new RegionPage();
                    await App.Navigation.PushAsync(detailView);
                }));
            }
        }

        RelayCommand _ForgotPassword;
        public RelayCommand ForgotPassword
        {
            get
            {

                return _ForgotPassword ?? (_ForgotPassword = new RelayCommand(async () =>
                 {
                     var v = DefaultConfig.ScreenWidth;
                     // Taps are ignored while IsBusy is set; Begin and End wrap the page push.
                     if (this.IsBusy)
                         return;
                     this.Begin("loading...", 15);
                     ForgotPasswordPage1 detailView = new ForgotPasswordPage1();
                     await App.Navigation.PushAsync(detailView);
                     this.End();

                 }));
            }
        }

        RelayCommand _SelectServer;
        /// <summary>
        /// 设置服务器
        /// </summary>
        /// <value>The select server.</value>
        public RelayCommand SelectServer
        {
            get
            {
                return _SelectServer ?? (_SelectServer = new RelayCommand(async () =>
                {
                    if (this.IsBusy)
                        return;
                    // Same busy guard as ForgotPassword, with the server selection page pushed
                    // between Begin and End.
                    this.Begin("loading...", 15);
                    SelectServerPage detailView = new SelectServerPage();
                    await App.Navigation.PushAsync(detailView);
                    this.End();
                }));
            }
        }

        #endregion

        #region 属性
        #endregion

        #region 命令

        /// <summary>
        /// Login name sent to the token endpoint: either the e-mail as typed, or the region code
        /// and number joined with an underscore.
        /// </summary>
        private string user;
        private RelayCommand _loginCommand;
        private RelayCommand _registerCommand;
        /// <summary>
        /// 登录
        /// </summary>
        /// <value>The login command.</value>

        private async Task Login()
        {
            // The whole login runs inside a delegate posted to the main thread, so Login returns a
            // finished Task as soon as it is posted, before any validation or request happens;
            // callers that await it do not wait for the login itself.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Breadcrumbs recording how far the login got; the catch below sends them to
                // Crashes.TrackError with any exception.
                var properties = new Dictionary<string, string> { { "Class", "LoginViewModel" }, { "Command", "Login" }, };
                try
                {
                    properties.Add("PhoneNumber", PhoneNumber);
                    if (StringHelper.IsNullOrEmpty(PhoneNumber))
                    {
                        Alert(AppResources.Language_PhoneNumbersNotNull, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        return;
                    }
                    // Only a lower bound of six characters is checked here; there is no upper
                    // length limit.
                    if (string.IsNullOrEmpty(PassWord) || PassWord.Length < 6)
                    {
                        Alert(AppResources.Language_PleaseEnterA616BitPassword, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        return;
                    }
                    // The class [\w\S] matches any non-whitespace character, so the test only
                    // rejects passwords that contain whitespace: "abc!23" passes and "abc 123"
                    // fails.
                    RegexStr = @"^[\w\S]+$";
                    if (!new Regex(RegexStr).IsMatch(PassWord))
                    {

                        Alert(AppResources.Language_PleaseEnterANumberOrLetter, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        return;

                    }
                    properties.Add("Regex", "ok");
                    UserDialogs.Instance.ShowLoading(AppResources.Language_Logins);

                    // 使用账号和密码获取默认的服务器和Token
                    if (ValidateHelper.IsEmail(PhoneNumber))
                    {
                        // An e-mail address is sent unchanged; otherwise the number gets the
                        // session region prefix, e.g. region "86" and number "12345678" become
                        // "86_12345678", the same form the constructor splits when restoring.
                        user = PhoneNumber; //邮箱登陆
                    }
                    else
                    {
                        user = UserSession.RegionNumber + "_" + PhoneNumber;
                    }
                    properties.Add("LoginAndInitServerTokenAsync", "begin");
                    // Item1 tells whether a token was obtained; Item2 holds the token on success
                    // or an error text on failure, and the else branch below matches that text.
                    var result = await LoginAndInitServerTokenAsync(user, PassWord);
                    properties.Add("LoginAndInitServerTokenAsync1", result.Item1.ToString());
                    if (result.Item1)
                    {
                        //设置系统语言
                        await Task.Run(async () =>
                        {
                            // The language is the two-letter code of the device UI culture, e.g.
                            // "zh" or "en"; the request is awaited, so it finishes before the
                            // profile is fetched.
                            var UserLangRequest = new UserLangRequest(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
                            properties.Add("Request1", "SetUserLang");
                            await BusinessService.Request("SetUserLang", UserLangRequest);
                        });
                        //获取用户信息
                        properties.Add("Request2", "GetUserInfo");
                        // If this request reports an exception, nothing further happens and no
                        // message is shown; the finally block still hides the loading overlay.
                        ServiceResponse response = await BusinessService.Request("GetUserInfo");
                        if (response.Exception == null)
                        {
                            properties.Add("UserInfoViewModel", response.Message.ToString());
                            var userinfo = response.Message as UserInfoViewModel;

                            if (StringHelper.IsNotNullOrEmpty<UserInfoViewModel>(userinfo))
                            {
                                //devList
                                if (StringHelper.IsNullOrEmpty<List<reDevsApiModel>>(BaseDB.devList))
                                {
                                    // BaseDB.devList is shared state: it is created when missing,
                                    // and its contents are replaced only when the profile carries
                                    // devices, so an empty server list leaves the previous devices
                                    // in place.
                                    BaseDB.devList = new List<reDevsApiModel>();
                                }

                                if (StringHelper.IsNotNullOrEmpty<List<reDevsApiModel>>(userinfo.devs))
                                {
                                    BaseDB.devList.Clear();
                                    BaseDB.devList.AddRange(userinfo.devs);
                                    MessagingService.Current.SendMessage("RefreshDevList");
                                }
                                // The merge list is asked to refresh even when the device list was
                                // not replaced.
                                MessagingService.Current.SendMessage<bool>("RefreshMergeList", true);
                                // Loads page 1 with up to 999 houses and is awaited before
                                // RefreshHouseList goes out.
                                await BaseDB.GetHouseList(1, 999);
                                MessagingService.Current.SendMessage("RefreshHouseList");
                                Login u = new UserInfo().GetLoginInfo();
                                // The stored login record is rebuilt from the server profile plus
                                // the new access token, with AutoLogin set.
                                u = new Login
                                {
                                    AccessToken = result.Item2,
                                    phonenumber = userinfo.phonenumber,
                                    email = userinfo.email,
                                    username = userinfo.username,
                                    id = userinfo.id,
                                    AutoLogin = true,
                                    avatarurl = userinfo.avatarurl,
                                    udid = userinfo.udid,
                                    nickname = userinfo.nickname,
                                };

                                u.AutoLogin = true;
                                App.LoginStats = true;

                                properties.Add("SetLoginInfo", "ok");
                                // Session fields and navigation are updated only when the record
                                // is saved; a failed save shows the generic login-failed alert
                                // instead.
                                if (new UserInfo().SetLoginInfo(u) && StringHelper.IsNotNullOrEmpty<Tuple<bool, string>>(result))
                                {
                                    //为了 避免 切换后台等待info
                                    if (StringHelper.IsNotNullOrEmpty<Login>(u))
                                    {

                                        // Other view models read UserSession (MyViewModel copies
                                        // nickname and phonenumber from it), and it is filled
                                        // before the Login message is sent.
                                        UserSession.AccessToken = u.AccessToken;
                                        UserSession.phonenumber = u.phonenumber;
                                        UserSession.id = u.id.ObjToStr();
                                    }
                                    UserSession.udid = userinfo.udid;
                                    UserSession.AccessToken = result.Item2;
                                    UserSession.phonenumber = userinfo.phonenumber;
                                    UserSession.username = userinfo.username;
                                    UserSession.nickname = userinfo.nickname.ObjToStr();
                                    UserSession.email = userinfo.email;
                                    UserSession.pwd1 = PassWord; //缓存下来  导入设备 或include a device 密码需要
                                    // Subscribers to "Login" receive the saved record.
                                    MessagingService.Current.SendMessage<ZendeTix.Core.Model.Login>("Login", u);
                                    NavigationPage page = Application.Current?.MainPage as NavigationPage;
                                    // If the main page is not a NavigationPage the method stops
                                    // here; the finally block still hides the loading overlay.
                                    if (page == null)
                                    {
                                        return;
                                    }
                                    //如果是首页 跳转主页
                                    if (page.RootPage is HomeTabbedPage)
                                    {
                                        // Selecting the first tab puts the user on the home tab
                                        // once the login page is popped.
                                        MultiPage<Xamarin.Forms.Page> tabbedpage = page.RootPage as HomeTabbedPage;
                                        tabbedpage.CurrentPage = tabbedpage.Children[0];
                                    }
                                    if (page.CurrentPage is LoginPage)
                                    {
                                        // Pops back to the root only when the login page is on
                                        // top, for example when it was pushed over the tabbed home
                                        // page.
                                        await (page.CurrentPage as LoginPage)?.Navigation?.PopToRootAsync();
                                    }
                                    UserDialogs.Instance.HideLoading();
                                }
                                else
                                {
                                    Alert(AppResources.Language_LoginFailed, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                                }
                            }
                        }

                    }
                    else
                    {
                        // Failure texts are compared exactly: three network-failure messages map
                        // to one network alert, and the credential message maps to the localized
                        // wrong-credential alert. Any other text is shown as is, including the
                        // localized descriptions set for codes 1065 and 1062 and exception
                        // messages.
                        properties.Add("LoginAndInitServerTokenAsync2", result.Item2);
                        if (result.Item2 == "Unable to resolve host \"testapi.example\": No address associated with hostname")
                        {
                            Alert(AppResources.Language_NetworkExceptionPleaseTryAgainLater, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        }
                        else if (result.Item2 == "似乎已断开与互联网的连接。")
                        {
                            Alert(AppResources.Language_NetworkExceptionPleaseTryAgainLater, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        }
                        else if (result.Item2 == "The Internet connection appears to be offline.")
                        {
                            Alert(AppResources.Language_NetworkExceptionPleaseTryAgainLater, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        }
                        else if (result.Item2 == "Incorrect username or password")
                        {
                            Alert(AppResources.Language_UserNameAndPwdError, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        }
                        else
                        {
                            Alert(result.Item2, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        }
                    }

                }
                catch (Exception ex)
                {
                    // The exception is reported with the breadcrumbs gathered so far; the user
                    // sees no alert, only the overlay closing.
                    Crashes.TrackError(ex, properties);
                    UserDialogs.Instance.HideLoading();
                }
                finally
                {
                    // Runs on every path, including the validation returns where the overlay was
                    // never shown.
                    UserDialogs.Instance.HideLoading();
                }
            });
        }
        public RelayCommand LoginCommand
        {
            get
            {
                // The command awaits Login, but that Task completes once the work is posted to the
                // main thread.
                return _loginCommand ?? (_loginCommand = new RelayCommand(async () =>
                {
                    await Login();
                }));
            }
        }
        private async void OnEndEvent(object sPhoneNumber, EventArgs e)
        {
            // The sender object carries the phone number; login starts only when its length is
            // above zero, and it uses whatever PassWord currently holds.
            PhoneNumber = sPhoneNumber.ToString();
            int len = PhoneNumber.GetStringLength();
            if (len > 0)
            {
                await Login();
            }
        }
        public RelayCommand RegisterCommand
        {
            get
            {
                return _registerCommand ?? (_registerCommand = new RelayCommand(() =>
                {
                    // The push is started but not awaited.
                    App.Navigation.PushAsync(new RegisterPage1());
                }));
            }
        }

        #endregion

        #region 业务逻辑
        /// <summary>
        /// Exchanges the credentials for a token with a password-grant form post to
        /// ApiSettings.Current.LoginTokenUrl and never throws. Every outcome comes back as a tuple:
        /// (true, token) after the token is cached, or (false, text) with a server description or
        /// exception message. A new HttpClient is created and disposed on each call.
        /// </summary>
        public async Task<Tuple<bool, string>> LoginAndInitServerTokenAsync(string userid, string password)
        {
            using (HttpClient httpClient = new HttpClient())
            {
                {
                    string access_token = string.Empty;
                    try
                    {
                        // The client timeout is 30 minutes, but the 8-second cancellation token
                        // below ends the post first; the cancellation surfaces as
                        // TaskCanceledException, and its message becomes Item2.
                        httpClient.Timeout = TimeSpan.FromMinutes(30);
                        httpClient.DefaultRequestHeaders.Add("X-Mashape-Key", "YOUR_MASHAPE_KEY"); //准备Header
                        httpClient.DefaultRequestHeaders.Add("Accept", "application/json");//准备Header
                        //准备Post表单
                        var formContent = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("grant_type","password"),
                            new KeyValuePair<string, string>("username",userid),
                            new KeyValuePair<string, string>("password",password)
                         });

                        var cancellation = new CancellationTokenSource(8000);//设置请求超时，8秒则视为超时。
                        //提交Post，异步方法
                        var res = await httpClient.PostAsync(ApiSettings.Current.LoginTokenUrl, formContent, cancellation.Token);
                        var str = await res.Content.ReadAsStringAsync();
                        var token = JsonConvert.DeserializeObject<reToken>(str); //从返回的Json中读取

                        // Two server error codes get localized descriptions: 1065 gets the
                        // wrong-credential text and 1062 the not-registered text; other codes keep
                        // the server's description.
                        if (token.error != null)
                        {
                            if (token.error == "1065")
                            {
                                token.error_description = AppResources.Language_UserNameAndPwdError;
                            }
                            else if (token.error == "1062")
                            {
                                token.error_description = AppResources.Language_TheUserIsNotRegistered;
                            }

                        }
                        if (token.error == null)
                        {
                            access_token = token.access_token;
                            // The whole token response is cached through ApiTokenSettings before
                            // the access token is returned.
                            ApiTokenSettings.UpdateApiToken(token);//缓存Token
                            return new Tuple<bool, string>(true, access_token); //返回Token
                        }
                        return new Tuple<bool, string>(false, token.error_description);
                    }
                    catch (TaskCanceledException ex)
                    {
                        return new Tuple<bool, string>(false, ex.Message);
                    }
                    catch (Exception ex)
                    {
                        return new Tuple<bool, string>(false, ex.Message);
                    }
                }

            }

        }
        #endregion
    }
}
