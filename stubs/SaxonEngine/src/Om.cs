// Stand-in for the engine's data model interfaces (Saxon.Hej.om): sequences, items, iterators,
// names and namespaces. Values are held in .NET collections and strings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Saxon.Hej.str;
using Saxon.Hej.type;
using Saxon.Hej.value;
using Saxon.Hej.tree.iter;
using Saxon.Hej.pattern;

namespace Saxon.Hej.om
{
    public interface Sequence
    {
        Item head();
        SequenceIterator iterate();
        GroundedValue materialize();
    }

    public interface SequenceIterator
    {
        Item next();
        void close() { }
    }

    public partial interface GroundedValue : Sequence
    {
        int getLength();
        Item itemAt(int n);
        IEnumerable<Item> asIterable();
        string getStringValue();
        bool effectiveBooleanValue();
    }

    public interface Item : GroundedValue
    {
        UnicodeString getUnicodeStringValue();
        AtomicSequence atomize();
        Genre getGenre();
    }

    public enum Genre { ANY, ATOMIC, NODE, FUNCTION, MAP, ARRAY, EXTERNAL }

    public interface AtomicSequence : GroundedValue, IEnumerable<AtomicValue>
    {
    }

    /// <summary>A function item: a map, an array or a callable function.</summary>
    public interface FunctionItem : Item
    {
        int getArity();
        StructuredQName getFunctionName();
        Sequence call(Saxon.Hej.expr.XPathContext context, Sequence[] args);
    }

    public interface NodeInfo : Item
    {
        int getNodeKind();
        int getFingerprint();
        string getLocalPart();
        NamespaceUri getNamespaceUri();
        string getDisplayName();
        string getPrefix();
        NodeInfo getParent();
        SchemaType getSchemaType();
        bool hasChildNodes();
        bool isNilled();
        AttributeMap attributes();
        NamespaceMap getAllNamespaces();
        AxisIterator iterateAxis(int axis);
        AxisIterator iterateAxis(int axis, NodeTest test);
        IEnumerable<NodeInfo> children();
        IEnumerable<NodeInfo> children(NodeTest test);
        string getSystemId();
        TreeInfo getTreeInfo();
        int getLineNumber();
        int getColumnNumber();
        string getAttributeValue(NamespaceUri uri, string local);
        Saxon.Ejavax.xml.transform.Source asActiveSource() => new NodeSource(this);
    }

    /// <summary>A node handed on as the source of a document.</summary>
    public class NodeSource : Saxon.Ejavax.xml.transform.Source
    {
        private readonly NodeInfo node;
        public NodeSource(NodeInfo node) { this.node = node; }
        public string getSystemId() => node.getSystemId();
    }

    public interface TreeInfo
    {
        NodeInfo getRootNode();
        IEnumerator<string> getUnparsedEntityNames();
    }

    public partial class AttributeMap : IEnumerable<AttributeInfo>
    {
        public IEnumerator<AttributeInfo> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        private readonly List<AttributeInfo> list = new List<AttributeInfo>();
        public int size() => list.Count;
    }

    public static class AxisInfo
    {
        public const int ATTRIBUTE = 2, CHILD = 3, DESCENDANT = 4, DESCENDANT_OR_SELF = 5, SELF = 12;
    }

    public sealed class NamespaceUri : IEquatable<NamespaceUri>
    {
        private readonly string uri;
        private NamespaceUri(string uri) { this.uri = uri; }
        public static NamespaceUri of(string uri) => string.IsNullOrEmpty(uri) ? NULL : new NamespaceUri(uri);
        public static readonly NamespaceUri NULL = new NamespaceUri("");
        public static readonly NamespaceUri XML = new NamespaceUri("http://www.w3.org/XML/1998/namespace");
        public static readonly NamespaceUri SCHEMA = new NamespaceUri("http://www.w3.org/2001/XMLSchema");
        public static readonly NamespaceUri SCHEMA_INSTANCE = new NamespaceUri("http://www.w3.org/2001/XMLSchema-instance");
        public static readonly NamespaceUri FN = new NamespaceUri("http://www.w3.org/2005/xpath-functions");
        public static readonly NamespaceUri MAP_FUNCTIONS = new NamespaceUri("http://www.w3.org/2005/xpath-functions/map");
        public static readonly NamespaceUri ARRAY_FUNCTIONS = new NamespaceUri("http://www.w3.org/2005/xpath-functions/array");
        public static readonly NamespaceUri ANONYMOUS = new NamespaceUri("http://ns.weldelia.com/anonymous-type");
        public static readonly NamespaceUri SAXON = new NamespaceUri("http://saxon.sf.net/");
        public static readonly NamespaceUri SAXON6 = new NamespaceUri(SAXON + nameof(SAXON6));
        public static readonly NamespaceUri XSLT = new NamespaceUri("http://www.w3.org/1999/XSL/Transform");
        public static readonly NamespaceUri EXPATH_FILE = new NamespaceUri("http://expath.org/ns/file");
        public static readonly NamespaceUri EXPATH_BINARY = new NamespaceUri("http://expath.org/ns/binary");
        public static readonly NamespaceUri IXSL = new NamespaceUri("http://weldelia.com/ns/interactiveXSLT");
        public static readonly NamespaceUri ERR = new NamespaceUri("http://www.w3.org/2005/xqt-errors");
        public bool isEmpty() => uri.Length == 0;
        public StructuredQName qName(string local) => new StructuredQName("", this, local);
        public UnicodeString toUnicodeString() => new UnicodeString(uri);
        public override string ToString() => uri;
        public bool Equals(NamespaceUri other) => other is not null && other.uri == uri;
        public override bool Equals(object obj) => obj is NamespaceUri n && Equals(n);
        public override int GetHashCode() => uri.GetHashCode();
    }

    public class StructuredQName : IEquatable<StructuredQName>
    {
        private readonly string prefix;
        private readonly NamespaceUri uri;
        private readonly string local;

        public StructuredQName(string prefix, NamespaceUri uri, string localName)
        {
            this.prefix = prefix ?? "";
            this.uri = uri ?? NamespaceUri.NULL;
            this.local = localName;
        }

        public StructuredQName(string prefix, string uri, string localName) : this(prefix, NamespaceUri.of(uri), localName) { }

        public static StructuredQName fromClarkName(string name)
        {
            if (name.StartsWith("{"))
            {
                int end = name.IndexOf('}');
                return new StructuredQName("", name.Substring(1, end - 1), name.Substring(end + 1));
            }
            return new StructuredQName("", NamespaceUri.NULL, name);
        }

        public static StructuredQName fromEQName(string name)
            => name.StartsWith("Q{") ? fromClarkName(name.Substring(1)) : fromClarkName(name);

        public string getPrefix() => prefix;
        public NamespaceUri getNamespaceUri() => uri;
        public string getLocalPart() => local;
        public bool hasURI(NamespaceUri ns) => uri.Equals(ns);
        public string getDisplayName() => prefix.Length == 0 ? local : prefix + ":" + local;
        public string getEQName() => "Q{" + uri + "}" + local;
        public string getClarkName() => uri.isEmpty() ? local : "{" + uri + "}" + local;
        public override string ToString() => getDisplayName();
        public bool Equals(StructuredQName other) => other is not null && other.local == local && other.uri.Equals(uri);
        public override bool Equals(object obj) => obj is StructuredQName q && Equals(q);
        public override int GetHashCode() => HashCode.Combine(local, uri);
    }

    public class NamespaceBinding
    {
        private readonly string prefix;
        private readonly NamespaceUri uri;
        public NamespaceBinding(string prefix, NamespaceUri uri) { this.prefix = prefix; this.uri = uri; }
        public string getPrefix() => prefix;
        public NamespaceUri getNamespaceUri() => uri;
    }

    public class NamespaceMap : IEnumerable<NamespaceBinding>
    {
        private readonly List<NamespaceBinding> bindings = new List<NamespaceBinding>();
        /// <summary>
        /// Each call appends to this same list and returns it. A prefix that is already bound gains
        /// a second binding, and both are enumerated. Saxon's NamespaceMap is immutable: its put
        /// returns a new map in which an existing binding for the prefix is replaced.
        /// </summary>
        public NamespaceMap put(string prefix, NamespaceUri uri) { bindings.Add(new NamespaceBinding(prefix, uri)); return this; }
        public IEnumerator<NamespaceBinding> GetEnumerator() => bindings.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Name pool: gives each expanded name a number.</summary>
    public class NamePool
    {
        private readonly List<StructuredQName> names = new List<StructuredQName>();
        private readonly Dictionary<StructuredQName, int> codes = new Dictionary<StructuredQName, int>();

        public int allocateFingerprint(NamespaceUri uri, string local)
        {
            var q = new StructuredQName("", uri, local);
            lock (names)
            {
                if (!codes.TryGetValue(q, out int fp))
                {
                    // Numbering starts at 1024 for every name, including the standard XSLT, schema
                    // and function names. In Saxon, numbers below 1024 are reserved for those
                    // standard names, and the pool hands them back for those names.
                    fp = names.Count + 1024;
                    names.Add(q);
                    codes[q] = fp;
                }
                return fp;
            }
        }

        /// <summary>
        /// A number below 1024 gives a negative list index and throws ArgumentOutOfRangeException
        /// here, whereas Saxon's pool resolves such numbers to its standard names.
        /// </summary>
        public StructuredQName getStructuredQName(int fp) => names[fp - 1024];
    }

    public static partial class SequenceTool
    {
        public static Sequence itemOrEmpty(Item item) => item == null ? EmptySequence.getInstance() : item;
        public static GroundedValue toGroundedValue(SequenceIterator iter) => new SequenceExtent.Of<Item>(Iterate(iter).ToList());
        public static IEnumerable<Item> Iterate(SequenceIterator iter)
        {
            Item i;
            while ((i = iter.next()) != null) yield return i;
        }
    }

    /// <summary>A sequence read once from an iterator, kept after the first read.</summary>
    public class LazySequence : Sequence
    {
        private SequenceIterator iterator;
        private GroundedValue value;
        public LazySequence(SequenceIterator iterator) { this.iterator = iterator; }
        public Item head() => materialize().head();
        /// <summary>
        /// The iterator is drained once into the kept value, and every later head or iterate call
        /// reads that value, so the sequence can be read any number of times. Saxon's LazySequence
        /// hands out its iterator once and throws IllegalStateException on a second iterate call.
        /// </summary>
        public SequenceIterator iterate() => materialize().iterate();
        public GroundedValue materialize()
        {
            if (value == null)
            {
                value = SequenceTool.toGroundedValue(iterator);
                iterator = null;
            }
            return value;
        }
    }

    public abstract partial class NodeName
    {
        public abstract StructuredQName getStructuredQName();
    }
}
