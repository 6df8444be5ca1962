namespace Saxon.Eej.serialize
{
    // A HexBinaryEmitter converts input into binary data according to the XSD HexBinary encoding.
    // Leading and trailing whitespace is ignored.
    public class HexBinaryEmitter : BinaryEmitter
    {
        public HexBinaryEmitter(Ejavax.xml.transform.stream.StreamResult stream, Hej.@event.PipelineConfiguration pipe) : base(stream, pipe)
        {
            
        }

        protected internal override byte[] textNodeToBinary(Hej.str.UnicodeString chars)
        {
            // Only leading and trailing whitespace is trimmed before parsing as hex; whitespace
            // inside the text is kept.
            return new Hej.value.HexBinaryValue(Hej.value.Whitespace.trim(chars)).getBinaryValue();
        }
    }
}
