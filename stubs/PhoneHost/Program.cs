// Stand-in for the phone project's start (MainActivity): the app runs until Ctrl-C.
using System;
using Xamarin.Forms;

namespace PriraZo.PhoneHost
{
    public static class Program
    {
        public static void Main()
        {
            Host.Init();
            var app = new App();
            Host.Attach(app);
            app.SendStart();
            var stop = false;
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stop = true;
            };
            Host.RunUntil(() => stop || Host.Quit, TimeSpan.MaxValue);
        }
    }
}
