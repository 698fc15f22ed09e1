// Stand-in for Android.OS: Bundle, Build (the device's identity), Environment (public folders under the device's data folder), StrictMode, battery enums.
using System;
using System.Collections.Generic;
namespace Android.OS
{
    public interface IBinder { }
    public interface IParcelable { }
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> map = new Dictionary<string, object>();
        public Bundle() { }
        public int GetInt(string key, int defaultValue) => map.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public void PutInt(string key, int value) => map[key] = value;
    }
    public enum BuildVersionCodes { Tiramisu = 33, UpsideDownCake = 34 }
    public class Build : Java.Lang.Object
    {
        internal static string manufacturer = "Google", model = "Pixel 7", product = "panther";
        public static string Manufacturer => manufacturer;
        public static string Model => model;
        public static string Fingerprint => $"google/{product}/{product}:{(int)VERSION.sdk - 20}/UQ1A.240205.004/11269751:user/release-keys";
        public static string Product => product;
        public class VERSION : Java.Lang.Object
        {
            internal static BuildVersionCodes sdk = BuildVersionCodes.UpsideDownCake;
            public static BuildVersionCodes SdkInt => sdk;
        }
    }
    public class Environment : Java.Lang.Object
    {
        public static string DirectoryPictures => "Pictures";
        public static string DirectoryDownloads => "Download";
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(System.IO.Path.Combine(AndroidStandIn.DeviceState.DataDir, "sdcard", type));
    }
    public sealed class StrictMode : Java.Lang.Object
    {
        /// <summary>
        /// Does nothing in this stub, while Android installs the policy for the whole process.
        /// </summary>
        public static void SetVmPolicy(VmPolicy policy) { }
        public sealed class VmPolicy : Java.Lang.Object
        {
            VmPolicy() { }
            public sealed class Builder : Java.Lang.Object { public Builder() { } public VmPolicy Build() => new VmPolicy(); }
        }
    }
    public enum BatteryStatus { Charging = 2, Discharging = 3, Full = 5 }
    [Flags] public enum BatteryPlugged { Ac = 1, Usb = 2, Wireless = 4 }
}
