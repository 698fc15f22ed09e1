// Stand-in engine for the phone's screen and touch input: prints a view tree as text, finds views, taps, types and draws on them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using Android.Views;
using Android.Widget;
namespace AndroidStandIn
{
    public static class Screen
    {
        public static int Width { get; set; } = 1080;
        public static int Height { get; set; } = 1920;
        public static float Density { get; set; } = 2.625f;

        // One line per shown view: name (id or StandInName, "-" if none), type, state; containers without id or state are
        // left out (their children move up), list rows come as [position] under their list.
        public static string Render(View root) => OnUi(() =>
        {
            root.Root?.Flush();
            var sb = new StringBuilder();
            Walk(root, 0, sb, null);
            return sb.ToString();
        });

        static void Walk(View v, int depth, StringBuilder sb, string row)
        {
            if (v.Visibility != ViewStates.Visible) return;
            var name = NameOf(v);
            var state = v.StandInDescribe();
            if (v.GetType().Assembly != typeof(View).Assembly) state = Join(state, $"{v.Width}x{v.Height}");
            if (v.Root?.Focused == v) state = Join(state, "focused");
            bool plain = name == null && state == "" && v is ViewGroup && !(v is AdapterView);
            if (row != null || !plain)
            {
                sb.Append(' ', depth * 2).Append(Join(row, plain ? "" : Join(name ?? "-", v.StandInKind ?? v.GetType().Name.Split('`')[0], state))).AppendLine();
                depth++;
            }
            if (v is Spinner || !(v is ViewGroup g)) return;
            for (int i = 0; i < g.StandInChildren.Count; i++) Walk(g.StandInChildren[i], depth, sb, v is AdapterView ? $"[{i}]" : null);
        }

        internal static string NameOf(View v)
        {
            var n = v.Id != -1 ? ResourceTable.NameOf(v.Id) : null;
            return n != null && n.Contains("id/") ? n.Substring(n.IndexOf("id/") + 3) : v.StandInName;
        }

        // "name" or "name#k" (the k-th, from 0, of the views of that name; else of the id-less views of that type); shown views first.
        public static View Find(View root, string idName) => OnUi(() =>
        {
            int k = 0, hash = idName.LastIndexOf('#');
            if (hash > 0 && int.TryParse(idName.Substring(hash + 1), out k)) idName = idName.Substring(0, hash);
            var all = new List<View>();
            void Collect(View v, Func<View, bool> match) { if (match(v)) all.Add(v); if (v is ViewGroup g) foreach (var c in g.StandInChildren) Collect(c, match); }
            Collect(root, v => NameOf(v) == idName);
            if (all.Count == 0) Collect(root, v => NameOf(v) == null && (v.StandInKind ?? v.GetType().Name) == idName);
            return all.Where(v => v.Shown).Concat(all.Where(v => !v.Shown)).ElementAtOrDefault(k);
        });

        internal static string Quote(string s) => "\"" + s.Replace("\n", "\\n") + "\"";
        internal static string Join(params string[] parts) => string.Join(" ", parts.Where(p => !string.IsNullOrEmpty(p)));

        // Runs on the UI thread (posting and waiting when called from another thread); exceptions come back to the caller.
        internal static T OnUi<T>(Func<T> f)
        {
            if (UiThread.IsCurrent) return f();
            T result = default;
            ExceptionDispatchInfo err = null;
            using var done = new ManualResetEventSlim();
            UiThread.Post(() => { try { result = f(); } catch (Exception e) { err = ExceptionDispatchInfo.Capture(e); } finally { done.Set(); } });
            done.Wait();
            err?.Throw();
            return result;
        }
    }

    public static class Input
    {
        // The view takes the tap if it is clickable, else the nearest clickable ancestor; a row of a list raises ItemClick.
        public static void Tap(View v) => Act(v, () =>
        {
            if (v is EditText && v.RequestFocus()) v.Root.Keyboard = true;
            for (var x = v; x != null && !(x is AdapterView); x = x.ParentRef as View)
            {
                if (x.Clickable || x is EditText) { if (x.Enabled) x.PerformClick(); return; }
                if (x.ParentRef is AdapterView a && !(a is Spinner)) { a.PerformItemClick(a.StandInChildren.IndexOf(x)); return; }
            }
        });

        public static void Type(View v, string text) => Act(v, () =>
        {
            if (!(v is EditText e)) throw new InvalidOperationException($"{Screen.NameOf(v)} is not a text field");
            if (e.RequestFocus()) e.Root.Keyboard = true;
            e.Text = text;
        });

        // A list: the user taps row `position` (ItemClick); a spinner: the user picks that item.
        public static void Item(View list, int position) => Act(list, () =>
        {
            if (list is Spinner s)
            {
                if (s.Adapter == null || position < 0 || position >= s.Adapter.Count) throw new ArgumentOutOfRangeException(nameof(position));
                s.SetSelection(position);
            }
            else if (list is AdapterView a) a.PerformItemClick(position);
            else throw new InvalidOperationException($"{Screen.NameOf(list)} is not a list");
        });

        // A stroke in the view's coordinates: DOWN at the first point, MOVE for the rest, UP at the last. As Android, the
        // stroke goes to the deepest view under the first point that takes the DOWN, in its own coordinates.
        public static void Draw(View v, (float x, float y)[] points) => Act(v, () =>
        {
            if (points.Length == 0) return;
            var (t, dx, dy) = Down(v, points[0].x, points[0].y);
            if (t == null) return;
            foreach (var p in points.Skip(1)) t.Dispatch(new MotionEvent(MotionEventActions.Move, p.x - dx, p.y - dy));
            var last = points[points.Length - 1];
            t.Dispatch(new MotionEvent(MotionEventActions.Up, last.x - dx, last.y - dy));
        });

        static (View, float, float) Down(View v, float x, float y)
        {
            if (v is ViewGroup g)
                foreach (var c in Enumerable.Reverse(g.StandInChildren))
                    if (c.Visibility == ViewStates.Visible && x >= c.Left && x < c.Right && y >= c.Top && y < c.Bottom)
                    {
                        var (t, dx, dy) = Down(c, x - c.Left, y - c.Top);
                        if (t != null) return (t, dx + c.Left, dy + c.Top);
                    }
            return v.Dispatch(new MotionEvent(MotionEventActions.Down, x, y)) ? (v, 0, 0) : (null, 0, 0);
        }

        static void Act(View v, Action a) => Screen.OnUi(() =>
        {
            v.Root?.Flush();
            if (!v.Shown) throw new InvalidOperationException($"{Screen.NameOf(v) ?? v.GetType().Name} is not shown");
            if (!v.Enabled) throw new InvalidOperationException($"{Screen.NameOf(v) ?? v.GetType().Name} is disabled");
            a();
            return 0;
        });
    }
}
