/*
 * Sets up a password-recovery page whose controls are built in code rather than XAML: a styled
 * submit button, a white top bar with a back action, and two input entries bound by path to
 * PhoneNumber and VerificationCode on whatever BindingContext is set. When the code entry raises
 * sendMsg, the page runs the VerificationCommand of its view model.
 */
using System;
using ZendeTix.Core.Config;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendeTix.Core.Util;
using ZendeTix.Shared;
using ZendeTix.Shared.ViewModel;
using ZendeTix.Core.Control;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ForgotPassword : ContentPage
    {
        InputEntry nameInput;
        InputEntry phoneInput;
        InputEntry codeInput;

        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);

        /// <summary>
        /// xaml
        /// </summary>
		public ForgotPassword ()
		{
			InitializeComponent ();
            // The system bar is hidden; going back is handled through topBar's LeftButtonClick
            // instead.
            NavigationPage.SetHasNavigationBar(this, false);
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            InitViews();
		}

        /// <summary>
        /// The chained constructor builds the views first, and the path bindings resolve once this
        /// context is assigned.
        /// </summary>
        public ForgotPassword(BindPhoneNumberViewModel vm) : this()
        {
            BindingContext = vm;
        }

        private void InitViews()
        {
            submit.TextColor = Color.White;
            // For example, a ScreenWidth of 410 gives (410 - 50) / 1.2 = 300.
            submit.WidthRequest = (DefaultConfig.ScreenWidth - 50) / 1.2;
            submit.HeightRequest = 35;
            // A radius of about half the height of 35 rounds the ends fully.
            submit.BorderRadius = 17;

            topBar.BackgroundColor = Color.White;
            topBar.SetTitle(ZendeTix.Shared.Resx.AppResources.Language_UserRegistration);
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.Black;
            topBar.LeftButtonClick += (sender, e) =>
            {
                Navigation.PopAsync();
            };

            // For example, a ScreenWidth of 400 gives entries 300 wide.
            var contentWidth = DefaultConfig.ScreenWidth - 100;
            var contentHeight = 50;

            phoneInput = new InputEntry(contentWidth, contentHeight, InputType.Phone_Email, "my_select", ZendeTix.Shared.Resx.AppResources.Language_PhoneNumberEmail);
            phoneInput.input.Effects.Add(Effect.Resolve("Effects.ClearEntryEffect"));

            phoneInput.input.SetBinding(Entry.TextProperty, new Binding("PhoneNumber"));

            codeInput = new InputEntry(contentWidth, contentHeight, InputType.Number, "code", ZendeTix.Shared.Resx.AppResources.Language_VerificationCode);
            codeInput.input.Effects.Add(Effect.Resolve("Effects.ClearEntryEffect"));

            // Caps the verification code at six characters.
            codeInput.input.Behaviors.Add(new Core.Behavior.EntryLengthValidatorBehavior { MaxLength = 6 });

            codeInput.input.SetBinding(Entry.TextProperty, new Binding("VerificationCode"));
            codeInput.sendMsg += CodeInput_sendMsg;
        }

        void CodeInput_sendMsg(object sender, EventArgs e)
        {
            // The page may be built with a BindPhoneNumberViewModel instead of its own.
            var command = (BindingContext as ForgotPasswordViewModel)?.VerificationCommand ?? (BindingContext as BindPhoneNumberViewModel)?.VerificationCommand;
            // If the context is neither view model type, or it has no command, nothing runs.
            command?.Execute(null);
        }
    }
}
