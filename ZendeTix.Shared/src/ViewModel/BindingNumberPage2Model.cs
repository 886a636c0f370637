/*
 * Second page of phone binding: shows the dialing region, validates the number, and after the user
 * confirms, requests a code through UserBinding. The number sent is the region number and the
 * typed number joined by an underscore; on success that combined value is kept in
 * UserSession.inputPhoneNumber and BindingNumberPage3 is pushed. The Region command opens a region
 * picker page.
 */
using Acr.UserDialogs;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using System;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    public class BindingNumberPage2Model : ViewModelBase
    {
        private string _Region1;
        private string _phoneNumber;
        public BindingNumberPage2Model()
        {

        }
 
        public  string Region1
        {
            get { return _Region1; }
            set
            {
                Set(ref _Region1, value);
            }
        }
        //初始化地区
        public void  InitData()
        {
            // Falls back to the localized China region with number "86" only when both session
            // values are null, and writes that default into UserSession; either way Region1
            // becomes name, full-width bracket, plus sign and number, for example "China（+86）".
            if (UserSession.RegionName==null&& UserSession.RegionNumber == null)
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

        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                Set(ref _phoneNumber, value);
            }
        }

        RelayCommand _NextStepCommand;
        public RelayCommand NextStepCommand => _NextStepCommand ??
            (_NextStepCommand = new RelayCommand(async () =>
            {
                if (StringHelper.IsNullOrEmpty(PhoneNumber))
                {
                    Toast(AppResources.Language_PhoneNumbersNotNull);
                    return;
                }
                // Input that passes the email check is refused, since this page takes only phone
                // numbers.
                if (ValidateHelper.IsEmail(PhoneNumber))
                {
                    Toast(AppResources.Language_PleaseDoNotEnterEmail);
                    return;
                }

                // Region 86 and number 5551234 give "86_5551234", which is shown in the dialog and
                // sent to the server.
                bangding(UserSession.RegionNumber + "_" + this.PhoneNumber);
            }));
        /// <summary>
        /// Shows a confirm dialog with the combined number; cancelling sends nothing, and
        /// confirming posts the UserBinding request to the main thread.
        /// </summary>
        public void bangding(string PhoneNumber)
        {

            ConfirmConfig confirmConfig = new ConfirmConfig()
            {
                Title = AppResources.Language_WeWillSendCode,
                Message = AppResources.Language_ConfirmPhoneNumber + PhoneNumber,
                OkText = AppResources.Language_Confirm,
                CancelText = AppResources.Language_Cancel,
                OnAction = (c) =>
                {
                    // Reset for either answer, before the choice is looked at.
                    IsBusy = false;


                    if (c == true)
                    {
                        //验证码
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            var mBinding = new { PhoneNumber = PhoneNumber };

                            Begin(AppResources.Language_SendInThe);
                            ServiceResponse serviceResponse = await BusinessService.Request("UserBinding", mBinding);
                            try
                            {
                                if (serviceResponse.Exception == null)
                                {
                                    ApiResult ApiResult = serviceResponse.Message as ApiResult;
                                    // A null ApiResult means the code was sent.
                                    if (ApiResult == null)
                                    {
                                        // Keeps the combined region_number value, such as
                                        // "86_5551234", in the session.
                                        UserSession.inputPhoneNumber = PhoneNumber;

                                        BindingNumberPage3 BindingNumberPage3 = new BindingNumberPage3();
                                        await App.Navigation.PushAsync(BindingNumberPage3);
                                        End();
                                    }
                                    else
                                    {
                                        // Codes 1024 and 1020 each get their own alert; other
                                        // error codes only call End.
                                        if (ApiResult.errcode=="1024")
                                        {
                                            Alert(AppResources.Language_YZMFSSB, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                                        }

                                        if (ApiResult.errcode == "1020")
                                        {
                                            Alert(AppResources.Language_TelephoneRegistered, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
                                        }
                                        End();
                                    }
                                }
                                else
                                {
                                    // End runs before the alert here, while on the success path it
                                    // runs after the push.
                                    End();
                                    Alert(AppResources.Language_YZMFSSB, AppResources.Language_TheSystemPrompt, AppResources.Language_Confirm);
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
        }

        RelayCommand _Region;
        public RelayCommand Region => _Region ??
            (_Region = new RelayCommand(async () =>
            {
                // Only pushes RegionPage; calling InitData again reads whatever the session region
                // holds at that time.
                RegionPage RegionPage = new RegionPage();
                await App.Navigation.PushAsync(RegionPage);

            }));


    }
}
