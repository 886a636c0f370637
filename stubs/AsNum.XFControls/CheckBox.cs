// Stand-in for the AsNum.XFControls package (not served here): CheckBox with only the members this
// app uses. An image (OnImg when Checked, else OffImg); a tap flips Checked and then raises
// CheckChanged. A change made through the binding or in code does not raise CheckChanged.
using System;
using Xamarin.Forms;

namespace AsNum.XFControls
{
    public class CheckBox : ContentView
    {
        public static readonly BindableProperty CheckedProperty = BindableProperty.Create(
            nameof(Checked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CheckBox)b).UpdateImage());

        public static readonly BindableProperty OnImgProperty = BindableProperty.Create(
            nameof(OnImg), typeof(ImageSource), typeof(CheckBox), null,
            propertyChanged: (b, o, n) => ((CheckBox)b).UpdateImage());

        public static readonly BindableProperty OffImgProperty = BindableProperty.Create(
            nameof(OffImg), typeof(ImageSource), typeof(CheckBox), null,
            propertyChanged: (b, o, n) => ((CheckBox)b).UpdateImage());

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set => SetValue(CheckedProperty, value);
        }

        public ImageSource OnImg
        {
            get => (ImageSource)GetValue(OnImgProperty);
            set => SetValue(OnImgProperty, value);
        }

        public ImageSource OffImg
        {
            get => (ImageSource)GetValue(OffImgProperty);
            set => SetValue(OffImgProperty, value);
        }

        /// <summary>Raised after a tap has flipped Checked.</summary>
        public event EventHandler CheckChanged;

        readonly Image image = new Image();

        public CheckBox()
        {
            Content = image;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                if (!IsEnabled)
                    return;
                Checked = !Checked;
                CheckChanged?.Invoke(this, EventArgs.Empty);
            };
            GestureRecognizers.Add(tap);
            UpdateImage();
        }

        void UpdateImage() => image.Source = Checked ? OnImg : OffImg;
    }
}
