// Stand-in for Java.Lang (Object, errors), Java.IO (File, FileOutputStream) and Java.Util.Regex as .NET Android binds them.
using System;
using System.IO;
namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object() { }
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
        public static implicit operator Object(int value) => AndroidStandIn.Boxed.Of(value);
        public static implicit operator Object(string value) => AndroidStandIn.Boxed.Of(value);
    }
    public class Throwable : System.Exception { }
    public class Error : Throwable { }
    public class LinkageError : Error { }
    public class IncompatibleClassChangeError : LinkageError { }
    public class NoSuchMethodError : IncompatibleClassChangeError { }
    public interface ICharSequence { }
}
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        readonly string path;
        public File(string pathname) => path = Norm(pathname ?? throw new ArgumentNullException(nameof(pathname)));
        public File(File parent, string child) => path = parent == null ? Norm(child) : Norm(System.IO.Path.Combine(parent.path, child));
        static string Norm(string p) => p.Length > 1 ? p.TrimEnd('/') : p;
        public string Path => path;
        public bool Exists() => System.IO.File.Exists(path) || Directory.Exists(path);
        public bool Mkdirs()
        {
            if (Exists()) return false;
            try { Directory.CreateDirectory(path); return true; } catch (IOException) { return false; } catch (UnauthorizedAccessException) { return false; }
        }
        // As Java: false when the file exists; IOException when its folder is missing.
        public bool CreateNewFile()
        {
            try { using (new FileStream(path, FileMode.CreateNew)) { } return true; }
            catch (DirectoryNotFoundException e) { throw new IOException(e.Message, e); }
            catch (IOException) when (Exists()) { return false; }
        }
        public bool SetReadable(bool readable)
        {
            if (!Exists()) return false;
            var m = System.IO.File.GetUnixFileMode(path);
            var r = UnixFileMode.UserRead;
            System.IO.File.SetUnixFileMode(path, readable ? m | r : m & ~r);
            return true;
        }
        public override string ToString() => path;
    }
    public abstract class OutputStream : Java.Lang.Object
    {
        public abstract void Write(byte[] buffer);
    }
    // Each write reaches the disk at once and keeps no handle open (the app never closes these streams).
    public class FileOutputStream : OutputStream
    {
        readonly string path;
        public FileOutputStream(File file)
        {
            path = file.Path;
            try { using (new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete)) { } }
            catch (DirectoryNotFoundException e) { throw new FileNotFoundException(path + " (No such file or directory)", e); }
        }
        public override void Write(byte[] buffer)
        {
            using var s = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
            s.Write(buffer, 0, buffer.Length);
        }
    }
}
namespace Java.Util.Regex
{
    public sealed class Pattern : Java.Lang.Object
    {
        readonly System.Text.RegularExpressions.Regex regex;
        /// <summary>
        /// Patterns run on the .NET regex engine rather than Java's, so syntax the two engines read
        /// differently behaves as .NET reads it. Anchoring at both ends gives the whole-input match
        /// of Java's Matcher.matches.
        /// </summary>
        internal Pattern(string pattern) => regex = new System.Text.RegularExpressions.Regex(@"\A(?:" + pattern + @")\z");
        /// <summary>
        /// A null input is matched as an empty string here, while Java's Pattern.matcher throws
        /// NullPointerException for it.
        /// </summary>
        public Matcher Matcher(string input) => new Matcher(regex, input ?? "");
    }
    public sealed class Matcher : Java.Lang.Object
    {
        readonly System.Text.RegularExpressions.Regex regex;
        readonly string input;
        internal Matcher(System.Text.RegularExpressions.Regex r, string s) { regex = r; input = s; }
        public bool Matches() => regex.IsMatch(input);
    }
}
