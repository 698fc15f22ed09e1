// Stand-in for Android.Widget: text, buttons, images, layouts, adapters and their list/grid/spinner views, toasts.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidStandIn;
namespace Android.Widget
{
    public class TextView : View
    {
        string text = "";
        internal string Hint;
        internal bool Password;
        public TextView(Context context) : base(context) { }
        // As Android's TextWatchers, TextChanged fires on every set, by code or by the user.
        public virtual string Text { get => text; set { text = value ?? ""; TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs()); } }
        /// <summary>
        /// SetTextColor ignores the color in this stub, unlike Android, where it changes the color
        /// the text is drawn in.
        /// </summary>
        public virtual void SetTextColor(Color color) { }
        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;
        internal override (int w, int h) Natural(int ws, int hs)
        {
            var lines = (text.Length > 0 ? text : Hint ?? "").Split('\n');
            // The size comes from counting characters and lines (23 per character plus 42 wide, 50
            // per line plus 26 high), while Android measures the text with its font. For example,
            // "Hi" gives 88 by 76, and a Button or EditText is then raised to at least 231 by 126.
            int w = lines.Max(l => l.Length) * 23 + 42, h = lines.Length * 50 + 26;
            return this is Button || this is EditText ? (Math.Max(w, 231), Math.Max(h, 126)) : (w, h);
        }
        internal override string StandInDescribe() => Screen.Join(Screen.Quote(Password ? new string('•', text.Length) : text), Hint != null ? "hint=" + Screen.Quote(Hint) : "", base.StandInDescribe());
    }
    public class EditText : TextView { public EditText(Context context) : base(context) { } }
    public class Button : TextView { public Button(Context context) : base(context) { } }
    public abstract class CompoundButton : Button
    {
        protected CompoundButton(Context context) : base(context) { }
        public virtual bool Checked { get; set; }
        // As Android, a click toggles the state before the click listeners run.
        public override bool PerformClick() { Checked = !Checked; base.PerformClick(); return true; }
        internal override string StandInDescribe() => base.StandInDescribe() + " checked=" + (Checked ? "true" : "false");
    }
    public class CheckBox : CompoundButton { public CheckBox(Context context) : base(context) { } }
    public class ToggleButton : CompoundButton
    {
        internal string On = "ON", Off = "OFF";
        public ToggleButton(Context context) : base(context) { Text = Off; }
        public override bool Checked { get => base.Checked; set { base.Checked = value; Text = value ? On : Off; } }
    }
    public class ImageView : View
    {
        Android.Graphics.Drawables.Drawable drawable;
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public virtual void SetImageBitmap(Bitmap bm) => SetImageDrawable(bm == null ? null : new ImgDrawable(bm));
        public virtual void SetImageDrawable(Android.Graphics.Drawables.Drawable drawable) { this.drawable = drawable; RequestLayout(); }
        public virtual void SetImageResource(int resId) => SetImageDrawable(ResourceTable.GetDrawable(resId));
        public virtual Android.Graphics.Drawables.Drawable Drawable => drawable;
        internal override (int w, int h) Natural(int ws, int hs)
        {
            var bm = ImgDrawable.BitmapOf(drawable);
            // A drawable that wraps no bitmap gets a fixed 200 by 200 here, while Android sizes
            // the view by the drawable's own intrinsic size.
            return bm == null ? (drawable == null ? 0 : 200, drawable == null ? 0 : 200) : (bm.Width, bm.Height);
        }
        // Scaled to fit inside the view, keeping its aspect ratio (Android's default fitCenter, from the top left).
        protected override void OnDraw(Canvas canvas)
        {
            var bm = ImgDrawable.BitmapOf(drawable);
            if (bm == null || Width <= 0 || Height <= 0) return;
            var m = new Matrix();
            float s = Math.Min((float)Width / bm.Width, (float)Height / bm.Height);
            m.PostScale(s, s);
            canvas.DrawBitmap(bm, m, null);
        }
        internal override string StandInDescribe() => Screen.Join(drawable is ResDrawable r ? "image=" + r.Name : drawable is ImgDrawable i ? $"image=bitmap {i.Bitmap.Width}x{i.Bitmap.Height}" : drawable != null ? "image set" : "", base.StandInDescribe());
    }
    public class ImageButton : ImageView { public ImageButton(Context context) : base(context) { } }
    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        internal override (int w, int h) Natural(int ws, int hs) => (126, 126);
    }
    public class LinearLayout : ViewGroup
    {
        internal bool IsVertical;
        public LinearLayout(Context context) : base(context) { }
        internal override bool Linear => true;
        internal override bool Vertical => IsVertical;
        internal override ViewGroup.LayoutParams MakeParams(int w, int h) => new LayoutParams(w, h);
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public float Weight { get; set; }
        }
    }
    public class RelativeLayout : ViewGroup { public RelativeLayout(Context context) : base(context) { } }
    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        bool HasStableIds { get; }
    }
    public interface IListAdapter : IAdapter { }
    public interface ISpinnerAdapter : IAdapter { }
    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        internal readonly List<AdapterView> Observers = new List<AdapterView>();
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual bool HasStableIds => false;
        // The attached views rebuild their rows on a later pass of the UI loop, as on Android.
        public virtual void NotifyDataSetChanged() { foreach (var v in Observers.ToArray()) v.Changed(); }
    }
    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => Boxed.Of(this[position]);
    }
    public class ArrayAdapter<T> : BaseAdapter
    {
        readonly Context ctx;
        readonly T[] items;
        // The app passes only framework row layouts (a plain TextView).
        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) { ctx = context; items = objects ?? new T[0]; }
        public override int Count => items.Length;
        public override Java.Lang.Object GetItem(int position) => Boxed.Of(items[position]);
        public override long GetItemId(int position) => position;
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var tv = convertView as TextView ?? new TextView(ctx);
            tv.Text = items[position]?.ToString() ?? "";
            return tv;
        }
    }
    public abstract class AdapterView : ViewGroup
    {
        internal int Selected = -1;
        bool pending;
        protected AdapterView(Context context) : base(context) { }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        internal abstract IAdapter Items { get; }
        public virtual Java.Lang.Object SelectedItem => Items != null && Selected >= 0 && Selected < Items.Count ? Items.GetItem(Selected) : null;
        public abstract void SetSelection(int position);
        // As on Android, a list given an adapter drops its rows, so the new adapter is handed no old row to reuse.
        internal void Attach(IAdapter old, IAdapter now)
        {
            StandInRemoveAll();
            (old as BaseAdapter)?.Observers.Remove(this);
            (now as BaseAdapter)?.Observers.Add(this);
            Changed();
        }
        internal void Changed() { if (pending) return; pending = true; UiThread.Post(Refresh); }
        // Rebuilds the rows through the adapter, handing back the old row of each position for reuse.
        internal virtual void Refresh()
        {
            pending = false;
            var old = StandInChildren.ToList();
            StandInRemoveAll();
            var shown = Shows(Items?.Count ?? 0);
            for (int k = 0; k < shown.Length; k++)
                if (Items.GetView(shown[k], k < old.Count ? old[k] : null, this) is View row) StandInAdd(row, row.LP ?? new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent));
        }
        /// <summary>
        /// By default every position gets a row in this stub, while an Android list creates rows
        /// only for the positions that fit on screen.
        /// </summary>
        internal virtual int[] Shows(int count) => Enumerable.Range(0, count).ToArray();
        internal void PerformItemClick(int position)
        {
            if (position < 0 || position >= StandInChildren.Count) throw new ArgumentOutOfRangeException(nameof(position), $"no row {position} (the list has {StandInChildren.Count})");
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, StandInChildren[position], position));
        }
        internal override string StandInDescribe() => Screen.Join(StandInChildren.Count + " rows", base.StandInDescribe());
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position) { Parent = parent; View = view; Position = position; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
        }
    }
    public abstract class AbsListView : AdapterView
    {
        IListAdapter adapter;
        protected AbsListView(Context context) : base(context) { }
        internal override IAdapter Items => adapter;
        internal override bool Linear => true;
        internal override bool Scrolls => true;
        public virtual IListAdapter Adapter { get => adapter; set { var old = adapter; adapter = value; Attach(old, value); } }
        // In touch mode a list has no selection, this only scrolls; the text screen shows every row, so nothing moves.
        public override void SetSelection(int position) { }
    }
    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public int DividerHeight { get; set; } = 1;
    }
    public class GridView : AbsListView { public GridView(Context context) : base(context) { } }
    public class Spinner : AdapterView
    {
        ISpinnerAdapter adapter;
        public Spinner(Context context) : base(context) { }
        internal override IAdapter Items => adapter;
        public virtual ISpinnerAdapter Adapter { get => adapter; set { var old = adapter; adapter = value; Selected = value != null && value.Count > 0 ? 0 : -1; Attach(old, value); } }
        /// <summary>
        /// Only the shown row is rebuilt here and no listener is told. On Android, setting a
        /// different position also reports it to the spinner's item-selected listener.
        /// </summary>
        public override void SetSelection(int position) { if (adapter != null && position >= 0 && position < adapter.Count) { Selected = position; Changed(); } }
        internal override int[] Shows(int count) => Selected >= 0 && Selected < count ? new[] { Selected } : new int[0];
        internal override (int w, int h) Natural(int ws, int hs) => (-1, 126);
        internal override string StandInDescribe()
        {
            var all = Enumerable.Range(0, adapter?.Count ?? 0).Select(i => adapter.GetItem(i)?.ToString()).ToList();
            return Screen.Join(Screen.Quote(SelectedItem?.ToString() ?? "") + " of [" + string.Join("|", all) + "]", Enabled ? "" : "enabled=false");
        }
    }
    public enum ToastLength { Short = 0, Long = 1 }
    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text) => this.text = text;
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text ?? "");
        /// <summary>
        /// Show only appends the text to the device's toast list, which Phone.Screen lists after
        /// the command that showed it, instead of drawing a timed overlay as Android does. The
        /// duration passed to MakeText is ignored.
        /// </summary>
        public virtual void Show() { lock (DeviceState.Toasts) DeviceState.Toasts.Add(text); }
    }
}
