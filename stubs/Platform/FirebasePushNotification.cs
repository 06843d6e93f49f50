// Stand-in for Plugin.FirebasePushNotification: the device's token and notifications the phone's OS delivers.
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Essentials;

namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationManager Current { get; } = new FirebasePushNotificationManager();
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) => Data = data;

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationManager
    {
        // Made once per device and kept in the device folder.
        public string Token
        {
            get
            {
                var file = Path.Combine(FileSystem.AppDataDirectory, "firebase-token");
                if (!File.Exists(file))
                    File.WriteAllText(file, Guid.NewGuid().ToString("N") + ":" + Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }

        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

        // What the phone's OS does when a push message arrives for this app.
        public void Deliver(IDictionary<string, object> data) =>
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
    }
}
