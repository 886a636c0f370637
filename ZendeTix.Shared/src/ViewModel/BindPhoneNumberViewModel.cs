/*
 * Backs a phone-binding screen with two commands. VerificationCommand asks the server to send a
 * code to PhoneNumber and runs a 60-second countdown in VerificationTip. RegisterCommand sends the
 * number, the typed code and UserSession.id to confirm the binding. Both commands refuse an empty
 * input or an email address before any request is made. IsVerificationIng and IsVerification are
 * public flags, while the private bVerification flag lets a later send end the countdown and
 * re-enable sending. A successful bind writes the number into UserSession, sets the static
 * IsNewRegister flag and pops the page.
 */
using ZendeTix.Core.Foundation;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using System;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    /// <summary>
    /// 绑定手机号
    /// </summary>
    public class BindPhoneNumberViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so it is shared by every instance and outlives the popped page; this class only
        /// ever sets it to true, and only after a successful bind.
        /// </summary>
        public static bool IsNewRegister=false;

        public event EventHandler RegisterEvent;

        private string _phoneNumber;
        /// <summary>
        /// 手机号码
        /// </summary>
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set { Set(ref _phoneNumber, value); }
        }

        /// <summary>
        /// Starts as an empty string so the trimming getter has something to trim before the user
        /// types; because the getter trims, surrounding spaces are neither validated nor sent.
        /// </summary>
        private string _verificationCode = "";
        /// <summary>
        /// 验证码
        /// </summary>
        public string VerificationCode
        {
            get { return _verificationCode.Trim(); }
            set { Set(ref _verificationCode, value); }
        }

        /// <summary>
        /// False from the moment a code is requested until the send ends without a countdown or the
        /// countdown finishes, and set true again when binding starts.
        /// </summary>
        private bool _isVerificationIng = true;
        /// <summary>
        /// 验证码是否显示
        /// </summary>
        public bool IsVerificationIng
        {
            get { return _isVerificationIng; }
            set { Set(ref _isVerificationIng, value); }
        }


        string _verificationTip = AppResources.Language_VerificationCodeNotNull;
        public string VerificationTip
        {
            get { return _verificationTip; }
            set { Set(ref _verificationTip, value); }
        }

        /// <summary>
        /// Set to true at the start of every send and cleared only when the server accepts it, so a
        /// new send stops a running countdown at its next tick.
        /// </summary>
        private bool bVerification = false;

        /// <summary>
        /// Becomes true once the server has accepted a send, and false again after any binding
        /// request returns.
        /// </summary>
        private bool _isVerification = false;
        public bool IsVerification
        {
            get { return _isVerification; }
            set { Set(ref _isVerification, value); }
        }

        #region 绑定手机号
        RelayCommand _registerCommand;
        public RelayCommand RegisterCommand
        {
            get
            {
                return _registerCommand ?? (_registerCommand = new RelayCommand(async () =>
                {
                    // The checks run in order and stop at the first failure, so only one toast is
                    // shown: empty number, email address, empty code, then a code that ObjToInt
                    // converts to 0.
                    if (Core.Util.StringHelper.IsNullOrEmpty(PhoneNumber))
                    {
                        Toast(AppResources.Language_PhoneNumbersAndEmailNotNull);
                        return;
                    }
                    var isEmail = Core.Util.ValidateHelper.IsEmail(PhoneNumber);
                    if (isEmail)
                    {
                        Toast(AppResources.Language_PleaseDoNotEnterEmail);
                        return;
                    }

                    if (Core.Util.StringHelper.IsNullOrEmpty(VerificationCode))
                    {
                        Toast(AppResources.Language_VerificationCodeNotNull);
                        return;
                    }
                    if (Core.ConvertHelper.ObjToInt(VerificationCode) == 0)
                    {
                        Toast(AppResources.Language_CodeIllegal);
                        return;
                    }
                    try
                    {
                        // Re-enables sending and puts the tip text back to its initial message
                        // before the binding request is made.
                        IsVerificationIng = true;
                        VerificationTip = AppResources.Language_VerificationCodeNotNull;
                        var session = new
                        {
                            inputPhoneNumber = PhoneNumber,
                            code = VerificationCode,
                            id = UserSession.id
                        };
                        Begin(AppResources.Language_Binding);
                        var result = await BusinessService.Request("UserBindingVerifyCode", session);
                        var parameters = new System.Collections.Generic.Dictionary<string, string>();
                        IsVerification = false;
                        // A result with no exception and a Message that is not an ApiResult counts
                        // as success; an ApiResult carries the server's error text in errmsg.
                        if (result.Exception == null)
                        {
                            var msg = result.Message as Core.Service.ApiResult;
                            if (msg == null)
                            {
                                IsNewRegister = true;
                                Toast(AppResources.Language_BindingSuccess);
                                // The bound number is written into UserSession before PopAsync
                                // returns the user to the previous page.
                                UserSession.phonenumber = PhoneNumber;
                                await App.Navigation.PopAsync();
                            }
                            else
                            {
                                Toast(msg.errmsg);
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
                    }
                }));
            }
        }
        #endregion


        #region 发送验证码

        /// <summary>
        /// 发送验证码
        /// </summary>
        RelayCommand _verificationCommand;

        public RelayCommand VerificationCommand
        {
            get
            {
                return _verificationCommand ?? (_verificationCommand = new RelayCommand(async () =>
                {
                    if (Core.Util.StringHelper.IsNullOrEmpty(PhoneNumber))
                    {
                        Toast(AppResources.Language_PhoneNumbersNotNull);
                        return;
                    }
                    var isEmail = Core.Util.ValidateHelper.IsEmail(PhoneNumber);
                    if (isEmail)
                    {
                        Toast(AppResources.Language_PleaseDoNotEnterEmail);
                        return;
                    }
                    // Sending is disabled and any typed code is cleared before the request, so the
                    // field is empty for the newly sent code.
                    IsVerificationIng = false;
                    var inputPhoneNumber = new
                    {
                        inputPhoneNumber = PhoneNumber
                    }; bVerification = true;
                    VerificationCode = string.Empty;
                    Begin(AppResources.Language_SendInThe);
                    var result = await BusinessService.Request("UserBinding", inputPhoneNumber);
                    try
                    {
                        if (result.Exception == null)
                        {
                            var msg = result.Message as Core.Service.ApiResult;
                            if (msg == null)
                            {
                                IsVerification = true;
                                bVerification = false;
                                // Each tick puts the current count into VerificationTip and then
                                // decrements it: the first tick shows Language_Wait, 60 and
                                // Language_Seconds and leaves timer at 59. Returning false stops
                                // Device.StartTimer; this happens once timer reaches 0 or a new
                                // send has set bVerification, and sending is enabled again at that
                                // point.
                                int timer = 60;
                                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        VerificationTip = AppResources.Language_Wait + timer-- + AppResources.Language_Seconds;
                                    });
                                    if (timer <= 0 || bVerification)
                                    {
                                        IsVerificationIng = true;
                                        return false;
                                    }
                                    return true;
                                });
                            }
                            else
                            {
                                Toast(msg.errmsg);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // bVerification is cleared only when a countdown starts; without one the
                    // button is enabled again at once.
                    if (bVerification)
                    {
                        IsVerificationIng = true;
                    }
                    End();
                }));
            }
        }
        #endregion

    }
}
