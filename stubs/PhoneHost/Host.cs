// Stand-in for the phone project's Forms platform (Forms.Init, LoadApplication): services, main thread, page events, alerts.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PriraZo.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PriraZo.PhoneHost
{
    public static class Host
    {
        static readonly Rectangle Screen = new Rectangle(0, 0, 411, 823);
        static readonly object AlertSubscriber = new object();
        static BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly MainThreadContext Context = new MainThreadContext();
        static int mainThreadId;
        internal static bool Quit;

        public static void Init()
        {
            queue = new BlockingCollection<Action>();
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneInfo();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<IBaseUrl>(new BaseUrl());
            DependencyService.RegisterSingleton<IMediaService>(new MediaService());
            BecomeMainThread();
        }

        public static void Attach(Application app)
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(AlertSubscriber, Page.AlertSignalName);
            // Every page alert is printed and answered true at once, so an awaited DisplayAlert
            // returns as if accepted; on Android a dialog is shown and the task completes only
            // when the user answers.
            MessagingCenter.Subscribe<Page, AlertArguments>(AlertSubscriber, Page.AlertSignalName, (page, args) =>
            {
                Console.WriteLine($"ALERT: {args.Title}: {args.Message}");
                args.SetResult(true);
            });
            app.DescendantAdded += (s, e) => Enable(e.Element);
            app.PropertyChanging += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && app.MainPage != null)
                    Appear(app.MainPage, false);
            };
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    ShowMainPage(app);
            };
            ShowMainPage(app);
        }

        public static bool RunUntil(Func<bool> done, TimeSpan timeout)
        {
            BecomeMainThread();
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                var left = timeout - clock.Elapsed;
                if (left <= TimeSpan.Zero)
                    return done();
                if (queue.TryTake(out var action, left < TimeSpan.FromMilliseconds(50) ? left : TimeSpan.FromMilliseconds(50)))
                    action();
            }
            return true;
        }

        internal static void Post(Action action) => queue.Add(action);

        static void BecomeMainThread()
        {
            mainThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(Context);
        }

        static void ShowMainPage(Application app)
        {
            if (app.MainPage == null)
                return;
            EnableTree(app.MainPage);
            app.MainPage.Layout(Screen);
            Appear(app.MainPage, true);
            PrintShown();
        }

        static void EnableTree(Element element)
        {
            Enable(element);
            foreach (var child in ((IElementController)element).LogicalChildren)
                EnableTree(child);
        }

        // What a renderer does for each element it gets.
        static void Enable(Element element)
        {
            if (!(element is IVisualElementController visual) || visual.IsPlatformEnabled)
                return;
            visual.IsPlatformEnabled = true;
            if (element is NavigationPage nav)
            {
                nav.Pushed += OnPushed;
                nav.Popped += OnPopped;
                nav.PoppedToRoot += OnPopped;
            }
            if (element is FlyoutPage flyout)
            {
                ((IFlyoutPageController)flyout).FlyoutBounds = new Rectangle(0, 0, 320, Screen.Height);
                ((IFlyoutPageController)flyout).DetailBounds = Screen;
                flyout.PropertyChanging += OnDetailChanging;
                flyout.PropertyChanged += OnDetailChanged;
            }
        }

        static void OnPushed(object sender, NavigationEventArgs e)
        {
            var stack = ((NavigationPage)sender).Navigation.NavigationStack;
            if (stack.Count > 1)
                Appear(stack[stack.Count - 2], false);
            Show(e.Page);
        }

        static void OnPopped(object sender, NavigationEventArgs e)
        {
            foreach (var page in (e as PoppedToRootEventArgs)?.PoppedPages ?? new[] { e.Page })
                Appear(page, false);
            Show(((NavigationPage)sender).CurrentPage);
        }

        static void OnDetailChanging(object sender, Xamarin.Forms.PropertyChangingEventArgs e)
        {
            if (e.PropertyName == nameof(FlyoutPage.Detail))
                Appear(((FlyoutPage)sender).Detail, false);
        }

        static void OnDetailChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var flyout = (FlyoutPage)sender;
            if (e.PropertyName == nameof(FlyoutPage.Detail) && flyout.Detail != null)
                Show(flyout.Detail);
        }

        static void Show(Page page)
        {
            var e = page.Parent;
            while (e != null && !(e is Application))
                e = e.Parent;
            if (e == null)
                return;
            page.Layout(Screen);
            Appear(page, true);
            PrintShown();
        }

        // Forms tells a NavigationPage's current page itself; a FlyoutPage's two pages are the platform's to tell.
        static void Appear(Page page, bool appearing)
        {
            if (page == null)
                return;
            if (appearing)
                page.SendAppearing();
            else
                page.SendDisappearing();
            if (page is FlyoutPage flyout)
            {
                Appear(flyout.Flyout, appearing);
                Appear(flyout.Detail, appearing);
            }
        }

        static void PrintShown() => Console.WriteLine("PAGE: " + Describe(Application.Current.MainPage));

        static string Describe(Page page) =>
            page is NavigationPage nav ? Describe(nav.CurrentPage)
            : page is FlyoutPage flyout ? flyout.GetType().Name + " > " + Describe(flyout.Detail)
            : page.GetType().Name + " " + page.Title;

        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Host.Post(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }

        class PhoneInfo : Xamarin.Forms.Internals.DeviceInfo
        {
            public override Size PixelScreenSize => new Size(Screen.Width * ScalingFactor, Screen.Height * ScalingFactor);

            public override Size ScaledScreenSize => Screen.Size;

            /// <summary>
            /// The screen size and scale are fixed values here, while the Android platform reads
            /// them from the device's display.
            /// </summary>
            public override double ScalingFactor => 2.625;
        }

        class PlatformServices : IPlatformServices
        {
            static readonly HttpClient Http = new HttpClient();

            public bool IsInvokeRequired => Thread.CurrentThread.ManagedThreadId != mainThreadId;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light, while the Android platform reports the phone's current system theme.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Post(action);

            /// <summary>
            /// Android returns a ticker that drives Forms animations; this one throws
            /// NotImplementedException, so any animation that asks for a ticker fails instead of
            /// running.
            /// </summary>
            public Ticker CreateTicker() => throw new NotImplementedException(); // nothing animates

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            // Android's sizes in dp, in NamedSize order.
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
                new double[] { 14, 10, 14, 17, 22, 16, 96, 24, 16, 12 }[(int)size];

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

            public IIsolatedStorageFile GetUserStoreForApplication() => new AppStore();

            /// <summary>
            /// Only prints the URI, while Android starts an activity that opens it.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine("OPEN: " + uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback) =>
                Task.Delay(interval).ContinueWith(_ => Post(() =>
                {
                    if (callback())
                        StartTimer(interval, callback);
                }));

            /// <summary>
            /// Android finishes the activity; this only sets the flag that ends the RunUntil loop
            /// in Program.
            /// </summary>
            public void QuitApplication() => Quit = true;

            // A rough text measurement: half the font size per character, wrapped to the width given.
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                var text = (view is Label l ? l.Text ?? l.FormattedText?.ToString() : view is Button b ? b.Text
                    : view is InputView i ? i.Text ?? i.Placeholder : null) ?? "";
                var fontSize = view is IFontElement f && f.FontSize > 0 ? f.FontSize : 14;
                var width = text.Length * fontSize * 0.5;
                var lines = width > widthConstraint ? Math.Ceiling(width / widthConstraint) : 1;
                var height = lines * fontSize * 1.4;
                return view is Label ? new SizeRequest(new Size(Math.Min(width, widthConstraint), height))
                    : new SizeRequest(new Size(Math.Min(Math.Max(width + 16, 40), widthConstraint), Math.Max(height + 16, 40)));
            }
        }

        // The app's private storage (Forms' image cache): a folder in the device folder.
        class AppStore : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(FileSystem.AppDataDirectory, "IsolatedStorage", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// Returns an empty dictionary, so the Device.Styles entries that the Android platform
            /// supplies, such as the title, body and caption styles, are missing.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class BaseUrl : IBaseUrl
        {
            public string Get() => new Uri(AppContext.BaseDirectory).AbsoluteUri;
        }

        // The phone's gallery: a Pictures folder in the device folder.
        class MediaService : IMediaService
        {
            public void SaveImageFromByte(byte[] imageByte, string filename)
            {
                // filename is the mime type, e.g. "image/png".
                var path = Path.Combine(Directory.CreateDirectory(Path.Combine(FileSystem.AppDataDirectory, "Pictures")).FullName,
                    $"PriraZo_{DateTime.Now:yyyyMMdd_HHmmss_fff}.{filename.Split('/').Last().Split('+')[0]}");
                File.WriteAllBytes(path, imageByte);
                Console.WriteLine("SAVED: " + path);
            }
        }
    }
}
