/*
 * Backs the profile summary with the user's nickname, phone number and avatar URL, taken from the
 * static UserSession. The constructor copies the session values once. ExecuteRefreshCommandAsync
 * copies them again, then asks BusinessService for GetUserInfo and writes a returned nickname back
 * into both UserSession and Name.
 */
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Util;
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using System.Threading.Tasks;
using ZendeTix.Shared.Services;
using ZendeTix.Shared.Helpers;
using Newtonsoft.Json;
using ZendeTix.Shared.Model;
using ZendeTix.Core;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Business;
using Acr.UserDialogs;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Service;
using ZendeTix.Shared.Page;
using ZendeTix.Core.Config;

namespace ZendeTix.Shared.ViewModel
{
    public class MyViewModel : ViewModelBase
    {

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public MyViewModel()
        {
            // The phone number is cleared first and then overwritten from the session, so it ends
            // as the session value even when that is null.
            phonenumber = "";
            Name = UserSession.nickname;
            phonenumber = UserSession.phonenumber;
            Avatarurl = UserSession.avatarurl;

        }
        public async Task ExecuteRefreshCommandAsync()
        {
            Name = UserSession.nickname;
            phonenumber = UserSession.phonenumber;
            Avatarurl = UserSession.avatarurl;
            var properties = new Dictionary<string, string> { { "Class", "    MyViewModel" }, { "Command", "ExecuteRefreshCommandAsync" } };
            try
            {
                ServiceResponse response = await BusinessService.Request("GetUserInfo");
               
                // Only the nickname is taken from the response; when the request reports an
                // exception or returns no profile, the values copied above stay as they are.
                if (response.Exception == null)
                {
                    properties.Add("GetUserInfo", response.Message.ToString());

                    var userinfo = response.Message as UserInfoViewModel;

                    if (StringHelper.IsNotNullOrEmpty<UserInfoViewModel>(userinfo))
                    {             
                        var n = userinfo.nickname;
                        UserSession.nickname = n;
                        Name = n;

                    }
                }


            }
            catch (Exception ex)
            {
                // Failures are only reported to App Center, and the displayed values keep what was
                // copied from the session.
                Crashes.TrackError(ex, properties);
            }


        }

        #endregion

        #region 属性字段
        private string _name;
        public string Name { get { return _name; } set { Set<string>(ref this._name, value); } }

        private string _phonenumber = "";
        public string phonenumber
        {
            get { return _phonenumber; }
            set { Set<string>(ref this._phonenumber, value); }
        }

        private string _avatarurl;
        public string Avatarurl
        {
            get { return _avatarurl; }
            set { Set<string>(ref this._avatarurl, value); }
        }

        #endregion
    }
}
