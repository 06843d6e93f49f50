using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.AspNetCore.Builder;
using PriraZo.PhoneHost;
using PriraZo.Server;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using Menu = PriraZo.Pages.Menu;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PriraZo.Tests
{
    /// <summary>
    /// One run of the app as a person starts it: a new device folder, the stand-in server on a
    /// free loopback port, the host's platform, and a new App.
    /// </summary>
    public sealed class TestApp : IDisposable
    {
        public const string User = "farmer";
        public const string Password = "harvest2024";

        private readonly WebApplication _server;
        private readonly TextWriter _console = Console.Out;
        private readonly StringBuilder _output = new StringBuilder();
        private readonly TextWriter _writer;

        public App App { get; }

        public string Url { get; }

        public string Output
        {
            get { lock (_writer) { return _output.ToString(); } }
        }

        public TestApp(bool signedIn = false, string device = null, WebApplication server = null)
        {
            // The synchronized writer locks on itself, as Output does.
            _writer = TextWriter.Synchronized(new StringWriter(_output));
            Console.SetOut(_writer);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", device ?? Directory.CreateTempSubdirectory("prirazo-").FullName);
            if (server == null)
            {
                _server = server = StubServer.Create("http://127.0.0.1:" + ClosedPort());
                server.StartAsync().GetAwaiter().GetResult();
            }
            Url = server.Urls.First() + "/";
            Environment.SetEnvironmentVariable("PRIRAZO_SERVER_URL", Url);
            App.ZipCode = "00000";
            if (signedIn)
            {
                SecureStorage.SetAsync("username", User).Wait();
                SecureStorage.SetAsync("password", Password).Wait();
            }

            Host.Init();
            App = new App();
            Host.Attach(App);
            App.SendStart();
            if (signedIn)
            {
                Assert.True(RunUntil(() => App.MainPage is Menu), Output);
            }
        }

        /// <summary>A free loopback port, where nothing listens: a server that is down.</summary>
        public static int ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The stand-in server this run started, to share with a second device.</summary>
        public WebApplication Server => _server;

        public bool RunUntil(Func<bool> done, int seconds = 10)
        {
            return Host.RunUntil(done, TimeSpan.FromSeconds(seconds));
        }

        /// <summary>The page on top of the current navigation stack.</summary>
        public Page Top
        {
            get
            {
                Page page = App.MainPage;
                while (true)
                {
                    if (page is FlyoutPage flyout)
                    {
                        page = flyout.Detail;
                    }
                    else if (page is NavigationPage navigation)
                    {
                        page = navigation.CurrentPage;
                    }
                    else
                    {
                        return page;
                    }
                }
            }
        }

        public static T Find<T>(Element root, Func<T, bool> where = null) where T : Element
        {
            foreach (Element child in ((IElementController)root).LogicalChildren)
            {
                if (child is T match && (where == null || where(match)))
                {
                    return match;
                }
                var found = Find(child, where);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>Fires the view's tap recognizers as a tap on the screen does.</summary>
        public static void Tap(View view)
        {
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            {
                tap.SendTapped(view);
            }
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            // The server's stop must not wait on the app's main-thread queue, which nothing pumps now.
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            _server?.StopAsync().GetAwaiter().GetResult();
        }
    }
}
