/*
 * Shows one image full screen and lets the user zoom it by pinch or double tap and pan it while
 * zoomed. Every gesture uses a top-left anchor, so the allowed translation simply runs from minus
 * the extra size to zero. Pinch and pan read xOffset/yOffset as their starting translation and
 * write the final one back on completion, and the double tap sets those fields directly.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZendeTix.Core.Helper;
using ZendeTix.Core.Extension;

namespace ZendeTix.Core.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowImagePage : ContentPage
    {
        /// <summary>
        /// 1 is the reset value and the lower bound for pinch; 4 is the double-tap zoom level.
        /// </summary>
        const double MIN_SCALE = 1;
        const double MAX_SCALE = 4;

        /// <summary>
        /// startScale is the image scale when a pinch begins; currentScale builds up across Running
        /// updates and is set directly by the double tap.
        /// </summary>
        double startScale, currentScale;

        double startX, startY;
        /// <summary>
        /// Translation saved by the last finished gesture; the next pinch or pan adds to it.
        /// </summary>
        double xOffset, yOffset;

        public ShowImagePage(string imgUrl)
        {
            InitializeComponent();

            PinchToZoom();

            // A source that starts with http, in any letter case, is loaded as a URI; anything
            // else is a file name under ResHelper.Path. A null imgUrl throws here.
            if (imgUrl.ToLower().IndexOf("http") == 0)
                MainImg.Source = imgUrl;
            else
                MainImg.Source = ImageSource.FromFile(ResHelper.Path + imgUrl);
        }

        void InitViews()
        {
            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
        }

        void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        public void PinchToZoom()
        {
            // 捏合手势识别对象
            var pinchGesture = new PinchGestureRecognizer();
            // 手势事件委托
            pinchGesture.PinchUpdated += OnPinchUpdated;
            // 加到图片控件
            MainImg.GestureRecognizers.Add(pinchGesture);


            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += OnPanUpdated;
            MainImg.GestureRecognizers.Add(panGesture);

            var tapGesture = new TapGestureRecognizer {NumberOfTapsRequired = 2};
            tapGesture.Tapped += OnTapped;
            MainImg.GestureRecognizers.Add(tapGesture);

            // These reset the page's own scale, translation and anchor, not MainImg's.
            Scale = 1;
            TranslationX = TranslationY = 0;
            AnchorX = AnchorY = 0;
        }

        void OnTapped(object sender, EventArgs e)
        {
            // Double tap toggles: any zoom above 1 resets, otherwise the image zooms to 4 around
            // its center.
            if (MainImg.Scale > MIN_SCALE)
                RestoreScaleValues ();
            else
            {
                // Top-left anchor, as pinch and pan use; the translation keeps the center in place
                MainImg.AnchorX = MainImg.AnchorY = 0;
                currentScale = MAX_SCALE;
                // Shifting by half the extra size keeps the center fixed: a 300-wide image grows
                // to 1200 and xOffset is -450, so the old center at 150 lands at 600 - 450 = 150.
                xOffset = -MainImg.Width * (MAX_SCALE - 1) / 2;
                yOffset = -MainImg.Height * (MAX_SCALE - 1) / 2;
                MainImg.TranslateTo(xOffset, yOffset, 250, Easing.CubicInOut);
                MainImg.ScaleTo(MAX_SCALE, 250, Easing.CubicInOut);
            }
        }

        void RestoreScaleValues()
        {
            // Restore all scale & pan values to defaults within 250 ms
            MainImg.ScaleTo (MIN_SCALE, 250, Easing.CubicInOut);
            MainImg.TranslateTo (0.5, 0.5, 250, Easing.CubicInOut);
            
            // The fields are set at once, not after the 250 ms animation, so a gesture started
            // during the animation begins from the reset state.
            currentScale = MIN_SCALE;
            MainImg.TranslationX = MainImg.TranslationY = 0.5;
            xOffset = MainImg.TranslationX;
            yOffset = MainImg.TranslationY;
        }

        // 捏合手势回掉函数
        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                // The scale at gesture start weights each step of e.Scale, and the top-left anchor
                // matches the translation math below.
                startScale = MainImg.Scale;
                MainImg.AnchorX = 0;
                MainImg.AnchorY = 0;
            }

            if (e.Status == GestureStatus.Running)
            {
                // 计算缩放比例
                currentScale += (e.Scale - 1) * startScale;
                currentScale = Math.Max(MIN_SCALE, currentScale);
                // Turns the pinch origin into a fraction of the image: deltaX is the image's
                // rendered left edge as a fraction of the page width, and deltaWidth is page width
                // over scaled image width.
                double renderedX = MainImg.X + xOffset;
                double deltaX = renderedX / Width;
                double deltaWidth = Width / (MainImg.Width * startScale);
                double originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;
                double renderedY = MainImg.Y + yOffset;
                double deltaY = renderedY / Height;
                double deltaHeight = Height / (MainImg.Height * startScale);
                double originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;
                // Moves the translation by the growth in front of the origin point, so that point
                // stays under the fingers.
                double targetX = xOffset - (originX * MainImg.Width) * (currentScale - startScale);
                double targetY = yOffset - (originY * MainImg.Height) * (currentScale - startScale);

                // Keeps the image covering its own box: at scale 2, a 300-wide image has X held
                // between -300 and 0.
                double newX = targetX.Clamp(-MainImg.Width * (currentScale - 1), 0);
                double newY = targetY.Clamp(-MainImg.Height * (currentScale - 1), 0);

                MainImg.TranslationX = newX;
                MainImg.TranslationY = newY;
                MainImg.Scale = currentScale;
            }
                
            // Offsets are saved only on completion, so every Running update starts from the
            // translation the image had before the gesture.
            if (e.Status == GestureStatus.Completed)
            {
                // 存储最后偏移量
                xOffset = MainImg.TranslationX;
                yOffset = MainImg.TranslationY;
            }
        }

        // 拖动手势回掉函数
        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:

                    // store the start x and y coordinates to calculate the offset later
                    startX = e.TotalX;
                    startY = e.TotalY;
                    MainImg.AnchorX = 0;
                    MainImg.AnchorY = 0;
                    break;

                case GestureStatus.Running:
                    // 计算拖动的坐标范围
                    var width = (MainImg.Scale * MainImg.Width) - MainImg.Width;
                    // X may run from minus the extra width to 0, and at scale 1 that range is 0 to
                    // 0, so panning has no effect. Example: 300 wide at scale 2, offset -100, drag
                    // right 50 gives -50.
                    var destinationX =  Math.Min(0, Math.Max(-width, xOffset + e.TotalX - startX));
                    MainImg.TranslationX = destinationX;
                    var height = (MainImg.Scale * MainImg.Height) - MainImg.Height;
                    var destinationY = Math.Min(0, Math.Max(-height, yOffset + e.TotalY - startY));
                    MainImg.TranslationY = destinationY;

                    break;
                case GestureStatus.Completed:
                    // store the translated value
                    xOffset = MainImg.TranslationX;
                    yOffset = MainImg.TranslationY;
                    break;
            }
        }
    }
}
