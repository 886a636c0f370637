/*
 * Holds one process-wide language string; the getter returns the stored value unchanged, so it
 * stays null until something sets it.
 */
namespace ZendeTix.Core.Common
{
    public class AppConfig
    {
        static string _language;
        public static string Language
        {
            get
            {

                if (!string.IsNullOrEmpty(_language))
                {
                    return _language;
                }

                return _language;
            }
            set { _language = value; }
        }
    }
}
