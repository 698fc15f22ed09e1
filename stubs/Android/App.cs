// Stand-in for Android.App: activities and their lifecycle, the application, dialogs (alert, date picker), plus Android.Views.ContextThemeWrapper.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidStandIn;
namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public Type ParentActivity { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        /// <summary>
        /// The name argument is dropped here, while Xamarin.Android's attribute keeps it as Name.
        /// </summary>
        public MetaDataAttribute(string name) { }
        public string Value { get; set; }
    }
    public enum Result { Canceled = 0, Ok = -1 }

    public class Activity : ContextThemeWrapper
    {
        internal Life State;
        internal bool Finishing;
        internal Activity ResultTo;
        internal int RequestCode = -1;
        PhoneWindow window;
        ActionBar actionBar;
        string title;
        readonly Dictionary<int, Dialog> managedDialogs = new Dictionary<int, Dialog>();
        internal PhoneWindow Win
        {
            get
            {
                if (window != null) return window;
                window = new PhoneWindow(this);
                var mode = GetType().GetCustomAttribute<ActivityAttribute>()?.WindowSoftInputMode ?? 0;
                if (mode != 0) window.SetSoftInputMode(mode);
                return window;
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        [Obsolete("deprecated")]
        protected virtual Dialog OnCreateDialog(int id) => null;
        // Managed dialogs: created once per id by OnCreateDialog, shown again on later calls.
        public void ShowDialog(int id)
        {
            if (!managedDialogs.TryGetValue(id, out var d))
            {
#pragma warning disable CS0618
                d = OnCreateDialog(id) ?? throw new ArgumentException("Activity#onCreateDialog did not create a dialog for id " + id);
#pragma warning restore CS0618
                managedDialogs[id] = d;
            }
            d.Show();
        }
        /// <summary>
        /// The feature is ignored and true is always returned, whereas Android applies the feature
        /// to the window and can report it as unsupported.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) => true;
        public virtual void SetContentView(int layoutResID) => Win.SetContentView(layoutResID);
        public virtual void SetContentView(View view) => Win.SetContentView(view);
        public T FindViewById<T>(int id) where T : View => (T)Win.FindViewById(id);
        public View FindViewById(int id) => Win.FindViewById(id);
        public void RunOnUiThread(Action action) { if (UiThread.IsCurrent) action(); else UiThread.Post(action); }
        public virtual void Finish() => Activities.Finish(this);
        public virtual void StartActivityForResult(Intent intent, int requestCode) => Activities.Start(intent, this, requestCode);
        public virtual Window Window => Win;
        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public virtual Intent Intent { get; set; }
        public string Title { get => title ?? GetType().GetCustomAttribute<ActivityAttribute>()?.Label ?? GetType().Name; set => title = value; }
        /// <summary>
        /// An action bar is always returned here, whereas Android gives null when the theme has no
        /// action bar.
        /// </summary>
        public virtual ActionBar ActionBar => actionBar ??= new Bar();
        public Application Application => DeviceState.Application;

        // Lifecycle steps the activity manager drives (AndroidStandIn.Activities).
        internal void LcCreate() { State = Life.Created; OnCreate(null); }
        internal void LcStart() { State = Life.Started; OnStart(); }
        internal void LcResume() { State = Life.Resumed; OnResume(); }
        internal void LcPause() { State = Life.Paused; OnPause(); }
        internal void LcStop() { State = Life.Stopped; OnStop(); }
        internal void LcDestroy() { State = Life.Destroyed; OnDestroy(); }
        internal void LcResult(int code, Result result, Intent data) => OnActivityResult(code, result, data);

        sealed class Bar : ActionBar
        {
            /// <summary>
            /// Both calls do nothing in this stub, whereas Android shows the up arrow and makes the
            /// home button clickable.
            /// </summary>
            public override void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
            public override void SetHomeButtonEnabled(bool enabled) { }
        }
    }
    public class Application : ContextWrapper
    {
        public Application() { }
        protected Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
        public static Context Context => DeviceState.Application;
        public virtual void OnCreate() { }
        public override Context ApplicationContext => this;
    }
    public abstract class ActionBar : Java.Lang.Object
    {
        public abstract void SetDisplayHomeAsUpEnabled(bool showHomeAsUp);
        public abstract void SetHomeButtonEnabled(bool enabled);
    }
    public class Dialog : Java.Lang.Object
    {
        internal readonly Context Ctx;
        internal readonly Activity Owner;
        internal readonly PhoneWindow Win;
        internal string Title;
        internal bool Cancelable = true;
        public Dialog(Context context) { Ctx = context; Owner = context as Activity; Win = new PhoneWindow(context); }
        public virtual void SetContentView(int layoutResID) => Win.SetContentView(layoutResID);
        public virtual void SetTitle(string title) => Title = title;
        public T FindViewById<T>(int id) where T : View => (T)Win.FindViewById(id);
        public virtual void Show() => DeviceState.ShowDialog(this);
        public virtual void Cancel() => DeviceState.DismissDialog(this);
        /// <summary>
        /// This does nothing here, whereas Android makes a touch outside the dialog cancel it.
        /// </summary>
        public virtual void SetCanceledOnTouchOutside(bool cancel) { }
    }
    public class AlertDialog : Dialog
    {
        internal string Message;
        readonly List<(int which, string text, EventHandler<DialogClickEventArgs> handler)> buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();
        protected AlertDialog(Context context) : base(context) { }
        internal void AddButton(int which, string text, EventHandler<DialogClickEventArgs> handler) { buttons.RemoveAll(b => b.which == which); buttons.Add((which, text, handler)); }

        // The dialog's views: title, message, an optional body, then the buttons (neutral, negative, positive) in a row.
        internal void Compose(View body = null)
        {
            var box = new LinearLayout(Ctx) { IsVertical = true };
            if (Title != null) box.AddView(new TextView(Ctx) { Text = Title, StandInName = "title" }, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            if (Message != null) box.AddView(new TextView(Ctx) { Text = Message, StandInName = "message" }, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            if (body != null) box.AddView(body, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            var row = new LinearLayout(Ctx) { StandInName = "buttons" };
            foreach (var (which, text, handler) in buttons.OrderBy(b => b.which))
            {
                var b = new Button(Ctx) { Text = text, StandInName = which == -1 ? "positive" : which == -2 ? "negative" : "neutral" };
                b.Click += (s, e) => { handler?.Invoke(this, new DialogClickEventArgs(which)); Cancel(); };
                row.AddView(b, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            }
            box.AddView(row, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            Win.SetContentView(box);
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context ctx;
            readonly AlertDialog dialog;
            public Builder(Context context) { ctx = context; dialog = new AlertDialog(context); }
            /// <summary>
            /// The icon is ignored and never shown, unlike Android, which puts it in the dialog's
            /// title area.
            /// </summary>
            public virtual Builder SetIcon(int iconId) => this;
            public virtual Builder SetTitle(string title) { dialog.Title = title; return this; }
            public virtual Builder SetTitle(int titleId) => SetTitle(ctx.Resources.GetString(titleId));
            public virtual Builder SetMessage(string message) { dialog.Message = message; return this; }
            public virtual Builder SetMessage(int messageId) => SetMessage(ctx.Resources.GetString(messageId));
            public virtual Builder SetCancelable(bool cancelable) { dialog.Cancelable = cancelable; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.AddButton(-1, text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.AddButton(-2, text, handler); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.AddButton(-3, text, handler); return this; }
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(ctx.Resources.GetString(textId), handler);
            public virtual AlertDialog Show() { dialog.Compose(); dialog.Show(); return dialog; }
        }
    }
    // The picker shows the date as yyyy-MM-dd in a field named "date"; OK reports it.
    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            var field = new EditText(context) { Text = new DateTime(year, monthOfYear + 1, dayOfMonth).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), StandInName = "date" };
            AddButton(-2, "Cancel", null);
            // If the date field is edited into text that is not a yyyy-MM-dd date, pressing OK
            // throws FormatException here, whereas Android's picker can only produce valid dates.
            AddButton(-1, "OK", (s, e) => callBack?.Invoke(this, new DateSetEventArgs(DateTime.ParseExact(field.Text.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture))));
            Compose(field);
        }
        public class DateSetEventArgs : EventArgs
        {
            internal DateSetEventArgs(DateTime date) => Date = date;
            public DateTime Date { get; }
        }
    }
}
namespace Android.Views
{
    public class ContextThemeWrapper : Android.Content.ContextWrapper { }
}
