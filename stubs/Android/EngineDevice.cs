// Stand-in for the phone's system side: data folder, activity stack (ActivityManager), dialogs on screen, toasts, external apps, camera, broadcasts, shared preferences.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
namespace AndroidStandIn
{
    public static class DeviceState
    {
        static string dataDir;
        static readonly List<Dialog> dialogs = new List<Dialog>();
        internal static readonly List<Activity> stack = new List<Activity>();
        // Battery as the sticky BATTERY_CHANGED intent reports it.
        public static int BatteryLevel = 80;
        public static Android.OS.BatteryPlugged? Plugged;
        public static HashSet<string> Permissions { get; } = new HashSet<string>();
        internal static string PermissionsFile => Path.Combine(DataDir, "permissions");

        public static string DataDir
        {
            get => dataDir ?? (DataDir = Path.Combine(Path.GetTempPath(), "standin-device"));
            set
            {
                // Another phone: the permissions granted to the app on it (kept in its data folder).
                bool other = dataDir != Path.GetFullPath(value);
                dataDir = Path.GetFullPath(value);
                foreach (var d in new[] { "files", "prefs", "sdcard/Pictures", "sdcard/Download" }) Directory.CreateDirectory(Path.Combine(dataDir, d));
                if (other) lock (Permissions) { Permissions.Clear(); if (File.Exists(PermissionsFile)) Permissions.UnionWith(File.ReadAllLines(PermissionsFile)); }
                // SpecialFolder.Personal on Linux reads XDG_DOCUMENTS_DIR: the app's SQLite file goes to <data>/files, as on Android.
                System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path.Combine(dataDir, "files"));
            }
        }
        public static Application Application { get; set; }
        public static Activity TopActivity { get { lock (stack) return stack.LastOrDefault(); } }
        public static IReadOnlyList<Activity> Stack { get { lock (stack) return stack.ToArray(); } }
        public static List<string> Toasts { get; } = new List<string>();
        public static List<string> ExternalIntents { get; } = new List<string>();
        // Exceptions that reached the UI loop (on a phone: "Unfortunately, the app has stopped").
        public static List<string> Crashes { get; } = new List<string>();
        // The dialog in front: the newest open one of the top activity (or of no activity).
        public static Dialog TopDialog
        {
            get
            {
                var top = TopActivity;
                lock (dialogs) return Camera.Pending != null ? null : dialogs.LastOrDefault(d => d.Owner == top || d.Owner == null);
            }
        }
        public static void ShowDialog(Dialog d) { lock (dialogs) { dialogs.Remove(d); dialogs.Add(d); } }
        public static void DismissDialog(Dialog d) { lock (dialogs) dialogs.Remove(d); }
        public static PhoneWindow WindowOf(Dialog d) => d.Win;
        public static string TitleOf(Dialog d) => d.Title;
        internal static void DismissDialogsOf(Activity a) { foreach (var d in OpenDialogs.Where(d => d.Owner == a)) d.Cancel(); }
        internal static Dialog[] OpenDialogs { get { lock (dialogs) return dialogs.ToArray(); } }

        // The back key, on the UI thread.
        public static void Back() => UiThread.Invoke(Activities.Back);

        internal static void Crash(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            lock (Crashes) Crashes.Add(e.GetType().FullName + ": " + e.Message);
            Console.Error.WriteLine("FATAL EXCEPTION: main\n" + e);
        }

        // Closes every activity and forgets the session (a fresh boot; files in DataDir stay).
        public static void Reset()
        {
            UiThread.Invoke(() =>
            {
                Camera.Pending = null;
                try { Activities.Remove(Stack.ToList()); } catch (Exception e) { Crash(e); }
                foreach (var d in OpenDialogs) DismissDialog(d);
                Broadcasts.Clear();
                lock (Inputs.Location.Listeners) Inputs.Location.Listeners.Clear();
                Prefs.Clear();
            });
            lock (Toasts) Toasts.Clear();
            lock (ExternalIntents) ExternalIntents.Clear();
            lock (Crashes) Crashes.Clear();
            Application = null;
        }
    }

    // The camera app: answers a pending IMAGE_CAPTURE request with a picture file.
    public static class Camera
    {
        internal static (Activity caller, int code, Intent intent)? Pending;
        public static bool Waiting => Pending != null;
        public static void Capture(string imageFile)
        {
            if (!File.Exists(imageFile)) throw new FileNotFoundException("no such image", imageFile);
            UiThread.Invoke(() =>
            {
                var (caller, code, intent) = Pending ?? throw new InvalidOperationException("no app is waiting for a picture");
                var output = (intent.Extra(Android.Provider.MediaStore.ExtraOutput) as Android.Net.Uri)?.StandInFile;
                if (output != null) File.Copy(imageFile, output, true);
                Pending = null;
                Activities.Return(caller, code, Result.Ok);
            });
        }
        internal static void Cancel()
        {
            var (caller, code, _) = Pending.Value;
            Pending = null;
            Activities.Return(caller, code, Result.Canceled);
        }
    }

    // The back stack of the app's one task, with Android's lifecycle order. Runs on the UI thread.
    internal static class Activities
    {
        static List<Activity> Stack => DeviceState.stack;
        static Activity Top => Stack.LastOrDefault();

        internal static void Start(Intent intent, Context from, int requestCode) => UiThread.Post(() => DoStart(intent, from as Activity, requestCode));

        static void DoStart(Intent intent, Activity caller, int requestCode)
        {
            if (intent.Component == null) { External(intent, caller, requestCode); return; }
            var type = intent.Component;
            var attr = type.GetCustomAttribute<ActivityAttribute>();
            var mode = attr?.LaunchMode ?? Android.Content.PM.LaunchMode.Multiple;
            var existing = Stack.LastOrDefault(a => a.GetType() == type);
            bool keep = mode != Android.Content.PM.LaunchMode.Multiple;
            if (existing != null && (mode == Android.Content.PM.LaunchMode.SingleTask || intent.Flags.HasFlag(ActivityFlags.ClearTop)))
            {
                ClearTo(existing, keep, intent);
                return;
            }
            else if (existing != null && existing == Top && mode == Android.Content.PM.LaunchMode.SingleTop) { Renew(existing); return; }
            Launch(type, intent, requestCode >= 0 ? caller : null, requestCode);
        }

        static void Launch(Type type, Intent intent, Activity resultTo, int requestCode)
        {
            var prev = Top;
            if (prev != null && prev.State == Life.Resumed) prev.LcPause();
            var a = (Activity)Activator.CreateInstance(type);
            a.Intent = intent; a.ResultTo = resultTo; a.RequestCode = requestCode;
            lock (Stack) Stack.Add(a);
            try { a.LcCreate(); a.LcStart(); a.LcResume(); }
            catch { lock (Stack) Stack.Remove(a); throw; }
            if (prev != null && Stack.Contains(prev))
            {
                prev.LcStop();
                if (prev.Intent != null && prev.Intent.Flags.HasFlag(ActivityFlags.NoHistory)) Finish(prev);
            }
        }

        // A kept instance gets the new intent: paused, then resumed (Android's onNewIntent path).
        static void Renew(Activity a)
        {
            // The new intent is dropped and the activity keeps its first Intent, whereas Android
            // passes the new one to onNewIntent.
            if (a.State == Life.Resumed) a.LcPause();
            BringUp(a);
        }

        static void BringUp(Activity a)
        {
            if (a.State == Life.Stopped) a.LcStart();
            if (a.State != Life.Resumed) a.LcResume();
        }

        // Finished activities leave the stack; the one below the old top comes back before they are stopped and destroyed.
        internal static void Remove(List<Activity> gone)
        {
            if (gone.Count == 0) return;
            var top = Top;
            lock (Stack) foreach (var a in gone) { a.Finishing = true; Stack.Remove(a); }
            if (gone.Contains(top) && top.State == Life.Resumed) top.LcPause();
            // Always Canceled with no data, because activities here have no SetResult; Android
            // hands the caller whatever result the finished activity set.
            foreach (var a in gone) if (a.ResultTo != null && Stack.Contains(a.ResultTo)) a.ResultTo.LcResult(a.RequestCode, Result.Canceled, null);
            if (gone.Contains(top) && Top != null && !Top.Finishing && Camera.Pending == null) BringUp(Top);
            foreach (var a in gone.OrderByDescending(x => x == top))
            {
                if (a.State != Life.Stopped && a.State != Life.Created) { if (a.State == Life.Resumed) a.LcPause(); a.LcStop(); }
                DeviceState.DismissDialogsOf(a);
                Broadcasts.UnregisterAll(a);
                a.LcDestroy();
            }
        }

        internal static void Finish(Activity a)
        {
            if (a.Finishing) return;
            a.Finishing = true;
            UiThread.Post(() => { if (Stack.Contains(a)) Remove(new List<Activity> { a }); });
        }

        // Activity.navigateUpTo: finishes up to the target if it is in the stack (else just the source); a single-top target is kept.
        // A source that has just called Finish is still in the task; from the call on, the source down to the target are finishing.
        internal static void NavigateUpTo(Activity source, Intent up)
        {
            Activity parent;
            lock (Stack)
            {
                int from = Stack.IndexOf(source);
                if (from < 0) return;
                int to = Stack.FindLastIndex(from, a => a.GetType() == up.Component && a != source);
                parent = to < 0 ? null : Stack[to];
                for (int i = to < 0 ? from : to + 1; i <= from; i++) Stack[i].Finishing = true;
            }
            UiThread.Post(() => NavigateUp(source, parent, up));
        }

        static void NavigateUp(Activity source, Activity parent, Intent up)
        {
            if (parent == null || !Stack.Contains(parent)) { if (Stack.Contains(source)) Remove(new List<Activity> { source }); return; }
            var mode = parent.GetType().GetCustomAttribute<ActivityAttribute>()?.LaunchMode ?? Android.Content.PM.LaunchMode.Multiple;
            ClearTo(parent, mode != Android.Content.PM.LaunchMode.Multiple || up.Flags.HasFlag(ActivityFlags.ClearTop), up);
        }

        // Finishes what is above target; a kept target gets the intent, else a new instance replaces it.
        static void ClearTo(Activity target, bool keep, Intent intent)
        {
            var gone = Stack.Skip(Stack.IndexOf(target) + (keep ? 1 : 0)).ToList();
            if (keep) { if (gone.Count > 0) Remove(gone); else Renew(target); return; }
            Launch(target.GetType(), intent, null, -1);
            Remove(gone);
        }

        // The back key: the front dialog, else the camera app, else the top activity.
        internal static void Back()
        {
            var d = DeviceState.TopDialog;
            if (d != null) { if (d.Cancelable) d.Cancel(); return; }
            if (Camera.Pending != null) { Camera.Cancel(); return; }
            Top?.OnBackPressed();
        }

        // Results from another app come back before the caller resumes.
        internal static void Return(Activity caller, int code, Result result)
        {
            if (!Stack.Contains(caller)) return;
            caller.LcResult(code, result, null);
            if (caller == Top) BringUp(caller);
        }

        static void External(Intent intent, Activity caller, int requestCode)
        {
            string line = intent.Describe();
            if (intent.Action == "android.media.action.IMAGE_CAPTURE")
            {
                Camera.Pending = (caller, requestCode, intent);
                if (caller.State == Life.Resumed) caller.LcPause();
                caller.LcStop();
                line = "camera: waiting for a picture -> " + ((intent.Extra(Android.Provider.MediaStore.ExtraOutput) as Android.Net.Uri)?.StandInFile ?? "(no file)");
            }
            lock (DeviceState.ExternalIntents) DeviceState.ExternalIntents.Add(line);
        }
    }

    internal enum Life { New, Created, Started, Resumed, Paused, Stopped, Destroyed }

    // Registered receivers; delivery is posted to the UI thread, as Android does.
    internal static class Broadcasts
    {
        static readonly List<(Context ctx, BroadcastReceiver r, IntentFilter f)> receivers = new List<(Context, BroadcastReceiver, IntentFilter)>();
        internal static Intent Register(Context ctx, BroadcastReceiver r, IntentFilter f)
        {
            if (r != null) lock (receivers) receivers.Add((ctx, r, f));
            // Only BATTERY_CHANGED gives a sticky intent here; Android returns the last sticky
            // broadcast for any matching action.
            if (f.Action != Intent.ActionBatteryChanged) return null;
            var b = new Intent(Intent.ActionBatteryChanged);
            b.Put("level", DeviceState.BatteryLevel); b.Put("scale", 100);
            b.Put("status", (int)(DeviceState.Plugged == null ? Android.OS.BatteryStatus.Discharging : DeviceState.BatteryLevel >= 100 ? Android.OS.BatteryStatus.Full : Android.OS.BatteryStatus.Charging));
            b.Put("plugged", (int)(DeviceState.Plugged ?? 0));
            return b;
        }
        internal static void Unregister(BroadcastReceiver r)
        {
            lock (receivers) if (receivers.RemoveAll(e => e.r == r) == 0) throw new ArgumentException("Receiver not registered: " + r);
        }
        internal static void UnregisterAll(Context ctx) { lock (receivers) receivers.RemoveAll(e => e.ctx == ctx); }
        internal static void Clear() { lock (receivers) receivers.Clear(); }
        internal static void Send(Intent intent)
        {
            lock (receivers)
                foreach (var (ctx, r, f) in receivers.Where(e => e.f.Action == intent.Action).ToArray())
                    UiThread.Post(() => { lock (receivers) if (!receivers.Any(e => e.r == r)) return; r.OnReceive(ctx, intent); });
        }
    }

    // One store per name, kept in <data>/prefs/<name>.xml in Android's shared_prefs format.
    internal sealed class Prefs : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, Prefs> open = new Dictionary<string, Prefs>();
        static readonly object Removed = new object();
        readonly string file;
        readonly Dictionary<string, object> map = new Dictionary<string, object>();

        internal static Prefs Get(string name)
        {
            var file = Path.Combine(DeviceState.DataDir, "prefs", name + ".xml");
            lock (open) return open.TryGetValue(file, out var p) ? p : open[file] = new Prefs(file);
        }
        internal static void Clear() { lock (open) open.Clear(); }

        Prefs(string file)
        {
            this.file = file;
            if (!File.Exists(file)) return;
            foreach (var e in XDocument.Load(file).Root.Elements())
            {
                string k = (string)e.Attribute("name"), v = (string)e.Attribute("value");
                // Only boolean and float entries come back typed; int, long and set entries, which
                // Android also writes, become the element's text.
                map[k] = e.Name.LocalName switch
                {
                    "boolean" => v == "true",
                    "float" => float.Parse(v, CultureInfo.InvariantCulture),
                    _ => e.Value,
                };
            }
        }
        object Value(string key) { lock (map) return map.TryGetValue(key, out var v) ? v : null; }
        public bool GetBoolean(string key, bool defValue) => Value(key) is object v ? (bool)v : defValue;
        public float GetFloat(string key, float defValue) => Value(key) is object v ? (float)v : defValue;
        public string GetString(string key, string defValue) => Value(key) is object v ? (string)v : defValue;
        public ISharedPreferencesEditor Edit() => new Editor(this);

        void Apply(Dictionary<string, object> changes)
        {
            lock (map)
            {
                foreach (var (k, v) in changes) if (v == Removed) map.Remove(k); else map[k] = v;
                var root = new XElement("map", map.Select(kv => kv.Value switch
                {
                    bool b => new XElement("boolean", new XAttribute("name", kv.Key), new XAttribute("value", b ? "true" : "false")),
                    float f => new XElement("float", new XAttribute("name", kv.Key), new XAttribute("value", f.ToString("R", CultureInfo.InvariantCulture))),
                    _ => new XElement("string", new XAttribute("name", kv.Key), kv.Value),
                }));
                File.WriteAllText(file, "<?xml version='1.0' encoding='utf-8' standalone='yes' ?>\n" + root + "\n");
            }
        }

        // Buffers changes until Commit; the last change of a key wins; usable again after Commit.
        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly Prefs prefs;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            internal Editor(Prefs p) => prefs = p;
            ISharedPreferencesEditor Put(string k, object v) { lock (changes) changes[k] = v; return this; }
            public ISharedPreferencesEditor PutString(string key, string value) => value == null ? Remove(key) : Put(key, value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) => Put(key, Removed);
            public bool Commit()
            {
                Dictionary<string, object> c;
                lock (changes) { c = new Dictionary<string, object>(changes); changes.Clear(); }
                // A failed write throws here, instead of Commit returning false as it does on
                // Android.
                prefs.Apply(c);
                return true;
            }
        }
    }
}
