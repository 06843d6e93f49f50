// Stand-in for Microsoft.AppCenter Analytics and Crashes: each call writes one line to stderr.
using System;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name) => Console.Error.WriteLine("ANALYTICS: " + name);
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception) =>
            Console.Error.WriteLine("CRASHES: " + exception.GetType().Name + ": " + exception.Message);
    }
}
