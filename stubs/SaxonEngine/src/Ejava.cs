// Stand-in for the Java runtime classes (java.lang, java.io, java.util) that the engine's C#
// port carries under Saxon.Ejava: only what SaxonEej calls, each handing the work to .NET.
using System;
using System.Collections.Generic;

namespace Saxon.Ejava.lang
{
    public class NumberFormatException : FormatException
    {
        public NumberFormatException(string message = null) : base(message) { }
    }

    public class IllegalStateException : InvalidOperationException
    {
        public IllegalStateException(string message = null) : base(message) { }
    }

    public class IllegalArgumentException : ArgumentException
    {
        public IllegalArgumentException(string message = null) : base(message) { }
    }

    public class StringBuilder
    {
        private readonly global::System.Text.StringBuilder sb = new global::System.Text.StringBuilder();
        public StringBuilder() { }
        public StringBuilder(string s) { sb.Append(s); }
        public StringBuilder(int capacity) { }
        public StringBuilder append(object o) { sb.Append(o); return this; }
        public StringBuilder appendCodePoint(int cp) { sb.Append(char.ConvertFromUtf32(cp)); return this; }
        public int length() => sb.Length;
        public override string ToString() => sb.ToString();
    }

    public static class System
    {
        /// <summary>
        /// Unlike Java, where setProperty and getProperty work on the JVM's own system properties,
        /// this stub writes the value into a process environment variable, and getProperty reads
        /// any name not listed below from the environment.
        /// </summary>
        public static void setProperty(string name, string value) => Environment.SetEnvironmentVariable(name, value);

        public static string getProperty(string name) => name switch
        {
            "line.separator" => Environment.NewLine,
            "file.separator" => global::System.IO.Path.DirectorySeparatorChar.ToString(),
            "path.separator" => global::System.IO.Path.PathSeparator.ToString(),
            "user.dir" => Environment.CurrentDirectory,
            "java.io.tmpdir" => global::System.IO.Path.GetTempPath(),
            _ => Environment.GetEnvironmentVariable(name)
        };

        public static void arraycopy(Array src, int srcPos, Array dest, int destPos, int length)
            => Array.Copy(src, srcPos, dest, destPos, length);
    }
}

namespace Saxon.Ejava.io
{
    using System.IO;
    using System.Linq;

    public interface Closeable
    {
        void close();
    }

    public class IOException : global::System.IO.IOException
    {
        public IOException(string message) : base(message) { }
    }

    public class UnsupportedEncodingException : IOException
    {
        public UnsupportedEncodingException(string message) : base(message) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }

    public interface FilenameFilter
    {
        bool accept(File dir, string name);
    }

    public class PrintStream : StreamWriter
    {
        /// <summary>
        /// Java's PrintStream(OutputStream) does not flush automatically, but this stub always
        /// turns AutoFlush on.
        /// </summary>
        public PrintStream(Stream stream) : base(stream) { AutoFlush = true; }
    }

    /// <summary>A file or directory path, answered by System.IO.</summary>
    public class File
    {
        public static readonly string separator = Path.DirectorySeparatorChar.ToString();
        private readonly string path;

        public File(string path) { this.path = path; }
        public File(string parent, string child) { path = Path.Combine(parent, child); }
        public File(File parent, string child) : this(parent.path, child) { }
        public File(Uri uri) { path = uri.LocalPath; }

        public string getPath() => path;
        public string getName() => Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar));
        public string getAbsolutePath() => Path.GetFullPath(path);
        /// <summary>
        /// Java's getCanonicalPath also resolves symbolic links, while this stub only makes the
        /// path absolute and trims a trailing separator.
        /// </summary>
        public string getCanonicalPath() => Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar) is var p && p.Length > 0 ? p : separator;
        public File getCanonicalFile() => new File(getCanonicalPath());
        /// <summary>
        /// Java gives null for a relative single name such as "a", but this stub first makes the
        /// path absolute, so it returns the current directory.
        /// </summary>
        public string getParent() => Path.GetDirectoryName(Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar));
        public File getParentFile() { var p = getParent(); return p == null ? null : new File(p); }
        public bool isAbsolute() => Path.IsPathRooted(path);
        public bool exists() => global::System.IO.File.Exists(path) || Directory.Exists(path);
        public bool isDirectory() => Directory.Exists(path);
        public bool isFile() => global::System.IO.File.Exists(path);
        public long length() => isFile() ? new FileInfo(path).Length : 0;
        public long lastModified() => exists() ? new DateTimeOffset(global::System.IO.File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds() : 0;

        public bool delete()
        {
            try
            {
                if (isDirectory()) { if (Directory.EnumerateFileSystemEntries(path).Any()) return false; Directory.Delete(path); }
                else if (isFile()) global::System.IO.File.Delete(path);
                else return false;
                return true;
            }
            catch (global::System.IO.IOException) { return false; }
        }

        public void deleteOnExit()
        {
            // Java's deleteOnExit leaves a non-empty directory in place, while this stub deletes a
            // directory with everything in it.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { if (isDirectory()) Directory.Delete(path, true); else delete(); } catch (global::System.IO.IOException) { } };
        }

        public bool mkdir()
        {
            if (exists() || getParentFile() is { } p && !p.exists()) return false;
            Directory.CreateDirectory(path);
            return true;
        }

        public bool mkdirs()
        {
            if (exists()) return false;
            Directory.CreateDirectory(path);
            return true;
        }

        public bool renameTo(File dest)
        {
            try
            {
                if (isDirectory()) Directory.Move(path, dest.path);
                else global::System.IO.File.Move(path, dest.path);
                return true;
            }
            catch (global::System.IO.IOException) { return false; }
        }

        public string[] list() => isDirectory() ? Directory.EnumerateFileSystemEntries(path).Select(Path.GetFileName).ToArray() : null;
        public File[] listFiles() => isDirectory() ? Directory.EnumerateFileSystemEntries(path).OrderBy(p => p, StringComparer.Ordinal).Select(p => new File(p)).ToArray() : null;
        /// <summary>
        /// In Java every entry goes through the filter, but here directories are kept without
        /// calling accept.
        /// </summary>
        public File[] listFiles(FilenameFilter filter) => filter == null ? listFiles() : listFiles()?.Where(f => f.isDirectory() || filter.accept(this, f.getName())).ToArray();

        public Uri toURI() => new Uri(getAbsolutePath() + (isDirectory() ? separator : ""));
        public File toPath() => this;
        public Uri toUri() => toURI();

        public FileStream makeAppendOutputStream()
        {
            try { return new FileStream(path, FileMode.Append); }
            catch (global::System.IO.IOException e) { throw new FileNotFoundException(e.Message); }
        }

        public TextReader getInputStreamReader(string encoding)
        {
            global::System.Text.Encoding enc;
            try { enc = global::System.Text.Encoding.GetEncoding(encoding); }
            catch (ArgumentException) { throw new IOException("Unsupported encoding " + encoding); }
            return new StreamReader(path, enc);
        }

        public static File createTempFile(string prefix, string suffix) => createTempFile(prefix, suffix, new File(Path.GetTempPath()));

        public static File createTempFile(string prefix, string suffix, File dir)
        {
            // Java throws when the prefix is null or shorter than three characters, while this
            // stub accepts any prefix, a null one included.
            string p = Path.Combine(dir.path, (prefix ?? "") + Guid.NewGuid().ToString("N") + (suffix ?? ".tmp"));
            global::System.IO.File.WriteAllBytes(p, Array.Empty<byte>());
            return new File(p);
        }

        public static void copyFile(File source, File dest) => global::System.IO.File.Copy(source.path, dest.path, true);

        public override string ToString() => path;
    }
}

namespace Saxon.Ejava.util
{
    public static class Arrays
    {
        public static List<T> asList<T>(params T[] items) => new List<T>(items);
        public static void fill<T>(T[] a, int from, int to, T value) { for (int i = from; i < to; i++) a[i] = value; }
        public static T[] copyOf<T>(T[] a, int length) { var r = new T[length]; Array.Copy(a, r, Math.Min(length, a.Length)); return r; }
    }

    public static class Objects
    {
        public static T requireNonNull<T>(T o) => o ?? throw new NullReferenceException();
    }

    public class Properties : Dictionary<string, string>
    {
        public void setProperty(string key, string value) => this[key] = value;
        public string getProperty(string key) => TryGetValue(key, out var v) ? v : null;
    }
}

namespace Saxon.Ejava.util.function
{
    public delegate T Supplier<T>();
}
