/*
 * Draws a horizontal row of rating stars and keeps the number of lit stars in the bindable Stars
 * value. Android gets tappable Image views kept in images, and other platforms get Buttons kept in
 * buttons, so only the list for the running platform is ever filled. InitStar rebuilds the whole
 * row from the constructor and whenever StarsCount or IsEnable changes. A change to Stars only
 * repaints the existing views and then reports the new count through the callback given to
 * CallBack. A tap on a star sets Stars, so taps and bindings take the same repaint path.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZendeTix.Core.Extension;

namespace ZendeTix.Core.Control
{
    public class RatingStar : StackLayout
    {
        /// <summary>
        /// Shared by every instance; only InitStar's Android branch uses these, while the Stars
        /// handler converts the same file names directly.
        /// </summary>
        private static ImageSource imageDefault = ImageSource.FromFile("RatingStarDefault");
        private static ImageSource imageActive = ImageSource.FromFile("RatingStarActive");

        /// <summary>
        /// Two-way and defaulting to 0, so a new control starts with no lit star. The handler
        /// repaints the views already built instead of rebuilding them, so their tap handlers stay
        /// in place.
        /// </summary>
        public static readonly BindableProperty StarsProperty =
            BindableProperty.Create("Stars", typeof(int), typeof(RatingStar), default(int), BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
            {
                var _star = bindable as RatingStar;
                var _count = newValue.ToInt();

                if (Device.RuntimePlatform == Device.Android)
                {
                    var _stars = _star.images;
                    for (var i = 0; i < _stars.Count; i++)
                    {
                        // Stars below the count light up: with a count of 3 and five stars,
                        // indices 0 to 2 get the active image and 3 to 4 the default one.
                        if (i < _count)
                        {
                            _stars[i].Source = (ImageSource)"RatingStarActive";
                            continue;
                        }
                        _stars[i].Source = (ImageSource)"RatingStarDefault";
                    }
                    // Each RatingStar reports changes to the callback last passed to its own
                    // CallBack.
                    _star.selectIndex?.Invoke(_count);
                }
                else
                {
                    // Buttons show their star through Image rather than Source.
                    var _btns = _star.buttons;
                    for (var i = 0; i < _btns.Count; i++)
                    {
                        if (i < _count)
                        {
                            _btns[i].Image = (FileImageSource)"RatingStarActive";
                            continue;
                        }
                        _btns[i].Image = (FileImageSource)"RatingStarDefault";
                    }
                    _star.selectIndex?.Invoke(_count);
                }

            });

        /// <summary>
        /// Defaults to 5, which is what the constructor builds, since a default value does not
        /// raise the changed handler.
        /// </summary>
        public static readonly BindableProperty StarsCountProperty =
             BindableProperty.Create("StarsCount", typeof(int), typeof(RatingStar), 5, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
             {
                 var _star = bindable as RatingStar;
                 // Rebuilding creates fresh stars lit according to the current Stars value.
                 _star.InitStar(_star.StarsCount);
             });

        /// <summary>
        /// Tap handlers are attached only while stars are created, so switching this on or off has
        /// to rebuild the row to add or drop them.
        /// </summary>
        public static readonly BindableProperty IsEnableProperty =
             BindableProperty.Create("IsEnable", typeof(bool), typeof(RatingStar), true, BindingMode.TwoWay, propertyChanged: (bindable,oldValue,newValue)=> 
             {
                 var _star = bindable as RatingStar;
                 _star.InitStar(_star.StarsCount);
             });

        List<Image> images = new List<Image>();
        List<Button> buttons = new List<Button>();
        /// <summary>
        /// Holds a single callback; CallBack replaces any earlier one.
        /// </summary>
        Action<int> selectIndex;

        public RatingStar()
        {
            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            Orientation = StackOrientation.Horizontal;
            // Stars is still 0 here, so every star starts unlit.
            InitStar(StarsCount);
        }

        /// <summary>
        /// The action receives the new Stars value after each repaint, whether the change came from
        /// a tap, from code or from a binding.
        /// </summary>
        public void CallBack(Action<int> Index)
        {
            selectIndex = Index;
        }

        public int Stars
        {
            set
            {
                SetValue(StarsProperty, value);
            }
            get
            {
                return (int)GetValue(StarsProperty);
            }
        }

        public int StarsCount
        {
            set
            {
                SetValue(StarsCountProperty, value);
            }
            get
            {
                return (int)GetValue(StarsCountProperty);
            }
        }

        /// <summary>
        /// Clears Children and the platform's list first so a rebuild never leaves old stars
        /// behind; lit state comes from the current Stars value.
        /// </summary>
        void InitStar(int count)
        {
            Children.Clear();
            if (Device.RuntimePlatform == Device.Android)
            {
                images.Clear();
                for (var i = 0; i < count; i++)
                {
                    // ClassId keeps the zero-based index, so tapping the third star (ClassId "2")
                    // sets Stars to 3.
                    var _image = new Image
                    {
                        Source = i < Stars ? imageActive : imageDefault,
                        WidthRequest = 24,
                        HeightRequest = 24,
                        Margin = new Thickness(2),
                        ClassId = i.ToString()
                    };
                    if (IsEnable)
                    {
                        // Setting Stars to the value it already holds does not raise the changed
                        // handler, so tapping the highest lit star neither repaints nor calls
                        // back.
                        _image.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = new Command((o) => { Stars = _image.ClassId.ToInt() + 1; })
                        });
                    }

                    images.Add(_image);
                    Children.Add(_image);
                }
            }
            else
            {
                buttons.Clear();
                for (var i = 0; i < count; i++)
                {
                    var _btn = new Button
                    {
                        Image = i < Stars ? (FileImageSource)"RatingStarActive" : (FileImageSource)"RatingStarDefault",
                        WidthRequest = 24,
                        HeightRequest = 24,
                        Margin = new Thickness(2),
                        ClassId = i.ToString()
                    };
                    if (IsEnable)
                    {
                        // Same index-plus-one rule as the Android tap.
                        _btn.Command = new Command((o) => { Stars = _btn.ClassId.ToInt() + 1; });
                    }
                    buttons.Add(_btn);
                    Children.Add(_btn);
                }
            }
        }

        void ChangeTapped(bool isEnable)
        {
        }

        /// <summary>
        /// Defaults to true; when false, the stars are still drawn but ignore taps.
        /// </summary>
        public bool IsEnable
        {
            set
            {
                SetValue(IsEnableProperty, value);
            }
            get
            {
                return (bool)GetValue(IsEnableProperty);
            }
        }
    }
}
