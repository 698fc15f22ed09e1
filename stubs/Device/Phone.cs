// Stand-in for the phone running the app: boots the app's process, shows the front screen as text and takes the user's input (also the tests' API).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidStandIn;
namespace StandInDevice
{
    public sealed class Phone
    {
        int toasts, intents, crashes;
        public string FirstScreen { get; private set; }

        // Boots the app as Android does: the [Application] class through its (handle, ownership) ctor, OnCreate, then the launcher activity.
        public static Phone Start(string dataDir = null)
        {
            DeviceState.Reset();
            DeviceState.DataDir = dataDir ?? DeviceState.DataDir;
            var types = TypesOf(FindApp());
            var appType = types.First(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            var launcher = types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            UiThread.Invoke(() =>
            {
                var a = (Application)Activator.CreateInstance(appType, (nint)0, Android.Runtime.JniHandleOwnership.DoNotTransfer);
                DeviceState.Application = a;
                a.OnCreate();
                a.StartActivity(new Intent(a, launcher));
            });
            var phone = new Phone();
            // The launcher's own screen, as soon as it is resumed (a splash is gone once the loop settles).
            UiThread.Invoke(() => phone.FirstScreen = phone.Screen());
            phone.Settle();
            return phone;
        }

        // The app: the assembly beside the device that references the stand-in platform and declares an [Application].
        static Assembly FindApp()
        {
            foreach (var f in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                Assembly a;
                try { if (!AssemblyName.GetAssemblyName(f).Name.Equals("Android") && (a = Assembly.LoadFrom(f)).GetReferencedAssemblies().Any(n => n.Name == "Android")
                        && TypesOf(a).Any(t => t.GetCustomAttribute<ApplicationAttribute>() != null)) return a; }
                catch (Exception e) when (e is BadImageFormatException || e is FileLoadException) { }
            }
            throw new InvalidOperationException("no app with an [Application] class beside the device");
        }

        static Type[] TypesOf(Assembly a)
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        public Activity Top => DeviceState.TopActivity;
        public Dialog Dialog => DeviceState.TopDialog;
        // The front window's content: the open dialog, else the top activity.
        View Front => Dialog is Dialog d ? DeviceState.WindowOf(d).Content : (Top?.Window as PhoneWindow)?.Content;
        public View Find(string id) => (Front is View f ? AndroidStandIn.Screen.Find(f, id) : null) ?? throw new InvalidOperationException("no view " + id + " on the screen");

        // The front screen, then the toasts, external apps and crashes since the last command.
        public string Screen()
        {
            var sb = new StringBuilder();
            var top = Top;
            var dialog = Dialog;
            if (top == null) sb.AppendLine("== (no activity: the app is closed) ==");
            else if (AndroidStandIn.Camera.Waiting) sb.AppendLine($"== camera app, for {top.GetType().Name} (camera <image> takes the picture, back cancels) ==");
            else if (dialog != null)
            {
                sb.AppendLine($"== {top.GetType().Name} / dialog{(DeviceState.TitleOf(dialog) is string t && !(dialog is AlertDialog) ? " \"" + t + "\"" : "")} ==");
                sb.Append(AndroidStandIn.Screen.Render(DeviceState.WindowOf(dialog).Content));
            }
            else
            {
                sb.AppendLine($"== {top.GetType().Name} \"{top.Title}\" ==");
                sb.Append(AndroidStandIn.Screen.Render(((PhoneWindow)top.Window).Content));
            }
            lock (DeviceState.Toasts) foreach (var s in DeviceState.Toasts.Skip(toasts)) sb.AppendLine("toast: " + s);
            lock (DeviceState.ExternalIntents) foreach (var s in DeviceState.ExternalIntents.Skip(intents)) sb.AppendLine("external: " + s);
            lock (DeviceState.Crashes) foreach (var s in DeviceState.Crashes.Skip(crashes)) sb.AppendLine("crash: " + s);
            return sb.ToString();
        }

        string Act(Action a)
        {
            lock (DeviceState.Toasts) toasts = DeviceState.Toasts.Count;
            lock (DeviceState.ExternalIntents) intents = DeviceState.ExternalIntents.Count;
            lock (DeviceState.Crashes) crashes = DeviceState.Crashes.Count;
            UiThread.Invoke(a);
            return Settle();
        }
        string Settle() { UiThread.RunUntilIdle(); return Screen(); }

        public string Tap(string id) => Act(() => Input.Tap(Find(id)));
        public string Type(string id, string text) => Act(() => Input.Type(Find(id), text));
        public string Item(string list, int position) => Act(() => Input.Item(Find(list), position));
        public string Draw(string id, params (float x, float y)[] points) => Act(() => Input.Draw(Find(id), points));
        public string Back() => Act(DeviceState.Back);
        public string Camera(string image) => Act(() => AndroidStandIn.Camera.Capture(image));
        public string Gps(double lat, double lon) => Act(() => Inputs.Gps(lat, lon));
        public string Network(string state) => Act(() => Inputs.Network(state));
        public string Wait(int ms) { Thread.Sleep(ms); return Settle(); }
        public string Scan(string image)
        {
            bool found = false;
            var s = Act(() => found = Inputs.Scan(image));
            return found ? s : s + "scan: no barcode found\n";
        }
        // A dialog button (or, with no dialog open, a button of the screen) by its text.
        public string Button(string text) => Act(() =>
        {
            var all = new System.Collections.Generic.List<TextView>();
            Collect(Front, all);
            var b = all.FirstOrDefault(x => x.Text == text) ?? all.FirstOrDefault(x => string.Equals(x.Text, text, StringComparison.OrdinalIgnoreCase))
                ?? throw new InvalidOperationException($"no button \"{text}\" on the screen");
            Input.Tap(b);
        });
        static void Collect(View v, System.Collections.Generic.List<TextView> into)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            if (v is Button b) into.Add(b);
            if (v is ViewGroup g) for (int i = 0; g.GetChildAt(i) is View c; i++) Collect(c, into);
        }

        // One command line, as the console reads it.
        public string Run(string line)
        {
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string cmd = parts.Length > 0 ? parts[0] : "", rest = parts.Length > 1 ? parts[1].Trim() : "";
            string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
            switch (cmd)
            {
                case "screen": return Screen();
                case "tap": return Tap(rest);
                case "type": return Type(args[0], rest.Length > args[0].Length ? rest.Substring(args[0].Length + 1) : "");
                case "item": return Item(args[0], int.Parse(args[1], CultureInfo.InvariantCulture));
                case "button": return Button(rest);
                case "back": return Back();
                case "draw": return Draw(args[0], args.Skip(1).Select(p => p.Split(',')).Select(p => (F(p[0]), F(p[1]))).ToArray());
                case "camera": return Camera(rest);
                case "scan": return Scan(rest);
                case "gps": return Gps(double.Parse(args[0], CultureInfo.InvariantCulture), double.Parse(args[1], CultureInfo.InvariantCulture));
                case "network": return Network(rest);
                case "wait": return Wait(int.Parse(rest, CultureInfo.InvariantCulture));
                default: throw new ArgumentException("unknown command: " + line);
            }
        }
    }
}
