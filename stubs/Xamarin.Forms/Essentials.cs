// Stand-in for Xamarin.Essentials (not served here): preferences kept for the process as invariant strings, as Android
// keeps them; the network state, which a test may set; the share sheet, printed; the device's platform.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static string Get(string key, string defaultValue)
        {
            lock (values) return values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static double Get(string key, double defaultValue) =>
            double.Parse(Get(key, defaultValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);

        public static void Set(string key, string value)
        {
            lock (values)
                if (value == null) values.Remove(key);
                else values[key] = value;
        }

        public static void Set(string key, double value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Clear()
        {
            lock (values) values.Clear();
        }
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        /// <summary>
        /// Internet until set; the real property is read-only and follows the device.
        /// </summary>
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public class ShareTextRequest
    {
        public string Uri { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine($"[share] {request.Title}: {request.Text} {request.Uri}");
            return Task.CompletedTask;
        }
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Always "Android" here; Xamarin.Essentials reports the running device's platform, as a
        /// DevicePlatform value rather than a string.
        /// </summary>
        public static string Platform => "Android";
    }
}
