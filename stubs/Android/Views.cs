// Stand-in for Android.Views (View, ViewGroup, MotionEvent, LayoutInflater, Window, Display) and Android.Views.InputMethods.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using AndroidStandIn;
namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    [Flags] public enum SoftInput { StateUnchanged = 1, StateHidden = 2, AdjustResize = 0x10, AdjustPan = 0x20 }
    public enum WindowFeatures { NoTitle = 1 }
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, HoverMove = 7, HoverEnter = 9 }
    public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824, AtMost = -2147483648 }
    public interface IViewParent
    {
        IViewParent Parent { get; }
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }
    public interface IMenuItem { int ItemId { get; } }
    public class View : Java.Lang.Object
    {
        internal Context Ctx;
        internal IViewParent ParentRef;
        internal string StandInName, StandInKind;
        internal Color? Background;
        internal IOnTouchListener TouchListener;
        ViewStates visibility;
        bool enabled = true;
        int l, t, r, b, mw, mh;
        public View(Context context) { Ctx = context; Id = -1; }
        public View(Context context, Android.Util.IAttributeSet attrs) : this(context) { }
        public View(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public event EventHandler Click;
        internal bool? ClickableAttr;
        internal bool Clickable => Click != null || (ClickableAttr ?? (this is Android.Widget.Button || this is Android.Widget.ImageButton));
        public virtual ViewStates Visibility { get => visibility; set { if (visibility == value) return; bool gone = value == ViewStates.Gone || visibility == ViewStates.Gone; visibility = value; if (gone) RequestLayout(); } }
        public virtual Java.Lang.Object Tag { get; set; }
        public virtual int Id { get; set; }
        public IViewParent Parent => ParentRef;
        public int Width => r - l;
        public int Height => b - t;
        public int Left => l;
        public int Top => t;
        public int Right => r;
        public int Bottom => b;
        public int MeasuredWidth => mw;
        public int MeasuredHeight => mh;
        internal ViewGroup.LayoutParams LP;
        public virtual ViewGroup.LayoutParams LayoutParameters { get => LP; set { LP = value; RequestLayout(); } }
        public Android.OS.IBinder WindowToken => Root;
        internal ViewRoot Root { get { var v = this; while (v.ParentRef is View p) v = p; return v.ParentRef as ViewRoot; } }
        public virtual bool Enabled { get => enabled; set => enabled = value; }
        public Android.Content.Res.Resources Resources => Ctx?.Resources;
        public Display Display => new Display();
        public T FindViewById<T>(int id) where T : View => (T)Find(id);
        internal virtual View Find(int id) => Id == id ? this : null;
        public virtual void SetBackgroundColor(Color color) => Background = color;
        /// <summary>
        /// Clears the background colour and draws nothing for the drawable, where Android draws the
        /// given drawable as the background.
        /// </summary>
        public virtual void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable background) => Background = null;
        public void SetOnTouchListener(IOnTouchListener l) => TouchListener = l;
        /// <summary>
        /// Does nothing in this stub, while Android schedules a redraw of the view.
        /// </summary>
        public void Invalidate() { }
        public virtual void RequestLayout() => Root?.Schedule();
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);
        public void Layout(int l, int t, int r, int b)
        {
            int ow = Width, oh = Height;
            this.l = l; this.t = t; this.r = r; this.b = b;
            if (ow != Width || oh != Height) OnSizeChanged(Width, Height, ow, oh);
            OnLayoutChildren();
        }
        internal virtual void OnLayoutChildren() { }
        public virtual void Draw(Canvas canvas)
        {
            if (Background is Color c) canvas.DrawColor(c);
            OnDraw(canvas);
            if (this is ViewGroup g)
                foreach (var ch in g.StandInChildren)
                {
                    if (ch.Visibility != ViewStates.Visible) continue;
                    var sk = canvas.Sk;
                    sk.Save(); sk.Translate(ch.Left, ch.Top); sk.ClipRect(new SkiaSharp.SKRect(0, 0, ch.Width, ch.Height));
                    ch.Draw(canvas);
                    sk.Restore();
                }
        }
        /// <summary>
        /// Only a shown EditText takes focus here, whereas Android lets any focusable view take
        /// focus.
        /// </summary>
        public bool RequestFocus()
        {
            var root = Root;
            if (root == null || !Shown || !(this is Android.Widget.EditText)) return false;
            root.Focused = this;
            return true;
        }
        public virtual void ClearFocus() { var root = Root; if (root?.Focused == this) root.Focused = null; }
        public virtual bool PerformClick() { var h = Click; h?.Invoke(this, EventArgs.Empty); return h != null; }
        /// <summary>
        /// Always reports the whole screen, where Android leaves out the area under the system bars
        /// and the soft keyboard.
        /// </summary>
        public virtual void GetWindowVisibleDisplayFrame(Rect outRect) { outRect.Left = 0; outRect.Top = 0; outRect.Right = Screen.Width; outRect.Bottom = Screen.Height; }
        protected virtual void OnDraw(Canvas canvas) { }
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var (w, h) = Natural(widthMeasureSpec, heightMeasureSpec);
            SetMeasuredDimension(Spec.Resolve(w, widthMeasureSpec), Spec.Resolve(h, heightMeasureSpec));
        }
        // Wanted size under the specs; -1 = as large as allowed (Android's default for a plain View).
        internal virtual (int w, int h) Natural(int ws, int hs) => (-1, -1);
        protected virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { mw = measuredWidth; mh = measuredHeight; }
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            // A disabled clickable view returns false here, while Android still consumes the event
            // and only skips the click.
            if (!Enabled || !Clickable) return false;
            if (e.Action == MotionEventActions.Up) PerformClick();
            return true;
        }
        internal bool Dispatch(MotionEvent e) => TouchListener != null && Enabled && TouchListener.OnTouch(this, e) || OnTouchEvent(e);
        internal bool Shown { get { for (View v = this; ; v = (View)v.ParentRef) { if (v.Visibility != ViewStates.Visible) return false; if (!(v.ParentRef is View)) return true; } } }
        internal virtual string StandInDescribe() => Enabled ? "" : "enabled=false";
        public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }
        public static class MeasureSpec { public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode; }
    }
    public abstract class ViewGroup : View, IViewParent
    {
        internal readonly List<View> StandInChildren = new List<View>();
        protected ViewGroup(Context context) : base(context) { }
        IViewParent IViewParent.Parent => Parent;
        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept) => ParentRef?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        public virtual void AddView(View child, int width, int height)
        {
            // Android throws IllegalStateException here, while this stub throws
            // InvalidOperationException with the same message.
            if (child.ParentRef != null) throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            StandInAdd(child, MakeParams(width, height));
            Root?.Flush();
        }
        public virtual View GetChildAt(int index) => index >= 0 && index < StandInChildren.Count ? StandInChildren[index] : null;
        internal virtual LayoutParams MakeParams(int w, int h) => new MarginLayoutParams(w, h);
        internal void StandInAdd(View child, LayoutParams lp = null)
        {
            if (child.ParentRef is ViewGroup old) old.StandInChildren.Remove(child);
            child.LP = lp ?? child.LP ?? MakeParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            child.ParentRef = this;
            StandInChildren.Add(child);
            RequestLayout();
        }
        internal void StandInRemove(View child) { if (StandInChildren.Remove(child)) { child.ParentRef = null; RequestLayout(); } }
        internal void StandInRemoveAll() { foreach (var c in StandInChildren) c.ParentRef = null; StandInChildren.Clear(); RequestLayout(); }
        internal override View Find(int id)
        {
            if (Id == id) return this;
            foreach (var c in StandInChildren) { var f = c.Find(id); if (f != null) return f; }
            return null;
        }
        // Children go in a column or a row (Linear), or on top of each other; Scrolls = unbounded along the column.
        internal virtual bool Linear => false;
        internal virtual bool Vertical => true;
        internal virtual bool Scrolls => false;
        internal override (int w, int h) Natural(int ws, int hs)
        {
            int aw = Spec.Avail(ws, Screen.Width), ah = Spec.Avail(hs, Screen.Height), w = 0, h = 0;
            foreach (var c in StandInChildren)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                bool col = Linear && Vertical, row = Linear && !Vertical;
                c.Measure(Spec.Child(c.LP.Width, row ? Math.Max(0, aw - w) : aw, ws), Scrolls ? 0 : Spec.Child(c.LP.Height, col ? Math.Max(0, ah - h) : ah, hs));
                if (col) { w = Math.Max(w, c.MeasuredWidth); h += c.MeasuredHeight; }
                else if (row) { w += c.MeasuredWidth; h = Math.Max(h, c.MeasuredHeight); }
                else { w = Math.Max(w, c.MeasuredWidth); h = Math.Max(h, c.MeasuredHeight); }
            }
            return (w, h);
        }
        internal override void OnLayoutChildren()
        {
            int W = Width, H = Height, used = 0, x = 0, y = 0; float weights = 0;
            int ws = MeasureSpec.MakeMeasureSpec(W, MeasureSpecMode.Exactly), hs = MeasureSpec.MakeMeasureSpec(H, MeasureSpecMode.Exactly);
            var sizes = new List<(View v, int w, int h, float wt)>();
            foreach (var c in StandInChildren)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                c.Measure(Spec.Child(c.LP.Width, Linear && !Vertical ? Math.Max(0, W - used) : W, ws), Scrolls ? 0 : Spec.Child(c.LP.Height, Linear && Vertical ? Math.Max(0, H - used) : H, hs));
                float wt = Linear && c.LP is Android.Widget.LinearLayout.LayoutParams ll ? ll.Weight : 0;
                int ch = Scrolls && c.LP.Height == LayoutParams.MatchParent ? Math.Max(H, c.MeasuredHeight) : c.MeasuredHeight;
                sizes.Add((c, c.MeasuredWidth, ch, wt));
                used += Vertical ? ch : c.MeasuredWidth;
                weights += wt;
            }
            int extra = Math.Max(0, (Vertical ? H : W) - used);
            foreach (var (c, cw0, ch0, wt) in sizes)
            {
                int add = weights > 0 ? (int)(extra * wt / weights) : 0, cw = cw0 + (Vertical ? 0 : add), ch = ch0 + (Vertical ? add : 0);
                // Children are placed without margins, padding or gravity, which Android's layouts
                // apply, and a non-linear group puts every child at its top-left corner.
                if (!Linear) c.Layout(0, 0, cw, ch);
                else if (Vertical) { c.Layout(0, y, cw, y + ch); y += ch; }
                else { c.Layout(x, 0, x + cw, ch); x += cw; }
            }
        }
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
        public class MarginLayoutParams : LayoutParams { public MarginLayoutParams(int w, int h) : base(w, h) { } }
    }
    public sealed class MotionEvent : Java.Lang.Object
    {
        readonly float x, y;
        internal MotionEvent(MotionEventActions action, float x, float y) { Action = action; this.x = x; this.y = y; }
        public MotionEventActions Action { get; }
        public float GetX() => x;
        public float GetY() => y;
    }
    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context ctx;
        internal LayoutInflater(Context context) => ctx = context;
        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public virtual View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot) => Inflater.Inflate(ctx, resource, root, attachToRoot);
    }
    /// <summary>
    /// Ignores the mode here, while Android applies it to the window's keyboard and resize
    /// behaviour.
    /// </summary>
    public abstract class Window : Java.Lang.Object { public virtual void SetSoftInputMode(SoftInput mode) { } }
    public sealed class Display : Java.Lang.Object { internal Display() { } public void GetSize(Point outSize) { outSize.X = Screen.Width; outSize.Y = Screen.Height; } }
}
namespace Android.Views.InputMethods
{
    [Flags] public enum HideSoftInputFlags { NotAlways = 2 }
    public sealed class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager() { }
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            if (!(windowToken is ViewRoot root) || !root.Keyboard) return false;
            root.Keyboard = false;
            return true;
        }
    }
}
