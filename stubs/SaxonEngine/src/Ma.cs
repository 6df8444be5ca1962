// Stand-in for the engine's maps and arrays (Saxon.Hej.ma, Saxon.Impl.DataModel.ImmMap): an
// ordered map keyed by the XPath equality of its atomic keys, and an array of member sequences.
using System;
using System.Collections.Generic;
using System.Linq;
using Saxon.Hej.expr;
using Saxon.Hej.expr.sort;
using Saxon.Hej.om;
using Saxon.Hej.str;
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Hej.value;

namespace Saxon.Hej.ma.map
{
    public class KeyValuePair
    {
        public AtomicValue key;
        public GroundedValue value;
        public KeyValuePair(AtomicValue key, GroundedValue value) { this.key = key; this.value = value; }
    }

    /// <summary>Base of function items that are values (maps and arrays).</summary>
    public abstract class ValueFunctionItem : FunctionItem
    {
        public Item head() => this;
        public SequenceIterator iterate() => new ListIterator(new Item[] { this });
        public GroundedValue materialize() => this;
        public int getLength() => 1;
        public Item itemAt(int n) => n == 0 ? this : null;
        public IEnumerable<Item> asIterable() { yield return this; }
        public virtual string getStringValue() => throw new XPathException("Cannot get the string value of a " + GetType().Name, "FOTY0014");
        public UnicodeString getUnicodeStringValue() => new UnicodeString(getStringValue());
        public virtual AtomicSequence atomize() => throw new XPathException("Cannot atomize a map", "FOTY0013");
        public bool effectiveBooleanValue() => throw new XPathException("Effective boolean value is not defined for a map or array", "FORG0006");
        public abstract Genre getGenre();
        public int getArity() => 1;
        public StructuredQName getFunctionName() => null;
        public abstract Sequence call(XPathContext context, Sequence[] args);
    }

    public abstract class MapItem : ValueFunctionItem
    {
        public abstract GroundedValue get(AtomicValue key);
        public abstract IEnumerable<KeyValuePair> keyValuePairs();
        public abstract MapItem addEntry(AtomicValue key, GroundedValue value);
        public virtual int size() => keyValuePairs().Count();
        public IEnumerable<AtomicValue> keys() => keyValuePairs().Select(p => p.key);
        public override Genre getGenre() => Genre.MAP;
        public override Sequence call(XPathContext context, Sequence[] args)
            => (Sequence)get((AtomicValue)args[0].head()) ?? EmptySequence.getInstance();
    }

    public class MapType : ItemType
    {
        private readonly PlainType keyType;
        private readonly SequenceType valueType;
        public static readonly MapType ANY_MAP_TYPE = new MapType(BuiltInAtomicType.ANY_ATOMIC, SequenceType.ANY_SEQUENCE);
        public static readonly SequenceType SEQUENCE_OF_MAPS = new SequenceType(ANY_MAP_TYPE, StaticProperty.ALLOWS_ZERO_OR_MORE);
        public MapType(PlainType keyType, SequenceType valueType) { this.keyType = keyType; this.valueType = valueType; }
        public override Genre getGenre() => Genre.MAP;
    }

    public class RecordTest : ItemType
    {
        private readonly Field[] fields;
        private readonly bool isExtensible;
        private RecordTest(Field[] fields, bool extensible) { this.fields = fields; isExtensible = extensible; }
        public static RecordTest extensible(Field[] fields) => new RecordTest(fields, true);
        public RecordTest(IList<string> names, IList<SequenceType> types, IList<string> optionalNames, bool extensible)
            : this(names.Select((n, i) => new Field(n, types[i], optionalNames.Contains(n))).ToArray(), extensible) { }
        public override Genre getGenre() => Genre.MAP;

        public class Field
        {
            public readonly string name;
            public readonly SequenceType type;
            public readonly bool optional;
            public Field(string name, SequenceType type, bool optional) { this.name = name; this.type = type; this.optional = optional; }
        }
    }
}

namespace Saxon.Impl.DataModel
{
    using Saxon.Hej.ma.map;

    /// <summary>Map held as an insertion-ordered list with a key index.</summary>
    public class ImmMap : MapItem
    {
        private readonly List<KeyValuePair> entries = new List<KeyValuePair>();
        private readonly Dictionary<AtomicMatchKey, int> index = new Dictionary<AtomicMatchKey, int>();

        private static AtomicMatchKey keyOf(AtomicValue key) => key.isNaN() ? (AtomicMatchKey)DoubleValue.NaN : key.getXPathMatchKey(null, 0);

        /// <summary>Adds or replaces an entry in a map still being built.</summary>
        public void initialPut(AtomicValue key, GroundedValue value)
        {
            var k = keyOf(key);
            if (index.TryGetValue(k, out int i)) entries[i] = new KeyValuePair(key, value);
            else { index[k] = entries.Count; entries.Add(new KeyValuePair(key, value)); }
        }

        public override GroundedValue get(AtomicValue key) => index.TryGetValue(keyOf(key), out int i) ? entries[i].value : null;
        public override IEnumerable<KeyValuePair> keyValuePairs() => entries;
        public override int size() => entries.Count;

        public override MapItem addEntry(AtomicValue key, GroundedValue value)
        {
            var copy = new ImmMap();
            foreach (var e in entries) copy.initialPut(e.key, e.value);
            copy.initialPut(key, value);
            return copy;
        }
    }
}

namespace Saxon.Hej.ma.arrays
{
    using Saxon.Hej.ma.map;

    public abstract class ArrayItem : ValueFunctionItem
    {
        public abstract IList<GroundedValue> members();
        public GroundedValue get(int index) => members()[index];
        public override Genre getGenre() => Genre.ARRAY;
        public override AtomicSequence atomize()
        {
            var list = members().SelectMany(m => m.asIterable()).SelectMany(i => i.atomize()).ToList();
            return list.Count == 1 ? list[0] : new AtomicArray(list);
        }
        /// <summary>
        /// An index outside 1 to the size of the array throws ArgumentOutOfRangeException here, not
        /// the XPath error FOAY0001 that the engine raises.
        /// </summary>
        public override Sequence call(XPathContext context, Sequence[] args)
            => members()[(int)((IntegerValue)args[0].head()).longValue() - 1];
    }

    public class SimpleArrayItem : ArrayItem
    {
        private readonly IList<GroundedValue> content;
        public SimpleArrayItem(IList<GroundedValue> members) { content = members; }
        public override IList<GroundedValue> members() => content;
    }

    public class ArrayItemType : ItemType
    {
        public static readonly ArrayItemType ANY_ARRAY_TYPE = new ArrayItemType(SequenceType.ANY_SEQUENCE);
        private readonly SequenceType memberType;
        public ArrayItemType(SequenceType memberType) { this.memberType = memberType; }
        public override Genre getGenre() => Genre.ARRAY;
    }
}

namespace Saxon.Hej.ma
{
    public static class Parcel
    {
        public static readonly ItemType TYPE = Saxon.Hej.ma.map.MapType.ANY_MAP_TYPE;
    }
}
