// Stand-in for the engine's string classes (Saxon.Hej.str): a code-point string over a .NET string.
using System;
using System.Collections.Generic;
using System.Linq;
using Saxon.Hej.z;

namespace Saxon.Hej.str
{
    public class UnicodeString : IEquatable<UnicodeString>, IComparable<UnicodeString>
    {
        protected readonly string text;
        private int[] cps;

        public UnicodeString(string text) { this.text = text ?? ""; }

        private int[] points()
        {
            if (cps == null)
            {
                var list = new List<int>(text.Length);
                for (int i = 0; i < text.Length; i++)
                {
                    int cp = char.ConvertToUtf32(text, i);
                    if (cp > 0xFFFF) i++;
                    list.Add(cp);
                }
                cps = list.ToArray();
            }
            return cps;
        }

        public long length() => points().Length;
        public bool isEmpty() => text.Length == 0;
        public int codePointAt(long i) => points()[i];
        public UnicodeString substring(long start) => substring(start, length());
        public UnicodeString substring(long start, long end) =>
            new UnicodeString(string.Concat(points().Skip((int)start).Take((int)(end - start)).Select(char.ConvertFromUtf32)));
        public IntIterator codePoints() => new IntArrayIterator(points());
        public override string ToString() => text;
        public bool Equals(UnicodeString other) => other is not null && other.text == text;
        public override bool Equals(object obj) => obj is UnicodeString u && Equals(u);
        public override int GetHashCode() => text.GetHashCode();
        /// <summary>
        /// Ordinal UTF-16 order sorts surrogate pairs before U+E000 to U+FFFF, which differs from
        /// the code-point order Saxon uses.
        /// </summary>
        public int CompareTo(UnicodeString other) => string.CompareOrdinal(text, other.text);
    }

    public class BMPString : UnicodeString
    {
        private BMPString(string s) : base(s) { }
        public static BMPString of(string s) => new BMPString(s);
    }

    public class Twine8 : UnicodeString
    {
        public Twine8(string s) : base(s) { }
    }

    public class UnicodeChar : UnicodeString
    {
        public UnicodeChar(int codepoint) : base(char.ConvertFromUtf32(codepoint)) { }
    }

    public class StringView : UnicodeString
    {
        private StringView(string s) : base(s) { }
        public static StringView of(string s) => new StringView(s);
    }

    public class UnicodeBuilder
    {
        private readonly System.Text.StringBuilder sb = new System.Text.StringBuilder();
        public UnicodeBuilder append(string s) { sb.Append(s); return this; }
        public UnicodeBuilder append(UnicodeString s) { sb.Append(s.ToString()); return this; }
        public UnicodeBuilder append(char c) { sb.Append(c); return this; }
        public UnicodeBuilder append(int cp) { sb.Append(char.ConvertFromUtf32(cp)); return this; }
        /// <summary>
        /// Counts UTF-16 units, so a character outside the BMP adds two, whereas Saxon's
        /// UnicodeBuilder counts code points, as length does in UnicodeString here.
        /// </summary>
        public long length() => sb.Length;
        public bool isEmpty() => sb.Length == 0;
        public UnicodeString toUnicodeString() => new UnicodeString(sb.ToString());
        public override string ToString() => sb.ToString();
    }

    public static class StringTool
    {
        public static UnicodeString fromCharSequence(string s) => new UnicodeString(s);
        public static int[] codePoints(string s) { var u = new UnicodeString(s); var r = new int[u.length()]; for (int i = 0; i < r.Length; i++) r[i] = u.codePointAt(i); return r; }
    }
}
