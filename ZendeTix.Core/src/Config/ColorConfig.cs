/*
 * Exposes one static Color parsed from a hex string; its constructor does nothing.
 */
using Xamarin.Forms;

namespace ZendeTix.Core.Config
{
    public class ColorConfig
    {
        public ColorConfig()
        {
        }

        public static Color LoginColor = Color.FromHex("#02c158");
    }
}
