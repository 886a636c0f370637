/*
 * Builds a registration page from code-created entry controls for a phone number or email, a
 * password, a password confirmation and a verification code. Each entry's text is bound to a
 * same-named property of the RegisterViewModel passed to the constructor, which becomes the page's
 * binding context. When the code entry raises sendMsg, the page runs that view model's
 * VerificationCommand. The parameterless constructor skips InitViews, so it creates no entries and
 * wires no handlers.
 */
using ZendeTix.Core.Config;
using ZendeTix.Core.Control;
using ZendeTix.Core.Util;
using ZendeTix.Shared.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : ContentPage
    {
        InputEntry nameInput;
        InputEntry Password;
        InputEntry ConfirmPassword;
        InputEntry phoneInput;
        InputEntry codeInput;
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
        public RegisterPage()
        {
            InitializeComponent();
        }

        public RegisterPage(RegisterViewModel vm)
        {
            InitializeComponent();

            this.BindingContext = vm;
            InitViews();
        }

        private void InitViews()
        {
            submit.TextColor = Color.White;
            // With a ScreenWidth of 410, this gives (410 - 50) / 1.2 = 300.
            submit.WidthRequest = (DefaultConfig.ScreenWidth - 50) / 1.2;
            submit.HeightRequest = 35;
            // A radius of 17 is about half the height of 35, so the button's ends are rounded.
            submit.BorderRadius = 17;

            topBar.BackgroundColor = Color.White;
            topBar.SetTitle(Resx.AppResources.Language_UserRegistration);
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.Black;
            topBar.LeftButtonClick += (s, e) =>
            {
                // The returned task is not awaited, so the handler returns before the pop
                // animation ends.
                Navigation.PopAsync();
            };

            // Each entry is the screen width minus 100 wide, for example 300 on a 400-wide screen.
            double _entrywidth = (DefaultConfig.ScreenWidth - 100);
            double _entryheight = 50;
            //手机
            phoneInput = new InputEntry(_entrywidth, _entryheight, InputType.phone, "my_select", Resx.AppResources.Language_PleaseEnterYourMobilePhoneNumberOrEmailAddress);
            phoneInput.input.Effects.Add(Effect.Resolve("Effects.ClearEntryEffect"));
            phoneInput.input.SetBinding(Entry.TextProperty, new Binding("PhoneNumber"));

            //密码
            Password = new InputEntry(_entrywidth, _entryheight, InputType.Password, "password", Resx.AppResources.Language_PleaseEnterYourPassword);
            Password.input.Effects.Add(Effect.Resolve("Effects.ClearEntryEffect"));
            // Password input is capped at 16 characters, the same as its confirmation entry.
            Password.input.Behaviors.Add(new Core.Behavior.EntryLengthValidatorBehavior { MaxLength = 16 });
            Password.input.SetBinding(Entry.TextProperty, new Binding("Password"));
            //密码确认
            ConfirmPassword = new InputEntry(_entrywidth, _entryheight, InputType.Password, "password", Resx.AppResources.Language_PleaseEnterYourConfirmationPassword);
            ConfirmPassword.input.Effects.Add(Effect.Resolve("Effects.ClearEntryEffect"));
            ConfirmPassword.input.Behaviors.Add(new Core.Behavior.EntryLengthValidatorBehavior { MaxLength = 16 });
            ConfirmPassword.input.SetBinding(Entry.TextProperty, new Binding("ConfirmPassword"));

            //验证码
            codeInput = new InputEntry(_entrywidth, _entryheight, InputType.Number, "code", Resx.AppResources.Language_VerificationCode);
            codeInput.input.Effects.Add(Effect.Resolve("Effects.ClearEntryEffect"));
            // Verification codes are capped at 6 characters.
            codeInput.input.Behaviors.Add(new Core.Behavior.EntryLengthValidatorBehavior { MaxLength = 6 });
            codeInput.input.SetBinding(Entry.TextProperty, new Binding("VerificationCode"));

            codeInput.sendMsg += CodeInput_sendMsg;
        }

        private void CodeInput_sendMsg(object sender, EventArgs e)
        {
            RegisterViewModel vm = this.BindingContext as RegisterViewModel;
            // The as cast yields null when the binding context is missing or is not a
            // RegisterViewModel.
            if (vm.IsNotNullOrEmpty())
            {
                // No parameter is passed, so the command gets the entered values only through the
                // bindings set in InitViews.
                vm.VerificationCommand.Execute(null);
            }
        }
    }

}
