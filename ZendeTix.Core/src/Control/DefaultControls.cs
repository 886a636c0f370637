using Xamarin.Forms;

namespace ZendeTix.Core.Control
{
    /// <summary>
    /// A Button that carries its tab index in TagT.
    /// </summary>
    public class DefaultButton : Button
    {
        public int TagT { get; set; }
    }

    /// <summary>
    /// Keyboard action key of a DefaultEntry; the platform renderer maps it to the IME action.
    /// </summary>
    public enum ReturnType { Default, Go, Next, Send, Search, Done }

    /// <summary>
    /// An Entry whose keyboard action key the platform renderer sets from ReturnType.
    /// </summary>
    public class DefaultEntry : Entry
    {
        public static new readonly BindableProperty ReturnTypeProperty =
            BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(DefaultEntry), ReturnType.Done);

        public new ReturnType ReturnType
        {
            get { return (ReturnType)GetValue(ReturnTypeProperty); }
            set { SetValue(ReturnTypeProperty, value); }
        }

        /// <summary>
        /// Raises Completed, as the keyboard's action key does.
        /// </summary>
        public void InvokeCompleted() => SendCompleted();
    }

    public class DefaultBottomBarModel
    {
        public string Name { get; set; }
        public FileImageSource ImgSelect { get; set; }
        public FileImageSource ImgUnSelect { get; set; }
    }

    public class DefaultBottomColor
    {
        public Color SelectColor { get; set; }
        public Color UnSelectColor { get; set; }
    }

    /// <summary>
    /// Layout of an InputEntry. The other spellings the pages use stand for the same layouts;
    /// Number is the verification-code field.
    /// </summary>
    public enum InputType
    {
        Phone, Code, Nomal, Password,
        Normal = Nomal, Number = Code, PhoneNumber = Phone, PHONE = Phone, phone = Phone,
        Phone_Email = Nomal, PASSWORD = Password,
    }
}

namespace ZendeTix.Core.Control.PopupControl
{
    public enum ActionSheetViewRetunType { Cancel, Left, Camera, Photo }
}
