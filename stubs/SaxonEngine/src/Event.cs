// Stand-in for the engine's push pipeline (Saxon.Hej.event Receiver/ProxyReceiver, attribute and
// node names, Saxon.Ejavax.xml.transform results, the serializer factory and properties). The
// serializer is the plainest form: items go to the output stream as their string values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Saxon.Ejavax.xml.transform;
using Saxon.Ejavax.xml.transform.stream;
using Saxon.Hej.@event;
using Saxon.Hej.om;
using Saxon.Hej.s9api;
using Saxon.Hej.str;
using Saxon.Hej.type;

namespace Saxon.Hej.om
{
    public class AttributeInfo
    {
        private readonly NodeName name;
        private readonly string value;
        public AttributeInfo(NodeName name, string value) { this.name = name; this.value = value; }
        public NodeName getNodeName() => name;
        public string getValue() => value;
    }

    public partial class AttributeMap
    {
        public AttributeMap(IEnumerable<AttributeInfo> attributes) { list.AddRange(attributes); }
        public List<AttributeInfo> asList() => new List<AttributeInfo>(list);
    }

    public static partial class SequenceTool
    {
        public static AttributeMap attributeMapFromList(List<AttributeInfo> list) => new AttributeMap(list);
    }

    /// <summary>A node name that compares by namespace URI and local part.</summary>
    public class FingerprintedQName : NodeName, IEquatable<FingerprintedQName>
    {
        private readonly StructuredQName qName;
        public FingerprintedQName(string prefix, NamespaceUri uri, string localName) { qName = new StructuredQName(prefix, uri, localName); }
        public override StructuredQName getStructuredQName() => qName;
        public bool Equals(FingerprintedQName other) => other is not null && qName.Equals(other.qName);
        public override bool Equals(object obj) => obj is FingerprintedQName f && Equals(f);
        public override int GetHashCode() => qName.GetHashCode();
        public override string ToString() => qName.getDisplayName();
    }

    public abstract partial class NodeName
    {
        public NamespaceUri getNamespaceUri() => getStructuredQName().getNamespaceUri();
        public string getLocalPart() => getStructuredQName().getLocalPart();
        public string getDisplayName() => getStructuredQName().getDisplayName();
        public bool hasURI(NamespaceUri uri) => getNamespaceUri().Equals(uri);
    }
}

namespace Saxon.Hej.s9api
{
    public interface Location
    {
        string getSystemId() => null;
        int getLineNumber() => -1;
        int getColumnNumber() => -1;
    }
}

namespace Saxon.Ejavax.xml.transform
{
    public interface Result
    {
        string getSystemId();
    }
}

namespace Saxon.Ejavax.xml.transform.stream
{
    public class StreamResult : Result
    {
        private readonly Stream stream;
        private readonly string systemId;
        public StreamResult(Stream stream) { this.stream = stream; }
        public StreamResult(Stream stream, string systemId) { this.stream = stream; this.systemId = systemId; }
        public Stream getOutputStream() => stream;
        public string getSystemId() => systemId;
    }
}

namespace Saxon.Hej.@event
{
    /// <summary>Receives a document or a sequence as a stream of events.</summary>
    public interface Receiver
    {
        PipelineConfiguration getPipelineConfiguration();
        void open();
        void startDocument(int properties);
        void endDocument();
        void startElement(NodeName elemName, SchemaType type, AttributeMap attributes, NamespaceMap namespaces, Location location, int properties);
        void endElement();
        void characters(UnicodeString chars, Location location, int properties);
        void append(Item item);
        void close();
        bool usesTypeAnnotations() => false;
    }

    /// <summary>Passes every event on to the next receiver.</summary>
    public class ProxyReceiver : Receiver
    {
        protected Receiver nextReceiver;
        public ProxyReceiver(Receiver next) { nextReceiver = next; }
        public virtual PipelineConfiguration getPipelineConfiguration() => nextReceiver.getPipelineConfiguration();
        public virtual void open() => nextReceiver.open();
        public virtual void startDocument(int properties) => nextReceiver.startDocument(properties);
        public virtual void endDocument() => nextReceiver.endDocument();
        public virtual void startElement(NodeName elemName, SchemaType type, AttributeMap attributes, NamespaceMap namespaces, Location location, int properties)
            => nextReceiver.startElement(elemName, type, attributes, namespaces, location, properties);
        public virtual void endElement() => nextReceiver.endElement();
        public virtual void characters(UnicodeString chars, Location location, int properties) => nextReceiver.characters(chars, location, properties);
        public virtual void append(Item item) => nextReceiver.append(item);
        public virtual void close() => nextReceiver.close();
    }

    /// <summary>The plain serializer: writes each item's string value, and text, to a stream.</summary>
    public class StreamWriterReceiver : Receiver
    {
        private readonly PipelineConfiguration pipe;
        private readonly TextWriter writer;
        public StreamWriterReceiver(StreamResult result, PipelineConfiguration pipe)
        {
            this.pipe = pipe;
            writer = new StreamWriter(result.getOutputStream(), new System.Text.UTF8Encoding(false), 4096, true);
        }
        public PipelineConfiguration getPipelineConfiguration() => pipe;
        public void open() { }
        public void startDocument(int properties) { }
        public void endDocument() => writer.Flush();
        /// <summary>
        /// Element start and end events write nothing, so no tags or attributes reach the stream,
        /// unlike the engine's XML serializer, which writes them.
        /// </summary>
        public void startElement(NodeName elemName, SchemaType type, AttributeMap attributes, NamespaceMap namespaces, Location location, int properties) { }
        public void endElement() { }
        public void characters(UnicodeString chars, Location location, int properties) => writer.Write(chars.ToString());
        public void append(Item item) => writer.Write(item.getStringValue());
        public void close() => writer.Flush();
    }
}

namespace Saxon.Hej.serialize
{
    public class SerializationProperties
    {
        private readonly Saxon.Ejava.util.Properties properties;
        public SerializationProperties() : this(new Saxon.Ejava.util.Properties()) { }
        public SerializationProperties(Saxon.Ejava.util.Properties properties) { this.properties = properties; }
        public string getProperty(string name) => properties.getProperty(name);
    }

    /// <summary>Reads serialization parameters; the stand-in keeps the defaults.</summary>
    public class SerializationParamsHandler
    {
        private readonly SerializationProperties properties = new SerializationProperties();
        /// <summary>
        /// The node is ignored, so the defaults always stay; the engine reads the serialization
        /// parameters from it.
        /// </summary>
        public void setSerializationParams(NodeInfo node) { }
        public SerializationProperties getSerializationProperties() => properties;
    }
}

namespace Saxon.Hej.lib
{
    using Saxon.Hej.serialize;

    public class SerializerFactory
    {
        /// <summary>
        /// The properties are ignored, so the output method never changes what is written; the
        /// engine chooses the emitter from it.
        /// </summary>
        public Receiver getReceiver(Result result, SerializationProperties properties, PipelineConfiguration pipe)
            => new StreamWriterReceiver((StreamResult)result, pipe);
    }
}

namespace Saxon.Eej.serialize
{
    /// <summary>Collects the text of a document, turns it into bytes and writes them to the stream.</summary>
    public abstract class BinaryEmitter : Receiver
    {
        private readonly StreamResult result;
        private readonly PipelineConfiguration pipe;
        private readonly Saxon.Hej.str.UnicodeBuilder buffer = new Saxon.Hej.str.UnicodeBuilder();

        protected BinaryEmitter(StreamResult result, PipelineConfiguration pipe) { this.result = result; this.pipe = pipe; }

        protected internal abstract byte[] textNodeToBinary(UnicodeString chars);

        public PipelineConfiguration getPipelineConfiguration() => pipe;
        public void open() { }
        public void startDocument(int properties) { }
        public void startElement(NodeName elemName, SchemaType type, AttributeMap attributes, NamespaceMap namespaces, Location location, int properties) { }
        public void endElement() { }
        public void characters(UnicodeString chars, Location location, int properties) => buffer.append(chars);
        public void append(Item item) => buffer.append(item.getStringValue());
        public void endDocument()
        {
            byte[] bytes = textNodeToBinary(buffer.toUnicodeString());
            result.getOutputStream().Write(bytes, 0, bytes.Length);
            result.getOutputStream().Flush();
        }
        public void close() { }
    }
}
