/*
 * Decodes each text node from base64 into raw bytes for the inherited binary emitter.
 */
using Saxon.Ejavax.xml.transform.stream;
using Saxon.Hej.@event;
using Saxon.Hej.str;
using Saxon.Hej.value;
namespace Saxon.Eej.serialize {

    public class Base64BinaryEmitter : BinaryEmitter {
        public Base64BinaryEmitter(StreamResult stream, PipelineConfiguration pipe) : base(stream, pipe) {
		}

    /// <summary>
    /// Whitespace is normalized before decoding, so line breaks or padding in the text get
    /// collapsed first.
    /// </summary>
    protected internal override byte[] textNodeToBinary(UnicodeString chars) {
        return new Base64BinaryValue(Whitespace.normalizeWhitespace(chars)).getBinaryValue();
    }

}

}
