/*
 * Builds the same icon-plus-entry input row as InputEntry, with smaller text (13), an underline in
 * the login color and a stricter code button. In the Code layout, tapping the label reads the
 * address from the Entry named "EntryPhoneNumber" and accepts only email addresses. An empty or
 * non-email address shows a toast through the platform IToast service. A valid address raises
 * sendMsg and starts the sixty-second countdown. All sizes are still fixed from the constructor's
 * width and height.
 */
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Interface;
using ZendeTix.Core.Util;
using ZendeTix.Core.Resx;
using Xamarin.Forms;

namespace ZendeTix.Core.Control
{
    public class InputEntry1 : ContentView
    {
        RelativeLayout relative = new RelativeLayout();
        InputType type;
        public DefaultEntry input;
        Timer timer;
        /// <summary>
        /// Smaller font than InputEntry; it is shared by the entry, button and label.
        /// </summary>
        double fontSize = 13;
        double margin = 10;
        /// <summary>
        /// Countdown seconds; decremented per tick and reset to 60 once it reaches zero.
        /// </summary>
        int count = 60;
        public event System.EventHandler sendMsg;
        public InputEntry1(double width, double height, InputType type, string img, string placehold)
        {
            this.type = type;
            WidthRequest = width;
            HeightRequest = height;
            Content = relative;
            InitViews(type, img, placehold);
        }

        private void InitViews(InputType type, string img, string placehold)
        {
            Image pImg = new Image { WidthRequest = HeightRequest, HeightRequest = HeightRequest, Scale = 0.5, Source = img };
            relative.Children.Add(pImg, Constraint.Constant(0), Constraint.Constant(0));
            // The underline uses the login color, the same color as the code button's border and
            // label text.
            Label pLab = new Label { WidthRequest = WidthRequest, HeightRequest = 1, BackgroundColor = Constants.LOGIN_COLOR};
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
            // Same geometry as InputEntry: for height 50 the button is 30 high with corner radius
            // 15 and sits 10 below the top.
            double height = HeightRequest - (margin * 2);
            double defaultWidth = HeightRequest;
            double btnWidth = 80;
            input = new DefaultEntry { WidthRequest = WidthRequest - defaultWidth - btnWidth - margin * 2, HeightRequest = HeightRequest, HorizontalTextAlignment = TextAlignment.Start, Placeholder = placehold, BackgroundColor = Color.Transparent, Keyboard = Keyboard.Telephone, FontSize = fontSize };
            relative.Children.Add(input, Constraint.Constant(defaultWidth), Constraint.Constant(0));

            // Disabled, so it only shows the rounded frame; the label laid over it handles the
            // taps.
            DefaultButton btn = new DefaultButton { BorderColor = Constants.LOGIN_COLOR, BorderWidth = 1, BorderRadius= ((int)height)/2, HeightRequest = height, WidthRequest = btnWidth, FontSize = fontSize, BackgroundColor = Color.Transparent, IsEnabled = false };
            relative.Children.Add(btn, Constraint.Constant((WidthRequest - btn.WidthRequest) - 1), Constraint.Constant(margin));

            Label lab = new Label
            {
                ClassId = "lab",
                BackgroundColor = Color.Transparent,
                FontSize=fontSize,
                Text=AppResources.Language_GetCode,
                TextColor=Constants.LOGIN_COLOR, HeightRequest = btn.HeightRequest, WidthRequest = btn.WidthRequest,HorizontalTextAlignment=TextAlignment.Center,VerticalTextAlignment=TextAlignment.Center
            };
            relative.Children.Add(lab, Constraint.Constant((WidthRequest - lab.WidthRequest) - 1), Constraint.Constant(margin));
            TapGestureRecognizer tap = new TapGestureRecognizer();
            lab.GestureRecognizers.Add(tap);

            // Decrements count off the UI update and then refreshes the label on the main thread;
            // at zero it stops, resets to 60 and restores the get-code text.
            timer = new Timer(System.TimeSpan.FromSeconds(1), () =>
            {
                count--;
                Device.BeginInvokeOnMainThread(() =>
                {
                    //倒计时完成，停止
                    if (count == 0)
                    {
                        timer.Stop();
                        count = 60;
                        lab.Text = AppResources.Language_GetCode;
                        return;
                    }
                    lab.Text = count + AppResources.Language_Second;
                });
            });

            tap.Tapped += (sender, e) =>
            {
                // Parent.Parent of the label is this view (label → RelativeLayout → this), so the
                // named Entry is looked up from here rather than taken from input.
                string address = (((sender as Label).Parent.Parent).FindByName<Entry>("EntryPhoneNumber").Text);
                if (StringHelper.IsNullOrEmpty(address))
                {
                    // An empty address shows a toast and stops before any request or countdown.
                    Toast("邮箱不能为空");
                    return;
                }
                if (ValidateHelper.IsEmail(address))
                {
                    // While the countdown runs the label shows seconds rather than the get-code
                    // text, so repeat taps on a valid email are ignored.
                    if (lab.Text == AppResources.Language_GetCode)
                    {
                        //发送邮箱验证码请求
                        sendMsg?.Invoke(this, e);
                        //开始倒计时
                        timer.Start();
                    }
                }
                else
                {
                    // Unlike InputEntry, which also sends for non-email input, anything that is
                    // not an email only shows a toast here.
                    Toast("请输入正确的邮箱");
                }
            };
        }
        public void Toast(string sMessage)
        {
            // Resolves the platform's IToast implementation through DependencyService on each call
            // and passes the message to it.
            DependencyService.Get<IToast>().Send(sMessage);
        }

        /// <summary>
        /// 手机输入框
        /// </summary>
        /// <param name="placehold"></param>
        private void PhoneType(string placehold)
        {
            double defaultWidth = HeightRequest;
            // Entry width is the full width minus the icon square, e.g. 300 - 50 = 250, placed at
            // x = 50.
            input = new DefaultEntry { WidthRequest = WidthRequest - defaultWidth, HeightRequest = HeightRequest, HorizontalTextAlignment = TextAlignment.Start, Placeholder = placehold,BackgroundColor=Color.Transparent,FontSize=fontSize};
            relative.Children.Add(input, Constraint.Constant(defaultWidth), Constraint.Constant(0));
        }
        /// <summary>
        /// 文本输入框
        /// </summary>
        /// <param name="placehold"></param>
        private void NomalType(string placehold)
        {
            double defaultWidth = HeightRequest;
            input = new DefaultEntry { WidthRequest = WidthRequest - defaultWidth, HeightRequest = HeightRequest, HorizontalTextAlignment = TextAlignment.Start, Placeholder = placehold,BackgroundColor=Color.Transparent,Keyboard=Keyboard.Text,FontSize=fontSize };
            relative.Children.Add(input, Constraint.Constant(defaultWidth), Constraint.Constant(0));
        }

        /// <summary>
        /// 密码输入框
        /// </summary>
        /// <param name="placehold"></param>
        private void PasswrodType(string placehold)
        {
            double defaultWidth = HeightRequest;
            // Same as the text layout but with IsPassword set, so typed characters are masked.
            input = new DefaultEntry { WidthRequest = WidthRequest - defaultWidth, HeightRequest = HeightRequest, HorizontalTextAlignment = TextAlignment.Start, Placeholder = placehold, BackgroundColor = Color.Transparent, Keyboard = Keyboard.Text, FontSize = fontSize,IsPassword=true };
            relative.Children.Add(input, Constraint.Constant(defaultWidth), Constraint.Constant(0));
        }
    }
}
