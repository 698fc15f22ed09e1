// Stand-in for Android.Locations, Android.Net, Android.Util, Android.Text, Android.Provider, Android.Media and Android.Webkit.
using System;
using System.Collections.Generic;
using System.Linq;
namespace Android.Locations
{
    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Android.OS.Bundle extras);
    }
    public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }
    public enum Accuracy { NoRequirement = 0, Fine = 1, Coarse = 2 }
    public class Location : Java.Lang.Object { public virtual double Latitude { get; set; } public virtual double Longitude { get; set; } }
    public class Criteria : Java.Lang.Object { public Accuracy Accuracy { get; set; } }
    public class LocationManager : Java.Lang.Object
    {
        public const string FusedProvider = "fused";
        public const string GpsProvider = "gps";
        static readonly string[] Providers = { FusedProvider, GpsProvider, "network", "passive" };
        internal readonly List<ILocationListener> Listeners = new List<ILocationListener>();
        internal LocationManager() { }
        // The device has no location switch: every provider is on.
        public bool IsProviderEnabled(string provider) => Providers.Contains(provider);
        /// <summary>
        /// minTimeMs and minDistanceM are ignored, so listeners hear every fix that Deliver
        /// receives, unthrottled, unlike on Android.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
        {
            if (!Providers.Contains(provider)) throw new ArgumentException("invalid provider: " + (provider ?? "null"));
            lock (Listeners) if (!Listeners.Contains(listener)) Listeners.Add(listener);
        }
        public void RemoveUpdates(ILocationListener listener) { lock (Listeners) Listeners.Remove(listener); }
        /// <summary>
        /// This always returns gps, whatever the criteria and enabledOnly, while Android picks from
        /// the providers that meet the criteria.
        /// </summary>
        public string GetBestProvider(Criteria criteria, bool enabledOnly) => GpsProvider;
        // A fix from the device: each listener still registered when the UI thread gets to it is told.
        internal void Deliver(Location fix)
        {
            ILocationListener[] now;
            lock (Listeners) now = Listeners.ToArray();
            AndroidStandIn.UiThread.Post(() =>
            {
                foreach (var l in now)
                {
                    bool still;
                    lock (Listeners) still = Listeners.Contains(l);
                    if (still) l.OnLocationChanged(fix);
                }
            });
        }
    }
}
namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        sealed class Text : Uri { }
        string text;
        internal string StandInFile { get; private set; }
        internal static Uri StandInMake(string text, string filePath) => new Text { text = text, StandInFile = filePath };
        /// <summary>
        /// A null string gives a Uri whose text is null here, while Android's Uri.parse throws
        /// NullPointerException.
        /// </summary>
        public static Uri Parse(string uriString) => StandInMake(uriString, uriString != null && uriString.StartsWith("file://") ? System.Uri.UnescapeDataString(uriString.Substring(7)) : null);
        public static Uri FromFile(Java.IO.File file) => StandInMake("file://" + file.Path, file.Path);
        public override string ToString() => text;
    }
    public enum ConnectivityType { Mobile = 0, Wifi = 1, Ethernet = 9 }
    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType type) => Type = type;
        /// <summary>
        /// This is always true, so the stub never reports a lost connection.
        /// </summary>
        public bool IsConnectedOrConnecting => true;
        public ConnectivityType Type { get; }
    }
    public class ConnectivityManager : Java.Lang.Object
    {
        internal ConnectivityManager() { }
        internal volatile NetworkInfo Active = new NetworkInfo(ConnectivityType.Wifi);
        public virtual NetworkInfo ActiveNetworkInfo => Active;
    }
}
namespace Android.Util
{
    [Flags] public enum Base64Flags { Default = 0, NoPadding = 1, NoWrap = 2 }
    public static class Base64
    {
        // Android's decoder: characters outside the alphabet (line breaks, spaces) are skipped, padding is optional.
        public static byte[] Decode(string str, Base64Flags flags)
        {
            var s = new string((str ?? "").TakeWhile(c => c != '=').Where(c => c is >= 'A' and <= 'Z' or >= 'a' and <= 'z' or >= '0' and <= '9' or '+' or '/').ToArray());
            if (s.Length % 4 == 1) throw new ArgumentException("bad base-64");
            return Convert.FromBase64String(s.PadRight((s.Length + 3) / 4 * 4, '='));
        }
        public static byte[] Decode(byte[] input, Base64Flags flags) => Decode(System.Text.Encoding.ASCII.GetString(input), flags);
    }
    public static class Log
    {
        /// <summary>
        /// Lines go to standard error, not to the system log that Android's Log writes to.
        /// </summary>
        static int Write(char level, string tag, string msg) { var line = $"{level}/{tag}: {msg}"; Console.Error.WriteLine(line); return line.Length; }
        public static int Debug(string tag, string msg) => Write('D', tag, msg);
        public static int Warn(string tag, string msg) => Write('W', tag, msg);
        public static int Error(string tag, string msg) => Write('E', tag, msg);
    }
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }
    public interface IAttributeSet { }
    public static class Patterns
    {
        // Android's WEB_URL shape: optional scheme and user info, a domain with a TLD or an IPv4 address, optional port and path.
        const string Ip = @"(?:25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)(?:\.(?:25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)){3}";
        const string Domain = @"(?:[a-zA-Z0-9](?:[a-zA-Z0-9\-]{0,61}[a-zA-Z0-9])?\.)+[a-zA-Z]{2,63}";
        const string User = @"(?:[a-zA-Z0-9$\-_.+!*'(),;?&=]|%[a-fA-F0-9]{2})";
        const string Url = @"(?:(?i:https?|rtsp)://(?:" + User + "{1,64}(?::" + User + "{1,25})?@)?)?";
        public static Java.Util.Regex.Pattern WebUrl { get; } = new Java.Util.Regex.Pattern(
            "(?:" + Url + ")(?:" + Domain + "|" + Ip + @")(?::\d{1,5})?(?:/(?:[a-zA-Z0-9;/?:@&=#~\-.+!*'(),_$]|%[a-fA-F0-9]{2})*)?");
    }
}
namespace Android.Text { public class TextChangedEventArgs : EventArgs { } }
namespace Android.Provider
{
    public sealed class Settings : Java.Lang.Object { public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS"; }
    public sealed class MediaStore : Java.Lang.Object { public const string ExtraOutput = "output"; }
}
namespace Android.Media
{
    public enum Orientation { Undefined = 0, Normal = 1, FlipHorizontal = 2, Rotate180 = 3, FlipVertical = 4, Transpose = 5, Rotate90 = 6, Transverse = 7, Rotate270 = 8 }
}
namespace Android.Webkit
{
    public class MimeTypeMap : Java.Lang.Object
    {
        /// <summary>
        /// Only these eight extensions are known, so others that Android maps, such as gif or mp4,
        /// give null here.
        /// </summary>
        static readonly Dictionary<string, string> Types = new Dictionary<string, string>
        {
            ["pdf"] = "application/pdf", ["png"] = "image/png", ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg",
            ["txt"] = "text/plain", ["html"] = "text/html", ["htm"] = "text/html", ["xml"] = "text/xml",
        };
        MimeTypeMap() { }
        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();
        // As Android: the part after the last dot of the last path segment, query and fragment cut off; "" if none.
        public static string GetFileExtensionFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return "";
            url = url.Split('#')[0].Split('?')[0];
            var name = url.Substring(url.LastIndexOf('/') + 1);
            int dot = name.LastIndexOf('.');
            return dot >= 0 && System.Text.RegularExpressions.Regex.IsMatch(name, @"^[a-zA-Z_0-9.\-()%]+$") ? name.Substring(dot + 1) : "";
        }
        public string GetMimeTypeFromExtension(string extension) => extension != null && Types.TryGetValue(extension.ToLowerInvariant(), out var t) ? t : null;
    }
}
