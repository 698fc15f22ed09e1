// Stand-in for MAUI's XAML loader: builds the stand-in MAUI elements from a page's embedded XAML at run time.
using System;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Maui.Controls;
namespace AndroidStandIn
{
    public static class Xaml
    {
        const string Maui = "http://schemas.microsoft.com/dotnet/2021/maui", X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        // Called by the InitializeComponent that the XAML step generates: owner = the x:Class type, resource = the embedded XAML.
        public static void Load(Element page, Type owner, string resource)
        {
            using var s = owner.Assembly.GetManifestResourceStream(resource) ?? throw new InvalidOperationException("XAML resource not found: " + resource);
            Fill(page, XElement.Load(s), page, owner);
        }

        static void Fill(Element e, XElement x, Element page, Type owner)
        {
            foreach (var a in x.Attributes())
            {
                if (a.IsNamespaceDeclaration) continue;
                var name = a.Name.LocalName;
                if (a.Name.NamespaceName == X)
                {
                    if (name == "Name") { e.StandInName = a.Value; owner.GetField(a.Value, Any)?.SetValue(page, e); }
                    continue;
                }
                var ev = e.GetType().GetEvent(name);
                var p = e.GetType().GetProperty(name, Any);
                if (ev != null)
                {
                    var m = owner.GetMethod(a.Value, Any) ?? throw new InvalidOperationException($"{owner.Name} has no method {a.Value}");
                    ev.AddEventHandler(e, Delegate.CreateDelegate(ev.EventHandlerType, page, m));
                }
                else if (p != null && p.CanWrite) p.SetValue(e, Value(a.Value, p.PropertyType));
            }
            foreach (var c in x.Elements())
            {
                if (c.Name.LocalName.Contains('.')) continue;
                var child = (Element)Activator.CreateInstance(TypeOf(c.Name), true);
                e.StandInAdd(child);
                Fill(child, c, page, owner);
            }
        }

        static Type TypeOf(XName n)
        {
            var ns = n.NamespaceName == Maui ? "Microsoft.Maui.Controls" : n.NamespaceName.StartsWith("clr-namespace:") ? n.NamespaceName.Substring(14).Split(';')[0] : null;
            return (ns == null ? null : typeof(Xaml).Assembly.GetType(ns + "." + n.LocalName)) ?? throw new InvalidOperationException("unknown XAML element " + n);
        }

        static object Value(string v, Type t) =>
            t == typeof(string) ? v : t == typeof(ImageSource) ? (ImageSource)v : t == typeof(bool) ? bool.Parse(v)
            : t == typeof(double) ? double.Parse(v, CultureInfo.InvariantCulture) : throw new InvalidOperationException("XAML value for " + t.Name);
    }
}
