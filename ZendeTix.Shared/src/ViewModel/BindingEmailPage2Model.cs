/*
 * Second page of email binding: validates the entered address, asks the user to confirm it, then
 * requests a verification code with UserBinding. On success the address is kept in
 * UserSession.inputEmail, which BindingEmailPage3Model sends together with the code, and the code
 * entry page is pushed.
 */
using Acr.UserDialogs;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using System;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    public class BindingEmailPage2Model : ViewModelBase
    {
        private string _Email;
        public BindingEmailPage2Model()
        {

        }
        public string Email
        {
            get { return _Email; }
            set
            {
                Set(ref _Email, value);
            }
        }

        RelayCommand _NextStepCommand;
        public RelayCommand NextStepCommand => _NextStepCommand ??
            (_NextStepCommand = new RelayCommand(async () =>
            {
                // Empty input is checked before format, so each case shows its own message.
                if (StringHelper.IsNullOrEmpty(Email))
                {
                    Toast(AppResources.Language_MailboxCannotBeEmpty);
                    return;
                }
                if (!ValidateHelper.IsEmail(Email))
                {
                    Toast(AppResources.Language_PleaseEnterTheCorrectEmailNumber);
                    return;
                }


                // The request runs only from the dialog callback; cancelling sends nothing.
                ConfirmConfig confirmConfig = new ConfirmConfig()
                {
                    Title = AppResources.Language_WeWillSendCode,
                    Message = AppResources.Language_ConfirmEmail + Email,
                    OkText = AppResources.Language_Confirm,
                    CancelText = AppResources.Language_Cancel,
                    OnAction = (c) =>
                    {
                        // Cleared for both buttons, before the choice is checked.
                        IsBusy = false;

                        if (c == true)
                        {
                            // Posted to the main thread, where the request, toast and page push
                            // run.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                var mBinding = new { Email = Email };

                                Begin1(AppResources.Language_SendInThe, 0.5);
                                ServiceResponse serviceResponse = await BusinessService.Request("UserBinding", mBinding);

                                try
                                {
                                    if (serviceResponse.Exception == null)
                                    {
                                        ApiResult ApiResult = serviceResponse.Message as ApiResult;
                                        // A null ApiResult means the server accepted the request;
                                        // otherwise its errmsg is shown as a toast and the page
                                        // stays.
                                        if (ApiResult == null)
                                        {

                                            // Must be set before BindingEmailPage3 opens, since
                                            // its save command reads the email from here.
                                            UserSession.inputEmail = this.Email;

                                            BindingEmailPage3 bindingEmailPage3 = new BindingEmailPage3();
                                            await App.Navigation.PushAsync(bindingEmailPage3);

                                            End();
                                        }
                                        else
                                        {
                                            Toast(ApiResult.errmsg);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                }


                            });
                        }
                    }
                };
                UserDialogs.Instance.Confirm(confirmConfig);

            }));

    }
}
