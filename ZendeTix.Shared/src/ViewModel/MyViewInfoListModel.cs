/*
 * Shows the signed-in user's nickname, phone, avatar URL and email, first from the cached
 * UserSession and then from the "GetUserInfo" request. Fetched values are written back to both
 * UserSession and the bound properties. Logout asks for confirmation, then stores AutoLogin as
 * false and deletes the stored login, clears the local database and session, and sends a "Logout"
 * message. It then pushes the login page when the profile list page is on top, and closes App._ws.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using FormsToolkit;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    public class MyViewInfoListModel : ViewModelBase
    {
        #region 属性和字段
        string _email;
        string _PhoneNumber;
        string _name;
        string _avatarurl;
        RelayCommand _logoutCommand;

        public string email
        {
            get { return _email; }
            set { Set(ref _email, value); }
        }

        /// <summary>
        /// 电话号码
        /// </summary>
        public string PhoneNumber
        {
            get { return _PhoneNumber; }
            set { Set(ref _PhoneNumber, value); }
        }

        public string Name
        {
            get { return _name; }
            set { Set(ref _name, value); }
        }

        /// <summary>
        /// 头像URL
        /// </summary>
        public string Avatarurl
        {
            get { return _avatarurl; }
            set { Set(ref _avatarurl, value); }
        }
        #endregion

        /// <summary>
        /// Copies cached session values so the page has content before any refresh.
        /// </summary>
        public MyViewInfoListModel()
        {
            Name = UserSession.nickname;
            PhoneNumber = UserSession.phonenumber;
            Avatarurl = UserSession.avatarurl;
            email = UserSession.email;
        }

        #region command

        /// <summary>
        /// Rereads UserSession first so changes saved elsewhere, such as a nickname set by
        /// NickNameModel, appear even if the request below fails.
        /// </summary>
        public async Task ExecuteRefreshCommandAsync()
        {
            Name = UserSession.nickname;
            PhoneNumber = UserSession.phonenumber;
            Avatarurl = UserSession.avatarurl;
            email = UserSession.email;

            // Context attached to any crash report. The raw GetUserInfo text is added once
            // received, so a later failure is reported with it.
            Dictionary<string, string> properties = new Dictionary<string, string>(){
                {"Class","MyViewInfoListModel"},
		                {"Command","ExecuteRefreshCommandAsync"}
		            };

            try
            {
                //获取用户信息
                var response = await ZendeTix.Shared.Business.BusinessService.Request("GetUserInfo");
                if (response.Exception == null)
                {
                    // A null Message throws here. The catch below reports it and the properties
                    // keep their session values.
                    properties.Add("GetUserInfo", response.Message.ToString());

                    // A message of any other type casts to null, and then nothing is updated.
                    var loginResponse = response.Message as UserInfoViewModel;
                    if (loginResponse.IsNotNullOrEmpty())
                    {
                        var nickname = loginResponse.nickname;
                        UserSession.nickname = nickname;
                        Name = nickname;

                        var phone = loginResponse.phonenumber;
                        UserSession.phonenumber = phone;
                        PhoneNumber = phone;

                        var avatarurl = loginResponse.avatarurl;
                        UserSession.avatarurl = avatarurl;
                        Avatarurl = avatarurl;

                        var email = loginResponse.email;
                        UserSession.email = email;
                        // this is needed because the local variable email shadows the property.
                        this.email = email;
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are reported to App Center with the collected properties and otherwise
                // swallowed.
                Crashes.TrackError(e, properties);
            }
        }

        public RelayCommand LogoutCommand => _logoutCommand ?? (_logoutCommand = new RelayCommand(() =>
        {
            if (IsBusy)
                return;
            IsBusy = true;
            ConfirmConfig confirmconfig = new ConfirmConfig { Message = AppResources.Language_ConfirmLogout, Title = AppResources.Language_AppName, OkText = AppResources.Language_Confirm, CancelText = AppResources.Language_Cancel, OnAction = (confirm) =>
            {
                IsBusy = false;

                if (confirm)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        //退出登录
                        var loginService = new UserInfo();
                        var loginInfo = loginService.GetLoginInfo();

                        //设置自动登录为false
                        if (loginInfo.IsNotNullOrEmpty())
                        {
                            loginInfo.AutoLogin = false;
                            loginService.SetLoginInfo(loginInfo);
                            loginService.Delete();
                        }

                        //清空所有数据
                        ZendeTix.Shared.DB.BaseDB.ClearData();
                        UserSession.Clear();
                        MessagingService.Current.SendMessage("Logout");

                        var nav = App.Current?.MainPage as NavigationPage;
                        // When MainPage is not a NavigationPage, this returns before
                        // App._ws.Close() runs.
                        if (nav == null)
                            return;

                        // The login page is pushed only when MyInfoListPage is the current page.
                        // In every other NavigationPage case the socket is still closed.
                        if (nav.CurrentPage is MyInfoListPage)
                        {
                            await (nav.CurrentPage as MyInfoListPage).Navigation.PushAsync(new LoginPage());
                        }
                        App._ws.Close();
                    });
                }
            } };
            UserDialogs.Instance.Confirm(confirmconfig);
                })); 
        #endregion
    }
}
