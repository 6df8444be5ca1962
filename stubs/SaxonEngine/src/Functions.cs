// Stand-in for the engine's function machinery (Saxon.Hej.functions, .registry, .hof): function
// sets that hold entries by name and arity, and system functions made from those entries.
// Engine functions that SaxonEej only registers keep the plain SystemFunction body.
using System;
using System.Collections.Generic;
using System.Linq;
using Saxon.Hej.expr;
using Saxon.Hej.expr.sort;
using Saxon.Hej.lib;
using Saxon.Hej.om;
using Saxon.Hej.str;
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Hej.value;
using Saxon.Hej.ma.map;
using Saxon.Hej.functions.registry;

namespace Saxon.Hej.functions
{
    public abstract class AbstractFunction : FunctionItem
    {
        public abstract int getArity();
        public abstract StructuredQName getFunctionName();
        public abstract Sequence call(XPathContext context, Sequence[] args);
        public Item head() => this;
        public SequenceIterator iterate() => new ListIterator(new Item[] { this });
        public GroundedValue materialize() => this;
        public int getLength() => 1;
        public Item itemAt(int n) => n == 0 ? this : null;
        public IEnumerable<Item> asIterable() { yield return this; }
        public string getStringValue() => throw new XPathException("Cannot get the string value of a function item", "FOTY0014");
        public UnicodeString getUnicodeStringValue() => new UnicodeString(getStringValue());
        public AtomicSequence atomize() => throw new XPathException("Cannot atomize a function item", "FOTY0013");
        public bool effectiveBooleanValue() => throw new XPathException("Effective boolean value is not defined for a function item", "FORG0006");
        public Genre getGenre() => Genre.FUNCTION;
    }

    /// <summary>A function made from a function set's entry.</summary>
    public abstract class SystemFunction : AbstractFunction
    {
        private BuiltInFunctionSet.Entry details;
        private RetainedStaticContext retainedStaticContext;
        private int arity;

        public void setDetails(BuiltInFunctionSet.Entry entry) { details = entry; }
        public BuiltInFunctionSet.Entry getDetails() => details;
        public void setArity(int arity) { this.arity = arity; }
        public override int getArity() => arity;
        public override StructuredQName getFunctionName() => details?.name;
        public void setRetainedStaticContext(RetainedStaticContext rsc) { retainedStaticContext = rsc; }
        public RetainedStaticContext getRetainedStaticContext() => retainedStaticContext;
        public string getStaticBaseUriString() => retainedStaticContext?.getStaticBaseUriString();

        /// <summary>The engine's own functions are not carried by the stand-in.</summary>
        public override Sequence call(XPathContext context, Sequence[] arguments)
            => throw new XPathException("Function " + getFunctionName()?.getDisplayName() + "#" + getArity() + " is not available in this engine stand-in", "XPST0017");

        public virtual IntegerValue[] getIntegerBounds() => null;
        public virtual string getStreamerName() => null;
        public virtual Expression makeFunctionCall(params Expression[] arguments) => new SystemFunctionCall(this, arguments);

        public static Sequence dynamicCall(FunctionItem f, XPathContext context, Sequence[] args) => f.call(context, args);

        /// <summary>Makes a function of the XPath 3.1 library.</summary>
        public static SystemFunction makeFunction(string name, RetainedStaticContext rsc, int arity)
        {
            var f = XPath31FunctionSet.getInstance().makeFunction(name, arity);
            f?.setRetainedStaticContext(rsc);
            return f;
        }

        /// <summary>Makes a function of the XPath 4.0 library, which the EE assembly supplies.</summary>
        public static SystemFunction makeFunction40(string name, RetainedStaticContext rsc, int arity)
        {
            var set = BuiltInFunctionSet.loadFunctionSet("Saxon.Eej.functions.registry.XPath40FunctionSet, SaxonEej");
            var f = set.makeFunction(name, arity);
            f?.setRetainedStaticContext(rsc);
            return f;
        }
    }

    public class SystemFunctionCall : Expression
    {
        private readonly SystemFunction target;
        private readonly Expression[] arguments;
        public SystemFunctionCall(SystemFunction target, Expression[] arguments) { this.target = target; this.arguments = arguments; }
    }

    public abstract class CollatingFunctionFixed : SystemFunction
    {
        /// <summary>
        /// Always the Unicode codepoint collator here, whatever collation the call names; in Saxon
        /// this class keeps the collator fixed from the collation known at compile time.
        /// </summary>
        public StringCollator getStringCollator() => CodepointCollator.getInstance();
    }

    public class CollatingFunctionFree : SystemFunction { }

    public class OptionsParameter
    {
        private readonly Dictionary<string, (SequenceType type, GroundedValue dflt)> allowed = new();

        public void addAllowedOption(string name, SequenceType type, GroundedValue defaultValue) => allowed[name] = (type, defaultValue);

        /// <summary>Gives every allowed option: the supplied value where there is one, else its default.</summary>
        public IDictionary<string, GroundedValue> processSuppliedOptions(MapItem supplied, XPathContext context)
        {
            // Supplied values are kept as given here, without the check or conversion against each
            // option's declared type that Saxon applies.
            var result = new Dictionary<string, GroundedValue>();
            foreach (var a in allowed)
            {
                if (a.Value.dflt != null) result[a.Key] = a.Value.dflt;
            }
            if (supplied != null)
            {
                foreach (var kvp in supplied.keyValuePairs())
                {
                    string key = kvp.key.getStringValue();
                    if (allowed.ContainsKey(key)) result[key] = kvp.value;
                }
            }
            return result;
        }
    }

    public class ResolveURI : SystemFunction
    {
        public static Uri makeAbsolute(string relative, string baseUri)
            => baseUri == null ? new Uri(relative, UriKind.RelativeOrAbsolute) : new Uri(new Uri(baseUri), relative);
    }

    public static class Count
    {
        public static int count(SequenceIterator iter) { int n = 0; while (iter.next() != null) n++; return n; }
    }

    public class DistinctValues : CollatingFunctionFixed
    {
        public static readonly AtomicMatchKey NaN_MATCH_KEY = DoubleValue.NaN;

        public class DistinctIterator : SequenceIterator
        {
            private readonly SequenceIterator @base;
            private readonly StringCollator collator;
            private readonly XPathContext context;
            private readonly HashSet<AtomicMatchKey> seen = new HashSet<AtomicMatchKey>();
            public DistinctIterator(SequenceIterator @base, StringCollator collator, XPathContext context) { this.@base = @base; this.collator = collator; this.context = context; }
            public Item next()
            {
                AtomicValue v;
                while ((v = (AtomicValue)@base.next()) != null)
                {
                    var key = v.isNaN() ? NaN_MATCH_KEY : v.getXPathMatchKey(collator, context.getImplicitTimezone());
                    if (seen.Add(key)) return v;
                }
                return null;
            }
            public void close() => @base.close();
        }
    }

    public static class NodeName_1
    {
        public static QNameValue nodeName(NodeInfo node)
            => node == null || node.getLocalPart() == null || node.getLocalPart().Length == 0 ? null : new QNameValue(node.getPrefix(), node.getNamespaceUri(), node.getLocalPart());
    }

    /// <summary>fn:data, the one XPath 3.1 function that SaxonEej makes by name.</summary>
    internal class Data_1 : SystemFunction
    {
        public override Sequence call(XPathContext context, Sequence[] arguments)
            => new SequenceExtent.Of<Item>(arguments[0].materialize().asIterable().SelectMany(i => i.atomize()).Cast<Item>().ToList());
    }

    public class URIFunctions : SystemFunction
    {
        public static readonly StringValue URI = new StringValue("uri"), SCHEME = new StringValue("scheme"),
            HIERARCHICAL = new StringValue("hierarchical"), AUTHORITY = new StringValue("authority"),
            USERINFO = new StringValue("userinfo"), HOST = new StringValue("host"), PORT = new StringValue("port"),
            PATH = new StringValue("path"), QUERY = new StringValue("query"), FRAGMENT = new StringValue("fragment"),
            PATH_SEGMENTS = new StringValue("path-segments"), QUERY_PARAMETERS = new StringValue("query-parameters");
        public static readonly ISet<string> nonHierarchicalSchemes = new HashSet<string> { "jar", "mailto", "news", "tag", "tel", "urn" };
        public static readonly IDictionary<string, string> defaultPorts = new Dictionary<string, string> { ["http"] = "80", ["https"] = "443", ["ftp"] = "21", ["ssh"] = "22" };

        protected bool hierarchical = true;
        protected bool allowDeprecatedFeatures;
        protected bool omitDefaultPorts;
        protected string pathSeparator = "/";
        protected char querySeparator = '&';

        /// <summary>Reads the options map (second argument) into the fields.</summary>
        protected void checkOptions(Sequence[] arguments)
        {
            hierarchical = true;
            allowDeprecatedFeatures = false;
            omitDefaultPorts = false;
            if (arguments.Length > 1 && arguments[1].head() is MapItem options)
            {
                allowDeprecatedFeatures = options.get(new StringValue("allow-deprecated-features"))?.effectiveBooleanValue() ?? false;
                omitDefaultPorts = options.get(new StringValue("omit-default-ports"))?.effectiveBooleanValue() ?? false;
            }
        }

        private static string encode(string s, string keep)
        {
            var sb = new System.Text.StringBuilder();
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if (b < 128 && (char.IsAsciiLetterOrDigit(c) || "-._~".IndexOf(c) >= 0 || keep.IndexOf(c) >= 0)) sb.Append(c);
                else sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        protected string encodePathSegment(Item segment) => encode(segment.getStringValue(), "!$&'()*+,;=:@");
        protected string encodeQueryPart(GroundedValue part) => encode(part == null ? "" : part.getStringValue(), "!$'()*,;:@/?");
        protected string encodeFragmentIdentifier(GroundedValue fragment) => encode(fragment.getStringValue(), "!$&'()*+,;=:@/?");
    }

    // Engine functions that SaxonEej's function sets register; the stand-in does not carry their logic.
    public class Concat : SystemFunction { }
    public class Error : SystemFunction { }
    public class Remove : SystemFunction { }
    public class Matches : SystemFunction { }
    public class ParseInteger : SystemFunction { }
    public class RegexFunctionSansFlags : SystemFunction { }
    public class Round : SystemFunction { }
    public class RoundHalfToEven : SystemFunction { }
    public class Subsequence_3 : SystemFunction { }
    public class Tokenize_3 : SystemFunction { }
    public class Trace : SystemFunction { }
    public class UnparsedText : SystemFunction { }
    public class UnparsedTextAvailable : SystemFunction { }
    public class UnparsedTextLines : SystemFunction { }
    public class Put : SystemFunction { }
    public class Replace : SystemFunction
    {
        public static SystemFunction make40() => new Replace();
    }
}

namespace Saxon.Hej.functions.hof
{
    /// <summary>A function item wrapped to a declared function type; the stand-in calls through.</summary>
    public class CoercedFunction : AbstractFunction
    {
        private readonly FunctionItem target;
        private readonly SpecificFunctionType type;
        /// <summary>
        /// The allow40 flag is dropped, and call converts no argument or result to the declared
        /// function type, as Saxon's coercion does.
        /// </summary>
        public CoercedFunction(FunctionItem target, SpecificFunctionType type, bool allow40) { this.target = target; this.type = type; }
        public override int getArity() => target.getArity();
        public override StructuredQName getFunctionName() => target.getFunctionName();
        public override Sequence call(XPathContext context, Sequence[] args) => target.call(context, args);
    }
}

namespace Saxon.Hej.functions.registry
{
    /// <summary>A library of functions, each entry found by local name and arity.</summary>
    public abstract class BuiltInFunctionSet : FunctionLibrary
    {
        public const int ONE = 16384, OPT = 8192, STAR = 57344, PLUS = 49152;
        public const int ABS = 1 << 17, TRA = 1 << 18, INS = 1 << 19, NAV = 1 << 20;
        public const int CARD0 = 16, LATE = 64, SEQV = 1 << 12, CTRL = 1 << 13, SIDE = 1 << 9, FOCUS = 1 << 2;
        public static readonly Sequence EMPTY = EmptySequence.getInstance();

        private readonly Dictionary<string, Entry> functionTable = new Dictionary<string, Entry>();

        public class Entry
        {
            public StructuredQName name;
            public int minArity, maxArity;
            public Func<SystemFunction> functionFactory;
            public ItemType itemType;
            public int cardinality;
            public int properties;
            public ItemType[] argumentTypes = new ItemType[0];
            public int[] usage = new int[0];
            public Sequence[] resultIfEmpty = new Sequence[0];
            public OptionsParameter optionDetails;

            public Entry populate(Func<SystemFunction> factory, ItemType itemType, int cardinality, int properties = 0)
            {
                functionFactory = factory;
                this.itemType = itemType;
                this.cardinality = cardinality;
                this.properties = properties;
                return this;
            }

            public Entry arg(int a, ItemType type, int options, Sequence resultIfEmpty)
            {
                int n = Math.Max(a + 1, argumentTypes.Length);
                Array.Resize(ref argumentTypes, n);
                Array.Resize(ref usage, n);
                Array.Resize(ref this.resultIfEmpty, n);
                argumentTypes[a] = type;
                usage[a] = options;
                this.resultIfEmpty[a] = resultIfEmpty;
                return this;
            }

            public Entry setOptionDetails(OptionsParameter details) { optionDetails = details; return this; }
        }

        public virtual NamespaceUri getNamespace() => NamespaceUri.FN;
        public virtual string getConventionalPrefix() => "fn";

        private static string key(string name, int arity) => name + "#" + arity;

        public void register(string name, int arity, Func<Entry, Entry> builder) => register(name, arity, arity, builder);

        public void register(string name, int minArity, int maxArity, Func<Entry, Entry> builder)
        {
            var e = new Entry { name = new StructuredQName(getConventionalPrefix(), getNamespace(), name), minArity = minArity, maxArity = maxArity };
            builder(e);
            for (int a = minArity; a <= maxArity; a++) functionTable[key(name, a)] = e;
        }

        public void importFunctionSet(BuiltInFunctionSet other)
        {
            foreach (var kv in other.functionTable) functionTable[kv.Key] = kv.Value;
        }

        public Entry getFunctionDetails(string name, int arity) => functionTable.TryGetValue(key(name, arity), out var e) ? e : null;

        /// <summary>Makes the function registered under this name and arity, or null.</summary>
        public SystemFunction makeFunction(string name, int arity)
        {
            var e = getFunctionDetails(name, arity);
            if (e == null) return null;
            var f = e.functionFactory();
            f.setDetails(e);
            f.setArity(arity);
            return f;
        }

        /// <summary>Finds a function set that another assembly supplies, by its type name.</summary>
        public static BuiltInFunctionSet loadFunctionSet(string typeName)
        {
            var t = System.Type.GetType(typeName, true);
            return (BuiltInFunctionSet)t.GetMethod("getInstance").Invoke(null, null);
        }
    }

    public class XPath31FunctionSet : BuiltInFunctionSet
    {
        private static readonly XPath31FunctionSet THE_INSTANCE = new XPath31FunctionSet();
        public static XPath31FunctionSet getInstance() => THE_INSTANCE;
        private XPath31FunctionSet()
        {
            // Only fn:data#1 is registered in this stub, so every other XPath 3.1 name or arity
            // finds no entry and makeFunction gives null; Saxon's set registers the whole function
            // library.
            register("data", 1, e => e.populate(() => new Data_1(), BuiltInAtomicType.ANY_ATOMIC, STAR).arg(0, AnyItemType.getInstance(), STAR, null));
        }
    }

    /// <summary>
    /// Registers and imports nothing in this stub, so its table stays empty; Saxon's XSLT 3.0 set
    /// holds the XPath 3.1 functions together with the XSLT ones.
    /// </summary>
    public class XSLT30FunctionSet : BuiltInFunctionSet
    {
        protected internal virtual BuiltInFunctionSet correspondingXPathFunctionSet() => XPath31FunctionSet.getInstance();
    }
}
