// Stand-in for the phone (the host Android is): it starts MainActivity as Android does, shows the
// page on top as text, and turns typed commands into the same Forms events and commands that a
// real tap, text input or back press raises. Dialogs are answered by Answer (the console, or a
// test's queue).
using System;
using System.Collections.Generic;
using DiagnosticListener = System.Diagnostics.DiagnosticListener;
using System.Linq;
using System.Text;
using System.Threading;
using Acr.UserDialogs;
using AsNum.XFControls;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using ZendeTix.Droid;
using ZendeTix.Shared.Helpers.Settings;
using ZXing.Net.Mobile.Forms;

namespace ZendeTix.Launcher
{
    public class Phone
    {
        /// <summary>Answers a dialog with two buttons: its text in, yes or no out.</summary>
        public Func<string, bool> Answer { get; set; } = AskConsole;

        /// <summary>Every alert and action sheet shown, as printed.</summary>
        public List<string> Dialogs { get; } = new List<string>();

        /// <summary>
        /// Points every server address of the app at the given server, then starts the app as
        /// Android does: MainActivity is created and its OnCreate runs on the main thread.
        /// </summary>
        public void Start(string apiUrl, string socketUrl, string mediaUrl)
        {
            var settings = ApiSettings.Current;
            settings.CurrentVersion = ApiVersion.Stable;
            settings.LoginTokenUrl = apiUrl;
            settings.MainUrl = apiUrl;
            settings.WebSocketUrl = socketUrl;
            settings.DownloadUrl = mediaUrl;
            settings.IpUrl = mediaUrl;
            settings.VersionCheckUrl = mediaUrl;

            UserDialogs.ConfirmAnswer = c => Answer($"{c.Title}: {c.Message} [{c.OkText}/{c.CancelText}]");
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                var text = $"Alert: {alert.Title} - {alert.Message} [{alert.Accept}{(alert.Cancel == null ? "" : "/" + alert.Cancel)}]";
                Show(text);
                alert.SetResult(alert.Cancel != null && alert.Accept != null ? Answer(text) : true);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) =>
            {
                var text = $"Choose: {sheet.Title} [{string.Join("/", sheet.Buttons)}]";
                Show(text);
                sheet.SetResult(sheet.Buttons.FirstOrDefault(b => Answer(text + " " + b)) ?? sheet.Cancel);
            });

            Network.Watch();
            HeadlessPlatform.Run(() => new MainActivity().PerformCreate(null));
            Settle();
        }

        void Show(string text)
        {
            lock (Dialogs) Dialogs.Add(text);
            Console.WriteLine(text);
        }

        static bool AskConsole(string question)
        {
            Console.Write($"{question} (y/n) ");
            var answer = Console.ReadLine();
            return answer != null && answer.Trim().StartsWith("y", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Waits until the app has been quiet for a moment: nothing on the main thread and no reply due.</summary>
        public void Settle(int quietMs = 300, int timeoutMs = 15000)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            int quiet = 0;
            while (quiet < quietMs && DateTime.Now < end)
            {
                Thread.Sleep(50);
                quiet = HeadlessPlatform.WaitForIdle(TimeSpan.FromMilliseconds(5)) && !UserDialogs.IsLoading && Network.InFlight == 0 && !Busy() ? quiet + 50 : 0;
            }
        }

        /// <summary>The page on top is still at work (its refresh indicator shows), e.g. a playlist loading after a pause.</summary>
        bool Busy() => Main(() => Top.BindingContext is ZendeTix.Core.Foundation.ViewModelBase vm && vm.IsBusy);

        /// <summary>Counts the app's HTTP requests still waiting for their reply, as the phone's network indicator does.</summary>
        sealed class Network : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public static int InFlight;
            static readonly IDisposable watch = DiagnosticListener.AllListeners.Subscribe(new Network());

            public static void Watch() => GC.KeepAlive(watch);

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref InFlight);
                else if (e.Key == "System.Net.Http.Response") Interlocked.Decrement(ref InFlight);
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }

        /// <summary>Waits until the condition, read on the main thread, holds.</summary>
        public bool WaitFor(Func<bool> condition, int timeoutMs = 15000)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (DateTime.Now < end)
            {
                if (HeadlessPlatform.Run(condition)) return true;
                Thread.Sleep(50);
            }
            return false;
        }

        public T Main<T>(Func<T> func) => HeadlessPlatform.Run(func);

        // ---- what is on screen ----

        /// <summary>The page on top: a popup, else a modal page, else the current page of the main page.</summary>
        public Page Top => Main(() =>
        {
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null) return popup;
            var main = HeadlessPlatform.Application.MainPage;
            return Current(main.Navigation.ModalStack.LastOrDefault() ?? main);
        });

        static Page Current(Page page)
        {
            while (true)
            {
                if (page is NavigationPage nav) page = nav.CurrentPage;
                else if (page is TabbedPage tabs && tabs.CurrentPage != null) page = tabs.CurrentPage;
                else return page;
            }
        }

        /// <summary>The top page as text.</summary>
        public string Screen() => Main(() =>
        {
            var page = Top;
            var sb = new StringBuilder();
            sb.AppendLine($"=== {page.GetType().Name}: {page.Title}");
            if (HeadlessPlatform.Application.MainPage is NavigationPage nav && nav.RootPage is TabbedPage tabs && nav.CurrentPage == tabs && page == tabs.CurrentPage)
                sb.AppendLine("  tabs: " + string.Join(" | ", tabs.Children.Select((c, i) => (c == tabs.CurrentPage ? "*" : "") + i + " " + c.Title)));
            foreach (var item in page.ToolbarItems)
                sb.AppendLine($"  [toolbar] {Label(item, item.Text)}");
            if (page is ContentPage content && content.Content != null)
                Describe(content.Content, sb, 1);
            return sb.ToString();
        });

        static string Label(Element e, string text) => string.IsNullOrEmpty(e.StyleId) || e.StyleId == text ? $"\"{text}\"" : $"{e.StyleId} \"{text}\"";

        static void Describe(Element element, StringBuilder sb, int depth)
        {
            if (element is VisualElement ve && !ve.IsVisible) return;
            string pad = new string(' ', depth * 2);
            switch (element)
            {
                case ListView list:
                    var items = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    if (list.HeaderElement != null) Describe(list.HeaderElement, sb, depth + 1);
                    sb.AppendLine($"{pad}[list {list.StyleId}] {items.Count} items");
                    for (int i = 0; i < items.Count; i++)
                        sb.AppendLine($"{pad}  {i}: {string.Join(" | ", Texts(Cell(list, i)))}");
                    return;
                case Entry entry:
                    sb.AppendLine($"{pad}[entry {entry.StyleId}]{Off(entry)} \"{entry.Text}\" ({entry.Placeholder})");
                    return;
                case Button button:
                    sb.AppendLine($"{pad}[button]{Off(button)} {Label(button, button.Text)}");
                    return;
                case Switch sw:
                    sb.AppendLine($"{pad}[switch {sw.StyleId}] {(sw.IsToggled ? "on" : "off")}{Off(sw)}");
                    return;
                case RadioGroup radio:
                    var options = radio.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    sb.AppendLine($"{pad}[radio {radio.StyleId}]{Off(radio)} " + string.Join(" | ", options.Select((o, i) => (Equals(o, radio.SelectedItem) ? "*" : "") + i + " " + Property(o, radio.DisplayPath))));
                    return;
                case Picker picker:
                    sb.AppendLine($"{pad}[picker {picker.StyleId}]{Off(picker)} " + string.Join(" | ", Enumerable.Range(0, picker.Items.Count).Select(i => (i == picker.SelectedIndex ? "*" : "") + i + " " + picker.Items[i])));
                    return;
                case ZXingScannerView _:
                    sb.AppendLine($"{pad}[scanner] waiting for a code");
                    return;
                case ZXingBarcodeImageView code:
                    sb.AppendLine($"{pad}[qr code] {code.BarcodeValue}");
                    return;
                case Label label when !string.IsNullOrEmpty(label.Text):
                    // A sign with no letters (a status dot) says what it says by its colour.
                    string colour = label.Text.Any(char.IsLetterOrDigit) ? "" : $" ({label.TextColor.ToHex()})";
                    sb.AppendLine($"{pad}{(Tappable(label) ? "[tap] " : "")}{Label(label, label.Text)}{colour}");
                    return;
            }
            if (element is View view && Tappable(view))
                sb.AppendLine($"{pad}[tap {view.StyleId}]{Off(view)} {string.Join(" | ", Texts(view))}");
            foreach (var child in ((IElementController)element).LogicalChildren)
                Describe(child, sb, depth + 1);
        }

        static bool Tappable(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        /// <summary>False when the element or a view around it is disabled: the screen ignores it.</summary>
        static bool Enabled(Element e)
        {
            for (; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsEnabled) return false;
            return true;
        }

        static string Off(Element e) => Enabled(e) ? "" : " (disabled)";

        static T Usable<T>(T e, string target) where T : Element =>
            e == null || Enabled(e) ? e : throw new ArgumentException("disabled: " + target);

        static string Property(object o, string path) =>
            string.IsNullOrEmpty(path) ? o?.ToString() : o?.GetType().GetProperty(path)?.GetValue(o)?.ToString();

        static IEnumerable<string> Texts(Element element) =>
            Descendants(element).Select(RowText).Where(t => !string.IsNullOrEmpty(t));

        /// <summary>What a list row shows: texts (with the colour given them), switches, check boxes and coloured bars.</summary>
        static string RowText(Element e) => e switch
        {
            Label l when !string.IsNullOrEmpty(l.Text) && l.IsSet(Xamarin.Forms.Label.TextColorProperty) => $"{l.Text} ({l.TextColor.ToHex()})",
            Label l => l.Text,
            Button b => b.Text + Off(b),
            ImageButton ib => Text(ib) + Off(ib),
            Switch sw => (sw.IsToggled ? "[on]" : "[off]") + Off(sw),
            AsNum.XFControls.CheckBox box => (box.Checked ? "[x]" : "[ ]") + Off(box),
            Layout bar when ((IElementController)bar).LogicalChildren.Count == 0 && bar.IsSet(VisualElement.BackgroundColorProperty) => $"[bar {bar.BackgroundColor.ToHex()}]",
            _ => null,
        };

        static IEnumerable<Element> Descendants(Element element)
        {
            if (element == null) yield break;
            if (element is VisualElement ve && !ve.IsVisible) yield break;
            yield return element;
            var children = element is ViewCell cell ? new Element[] { cell.View }
                : element is ListView list && list.HeaderElement != null ? new[] { list.HeaderElement }.Concat(((IElementController)list).LogicalChildren).ToArray()
                : ((IElementController)element).LogicalChildren.ToArray();
            foreach (var child in children)
                foreach (var d in Descendants(child))
                    yield return d;
        }

        static Cell Cell(ListView list, int index) => ((ITemplatedItemsView<Cell>)list).TemplatedItems[index];

        // ---- finding things ----

        IEnumerable<Element> Everything(Page page)
        {
            var roots = new List<Element>();
            if (page is ContentPage cp) roots.Add(cp.Content);
            return roots.SelectMany(Descendants);
        }

        /// <summary>A view on the top page by x:Name, by its text or placeholder, or "#N" for the Nth entry (the Nth T when T is not an entry).</summary>
        public T Find<T>(string target) where T : Element => Main(() => FindIn<T>(Everything(Top), target));

        static T FindIn<T>(IEnumerable<Element> elements, string target) where T : Element
        {
            var all = elements.OfType<T>().ToList();
            if (target.StartsWith("#") && int.TryParse(target.Substring(1), out int n))
                return (typeof(T).IsAssignableFrom(typeof(Entry)) ? all.OfType<Entry>().Cast<T>() : all).Skip(n).FirstOrDefault();
            return all.FirstOrDefault(e => e.StyleId == target)
                ?? all.FirstOrDefault(e => Text(e) == target)
                ?? all.FirstOrDefault(e => Text(e)?.Contains(target) == true);
        }

        static string Text(Element e) => e switch
        {
            Entry entry => string.IsNullOrEmpty(entry.Placeholder) ? null : entry.Placeholder,
            Button b => b.Text,
            ImageButton ib => (ib.Source as FileImageSource)?.File,
            Label l => l.Text,
            MenuItem m => m.Text,
            Image i => (i.Source as FileImageSource)?.File,
            _ => null,
        };

        // ---- doing things ----

        /// <summary>Types the text into an entry, as the keyboard does.</summary>
        public void Enter(string target, string text)
        {
            Main(() => { (FindIn<Entry>(Everything(Top), target) ?? throw new ArgumentException("no entry " + target)).Text = text; return 0; });
            Settle();
        }

        /// <summary>The keyboard's action key on an entry.</summary>
        public void Done(string target)
        {
            Main(() => { (FindIn<Entry>(Everything(Top), target) ?? throw new ArgumentException("no entry " + target)).SendCompleted(); return 0; });
            Settle();
        }

        /// <summary>Taps a toolbar item, a button or a tappable view on the top page ("outside": beside a popup).</summary>
        public void Tap(string target)
        {
            Main(() =>
            {
                var page = Top;
                var tool = page.ToolbarItems.FirstOrDefault(t => t.StyleId == target || t.Text == target);
                if (tool != null) { ((IMenuItemController)tool).Activate(); return 0; }
                if (target == "outside" && page is Rg.Plugins.Popup.Pages.PopupPage popup) { popup.SendBackgroundClick(); return 0; }
                TapIn(Everything(page), target);
                return 0;
            });
            Settle();
        }

        static void TapIn(IEnumerable<Element> elements, string target)
        {
            var list = elements.ToList();
            var element = target == null ? list.OfType<View>().FirstOrDefault(Tappable) : FindIn<Element>(list, target);
            // "A > B": the B nearest to A (e.g. the delete icon of one tile among several).
            int near = target?.IndexOf(" > ") ?? -1;
            if (near > 0)
                for (Element e = FindIn<Element>(list, target.Substring(0, near)); e != null && (element = FindIn<Element>(Descendants(e), target.Substring(near + 3))) == null; e = e.Parent) { }
            switch (Usable(element, target))
            {
                case null: throw new ArgumentException("nothing to tap: " + target);
                case Button button: ((IButtonController)button).SendClicked(); return;
                case ImageButton image: ((IButtonController)image).SendClicked(); return;
            }
            // The tap lands on the element and goes to the nearest view that takes taps.
            for (Element e = element; e != null; e = e.Parent)
                if (e is View v && Tappable(v)) { TapView(v); return; }
            throw new ArgumentException("not tappable: " + target);
        }

        static void TapView(View view)
        {
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                tap.SendTapped(view);
        }

        ListView List(string name) =>
            FindIn<ListView>(Everything(Top), name) ?? throw new ArgumentException("no list " + name);

        /// <summary>Taps row index of a list, as a finger on the row does.</summary>
        public void TapItem(string list, int index)
        {
            Main(() =>
            {
                var view = List(list);
                view.NotifyRowTapped(index, Cell(view, index));
                return 0;
            });
            Settle();
        }

        /// <summary>Taps a button or tappable view inside row index of a list (target null: the row's first tappable view).</summary>
        public void TapInItem(string list, int index, string target)
        {
            Main(() => { TapIn(Descendants(Cell(List(list), index)), target); return 0; });
            Settle();
        }

        /// <summary>Pulls a list down to refresh it.</summary>
        public void Pull(string list)
        {
            Main(() => { ((IListViewController)List(list)).SendRefreshing(); return 0; });
            Settle();
        }

        /// <summary>Swipes row index and chooses one of its context actions.</summary>
        public void Swipe(string list, int index, string action)
        {
            Main(() =>
            {
                var cell = Cell(List(list), index);
                var item = cell.ContextActions.FirstOrDefault(m => m.Text == action || m.StyleId == action)
                    ?? throw new ArgumentException("no action " + action);
                ((IMenuItemController)item).Activate();
                return 0;
            });
            Settle();
        }

        public void Toggle(string target)
        {
            Main(() => { var sw = Usable(FindIn<Switch>(Everything(Top), target), target); sw.IsToggled = !sw.IsToggled; return 0; });
            Settle();
        }

        /// <summary>Flips the switch inside row index of a list.</summary>
        public void ToggleInItem(string list, int index)
        {
            Main(() => { var sw = Usable(Descendants(Cell(List(list), index)).OfType<Switch>().First(), "switch"); sw.IsToggled = !sw.IsToggled; return 0; });
            Settle();
        }

        /// <summary>Picks option index of a radio group or picker.</summary>
        public void Pick(string target, int index)
        {
            Main(() =>
            {
                var element = Usable((View)FindIn<Picker>(Everything(Top), target) ?? FindIn<RadioGroup>(Everything(Top), target), target);
                if (element is RadioGroup radio) radio.SelectedItem = radio.ItemsSource.Cast<object>().ElementAt(index);
                else if (element is Picker picker) picker.SelectedIndex = index;
                else throw new ArgumentException("no radio group or picker " + target);
                return 0;
            });
            Settle();
        }

        public void Tab(int index)
        {
            Main(() =>
            {
                var tabs = Descendant<TabbedPage>(HeadlessPlatform.Application.MainPage) ?? throw new InvalidOperationException("no tabs");
                tabs.CurrentPage = tabs.Children[index];
                return 0;
            });
            Settle();
        }

        static T Descendant<T>(Page page) where T : Page => page switch
        {
            T t => t,
            NavigationPage nav => nav.Navigation.NavigationStack.Select(Descendant<T>).FirstOrDefault(p => p != null),
            _ => null,
        };

        /// <summary>The back key: a popup closes, else the page on top handles it as Android's back key.</summary>
        public void Back()
        {
            Main(() =>
            {
                var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                if (popup != null)
                {
                    if (!popup.SendBackButtonPressed()) PopupNavigation.Instance.PopAsync();
                    return 0;
                }
                var main = HeadlessPlatform.Application.MainPage;
                var modal = main.Navigation.ModalStack.LastOrDefault();
                if (modal != null)
                {
                    if (!modal.SendBackButtonPressed()) main.Navigation.PopModalAsync();
                    return 0;
                }
                main.SendBackButtonPressed();
                return 0;
            });
            Settle();
        }

        /// <summary>Holds the text in front of the camera of the scanner on screen.</summary>
        public void Scan(string text)
        {
            Main(() => Everything(Top).OfType<ZXingScannerView>().First().RaiseScanResult(text));
            Settle();
        }

        /// <summary>The file the user picks next in the gallery.</summary>
        public void PickMedia(string path) => Plugin.Media.CrossMedia.NextPick = path;
    }
}
