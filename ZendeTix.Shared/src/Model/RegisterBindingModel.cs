/*
 * Carries mobile, email, password and confirmation strings; nothing here compares the two
 * passwords.
 */
namespace ZendeTix.Shared.Model
{
    public class RegisterBindingModel
    {
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
    }
}
