// Stand-in for Xamarin.Forms.Platform.Android (the Forms Android platform; Android cannot run
// here): the headless platform. It gives Forms its platform services (one main-thread queue for
// BeginInvokeOnMainThread, timers and animations; sizes; hashing; HTTP; app storage), and, as
// Android's platform does, creates the exported renderer of each element of a page when the page
// is shown and sends Appearing/Disappearing. HeadlessPlatform's public members are the host's
// and tests' way in; they are not part of the Forms API.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class HeadlessPlatform
    {
        static Looper Main => Looper.MainLooper;

        // ---- the main thread ----

        public static bool IsMainThread => Main.IsCurrentThread;

        /// <summary>Queues the action on the main thread (what BeginInvokeOnMainThread does).</summary>
        public static void Post(Action action) => Main.Post(action);

        /// <summary>Runs the action on the main thread and waits; its exception is rethrown to the caller.</summary>
        public static void Run(Action action) => Main.Run(action);
        public static T Run<T>(Func<T> func) => Main.Run(func);

        /// <summary>Runs async work on the main thread (awaits continue there) and waits until it ends.</summary>
        public static void Invoke(Func<Task> func) => Main.Invoke(func);
        public static T Invoke<T>(Func<Task<T>> func) => Main.Invoke(func);

        /// <summary>Waits until nothing is queued or running on the main thread (timers not yet due do not count).</summary>
        public static bool WaitForIdle(TimeSpan timeout) => Main.WaitForIdle(timeout);

        /// <summary>Exceptions that escaped main-thread work (a phone would crash); also printed to stderr.</summary>
        public static IReadOnlyList<Exception> UnhandledExceptions => Main.UnhandledExceptions;

        // ---- what the app asked of the device ----

        /// <summary>Every URI the app opened (Device.OpenUri), oldest first; each is also printed.</summary>
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        /// <summary>Raised when the app asks to quit (Application.Quit).</summary>
        public static event EventHandler QuitRequested;

        /// <summary>Where Application.Properties and other app storage are kept: $ZENDETIX_HOME/forms (default ~/.zendetix/forms).</summary>
        public static string DataDirectory { get; set; } = Path.Combine(
            Environment.GetEnvironmentVariable("ZENDETIX_HOME") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zendetix"),
            "forms");

        /// <summary>The screen in device-independent units (a 1080x1920 phone at scale 3).</summary>
        public static Size ScreenSize { get; } = new Size(360, 640);

        // ---- the app and its renderers ----

        public static Application Application { get; private set; }
        public static global::Android.App.Activity Activity { get; private set; }

        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        static readonly List<Page> shown = new List<Page>();

        /// <summary>The renderer the platform created for the element, or null.</summary>
        public static IVisualElementRenderer GetRenderer(VisualElement element)
            => element != null && renderers.TryGetValue(element, out var r) ? r : null;

        /// <summary>
        /// Walks the element and its logical children (page content, layout children, navigation
        /// stack, tabs) and, for each visual element that has a registered renderer and none yet,
        /// creates it (Context constructor if it has one, else the parameterless one) and calls
        /// SetElement once; effects attach then. Done automatically for every page shown and for
        /// elements added to it later.
        /// </summary>
        public static void CreateRenderers(Element root)
        {
            // As Android's platform does when an element gets its native view: alerts and other
            // work a page put off until then run now.
            if (root is VisualElement shownElement) shownElement.IsPlatformEnabled = true;
            if (root is VisualElement ve && GetRenderer(ve) == null)
            {
                var type = Registrar.Registered.GetHandlerTypeForObject(ve);
                if (type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type))
                {
                    var context = Activity ?? global::Android.App.Application.Context;
                    var renderer = type.GetConstructor(new[] { typeof(Context) }) != null
                        ? (IVisualElementRenderer)Activator.CreateInstance(type, context)
                        : (IVisualElementRenderer)Activator.CreateInstance(type);
                    renderers.Add(ve, renderer);
                    renderer.SetElement(ve);
                }
            }
            if (root is NavigationPage nav && !hooked.TryGetValue(nav, out _))
            {
                hooked.Add(nav, null);
                nav.Pushed += OnPushed;
                nav.Popped += OnPopped;
                nav.PoppedToRoot += OnPopped;
            }
            if (root is TabbedPage tabs && !hooked.TryGetValue(tabs, out _))
            {
                hooked.Add(tabs, null);
                tabs.PropertyChanging += OnTabChanging;
                tabs.PropertyChanged += OnTabChanged;
            }
            foreach (var child in ((IElementController)root).LogicalChildren.ToList())
                CreateRenderers(child);
        }

        static readonly ConditionalWeakTable<Page, object> hooked = new ConditionalWeakTable<Page, object>();

        /// <summary>The page is in a shown root page and is the current page of each navigation or tabbed page above it.</summary>
        static bool IsOnScreen(Page page)
        {
            Element child = page;
            for (var parent = page.Parent; parent is Page p; child = p, parent = p.Parent)
            {
                if (p is NavigationPage np && np.CurrentPage != child) return false;
                if (p is TabbedPage tp && tp.CurrentPage != child) return false;
                page = p;
            }
            lock (shown) return shown.Contains(page);
        }

        // What Android's NavigationPage and TabbedPage renderers do: the page leaving the screen
        // gets Disappearing, the page coming on it Appearing.
        static void OnPushed(object sender, NavigationEventArgs e)
        {
            var nav = (NavigationPage)sender;
            var stack = nav.Navigation.NavigationStack;
            if (stack.Count > 1) ((IPageController)stack[stack.Count - 2]).SendDisappearing();
            if (IsOnScreen(e.Page)) ((IPageController)e.Page).SendAppearing();
        }

        static void OnPopped(object sender, NavigationEventArgs e)
        {
            var nav = (NavigationPage)sender;
            if (e is PoppedToRootEventArgs toRoot)
                foreach (var p in toRoot.PoppedPages) ((IPageController)p).SendDisappearing();
            else
                ((IPageController)e.Page).SendDisappearing();
            if (nav.CurrentPage != null && IsOnScreen(nav.CurrentPage)) ((IPageController)nav.CurrentPage).SendAppearing();
        }

        static void OnTabChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == nameof(TabbedPage.CurrentPage) && ((TabbedPage)sender).CurrentPage is Page old)
                ((IPageController)old).SendDisappearing();
        }

        static void OnTabChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TabbedPage.CurrentPage) && ((TabbedPage)sender).CurrentPage is Page now && IsOnScreen(now))
                ((IPageController)now).SendAppearing();
        }

        // ---- start-up ----

        internal static void Initialize()
        {
            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            // The platform's own renderers first, so that an app's [assembly: ExportRenderer] for the
            // same element type, read next, replaces them.
            Registrar.Registered.Register(typeof(Entry), typeof(EntryRenderer));
            Registrar.Registered.Register(typeof(ListView), typeof(ListViewRenderer));
            Registrar.Registered.Register(typeof(ScrollView), typeof(ScrollViewRenderer));
            Registrar.Registered.Register(typeof(TabbedPage), typeof(AppCompat.TabbedPageRenderer));
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        internal static void LoadApplication(global::Android.App.Activity activity, Application app)
        {
            if (Application != null)
            {
                Application.PropertyChanging -= OnAppPropertyChanging;
                Application.PropertyChanged -= OnAppPropertyChanged;
                Application.ModalPushed -= OnModalPushed;
                Application.ModalPopping -= OnModalPopping;
                Application.ModalPopped -= OnModalPopped;
                lock (shown) shown.Clear();
            }
            Activity = activity;
            Application = app;
            Application.Current = app;
            app.PropertyChanging += OnAppPropertyChanging;
            app.PropertyChanged += OnAppPropertyChanged;
            app.ModalPushed += OnModalPushed;
            app.ModalPopping += OnModalPopping;
            app.ModalPopped += OnModalPopped;
            app.SendStart();
            if (app.MainPage != null)
                Show(app.MainPage);
        }

        static void OnAppPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage) && Application.MainPage != null)
                Hide(Application.MainPage);
        }

        static void OnAppPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(Application.MainPage) || Application.MainPage == null)
                return;
            if (Application.NavigationProxy.ModalStack.Count == 0)
                Show(Application.MainPage);
            else
                CreateRenderers(Application.MainPage); // under a modal page: it appears when the modals are popped

        }

        static void OnModalPushed(object sender, ModalPushedEventArgs e)
        {
            var below = Application.NavigationProxy.ModalStack.Reverse().Skip(1).FirstOrDefault() ?? Application.MainPage;
            if (below != null) Hide(below);
            Show(e.Modal);
        }

        static void OnModalPopping(object sender, ModalPoppingEventArgs e) => Hide(e.Modal);

        static void OnModalPopped(object sender, ModalPoppedEventArgs e)
        {
            var top = Application.NavigationProxy.ModalStack.LastOrDefault() ?? Application.MainPage;
            if (top != null) Show(top);
        }

        /// <summary>A root page (MainPage or a modal) comes on screen: renderers, then Appearing.</summary>
        static void Show(Page page)
        {
            lock (shown)
            {
                if (shown.Contains(page)) return;
                shown.Add(page);
            }
            page.DescendantAdded += OnDescendantAdded;
            CreateRenderers(page);
            ((IPageController)page).SendAppearing();
        }

        static void Hide(Page page)
        {
            lock (shown)
            {
                if (!shown.Remove(page)) return;
            }
            page.DescendantAdded -= OnDescendantAdded;
            ((IPageController)page).SendDisappearing();
        }

        static void OnDescendantAdded(object sender, ElementEventArgs e) => CreateRenderers(e.Element);

        internal static void OnQuit()
        {
            Console.WriteLine("Application quit requested");
            QuitRequested?.Invoke(null, EventArgs.Empty);
        }
    }

    sealed class HeadlessPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();
        static readonly HashSet<Timer> timers = new HashSet<Timer>();
        static bool assembliesLoaded;

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

        public Ticker CreateTicker() => new HeadlessTicker();

        /// <summary>As on a phone, every assembly of the app is loaded: all in the program's folder.</summary>
        public Assembly[] GetAssemblies()
        {
            if (!assembliesLoaded)
            {
                assembliesLoaded = true;
                var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
                foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                {
                    var name = Path.GetFileNameWithoutExtension(file);
                    if (loaded.Contains(name) || name.StartsWith("System.") || name.StartsWith("Microsoft.") || name.StartsWith("xunit") || name.StartsWith("testhost") || name == "netstandard" || name == "mscorlib")
                        continue;
                    try { Assembly.Load(AssemblyName.GetAssemblyName(file)); }
                    catch (BadImageFormatException) { }
                    catch (FileLoadException) { }
                }
            }
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        /// <summary>Android's text sizes in sp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new DirectoryStore(HeadlessPlatform.DataDirectory);

        public void OpenUriAction(Uri uri)
        {
            Console.WriteLine("OpenUri: " + uri);
            lock (HeadlessPlatform.OpenedUris) HeadlessPlatform.OpenedUris.Add(uri);
        }

        /// <summary>Repeats on the main thread every interval while the callback returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Looper.MainLooper.Post(() =>
            {
                var again = false;
                try { again = callback(); }
                finally
                {
                    if (again) timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else { lock (timers) timers.Remove(timer); timer.Dispose(); }
                }
            }));
            lock (timers) timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => HeadlessPlatform.OnQuit();

        /// <summary>About 8 units a character by 20 high for text, 40x40 otherwise, within the constraints.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? (view as Editor)?.Text;
            var size = text != null ? new Size(Math.Max(8, text.Length * 8), 20) : new Size(40, 40);
            size = new Size(Math.Min(size.Width, widthConstraint), Math.Min(size.Height, heightConstraint));
            return new SizeRequest(size);
        }
    }

    /// <summary>Animation frames: about 60 a second on the main thread while Forms has animations running.</summary>
    sealed class HeadlessTicker : Ticker
    {
        Timer timer;
        int queued;

        protected override void EnableTimer()
        {
            timer = timer ?? new Timer(_ =>
            {
                if (Interlocked.Exchange(ref queued, 1) == 1) return;
                Looper.MainLooper.Post(() => { queued = 0; SendSignals(); });
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    sealed class HeadlessDeviceInfo : DeviceInfo
    {
        public HeadlessDeviceInfo() { CurrentOrientation = DeviceOrientation.Portrait; }
        public override Size PixelScreenSize => new Size(HeadlessPlatform.ScreenSize.Width * ScalingFactor, HeadlessPlatform.ScreenSize.Height * ScalingFactor);
        public override Size ScaledScreenSize => HeadlessPlatform.ScreenSize;
        public override double ScalingFactor => 3;
    }

    /// <summary>No system styles on this host: an empty dictionary.</summary>
    sealed class HeadlessSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Application.Properties, kept in PropertyStore.forms in the data folder.</summary>
    sealed class PropertiesStore : IDeserializer
    {
        static string FilePath => Path.Combine(HeadlessPlatform.DataDirectory, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> result = new Dictionary<string, object>();
            if (File.Exists(FilePath))
                using (var stream = File.OpenRead(FilePath))
                    result = (IDictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream);
            return Task.FromResult(result);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(HeadlessPlatform.DataDirectory);
            using (var stream = File.Create(FilePath))
                new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }

    /// <summary>App storage in a folder.</summary>
    sealed class DirectoryStore : IIsolatedStorageFile
    {
        readonly string root;
        public DirectoryStore(string root) { this.root = root; }
        string PathOf(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(PathOf(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(PathOf(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(PathOf(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(PathOf(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.None);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(path)));
            return Task.FromResult<Stream>(new FileStream(PathOf(path), mode, access, share));
        }
    }
}
