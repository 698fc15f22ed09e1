// Stand-in for Android.Content (Context, intents, broadcasts, shared preferences), Android.Content.PM and Android.Content.Res.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AndroidStandIn;
namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string LocationService = "location";
        public const string ConnectivityService = "connectivity";
        /// <summary>
        /// Only these three names give a service here, and every other name, including real
        /// services such as notifications or alarms, gives null, unlike Android.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
            ConnectivityService => Inputs.Connectivity,
            LocationService => Inputs.Location,
            _ => null,
        };
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Prefs.Get(name);
        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.Shared;
        public virtual Context ApplicationContext => DeviceState.Application ?? this;
        public virtual Android.Content.PM.ApplicationInfo ApplicationInfo => new Android.Content.PM.ApplicationInfo();
        public virtual Android.Content.PM.PackageManager PackageManager => new Android.Content.PM.DevicePackageManager();
        public virtual void StartActivity(Intent intent) => Activities.Start(intent, this, -1);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public virtual void SendBroadcast(Intent intent) => Broadcasts.Send(intent);
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Broadcasts.Register(this, receiver, filter);
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Broadcasts.Unregister(receiver);
    }
    public class ContextWrapper : Context
    {
        Context baseContext;
        // The base context of an activity or the application (Android's ContextImpl).
        public virtual Context BaseContext => baseContext ??= new ContextImpl();
        sealed class ContextImpl : Context { }
    }
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";
        internal readonly string Action;
        internal readonly Type Component;
        internal ActivityFlags Flags;
        internal Android.Net.Uri Data;
        internal string MimeType;
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        public Intent(string action) => Action = action;
        /// <summary>
        /// The packageContext argument is ignored and only the type is kept, whereas Android takes
        /// the package name of the component from that context.
        /// </summary>
        public Intent(Context packageContext, Type type) => Component = type;
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, Android.OS.IParcelable value) => Put(name, value);
        public string GetStringExtra(string name) => Extra(name) as string;
        public int GetIntExtra(string name, int defaultValue) => Extra(name) is int i ? i : defaultValue;
        public Intent SetData(Android.Net.Uri data) { Data = data; MimeType = null; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; MimeType = type; return this; }
        public static Intent CreateChooser(Intent target, string title) => new Intent("android.intent.action.CHOOSER").Put("android.intent.extra.INTENT", target).Put("android.intent.extra.TITLE", title);
        internal Intent Put(string name, object value) { extras[name] = value; return this; }
        internal object Extra(string name) => extras.TryGetValue(name, out var v) ? v : null;
        // One line for the screen: action, data, type, or the chooser with its target.
        internal string Describe()
        {
            if (Extra("android.intent.extra.INTENT") is Intent t) return $"chooser \"{Extra("android.intent.extra.TITLE")}\": {t.Describe()}";
            var s = Component != null ? Component.FullName : Action;
            if (Data != null) s += " " + Data;
            if (MimeType != null) s += " " + MimeType;
            return s;
        }
    }
    public class IntentFilter : Java.Lang.Object
    {
        internal readonly string Action;
        public IntentFilter(string action) => Action = action;
    }
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute { }
    public interface ISharedPreferences : IDisposable
    {
        bool GetBoolean(string key, bool defValue);
        float GetFloat(string key, float defValue);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }
    public interface ISharedPreferencesEditor : IDisposable
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
    }
    public enum FileCreationMode { Private = 0 }
    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 1, GrantWriteUriPermission = 2, ClearTop = 0x4000000, NoHistory = 0x40000000 }
    public class DialogClickEventArgs : EventArgs
    {
        internal DialogClickEventArgs(int which) => Which = which;
        public int Which { get; }
    }
}
namespace Android.Content.PM
{
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2 }
    [Flags]
    public enum ConfigChanges { KeyboardHidden = 0x20, Orientation = 0x80, ScreenSize = 0x400 }
    [Flags]
    public enum PackageInfoFlags : long { MatchDefaultOnly = 0x10000 }
    public abstract class PackageManager : Java.Lang.Object
    {
        public abstract IList<ResolveInfo> QueryIntentActivities(Android.Content.Intent intent, PackageInfoFlags flags);
    }
    // The apps on the device: this app's activities, a camera, a browser/viewer and the settings.
    internal sealed class DevicePackageManager : PackageManager
    {
        /// <summary>
        /// The flags are ignored here, so MatchDefaultOnly filters nothing, whereas Android then
        /// lists only activities that accept the DEFAULT category. Each match is also a single
        /// ResolveInfo with no fields set, while Android fills in the activity's details.
        /// </summary>
        public override IList<ResolveInfo> QueryIntentActivities(Android.Content.Intent intent, PackageInfoFlags flags)
        {
            bool found = intent.Component != null ? typeof(Android.App.Activity).IsAssignableFrom(intent.Component)
                : intent.Action is "android.media.action.IMAGE_CAPTURE" or Android.Content.Intent.ActionView || intent.Action.StartsWith("android.settings.");
            return found ? new List<ResolveInfo> { new ResolveInfo() } : new List<ResolveInfo>();
        }
    }
    public class ResolveInfo : Java.Lang.Object { }
    public class ApplicationInfo : Java.Lang.Object
    {
        // The label the launcher shows: the main activity's [Activity(Label)].
        public Java.Lang.ICharSequence NonLocalizedLabel
        {
            get
            {
                var label = AppTypes(DeviceState.Application?.GetType().Assembly).Select(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()).FirstOrDefault(a => a != null && a.MainLauncher)?.Label;
                return label == null ? null : new Chars(label);
            }
        }
        internal static IEnumerable<Type> AppTypes(Assembly a)
        {
            if (a == null) return Type.EmptyTypes;
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
        sealed class Chars : Java.Lang.Object, Java.Lang.ICharSequence
        {
            readonly string s;
            internal Chars(string s) => this.s = s;
            public override string ToString() => s;
        }
    }
}
namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Shared = new Resources();
        internal Resources() { }
        public virtual string GetString(int id) => ResourceTable.GetString(id);
        public virtual bool GetBoolean(int id) => ResourceTable.GetBool(id);
        public virtual Android.Graphics.Drawables.Drawable GetDrawable(int id) => ResourceTable.GetDrawable(id);
        public virtual Android.Util.DisplayMetrics DisplayMetrics => new Android.Util.DisplayMetrics { WidthPixels = Screen.Width, HeightPixels = Screen.Height, Density = Screen.Density };
    }
    public sealed class Configuration : Java.Lang.Object { }
}
