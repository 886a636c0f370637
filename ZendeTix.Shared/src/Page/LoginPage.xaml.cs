/*
 * Code-behind for a login screen that builds its input fields in code and binds them to a
 * LoginViewModel. The constructor loads the XAML layout, sets a new view model as binding context,
 * hides the navigation bar and turns on the iOS safe area. It then adds a phone-or-email row and a
 * password row, each bound two-way to the view model. Register and forgot-password taps push new
 * pages, and InitData runs whenever the page appears.
 */
using System;
using ZendeTix.Core.Behavior;
using ZendeTix.Core.Config;
using ZendeTix.Core.Control;
using ZendeTix.Shared.ViewModel;
using Xamarin.Forms;

namespace ZendeTix.Shared.Page
{
    public partial class LoginPage : ContentPage
    {

        private InputEntry phoneInput;
        private InputEntry passwordInput;
        private LoginViewModel vm;

        /// <summary>
        /// Casts BindingContext on first use and caches it; if the cast yields null, nothing is
        /// cached and the cast is retried on the next access.
        /// </summary>
        private LoginViewModel ViewModel => vm ?? (vm = BindingContext as LoginViewModel);

        public LoginPage()
        {
            InitializeComponent();
            BindingContext = new LoginViewModel();
            NavigationPage.SetHasNavigationBar(this, false);
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            InitViews();
        }

        void InitViews()
        {
            submit.TextColor = Color.White;
            // On a 375-wide screen the button is (375 - 50) / 1.2 ≈ 270.8 wide.
            submit.WidthRequest = (DefaultConfig.ScreenWidth - 50) / 1.2;
            submit.HeightRequest = 35;
            submit.BorderRadius = 17;


            // On a 375-wide screen each input row is 275 wide and 50 high.
            var w = DefaultConfig.ScreenWidth - 100;
            var h = 50;

            phoneInput = new InputEntry(w, h, InputType.PHONE, "user_s11", Resx.AppResources.Language_PleaseEnterYourMobilePhoneNumberOrEmailAddress);
            phoneInput.input.Effects.Add(Effect.Resolve("Effects.ClearEntryEffect"));
            phoneInput.input.SetBinding(Entry.TextProperty, new Binding("PhoneNumber", mode: BindingMode.TwoWay));
            loginContent_Stack.Children.Add(phoneInput);

            passwordInput = new InputEntry(w, h, InputType.PASSWORD, "password11", Resx.AppResources.Language_PleaseEnterYourPassword);
            passwordInput.input.Effects.Add(Effect.Resolve("Effects.ClearEntryEffect"));
            passwordInput.input.Behaviors.Add(new EntryLengthValidatorBehavior { MaxLength = 16 });
            passwordInput.input.SetBinding(Entry.TextProperty, new Binding("PassWord", mode: BindingMode.TwoWay));
            loginContent_Stack.Children.Add(passwordInput);

        }



        async void Register_Tapped(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new RegisterPage1());
        }



        async void ForgotPassword_Tapped(object sender, System.EventArgs e)
        {
            var page = new ForgotPasswordPage1();
            await Navigation.PushAsync(page);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This also runs when the user returns from a register or forgot-password page pushed
            // over this one.
            ViewModel.InitData();
        }
    }
}
