/*
 * Renders the identifier given to the constructor as a QR code on the XAML-declared scanner view;
 * a null or empty identifier leaves that view unconfigured.
 */
using ZendeTix.Core.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyQRCodePage : ContentPage
    {
        #region MyQRCodePage 
        public MyQRCodePage(string qrId)
        {
            InitializeComponent();

            if (StringHelper.IsNotNullOrEmpty(qrId))
            {
                // Sets the QR format and a 250 by 250 size, then uses the identifier as the
                // encoded value.
                scanner.BarcodeFormat = ZXing.BarcodeFormat.QR_CODE;
                scanner.BarcodeOptions.Height = 250;
                scanner.BarcodeOptions.Width = 250;
                scanner.BarcodeValue = qrId;

            }
        }
        #endregion


    }
}
