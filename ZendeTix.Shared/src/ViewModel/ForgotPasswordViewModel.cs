/*
 * Drives a password-recovery screen with two modes: phone (isv true, the default) and email (isv
 * false). BackgroundColor1 and BackgroundColor2 switch between the modes. VerificationCommand
 * checks the input and calls Phone1 or Email1, which send "ForgetPass", store the returned UserId
 * and start a 60-second resend countdown. ForgotPassword calls PhoneCode or EmailCode, which send
 * the typed code with that UserId as "ForgetPassVerifyCode" and, when Stats is 0, set
 * IsNewRegister and push a login page. A code must therefore be requested before it is verified,
 * or UserId goes out as 0. The flags isEnd, isEnd1 and bVerification are shared by the commands
 * and the timer callbacks.
 */
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Helpers;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    /// <summary>
    /// 手机号注册
    /// </summary>
    public class ForgotPasswordViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so once a successful verification sets it to true, it stays true for every
        /// instance for the rest of the process; nothing in this class sets it back to false.
        /// </summary>
        public static bool IsNewRegister = false;

        /// <summary>
        /// 手机号
        /// </summary>
        string _phoneNumber = "";
        /// <summary>
        /// 验证码
        /// </summary>
        string _verificationCode = "";
        /// <summary>
        /// Display text for the chosen region, built by InitData from UserSession as the name
        /// followed by the dialing code.
        /// </summary>
        string _Region1;
        string _email = "";

        string _verificationError;
        /// <summary>
        /// Set true when a send request starts and false once a send succeeds. The email countdown
        /// stops early when it sees true, so starting another send ends a running email countdown
        /// on its next tick.
        /// </summary>
        bool bVerification = false;

        /// <summary>
        /// True after a code has been sent; set false again as soon as a verify request gets an
        /// answer.
        /// </summary>
        bool _isVerification;

        /// <summary>
        /// 账号验证码
        /// </summary>
        string _verificationTip = AppResources.Language_GetCode;

        /// <summary>
        /// 邮箱验证码
        /// </summary>
        string _verificationTip1 = AppResources.Language_GetCode;

        /// <summary>
        /// Set false while the email resend countdown runs and true again when it ends.
        /// </summary>
        bool _IsEnabled11 = true;

        /// <summary>
        /// True while a new send is allowed. Each send sets it to false. The countdown's last tick
        /// sets it back to true, and so do some failure paths in Phone1 and Email1.
        /// </summary>
        bool _isVerificationIng = true;

        /// <summary>
        /// Holds whatever the last ForgetPass send returned, including 0 for an unknown user;
        /// PhoneCode and EmailCode send it back with the code.
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// 国家或地区
        /// </summary>
        public string Region1
        {
            get { return _Region1; }
            set { Set(ref _Region1, value); }
        }

        /// <summary>
        /// 手机号或邮箱
        /// </summary>
        public string PhoneNumber
        {
            // Trimmed on every read, so " 123 " is validated and sent as "123". The backing field
            // starts as an empty string, so the first read has a value to trim.
            get { return _phoneNumber.Trim(); }
            set { Set(ref _phoneNumber, value); }
        }

        /// <summary>
        /// 验证错误信息
        /// </summary>
        public string VerificationError
        {
            get { return _verificationError; }
            set { Set(ref _verificationError, value); }
        }

        /// <summary>
        /// 验证码
        /// </summary>
        public string VerificationCode
        {
            // Trimmed on read like PhoneNumber, so a code typed with surrounding spaces still
            // counts as present and is sent without them.
            get { return _verificationCode.Trim(); }
            set { Set(ref _verificationCode, value); }
        }

        /// <summary>
        /// 邮箱
        /// </summary>
        public string Email
        {
            get { return _email.Trim(); }
            set { Set(ref _email, value); }
        }
        /// <summary>
        /// 验证码提示
        /// </summary>
        public string VerificationTip
        {
            get { return _verificationTip; }
            set { Set(ref _verificationTip, value); }
        }

        /// <summary>
        /// 邮箱验证码
        /// </summary>
        public string VerificationTip1
        {
            get { return _verificationTip1; }
            set { Set(ref _verificationTip1, value); }
        }

        /// <summary>
        /// 输入验证码
        /// </summary>
        public bool IsVerification
        {
            get { return _isVerification; }
            set { Set(ref _isVerification, value); }
        }

        /// <summary>
        /// 电话号
        /// </summary>
        public bool IsEnabled11
        {
            get { return _IsEnabled11; }
            set { Set(ref _IsEnabled11, value); }
        }

        /// <summary>
        /// 输入号码
        /// </summary>
        public bool IsVerificationIng
        {
            get { return _isVerificationIng; }
            set { Set(ref _isVerificationIng, value); }
        }

        /// <summary>
        /// 是否选择了注册协议
        /// </summary>
        bool _isSelectedRegistrationAgreement;
        public bool IsSelectedRegistrationAgreement
        {
            get { return _isSelectedRegistrationAgreement; }
            set { Set(ref _isSelectedRegistrationAgreement, value); }
        }

        /// <summary>
        /// Creates a new ImageSource on each read, from the default avatar file under
        /// ResHelper.Path.
        /// </summary>
        public ImageSource Avatar { get => ImageSource.FromFile(ResHelper.Path + "defaultavatar.png"); }

        #region 初始化地区编号

        /// <summary>
        /// 初始化地区编号
        /// </summary>
        public void InitData()
        {
            // The China default is applied only when both values are null. If just one is null,
            // the else branch concatenates it as empty text, e.g. name "X" with no number gives
            // "X（+）".
            if (UserSession.RegionName == null && UserSession.RegionNumber == null)
            {
                UserSession.RegionName = AppResources.Language_RChina;
                UserSession.RegionNumber = "86";
                // With the default this gives the localized China name followed by "（+86）", using
                // full-width parentheses.
                Region1 = UserSession.RegionName + "（+" + UserSession.RegionNumber + "）";
            }
            else
            {
                Region1 = UserSession.RegionName + "（+" + UserSession.RegionNumber + "）";
            }
        }
        #endregion

        /// <summary>
        /// Shared pattern holder; it is set to the digits-only pattern just before each
        /// phone-number check.
        /// </summary>
        string RegexStr = string.Empty;

        #region 验证码登录

        RelayCommand _verificationCommand;
        /// <summary>
        /// 获取验证码
        /// </summary>
        public RelayCommand VerificationCommand
        {
            get
            {
                return _verificationCommand ?? (_verificationCommand = new RelayCommand(async () =>
               {
                   // In email mode the tap is ignored while the email countdown (isEnd1) runs, so
                   // a second email code cannot be requested within the 60 seconds.
                   if (isv == false)
                   {
                       if (isEnd1 == true)
                       {
                           return;
                       }

                       if (ValidateHelper.IsEmail(PhoneNumber) == true)
                       {
                           if (StringHelper.IsNullOrEmpty(PhoneNumber))
                           {
                               Alert(AppResources.Language_MailboxCannotBeEmpty);
                               return;
                           }

                           await Email1();
                       }
                       else
                       {
                           Alert(AppResources.Language_PleaseEnterTheCorrectEmailNumber);
                           return;
                       }
                   }
                   else
                   {
                       // The phone branch is blocked in the same way by isEnd while the phone
                       // countdown runs.
                       if (isEnd == true)
                       {
                           return;
                       }

                       if (StringHelper.IsNullOrEmpty(PhoneNumber))
                       {
                           Alert(AppResources.Language_PhoneNumbersNotNull);
                           return;
                       }

                       // This pattern also matches an empty string, so emptiness has to be
                       // rejected by the separate check above.
                       RegexStr = @"^[0-9]*$";

                       if (Regex.IsMatch(PhoneNumber, RegexStr) == false)
                       {
                           Alert(AppResources.Language_zxc);
                           return;
                       }

                       // For dialing code 86 the number must be exactly 11 digits; other regions
                       // are only checked for digits.
                       if (UserSession.RegionNumber == "86" && PhoneNumber.Length != 11)
                       {
                           Alert(AppResources.Language_zxc);
                           return;
                       }
                       await Phone1();
                   } ;

               }));
            }
        }

        /// <summary>
        /// 获取验证码Phone1
        /// </summary>
        /// <returns></returns>
        public async Task Phone1()
        {
            // In phone mode isMail is normally false, so Mobile is the region code, an underscore
            // and the number (region 86 and number 123 give "86_123"), and Email is empty.
            var isMail = ValidateHelper.IsEmail(PhoneNumber);

            IsVerificationIng = false;
            var request = new
            {
                Mobile = !isMail ? string.Concat(UserSession.RegionNumber, "_", PhoneNumber) : "",
                Email = isMail ? PhoneNumber : "",
            };

            // Marks a send as in progress, which also ends any running email countdown on its next
            // tick.
            bVerification = true;
            // Clears the previously typed code because a new one is being requested.
            VerificationCode = string.Empty;
            Begin(AppResources.Language_SendInThe);//发送中
            // The request is awaited before the try block, so the catch below covers only the
            // handling of the response.
            var response = await BusinessService.Request("ForgetPass", request);

            try
            {

                if (response.Exception == null)
                {
                    // The message is turned into a string and deserialized as reRegister to read
                    // UserId, which is stored even when it is 0.
                    reRegister reRe = JsonHelper.Deserialize<reRegister>(ConvertHelper.ObjToStr(response.Message));

                    this.UserId = reRe.UserId;
                    // A UserId of 0 shows the user-does-not-exist alert and starts no countdown.
                    if (reRe.UserId != 0)
                    {
                        // An ApiResult message counts as a failed send and leaves the countdown
                        // state unchanged.
                        if (response.Message is ApiResult)
                        {
                            //发送失败
                        }
                        else
                        {

                            // 发送成功

                            IsVerification = true;
                            bVerification = false;
                            // Countdown length in seconds; isEnd, set next, blocks new phone sends
                            // until the countdown ends.
                            var timer = 60;

                            isEnd = true;

                            // Runs every second and keeps the timer alive while it returns true.
                            // Tick 1 shows 60 and counts down to 59. Tick 60 shows 1, counts down
                            // to 0 and at once replaces the text with the get-code label, which
                            // returns after about 60 seconds.
                            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                            {
                                VerificationTip = AppResources.Language_Wait + timer + AppResources.Language_Seconds;
                                timer--;
                                if (timer <= 0)
                                {
                                    VerificationTip = AppResources.Language_GetCode;
                                    isEnd = false;
                                    IsVerificationIng = true;
                                    return false;
                                }
                                return true;
                            });
                        }
                    }
                    else
                    {
                        //不存在
                        Alert(AppResources.Language_UserDoesNotExist);
                    }
                }
            }
            catch (Exception e)
            {
            }
            // When no countdown is running (failed send, unknown user or exception), sending is
            // re-enabled here; when a countdown runs, its last tick does this instead.
            if (!isEnd)
            {
                IsVerificationIng = true;
            }
            // Closes the busy state opened by Begin.
            End();
        }

        /// <summary>
        /// 获取验证码Email1
        /// </summary>
        /// <returns></returns>
        public async Task Email1()
        {
            // Builds the same request as Phone1; in email mode isMail is true, so the address goes
            // in Email and Mobile is empty.
            var isMail = ValidateHelper.IsEmail(PhoneNumber);

            IsVerificationIng = false;
            var request = new
            {
                Mobile = !isMail ? string.Concat(UserSession.RegionNumber, "_", PhoneNumber) : "",
                Email = isMail ? PhoneNumber : "",
            };


            bVerification = true;
            VerificationCode = string.Empty;

            Begin(AppResources.Language_SendInThe);//发送中
            var response = await BusinessService.Request("ForgetPass", request);

            try
            {

                if (response.Exception == null)
                {
                    reRegister reRe = JsonHelper.Deserialize<reRegister>(ConvertHelper.ObjToStr(response.Message));

                    this.UserId = reRe.UserId;
                    if (reRe.UserId != 0)
                    {
                        if (response.Message is ApiResult)
                        {
                            //发送失败
                        }
                        else
                        {
                            //发送成功
                            IsEnabled11 = false;
                            IsVerification = true;
                            bVerification = false;
                            var timer = 60;

                            // isEnd1 blocks another email send until this countdown ends; the
                            // countdown's end also restores IsEnabled11, which was set false
                            // above.
                            isEnd1 = true;

                            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                            {
                                VerificationTip1 = AppResources.Language_Wait + timer + AppResources.Language_Seconds;
                                timer--;
                                // Unlike the phone countdown, this one also stops early once
                                // bVerification is true again, which happens when a new send
                                // starts in Phone1 or Email1.
                                if (timer <= 0 || bVerification == true)
                                {
                                    VerificationTip1 = AppResources.Language_GetCode;
                                    isEnd1 = false;
                                    IsEnabled11 = true;
                                    IsVerificationIng = true;
                                    return false;
                                }
                                return true;
                            });
                        }
                    }
                    else
                    {
                        //不存在
                        Alert(AppResources.Language_UserDoesNotExist);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception while handling the response re-enables sending.
                IsVerificationIng = true;
            }
            End();
        }
        #endregion

        /// <summary>
        /// 是否两次选择
        /// </summary>
        bool isEnd = false;

        /// <summary>
        /// Email counterpart of isEnd: true while the email resend countdown runs, checked by
        /// VerificationCommand.
        /// </summary>
        bool isEnd1 = false;

        #region 忘记密码


        RelayCommand _ForgotPassword;
        /// <summary>
        /// 忘记命令
        /// </summary>
        public RelayCommand ForgotPassword
        {
            get
            {
                return _ForgotPassword ?? (_ForgotPassword = new RelayCommand(async () =>
                {
                    // Unlike VerificationCommand, this command has no countdown guard, so it can
                    // run while a countdown is active.
                    if (isv == false)
                    {
                        if (ValidateHelper.IsEmail(PhoneNumber) == true)
                        {
                            if (StringHelper.IsNullOrEmpty(PhoneNumber))
                            {
                                Alert(AppResources.Language_MailboxCannotBeEmpty);
                                return;
                            }
                            await EmailCode();
                        }
                        else
                        {
                            Alert(AppResources.Language_PleaseEnterTheCorrectEmailNumber);
                            return;
                        }
                    }
                    else
                    {
                        // Phone mode only checks for an empty number here; PhoneCode does the
                        // digit and length checks.
                        if (StringHelper.IsNullOrEmpty(PhoneNumber))
                        {
                            Alert(AppResources.Language_PhoneNumbersNotNull);
                            return;
                        }
                        await PhoneCode();
                    };

                }));
            }
        }

        /// <summary>
        /// 忘记密码获取验证码和验证码登录一样
        /// </summary>
        /// <returns></returns>
        public async Task PhoneCode()
        {
            // Repeats the digits-only check and the 11-digit rule for +86 from
            // VerificationCommand, so a number changed after the code was sent is still validated.
            RegexStr = @"^[0-9]*$";

            if (Regex.IsMatch(PhoneNumber, RegexStr) == false)
            {
                Alert(AppResources.Language_zxc);
                return;
            }

            if (UserSession.RegionNumber == "86" && PhoneNumber.Length != 11)
            {
                Alert(AppResources.Language_zxc);
                return;
            }

            // An empty code stops here with a toast, before any busy state is opened.
            if (StringHelper.IsNullOrEmpty(VerificationCode))
            {
                Toast(AppResources.Language_VerificationCodeNotNull);
                return;
            }
            try
            {
                var isMail = ValidateHelper.IsEmail(PhoneNumber);

                IsVerificationIng = true;

                // UserId is whatever the last ForgetPass send stored, or 0 if no send has run.
                var request = new
                {
                    Mobile = !isMail ? UserSession.RegionNumber + "_" + PhoneNumber : "",
                    Email = isMail ? PhoneNumber : "",
                    SendCode = VerificationCode,
                    UserId = this.UserId
                };

                Begin(AppResources.Language_InTheBack);
                var response = await BusinessService.Request("ForgetPassVerifyCode", request);

                // Code-entry mode ends as soon as the server answers, whatever the outcome.
                IsVerification = false;

                if (response.Exception == null)
                {
                    // The message is used as a reRegister object directly. Stats 0 means success,
                    // a sendcode of 1047 shows the wrong-code toast, and any other failure shows
                    // the server's SendCodeStr.
                    var d = response.Message as reRegister;

                    if (d.Stats == 0)
                    {
                        //成功
                        IsNewRegister = true;
                        // IsNewRegister is set before a new login page is created and pushed, and
                        // the alert is shown after the push.
                        var lp = new Page.LoginPage();
                        await App.Navigation.PushAsync(lp);
                        Alert(AppResources.Language_MRMM);
                    }
                    else if (d.sendcode.ToString() == "1047")
                    {
                        Toast(AppResources.Language_VerificationCodeError);
                    }
                    else
                    {
                        Toast(d.SendCodeStr);
                    }
                }
                else
                {
                    Toast(AppResources.Language_FindFailure);
                }
                // End is called after a handled response and again in the catch, so the busy state
                // closes even when handling the response throws.
                End();
            }
            catch (Exception e)
            {
                End();
            }
        }

        /// <summary>
        /// 邮箱获取验证码
        /// </summary>
        /// <returns></returns>
        public async Task EmailCode()
        {

            // Email mode needs no digit or length checks; only the code must be present. The rest
            // matches PhoneCode.
            if (StringHelper.IsNullOrEmpty(VerificationCode))
            {
                Toast(AppResources.Language_VerificationCodeNotNull);
                return;
            }
            try
            {
                var isMail = ValidateHelper.IsEmail(PhoneNumber);

                IsVerificationIng = true;

                var request = new
                {
                    Mobile = !isMail ? UserSession.RegionNumber + "_" + PhoneNumber : "",
                    Email = isMail ? PhoneNumber : "",
                    SendCode = VerificationCode,
                    UserId = this.UserId
                };

                Begin(AppResources.Language_InTheBack);
                var response = await BusinessService.Request("ForgetPassVerifyCode", request);

                IsVerification = false;

                if (response.Exception == null)
                {
                    var d = response.Message as reRegister;

                    if (d.Stats == 0)
                    {
                        //成功
                        IsNewRegister = true;
                        var lp = new Page.LoginPage();
                        await App.Navigation.PushAsync(lp);
                        Alert(AppResources.Language_MRMM);
                    }
                    else if (d.sendcode.ToString() == "1047")
                    {
                        Toast(AppResources.Language_VerificationCodeError);
                    }
                    else
                    {
                        Toast(d.SendCodeStr);
                    }
                }
                else
                {
                    Toast(AppResources.Language_FindFailure);
                }
                End();
            }
            catch (Exception e)
            {
                End();
            }
        }
        #endregion

        /// <summary>
        /// The selected mode's tab uses "#59aa8b" and the other "#6fd4ae"; BackgroundColor1 and
        /// BackgroundColor2 swap the two values.
        /// </summary>
        string _color1 = "#59aa8b";
        public string color1
        {
            get { return _color1; }
            set { Set(ref _color1, value); }
        }
        string _color2 = "#6fd4ae";
        public string color2
        {
            get { return _color2; }
            set { Set(ref _color2, value); }
        }

        /// <summary>
        /// Label for the input field; the mode commands switch it between the phone and email
        /// texts.
        /// </summary>
        string _Phone = AppResources.Language_PhoneNumber1;
        public string Phone
        {
            get { return _Phone; }
            set { Set(ref _Phone, value); }
        }

        /// <summary>
        /// Placeholder for the input field, switched along with the label.
        /// </summary>
        string _PleasePhone = AppResources.Language_EnterYourPhoneNumber;
        public string PleasePhone
        {
            get { return _PleasePhone; }
            set { Set(ref _PleasePhone, value); }
        }

        /// <summary>
        /// True selects phone mode and is the default; the two mode commands keep isv1 as its
        /// opposite.
        /// </summary>
        bool _isv = true;
        public bool isv
        {
            get { return _isv; }
            set { Set(ref _isv, value); }
        }

        bool _isv1 = false;
        public bool isv1
        {
            get { return _isv1; }
            set { Set(ref _isv1, value); }
        }

        RelayCommand _BackgroundColor1;
        public RelayCommand BackgroundColor1
        {
            get
            {
                return _BackgroundColor1 ?? (_BackgroundColor1 = new RelayCommand(async () =>
               {
                   // Switches to phone mode and clears the typed value and code, so an email
                   // address is not then validated as a phone number.
                   color1 = "#59aa8b";
                   color2 = "#6fd4ae";
                   Phone = "user_s11";
                   PleasePhone = AppResources.Language_EnterYourPhoneNumber;
                   PhoneNumber = "";
                   VerificationCode = "";
                   isv = true;
                   isv1 = false;
               }));
            }
        }

        RelayCommand _BackgroundColor2;
        public RelayCommand BackgroundColor2
        {
            get
            {
                return _BackgroundColor2 ?? (_BackgroundColor2 = new RelayCommand(async () =>
                {
                    // Switches to email mode; the colors swap and the same inputs are cleared.
                    color2 = "#59aa8b";
                    color1 = "#6fd4ae";
                    Phone = AppResources.Language_Email1;
                    PleasePhone = AppResources.Language_PleaseEnterEmailAddress;
                    PhoneNumber = "";
                    VerificationCode = "";
                    isv = false;
                    isv1 = true;
                }));
            }
        }

        RelayCommand _Return;
        public RelayCommand Return
        {
            get
            {
                return _Return ?? (_Return = new RelayCommand(async () =>
                {
                    // Pushes a new LoginPage instance onto the navigation stack on each tap.
                    var loginPage = new Page.LoginPage();
                    await App.Navigation.PushAsync(loginPage);
                }));
            }
        }

        RelayCommand _Region;
        /// <summary>
        /// 跳转到选择地区页面
        /// </summary>
        public RelayCommand Region
        {
            get
            {
                return _Region ?? (_Region = new RelayCommand(async () =>
                {
                    // Pushes a new RegionPage instance for choosing the country or region.
                    var regionPage = new Page.RegionPage();
                    await App.Navigation.PushAsync(regionPage);
                }));
            }
        }

        public event EventHandler RegisterEvent;
    }
}
