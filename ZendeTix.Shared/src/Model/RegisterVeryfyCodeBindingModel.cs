/*
 * Groups a Code string with a Userid, Mobile and Email; it only holds data and does no validation.
 */
namespace ZendeTix.Shared.Model 
{ 
    public class RegisterVeryfyCodeBindingModel 
    { 
        public string Code { get; set; } 

        public int Userid { get; set; } 

        public string Mobile { get; set; } 

        public string Email { get; set; } 
    } 
}
