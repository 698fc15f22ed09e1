// Stand-in for AndroidX: fragments and their transactions, AppCompat, NavUtils, ActivityCompat, FileProvider, ExifInterface.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidStandIn;
namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Activity
    {
        FragmentManager manager;
        internal readonly List<Fragment> Fragments = new List<Fragment>();
        internal readonly List<Action> Pending = new List<Action>();
        public virtual FragmentManager SupportFragmentManager => manager ??= new Manager(this);

        // As AndroidX: pending transactions run when the host starts; fragments follow the host's state.
        protected override void OnStart() { base.OnStart(); ExecPending(); foreach (var f in Fragments.ToArray()) Sync(f); }
        protected override void OnResume() { base.OnResume(); foreach (var f in Fragments.ToArray()) Sync(f); }
        /// <summary>
        /// Fragments are only marked as not resumed and get no pause callback, whereas AndroidX
        /// calls each fragment's OnPause when the host pauses.
        /// </summary>
        protected override void OnPause() { base.OnPause(); foreach (var f in Fragments) f.Resumed = false; }
        protected override void OnStop() { base.OnStop(); foreach (var f in Fragments.ToArray()) f.Stop(); }
        protected override void OnDestroy() { base.OnDestroy(); foreach (var f in Fragments) f.Host = null; Fragments.Clear(); }

        internal void ExecPending()
        {
            while (Pending.Count > 0 && State != Life.Destroyed) { var a = Pending[0]; Pending.RemoveAt(0); a(); }
        }
        internal void Sync(Fragment f)
        {
            if ((State == Life.Started || State == Life.Resumed) && !f.Started) { f.Started = true; f.OnStart(); }
            if (State == Life.Resumed && !f.Resumed) { f.Resumed = true; f.OnResume(); }
        }

        sealed class Manager : FragmentManager
        {
            readonly FragmentActivity host;
            internal Manager(FragmentActivity host) => this.host = host;
            public override FragmentTransaction BeginTransaction() => new Transaction(host);

            sealed class Transaction : FragmentTransaction
            {
                readonly FragmentActivity host;
                readonly List<(int container, Fragment fragment)> ops = new List<(int, Fragment)>();
                bool committed;
                internal Transaction(FragmentActivity host) => this.host = host;
                public override FragmentTransaction Replace(int containerViewId, Fragment fragment) { ops.Add((containerViewId, fragment)); return this; }
                // Applied on a later pass of the UI loop (or when the host starts); no back stack entry, so -1, as Android.
                public override int Commit()
                {
                    // A second Commit throws InvalidOperationException in this stub, while
                    // AndroidX throws Java.Lang.IllegalStateException with the same message.
                    if (committed) throw new InvalidOperationException("commit already called");
                    committed = true;
                    host.Pending.Add(Apply);
                    UiThread.Post(host.ExecPending);
                    return -1;
                }
                void Apply()
                {
                    foreach (var (id, f) in ops)
                    {
                        var container = host.FindViewById(id) as ViewGroup
                            ?? throw new ArgumentException($"No view found for id 0x{id:x} ({ResourceTable.NameOf(id)}) for fragment {f.GetType().Name}");
                        foreach (var old in host.Fragments.Where(o => o.ContainerId == id).ToList())
                        {
                            old.Resumed = false;
                            old.Stop();
                            if (old.View != null) container.StandInRemove(old.View);
                            host.Fragments.Remove(old);
                            old.Host = null;
                        }
                        f.Host = host; f.ContainerId = id;
                        host.Fragments.Add(f);
                        var v = f.View = f.OnCreateView(host.LayoutInflater, container, null);
                        if (v != null) container.StandInAdd(v, v.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
                        host.Sync(f);
                    }
                }
            }
        }
    }
    public class Fragment : Java.Lang.Object
    {
        internal FragmentActivity Host;
        internal int ContainerId;
        internal View View;
        internal bool Started, Resumed;
        internal void Stop() { if (!Started) return; Started = false; OnStop(); }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnStop() { }
        /// <summary>
        /// These two flags are only stored here, whereas in AndroidX they add the fragment's items
        /// to the options menu and keep the fragment instance across configuration changes.
        /// </summary>
        public bool HasOptionsMenu { get; set; }
        public bool RetainInstance { get; set; }
        public FragmentActivity Activity => Host;
        public void StartActivity(Intent intent) => (Host ?? throw new InvalidOperationException($"Fragment {GetType().Name} not attached to Activity")).StartActivity(intent);
    }
    public abstract class FragmentManager : Java.Lang.Object
    {
        public abstract FragmentTransaction BeginTransaction();
    }
    public abstract class FragmentTransaction : Java.Lang.Object
    {
        public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment);
        public abstract int Commit();
    }
}
namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity { }
}
namespace AndroidX.Core.App
{
    public class NavUtils : Java.Lang.Object
    {
        public static void NavigateUpTo(Activity sourceActivity, Intent upIntent) => Activities.NavigateUpTo(sourceActivity, upIntent);
    }
    public class ActivityCompat : Java.Lang.Object
    {
        // The system's dialog asks for the permissions not granted yet; the user grants them.
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            string[] asked;
            lock (DeviceState.Permissions) { asked = permissions.Where(p => !DeviceState.Permissions.Contains(p)).ToArray(); DeviceState.Permissions.UnionWith(asked); System.IO.File.AppendAllLines(DeviceState.PermissionsFile, asked); }
            // Every permission not yet granted is granted at once, and no result callback reaches
            // the activity, whereas Android shows a dialog and reports the user's choice through
            // OnRequestPermissionsResult.
            if (asked.Length > 0) lock (DeviceState.ExternalIntents) DeviceState.ExternalIntents.Add("permission request: " + string.Join(", ", asked) + " (granted)");
        }
    }
}
namespace AndroidX.Core.Content
{
    public class FileProvider : Java.Lang.Object
    {
        // content://<authority>/<path under the data folder>, remembering the file (for the camera and viewers).
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
            => Android.Net.Uri.StandInMake("content://" + authority + "/" + System.IO.Path.GetRelativePath(DeviceState.DataDir, System.IO.Path.GetFullPath(file.Path)), file.Path);
    }
}
namespace AndroidX.ExifInterface.Media
{
    public class ExifInterface : Java.Lang.Object
    {
        readonly int orientation;
        public ExifInterface(Java.IO.File file)
        {
            var filename = file.Path;
            if (!System.IO.File.Exists(filename)) throw new System.IO.FileNotFoundException(filename + " (No such file or directory)", filename);
            using var codec = SkiaSharp.SKCodec.Create(filename);
            orientation = codec == null ? 0 : (int)codec.EncodedOrigin;
        }
        /// <summary>
        /// Only the Orientation tag is read, and any other tag gives defaultValue, whereas
        /// AndroidX's ExifInterface returns the stored value of any supported tag present in the
        /// file.
        /// </summary>
        public int GetAttributeInt(string tag, int defaultValue) => tag == "Orientation" && orientation > 0 ? orientation : defaultValue;
    }
}
