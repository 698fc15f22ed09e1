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
        static readonly System.Collections.Generic.Dictionary<string, Type> types = new System.Collections.Generic.Dictionary<string, Type>();

        public static View Inflate(Context ctx, int layoutId, ViewGroup root, bool attach)
        {
            var x = Load(layoutId);
            if (x.Name.LocalName == "merge")
            {
                if (root == null || !attach) throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                foreach (var c in x.Elements()) root.StandInAdd(Create(ctx, c, root));
                return root;
            }
            var v = Create(ctx, x, root);
            if (root != null && attach) { root.StandInAdd(v); return root; }
            return v;
        }

        static XElement Load(int layoutId) => XDocument.Load(ResourceTable.LayoutFile(layoutId) ?? throw new InvalidOperationException($"Resource ID #0x{layoutId:x} is no layout")).Root;

        static View Create(Context ctx, XElement e, ViewGroup parent)
        {
            View v;
            if (e.Name.LocalName == "include")
            {
                v = Create(ctx, Load(Ref((string)e.Attribute("layout"), "layout")), parent);
                Apply(v, e, parent);
                return v;
            }
            v = New(ctx, e);
            Apply(v, e, parent);
            if (v is ViewGroup g)
                foreach (var c in e.Elements()) { var cv = Create(ctx, c, g); cv.ParentRef = g; g.StandInChildren.Add(cv); }
            return v;
        }

        static View New(Context ctx, XElement e)
        {
            var tag = e.Name.LocalName;
            switch (tag)
            {
                case "TextView": return new TextView(ctx);
                case "EditText": case "AutoCompleteTextView": return new EditText(ctx);
                case "Button": return new Button(ctx);
                case "ImageButton": return new ImageButton(ctx);
                case "ImageView": return new ImageView(ctx);
                case "CheckBox": return new CheckBox(ctx);
                case "ToggleButton": return new ToggleButton(ctx);
                case "ProgressBar": return new ProgressBar(ctx);
                case "LinearLayout": return new LinearLayout(ctx);
                case "RelativeLayout": return new RelativeLayout(ctx);
                case "ListView": case "ExpandableListView": return new ListView(ctx);
                case "GridView": return new GridView(ctx);
                case "Spinner": return new Spinner(ctx);
                case "View": return new View(ctx);
            }
            var kind = tag.Substring(tag.LastIndexOf('.') + 1);
            if (kind == "Switch" || kind == "SwitchCompat" || kind == "RadioButton") return new Toggle(ctx) { StandInKind = kind };
            // A custom view: the class of that full name, through its (Context, IAttributeSet) constructor, as Android does.
            if (!types.TryGetValue(tag, out var type))
                types[tag] = type = !tag.Contains('.') ? null : AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                    .FirstOrDefault(t => string.Equals(t.FullName, tag, StringComparison.OrdinalIgnoreCase) && typeof(View).IsAssignableFrom(t));
            if (type != null)
                return (View)(type.GetConstructor(new[] { typeof(Context), typeof(Android.Util.IAttributeSet) }) ?? throw new InvalidOperationException($"{tag} has no (Context, IAttributeSet) constructor")).Invoke(new object[] { ctx, new Attrs(e) });
            return e.HasElements || kind.EndsWith("Layout") || kind.EndsWith("ScrollView") || kind.EndsWith("Group") || kind == "TableRow" ? new Group(ctx) { StandInKind = kind } : new View(ctx) { StandInKind = kind };
        }

        static void Apply(View v, XElement e, ViewGroup parent)
        {
            string At(string n) => (string)e.Attribute(A + n);
            if (parent != null && (At("layout_width") != null || v.LP == null))
            {
                var lp = parent.MakeParams(Dim(At("layout_width")), Dim(At("layout_height")));
                if (lp is LinearLayout.LayoutParams ll && At("layout_weight") is string w) ll.Weight = float.Parse(w, CultureInfo.InvariantCulture);
                v.LP = lp;
            }
            foreach (var a in e.Attributes().Where(a => a.Name.Namespace == A))
            {
                string s = a.Value;
                switch (a.Name.LocalName)
                {
                    case "id":
                        int id = s.StartsWith("@android:id/") ? ResourceTable.IdOf("android:id", s.Substring(12)) : ResourceTable.IdOf("id", s.Substring(s.IndexOf('/') + 1));
                        if (id != 0) v.Id = id;
                        break;
                    case "text": if (v is TextView tv) tv.Text = Str(s); break;
                    case "hint": if (v is TextView h) h.Hint = Str(s); break;
                    case "visibility": v.Visibility = s == "gone" ? ViewStates.Gone : s == "invisible" ? ViewStates.Invisible : ViewStates.Visible; break;
                    case "enabled": v.Enabled = s != "false"; break;
                    case "checked": if (v is CompoundButton cb) cb.Checked = s == "true"; break;
                    case "src": if (v is ImageView iv) iv.SetImageResource(Ref(s, "drawable")); break;
                    case "background":
                        if (s.StartsWith("#")) v.SetBackgroundColor(Color.ParseColor(s));
                        else if (s.StartsWith("@drawable/") || s.StartsWith("@mipmap/")) v.SetBackgroundDrawable(ResourceTable.GetDrawable(Ref(s, "drawable")));
                        break;
                    case "orientation": if (v is LinearLayout l) l.IsVertical = s == "vertical"; break;
                    case "inputType": if (v is TextView p && s.Contains("assword")) p.Password = true; break;
                    case "password": if (v is TextView q) q.Password = s == "true"; break;
                    case "tag": v.Tag = Str(s); break;
                    case "clickable": v.ClickableAttr = s == "true"; break;
                    case "textOn": if (v is ToggleButton t1) { t1.On = Str(s); t1.Checked = t1.Checked; } break;
                    case "textOff": if (v is ToggleButton t0) { t0.Off = Str(s); t0.Checked = t0.Checked; } break;
                }
            }
        }

        static int Ref(string s, string type)
        {
            var parts = s.TrimStart('@').Split('/');
            return ResourceTable.IdOf(parts.Length > 1 ? parts[0] : type, parts[parts.Length - 1]);
        }
        static string Str(string s) => s.StartsWith("@string/") ? ResourceTable.GetString(ResourceTable.IdOf("string", s.Substring(8))) : ResourceTable.Text(s);
        static int Dim(string s)
        {
            if (s == null || s == "wrap_content") return ViewGroup.LayoutParams.WrapContent;
            if (s == "match_parent" || s == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
            var num = new string(s.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            if (!float.TryParse(num, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) return ViewGroup.LayoutParams.WrapContent;
            return (int)Math.Round(s.EndsWith("px") ? f : f * Screen.Density);
        }
    }

    // The window of an activity or dialog: view root → decor → its content frame → the content view.
    public sealed class PhoneWindow : Window
    {
        readonly Context ctx;
        public ViewGroup Decor { get; }
        public ViewGroup Content { get; }
        public View ContentView { get; private set; }
        public SoftInput SoftInputMode => Mode;
        public PhoneWindow(Context ctx)
        {
            this.ctx = ctx;
            Decor = new Group(ctx) { StandInKind = "DecorView" };
            var bar = new LinearLayout(ctx) { IsVertical = true };
            Content = new Group(ctx) { StandInKind = "FrameLayout" };
            Decor.ParentRef = new ViewRoot(Decor);
            Decor.StandInAdd(bar, new ViewGroup.LayoutParams(-1, -1));
            bar.StandInAdd(Content, new LinearLayout.LayoutParams(-1, -1));
        }
        public void SetContentView(int layoutId)
        {
            Content.StandInRemoveAll();
            Inflater.Inflate(ctx, layoutId, Content, true);
            ContentView = Content.GetChildAt(0);
        }
        public void SetContentView(View v)
        {
            Content.StandInRemoveAll();
            if (v.ParentRef is ViewGroup g) g.StandInRemove(v);
            Content.StandInAdd(v, new ViewGroup.LayoutParams(-1, -1));
            ContentView = v;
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
        internal static int Avail(int spec, int fallback) => Mode(spec) == 0 ? fallback : Size(spec);
        // Android's getChildMeasureSpec, simplified: fixed sizes are exact, match_parent fills, wrap_content is bounded.
        internal static int Child(int lp, int avail, int parentSpec)
        {
            if (lp >= 0) return View.MeasureSpec.MakeMeasureSpec(lp, MeasureSpecMode.Exactly);
            if (Mode(parentSpec) == 0) return 0;
            return View.MeasureSpec.MakeMeasureSpec(avail, lp == ViewGroup.LayoutParams.MatchParent ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost);
        }
        internal static int Resolve(int natural, int spec)
        {
            int m = Mode(spec), s = Size(spec);
            return m == (int)MeasureSpecMode.Exactly ? s : m == (int)MeasureSpecMode.AtMost ? (natural < 0 ? s : Math.Min(natural, s)) : Math.Max(natural, 0);
        }
    }

    // Framework views that the app never names (FrameLayout, ScrollView, Switch, RadioButton ...): shown by their tag.
    internal sealed class Group : ViewGroup { internal Group(Context c) : base(c) { } }
    internal sealed class Toggle : CompoundButton
    {
        internal Toggle(Context c) : base(c) { }
        public override bool PerformClick()
        {
            if (StandInKind != "RadioButton") return base.PerformClick();
            if (ParentRef is ViewGroup g) foreach (var r in g.StandInChildren.OfType<Toggle>()) if (r != this && r.StandInKind == "RadioButton") r.Checked = false;
            Checked = false;
            return base.PerformClick();
        }
    }
    internal sealed class Attrs : Android.Util.IAttributeSet { internal readonly XElement E; internal Attrs(XElement e) => E = e; }
}
