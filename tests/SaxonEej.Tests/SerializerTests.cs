/*
 * Tests attribute reordering by AttributeSorter and the decoding done by the Base64 and hex binary
 * emitters. The Sort helper wires an AttributeSorter to a Recorder, optionally sets the
 * attribute-order output property, and sends one start tag carrying the given attributes. It then
 * returns the names the Recorder saw, in the order received. Each emitter writes to a MemoryStream
 * and receives its text between startDocument and endDocument.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Saxon.Eej.serialize;
using Saxon.Ejava.util;
using Saxon.Ejavax.xml.transform.stream;
using Saxon.Hej.@event;
using Saxon.Hej.om;
using Saxon.Hej.s9api;
using Saxon.Hej.str;
using Saxon.Hej.type;
using Xunit;

namespace SaxonEej.Tests
{
    public class SerializerTests
    {
        /// <summary>The next step of the pipeline: keeps the attribute names of each start tag.</summary>
        private class Recorder : ProxyReceiver
        {
            /// <summary>
            /// Names are kept in Clark notation and accumulate across every start tag received.
            /// </summary>
            public readonly List<string> Names = new List<string>();
            /// <summary>
            /// The Recorder ends the pipeline: it has no next receiver, and its startElement only
            /// records names, never forwarding.
            /// </summary>
            public Recorder() : base(null) { }
            public override void startElement(NodeName elemName, SchemaType type, AttributeMap attributes, NamespaceMap namespaces, Location location, int properties)
                => Names.AddRange(attributes.asList().Select(a => a.getNodeName().getStructuredQName().getClarkName()));
        }

        private static List<string> Sort(string order, params string[] clarkNames)
        {
            var recorder = new Recorder();
            var sorter = new AttributeSorter(recorder);
            var props = new Properties();
            // With a null order the property stays unset, leaving the sorter's default ordering.
            if (order != null) props.setProperty("{http://saxon.sf.net/}attribute-order", order);
            // Properties must be set before startElement so the sorter knows the listed order when
            // the tag arrives.
            sorter.setOutputProperties(props);
            var atts = clarkNames.Select(n => { var q = StructuredQName.fromClarkName(n); return new AttributeInfo(new FingerprintedQName("", q.getNamespaceUri(), q.getLocalPart()), "v"); });
            sorter.startElement(new FingerprintedQName("", NamespaceUri.NULL, "e"), null, new AttributeMap(atts), new NamespaceMap(), null, 0);
            return recorder.Names;
        }

        [Fact]
        public void AttributeSorterPutsListedNamesFirstThenSortsByNamespaceAndName()
        {
            // The listed name "z" comes first. The rest follow no-namespace names before {urn:n},
            // then by local name: "a", "y", "{urn:n}b".
            Assert.Equal(new[] { "z", "a", "y", "{urn:n}b" }, Sort("z", "y", "{urn:n}b", "a", "z"));
            // With no order given, the names are simply sorted: "a", "y", "z".
            Assert.Equal(new[] { "a", "y", "z" }, Sort(null, "z", "y", "a"));
        }

        [Fact]
        public void BinaryEmittersDecodeTheTextTheyReceive()
        {
            var pipe = Engine.Config.makePipelineConfiguration();
            var stream = new MemoryStream();
            var b64 = new Base64BinaryEmitter(new StreamResult(stream), pipe);
            b64.startDocument(0);
            // The newline inside the Base64 text is skipped, and "SGVsbG8=" decodes to the bytes
            // of "Hello".
            b64.characters(new UnicodeString("SGVs\nbG8="), null, 0);
            b64.endDocument();
            Assert.Equal("Hello", System.Text.Encoding.ASCII.GetString(stream.ToArray()));

            stream = new MemoryStream();
            var hex = new HexBinaryEmitter(new StreamResult(stream), pipe);
            hex.startDocument(0);
            // The leading space and trailing newline are skipped, and "4869" decodes to the bytes
            // of "Hi".
            hex.characters(new UnicodeString(" 4869\n"), null, 0);
            hex.endDocument();
            Assert.Equal("Hi", System.Text.Encoding.ASCII.GetString(stream.ToArray()));
        }
    }
}
