/*
 * Builds a page with two input entries whose text is bound by property name to PhoneNumber and
 * VerificationCode on the current BindingContext. When the code entry raises sendMsg, the page
 * runs the VerificationCommand of whichever of two view model types is the context. The back
 * button on the top bar pops the page off the navigation stack.
 */
using System;
using Newtonsoft.Json.Linq;
using ZendeTix.Core.Config;
using ZendeTix.Shared.Services;
using ZendeTix.Core.Helper;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendeTix.Core.Control;
using ZendeTix.Shared.Helper;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.ViewModel;
using ZendeTix.Core.Util;
using ZendeTix.Core.Interface;
using ZendeTix.Shared.Util;
using ZendeTix.Core.Behavior;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BindingEmailPage : ContentPage
    {
        private InputEntry1 nameInput;
        private InputEntry1 phoneInput;
        private InputEntry1 codeInput;
        private DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);

        public BindingEmailPage()
        {
            InitializeComponent();
            InitViews();
        }

        /// <summary>
        /// Chaining to this() builds all views first; the name-based bindings then resolve against
        /// the view model assigned here.
        /// </summary>
        public BindingEmailPage(BindPhoneNumberViewModel vm) : this()
        {
            BindingContext = vm;
        }

        private void InitViews()
        {
            rootGrid2.BackgroundColor = Color.FromRgb(242, 242, 242);
            topBar.BackgroundColor = Color.White;
            topBar.SetTitle(AppResources.Language_UserRegistration);
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.Black;
            topBar.LeftButtonClick += (sender, e) => { Navigation.PopAsync(); };
            // Both entries share this size; for example, a screen width of 375 gives entries 275
            // wide and 50 high.
            var width = DefaultConfig.ScreenWidth - 100;
            var height = 50d;
            phoneInput = new InputEntry1(width, height, InputType.PhoneNumber, "my_select", AppResources.Language_PleaseEnterEmailAddress);
            phoneInput.input.Effects.Add(Effect.Resolve("Effects.ClearEntryEffect"));
            // The first entry prompts for an email address, but its text is bound to PhoneNumber
            // on the context.
            phoneInput.input.SetBinding(Entry.TextProperty, nameof(BindPhoneNumberViewModel.PhoneNumber));
            registerContent_Stack2.Children.Add(phoneInput);

            codeInput = new InputEntry1(width, height, InputType.Number, "code", AppResources.Language_VerificationCode);
            codeInput.input.Effects.Add(Effect.Resolve("Effects.ClearEntryEffect"));
            // The length validator is given a limit of 6 for the verification code entry.
            codeInput.input.Behaviors.Add(new EntryLengthValidatorBehavior
            {
                MaxLength = 6
            });
            codeInput.input.SetBinding(Entry.TextProperty, nameof(BindPhoneNumberViewModel.VerificationCode));
            registerContent_Stack2.Children.Add(codeInput);

            codeInput.sendMsg += CodeInput_sendMsg;
        }

        private void CodeInput_sendMsg(object sender, EventArgs e)
        {
            // The XAML sets a BindingEmailViewModel as the default context; the overloaded
            // constructor replaces it with a BindPhoneNumberViewModel.
            var command = (BindingContext as BindingEmailViewModel)?.VerificationCommand ?? (BindingContext as BindPhoneNumberViewModel)?.VerificationCommand;
            // If the context is neither view model type, or has no command, command is null and
            // nothing runs.
            command?.Execute(null);
        }
    }
}
