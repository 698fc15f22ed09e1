// Stand-in engine for the Android resource table: ids from the app's generated ResourceConstant, values/*.xml, res/ files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
namespace AndroidStandIn
{
    public static class ResourceTable
    {
        static Dictionary<int, string> names;
        static Dictionary<string, int> ids;
        static Dictionary<string, string> values;
        static bool complete;
        static readonly Dictionary<string, string> kinds = new Dictionary<string, string> { ["Boolean"] = "bool" };
        public static string ResDir => System.IO.Path.Combine(AppContext.BaseDirectory, "res");

        // "type/name" keys; framework ones as "android:type/name" (Android.Resource.Id.Home = android:id/home).
        static void Load()
        {
            if (complete) return;
            lock (kinds)
            {
                if (complete) return;
                var rc = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("_Microsoft.Android.Resource.Designer.ResourceConstant")).FirstOrDefault(t => t != null);
                var namesById = new Dictionary<int, string>();
                var idsByName = new Dictionary<string, int>();
                void Add(Type holder, string prefix, bool snake)
                {
                    foreach (var nt in holder.GetNestedTypes())
                        foreach (var f in nt.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                        {
                            var key = prefix + (kinds.TryGetValue(nt.Name, out var k) ? k : nt.Name.ToLowerInvariant()) + "/" + (snake ? Regex.Replace(f.Name, "(?<=[a-z0-9])([A-Z])", "_$1").ToLowerInvariant() : f.Name);
                            int v = (int)f.GetValue(null);
                            namesById.TryAdd(v, key);
                            idsByName[key] = v;
                        }
                }
                Add(typeof(Android.Resource), "android:", true);
                if (rc != null) Add(rc, "", false);
                var vals = new Dictionary<string, string>();
                var dir = System.IO.Path.Combine(ResDir, "values");
                if (Directory.Exists(dir))
                    foreach (var file in Directory.GetFiles(dir, "*.xml").OrderBy(f => f))
                        foreach (var e in XDocument.Load(file).Root.Elements())
                        {
                            var type = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                            if (type != null && e.Attribute("name") != null) vals[type + "/" + (string)e.Attribute("name")] = e.Value;
                        }
                values = vals; ids = idsByName; names = namesById;
                complete = rc != null;
            }
        }

        public static string NameOf(int id) { Load(); return names.TryGetValue(id, out var n) ? n : null; }

        public static int IdOf(string type, string name) { Load(); return ids.TryGetValue(type + "/" + name, out var id) ? id : 0; }

        public static string GetString(int id) => Text(Value(id, "string/"));
        public static bool GetBool(int id) => Value(id, "bool/").Trim() == "true";

        static string Value(int id, string prefix)
        {
            var name = NameOf(id);
            if (name == null || !name.StartsWith(prefix) || !values.TryGetValue(name, out var v))
                throw new InvalidOperationException($"Resource ID #0x{id:x} ({name ?? "unknown"}) not found");
            return v;
        }

        // A string value as aapt compiles it: @string references, quotes keep white space, else runs collapse; backslash escapes.
        internal static string Text(string raw)
        {
            var t = raw.Trim();
            if (t.StartsWith("@string/")) return GetString(IdOf("string", t.Substring(8)));
            var sb = new StringBuilder();
            bool quoted = false;
            for (int k = 0; k < t.Length; k++)
            {
                char c = t[k];
                if (c == '"') { quoted = !quoted; continue; }
                if (c == '\\' && k + 1 < t.Length)
                {
                    c = t[++k];
                    if (c == 'u' && k + 4 < t.Length) { sb.Append((char)Convert.ToInt32(t.Substring(k + 1, 4), 16)); k += 4; }
                    else sb.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c);
                }
                else if (char.IsWhiteSpace(c) && !quoted) { if (sb.Length > 0 && sb[sb.Length - 1] != ' ') sb.Append(' '); }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        public static string DrawableFile(int id)
        {
            var name = NameOf(id);
            int slash = name?.IndexOf('/') ?? -1;
            // Framework drawables have no file in this stub and give null, while Android ships
            // them with the system.
            return slash < 0 || name.StartsWith("android:") ? null : FileOf(name.Substring(0, slash), name.Substring(slash + 1));
        }
        public static string LayoutFile(int id) => NameOf(id) is string n && n.StartsWith("layout/") ? FileOf("layout", n.Substring(7)) : null;

        // Follows aliases (<item type="layout" name="X">@layout/y</item>), then res/<type>[-qualifier]/<lower-case name>.*
        static string FileOf(string type, string name)
        {
            Load();
            if (values.TryGetValue(type + "/" + name, out var alias) && alias.Trim().StartsWith("@"))
            {
                var r = alias.Trim().Substring(1).Split('/');
                return FileOf(r[0], r[1]);
            }
            if (!Directory.Exists(ResDir)) return null;
            // Picks the matching folder with the shortest name first, rather than matching
            // qualifiers against the device configuration as Android does.
            return Directory.GetDirectories(ResDir).Select(System.IO.Path.GetFileName).Where(d => d == type || d.StartsWith(type + "-")).OrderBy(d => d.Length)
                .SelectMany(d => Directory.GetFiles(System.IO.Path.Combine(ResDir, d))).FirstOrDefault(f => System.IO.Path.GetFileName(f).Split('.')[0] == name.ToLowerInvariant());
        }

        /// <summary>
        /// Id 0 gives null here, where Android's getDrawable throws Resources.NotFoundException.
        /// </summary>
        public static Drawable GetDrawable(int id) => id == 0 ? null : NameOf(id) is string n ? new ResDrawable(id, n.Substring(n.IndexOf('/') + 1)) : throw new InvalidOperationException($"Resource ID #0x{id:x} not found");
    }

    internal sealed class ResDrawable : Drawable
    {
        internal readonly int Id;
        internal readonly string Name;
        Bitmap bitmap;
        bool loaded;
        internal ResDrawable(int id, string name) { Id = id; Name = name; }
        internal Bitmap Bitmap
        {
            get
            {
                // XML drawables give a null bitmap in this stub, while Android inflates them into
                // shape, vector or other drawables.
                if (!loaded) { loaded = true; var f = ResourceTable.DrawableFile(Id); if (f != null && !f.EndsWith(".xml")) bitmap = BitmapFactory.DecodeFile(f, null); }
                return bitmap;
            }
        }
    }
    internal sealed class ImgDrawable : Drawable
    {
        internal readonly Bitmap Bitmap;
        internal ImgDrawable(Bitmap b) => Bitmap = b;
        internal static Bitmap BitmapOf(Drawable d) => d is ImgDrawable i ? i.Bitmap : (d as ResDrawable)?.Bitmap;
    }
    // An adapter item that is not a Java object, as Xamarin wraps it: ToString gives the value's text.
    internal sealed class Boxed : Java.Lang.Object
    {
        internal readonly object Value;
        Boxed(object v) => Value = v;
        internal static Java.Lang.Object Of(object o) => o == null ? null : o as Java.Lang.Object ?? new Boxed(o);
        public override string ToString() => Value.ToString();
    }
}
