// Stand-in for more engine classes that SaxonEej's function sets call (Saxon.Hej.lib Feature,
// Saxon.Hej.expr Literal/ErrorExpression/PackageData, Saxon.Hej.Controller, text-line reading,
// glob filters, character checks).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Saxon.Ejava.io;
using Saxon.Hej.expr;
using Saxon.Hej.om;
using Saxon.Hej.trans;
using Saxon.Hej.value;
using Saxon.Hej.z;

namespace Saxon.Hej.lib
{
    /// <summary>A configuration setting, named and typed.</summary>
    public class Feature<T>
    {
        public readonly string name;
        public readonly T defaultValue;
        /// <summary>
        /// The name is the field name, as written in upper case with underscores, straight after
        /// the Saxon namespace; Saxon's own feature names add a feature/ segment and use lower-case
        /// hyphenated words, so a name built here will not match one looked up under Saxon's
        /// spelling.
        /// </summary>
        private Feature(string member, T defaultValue) { name = NamespaceUri.SAXON + member; this.defaultValue = defaultValue; }
        public static readonly Feature<bool> EXPATH_FILE_DELETE_TEMPORARY_FILES = new Feature<bool>(nameof(EXPATH_FILE_DELETE_TEMPORARY_FILES), false);
        public static readonly Feature<bool> ALLOW_MULTITHREADING = new Feature<bool>(nameof(ALLOW_MULTITHREADING), false);
        public static readonly Feature<bool> ASSERTIONS_CAN_SEE_COMMENTS = new Feature<bool>(nameof(ASSERTIONS_CAN_SEE_COMMENTS), false);
        public static readonly Feature<bool> STRICT_STREAMABILITY = new Feature<bool>(nameof(STRICT_STREAMABILITY), false);
        public static readonly Feature<bool> MULTIPLE_SCHEMA_IMPORTS = new Feature<bool>(nameof(MULTIPLE_SCHEMA_IMPORTS), false);
        public static readonly Feature<bool> ALLOW_UNRESOLVED_SCHEMA_COMPONENTS = new Feature<bool>(nameof(ALLOW_UNRESOLVED_SCHEMA_COMPONENTS), false);
        public static readonly Feature<object> ALLOWED_PROTOCOLS = new Feature<object>(nameof(ALLOWED_PROTOCOLS), "all");
    }
}

namespace Saxon.Hej.expr
{
    public partial class Literal : Expression
    {
        private readonly GroundedValue value;
        public Literal(GroundedValue value) { this.value = value; }
        public static Literal makeLiteral(GroundedValue value) => new Literal(value);
    }

    public class ErrorExpression : Expression
    {
        private readonly Saxon.Hej.s9api.XmlProcessingException exception;
        public ErrorExpression(Saxon.Hej.s9api.XmlProcessingException exception) { this.exception = exception; }
    }

    public class PackageData
    {
        public int getLocalLicenseId() => -1;
        public bool isRelocatable() => false;
    }
}

namespace Saxon.Hej.s9api
{
    public partial class XmlProcessingException
    {
        private readonly XPathException exception;
        public XmlProcessingException(XPathException exception) { this.exception = exception; }
        public XPathException getXPathException() => exception;
    }
}

namespace Saxon.Hej
{
    /// <summary>Controls one run of a transformation or query.</summary>
    public partial class Controller
    {
        private readonly Configuration config;
        public Controller(Configuration config) { this.config = config; }
        public Configuration getConfiguration() => config;
        public Saxon.Hej.@event.PipelineConfiguration makePipelineConfiguration() => config.makePipelineConfiguration();
    }
}

namespace Saxon.Hej.functions
{
    public static class UnparsedTextFunction
    {
        /// <summary>Reads all the text, checking each character.</summary>
        public static Saxon.Hej.str.UnicodeString readFile(IntPredicate checker, TextReader reader)
        {
            string text = reader.ReadToEnd();
            var u = new Saxon.Hej.str.UnicodeString(text);
            for (int i = 0; i < u.length(); i++)
            {
                int c = u.codePointAt(i);
                if (!checker.test(c)) throw new XPathException("The text file contains a character that is illegal in XML (x" + c.ToString("X") + ")", "FOUT1190");
            }
            return u;
        }
    }

    /// <summary>Reads a text resource line by line, checking characters.</summary>
    public abstract class TextLinesIterator : SequenceIterator
    {
        protected internal Saxon.Impl.Helpers.LineNumberReader reader;
        protected internal Uri uri;
        protected internal IntPredicate checker;

        protected void arrangeCleanup(TextReader reader, XPathContext context) { }

        public Item next()
        {
            string line = reader.ReadLine();
            if (line == null) { reader.Close(); return null; }
            foreach (int c in Saxon.Hej.str.StringTool.codePoints(line))
            {
                if (!checker.test(c)) throw new UncheckedXPathException(new XPathException("Invalid character x" + c.ToString("X") + " at line " + reader.getLineNumber() + " in " + uri, "FOUT1190"));
            }
            return new StringValue(line);
        }

        public void close() => reader.Close();
    }

    public static class URIQueryParameters
    {
        /// <summary>A glob pattern ("*.xml", "a?c") as a file-name filter.</summary>
        public static FilenameFilter makeGlobFilter(string glob)
            => new RegexFilter(new Regex("^" + Regex.Escape(glob).Replace("\\*", ".*").Replace("\\?", ".") + "$"));

        public class RegexFilter : FilenameFilter
        {
            private readonly Regex regex;
            public RegexFilter(Regex regex) { this.regex = regex; }
            public bool accept(Saxon.Ejava.io.File dir, string name) => regex.IsMatch(name);
            public bool matches(string name) => regex.IsMatch(name);
        }
    }
}

namespace Saxon.Hej.serialize.charcode
{
    public static partial class XMLCharacterData
    {
        public static bool isValid11(int ch) => (ch >= 1 && ch <= 0xD7FF) || (ch >= 0xE000 && ch <= 0xFFFD) || (ch >= 0x10000 && ch <= 0x10FFFF);
    }

    public static class UTF16CharacterSet
    {
        /// <summary>The first code point the checker rejects, or -1.</summary>
        public static int firstInvalidChar(int[] codePoints, IntPredicate checker)
        {
            foreach (int c in codePoints) if (!checker.test(c)) return c;
            return -1;
        }
    }
}

namespace Saxon.Hej.z
{
    public class IntPredicateProxy : IntPredicate
    {
        private readonly IntPredicate target;
        public IntPredicateProxy(IntPredicate target) { this.target = target; }
        public bool test(int value) => target.test(value);
    }
}

namespace Saxon.Ejava.util
{
    public class StringTokenizer
    {
        private readonly Queue<string> tokens;
        /// <summary>
        /// returnDelims is ignored, so delimiters never come back as tokens.
        /// java.util.StringTokenizer returns each delimiter as a one-character token when it is
        /// true. Runs of delimiters are skipped, as in Java. An exhausted tokenizer makes nextToken
        /// throw InvalidOperationException from the queue, where Java throws
        /// NoSuchElementException.
        /// </summary>
        public StringTokenizer(string s, string delimiters, bool returnDelims = false)
        {
            tokens = new Queue<string>(s.Split(delimiters.ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
        }
        public bool hasMoreTokens() => tokens.Count > 0;
        public string nextToken() => tokens.Dequeue();
    }
}

namespace Saxon.Impl.Helpers
{
    public static class ListUtils
    {
        /// <summary>A stable sort with the given comparison.</summary>
        public static void Sort<T>(List<T> list, Comparison<T> comparison)
        {
            var sorted = list.Select((x, i) => (x, i)).OrderBy(p => p, Comparer<(T x, int i)>.Create((a, b) => { int c = comparison(a.x, b.x); return c != 0 ? c : a.i.CompareTo(b.i); })).Select(p => p.x).ToList();
            list.Clear();
            list.AddRange(sorted);
        }
    }
}
