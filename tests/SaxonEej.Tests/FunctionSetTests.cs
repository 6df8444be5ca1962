/*
 * Exercises the XPath 4.0, EXPath file, EXPath binary, vendor and IXSL function sets by invoking
 * functions by name through the statically imported Call helper from Engine. Each test then checks
 * either the returned value or the local part of the thrown XPathException's error code. Each test
 * class fetches its function set once through getInstance and keeps it in a static field.
 * EXPathFileTests creates a temporary directory per test-class instance and deletes it recursively
 * in Dispose. A private Element class gives xdm-to-json element nodes that have children to walk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Saxon.Eej.ee.extfn.js;
using Saxon.Eej.functions.extfn;
using Saxon.Eej.functions.registry;
using Saxon.Hej.expr;
using Saxon.Hej.ma.arrays;
using Saxon.Hej.om;
using Saxon.Hej.pattern;
using Saxon.Hej.str;
using Saxon.Hej.tree.iter;
using Saxon.Hej.tree.util;
using Saxon.Hej.type;
using Saxon.Hej.trans;
using Saxon.Hej.value;
using Saxon.Impl.DataModel;
using Type = Saxon.Hej.type.Type;
using Xunit;
using static SaxonEej.Tests.Engine;

namespace SaxonEej.Tests
{
    public class XPath40FunctionTests
    {
        /// <summary>
        /// One shared instance for all tests; functions are looked up on it by local name at each
        /// Call.
        /// </summary>
        private static readonly XPath40FunctionSet Fn = XPath40FunctionSet.getInstance();

        [Fact]
        public void CharReadsEntityNamesNumbersAndEscapes()
        {
            // char is checked in four input forms: an entity name ("amp"), a hex code point after
            // "#x", a decimal one after "#", and a backslash escape (the two characters \ and n).
            Assert.Equal("&", Call(Fn, "char", new StringValue("amp")).getStringValue());
            Assert.Equal("A", Call(Fn, "char", new StringValue("#x41")).getStringValue());
            Assert.Equal("A", Call(Fn, "char", new StringValue("#65")).getStringValue());
            Assert.Equal("\n", Call(Fn, "char", new StringValue("\\n")).getStringValue());
            // An unknown entity name and code point zero both raise FOCH0005 rather than returning
            // a value.
            var e = Assert.Throws<XPathException>(() => Call(Fn, "char", new StringValue("no-such-name")));
            Assert.Equal("FOCH0005", e.getErrorCodeLocalPart());
            Assert.Equal("FOCH0005", Assert.Throws<XPathException>(() => Call(Fn, "char", new StringValue("#0"))).getErrorCodeLocalPart());
        }

        [Fact]
        public void IndexWhereGivesOneBasedPositions()
        {
            // The predicate holds only for the integer 20, so over 10, 20, 30, 20 the matches are
            // the one-based positions 2 and 4.
            var is20 = new Lambda(1, a => BooleanValue.get(((IntegerValue)a[0].head()).longValue() == 20));
            Assert.Equal(new[] { "2", "4" }, Strings(Call(Fn, "index-where", Ints(10, 20, 30, 20), is20)));
        }

        [Fact]
        public void HighestAndLowestKeepEveryTiedItem()
        {
            // Ties are not collapsed: both 3s from 3, 1, 3, 2 come back, and likewise both 1s from
            // 3, 1, 1.
            Assert.Equal(new[] { "3", "3" }, Strings(Call(Fn, "highest", Ints(3, 1, 3, 2))));
            Assert.Equal(new[] { "1", "1" }, Strings(Call(Fn, "lowest", Ints(3, 1, 1))));
            // Under the ASCII case-insensitive collation "B" and "b" compare equal and above "a",
            // so both are returned in input order.
            var caseBlind = new StringValue("http://www.w3.org/2005/xpath-functions/collation/html-ascii-case-insensitive");
            Assert.Equal(new[] { "B", "b" }, Strings(Call(Fn, "highest", Seq(new StringValue("a"), new StringValue("B"), new StringValue("b")), caseBlind)));
            // The key negates each item, so highest picks the smallest original: keys -3, -1, -2
            // give -1, which is item 1. The empty sequence fills the collation argument.
            var negate = new Lambda(1, a => new Int64Value(-((IntegerValue)a[0].head()).longValue()));
            Assert.Equal(new[] { "1" }, Strings(Call(Fn, "highest", Ints(3, 1, 2), EmptySequence.getInstance(), negate)));
            // An unknown collation URI raises FOCH0002; an integer and a string cannot be
            // compared, so they raise FORG0006.
            Assert.Equal("FOCH0002", Assert.Throws<XPathException>(() => Call(Fn, "highest", Ints(1), new StringValue("http://example.com/no-collation"))).getErrorCodeLocalPart());
            Assert.Equal("FORG0006", Assert.Throws<XPathException>(() => Call(Fn, "highest", Seq(new Int64Value(1), new StringValue("a")))).getErrorCodeLocalPart());
        }

        [Fact]
        public void DuplicateValuesGivesEachRepeatedValueOnce()
        {
            // 1 occurs three times and 2 twice, yet each is reported once; 3 occurs once and is
            // left out.
            Assert.Equal(new[] { "1", "2" }, Strings(Call(Fn, "duplicate-values", Ints(1, 2, 1, 3, 2, 1))));
            // Integer 1 and double 1.0 compare equal, so together they count as one repeated
            // value.
            Assert.Equal(new[] { "1" }, Strings(Call(Fn, "duplicate-values", Seq(new Int64Value(1), new DoubleValue(1.0)))));
            Assert.False(((BooleanValue)Call(Fn, "all-different", Ints(1, 2, 1))).getBooleanValue());
            Assert.True(((BooleanValue)Call(Fn, "all-equal", Ints(4, 4))).getBooleanValue());
        }

        [Fact]
        public void BuildUriAndDecodeFromUri()
        {
            // The URI parts go in as an ImmMap filled through initialPut, keyed by the component
            // names that build-uri reads.
            var parts = new ImmMap();
            parts.initialPut(new StringValue("scheme"), new StringValue("https"));
            parts.initialPut(new StringValue("host"), new StringValue("example.com"));
            parts.initialPut(new StringValue("port"), new StringValue("443"));
            parts.initialPut(new StringValue("path"), new StringValue("/docs"));
            var query = new ImmMap();
            query.initialPut(new StringValue("q"), new StringValue("x y"));
            parts.initialPut(new StringValue("query-parameters"), query);
            parts.initialPut(new StringValue("fragment"), new StringValue("top"));
            // Without options the explicit port 443 is kept, and the space in the query value is
            // written as %20.
            Assert.Equal("https://example.com:443/docs?q=x%20y#top", Call(Fn, "build-uri", parts).getStringValue());
            var options = new ImmMap();
            options.initialPut(new StringValue("omit-default-ports"), BooleanValue.TRUE);
            // With omit-default-ports true, :443 is dropped because it is the https default.
            Assert.Equal("https://example.com/docs?q=x%20y#top", Call(Fn, "build-uri", parts, options).getStringValue());

            // A plus sign and %20 both decode to a space, and %2f decodes to "/". The truncated
            // escape "%2" becomes U+FFFD instead of raising an error.
            Assert.Equal("a b c/", Call(Fn, "decode-from-uri", new StringValue("a%20b+c%2f")).getStringValue());
            Assert.Equal("x\uFFFD", Call(Fn, "decode-from-uri", new StringValue("x%2")).getStringValue());
        }

        [Fact]
        public void BuildUriTakesAnEmptySequenceOfPathSegments()
        {
            var parts = new ImmMap();
            parts.initialPut(new StringValue("scheme"), new StringValue("https"));
            parts.initialPut(new StringValue("host"), new StringValue("example.com"));
            // An empty path-segments sequence produces no path at all, not even a lone "/".
            parts.initialPut(new StringValue("path-segments"), EmptySequence.getInstance());
            Assert.Equal("https://example.com", Call(Fn, "build-uri", parts).getStringValue());
        }

        /// <summary>An untyped element with children, which the stand-in's Orphan cannot hold; every
        /// axis it is asked for is read as descendant-or-self, the one the uniform scan takes.</summary>
        private class Element : Orphan, NodeInfo
        {
            private readonly NodeInfo[] kids;
            /// <summary>
            /// Children are kept only in this array; nothing here gives them a parent.
            /// </summary>
            public Element(string name, params NodeInfo[] kids) : base(Config) { setNodeKind(Type.ELEMENT); setNodeName(new NoNamespaceName(name)); this.kids = kids; }
            /// <summary>
            /// Pre-order flattening: this element first, then each child, recursing into Element
            /// children and taking any other node, such as text, as a single entry.
            /// </summary>
            private IEnumerable<NodeInfo> Tree() => kids.SelectMany(k => k is Element e ? e.Tree() : new[] { k }).Prepend(this);
            SchemaType NodeInfo.getSchemaType() => Untyped.getInstance();
            bool NodeInfo.hasChildNodes() => kids.Length > 0;
            IEnumerable<NodeInfo> NodeInfo.children() => kids;
            IEnumerable<NodeInfo> NodeInfo.children(NodeTest test) => kids.Where(test.matches);
            /// <summary>
            /// The axis number is ignored; the whole subtree is filtered by the test and
            /// materialized into a list for the iterator.
            /// </summary>
            AxisIterator NodeInfo.iterateAxis(int axis, NodeTest test) => new NodeListIterator(Tree().Where(test.matches).ToList());
        }

        [Fact]
        public void XdmToJsonUniformScansEveryElementOfAName()
        {
            // A bare text node holding "x", used as the only child of the second a element.
            var text = new Orphan(Config);
            text.setNodeKind(Type.TEXT);
            text.setStringValue(new UnicodeString("x"));
            var uniform = new ImmMap();
            uniform.initialPut(new StringValue("uniform"), BooleanValue.TRUE);
            // With uniform set, each a is written as an object whose value is an array of its
            // children. The empty b elements become {"b":""} and the text child becomes "x".
            var list = new Element("a", new Element("b"), new Element("b"));
            Assert.Equal("[{\"a\":[{\"b\":\"\"},{\"b\":\"\"}]},{\"a\":[\"x\"]}]",
                Call(Fn, "xdm-to-json", Seq(list, new Element("a", text)), uniform).getStringValue());
            // Here both a elements hold element children, b in one and c in the other; each is
            // still scanned and written in the same array form.
            Assert.Equal("[{\"a\":[{\"b\":\"\"},{\"b\":\"\"}]},{\"a\":[{\"c\":\"\"},{\"c\":\"\"}]}]",
                Call(Fn, "xdm-to-json", Seq(list, new Element("a", new Element("c"), new Element("c"))), uniform).getStringValue());
        }

        [Fact]
        public void XdmToJsonWritesMapsArraysAndNumbers()
        {
            var map = new ImmMap();
            map.initialPut(new StringValue("a"), new Int64Value(1));
            map.initialPut(new StringValue("b"), new SimpleArrayItem(new GroundedValue[] { new StringValue("x/y"), BooleanValue.TRUE }));
            map.initialPut(new StringValue("c"), DoubleValue.NaN);
            // Entries come out in insertion order. The integer is written bare and the array as a
            // JSON array with true. NaN becomes the string "NaN", and "/" is left unescaped.
            Assert.Equal("{\"a\":1,\"b\":[\"x/y\",true],\"c\":\"NaN\"}", Call(Fn, "xdm-to-json", map).getStringValue());
            // An empty sequence serializes as JSON null.
            Assert.Equal("null", Call(Fn, "xdm-to-json", EmptySequence.getInstance()).getStringValue());
            var options = new ImmMap();
            options.initialPut(new StringValue("escape-solidus"), BooleanValue.TRUE);
            // A two-item sequence becomes a JSON array, and escape-solidus turns "/" into "\/".
            Assert.Equal("[\"x\\/y\",2]", Call(Fn, "xdm-to-json", Seq(new StringValue("x/y"), new Int64Value(2)), options).getStringValue());
        }
    }

    public class EXPathFileTests : IDisposable
    {
        private static readonly EXPathFileFunctionSet File = EXPathFileFunctionSet.getInstance();
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own fresh directory,
        /// which Dispose removes with its contents.
        /// </summary>
        private readonly string dir = Directory.CreateTempSubdirectory("saxoneej").FullName;

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public void WriteReadListAndDeleteInATempFolder()
        {
            var path = new StringValue(Path.Combine(dir, "note.txt"));
            // The non-ASCII é checks that text survives the write and read round trip unchanged.
            Call(File, "write-text", path, new StringValue("héllo"));
            Assert.Equal("héllo", Call(File, "read-text", path).getStringValue());
            Assert.True(((BooleanValue)Call(File, "exists", path)).getBooleanValue());
            // children returns full paths; note.txt is the only entry, so the one result equals
            // path.
            Assert.Equal(new[] { path.getStringValue() }, Strings(Call(File, "children", new StringValue(dir))));
            Call(File, "delete", path);
            Assert.False(((BooleanValue)Call(File, "exists", path)).getBooleanValue());
        }

        [Fact]
        public void MissingFilesAndFoldersGiveFileErrors()
        {
            var missing = new StringValue(Path.Combine(dir, "none.txt"));
            // Error codes differ by cause: not-found for a missing file, is-dir when read-text is
            // given a directory, and no-dir when the parent folder is missing.
            Assert.Equal("not-found", Assert.Throws<XPathException>(() => Call(File, "read-text", missing)).getErrorCodeLocalPart());
            Assert.Equal("is-dir", Assert.Throws<XPathException>(() => Call(File, "read-text", new StringValue(dir))).getErrorCodeLocalPart());
            var inMissingDir = new StringValue(Path.Combine(dir, "no", "x.txt"));
            Assert.Equal("no-dir", Assert.Throws<XPathException>(() => Call(File, "write-text", inMissingDir, new StringValue("x"))).getErrorCodeLocalPart());
        }

        [Fact]
        public void WriteBinaryAtOffsetZeroKeepsTheRestOfTheFile()
        {
            var path = Path.Combine(dir, "data.bin");
            System.IO.File.WriteAllBytes(path, new byte[] { 1, 2, 3, 4 });
            // Offset 0 overwrites just the first byte with 9; bytes 2, 3 and 4 remain, so the file
            // is not truncated.
            Call(File, "write-binary", new StringValue(path), new Base64BinaryValue(new byte[] { 9 }), new Int64Value(0));
            Assert.Equal(new byte[] { 9, 2, 3, 4 }, System.IO.File.ReadAllBytes(path));
        }
    }

    public class EXPathBinaryTests
    {
        private static readonly EXPathBinaryFunctionSet Bin = EXPathBinaryFunctionSet.getInstance();

        [Fact]
        public void HexAndDecodeString()
        {
            // Mixed-case hex "0aFF" parses to the bytes 0x0A and 0xFF.
            var v = (Base64BinaryValue)Call(Bin, "hex", new StringValue("0aFF"));
            Assert.Equal(new byte[] { 0x0A, 0xFF }, v.getBinaryValue());
            var text = new Base64BinaryValue(System.Text.Encoding.UTF8.GetBytes("héllo"));
            Assert.Equal("héllo", Call(Bin, "decode-string", text).getStringValue());
            // In UTF-8 "h" takes one byte and "é" two, so decoding from byte offset 3 yields
            // "llo".
            Assert.Equal("llo", Call(Bin, "decode-string", text, new StringValue("UTF-8"), new Int64Value(3)).getStringValue());
        }

        [Fact]
        public void AndCombinesBytesOfEqualLength()
        {
            var a = new Base64BinaryValue(new byte[] { 0x0F, 0x0F });
            var b = new Base64BinaryValue(new byte[] { 0xFF, 0x00 });
            // Bytes are ANDed pairwise: 0x0F & 0xFF = 0x0F and 0x0F & 0x00 = 0x00. Inputs of
            // unequal length raise differing-length-arguments instead.
            Assert.Equal(new byte[] { 0x0F, 0x00 }, ((Base64BinaryValue)Call(Bin, "and", a, b)).getBinaryValue());
            var e = Assert.Throws<XPathException>(() => Call(Bin, "and", a, new Base64BinaryValue(new byte[] { 1 })));
            Assert.Equal("differing-length-arguments", e.getErrorCodeLocalPart());
        }

        [Fact]
        public void FindFromAnOffsetAtTheEndFindsNothing()
        {
            var data = new Base64BinaryValue(new byte[] { 1, 2 });
            // Offset 2 equals the data length, so the search covers no bytes and returns an empty
            // sequence.
            Assert.Equal(0, Call(Bin, "find", data, new Int64Value(2), new Base64BinaryValue(new byte[] { 1 })).getLength());
        }
    }

    public class VendorFunctionTests
    {
        private static readonly VendorFunctionSetPE Saxon = VendorFunctionSetPE.getInstance();

        [Fact]
        public void OctetsAndUtf8()
        {
            // "h" gives the single octet 104, and "é" gives its two UTF-8 octets, 195 and 169.
            Assert.Equal(new[] { "104", "195", "169" }, Strings(Call(Saxon, "string-to-utf8", new StringValue("hé"))));
            // Octets 72 and 105 encode to the Base64 text SGk=, while 256 is out of octet range
            // and raises SXJX0001.
            Assert.Equal("SGk=", Call(Saxon, "octets-to-base64Binary", Ints(72, 105)).getStringValue());
            Assert.Equal("SXJX0001", Assert.Throws<XPathException>(() => Call(Saxon, "octets-to-base64Binary", Ints(256))).getErrorCodeLocalPart());
        }
    }

    public class IXSLFunctionTests
    {
        [Fact]
        public void ScheduleActionWithNoResourcesRunsTheActions()
        {
            // The actions are passed as a literal expression wrapped in ObjectValue. With delay 0
            // and no resources, the call returns that literal's value.
            var actions = new ObjectValue<Expression>(Literal.makeLiteral(new StringValue("done")));
            var result = Call(IXSLFunctionSet.getInstance(), "schedule-action", new Int64Value(0), EmptySequence.getInstance(), actions);
            Assert.Equal(new[] { "done" }, Strings(result));
        }
    }
}
