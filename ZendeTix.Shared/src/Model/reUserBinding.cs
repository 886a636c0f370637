/*
 * Carries registration input: mobile, email, password with its confirmation, appid, code, and a
 * RegisterStateType in stats. Nothing here checks the values or compares the two passwords.
 */
namespace ZendeTix.Shared.Model 
{ 
    public class  reUserBinding 
    { 
        public string mobile { get; set; } 
        public string email { get; set; } 
        public string password { get; set; } 
        public string confirmpassword { get; set; } 
        public string appid { get; set; } 
        public string code { get; set; } 
        public RegisterStateType stats { get; set; } 
    } 
}
