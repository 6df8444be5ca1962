// Stand-in for the engine's atomic values and sequences (Saxon.Hej.value): each value holds a
// .NET value (string, long, BigInteger, decimal, double, bool, byte[]) and compares by it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using Saxon.Hej.expr.sort;
using Saxon.Hej.lib;
using Saxon.Hej.om;
using Saxon.Hej.str;
using Saxon.Hej.trans;
using Saxon.Hej.type;

namespace Saxon.Hej.value
{
    /// <summary>
    /// Each value wraps a .NET value. It is matched by a key made of its primitive type, or of one
    /// numeric kind shared by all numbers, together with that .NET value, so integer 2 and double
    /// 2.0 meet under the same key. Precision and range follow the .NET types behind the values,
    /// such as decimal, TimeSpan and DateTimeOffset, not Saxon's unbounded ones.
    /// </summary>
    public abstract class AtomicValue : Item, AtomicSequence, AtomicMatchKey
    {
        protected AtomicType typeLabel;

        public abstract string getStringValue();
        public virtual UnicodeString getUnicodeStringValue() => new UnicodeString(getStringValue());
        public virtual AtomicType getItemType() => typeLabel;
        public abstract BuiltInAtomicType getPrimitiveType();
        public Item head() => this;
        public SequenceIterator iterate() => new ListIterator(new Item[] { this });
        public GroundedValue materialize() => this;
        public int getLength() => 1;
        public Item itemAt(int n) => n == 0 ? this : null;
        public IEnumerable<Item> asIterable() { yield return this; }
        public AtomicSequence atomize() => this;
        public Genre getGenre() => Genre.ATOMIC;
        /// <summary>
        /// A value without its own override is true here when its string form is non-empty, so a
        /// date or binary value counts as true, whereas XPath raises FORG0006 for such values.
        /// </summary>
        public virtual bool effectiveBooleanValue() => getStringValue().Length != 0;
        public virtual bool isNaN() => false;
        public bool isIdentical(AtomicValue other) => other != null && getPrimitiveType() == other.getPrimitiveType() && getXPathMatchKey(null, 0).Equals(other.getXPathMatchKey(null, 0));
        public bool isUntypedAtomic() => getPrimitiveType() == BuiltInAtomicType.UNTYPED_ATOMIC;
        public IEnumerator<AtomicValue> GetEnumerator() { yield return this; }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Key under which values that are equal in XPath terms meet.</summary>
        public virtual AtomicMatchKey getXPathMatchKey(StringCollator collator, int implicitTimezone) => new ValueKey(getPrimitiveType(), getStringValue());

        /// <summary>Value used when comparing with another value of the same kind.</summary>
        internal virtual IComparable comparable() => getStringValue();

        public override string ToString() => getStringValue();

        internal sealed record ValueKey(object Kind, object Value) : AtomicMatchKey;
    }

    public class StringValue : AtomicValue
    {
        protected readonly string value;
        public static readonly StringValue EMPTY_STRING = new StringValue("");
        public StringValue(string value) : this(value, BuiltInAtomicType.STRING) { }
        public StringValue(UnicodeString value) : this(value.ToString(), BuiltInAtomicType.STRING) { }
        public StringValue(string value, AtomicType type) { this.value = value ?? ""; typeLabel = type; }
        public StringValue(UnicodeString value, AtomicType type) : this(value.ToString(), type) { }
        public static StringValue makeStringValue(string s) => new StringValue(s);
        public override string getStringValue() => value;
        public override BuiltInAtomicType getPrimitiveType() => typeLabel == BuiltInAtomicType.UNTYPED_ATOMIC ? BuiltInAtomicType.UNTYPED_ATOMIC : typeLabel == BuiltInAtomicType.ANY_URI ? BuiltInAtomicType.ANY_URI : BuiltInAtomicType.STRING;
        public SequenceIterator iterateCharacters()
        {
            var u = getUnicodeStringValue();
            var items = new List<Item>();
            for (int i = 0; i < u.length(); i++) items.Add(new Int64Value(u.codePointAt(i)));
            return new ListIterator(items);
        }
        public override AtomicMatchKey getXPathMatchKey(StringCollator collator, int implicitTimezone)
            => new ValueKey(BuiltInAtomicType.STRING, collator == null ? value : collator.getCollationKey(value));
    }

    public class AnyURIValue : StringValue
    {
        public AnyURIValue(string value) : base(value, BuiltInAtomicType.ANY_URI) { }
        public AnyURIValue(UnicodeString value) : base(value.ToString(), BuiltInAtomicType.ANY_URI) { }
    }

    public class BooleanValue : AtomicValue
    {
        private readonly bool value;
        public static readonly BooleanValue TRUE = new BooleanValue(true);
        public static readonly BooleanValue FALSE = new BooleanValue(false);
        private BooleanValue(bool v) { value = v; typeLabel = BuiltInAtomicType.BOOLEAN; }
        public static BooleanValue get(bool v) => v ? TRUE : FALSE;
        public bool getBooleanValue() => value;
        public override bool effectiveBooleanValue() => value;
        public override string getStringValue() => value ? "true" : "false";
        public override BuiltInAtomicType getPrimitiveType() => BuiltInAtomicType.BOOLEAN;
        internal override IComparable comparable() => value;
    }

    public abstract class NumericValue : AtomicValue
    {
        public abstract double getDoubleValue();
        public virtual float getFloatValue() => (float)getDoubleValue();
        public virtual decimal getDecimalValue() => (decimal)getDoubleValue();
        public virtual long longValue() => (long)getDoubleValue();
        public override bool effectiveBooleanValue() => getDoubleValue() != 0 && !isNaN();
        public override bool isNaN() => double.IsNaN(getDoubleValue());
        internal override IComparable comparable() => getDoubleValue();
        public override AtomicMatchKey getXPathMatchKey(StringCollator collator, int implicitTimezone)
            => new ValueKey(typeof(NumericValue), getDoubleValue());
    }

    public abstract class IntegerValue : NumericValue
    {
        public abstract BigInteger asBigInteger();
        public override decimal getDecimalValue() => (decimal)asBigInteger();
        public static IntegerValue makeIntegerValue(BigInteger v) => v >= long.MinValue && v <= long.MaxValue ? new Int64Value((long)v) : new BigIntegerValue(v);
        internal override IComparable comparable() => asBigInteger();
        public override AtomicMatchKey getXPathMatchKey(StringCollator collator, int implicitTimezone)
            => new ValueKey(typeof(NumericValue), (double)asBigInteger() == (double)(decimal)(double)asBigInteger() ? (object)(double)asBigInteger() : asBigInteger());
    }

    public class Int64Value : IntegerValue
    {
        private readonly long value;
        public static readonly Int64Value ZERO = new Int64Value(0);
        public static readonly Int64Value PLUS_ONE = new Int64Value(1);
        public Int64Value(long value) { this.value = value; typeLabel = BuiltInAtomicType.INTEGER; }
        public Int64Value(long value, AtomicType type) { this.value = value; typeLabel = type; }
        public static Int64Value makeIntegerValue(long v) => new Int64Value(v);
        public static Int64Value makeDerived(long v, AtomicType type) => new Int64Value(v, type);
        public override long longValue() => value;
        public override double getDoubleValue() => value;
        public override BigInteger asBigInteger() => value;
        public override string getStringValue() => value.ToString(CultureInfo.InvariantCulture);
        public override BuiltInAtomicType getPrimitiveType() => BuiltInAtomicType.DECIMAL;
    }

    public class BigIntegerValue : IntegerValue
    {
        private readonly BigInteger value;
        public BigIntegerValue(BigInteger value) { this.value = value; typeLabel = BuiltInAtomicType.INTEGER; }
        public override long longValue() => (long)value;
        public override double getDoubleValue() => (double)value;
        public override BigInteger asBigInteger() => value;
        public override string getStringValue() => value.ToString(CultureInfo.InvariantCulture);
        public override BuiltInAtomicType getPrimitiveType() => BuiltInAtomicType.DECIMAL;
    }

    public class BigDecimalValue : NumericValue
    {
        /// <summary>
        /// Precision is that of System.Decimal, about 28 significant digits, whereas Saxon's
        /// xs:decimal values have arbitrary precision.
        /// </summary>
        private readonly decimal value;
        public BigDecimalValue(decimal value) { this.value = value; typeLabel = BuiltInAtomicType.DECIMAL; }
        public BigDecimalValue(Singulink.Numerics.BigDecimal value) : this(value.ToDecimal()) { }
        public BigDecimalValue(double value) : this((decimal)value) { }
        public override decimal getDecimalValue() => value;
        public override double getDoubleValue() => (double)value;
        public override string getStringValue()
        {
            string s = value.ToString(CultureInfo.InvariantCulture);
            if (s.Contains('.')) s = s.TrimEnd('0').TrimEnd('.');
            return s;
        }
        public override BuiltInAtomicType getPrimitiveType() => BuiltInAtomicType.DECIMAL;
        internal override IComparable comparable() => value;
    }

    public class DoubleValue : NumericValue
    {
        private readonly double value;
        public static readonly DoubleValue NaN = new DoubleValue(double.NaN);
        public DoubleValue(double value) { this.value = value; typeLabel = BuiltInAtomicType.DOUBLE; }
        public override double getDoubleValue() => value;
        /// <summary>
        /// Finite values are written in .NET round-trip form, so 1e20 reads 1E+20 here, whereas
        /// Saxon gives the XPath canonical form 1.0E20 for values outside 1e-6 to 1e6.
        /// </summary>
        public override string getStringValue() => double.IsNaN(value) ? "NaN" : double.IsPositiveInfinity(value) ? "INF" : double.IsNegativeInfinity(value) ? "-INF" : value.ToString("R", CultureInfo.InvariantCulture);
        public override BuiltInAtomicType getPrimitiveType() => BuiltInAtomicType.DOUBLE;
    }

    public class FloatValue : NumericValue
    {
        private readonly float value;
        public static readonly FloatValue NaN = new FloatValue(float.NaN);
        public FloatValue(float value) { this.value = value; typeLabel = BuiltInAtomicType.FLOAT; }
        public override float getFloatValue() => value;
        public override double getDoubleValue() => value;
        public override string getStringValue() => float.IsNaN(value) ? "NaN" : value.ToString("R", CultureInfo.InvariantCulture);
        public override BuiltInAtomicType getPrimitiveType() => BuiltInAtomicType.FLOAT;
    }

    public class QNameValue : AtomicValue
    {
        private readonly StructuredQName qName;
        /// <summary>
        /// The type argument is ignored and the label is always xs:QName, whereas Saxon labels the
        /// value with the type it is given.
        /// </summary>
        public QNameValue(StructuredQName qName, AtomicType type = null) { this.qName = qName; typeLabel = BuiltInAtomicType.QNAME; }
        public QNameValue(string prefix, NamespaceUri uri, string local) : this(new StructuredQName(prefix, uri, local)) { }
        public StructuredQName getStructuredQName() => qName;
        public override string getStringValue() => qName.getDisplayName();
        public override BuiltInAtomicType getPrimitiveType() => BuiltInAtomicType.QNAME;
        public override AtomicMatchKey getXPathMatchKey(StringCollator collator, int implicitTimezone) => new ValueKey(BuiltInAtomicType.QNAME, qName);
    }

    public abstract class BinaryValue : AtomicValue
    {
        protected readonly byte[] binaryValue;
        protected BinaryValue(byte[] value) { binaryValue = value; }
        public byte[] getBinaryValue() => binaryValue;
        public int getLengthInOctets() => binaryValue.Length;
        public override AtomicMatchKey getXPathMatchKey(StringCollator collator, int implicitTimezone) => new ValueKey(getPrimitiveType(), Convert.ToHexString(binaryValue));
    }

    public class Base64BinaryValue : BinaryValue
    {
        public Base64BinaryValue(byte[] value) : base(value) { typeLabel = BuiltInAtomicType.BASE64_BINARY; }
        public Base64BinaryValue(UnicodeString s) : this(decode(s.ToString())) { }
        public Base64BinaryValue(string s) : this(decode(s)) { }
        private static byte[] decode(string s)
        {
            try { return Convert.FromBase64String(s); }
            catch (FormatException e) { throw new XPathException("Invalid base64Binary value: " + e.Message, "FORG0001"); }
        }
        public override string getStringValue() => Convert.ToBase64String(binaryValue);
        public override BuiltInAtomicType getPrimitiveType() => BuiltInAtomicType.BASE64_BINARY;
    }

    public class HexBinaryValue : BinaryValue
    {
        public HexBinaryValue(byte[] value) : base(value) { typeLabel = BuiltInAtomicType.HEX_BINARY; }
        public HexBinaryValue(UnicodeString s) : this(decode(s.ToString())) { }
        private static byte[] decode(string s)
        {
            try { return Convert.FromHexString(s.Trim()); }
            catch (FormatException e) { throw new XPathException("Invalid hexBinary value: " + e.Message, "FORG0001"); }
        }
        public override string getStringValue() => Convert.ToHexString(binaryValue);
        public override BuiltInAtomicType getPrimitiveType() => BuiltInAtomicType.HEX_BINARY;
    }

    public class DayTimeDurationValue : AtomicValue
    {
        private readonly TimeSpan value;
        public DayTimeDurationValue(TimeSpan value) { this.value = value; typeLabel = BuiltInAtomicType.DAY_TIME_DURATION; }
        public static DayTimeDurationValue fromMilliseconds(long ms) => new DayTimeDurationValue(TimeSpan.FromMilliseconds(ms));
        public TimeSpan getTimeSpan() => value;
        public override string getStringValue() => System.Xml.XmlConvert.ToString(value);
        public override BuiltInAtomicType getPrimitiveType() => BuiltInAtomicType.DAY_TIME_DURATION;
    }

    public class DateTimeValue : AtomicValue
    {
        private readonly DateTimeOffset value;
        private readonly bool timezoned;
        public static readonly DateTimeValue EPOCH = new DateTimeValue(DateTimeOffset.UnixEpoch, true);
        public DateTimeValue(DateTimeOffset value, bool hasTimezone) { this.value = value; timezoned = hasTimezone; typeLabel = BuiltInAtomicType.DATE_TIME; }
        public bool hasTimezone() => timezoned;
        public DateTimeOffset getDateTimeOffset() => value;
        /// <summary>The timezone is in minutes.</summary>
        public AtomicValue adjustTimezone(int minutes) => new DateTimeValue(value.ToOffset(TimeSpan.FromMinutes(minutes)), true);
        public AtomicValue add(DayTimeDurationValue d) => new DateTimeValue(value + d.getTimeSpan(), timezoned);
        public override string getStringValue() => timezoned ? value.ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFFzzz", CultureInfo.InvariantCulture).Replace("+00:00", "Z") : value.ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
        public override BuiltInAtomicType getPrimitiveType() => BuiltInAtomicType.DATE_TIME;
        internal override IComparable comparable() => value;
    }

    /// <summary>An external .NET object wrapped as an atomic value.</summary>
    public class ObjectValue<T> : AtomicValue
    {
        private readonly T value;
        public ObjectValue(T value) { this.value = value; typeLabel = BuiltInAtomicType.ANY_ATOMIC; }
        public ObjectValue(T value, System.Type type) : this(value) { }
        public T getObject() => value;
        public override string getStringValue() => value?.ToString() ?? "";
        public override BuiltInAtomicType getPrimitiveType() => BuiltInAtomicType.ANY_ATOMIC;
        public override AtomicMatchKey getXPathMatchKey(StringCollator collator, int implicitTimezone) => new ValueKey(typeof(ObjectValue<T>), value);
    }

    /// <summary>Iterator over a list of items.</summary>
    public class ListIterator : SequenceIterator
    {
        private readonly IList<Item> items;
        private int pos;
        public ListIterator(IList<Item> items) { this.items = items; }
        public Item next() => pos < items.Count ? items[pos++] : null;
    }

    public class SequenceExtent
    {
        public static GroundedValue makeSequenceExtent<T>(IList<T> items) where T : Item
            => items.Count == 0 ? EmptySequence.getInstance() : new Of<T>(items);
        public static GroundedValue makeSequenceExtent(SequenceIterator iter) => SequenceTool.toGroundedValue(iter);

        public class Of<T> : GroundedValue where T : Item
        {
            private readonly IList<T> items;
            public Of(IList<T> items) { this.items = items; }
            public Of(T[] items) { this.items = items; }
            public Item head() => items.Count == 0 ? null : items[0];
            public SequenceIterator iterate() => new ListIterator(items.Cast<Item>().ToList());
            public GroundedValue materialize() => this;
            public int getLength() => items.Count;
            public Item itemAt(int n) => n >= 0 && n < items.Count ? items[n] : null;
            public IEnumerable<Item> asIterable() => items.Cast<Item>();
            public string getStringValue() => string.Join(" ", items.Select(i => i.getStringValue()));
            /// <summary>
            /// A sequence whose first item is a node is true, as in XPath. When the first of two or
            /// more items is atomic, this returns that item's value, whereas XPath raises FORG0006
            /// for such a sequence.
            /// </summary>
            public bool effectiveBooleanValue() => items.Count != 0 && (items[0] is not AtomicValue a || a.effectiveBooleanValue());
        }
    }

    /// <summary>A sequence of atomic values.</summary>
    public class AtomicArray : SequenceExtent.Of<AtomicValue>, AtomicSequence
    {
        private readonly IList<AtomicValue> values;
        public AtomicArray(IList<AtomicValue> values) : base(values) { this.values = values; }
        public IEnumerator<AtomicValue> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class EmptySequence : GroundedValue
    {
        private static readonly EmptySequence THE_INSTANCE = new EmptySequence();
        public static EmptySequence getInstance() => THE_INSTANCE;
        public Item head() => null;
        public SequenceIterator iterate() => new ListIterator(Array.Empty<Item>());
        public GroundedValue materialize() => this;
        public int getLength() => 0;
        public Item itemAt(int n) => null;
        public IEnumerable<Item> asIterable() => Enumerable.Empty<Item>();
        public string getStringValue() => "";
        public bool effectiveBooleanValue() => false;
    }

    public static partial class Whitespace
    {
        public static bool isAllWhite(UnicodeString s) => s.ToString().All(c => c == ' ' || c == '\t' || c == '\n' || c == '\r');
        public static UnicodeString normalizeWhitespace(UnicodeString s) => new UnicodeString(s.ToString().Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' '));
        public static string trim(string s) => s?.Trim(' ', '\t', '\n', '\r');
        public static UnicodeString trim(UnicodeString s) => s == null ? null : new UnicodeString(trim(s.ToString()));
    }
}
