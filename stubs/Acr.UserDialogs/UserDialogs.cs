// Stand-in for the Acr.UserDialogs package (not served here): toasts, the loading note and
// confirm dialogs go to the console. A host or test answers confirms through ConfirmAnswer.
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
        public Action<bool> OnAction { get; set; }
    }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null);
        void HideLoading();
        IDisposable Toast(string message, TimeSpan? dismissTimer = null);
        IDisposable Confirm(ConfirmConfig config);
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogs();

        // Answers a confirm; by default the question is asked on the console.
        public static Func<ConfirmConfig, bool> ConfirmAnswer { get; set; } = AskConsole;

        // Every text shown, in order, as "Toast: ...", "Loading: ..." or "Confirm: ...".
        public static List<string> Shown { get; } = new List<string>();

        public static bool IsLoading { get; private set; }

        public void ShowLoading(string title = null)
        {
            IsLoading = true;
            Show("Loading: " + (title ?? "..."));
        }

        public void HideLoading() => IsLoading = false;

        public IDisposable Toast(string message, TimeSpan? dismissTimer = null)
        {
            Show("Toast: " + message);
            return new Nothing();
        }

        public IDisposable Confirm(ConfirmConfig config)
        {
            Show("Confirm: " + config.Title + " - " + config.Message);
            config.OnAction?.Invoke(ConfirmAnswer(config));
            return new Nothing();
        }

        static void Show(string text)
        {
            lock (Shown) Shown.Add(text);
            Console.WriteLine(text);
        }

        static bool AskConsole(ConfirmConfig config)
        {
            Console.Write($"  [{config.OkText}=y / {config.CancelText}=n] ");
            var answer = Console.ReadLine();
            return answer != null && answer.Trim().StartsWith("y", StringComparison.OrdinalIgnoreCase);
        }

        class Nothing : IDisposable { public void Dispose() { } }
    }
}
