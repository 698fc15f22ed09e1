// Stand-in for the Android side of .NET MAUI: app host and builder, MauiContext, the Controls elements the XAML uses, ToPlatform, AppInfo.
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidStandIn;
namespace Microsoft.Maui
{
    public interface IElement { }
    public interface IView : IElement { }
    public interface IApplication : IElement { }
    public interface IMauiContext { IServiceProvider Services { get; } Android.Content.Context Context { get; } }
    public class MauiContext : IMauiContext
    {
        public MauiContext(IServiceProvider services, Android.Content.Context context) { Services = services; Context = context; }
        public IServiceProvider Services { get; }
        public Android.Content.Context Context { get; }
    }
    public abstract class MauiApplication : Android.App.Application
    {
        protected MauiApplication(IntPtr handle, Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership) { }
        protected abstract Microsoft.Maui.Hosting.MauiApp CreateMauiApp();
        // As MAUI: the app is built when the process starts, before any activity.
        public override void OnCreate() { CreateMauiApp(); base.OnCreate(); }
    }
    public class MauiAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity { }
}
namespace Microsoft.Maui.Hosting
{
    public sealed class MauiApp
    {
        internal MauiApp(MauiAppBuilder b) => Services = new Provider(b);
        /// <summary>
        /// The useDefaults argument is ignored, and no default services are registered, unlike
        /// MAUI's builder.
        /// </summary>
        public static MauiAppBuilder CreateBuilder(bool useDefaults = true) => new MauiAppBuilder();
        public IServiceProvider Services { get; }
        // One instance per registered type, made on first request; null for a type never registered.
        internal sealed class Provider : IServiceProvider
        {
            readonly Dictionary<Type, Func<object>> make;
            readonly Dictionary<Type, object> made = new Dictionary<Type, object>();
            internal readonly HashSet<Type> Handlers;
            internal Provider(MauiAppBuilder b) { make = new Dictionary<Type, Func<object>>(b.Services); Handlers = new HashSet<Type>(b.Handlers); }
            public object GetService(Type t)
            {
                lock (made)
                {
                    if (made.TryGetValue(t, out var o)) return o;
                    return make.TryGetValue(t, out var f) ? made[t] = f() : null;
                }
            }
        }
    }
    public sealed class MauiAppBuilder
    {
        internal readonly Dictionary<Type, Func<object>> Services = new Dictionary<Type, Func<object>>();
        internal readonly HashSet<Type> Handlers = new HashSet<Type> { typeof(Microsoft.Maui.Controls.ContentPage), typeof(Microsoft.Maui.Controls.ImageButton), typeof(Microsoft.Maui.Controls.Label), typeof(Microsoft.Maui.Controls.Layout) };
        internal readonly Fonts FontList = new Fonts();
        internal MauiAppBuilder() => Services[typeof(IFontCollection)] = () => FontList;
        public MauiApp Build() => new MauiApp(this);
        // No text is drawn with fonts here.
        internal sealed class Fonts : IFontCollection { public IFontCollection AddFont(string filename, string alias = null) => this; }
    }
    public interface IFontCollection { IFontCollection AddFont(string filename, string alias = null); }
    public static class FontsMauiAppBuilderExtensions
    {
        public static MauiAppBuilder ConfigureFonts(this MauiAppBuilder builder, Action<IFontCollection> configureDelegate) { configureDelegate?.Invoke(builder.FontList); return builder; }
    }
}
namespace Microsoft.Maui.Controls.Compatibility.Hosting
{
    public static class AppHostBuilderExtensions
    {
        // The legacy renderers host the same elements here: nothing more to register.
        public static Microsoft.Maui.Hosting.MauiAppBuilder UseMauiCompatibility(this Microsoft.Maui.Hosting.MauiAppBuilder builder) => builder;
    }
}
namespace Microsoft.Maui.Embedding
{
    public static class EmbeddingAppBuilderExtensions
    {
        public static Microsoft.Maui.Hosting.MauiAppBuilder UseMauiEmbedding<TApp>(this Microsoft.Maui.Hosting.MauiAppBuilder builder) where TApp : class, Microsoft.Maui.IApplication
        {
            builder.Services[typeof(Microsoft.Maui.IApplication)] = () => Activator.CreateInstance(typeof(TApp), true);
            return builder;
        }
    }
}
namespace Microsoft.Maui.Controls
{
    public abstract class Element : Microsoft.Maui.IElement
    {
        internal string StandInName;
        internal virtual IEnumerable<Element> StandInChildren => Enumerable.Empty<Element>();
        internal virtual void StandInAdd(Element child) => throw new InvalidOperationException($"{GetType().Name} takes no child element");
        internal virtual string StandInDescribe() => "";
    }
    public abstract class VisualElement : Element { }
    public class View : VisualElement, Microsoft.Maui.IView { }
    public class Page : VisualElement
    {
        public string Title { get; set; }
        internal override string StandInDescribe() => Title != null ? "title=" + Screen.Quote(Title) : "";
    }
    public class ContentPage : Page
    {
        public View Content { get; set; }
        internal override IEnumerable<Element> StandInChildren => Content != null ? new Element[] { Content } : Enumerable.Empty<Element>();
        internal override void StandInAdd(Element child) => Content = Content == null ? (View)child : throw new InvalidOperationException("ContentPage holds one view");
    }
    public class Application : Element, Microsoft.Maui.IApplication { }
    public class ImageSource
    {
        internal string File;
        /// <summary>
        /// Every string becomes a file source here, while MAUI's conversion turns an absolute
        /// non-file URI string into a URI image source.
        /// </summary>
        public static implicit operator ImageSource(string source) => source == null ? null : new ImageSource { File = source };
        public override string ToString() => File;
    }
    public class ImageButton : View
    {
        public ImageSource Source { get; set; }
        public event EventHandler Clicked;
        internal void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
        internal override string StandInDescribe() => Source != null ? "image=" + Source : "";
    }
    // Elements the XAML holds that app code never names: internal.
    internal class Layout : View
    {
        internal readonly List<View> Children = new List<View>();
        internal override IEnumerable<Element> StandInChildren => Children;
        internal override void StandInAdd(Element child) => Children.Add((View)child);
    }
    internal sealed class Grid : Layout { }
    internal sealed class StackLayout : Layout { }
    internal sealed class Label : View
    {
        internal string Text { get; set; }
        internal override string StandInDescribe() => Screen.Quote(Text ?? "");
    }
}
namespace Microsoft.Maui.Platform
{
    public static class ElementExtensions
    {
        // The element tree as Android views (MAUI's handlers): one platform view per element, made anew for each MauiContext.
        public static Android.Views.View ToPlatform(this Microsoft.Maui.IElement view, Microsoft.Maui.IMauiContext context)
        {
            var handlers = (context.Services as Microsoft.Maui.Hosting.MauiApp.Provider)?.Handlers;
            return new MauiView(context.Context, (Microsoft.Maui.Controls.Element)view, handlers);
        }
    }
}
namespace Microsoft.Maui.ApplicationModel
{
    public static class AppInfo
    {
        // android:versionName of the app's manifest (copied beside the app by Resources.targets).
        public static string VersionString => System.Xml.Linq.XElement.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"))
            .Attribute(System.Xml.Linq.XName.Get("versionName", "http://schemas.android.com/apk/res/android"))?.Value;
    }
}
namespace AndroidStandIn
{
    // Platform view of a MAUI element: its children in a column, its name and state on the screen, a tap on an ImageButton raises Clicked.
    internal sealed class MauiView : Android.Views.ViewGroup
    {
        internal readonly Microsoft.Maui.Controls.Element Element;
        internal MauiView(Android.Content.Context ctx, Microsoft.Maui.Controls.Element e, HashSet<Type> handlers) : base(ctx)
        {
            var t = e.GetType();
            while (handlers != null && t != null && !handlers.Contains(t)) t = t.BaseType;
            // MAUI raises HandlerNotFoundException here, while this stub raises
            // InvalidOperationException. The stub also skips the check when the services are not
            // its own provider.
            if (handlers != null && t == null) throw new InvalidOperationException("Handler not found for view " + e.GetType().FullName + ".");
            Element = e;
            StandInName = e.StandInName;
            StandInKind = e.GetType().Name;
            foreach (var c in e.StandInChildren) StandInAdd(new MauiView(ctx, c, handlers), new Android.Widget.LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, e.StandInChildren.Count() == 1 ? Android.Views.ViewGroup.LayoutParams.MatchParent : Android.Views.ViewGroup.LayoutParams.WrapContent));
            if (e is Microsoft.Maui.Controls.ImageButton b) Click += (s, a) => b.SendClicked();
        }
        internal override bool Linear => true;
        internal override string StandInDescribe() => Screen.Join(Element.StandInDescribe(), base.StandInDescribe());
    }
}
