/*
 * Builds a bottom sheet 0.625 times as high as the given width, laid out in a RelativeLayout at
 * constant positions: a Cancel button at the bottom, a rounded panel above it, and an image button
 * with a caption on the panel's left. AddRightTarget can add a mirrored second target on the
 * right. Each button reports its choice through the constructor's callback together with this
 * view, and ShowActivityView and HiddenActivityView slide the sheet with TranslateTo.
 */
using System;
using ZendeTix.Core.Resx;
using Xamarin.Forms;

namespace ZendeTix.Core.Control.PopupControl
{
    public class ActionSheetView : ContentView
    {
        RelativeLayout relative;
        private System.Action<ActionSheetViewRetunType, ActionSheetView> actionCallBack;
        public uint showTime = 300;
        public uint hiddenTime = 300;

        public Color defaultBgColor = Color.FromRgb(242, 242, 242);

        /// <summary>
        /// The margins are read while the constructor lays out controls, so changes made after
        /// construction only affect AddRightTarget and the show offset.
        /// </summary>
        public double marginLeft = 10;

        public double marginMiddle = 15;

        public ActionSheetView(double screenWidth, string leftImg, string leftName, System.Action<ActionSheetViewRetunType, ActionSheetView> action)
        {
            relative = new RelativeLayout();
            double rate = 0.625;
            WidthRequest = screenWidth;
            // E.g. a 320-wide screen gives a 200-high sheet.
            HeightRequest = rate * WidthRequest;
            BackgroundColor = Color.Transparent;
            Content = relative;

            actionCallBack = action;

            initViews(leftImg, leftName);

        }


        private void initViews(string leftImg, string leftName)
        {

            var cancelBtn = new DefaultButton
            {
                WidthRequest = WidthRequest - marginLeft * 2,
                HeightRequest = HeightRequest / 5,
                BackgroundColor = defaultBgColor,
                Text = AppResources.Language_Cancel,
                TextColor = Color.Black,
                BorderRadius = 10
            };
            // With width 320 and height 200, Cancel is 300 by 40 and sits at x 10, y 200 - 40 - 15
            // = 145.
            relative.Children.Add(cancelBtn,
                                  Constraint.Constant(marginLeft),
                                  Constraint.Constant(HeightRequest - cancelBtn.HeightRequest - marginMiddle));
            cancelBtn.Clicked += (sender, e) =>
            {
                actionCallBack(ActionSheetViewRetunType.Cancel, this);
            };

            var shareBackground = new DefaultButton
            {
                WidthRequest = cancelBtn.WidthRequest,
                HeightRequest = HeightRequest - cancelBtn.HeightRequest - marginMiddle * 2,
                BackgroundColor = defaultBgColor,
                BorderRadius = 10
            };
            // The panel fills the space above Cancel less two middle margins: 200 - 40 - 30 = 130
            // high, at y 0.
            relative.Children.Add(shareBackground,
                                  Constraint.Constant(marginLeft),
                                  Constraint.Constant(0));

            double margin_Top = 20;
            // Offsets scale with the panel height: for 130 the button starts 52 in from the panel
            // edge, is about 43 high and 186 wide, and sits at y 130/2.8 - 20 + 15, about 41.
            double margin_Left = shareBackground.HeightRequest / 2.5;
            var left_btn = new DefaultButton
            {
                Image = leftImg,
                HeightRequest = shareBackground.HeightRequest / 3,
                WidthRequest = shareBackground.HeightRequest / 0.7,
                BackgroundColor = Color.Transparent
            };
            relative.Children.Add(left_btn,
                                  Constraint.Constant(margin_Left + marginLeft),
                                  Constraint.Constant(shareBackground.HeightRequest / 2.8 - margin_Top + marginMiddle));
            left_btn.Clicked += (sender, e) =>
            {
                // leftType is read at click time, so a later AddRightTarget call changes what this
                // button reports.
                actionCallBack(leftType, this);
            };

            var left_Name_label = new Label
            {
                Text = leftName,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            left_Name_label.WidthRequest = left_btn.WidthRequest;
            left_Name_label.HeightRequest = margin_Top;
            left_Name_label.BackgroundColor = Color.Transparent;
            left_Name_label.FontSize = 14;
            relative.Children.Add(left_Name_label,
                      Constraint.Constant(margin_Left + marginLeft),
                                  Constraint.Constant(shareBackground.HeightRequest / 2.8 - margin_Top + marginMiddle + left_btn.HeightRequest));
        }


        private ActionSheetViewRetunType leftType = ActionSheetViewRetunType.Left;

        /// <summary>
        /// Adds a second target at the right, mirroring the left one. The left target then answers
        /// Camera and the right one Photo.
        /// </summary>
        public void AddRightTarget(string rightImg, string rightName)
        {
            leftType = ActionSheetViewRetunType.Camera;
            // Recomputes the panel height with the formula initViews used, since that panel is not
            // kept in a field.
            double panelHeight = HeightRequest - HeightRequest / 5 - marginMiddle * 2;
            double margin_Top = 20;
            var right_btn = new DefaultButton
            {
                Image = rightImg,
                HeightRequest = panelHeight / 3,
                WidthRequest = panelHeight / 0.7,
                BackgroundColor = Color.Transparent
            };
            // Mirrors the left button: its right edge sits marginLeft plus panelHeight / 2.5 in
            // from the sheet's right edge.
            double x = WidthRequest - marginLeft - panelHeight / 2.5 - right_btn.WidthRequest;
            double y = panelHeight / 2.8 - margin_Top + marginMiddle;
            relative.Children.Add(right_btn, Constraint.Constant(x), Constraint.Constant(y));
            right_btn.Clicked += (sender, e) => actionCallBack(ActionSheetViewRetunType.Photo, this);
            var right_Name_label = new Label
            {
                Text = rightName,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                WidthRequest = right_btn.WidthRequest,
                HeightRequest = margin_Top,
                FontSize = 14
            };
            relative.Children.Add(right_Name_label, Constraint.Constant(x), Constraint.Constant(y + right_btn.HeightRequest));
        }

        public void ShowActivityView()
        {
            // Moves the sheet up by its height plus marginMiddle from its layout position; placed
            // just below the page by SharePopupPage, it ends marginMiddle above the bottom.
            this.TranslateTo(0, -HeightRequest - marginMiddle, showTime);
        }

        public void HiddenActivityView()
        {
            // Translates to its height below the layout position rather than back to zero, pushing
            // it further off the bottom.
            this.TranslateTo(0, HeightRequest, hiddenTime);
        }
    }
}
