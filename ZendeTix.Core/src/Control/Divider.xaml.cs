/*
 * Code-behind for a divider view whose content comes from XAML compiled at build time; the
 * constructor only loads that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Core.Control
{
    /// <summary>
    /// 分割线
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Divider : ContentView
    {
        public Divider()
        {
            InitializeComponent();
        }
    }
}
