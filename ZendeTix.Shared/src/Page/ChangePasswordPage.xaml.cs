/*
 * Builds a page with a light grey background and a white top bar whose left back button pops the
 * page off the navigation stack.
 */
using ZendeTix.Core.Control;
using ZendeTix.Shared.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ContentPage
    {
        /// <summary>
        /// 顶部栏
        /// </summary>
        private DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);

        public ChangePasswordPage()
        {
            InitializeComponent();
            // This must run after InitializeComponent, since rootGrid comes from the XAML that
            // call loads.
            InitViews();
        }

        /// <summary>
        /// 初始化Views
        /// </summary>
        private void InitViews()
        {
            this.rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
            topBar.BackgroundColor = Color.White;
            topBar.SetLeftBtn("back");
            topBar.SetTitle(AppResources.Language_SelectSplicing);
            topBar.TitleLab.TextColor = Color.Black;

            topBar.LeftButtonClick += (Sender, e) =>
            {
                // The returned task is not awaited, so the handler returns before the pop
                // finishes.
                this.Navigation.PopAsync();
            };
        }
    }
}
