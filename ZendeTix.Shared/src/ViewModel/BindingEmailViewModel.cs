/*
 * Binds an email on a single page: VerificationCommand requests a code through UserBinding and
 * starts a 60-second countdown, and RegisterCommand sends the address and the typed code to
 * UserBindingVerifyCode. The PhoneNumber property holds the email address in both commands and is
 * checked with IsEmail. IsVerificationIng enables or disables the send button, VerificationTip
 * carries the countdown text, and bVerification lets a new send stop a running countdown. On
 * success the address is written to UserSession.email and the page is popped.
 */
using Acr.UserDialogs;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Util;
using ZendeTix.Core.Service;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using System;
using Xamarin.Forms;
using FormsToolkit;
using ZendeTix.Shared.Services;
using System.Collections.Generic;
using ZendeTix.Core.Model;
using ZendeTix.Core;
using ZendeTix.Shared.DB;
using ZendeTix.Core.Helper;
using ZendeTix.Shared.Page;

namespace ZendeTix.Shared.ViewModel
{
    public class BindingEmailViewModel : ViewModelBase
    {
        public BindingEmailViewModel()
        {

        }

        /// <summary>
        /// Static, so it keeps its value after this view model is gone; this class only sets it to
        /// true.
        /// </summary>
        public static Boolean IsNewRegister = false;

        private string _phoneNumber;
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                Set(ref _phoneNumber, value);
            }
        }


        /// <summary>
        /// Starts as an empty string, so the trimming getter has a value on first read.
        /// </summary>
        private string _verificationCode = "";
        public string VerificationCode
        {
            // Returns the trimmed text, so " 1234 " is sent as "1234".
            get { return _verificationCode.Trim(); }
            set
            {
                Set(ref _verificationCode, value);
            }
        }
        /// <summary>
        /// true lets the user request a code; VerificationCommand sets it to false while a request
        /// or countdown runs.
        /// </summary>
        private Boolean _isVerificationIng = true;
        public Boolean IsVerificationIng
        {
            get { return _isVerificationIng; }
            set
            {
                Set(ref _isVerificationIng, value);
            }
        }
        /// <summary>
        /// Set true when a send starts and false once a countdown starts; a running countdown
        /// checks it each tick and stops when a later send sets it true.
        /// </summary>
        Boolean bVerification = false;

        private string _verificationTip = AppResources.Language_VerificationCodeNotNull;
        public string VerificationTip
        {
            get { return _verificationTip; }
            set
            {
                Set(ref _verificationTip, value);
            }
        }
        /// <summary>
        /// Set true after a code has been sent and false whenever a verify request is made.
        /// </summary>
        private Boolean _isVerification;
        public Boolean IsVerification
        {
            get { return _isVerification; }
            set
            {
                Set(ref _isVerification, value);
            }
        }

        RelayCommand _registerCommand;
        /// <summary>
        /// Only addresses that pass the format check are sent; the typed code is sent trimmed, even
        /// if empty.
        /// </summary>
        public RelayCommand RegisterCommand => _registerCommand ??
            (_registerCommand = new RelayCommand(async () =>
            {
                if (StringHelper.IsNullOrEmpty(PhoneNumber))
                {
                    Toast(AppResources.Language_MailboxCannotBeEmpty);
                    return;
                }
                if (!ValidateHelper.IsEmail(PhoneNumber))
                {
                    Toast(AppResources.Language_PleaseEnterTheCorrectEmailNumber);
                    return;
                }

                try
                {
                    // Re-enables sending and resets the tip text before verifying.
                    IsVerificationIng = true;
                    VerificationTip = AppResources.Language_VerificationCodeNotNull;
                    var mRegister = new { Email = PhoneNumber, Code = VerificationCode, UserId = UserSession.id };
                    
                    Begin(AppResources.Language_Binding);
                    ServiceResponse serviceResponse = await BusinessService.Request("UserBindingVerifyCode", mRegister);

                    Dictionary<string, string> UserPostsDic = new Dictionary<string, string>();

                    IsVerification = false;
                    if (serviceResponse.Exception == null)
                    {
                        ApiResult ApiResult = serviceResponse.Message as ApiResult;
                        // A null ApiResult means the code was accepted; errors show the server's
                        // errmsg and keep the page.
                        if (ApiResult == null)
                        {
                            IsNewRegister = true;
                            Toast(AppResources.Language_BindingSuccess);

                            UserSession.email = this.PhoneNumber;

                            await App.Navigation.PopAsync();
                        }
                        else
                        {
                            Toast(ApiResult.errmsg);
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

        RelayCommand _verificationCommand;
        public RelayCommand VerificationCommand => _verificationCommand ??
            (_verificationCommand = new RelayCommand(async () =>
            {
                if (StringHelper.IsNullOrEmpty(PhoneNumber))
                {
                    Toast(AppResources.Language_MailboxCannotBeEmpty);
                    return;
                }
                if (!ValidateHelper.IsEmail(PhoneNumber))
                {
                    Toast(AppResources.Language_PleaseEnterTheCorrectEmailNumber);
                    return;
                }

                // Disables the send button until the countdown ends or the request fails.
                IsVerificationIng = false;

                var mBinding = new { Email = PhoneNumber };

                bVerification = true;
                // Clears the code field for the new request.
                VerificationCode = string.Empty;
                Begin(AppResources.Language_SendInThe);
                ServiceResponse serviceResponse = await BusinessService.Request("UserBinding", mBinding);

                try
                {
                    if (serviceResponse.Exception == null)
                    {
                        ApiResult ApiResult = serviceResponse.Message as ApiResult;
                        if (ApiResult == null)
                        {
                            IsVerification = true;

                            bVerification = false;
                            // The tip is built from the Wait text, the remaining count and the
                            // Seconds text, counting down from 60 on successive ticks; when timer
                            // reaches 0 or a new send sets bVerification, the callback returns
                            // false, which stops Device.StartTimer, and sending is enabled again.
                            int timer = 60;
                            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    VerificationTip = AppResources.Language_Wait + timer.ToString() + AppResources.Language_Seconds;
                                    timer--;
                                });

                                if (timer <= 0 || bVerification == true)
                                {
                                    IsVerificationIng = true;
                                    return false;
                                }
                                else
                                {
                                    return true;
                                }
                            });
                        }
                        else
                        {

                            // Server-side refusals show errmsg; a failed call shows the generic
                            // send-failed message.
                            Toast(ApiResult.errmsg);
                        }
                    }
                    else
                    {
                        Toast(AppResources.Language_YZMFSSB);
                    }
                }
                catch (Exception ex)
                {
                }

                // bVerification is cleared only when a countdown starts; without one the button
                // is enabled again at once.
                if (bVerification)
                {
                    IsVerificationIng = true;
                }

                End();

            }));

    }
}
