// Stand-in for the Java runtime classes (java.lang, java.io, java.util) that the engine's C#
// port carries under Saxon.Ejava: only what 004 calls, each handing the work to .NET.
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
        public StringBuilder append(object o) { sb.Append(o); return this; }
        public StringBuilder appendCodePoint(int cp) { sb.Append(char.ConvertFromUtf32(cp)); return this; }
        public int length() => sb.Length;
        public override string ToString() => sb.ToString();
    }

    public static class System
    {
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
    public interface Closeable
    {
        void close();
    }
}

namespace Saxon.Ejava.util
{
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
