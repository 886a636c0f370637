/*
 * Builds a fixed-size input row: an icon at the left, a one-pixel underline at the bottom and a
 * DefaultEntry filling the rest, with the layout chosen by the InputType passed to the
 * constructor. The constructor stores the requested size first, then InitViews adds the icon and
 * underline and picks one of four builders, each of which assigns the public input field. The Code
 * layout also adds a bordered button with a tappable label over it. Tapping the label reads an
 * address from an Entry named "EntryPhoneNumber", raises sendMsg and starts a one-second countdown
 * shown in the label until it can be tapped again.
 */
using System;
using Xamarin.Forms;
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Util;
using ZendeTix.Core.Resx;

namespace ZendeTix.Core.Control
{
    /// <summary>
    /// 输入视图
    /// </summary>
    public class InputEntry : ContentView
    {
        /// <summary>
        /// Every child is placed with constant x/y constraints computed from WidthRequest and
        /// HeightRequest, so the layout does not adapt if the view is later resized.
        /// </summary>
        RelativeLayout relative = new RelativeLayout();
        InputType type;
        /// <summary>
        /// Public so the owner can read what was typed; it stays null if the type matches none of
        /// the four switch cases.
        /// </summary>
        public DefaultEntry input;
        Timer timer;
        double fontSize = 15;
        double margin = 10;
        /// <summary>
        /// Seconds left in the countdown; each timer tick decrements it, and it is reset to 60 when
        /// it reaches zero.
        /// </summary>
        int count = 60;
        /// <summary>
        /// Raised from the Code layout's tap handler; the handler itself only starts the countdown
        /// and sends nothing.
        /// </summary>
        public event EventHandler sendMsg;
        /// <summary>
        /// WidthRequest and HeightRequest must be assigned before InitViews, because every child
        /// size and position is computed from them.
        /// </summary>
        public InputEntry(double width, double height, InputType type, String img, string placehold)
        {
            this.type = type;
            WidthRequest = width;
            HeightRequest = height;
            Content = relative;
            InitViews(type, img, placehold);
        }

        private void InitViews(InputType type, string img, string placehold)
        {
            // The icon takes a square of side HeightRequest at the left and is drawn at half
            // scale; the entries start at x = HeightRequest to sit beside it.
            Image pImg = new Image { WidthRequest = HeightRequest, HeightRequest = HeightRequest,Scale=0.5, Source = img };
            relative.Children.Add(pImg, Constraint.Constant(0), Constraint.Constant(0));
            Label pLab = new Label { WidthRequest = WidthRequest, HeightRequest = 1,BackgroundColor=Color.FromHex("#e6e8eb") };
            // The underline is one unit high and placed at y = HeightRequest - 1, so it spans the
            // full width along the bottom edge.
            relative.Children.Add(pLab, Constraint.Constant(0), Constraint.Constant(HeightRequest - 1));
            switch (type)
            {
                case InputType.Phone:
                    PhoneType(placehold);
                    break;
                case InputType.Code:
                    CodeType(placehold);
                    break;
                case InputType.Nomal:
                    NomalType(placehold);
                    break;
                case InputType.Password:
                    PasswrodType(placehold);
                    break;
            }
        }

        /// <summary>
        /// 验证码输入框
        /// </summary>
        /// <param name="placehold"></param>
        private void CodeType(string placehold)
        {
            // With width 300 and height 50: button height 50 - 20 = 30, entry width 300 - 50 - 80
            // - 20 = 150 at x = 50, button at x = 300 - 80 - 1 = 219 and y = 10.
            double height = HeightRequest - (margin * 2);
            double defaultWidth = HeightRequest;
            double btnWidth = 80;
            input = new DefaultEntry { WidthRequest = WidthRequest - defaultWidth - btnWidth - margin * 2, HeightRequest = HeightRequest, HorizontalTextAlignment = TextAlignment.Start, Placeholder = placehold, BackgroundColor = Color.Transparent, Keyboard = Keyboard.Telephone, FontSize = fontSize };
            relative.Children.Add(input, Constraint.Constant(defaultWidth), Constraint.Constant(0));

            // The button is disabled and only draws the rounded border (radius half its height, 15
            // for a height of 30); the label placed over it at the same spot and size receives the
            // taps.
            DefaultButton btn = new DefaultButton { BorderColor = Constants.LOGIN_COLOR, BorderWidth = 1, BorderRadius = ((int)height) / 2, HeightRequest = height, WidthRequest = btnWidth, FontSize = fontSize, BackgroundColor = Color.Transparent,IsEnabled=false};
            relative.Children.Add(btn, Constraint.Constant((WidthRequest - btn.WidthRequest) - 1), Constraint.Constant(margin));
            Label lab = new Label
            {
                ClassId = "lab",
                BackgroundColor = Color.Transparent,
                FontSize = fontSize,
                Text = AppResources.Language_GetCode,
                TextColor = Constants.LOGIN_COLOR, HeightRequest = btn.HeightRequest, WidthRequest = btn.WidthRequest, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center
            };
            relative.Children.Add(lab, Constraint.Constant((WidthRequest - lab.WidthRequest) - 1), Constraint.Constant(margin));
            TapGestureRecognizer tap = new TapGestureRecognizer();
            lab.GestureRecognizers.Add(tap);

            // Every second count drops by one and the label is updated on the main thread, so from
            // 60 it shows 59, 58 … 1.
            timer = new Timer(TimeSpan.FromSeconds(1), () =>
            {
                count--;
                Device.BeginInvokeOnMainThread(() =>
                {
                    //倒计时完成，停止
                    if (count == 0)
                    {
                        // After sixty ticks count hits zero: the timer stops, count goes back to
                        // 60 and the label text returns to the get-code text, which lets the next
                        // tap through.
                        timer.Stop();
                        count = 60;
                        lab.Text = AppResources.Language_GetCode;
                        return;
                    }
                    lab.Text = count + AppResources.Language_Second;
                });
            });

            tap.Tapped += (sender,e) =>
            {
                // The label's parent is the RelativeLayout and its grandparent is this view, so
                // the lookup of "EntryPhoneNumber" starts from here; the address comes from that
                // named Entry, not from this control's input. An empty address makes the tap do
                // nothing.
                string address = (((sender as Label).Parent.Parent).FindByName<Entry>("EntryPhoneNumber").Text);
                if (StringHelper.IsNullOrEmpty(address))
                    return;
                if (ValidateHelper.IsEmail(address))
                {
                    // Comparing the label text with the get-code text blocks repeated taps: while
                    // counting down the label shows seconds, so taps are ignored.
                    if (lab.Text == AppResources.Language_GetCode)
                    {
                        //开始倒计时
                        sendMsg?.Invoke(this, e);//发送邮箱验证码请求
                        timer.Start();
                    }
                }
                else
                {
                    // Non-email addresses take the same path as emails here: raise sendMsg and
                    // start the countdown.
                    if (lab.Text == AppResources.Language_GetCode)
                    {
                        sendMsg?.Invoke(this, e);//发送短信验证码请求
                        timer.Start();//开始倒计时
                    }
                }
            };
        }
        /// <summary>
        /// 手机输入框
        /// </summary>
        /// <param name="placehold"></param>
        private void PhoneType(string placehold)
        {
            // Without the button, the entry fills everything right of the icon: width 300 - 50 =
            // 250 for the example above. No Keyboard is set here, unlike the other layouts.
            double defaultWidth = HeightRequest;
            input = new DefaultEntry { WidthRequest = WidthRequest - defaultWidth, HeightRequest = HeightRequest, HorizontalTextAlignment = TextAlignment.Start, Placeholder = placehold, BackgroundColor = Color.Transparent, FontSize = fontSize };
            relative.Children.Add(input, Constraint.Constant(defaultWidth), Constraint.Constant(0));
        }
        /// <summary>
        /// 文本输入框
        /// </summary>
        /// <param name="placehold"></param>
        private void NomalType(string placehold)
        {
            double defaultWidth = HeightRequest;
            input = new DefaultEntry { WidthRequest = WidthRequest - defaultWidth, HeightRequest = HeightRequest, HorizontalTextAlignment = TextAlignment.Start, Placeholder = placehold, BackgroundColor = Color.Transparent, Keyboard = Keyboard.Text, FontSize = fontSize };
            relative.Children.Add(input, Constraint.Constant(defaultWidth), Constraint.Constant(0));
        }

        /// <summary>
        /// 密码输入框
        /// </summary>
        /// <param name="placehold"></param>
        private void PasswrodType(string placehold)
        {
            double defaultWidth = HeightRequest;
            // IsPassword masks the typed characters; otherwise this matches the text layout.
            input = new DefaultEntry { WidthRequest = WidthRequest - defaultWidth, HeightRequest = HeightRequest, HorizontalTextAlignment = TextAlignment.Start, Placeholder = placehold, BackgroundColor = Color.Transparent, Keyboard = Keyboard.Text, FontSize = fontSize, IsPassword = true };
            relative.Children.Add(input, Constraint.Constant(defaultWidth), Constraint.Constant(0));
        }
    }
}
