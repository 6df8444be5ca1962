// Stand-in for the engine classes behind the vendor (saxon:), binary and file function sets:
// functions that SaxonEej only registers keep the plain SystemFunction body; helpers that SaxonEej calls
// (byte and number conversions, encodings, time zones, the orphan node, names) do the work with .NET.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text;
using Saxon.Hej.expr;
using Saxon.Hej.functions;
using Saxon.Hej.om;
using Saxon.Hej.str;
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Hej.value;

namespace Saxon.Hej.functions
{
    public class ContextItemAccessorFunction : SystemFunction { }
    public class SaxonDeepEqual : SystemFunction { }
    public static class Doc_2
    {
        public static OptionsParameter makeOptionsParameter() => new OptionsParameter();
    }
}

namespace Saxon.Hej.functions.registry
{
    public class VendorFunctionSetHE : BuiltInFunctionSet
    {
        private static readonly VendorFunctionSetHE THE_INSTANCE = new VendorFunctionSetHE();
        public static VendorFunctionSetHE getInstance() => THE_INSTANCE;
        public override NamespaceUri getNamespace() => NamespaceUri.SAXON;
        public override string getConventionalPrefix() => "saxon";
    }
}

namespace Saxon.Eej.functions.extfn
{
    // saxon: functions of the engine that VendorFunctionSetPE registers; not carried by the stand-in.
    public class CompileStylesheet : SystemFunction { }
    public class DecimalDivide : SystemFunction { }
    public class EQName : SystemFunction { }
    public class EscapeNCName : SystemFunction { }
    public class Eval : SystemFunction { }
    public class Evaluate : SystemFunction { public class PreparedExpression { } }
    public class ExpressionFn : SystemFunction { }
    public class FunctionAnnotations : SystemFunction { public static readonly ItemType RETURN_TYPE = Saxon.Hej.ma.map.MapType.ANY_MAP_TYPE; }
    public class GroupStarting : SystemFunction { }
    public class HighestOrLowest : SystemFunction { }
    public class Index : SystemFunction { }
    public class Leading : SystemFunction { }
    public class MapSearch : SystemFunction { }
    public class MessageCount : SystemFunction { }
    public class NewAttribute : SystemFunction { }
    public class NewComment : SystemFunction { }
    public class NewDocument : SystemFunction { }
    public class NewElement : SystemFunction { }
    public class NewNamespace : SystemFunction { }
    public class NewProcessingInstruction : SystemFunction { }
    public class NewText : SystemFunction { }
    public class Parse : SystemFunction { }
    public class ParseXPath : SystemFunction { }
    public class PedigreeFn : SystemFunction { }
    public class QueryFn : SystemFunction { }
    public class ReadBinaryResource : SystemFunction { }
    public class ReplaceWith : SystemFunction { }
    public class Serialize : SystemFunction { }
    public class SaxonSlice : SystemFunction { }
    public class TimestampFn : SystemFunction { }
    public class TransformFn : SystemFunction { }
    public class UnescapeNCName : SystemFunction { }
    public class Unindexed : SystemFunction { }
    public partial class WithPedigree : SystemFunction { }
    public class XQueryFn : SystemFunction { public static readonly ItemType functionType = AnyFunctionType.getInstance(); }
}

namespace Saxon.Eej.functions.qt4
{
    public partial class Parts
    {
        /// <summary>The parts of a URI as a map.</summary>
        public static Saxon.Impl.DataModel.ImmMap uriComponents(string uri)
        {
            var map = new Saxon.Impl.DataModel.ImmMap();
            bool ok = Uri.TryCreate(uri, UriKind.RelativeOrAbsolute, out var u);
            map.initialPut(new StringValue("isValid"), BooleanValue.get(ok));
            if (ok && u.IsAbsoluteUri)
            {
                map.initialPut(new StringValue("isAbsolute"), BooleanValue.TRUE);
                map.initialPut(new StringValue("scheme"), new StringValue(u.Scheme));
                map.initialPut(new StringValue("host"), new StringValue(u.Host));
                map.initialPut(new StringValue("port"), new Int64Value(u.Port));
                map.initialPut(new StringValue("path"), new StringValue(u.AbsolutePath));
                map.initialPut(new StringValue("query"), new StringValue(u.Query.TrimStart('?')));
                map.initialPut(new StringValue("fragment"), new StringValue(u.Fragment.TrimStart('#')));
            }
            else if (ok)
            {
                map.initialPut(new StringValue("isAbsolute"), BooleanValue.FALSE);
                map.initialPut(new StringValue("path"), new StringValue(uri));
            }
            return map;
        }
    }
}

namespace Saxon.Hej.type
{
    /// <summary>The type of wrapped .NET objects of one class.</summary>
    public class JavaExternalObjectType : ItemType
    {
        private readonly System.Type type;
        private JavaExternalObjectType(System.Type type) { this.type = type; }
        public static JavaExternalObjectType of(System.Type type) => new JavaExternalObjectType(type);
        public static StructuredQName classNameToQName(string className) => new StructuredQName("jt", NamespaceUri.of(NamespaceUri.SAXON + nameof(JavaExternalObjectType)), className);
        public override Genre getGenre() => Genre.EXTERNAL;
    }

    public class LocalUnionType : ItemType, PlainType
    {
        private readonly AtomicType[] members;
        public LocalUnionType(AtomicType[] members) { this.members = members; }
    }
}

namespace Saxon.Hej.om
{
    public interface AnyExternalObject
    {
        object getWrappedObject();
    }

    public static class NameChecker
    {
        public static bool isValidNCName(int[] cps)
        {
            if (cps.Length == 0) return false;
            try { System.Xml.XmlConvert.VerifyNCName(string.Concat(cps.Select(char.ConvertFromUtf32))); return true; }
            catch (System.Xml.XmlException) { return false; }
        }
    }

    public class NoNamespaceName : NodeName
    {
        private readonly StructuredQName qName;
        public NoNamespaceName(string localName) { qName = new StructuredQName("", NamespaceUri.NULL, localName); }
        public override StructuredQName getStructuredQName() => qName;
    }

    public class DocumentKey
    {
        private readonly string uri;
        public DocumentKey(string uri) { this.uri = uri; }
        public override string ToString() => uri;
    }
}

namespace Saxon.Hej.tree.iter
{
    public class EmptyIterator : AxisIterator
    {
        private static readonly EmptyIterator THE_INSTANCE = new EmptyIterator();
        public static EmptyIterator getInstance() => THE_INSTANCE;
        public Item next() => null;
    }

    /// <summary>Iterator over a list of nodes.</summary>
    public class NodeListIterator : AxisIterator
    {
        private readonly IList<NodeInfo> nodes;
        private int pos;
        public NodeListIterator(IList<NodeInfo> nodes) { this.nodes = nodes; }
        public Item next() => pos < nodes.Count ? nodes[pos++] : null;
    }
}

namespace Saxon.Hej.tree.tiny
{
    public abstract class TinyAttributeImpl
    {
        /// <summary>
        /// This is always false here, while the engine's class reports whether the attribute was
        /// added from a DTD or schema default.
        /// </summary>
        public bool isDefaultedAttribute() => false;
    }
}

namespace Saxon.Hej.tree.util
{
    using Saxon.Hej.pattern;
    using Saxon.Hej.tree.iter;

    /// <summary>A parentless node: a text, comment, namespace or other node made on its own.</summary>
    public class Orphan : NodeInfo
    {
        private readonly Configuration config;
        private short kind;
        private NodeName nodeName;
        private UnicodeString stringValue = new UnicodeString("");

        public Orphan(Configuration config) { this.config = config; }
        public void setNodeKind(short kind) { this.kind = kind; }
        public void setNodeName(NodeName name) { nodeName = name; }
        public void setStringValue(UnicodeString value) { stringValue = value; }

        public int getNodeKind() => kind;
        public int getFingerprint() => nodeName == null ? -1 : config.getNamePool().allocateFingerprint(nodeName.getNamespaceUri(), nodeName.getLocalPart());
        public string getLocalPart() => nodeName?.getLocalPart() ?? "";
        public NamespaceUri getNamespaceUri() => nodeName?.getNamespaceUri() ?? NamespaceUri.NULL;
        public string getDisplayName() => nodeName?.getDisplayName() ?? "";
        public string getPrefix() => nodeName?.getStructuredQName().getPrefix() ?? "";
        public NodeInfo getParent() => null;
        public SchemaType getSchemaType() => BuiltInAtomicType.UNTYPED_ATOMIC;
        public bool hasChildNodes() => false;
        public bool isNilled() => false;
        public AttributeMap attributes() => new AttributeMap(new AttributeInfo[0]);
        public NamespaceMap getAllNamespaces() => null;
        public AxisIterator iterateAxis(int axis) => axis == AxisInfo.SELF ? new NodeListIterator(new NodeInfo[] { this }) : EmptyIterator.getInstance();
        public AxisIterator iterateAxis(int axis, NodeTest test) => axis == AxisInfo.SELF && test.matches(this) ? new NodeListIterator(new NodeInfo[] { this }) : EmptyIterator.getInstance();
        public IEnumerable<NodeInfo> children() => Enumerable.Empty<NodeInfo>();
        public IEnumerable<NodeInfo> children(NodeTest test) => Enumerable.Empty<NodeInfo>();
        public string getSystemId() => null;
        public TreeInfo getTreeInfo() => null;
        public string getAttributeValue(NamespaceUri uri, string local) => null;
        public int getLineNumber() => -1;
        public int getColumnNumber() => -1;

        public Item head() => this;
        public SequenceIterator iterate() => new ListIterator(new Item[] { this });
        public GroundedValue materialize() => this;
        public int getLength() => 1;
        public Item itemAt(int n) => n == 0 ? this : null;
        public IEnumerable<Item> asIterable() { yield return this; }
        public string getStringValue() => stringValue.ToString();
        public UnicodeString getUnicodeStringValue() => stringValue;
        public AtomicSequence atomize() => new StringValue(stringValue, BuiltInAtomicType.UNTYPED_ATOMIC);
        public bool effectiveBooleanValue() => true;
        public Genre getGenre() => Genre.NODE;
    }

    public static class ProcInstParser
    {
        /// <summary>The value of name="value" in a processing instruction's text, or null.</summary>
        public static string getPseudoAttribute(string content, string name)
        {
            var m = System.Text.RegularExpressions.Regex.Match(content, @"(?:^|\s)" + System.Text.RegularExpressions.Regex.Escape(name) + @"\s*=\s*(""([^""]*)""|'([^']*)')");
            return m.Success ? (m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value) : null;
        }
    }
}

namespace Saxon.Hej.expr.number
{
    public static class NamedTimeZone
    {
        /// <summary>Offset in seconds of the named zone's civil time at that instant.</summary>
        public static int civilTimeOffsetInSeconds(DateTimeValue dt, string zoneId)
        {
            var tz = TimeZoneInfo.FindSystemTimeZoneById(zoneId);
            return (int)tz.GetUtcOffset(dt.getDateTimeOffset()).TotalSeconds;
        }

        public static Saxon.Ejava.util.Optional<bool> inSummerTime(DateTimeValue dt, string zoneId)
        {
            try { return Saxon.Ejava.util.Optional<bool>.of(TimeZoneInfo.FindSystemTimeZoneById(zoneId).IsDaylightSavingTime(dt.getDateTimeOffset())); }
            catch (TimeZoneNotFoundException) { return Saxon.Ejava.util.Optional<bool>.empty(); }
        }
    }
}

namespace Saxon.Ejava.util
{
    public class Optional<T>
    {
        private readonly bool present;
        private readonly T value;
        private Optional(bool present, T value) { this.present = present; this.value = value; }
        public static Optional<T> of(T value) => new Optional<T>(true, value);
        public static Optional<T> empty() => new Optional<T>(false, default);
        public bool isPresent() => present;
        public T get() => present ? value : throw new InvalidOperationException("No value present");
    }
}

namespace Saxon.Callbacks
{
    public class StandardLogger
    {
        private System.IO.TextWriter writer = Console.Error;
        public void setPrintStream(Saxon.Ejava.io.PrintStream stream) { writer = stream; }
        public void info(string message) => writer.WriteLine(message);
    }
}

namespace Saxon.Hej.lib
{
    /// <summary>Writes the stack of the evaluation; the stand-in keeps no stack.</summary>
    public class StandardDiagnostics
    {
        public void logStackTrace(XPathContext context, Saxon.Callbacks.StandardLogger logger, int detail) { }
    }
}

namespace Saxon.Hej.serialize.charcode
{
    public static class UTF8CharacterSet
    {
        /// <summary>Writes the UTF-8 bytes of a character (or of a surrogate pair) and returns their count.</summary>
        public static int getUTF8Encoding(char input, char input2, byte[] encoding)
        {
            string s = char.IsHighSurrogate(input) && char.IsLowSurrogate(input2) ? new string(new[] { input, input2 }) : input.ToString();
            byte[] b = Encoding.UTF8.GetBytes(s);
            Array.Copy(b, encoding, b.Length);
            return b.Length;
        }
    }
}

namespace Saxon.Eej.value
{
    public static class BigIntegerUtils
    {
        /// <summary>Two's-complement bytes of a number, cut or sign-padded to the length.</summary>
        public static byte[] toByteArray(BigInteger big, int length, bool bigEndian)
        {
            byte[] le = big.ToByteArray();
            byte[] r = new byte[length];
            byte pad = big.Sign < 0 ? (byte)0xFF : (byte)0;
            for (int i = 0; i < length; i++) r[i] = i < le.Length ? le[i] : pad;
            if (bigEndian) Array.Reverse(r);
            return r;
        }

        public static BigInteger FromBytes(byte[] input, int offset, int length, bool isUnsigned, bool bigEndian)
        {
            var span = new ReadOnlySpan<byte>(input, offset, length);
            return new BigInteger(span, isUnsigned, bigEndian);
        }
    }
}

namespace Saxon.Eej.ext.expath
{
    public static class BinaryResource
    {
        private static Encoding encodingFor(string name)
        {
            try { return Encoding.GetEncoding(name, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback); }
            catch (ArgumentException) { throw new XPathException("Unknown encoding " + name, "FOUT1190"); }
        }

        public static string decode(byte[] bytes, int offset, int length, string encoding)
        {
            try { return encodingFor(encoding).GetString(bytes, offset, length); }
            catch (DecoderFallbackException e) { throw new XPathException(e.Message, "FOUT1190"); }
        }

        public static byte[] encode(string s, string encoding)
        {
            try { return encodingFor(encoding).GetBytes(s); }
            catch (EncoderFallbackException e) { throw new XPathException(e.Message, "FOUT1190"); }
        }
    }
}
