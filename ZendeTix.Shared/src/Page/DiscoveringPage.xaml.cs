/*
 * Loads the page's compiled XAML, then gives the root grid a light grey background, sets a white
 * background on a navigation bar, and adds a tap recognizer to the sort element.
 */
using ZendeTix.Core.Control;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiscoveringPage : ContentPage
    {

        public DiscoveringPage()
        {
            InitializeComponent();
            // This must run after InitializeComponent, because rootGrid and my_sort come from the
            // XAML and are not set before it.
            InitViews();
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this bar already exists when
        /// InitViews sets its background.
        /// </summary>
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);

        private void InitViews()
        {
            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
            topBar.BackgroundColor = Color.White;

            var tgr = new TapGestureRecognizer();
            my_sort.GestureRecognizers.Add(tgr);
            tgr.Tapped += (sender, e) =>
            {
                return;
            };
        }


    }
}
