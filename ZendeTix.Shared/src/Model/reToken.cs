/*
 * Token shape made of public fields rather than properties; expires_in, issued and expires stay
 * strings, and dateTime is DateTime.MinValue unless assigned.
 */
using ZendeTix.Core.Config;
using System;

namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// Token
    /// </summary>
    public class reToken
    {
        public string access_token;
        public string token_type;
        public string expires_in;
        public string userName;
        public int userID;
        public string mobile;

        public DateTime dateTime;

        public string issued;

        public string expires;

        public string error;

        public string error_description;
    }
}
