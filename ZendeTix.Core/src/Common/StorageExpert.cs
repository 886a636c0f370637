/*
 * Saves, reads and removes a Login in the Xamarin.Auth AccountStore, as a single Account whose
 * string properties hold the login fields. Every method addresses the store under one service id,
 * accountName followed by ConvertHelper.ObjToStr of Constants.ServiceHostGroupName, so entries
 * saved under another environment are not found. GetAccount flattens a Login into that Account for
 * SaveLoginInfo and DeleteLoginInfo, and GetLoginInfo maps the first stored Account back by the
 * same keys.
 */
using System;
using System.Linq;
using Xamarin.Auth;
using Newtonsoft.Json.Linq;
using ZendeTix.Core.Model;
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Util;

namespace ZendeTix.Core.Common
{
    public class StorageExpert
    {
        /// <summary>
        /// Each of these properties is a storage key, not a value; its default is the key text, and
        /// changing one makes GetLoginInfo return null for data saved under the old key.
        /// </summary>
        public string qq { get; set; } = "qq";

        public string email { get; set; } = "email";

        public string gender { get; set; } = "gender";

        public string city { get; set; } = "city";

        public string province { get; set; } = "province";

        public string country { get; set; } = "country";

        public string avatarurl { get; set; } = "avatarurl";

        public string openid { get; set; } = "openid";

        public string hasregistered { get; set; } = "hasregistered";

        public string loginprovider { get; set; } = "loginprovider";

        public string phonenumber { get; set; } = "phonenumber";

        public string username { get; set; } = "username";

        public string nickname { get; set; } = "nickname";

        public string id { get; set; } = "id";

        public string AutoLogin { get; set; } = "AutoLogin";

        public string AccessToken { get; set; } = "AccessToken";

        public string udid { get; set; } = "udid";

        /// <summary>
        /// Prefix of the service id and of the Account username.
        /// </summary>
        string accountName = "ZendeTix";

        public StorageExpert()
        {

        }

        /// <summary>
        /// Every Login field is converted with ConvertHelper.ObjToStr before storing, so the
        /// Account only carries strings; GetLoginInfo parses id and AutoLogin back.
        /// </summary>
        public Account GetAccount(Login loginInfo)
        {
            var account = new Account
            {
                Username = accountName + ConvertHelper.ObjToStr(Configuration.Constants.ServiceHostGroupName)
            };

            // Properties.Add rejects a repeated key, so two key properties set to the same text
            // make this method throw; SaveLoginInfo turns that into false.
            account.Properties.Add(AccessToken, ConvertHelper.ObjToStr(loginInfo.AccessToken));

            account.Properties.Add(qq, ConvertHelper.ObjToStr(loginInfo.qq));
            account.Properties.Add(email, ConvertHelper.ObjToStr(loginInfo.email));
            account.Properties.Add(gender, ConvertHelper.ObjToStr(loginInfo.gender));
            account.Properties.Add(city, ConvertHelper.ObjToStr(loginInfo.city));
            account.Properties.Add(province, ConvertHelper.ObjToStr(loginInfo.province));
            account.Properties.Add(country, ConvertHelper.ObjToStr(loginInfo.country));
            account.Properties.Add(avatarurl, ConvertHelper.ObjToStr(loginInfo.avatarurl));
            account.Properties.Add(openid, ConvertHelper.ObjToStr(loginInfo.openid));
            account.Properties.Add(hasregistered, ConvertHelper.ObjToStr(loginInfo.hasregistered));
            account.Properties.Add(loginprovider, ConvertHelper.ObjToStr(loginInfo.loginprovider));
            account.Properties.Add(phonenumber, ConvertHelper.ObjToStr(loginInfo.phonenumber));
            account.Properties.Add(username, ConvertHelper.ObjToStr(loginInfo.username));
            account.Properties.Add(nickname, ConvertHelper.ObjToStr(loginInfo.nickname));
            account.Properties.Add(id, ConvertHelper.ObjToStr(loginInfo.id));
            account.Properties.Add(udid, ConvertHelper.ObjToStr(loginInfo.udid));
            account.Properties.Add(AutoLogin, ConvertHelper.ObjToStr(loginInfo.AutoLogin));
            return account;
        }

        /// <summary>
        /// Determines whether this instance is saved the specified key.
        /// </summary>
        /// <returns><c>true</c> if this instance is saved the specified key; otherwise, <c>false</c>.</returns>
        /// <param name="key">Key.</param>
        public bool IsSaved(string key)
        {
            try
            {
                var accounts = AccountStore.Create().FindAccountsForService(accountName + ConvertHelper.ObjToStr(Configuration.Constants.ServiceHostGroupName));
                // A null list gives a lifted null > 0, which is false, so it counts as not saved.
                return accounts?.Count() > 0;
            }
            catch
            {
                // Any store failure also reports not saved.
                return false;
            }
        }

        /// <summary>
        /// Stores the LoginInfo.
        /// </summary>
        /// <returns><c>true</c> if the login info was saved; otherwise, <c>false</c>.</returns>
        /// <param name="loginInfo">Login info.</param>
        public bool SaveLoginInfo(Login loginInfo)
        {

            try
            {

                if (loginInfo != null)
                {
                    var accountStore = AccountStore.Create();

                    var account = GetAccount(loginInfo);
                    // Saving under the same service id as the lookups is what lets IsSaved and
                    // GetLoginInfo find this entry.
                    accountStore.Save(account, accountName + ConvertHelper.ObjToStr(Configuration.Constants.ServiceHostGroupName));
                    return true;
                }
                else
                {
                    // Thrown only to reach the catch below, so a null login returns false like any
                    // other save failure.
                    throw new Exception("get LoginInfo error!");
                }
            }
            catch (Exception)
            {
                // Any exception, including one from the store, is reported as false rather than
                // thrown.
                return false;
            }
        }

        /// <summary>
        /// Removes the account.
        /// </summary>
        /// <returns><c>true</c>, if account was removed, <c>false</c> otherwise.</returns>
        /// <param name="key">Key.</param>
        public bool Delete(string key)
        {
            // Unlike the other methods, store exceptions here are not caught and reach the caller.
            var accounts = AccountStore.Create().FindAccountsForService(accountName + ConvertHelper.ObjToStr(Configuration.Constants.ServiceHostGroupName));

            if (accounts != null && accounts.Count() > 0)
            {
                // Removes the account whose Username equals key; true means accounts existed for
                // the service.
                AccountStore.Create().Delete(accounts.FirstOrDefault(c => c.Username.Equals(key)), accountName + ConvertHelper.ObjToStr(Configuration.Constants.ServiceHostGroupName));
                return true;
            }
            return false;
        }

        public bool DeleteLoginInfo(Login loginInfo)
        {
            // Checks that anything is stored for the service before deleting.
            var isSaved = IsSaved(accountName + ConvertHelper.ObjToStr(Configuration.Constants.ServiceHostGroupName));
            if (!isSaved)
            {
                return false;
            }

            try
            {
                // The Account rebuilt by GetAccount carries the same service-derived username as
                // the stored one.
                AccountStore.Create().Delete(GetAccount(loginInfo), accountName + ConvertHelper.ObjToStr(Configuration.Constants.ServiceHostGroupName));
            }
            catch { return false; }
            return true;
        }

        public Login GetLoginInfo(string key)
        {
            var accounts = AccountStore.Create().FindAccountsForService(accountName + ConvertHelper.ObjToStr(Configuration.Constants.ServiceHostGroupName));
            // Only the first account for the service is read.
            var account = accounts?.FirstOrDefault();

            if (StringHelper.IsNullOrEmpty(account))
            {
                return null;
            }

            try
            {
                // A missing property key throws KeyNotFoundException, and an id string
                // Convert.ToInt32 cannot parse throws FormatException; both land in the catch and
                // yield null instead of a partial Login.
                return new Login
                {

                    AccessToken = account?.Properties[AccessToken],
                    qq = account?.Properties[qq],
                    email = account?.Properties[email],
                    gender = account?.Properties[gender],
                    city = account?.Properties[city],
                    province = account?.Properties[province],
                    country = account?.Properties[country],
                    avatarurl = account?.Properties[avatarurl],
                    openid = account?.Properties[openid],
                    hasregistered = account?.Properties[hasregistered],
                    loginprovider = account?.Properties[loginprovider],
                    phonenumber = account?.Properties[phonenumber],
                    username = account?.Properties[username],
                    nickname = account?.Properties[nickname],
                    id = account == null ? 0 : Convert.ToInt32(account?.Properties[id]),
                    udid = udid != null ? account?.Properties[udid] : null,
                    AutoLogin = account == null ? true : ConvertHelper.ObjToBool(account?.Properties[AutoLogin])
                };
            }
            catch
            {
                return null;
            }
        }
    }
}
