/*
 * Stores the session token and the logged-in user's name, ID and mobile number in
 * Xamarin.Essentials Preferences, one key per property, so they persist across app restarts. The
 * class holds no fields of its own, so every property reads and writes Preferences directly.
 * UpdateApiToken saves a whole token at once, or resets every key when given null. A key never
 * written reads back as null, 0 or DateTime.MinValue.
 */
using System;
using Xamarin.Essentials;
/*
 * https://devblogs.microsoft.com/xamarin/introducing-xamarin-essentials/
 */
namespace ZendeTix.Shared.Helpers.Settings
{
    public class ApiTokenSettings
    {
        static ApiTokenSettings settings;

        const string AccessTokenKey = "access_token";            // 会话标示
        const string TokenTypeKey = "token_type";                // 会话类型
        const string ExpiresInKey = "expires_in";                // 会话有效期
        const string RefreshTimeKey = "dateTime";                // 刷新时间
        const string UserNameKey = "userName";                   // 会话登录用户名
        const string UserIDKey = "userID";                       // 会话登录用户ID
        const string MobileKey = "mobile";                       // 会话登录用户手机号

        /// <summary>
        /// Created on first access. Because state lives in Preferences, any instance would see the
        /// same values.
        /// </summary>
        public static ApiTokenSettings Current => settings ?? (settings = new ApiTokenSettings());

        public string AccessToken
        {
            set
            {
                Preferences.Set(AccessTokenKey, value);
            }
            get
            {
                // Returns null before a login or after UpdateApiToken(null). BusinessService sends
                // this value with each real request.
                return Preferences.Get(AccessTokenKey, default(string));
            }
        }
        public string TokenType
        {
            set
            {
                Preferences.Set(TokenTypeKey, value);
            }
            get
            {
                return Preferences.Get(TokenTypeKey, default(string));
            }
        }

        public int ExpiresIn
        {
            set
            {
                Preferences.Set(ExpiresInKey, value);
            }
            get
            {
                return Preferences.Get(ExpiresInKey, default(int));
            }
        }

        public DateTime RefreshTime
        {
            set
            {
                Preferences.Set(RefreshTimeKey, value);
            }
            get
            {
                // DateTime.MinValue means no refresh time has been stored.
                return Preferences.Get(RefreshTimeKey, DateTime.MinValue);
            }
        }

        public string UserName
        {
            set
            {
                Preferences.Set(UserNameKey, value);
            }
            get
            {
                return Preferences.Get(UserNameKey, default(string));
            }
        }

        public int UserID
        {
            set
            {
                Preferences.Set(UserIDKey, value);
            }
            get
            {
                return Preferences.Get(UserIDKey, default(int));
            }
        }
        public string Mobile
        {
            set
            {
                Preferences.Set(MobileKey, value);
            }
            get
            {
                return Preferences.Get(MobileKey, default(string));
            }
        }

        /// <summary>
        /// A null token means logout, and every value is reset to the same default its getter
        /// returns for a missing key.
        /// </summary>
        public static void UpdateApiToken(Model.reToken token = null)
        {
            if (token != null)
            {
                Current.AccessToken = token.access_token;
                // expires_in arrives as a string, e.g. "3600" is stored as 3600. A non-numeric or
                // null value throws here, after AccessToken is already saved but before the
                // remaining fields are written.
                Current.ExpiresIn = int.Parse(token.expires_in);
                Current.TokenType = token.token_type;
                Current.RefreshTime = token.dateTime;
                Current.UserID = token.userID;
                Current.UserName = token.userName;
                Current.Mobile = token.mobile;
            }
            else
            {
                Current.AccessToken = null;
                Current.ExpiresIn = 0;
                Current.TokenType = null;
                Current.RefreshTime = DateTime.MinValue;
                Current.UserID = 0;
                Current.UserName = null;
                Current.Mobile = null;
            }
        }
    }
}
