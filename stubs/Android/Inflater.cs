// Stand-in engine for Android's LayoutInflater and window: builds view trees from res/layout/*.xml and lays them out.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
namespace AndroidStandIn
{
    public static class Inflater
    {
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

        public static View Inflate(Context ctx, int layoutId, ViewGroup root, bool attach)
        {
            // A layout id that the resource table cannot find raises InvalidOperationException
            // here, where Android raises Resources.NotFoundException.
            var v = Create(ctx, XDocument.Load(ResourceTable.LayoutFile(layoutId) ?? throw new InvalidOperationException($"Resource ID #0x{layoutId:x} is no layout")).Root, root);
            if (root != null && attach) { root.StandInAdd(v); return root; }
            return v;
        }

        static View Create(Context ctx, XElement e, ViewGroup parent)
        {
            var v = New(ctx, e.Name.LocalName);
            Apply(v, e, parent);
            if (v is ViewGroup g)
                foreach (var c in e.Elements()) g.StandInAdd(Create(ctx, c, g));
            return v;
        }

        static View New(Context ctx, string tag)
        {
            switch (tag)
            {
                case "TextView": return new TextView(ctx);
                case "EditText": return new EditText(ctx);
                case "Button": return new Button(ctx);
                case "ImageButton": return new ImageButton(ctx);
                case "ImageView": return new ImageView(ctx);
                case "CheckBox": return new CheckBox(ctx);
                case "ToggleButton": return new ToggleButton(ctx);
                case "ProgressBar": return new ProgressBar(ctx);
                case "LinearLayout": return new LinearLayout(ctx);
                case "RelativeLayout": return new RelativeLayout(ctx);
                case "ListView": return new ListView(ctx);
                case "GridView": return new GridView(ctx);
                case "Spinner": return new Spinner(ctx);
            }
            // Only these framework tags are known, so fully qualified custom views and other
            // widgets fail. The error here is InvalidOperationException, where Android throws
            // InflateException.
            throw new InvalidOperationException($"Binary XML file: Error inflating class {tag}");
        }

        static void Apply(View v, XElement e, ViewGroup parent)
        {
            string At(string n) => (string)e.Attribute(A + n);
            if (parent != null)
            {
                // A missing layout_width or layout_height becomes wrap_content here, where Android
                // throws. Apart from wrap_content and match_parent, only dp values are read, so
                // fill_parent, px, sp or @dimen values fail to parse.
                var lp = parent.MakeParams(Dim(At("layout_width")), Dim(At("layout_height")));
                if (lp is LinearLayout.LayoutParams ll && At("layout_weight") is string w) ll.Weight = float.Parse(w, CultureInfo.InvariantCulture);
                v.LP = lp;
            }
            foreach (var a in e.Attributes().Where(a => a.Name.Namespace == A))
            {
                string s = a.Value;
                switch (a.Name.LocalName)
                {
                    case "id": v.Id = ResourceTable.IdOf("id", Name(s)); break;
                    case "text": if (v is TextView tv) tv.Text = ResourceTable.Text(s); break;
                    case "hint": if (v is TextView h) h.Hint = ResourceTable.Text(s); break;
                    case "visibility": v.Visibility = s == "gone" ? ViewStates.Gone : s == "invisible" ? ViewStates.Invisible : ViewStates.Visible; break;
                    case "enabled": v.Enabled = s != "false"; break;
                    case "src": if (v is ImageView iv) iv.SetImageResource(ResourceTable.IdOf("drawable", Name(s))); break;
                    // Only color strings are taken here, while Android also accepts drawable and
                    // color resource references for a background.
                    case "background": v.SetBackgroundColor(Color.ParseColor(s)); break;
                    case "orientation": if (v is LinearLayout l) l.IsVertical = s == "vertical"; break;
                    case "inputType": if (v is TextView p && s.Contains("assword")) p.Password = true; break;
                    case "clickable": v.ClickableAttr = s == "true"; break;
                    case "textOn": if (v is ToggleButton textOnToggle) { textOnToggle.On = ResourceTable.Text(s); textOnToggle.Checked = textOnToggle.Checked; } break;
                    case "textOff": if (v is ToggleButton textOffToggle) { textOffToggle.Off = ResourceTable.Text(s); textOffToggle.Checked = textOffToggle.Checked; } break;
                }
            }
        }

        static string Name(string s) => s.Substring(s.IndexOf('/') + 1);
        // wrap_content, match_parent or "<n>dp".
        static int Dim(string s) => s == null || s == "wrap_content" ? ViewGroup.LayoutParams.WrapContent : s == "match_parent" ? ViewGroup.LayoutParams.MatchParent
            : (int)Math.Round(float.Parse(s.Substring(0, s.Length - 2), CultureInfo.InvariantCulture) * Screen.Density);
    }

    // The window of an activity or dialog: view root → decor → its content frame → the content view.
    public sealed class PhoneWindow : Window
    {
        readonly Context ctx;
        public ViewGroup Decor { get; }
        public ViewGroup Content { get; }
        public PhoneWindow(Context ctx)
        {
            this.ctx = ctx;
            Decor = new Group(ctx) { StandInKind = "DecorView" };
            Content = new Group(ctx) { StandInKind = "FrameLayout" };
            Decor.ParentRef = new ViewRoot(Decor);
            Decor.StandInAdd(Content, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }
        public void SetContentView(int layoutId)
        {
            Content.StandInRemoveAll();
            Inflater.Inflate(ctx, layoutId, Content, true);
        }
        public void SetContentView(View v)
        {
            Content.StandInRemoveAll();
            // A view that already has a parent is detached first here, while Android's addView
            // throws IllegalStateException for such a view.
            if (v.ParentRef is ViewGroup g) g.StandInRemove(v);
            Content.StandInAdd(v, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }
        public View FindViewById(int id) => Decor.FindViewById<View>(id);
    }

    // Top of every window's chain (Android's ViewRootImpl): lays the tree out on a later pass of the UI loop.
    internal sealed class ViewRoot : IViewParent, Android.OS.IBinder
    {
        internal readonly ViewGroup Decor;
        internal View Focused;
        internal bool Keyboard, Dirty;
        bool busy;
        internal ViewRoot(ViewGroup decor) => Decor = decor;
        public IViewParent Parent => null;
        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }
        internal void Schedule() { if (Dirty) return; Dirty = true; UiThread.Post(Flush); }
        internal void Flush()
        {
            if (busy || !Dirty) return;
            busy = true;
            try
            {
                for (int n = 0; Dirty && n < 3; n++)
                {
                    Dirty = false;
                    Decor.Measure(View.MeasureSpec.MakeMeasureSpec(Screen.Width, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(Screen.Height, MeasureSpecMode.Exactly));
                    Decor.Layout(0, 0, Screen.Width, Screen.Height);
                }
            }
            finally { busy = false; }
        }
    }

    internal static class Spec
    {
        static int Mode(int s) => s & unchecked((int)0xC0000000);
        static int Size(int s) => s & 0x3FFFFFFF;
        internal static int Avail(int spec, int fallback) => Mode(spec) == (int)MeasureSpecMode.Unspecified ? fallback : Size(spec);
        // Android's getChildMeasureSpec, simplified: fixed sizes are exact, match_parent fills, wrap_content is bounded.
        internal static int Child(int lp, int avail, int parentSpec)
        {
            if (lp >= 0) return View.MeasureSpec.MakeMeasureSpec(lp, MeasureSpecMode.Exactly);
            if (Mode(parentSpec) == (int)MeasureSpecMode.Unspecified) return 0;
            return View.MeasureSpec.MakeMeasureSpec(avail, lp == ViewGroup.LayoutParams.MatchParent ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost);
        }
        internal static int Resolve(int natural, int spec)
        {
            int m = Mode(spec), s = Size(spec);
            return m == (int)MeasureSpecMode.Exactly ? s : m == (int)MeasureSpecMode.AtMost ? (natural < 0 ? s : Math.Min(natural, s)) : Math.Max(natural, 0);
        }
    }

    // The window's frames (decor, content): children on top of each other.
    internal sealed class Group : ViewGroup { internal Group(Context c) : base(c) { } }
}
