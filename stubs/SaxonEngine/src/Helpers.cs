// Stand-in for the engine port's helper classes (Saxon.Impl.Helpers) that SaxonEej calls.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Saxon.Impl.Helpers
{
    public static class Utils
    {
        public static string intToHexString(int i) => i.ToString("x");
        public static int unsignedRightShift(int value, int shift) => (int)((uint)value >> shift);
        private static byte[] slice(byte[] bytes, int offset, int length, bool bigEndian)
        {
            var b = new byte[length];
            Array.Copy(bytes, offset, b, 0, length);
            if (bigEndian == BitConverter.IsLittleEndian) Array.Reverse(b);
            return b;
        }
        public static double bytesToDouble(byte[] bytes, int offset, bool bigEndian) => BitConverter.ToDouble(slice(bytes, offset, 8, bigEndian), 0);
        public static float bytesToFloat(byte[] bytes, int offset, bool bigEndian) => BitConverter.ToSingle(slice(bytes, offset, 4, bigEndian), 0);
        public static int ParseInt(string s, int radix = 10)
        {
            try
            {
                return radix == 10 ? int.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture) : Convert.ToInt32(s, radix);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
            {
                throw new Saxon.Ejava.lang.NumberFormatException(e.Message);
            }
        }
    }

    public static class MapUtils
    {
        public static V Get<K, V>(IDictionary<K, V> map, K key) => key != null && map.TryGetValue(key, out var v) ? v : default;
        public static ISet<K> KeySet<K, V>(IDictionary<K, V> map) => new HashSet<K>(map.Keys);
        public static V GetOrDefault<K, V>(IDictionary<K, V> map, K key, V dflt) => key != null && map.TryGetValue(key, out var v) ? v : dflt;
        public static V Put<K, V>(IDictionary<K, V> map, K key, V value)
        {
            map.TryGetValue(key, out var old);
            map[key] = value;
            return old;
        }
    }

    public static class StringUtils
    {
        public static System.Text.Encoding EncodingForName(System.Text.Encoding e) => e;
        public static System.Text.Encoding EncodingForName(string name)
        {
            try { return name.Equals("UTF-8", StringComparison.OrdinalIgnoreCase) ? new System.Text.UTF8Encoding(false) : System.Text.Encoding.GetEncoding(name); }
            catch (ArgumentException) { throw new Saxon.Ejava.io.UnsupportedEncodingException(name); }
        }
        public static bool stringEqualsIgnoreCase(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>A reader that counts the lines it has read.</summary>
    public class LineNumberReader : System.IO.TextReader
    {
        private readonly System.IO.TextReader reader;
        private int lineNumber;
        /// <summary>
        /// The buffer size is ignored, and only ReadLine advances the count; Java's
        /// LineNumberReader also counts line ends taken through Read.
        /// </summary>
        public LineNumberReader(System.IO.TextReader reader, int size = 8192) { this.reader = reader; }
        public int getLineNumber() => lineNumber;
        public override string ReadLine() { var l = reader.ReadLine(); if (l != null) lineNumber++; return l; }
        public override int Read() => reader.Read();
        public override int Peek() => reader.Peek();
        public override void Close() => reader.Close();
    }

    public static class IOUtils
    {
        public static System.IO.TextWriter newOutputStreamWriter(System.IO.Stream stream, string encoding)
        {
            try { return new System.IO.StreamWriter(stream, encoding.Equals("UTF-8", StringComparison.OrdinalIgnoreCase) ? new System.Text.UTF8Encoding(false) : System.Text.Encoding.GetEncoding(encoding)); }
            catch (ArgumentException) { stream.Close(); throw new Saxon.Ejava.io.UnsupportedEncodingException(encoding); }
        }
    }

    public static class UriUtils
    {
        public static Uri Normalize(Uri uri) => new Uri(uri.AbsoluteUri);
    }
}
