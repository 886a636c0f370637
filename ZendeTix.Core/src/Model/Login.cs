/*
 * Plain data holder for a signed-in user: profile and contact fields, the numeric user id and
 * current house id, role flags, device id and hashed password, plus AutoLogin and AccessToken. It
 * has no logic. hasregistered and shareexptime are strings, not bool or date, so any parsing of
 * them happens outside this class.
 */
namespace ZendeTix.Core.Model
{
    public class Login
    {
        public string qq { get; set; }
        public string email { get; set; }
        public string gender { get; set; }
        public string city { get; set; }
        public string province { get; set; }
        public string country { get; set; }
        public string avatarurl { get; set; }
        public string openid { get; set; }
        public string hasregistered { get; set; }
        public string loginprovider { get; set; }
        public string phonenumber { get; set; }
        public string username { get; set; }
        public string nickname { get; set; }
        public int id { get; set; }
        public bool ismale { get; set; }
        public bool isadmin { get; set; }
        public bool isproxy { get; set; }
        public int currenthouseid { get; set; }
        public string shareexptime { get; set; }
        public string udid { get; set; }
        public string hashedpsw { get; set; }

        public bool AutoLogin { get; set; }
        public string AccessToken { get; set; }
    }
}
