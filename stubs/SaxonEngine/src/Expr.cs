// Stand-in for the engine's expression and error classes (Saxon.Hej.expr, .trans, .lib,
// .expr.sort, .z): the dynamic context, errors, collators, comparers and int collections.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Saxon.Hej.lib;
using Saxon.Hej.om;
using Saxon.Hej.str;
using Saxon.Hej.trans;
using Saxon.Hej.value;

namespace Saxon.Hej.expr
{
    public static class StaticProperty
    {
        public const int ALLOWS_ZERO = 1 << 13, ALLOWS_ONE = 1 << 14, ALLOWS_MANY = 1 << 15;
        public const int EXACTLY_ONE = ALLOWS_ONE, ALLOWS_ZERO_OR_ONE = ALLOWS_ZERO | ALLOWS_ONE,
            ALLOWS_ZERO_OR_MORE = ALLOWS_ZERO | ALLOWS_ONE | ALLOWS_MANY, ALLOWS_ONE_OR_MORE = ALLOWS_ONE | ALLOWS_MANY, EMPTY = ALLOWS_ZERO;
    }

    /// <summary>The dynamic context of an evaluation.</summary>
    public partial class XPathContext
    {
        private readonly Configuration config;
        private Item contextItem;
        private Controller controller;
        public XPathContext(Configuration config) { this.config = config; controller = new Controller(config); }
        public Controller getController() => controller;
        /// <summary>
        /// This stub always gives null, even while a template rule is being applied.
        /// </summary>
        public Saxon.Hej.trans.rules.Rule getCurrentTemplateRule() => null;
        public Configuration getConfiguration() => config;
        /// <summary>Implicit timezone in minutes: the machine's offset.</summary>
        public int getImplicitTimezone() => (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes;
        public Item getContextItem() => contextItem;
        public void setContextItem(Item item) { contextItem = item; }
        /// <summary>
        /// The engine's minor context shares its parent's controller, but here the constructor
        /// makes a new Controller, so state held on the parent's controller is not seen.
        /// </summary>
        public virtual XPathContext newMinorContext() { var c = new XPathContext(config); c.contextItem = contextItem; return c; }
    }

    /// <summary>Static context kept by a function: its base URI and default collation.</summary>
    public partial class RetainedStaticContext
    {
        private readonly Configuration config;
        private string defaultCollationName = NamespaceConstant.CODEPOINT_COLLATION_URI;
        public RetainedStaticContext(Configuration config) { this.config = config; }
        public Configuration getConfiguration() => config;
        /// <summary>
        /// This stub always gives null, so relative URIs have no static base to resolve against.
        /// </summary>
        public string getStaticBaseUriString() => null;
        public string getDefaultCollationName() => defaultCollationName;
    }

    public abstract partial class Expression
    {
        public static readonly IntegerValue MAX_SEQUENCE_LENGTH = new Int64Value(int.MaxValue);
    }

    public static class LastItemExpression
    {
        public static Item getLast(SequenceIterator iter)
        {
            Item last = null, i;
            while ((i = iter.next()) != null) last = i;
            return last;
        }
    }

    public class ItemMapper : ItemMappingFunction
    {
        private ItemMapper(Func<Item, Item> f) : base(f) { }
        public static ItemMapper of(Func<Item, Item> f) => new ItemMapper(f);
    }

    public class ItemMappingIterator : SequenceIterator
    {
        private readonly SequenceIterator @base;
        private readonly ItemMappingFunction mapper;
        public ItemMappingIterator(SequenceIterator @base, ItemMappingFunction mapper) { this.@base = @base; this.mapper = mapper; }
        public Item next()
        {
            Item i;
            while ((i = @base.next()) != null)
            {
                var r = mapper.mapItem(i);
                if (r != null) return r;
            }
            return null;
        }
        public void close() => @base.close();
    }
}

namespace Saxon.Hej.trans
{
    public class XPathException : Exception
    {
        private StructuredQName errorCode;
        public XPathException(string message) : base(message) { }
        public XPathException(string message, string errorCode) : base(message) { setErrorCode(errorCode); }
        public XPathException(Exception cause) : base(cause.Message, cause) { }
        public XPathException(string message, Exception cause) : base(message, cause) { }
        public void setErrorCode(string code) { if (code != null) errorCode = new StructuredQName("err", NamespaceUri.ERR, code); }
        public void setErrorCodeQName(StructuredQName code) { errorCode = code; }
        public string getErrorCodeLocalPart() => errorCode?.getLocalPart();
        public XPathException withErrorCode(string code) { setErrorCode(code); return this; }
        public XPathException withXPathContext(Saxon.Hej.expr.XPathContext context) => this;
        /// <summary>
        /// The error is not marked as a type error here; the object comes back unchanged.
        /// </summary>
        public XPathException asTypeError() => this;
    }

    public class UncheckedXPathException : Exception
    {
        private readonly XPathException cause;
        public UncheckedXPathException(XPathException cause) : base(cause.Message, cause) { this.cause = cause; }
        public XPathException getXPathException() => cause;
    }

    public class NoDynamicContextException : XPathException
    {
        public NoDynamicContextException(string message) : base(message) { }
    }

    public class LicenseException : Exception
    {
        public const int NOT_FOUND = 3, WRONG_FEATURES = 4, WRONG_CONFIGURATION = 6, OTHER = 7;
        private readonly int reason;
        public LicenseException(string message, int reason) : base(message) { this.reason = reason; }
        public int getReason() => reason;
    }

    public static class Err
    {
        public static string wrap(string s) => "\"" + s + "\"";
    }
}

namespace Saxon.Hej.lib
{
    public static class NamespaceConstant
    {
        public const string CODEPOINT_COLLATION_URI = "http://www.w3.org/2005/xpath-functions/collation/codepoint";
        public const string HTML5_CASE_BLIND_COLLATION_URI = "http://www.w3.org/2005/xpath-functions/collation/html-ascii-case-insensitive";
    }

    public interface StringCollator
    {
        int compareStrings(string a, string b);
        object getCollationKey(string s);
    }

    public class CodepointCollator : StringCollator
    {
        private static readonly CodepointCollator THE_INSTANCE = new CodepointCollator();
        public static CodepointCollator getInstance() => THE_INSTANCE;
        public int compareStrings(string a, string b) => new UnicodeString(a).CompareTo(new UnicodeString(b));
        public object getCollationKey(string s) => s;
    }

    /// <summary>A collator that compares ASCII letters without regard to case.</summary>
    public class AsciiCaseBlindCollator : StringCollator
    {
        /// <summary>
        /// OrdinalIgnoreCase and ToLowerInvariant fold the case of non-ASCII letters too, so for
        /// example "É" and "é" compare equal here, which the ASCII case-blind collation does not
        /// do.
        /// </summary>
        public int compareStrings(string a, string b) => string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        public object getCollationKey(string s) => s.ToLowerInvariant();
    }

    public class ConversionRules
    {
        private readonly Saxon.Hej.type.StringToDouble stringToDouble = new Saxon.Hej.type.StringToDouble();
        public Saxon.Hej.type.StringToDouble getStringToDoubleConverter() => stringToDouble;
    }
}

namespace Saxon.Hej.type
{
    public class StringToDouble
    {
        public double stringToNumber(UnicodeString s)
        {
            string t = s.ToString().Trim();
            if (t == "INF" || t == "+INF") return double.PositiveInfinity;
            if (t == "-INF") return double.NegativeInfinity;
            if (t == "NaN") return double.NaN;
            if (double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) && !t.Contains(',')) return d;
            throw new Saxon.Ejava.lang.NumberFormatException("Invalid number " + Err.wrap(t));
        }
    }
}

namespace Saxon.Hej.expr.sort
{
    /// <summary>Key under which equal values meet in a hash set.</summary>
    public interface AtomicMatchKey { }

    public interface AtomicComparer
    {
        int compareAtomicValues(AtomicValue a, AtomicValue b);
    }

    /// <summary>Compares numbers by value, strings by the collator, other values of one kind by their own order.</summary>
    public class GenericAtomicComparer : AtomicComparer
    {
        private readonly StringCollator collator;
        public GenericAtomicComparer(StringCollator collator, Saxon.Hej.expr.XPathContext context) { this.collator = collator; }
        public int compareAtomicValues(AtomicValue a, AtomicValue b)
        {
            if (a is NumericValue na && b is NumericValue nb)
            {
                if (a is IntegerValue ia && b is IntegerValue ib) return ia.asBigInteger().CompareTo(ib.asBigInteger());
                if (a is DoubleValue || b is DoubleValue || a is FloatValue || b is FloatValue) return na.getDoubleValue().CompareTo(nb.getDoubleValue());
                return na.getDecimalValue().CompareTo(nb.getDecimalValue());
            }
            if (a is StringValue sa && b is StringValue sb) return collator.compareStrings(sa.getStringValue(), sb.getStringValue());
            if (a.getPrimitiveType() != b.getPrimitiveType()) throw new InvalidCastException("Cannot compare " + a.getPrimitiveType() + " with " + b.getPrimitiveType());
            return a.comparable().CompareTo(b.comparable());
        }
    }

    public class DescendingComparer : AtomicComparer
    {
        private readonly AtomicComparer baseComparer;
        public DescendingComparer(AtomicComparer baseComparer) { this.baseComparer = baseComparer; }
        public int compareAtomicValues(AtomicValue a, AtomicValue b) => baseComparer.compareAtomicValues(b, a);
    }
}

namespace Saxon.Hej.z
{
    public interface IntIterator
    {
        bool hasNext();
        int next();
    }

    public class IntArrayIterator : IntIterator
    {
        private readonly int[] values;
        private int pos;
        public IntArrayIterator(int[] values) { this.values = values; }
        public bool hasNext() => pos < values.Length;
        public int next() => values[pos++];
    }

    public class IntHashMap<T>
    {
        private readonly Dictionary<int, T> map = new Dictionary<int, T>();
        public T get(int key) => map.TryGetValue(key, out var v) ? v : default;
        public void put(int key, T value) => map[key] = value;
        public int size() => map.Count;
    }

    public class IntToIntHashMap
    {
        private readonly Dictionary<int, int> map = new Dictionary<int, int>();
        public bool contains(int key) => map.ContainsKey(key);
        public int get(int key) => map.TryGetValue(key, out var v) ? v : int.MinValue;
        public void put(int key, int value) => map[key] = value;
    }

    public interface IntSet
    {
        bool contains(int value);
        bool add(int value);
    }

    public class IntHashSet : IntSet
    {
        private readonly HashSet<int> set = new HashSet<int>();
        public bool contains(int value) => set.Contains(value);
        public bool add(int value) => set.Add(value);
    }

    public interface IntPredicate
    {
        bool test(int value);
    }

    public class IntPredicateLambda : IntPredicate
    {
        private readonly Func<int, bool> f;
        private IntPredicateLambda(Func<int, bool> f) { this.f = f; }
        public static IntPredicateLambda of(Func<int, bool> f) => new IntPredicateLambda(f);
        public bool test(int value) => f(value);
    }
}
