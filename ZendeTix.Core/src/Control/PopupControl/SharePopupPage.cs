/*
 * Shows an ActionSheetView in a full-screen Rg.Plugins.Popup page. The page is sized to the screen
 * through IDisplayService, covered by a transparent layer whose tap pops the popup, and holds the
 * sheet just below its visible area; when the appearing animation begins the sheet slides up,
 * while SharePopupAnimation fades the content in and out. A tap on a sheet button forwards the
 * choice and this page to the caller's callback and then slides the sheet away.
 */
using System;
using System.Threading.Tasks;
using ZendeTix.Core.Interface;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;


namespace ZendeTix.Core.Control.PopupControl
{

    public class SharePopupAnimation : IPopupAnimation
    {
        public void Preparing(View content, PopupPage page)
        {
            // Content starts invisible so Appearing can fade it from 0 to 1 over 250 ms.
            content.Opacity = 0;
        }
        public void Disposing(View content, PopupPage page)
        {
            // Not awaited, so Disposing returns without waiting for the slide.
            content.TranslateTo(0, content.HeightRequest, 300);
        }

        public async Task Appearing(View content, PopupPage page)
        {
            await content.FadeTo(1, 250);
        }

        public async Task Disappearing(View content, PopupPage page)
        {
            await content.FadeTo(0, 250);
        }
    }

    public class SharePopupPage : PopupPage
    {
        private System.Action<ActionSheetViewRetunType, SharePopupPage> actionCallBack;
        private ActionSheetView activity;
        public uint showTime = 300;
        public uint hiddenTime = 300;
        public Color defaultBgColor = Color.FromRgb(242, 242, 242);

        public double marginLeft = 10;

        public double marginMiddle = 15;

        private RelativeLayout relative = new RelativeLayout();


        /// <summary>
        /// Image Path is a local path , like "ZendeTix.Core;ZendeTix.Core.Resources;images.weixin.png"
        /// </summary>
        /// <param name="leftImg">Left image.</param>
        /// <param name="leftName">Left name.</param>
        /// <param name="action">Action.</param>
        public SharePopupPage(string leftImg, string leftName, System.Action<ActionSheetViewRetunType, SharePopupPage> action)
        {
            // Keeps the layout inside the iOS safe area; other platforms ignore this setting.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);

            IDisplayService displayService = DependencyService.Get<IDisplayService>();
            double screenWidth = displayService.WidthRequestInInches(displayService.ScreenWidthInches());
            double screenHeight = displayService.HeightRequestInInches(displayService.ScreenHeightInches()); ;
            WidthRequest = screenWidth;
            // These sizes are set before the background and sheet are built, which copy them.
            HeightRequest = screenHeight;

            Content = relative;


            // Animation 
            this.Animation = new SharePopupAnimation();

            // bg
            ContentView bg = new ContentView
            {
                WidthRequest = WidthRequest,
                HeightRequest = HeightRequest,
                BackgroundColor = Color.Transparent
            };
            relative.Children.Add(bg,
                                  Constraint.Constant(0),
                                  Constraint.Constant(0));

            var addgesture = new TapGestureRecognizer();
            bg.GestureRecognizers.Add(addgesture);
            // Tapping the transparent layer around the sheet pops the topmost popup on the main
            // thread, which closes this page when it is on top.
            addgesture.Tapped += (sender, e) =>
            {

                Device.BeginInvokeOnMainThread(() =>
                {
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);

                });

            };

            initActiviyView(leftImg, leftName, action);

            BackgroundClicked += (s, e) =>
            {

            };

            Focused += (s, e) =>
            {

            };




        }

        /// <summary>
        /// Two targets: the left one answers Camera, the right one Photo.
        /// </summary>
        public SharePopupPage(string leftImg, string leftName, string rightImg, string rightName, System.Action<ActionSheetViewRetunType, SharePopupPage> action)
            : this(leftImg, leftName, action)
        {
            // The chained constructor runs first, so activity exists when the right target is
            // added.
            activity.AddRightTarget(rightImg, rightName);
        }

        private void initActiviyView(string leftImg, string leftName, System.Action<ActionSheetViewRetunType, SharePopupPage> action)
        {
            actionCallBack = action;

            activity = new ActionSheetView(WidthRequest, leftImg, leftName, async (type, activityView) =>
            {

                // The caller runs before the sheet starts hiding; this handler does not pop the
                // page, so closing it is left to the callback or a background tap.
                actionCallBack(type, this);
                activityView.HiddenActivityView();
                await System.Threading.Tasks.Task.Delay((int)(activityView.hiddenTime));

            });

            // Copied after the sheet's constructor has laid out its controls, so the margins only
            // reach AddRightTarget and the show offset.
            activity.showTime = showTime;
            activity.hiddenTime = hiddenTime;
            activity.marginLeft = marginLeft;
            activity.marginMiddle = marginMiddle;

            // Placed at y equal to the page height, just out of view, until ShowActivityView lifts
            // it.
            relative.Children.Add(activity,
                      Constraint.Constant(0),
                      Constraint.Constant(HeightRequest));

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

        }

        protected override Task OnAppearingAnimationEndAsync()
        {
            return base.OnAppearingAnimationEndAsync();
        }

        protected override void OnAppearingAnimationBegin()
        {
            // TranslateTo is not awaited, so the slide-up overlaps the page's own appearing
            // animation.
            activity.ShowActivityView();
            base.OnAppearingAnimationBegin();
        }
    }
}
