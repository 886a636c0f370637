/*
 * Runs a sign-up screen with two modes, phone and email, and ends by logging the new account in.
 * In phone mode, VerificationCommand checks the form and calls Phone1. Phone1 posts "Register",
 * keeps the returned UserId and starts a 60-second resend countdown. RegisterCommand then checks
 * the form again and sends the entered code with that UserId to "RegisterVerifyCode", through
 * PhoneCodeAsync, or EmailCode when the input is an email address. In email mode,
 * VerificationCommand calls Email1, whose successful "Register" reply goes straight to Login,
 * which fetches a token with LoginAndInitServerTokenAsync, loads the profile and devices, fills
 * UserSession and the stored login record, and navigates back to the root page.
 */
using ZendeTix.Core;
using ZendeTix.Core.Util;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Model;
using ZendeTix.Core.Service;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Newtonsoft.Json;
using ZendeTix.Shared.Helpers.Settings;
using ZendeTix.Shared.DB;
using Acr.UserDialogs;
using ZendeTix.Shared.Services;
using Microsoft.AppCenter.Crashes;
using FormsToolkit;
using static ZXing.RGBLuminanceSource;

using ZendeTix.Core.Foundation;

namespace ZendeTix.Shared.ViewModel
{
    /// <summary>
    /// Bindable state and commands for the sign-up page. Every bindable property raises change
    /// notification through the inherited Set, and every command is created on first read and
    /// cached in its backing field.
    /// </summary>
    public class RegisterViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so the value is shared by all instances and outlives this one. It is set to true
        /// after RegisterVerifyCode reports success, and nothing in this class resets it to false.
        /// </summary>
        public static bool IsNewRegister = false;
        #region ==属 性==
        /// <summary>
        /// Server id read from the "Register" reply in Phone1 or Email1 through
        /// ConvertHelper.ObjToInt, then sent back with the code in "RegisterVerifyCode". This means
        /// Phone1 has to run before the code is submitted.
        /// </summary>
        public int UserId { get; set; }
        private string _Region1;
        /// <summary>
        /// Display text for the chosen region, built by InitData as the region name followed by the
        /// dial code in full-width brackets.
        /// </summary>
        public string Region1 { get { return _Region1; }set { this.Set(ref this._Region1 , value);
             } }
        private string _phoneNumber = "";
        /// <summary>
        /// Holds a phone number or an email address, depending on the mode. Every read trims it, so
        /// " 13800000000 " is checked and sent as "13800000000".
        /// </summary>
        public string PhoneNumber { get { return _phoneNumber.Trim(); } set { this.Set(ref this._phoneNumber, value); } }
        private string _verificationCode = "";
        private string _verificationError;
        public string VerificationError { get { return _verificationError; } set { this.Set(ref this._verificationError, value); } }
        /// <summary>
        /// Trimmed on read. Phone1 and Email1 clear it before each new request, so a code typed for
        /// an earlier request is dropped.
        /// </summary>
        public string VerificationCode { get { return _verificationCode.Trim(); } set { this.Set(ref this._verificationCode, value); } }
        /// <summary>
        /// Set to true by Phone1 and Email1 when a new request starts, and cleared once a countdown
        /// begins. A running countdown stops at its next tick when it sees this flag set.
        /// </summary>
        private bool bVerification = false;
        private string _email = "";
        public string Email { get { return _email.Trim(); } set { this.Set(ref this._email, value); } }
        private string _password = "";
        /// <summary>
        /// Trimmed on read, so the length and pattern checks see the value without its outer
        /// spaces: "  abc12 " reads as "abc12", has length 5, and fails the six-character rule.
        /// </summary>
        public string Password { get { return _password.Trim(); } set { this.Set(ref this._password, value); } }
        private string _confirmPassword = "";
        public string ConfirmPassword { get { return _confirmPassword.Trim(); } set { this.Set(ref this._confirmPassword, value); } }
        private string _verificationTip = AppResources.Language_GetCode;
        /// <summary>
        /// Label of the get-code button. While the countdown runs, the timer overwrites it with the
        /// remaining seconds, then puts the get-code text back.
        /// </summary>
        public string VerificationTip { get { return _verificationTip; } set { this.Set(ref this._verificationTip, value); } }
        private bool _isVerification = false;
        /// <summary>
        /// Set to true when a countdown starts and back to false as soon as a RegisterVerifyCode
        /// reply arrives, whatever its outcome.
        /// </summary>
        public bool IsVerification { get { return _isVerification; } set { this.Set(ref this._isVerification, value); } }
        private bool _isVerificationIng = true;
        /// <summary>
        /// Starts true. Phone1 and Email1 set it to false for the request. Phone1 sets it back
        /// right away when no countdown was started, or when the countdown ends.
        /// </summary>
        public bool IsVerificationIng { get { return _isVerificationIng; } set { this.Set(ref this._isVerificationIng, value); } }
        private bool _isSelectedRegistrationAgreement = false;
        public bool IsSelectedRegistrationAgreement
        {
            get { return _isSelectedRegistrationAgreement; }
            set { this.Set(ref this._isSelectedRegistrationAgreement, value); }
        }
        private RelayCommand _registerCommand;
        /// <summary>
        /// Scratch field holding the pattern for the next Regex.IsMatch call. Each check assigns it
        /// just before use, so no check depends on an earlier value.
        /// </summary>
        private string RegexStr = string.Empty;
        /// <summary>
        /// True while the 60-second countdown runs. VerificationCommand returns at once during that
        /// time, so a second code cannot be requested before the timer ends.
        /// </summary>
        bool isEnd;
        private RelayCommand _verificationCommand;
        #endregion


        #region ==事 件==
        public event EventHandler RegisterEvent;
        #endregion

        #region ==构 造==
        public RegisterViewModel()
        {
        }

        /// <summary>
        /// Builds Region1 from UserSession. Both region fields default to the China entry and dial
        /// code "86" only when both are null. With name N and number "86", Region1 becomes
        /// "N（+86）". If only one field is null, no default is applied, and string concatenation
        /// shows the null part as empty text.
        /// </summary>
        public void InitData()
        {
            if (UserSession.RegionName == null&&UserSession.RegionNumber==null)
            {
                UserSession.RegionName = AppResources.Language_RChina;
                UserSession.RegionNumber = "86";
               Region1 = UserSession.RegionName + "（+" + UserSession.RegionNumber + "）";
                return;
            }
           
                Region1 = UserSession.RegionName + "（+" + UserSession.RegionNumber + "）";
            
            
        }


        #endregion
        #region ==图片==
        /// <summary>
        /// Always the default avatar file under ResHelper.Path. A new ImageSource is created on
        /// each read.
        /// </summary>
        public ImageSource Avatar
        {
            get 
            {
                return ImageSource.FromFile(ResHelper.Path + "defaultavatar.png");
            }
        }

        #endregion
        #region ==命 令==
        /// <summary>
        /// Checks the form in a fixed order. The first failing rule shows an alert and stops the
        /// command, so only one message appears per tap. Checks run in this order: account,
        /// password, confirmation, match, length, then pattern.
        /// </summary>
        public RelayCommand RegisterCommand
        {
            get
            {
                return _registerCommand ?? (_registerCommand = new RelayCommand(async () =>
                {
                    if (StringHelper.IsNullOrEmpty(PhoneNumber))
                    {
                        Alert(AppResources.Language_PhoneNumbersAndEmailNotNull, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        return;
                    }
                    if (StringHelper.IsNullOrEmpty(Password))
                    {
                        Alert(AppResources.Language_PwdNotNull, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        return;
                    }
                    if (StringHelper.IsNullOrEmpty(ConfirmPassword))
                    {
                        Alert(AppResources.Language_InputAgainPwdNotNull, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        return;
                    }
                    if (!Password.Equals(ConfirmPassword))
                    {
                        Alert(AppResources.Language_TwoPwdInputInconsistency, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        return;
                    }
                    if(Password.Length<6)
                    {
                        Alert(AppResources.Language_PleaseEnterA616BitPassword, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);

                        return;
                    }
                    // \w is a subset of \S, so the pattern accepts one or more non-whitespace
                    // characters and rejects a password with inner spaces such as "abc 123". Outer
                    // spaces were already trimmed.
                    RegexStr = "^[\\w\\S]+$";
                    if (!Regex.IsMatch(Password, RegexStr))
                    {
                        Alert(AppResources.Language_PleaseEnterANumberOrLetter, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        return;
                    }

                    // The path is chosen by the shape of the input, not by the selected mode. An
                    // email address typed in phone mode still goes through EmailCode.
                    if (ValidateHelper.IsEmail(PhoneNumber))
                    {
                        await EmailCode();
                    }
                    else
                    {
                        // Digits only. The pattern would also match an empty string, but empty
                        // input was rejected above.
                        RegexStr = "^[0-9]*$";
                        if (!Regex.IsMatch(PhoneNumber, RegexStr))
                        {
                            Alert(AppResources.Language_PleaseEnterTheCorrectMobilePhoneNumber, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                            return;
                        }

                        // Dial code 86 requires exactly 11 digits. Other regions get no length
                        // check beyond digits-only.
                        if (UserSession.RegionNumber == "86" && PhoneNumber.Length != 11)
                        {
                            Alert(AppResources.Language_zxc, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                            return;
                        }
                        await PhoneCodeAsync();

                    }

                }));

            }
        }


        /// <summary>
        /// Submits the code for a phone registration started by Phone1. On success, the credentials
        /// go into UserSession, where Login reads them; on failure, an alert explains why.
        /// </summary>
        public async Task PhoneCodeAsync()
        {

            if (StringHelper.IsNullOrEmpty(VerificationCode))
            {
                Alert(AppResources.Language_VerificationCodeNotNull, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                return;
            }
            // Besides empty input, this also rejects any code that ConvertHelper.ObjToInt turns
            // into 0.
            if (ConvertHelper.ObjToInt(VerificationCode) == 0)
            {
                Alert(AppResources.Language_CodeIllegal, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                return;
            }

            try
            {
                bool IsEmail = ValidateHelper.IsEmail(PhoneNumber);
                IsVerificationIng = true;
                // For a phone number, Phone is the dial code, an underscore and the number, e.g.
                // "86_13800000000", and Email is empty. For an email address, the two are swapped.
                var model = new
                {
                    Phone = !IsEmail ? UserSession.RegionNumber + "_" + PhoneNumber : "",
                    Email = IsEmail ? PhoneNumber : "",
                    Code = VerificationCode,
                    UserId=UserId
                };


                // Paired with End at the end of the try block, which runs after every reply path.
                Begin(AppResources.Language_InTheRegister, 15);
                ServiceResponse response = await BusinessService.Request("RegisterVerifyCode", model);
                var result = new Dictionary<string, string>();
                IsVerification = false;
                if (response.Exception == null)
                {

                    reRegister re = response.Message as reRegister;

                    // Stats 0 is the success case. The account and password are stored in
                    // UserSession first because Login copies them from there into PhoneNumber and
                    // PassWord.
                    if (re.Stats == 0)
                    {
                        UserSession.userAccount = PhoneNumber;
                        UserSession.userPwd = Password;
                        // Not awaited. Login only queues its work on the main thread, so the toast
                        // below shows while the login is still running.
                        Login();
                        IsNewRegister = true;
                        LoginPage loginPage = new LoginPage();
                        Toast(AppResources.Language_RegisteredSuccessfully);


                    }
                    else
                    {
                        // Reply code 1047 gets the local wrong-code message. Any other failure
                        // shows the server's own text from SendCodeStr.
                        if (re.sendcode.ToString() == "1047")
                        {
                            Alert(AppResources.Language_VerificationCodeError, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        }
                        else
                        {
                            Alert(re.SendCodeStr, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        }
                        
                    }
                }
                else
                {
                    Alert(AppResources.Language_RegistrationFailed, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);

                }
                End();

            }
            catch (Exception ex)
            {


            }
        }

        /// <summary>
        /// Same request and reply handling as PhoneCodeAsync, used when the input is an email
        /// address. The only code check here is the zero check through ConvertHelper.ObjToInt.
        /// </summary>
        public async Task EmailCode()
        {


            if (ConvertHelper.ObjToInt(VerificationCode) == 0)
            {
                Alert(AppResources.Language_CodeIllegal, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                return;
            }
            try
            {
                bool IsEmail = ValidateHelper.IsEmail(PhoneNumber);
                IsVerificationIng = true;
                var model = new
                {
                    Phone = !IsEmail ? UserSession.RegionNumber + "_" + PhoneNumber : "",
                    Email = IsEmail ? PhoneNumber : "",
                    Code = VerificationCode,
                    UserId = UserId
                };


                Begin(AppResources.Language_InTheRegister, 15);
                ServiceResponse response = await BusinessService.Request("RegisterVerifyCode", model);
                var result = new Dictionary<string, string>();
                IsVerification = false;
                if (response.Exception == null)
                {

                    reRegister re = response.Message as reRegister;

                    if (re.Stats == 0)
                    {
                        UserSession.userAccount = PhoneNumber;
                        UserSession.userPwd = Password;
                        Login();
                        IsNewRegister = true;
                        LoginPage loginPage = new LoginPage();
                        Toast(AppResources.Language_RegisteredSuccessfully);


                    }
                    else
                    {
                        if (re.sendcode.ToString() == "1047")
                        {
                            Alert(AppResources.Language_VerificationCodeError, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        }
                        else
                        {
                            Alert(re.SendCodeStr, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        }
                    }
                }
                else
                {
                    Alert(AppResources.Language_RegistrationFailed, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);

                    // End() is called before returning, as PhoneCodeAsync calls End() on both
                    // branches.
                    End();
                    return;
                }
                End();

            }
            catch (Exception ex)
            {


            }


        }

        /// <summary>
        /// Gets a verification code in phone mode, or registers directly in email mode. It repeats
        /// the password checks of RegisterCommand, so a code is requested only for a form that
        /// could then be submitted.
        /// </summary>
        public RelayCommand VerificationCommand
        {
            get
            {
                return _verificationCommand ?? (_verificationCommand = new RelayCommand(async () =>
                {
                    // Ignores taps while a countdown runs, so no second request is sent before the
                    // 60 seconds end.
                    if (isEnd)
                    {
                        return;
                    }
                    if (StringHelper.IsNullOrEmpty(PhoneNumber))
                    {
                        Alert(AppResources.Language_PhoneNumbersNotNull, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        return;
                    }

                    if (StringHelper.IsNullOrEmpty(Password))
                    {
                        Alert(AppResources.Language_PwdNotNull, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        return;
                    }
                    if (StringHelper.IsNullOrEmpty(ConfirmPassword))
                    {
                        Alert(AppResources.Language_InputAgainPwdNotNull, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        return;
                    }
                    if (!Password.Equals(ConfirmPassword))
                    {
                        Alert(AppResources.Language_TwoPwdInputInconsistency, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        return;
                    }
                    if (Password.Length < 6)
                    {
                        Alert(AppResources.Language_PleaseEnterA616BitPassword, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        return;
                    }
                    RegexStr = "^[\\w\\S]+$";
                    if (!Regex.IsMatch(Password, RegexStr))
                    {
                        Alert(AppResources.Language_PleaseEnterANumberOrLetter, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        return;
                    }
                    // ButtonVisible1 is true only in email mode, set by BackgroundColor2. Here the
                    // mode decides the path, and input that does not look like an email address is
                    // refused in that mode.
                    if (ButtonVisible1 == true)
                    {
                        if(ValidateHelper.IsEmail(PhoneNumber))
                        {
                            await Email1(PhoneNumber);
                        }
                        else
                        {
                            Alert(AppResources.Language_PleaseEnterTheCorrectEmailNumber, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                            return;
                        }
                    }
                    else
                    {
                        // Same digits-only and 11-digit rules for dial code 86 as in
                        // RegisterCommand, so a number accepted here also passes there.
                        RegexStr = "^[0-9]*$";
                        if (!Regex.IsMatch(PhoneNumber, RegexStr))
                        {
                            Alert(AppResources.Language_PleaseEnterTheCorrectMobilePhoneNumber, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                            return;
                        }

                        if (UserSession.RegionNumber == "86" && PhoneNumber.Length != 11)
                        {
                            Alert(AppResources.Language_zxc, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                            return;
                        }
                        await Phone1(PhoneNumber);
                    }

                }));
            }
        }

        /// <summary>
        /// Sends "Register" with the account and both passwords so the server can send a code. A
        /// reply message that is not an ApiResult counts as success and starts the resend
        /// countdown. An ApiResult carries an error code instead.
        /// </summary>
        public async Task Phone1(string PhoneNumber)
        {
            bool IsEmail = ValidateHelper.IsEmail(PhoneNumber);
            IsVerificationIng = false;
            var model = new
            {
                Phone = !IsEmail ? UserSession.RegionNumber + "_" + PhoneNumber : "",
                Email = IsEmail ? PhoneNumber : "",
                Password = Password,
                ConfirmPassword = ConfirmPassword,
            };

            // Setting bVerification stops any countdown still running at its next tick. Clearing
            // VerificationCode keeps an old code from being submitted with the new request.
            bVerification = true;
            VerificationCode = string.Empty;

            // Paired with End at the bottom, which runs after every path, including a caught
            // exception.
            Begin(AppResources.Language_SendInThe, 15);
            ServiceResponse response = await BusinessService.Request("Register", model);
            ApiResult apiResult = null;
            var result = new Dictionary<string, string>();
            try
            {
                if (response.Exception == null)
                {
                    var message = response.Message;
                    // The reply message is read as the new user's id. PhoneCodeAsync or EmailCode
                    // later sends it back with the code.
                    UserId = ConvertHelper.ObjToInt(message);
                    apiResult = response.Message as ApiResult;

                    if (apiResult == null)
                    {
                        IsVerification = true;
                        bVerification = false;

                        // Trace: the first tick comes after one second and shows 60. Each tick
                        // shows the current value and then decrements it, so the label counts 60
                        // down to 2. On the tick that takes 1 to 0, the get-code text returns,
                        // about 60 seconds after the start.
                        int timer = 60;
                        isEnd = true;

                        // Returning false from the callback stops the timer, and returning true
                        // schedules the next tick one second later.
                        Device.StartTimer(TimeSpan.FromSeconds(1.0), () =>
                        {
                            VerificationTip = AppResources.Language_Wait + timer + AppResources.Language_Seconds;
                            //设置时间等于0后跳出
                            if (--timer <= 0 || bVerification)
                            {
                                VerificationTip = AppResources.Language_GetCode;
                                isEnd = false;

                                IsVerificationIng = true;
                                return false;
                            }
                            return true;
                        });
                    }
                    else
                    {
                        // Error code 1024 and 1020 each get their own alert. Any other error code
                        // shows no message.
                        if (apiResult.errcode == "1024")
                        {
                            Alert(AppResources.Language_YZMFSSB, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        }
                        if (apiResult.errcode == "1020")
                        {
                            Alert(AppResources.Language_TelephoneRegistered, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        }

                    }
                
                }


            }
            catch (Exception ex)
            {
            }

            // When no countdown was started (a failed call, an error reply, or an exception), the
            // button is re-enabled here. Otherwise, the timer callback re-enables it when it ends.
            if (!isEnd)
            {
                IsVerificationIng = true;
            }
            End();

        }
        /// <summary>
        /// Email sign-up has no code step. A successful "Register" reply stores the address and
        /// password in UserSession and logs in at once.
        /// </summary>
        public async Task Email1(string PhoneNumber)
        {
            bool IsEmail = ValidateHelper.IsEmail(PhoneNumber);
            IsVerificationIng = false;
            var model = new
            {
                Phone = !IsEmail ? UserSession.RegionNumber + "_" + PhoneNumber : "",
                Email = IsEmail ? PhoneNumber : "",
                Password = Password,
                ConfirmPassword = ConfirmPassword,
            };

            bVerification = true;
            VerificationCode = string.Empty;

            Begin(AppResources.Language_SendInThe, 15);
            ServiceResponse response = await BusinessService.Request("Register", model);
            ApiResult apiResult = null;
            var result = new Dictionary<string, string>();
            try
            {
                if (response.Exception == null)
                {
                    var message = response.Message;
                    UserId = ConvertHelper.ObjToInt(message);
                    // Same success test as Phone1: any reply message that is not an ApiResult
                    // counts as success.
                    apiResult = response.Message as ApiResult;

                    if (apiResult == null)
                    {
                        UserSession.userAccount = PhoneNumber;
                        UserSession.userPwd = Password;
                        Login();
                        LoginPage loginPage = new LoginPage();
                        Toast(AppResources.Language_RegisteredSuccessfully);
                    }
                    else
                    {
                        // Error codes 1024, 1020 and 1016 each map to a local message. Other codes
                        // show nothing.
                        if (apiResult.errcode == "1024")
                        {
                            Alert(AppResources.Language_YZMFSSB, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        }
                        if (apiResult.errcode == "1020")
                        {
                            Alert(AppResources.Language_TelephoneRegistered, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        }
                        if (apiResult.errcode == "1016")
                        {
                            Alert(AppResources.Language_EmailIsExist, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        }
                    }
                }
              
            }
            catch (Exception ex)
            {

                // Only the exception path restores IsVerificationIng in this method.
                IsVerificationIng = true;

            }

            End();

        }
        #endregion

        #region ===属 性===
        /// <summary>
        /// Colours of the two mode tabs. The selected tab gets "#59aa8b" and the other gets
        /// "#6fd4ae"; BackgroundColor1 and BackgroundColor2 swap them.
        /// </summary>
        private string _color1 = "#59aa8b";
        public string color1 { get { return _color1; } set { this.Set(ref this._color1, value); } }
        private string _color2 = "#6fd4ae";
        public string color2 { get { return _color2; } set { this.Set(ref this._color2, value); } }
        private bool _IsVisible = true;
        public bool IsVisible { get { return _IsVisible; } set { this.Set(ref this._IsVisible, value); } }
        /// <summary>
        /// Placeholder of the shared account input, switched between the phone and email prompts by
        /// the mode commands.
        /// </summary>
        private string _Phone = AppResources.Language_EnterYourPhoneNumber;
        public string Phone { get { return _Phone; } set { this.Set(ref this._Phone, value); } }

        private bool _ButtonVisible = true;
        public bool ButtonVisible { get { return _ButtonVisible; } set { this.Set(ref this._ButtonVisible, value); } }
        /// <summary>
        /// True only in email mode. VerificationCommand branches on it.
        /// </summary>
        private bool _ButtonVisible1 = false;
        public bool ButtonVisible1 { get { return _ButtonVisible1; } set { this.Set(ref this._ButtonVisible1, value); } }
        private bool _isv = true;
        public bool isv { get { return _isv; } set { this.Set(ref this._isv, value); } }
        private RelayCommand _BackgroundColor1;
        private RelayCommand _BackgroundColor2;
        private RelayCommand _KuangGou;
        private RelayCommand _Return;
        private RelayCommand _Region;
        private RelayCommand _UserAgreement;
        private RelayCommand _Disclaimer;
        #endregion
        #region ===方法===
        /// <summary>
        /// Switches to phone mode. It clears the account and both passwords so that text typed in
        /// email mode is not checked against the phone rules.
        /// </summary>
        public RelayCommand BackgroundColor1
        {
            get
            {
                return _BackgroundColor1 ?? (_BackgroundColor1 = new RelayCommand(async () =>
                {
                    color1 = "#59aa8b";
                    color2 = "#6fd4ae";
                    IsVisible = true;
                     Phone = AppResources.Language_EnterYourPhoneNumber;
                    ButtonVisible = true;
                    ButtonVisible1 = false;
                    PhoneNumber = "";
                    Password = "";
                    ConfirmPassword = "";
                    isv = true;
                }));
            }
        }
        /// <summary>
        /// Switches to email mode with the same clearing of inputs, and sets ButtonVisible1 so
        /// VerificationCommand takes the Email1 path.
        /// </summary>
        public RelayCommand BackgroundColor2
        {
            get
            {
                return _BackgroundColor2 ?? (_BackgroundColor2 = new RelayCommand(async () =>
                {
                    color2 = "#59aa8b";
                    color1 = "#6fd4ae";
                    IsVisible = false;
                    Phone = AppResources.Language_PleaseEnterEmailAddress;
                    ButtonVisible1 = true;
                     ButtonVisible = false;
                    PhoneNumber = "";
                    Password = "";
                    ConfirmPassword = "";
                    isv = false;
                }));
            }
        }
        private string _kuang = "kuang";
        public string kuang { get { return _kuang; } set { this.Set(ref this._kuang, value); } }
        /// <summary>
        /// Tracks which value kuang shows: true while kuang is "kuang", false while it is "gou".
        /// </summary>
        public bool kuangbool = true;
        /// <summary>
        /// Flips kuang between "kuang" and "gou" on each tap, keeping kuangbool in step.
        /// </summary>
        public RelayCommand KuangGou
        {
            get
            {
                return _KuangGou ?? (_KuangGou = new RelayCommand(async () =>
                {
                    if (kuangbool == true)
                    {
                        kuang = "gou";
                        kuangbool = false;
                    }
                    else
                    {
                        kuang = "kuang";
                        kuangbool = true;
                    }

                }));
            }
        }
        /// <summary>
        /// Pushes a new LoginPage onto the navigation stack instead of popping the current page.
        /// </summary>
        public RelayCommand Return
        {
            get
            {
                return _Return ?? (_Return = new RelayCommand(async () =>
                {
                    LoginPage loginPage = new LoginPage();
                    await App.Navigation.PushAsync(loginPage);
                }));
            }
        }
        /// <summary>
        /// Opens the region list. In this class, Region1 is rebuilt only when InitData runs again.
        /// </summary>
        public RelayCommand Region
        {
            get
            {
                return _Region ?? (_Region = new RelayCommand(async () =>
                {
                    await App.Navigation.PushAsync(new RegionPage());
                }));
            }
        }
        public RelayCommand UserAgreement
        {
            get
            {
                return _UserAgreement ?? (_UserAgreement = new RelayCommand(async () =>
                {
                    await App.Navigation.PushAsync(new UserAgreementPage());
                }));
            }
        }
        public RelayCommand Disclaimer
        {
            get
            {
                return _Disclaimer ?? (_Disclaimer = new RelayCommand(async () =>
                {
                    await App.Navigation.PushAsync(new DisclaimerPage());
                }));
            }
        }
        #endregion
        #region ===其他===
        private string _passWord;
        /// <summary>
        /// Password used by Login, kept apart from Password. Login fills it from
        /// UserSession.userPwd when both saved credentials are present.
        /// </summary>
        public string PassWord
        {
            get { return _passWord; }
            set { this.Set(ref this._passWord, value); }
        }

        /// <summary>
        /// Login name sent for the token: the address as typed, or the dial code, an underscore and
        /// the number, e.g. "86_13800000000".
        /// </summary>
        string user;
        /// <summary>
        /// Queues the whole login on the main thread with BeginInvokeOnMainThread. The returned
        /// Task completes once the work is queued, so callers cannot await the login itself.
        /// </summary>
        async Task Login()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Telemetry context. Each step adds its own key, so an error report from
                // TrackError shows how far the login got. The dictionary is fresh on each run, so
                // each key is added once.
                var properties = new Dictionary<string, string>
                    {
                        { "Class", nameof(ViewModel.LoginViewModel) },
                        { "Command", nameof(Login) }
                    };
                try
                {

                    // Saved credentials replace the fields only when both account and password are
                    // present.
                    if (!StringHelper.IsNullOrEmpty(UserSession.userAccount) && !StringHelper.IsNullOrEmpty(UserSession.userPwd))
                    {
                        PassWord = UserSession.userPwd;
                        PhoneNumber = UserSession.userAccount;
                    }
                    properties.Add("PhoneNumber", PhoneNumber);
                    if (StringHelper.IsNullOrEmpty(PhoneNumber))
                    {
                        Alert(AppResources.Language_PhoneNumbersNotNull, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        return;
                    }
                    // Same length and pattern rules as the registration checks, applied to
                    // PassWord.
                    if (PassWord.Length<6)
                    {
                        Alert(AppResources.Language_PleaseEnterA616BitPassword, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        return;
                    }
                    RegexStr = "^[\\w\\S]+$";
                    if (!Regex.IsMatch(PassWord, RegexStr))
                    {
                        Alert(AppResources.Language_PleaseEnterANumberOrLetter, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                        return;
                    }

                    UserDialogs.Instance.ShowLoading(AppResources.Language_Logins);
                    properties.Add("Command1", nameof(LoginAndInitServerTokenAsync));
                    if (ValidateHelper.IsEmail(PhoneNumber))
                    {
                        user = PhoneNumber;
                    }
                    else
                    {
                        user = UserSession.RegionNumber + "_" + PhoneNumber;
                    }
                    // Item1 tells whether the token call succeeded. Item2 is the access token on
                    // success, or the error text on failure.
                    var result = await LoginAndInitServerTokenAsync(user, PassWord);
                    if (result.Item1)
                    {
                        // Sets the server-side language to the device UI language's two-letter
                        // code, such as "en". It is awaited before the profile request starts.
                        await Task.Run(async () =>
                        {
                            var model1 = new
                            {
                                Lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName
                            };
                            properties.Add("Request1", "SetUserLang");
                            //设置服务端的语言
                            await BusinessService.Request("SetUserLang", model1);
                        }
                        );

                        properties.Add("Request2", "GetUserInfo");
                        var response = await BusinessService.Request("GetUserInfo");
                        if (response.Exception == null)
                        {
                            properties.Add("UserInfoViewModel", response.Message.ToString());
                            UserInfoViewModel userInfo = response.Message as UserInfoViewModel;
                            // The profile steps run only when the reply converts to a
                            // UserInfoViewModel. Otherwise, no session fields are set and no alert
                            // is shown.
                            if (StringHelper.IsNotNullOrEmpty(userInfo))
                            {
                                if (StringHelper.IsNullOrEmpty(BaseDB.devList))
                                {
                                    BaseDB.devList = new List<reDevsApiModel>();
                                }

                                // The cached device list is replaced only when the reply carries
                                // devices. Otherwise the old list stays, and only the merge and
                                // house refresh messages go out.
                                if (StringHelper.IsNotNullOrEmpty(userInfo.devs))
                                {
                                    BaseDB.devList.Clear();
                                    BaseDB.devList.AddRange(userInfo.devs);
                                    MessagingService.Current.SendMessage("RefreshDevList");
                                }
                                MessagingService.Current.SendMessage("RefreshMergeList", true);
                                MessagingService.Current.SendMessage("RefreshHouseList");

                                Login loginUser = new UserInfo().GetLoginInfo();
                                // The stored login record is built from the token and the fetched
                                // profile, with AutoLogin set.
                                loginUser = new Login
                                {
                                    AccessToken = result.Item2,
                                    phonenumber = userInfo.phonenumber,
                                    email = userInfo.email,
                                    username = userInfo.username,
                                    id = userInfo.id,
                                    AutoLogin = true,
                                    avatarurl = userInfo.avatarurl,
                                    udid = userInfo.udid,
                                    nickname = userInfo.nickname,
                                };

                                loginUser.AutoLogin = true;
                                //可用于判断用户是否登录过
                                App.LoginStats = true;
                                // Session fields are filled only when SetLoginInfo stores the
                                // record and result is non-empty. If the store fails, the user
                                // gets the login-failed alert instead.
                                properties.Add("SetLoginInfo", "ok");
                                //保存登录信息
                                if (new UserInfo().SetLoginInfo(loginUser) && StringHelper.IsNotNullOrEmpty(result))
                                {
                                    if (StringHelper.IsNotNullOrEmpty(loginUser))
                                    {
                                        UserSession.AccessToken = loginUser.AccessToken;
                                        UserSession.phonenumber = loginUser.phonenumber;
                                        UserSession.id = ConvertHelper.ObjToStr(loginUser.id);
                                    }

                                    UserSession.udid = userInfo.udid;
                                    UserSession.AccessToken = result.Item2;
                                    UserSession.phonenumber = userInfo.phonenumber;
                                    UserSession.username = userInfo.username;
                                    UserSession.nickname = ConvertHelper.ObjToStr(userInfo.nickname);
                                    UserSession.email = userInfo.email;
                                    UserSession.pwd1 = PassWord;

                                    // Publishes the saved record under "Login" before navigating,
                                    // so subscribers see the new session first.
                                    MessagingService.Current.SendMessage<Login>("Login", loginUser);
                                    // If the main page is not a NavigationPage, the method stops
                                    // here with the session already filled. The finally block
                                    // still hides the loading dialog.
                                    var navigationPage = Application.Current?.MainPage as NavigationPage;
                                    if (navigationPage == null)
                                    {
                                        return;
                                    }

                                    //界面跳转
                                    if (navigationPage.RootPage is HomeTabbedPage)
                                    {
                                        // When the home tabs are the root, the first tab is
                                        // selected, so the user lands there after the pop below.
                                        var tabbedPage = (MultiPage<Xamarin.Forms.Page>)(navigationPage.RootPage as HomeTabbedPage);
                                        tabbedPage.CurrentPage = tabbedPage.Children[0];
                                    }
                        // A registration page on top is popped back to the root page.
                        if (navigationPage.CurrentPage is RegisterPage1)
                        {
                            await (navigationPage.CurrentPage as RegisterPage1).Navigation.PopToRootAsync();
                        }
                               
                                    UserDialogs.Instance.HideLoading();
                                    return;
                                }
                                Alert(AppResources.Language_LoginFailed, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                            }
                        }
                    }
                    else
                    {
                  


                        // On failure, Item2 holds the server or exception text. Two known
                        // connection-failure messages are matched exactly and replaced by the
                        // localized network alert; any other text is shown as it is.
                        if (result.Item2 == "Unable to resolve host \"api.host.example\": No address associated with hostname")
                        {
                            Alert(AppResources.Language_NetworkExceptionPleaseTryAgainLater, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                       
                            return;
                        }
                        if(result.Item2== "似乎已断开与互联网的连接。")
                        {
                            Alert(AppResources.Language_NetworkExceptionPleaseTryAgainLater, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                         
                            return;
                        }
                        Alert(result.Item2, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                  
                    }
                }
                catch (Exception ex)
                {
                    // The error is reported with the collected properties. Because the finally
                    // block also hides the loading dialog, it is hidden twice on this path.
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties);
                    UserDialogs.Instance.HideLoading();
                }
                finally
                {
                    UserDialogs.Instance.HideLoading();
                }
            });

            
        }


        /// <summary>
        /// 获取登录token
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public async Task<Tuple<bool, string>> LoginAndInitServerTokenAsync(string userid, string password)
        {
            // Requests an access token with the OAuth 2.0 password grant, as a form post to
            // ApiSettings.Current.LoginTokenUrl. Every outcome becomes a tuple instead of an
            // exception: (true, token) on success, (false, text) on failure.
            using (var httpClient = new HttpClient())
            {
                string AccessToken = string.Empty;
                try
                {
                    httpClient.Timeout = TimeSpan.FromMinutes(30);
                    // Fixed key header sent with every token request, along with a request for a
                    // JSON reply.
                    httpClient.DefaultRequestHeaders.Add("X-Mashape-Key", "YOUR_MASHAPE_KEY");
                    httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
                    var content = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("grant_type", "password"),
                        new KeyValuePair<string, string>("username", userid),
                        new KeyValuePair<string, string>("password", password)
                    });
                     // The 8000 ms token cancels the post after 8 seconds, long before the
                     // 30-minute client timeout. A slow server therefore ends in
                     // TaskCanceledException, and its message is returned.
                     var TimeoutToken = new CancellationTokenSource(8 * 1000);
                    var responses = await httpClient.PostAsync(ApiSettings.Current.LoginTokenUrl, content, TimeoutToken.Token);
                    var resultString = await responses.Content.ReadAsStringAsync();
                    reToken reToken1 = JsonConvert.DeserializeObject<reToken>(resultString);
                    // Two error codes get local texts: "1065" becomes the wrong-name-or-password
                    // message and "1062" the not-registered message, e.g. (false,
                    // Language_TheUserIsNotRegistered). Other codes keep the server's
                    // error_description.
                    if (reToken1.error != null)
                    {
                        if (reToken1.error == "1065")
                        {
                            reToken1.error_description = AppResources.Language_UserNameAndPwdError;
                        }
                        if (reToken1.error == "1062")
                        {
                            reToken1.error_description = AppResources.Language_TheUserIsNotRegistered;
                        }
                    }
                    // A reply without an error counts as success. The whole token reply is stored
                    // through ApiTokenSettings.UpdateApiToken before the access token is returned.
                    if (reToken1.error == null)
                    {
                        AccessToken = reToken1.access_token;
                        ApiTokenSettings.UpdateApiToken(reToken1);
                        return new Tuple<bool, string>(true, AccessToken);
                    }
                    else
                    {
                       
                        return new Tuple<bool, string>(false, reToken1.error_description);
                    }

                }
                catch (TaskCanceledException ex)
                {
                    
                    // Cancellation from the 8-second token lands here. Its message becomes Item2,
                    // which Login shows unless it matches one of the known network texts.
                    return new Tuple<bool, string>(false, ex.Message);
                }
                catch (Exception ex)
                {
                  
                    // Any other failure, such as a network or JSON error, is also returned as
                    // (false, message), so Login's own catch does not see it.
                    return new Tuple<bool, string>(false, ex.Message);
                }
            }
        }
        #endregion
    }


}
