// Stand-in for Xamarin.Essentials (the members the app calls): a device kept in the user's local app data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory => Directory.CreateDirectory(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
            "PriraZo")).FullName;
    }

    /// <summary>
    /// Keeps each value as plain text in a file named after the escaped key, while
    /// Xamarin.Essentials encrypts values with the Android keystore.
    /// </summary>
    public static class SecureStorage
    {
        static string KeyFile(string key) => Path.Combine(
            Directory.CreateDirectory(Path.Combine(FileSystem.AppDataDirectory, "SecureStorage")).FullName, Uri.EscapeDataString(key));

        public static Task<string> GetAsync(string key) =>
            Task.FromResult(File.Exists(KeyFile(key)) ? File.ReadAllText(KeyFile(key)) : null);

        public static Task SetAsync(string key, string value)
        {
            File.WriteAllText(KeyFile(key), value ?? throw new ArgumentNullException(nameof(value)));
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            var existed = File.Exists(KeyFile(key));
            File.Delete(KeyFile(key));
            return existed;
        }
    }

    public enum DeviceType
    {
        Unknown,
        Physical,
        Virtual
    }

    public static class DeviceInfo
    {
        public static string Name => Environment.MachineName;

        /// <summary>
        /// Always Physical, while Xamarin.Essentials reports Virtual when running on an emulator.
        /// </summary>
        public static DeviceType DeviceType => DeviceType.Physical;
    }

    public static class Launcher
    {
        /// <summary>
        /// Only prints the URI, while Xamarin.Essentials hands it to the system to open in another
        /// app.
        /// </summary>
        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine("OPEN: " + uri);
            return Task.CompletedTask;
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class Placemark
    {
        public string PostalCode { get; set; }
    }

    // The device's position and postal code: "device.txt" in the device folder, key=value lines a person may edit.
    static class DeviceSettings
    {
        public static Dictionary<string, string> Read()
        {
            var file = Path.Combine(FileSystem.AppDataDirectory, "device.txt");
            if (!File.Exists(file))
                File.WriteAllText(file, "latitude=42.0347\nlongitude=-93.6200\npostalCode=50010\n");
            return File.ReadAllLines(file).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                .ToDictionary(p => p[0].Trim(), p => p[1].Trim());
        }

        public static Location Position(Dictionary<string, string> s) => new Location(
            double.Parse(s["latitude"], CultureInfo.InvariantCulture), double.Parse(s["longitude"], CultureInfo.InvariantCulture));
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(DeviceSettings.Position(DeviceSettings.Read()));
    }

    public static class Geocoding
    {
        // Knows the one place in the device's settings: a location within ~5 km of it has its postal code.
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location)
        {
            var s = DeviceSettings.Read();
            var here = DeviceSettings.Position(s);
            var near = Math.Abs(here.Latitude - location.Latitude) < 0.05 && Math.Abs(here.Longitude - location.Longitude) < 0.05;
            return Task.FromResult(near ? new[] { new Placemark { PostalCode = s["postalCode"] } } : Enumerable.Empty<Placemark>());
        }
    }
}
