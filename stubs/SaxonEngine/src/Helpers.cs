// Stand-in for the engine port's helper classes (Saxon.Impl.Helpers) that 004 calls.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Saxon.Impl.Helpers
{
    public static class Utils
    {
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
    }

    public class LineNumberReader : System.IO.StreamReader
    {
        public LineNumberReader(System.IO.StreamReader reader, int size) : base(reader.BaseStream, reader.CurrentEncoding) { }
    }
}
