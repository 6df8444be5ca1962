// Stand-in for Saxon.Api.Serializer of the SaxonCS package: the destination of a transform, a
// text writer or a stream, which is left open after the transform.
using System.IO;
using System.Text;
using System.Xml;

namespace Saxon.Api
{
    public class Serializer
    {
        private readonly TextWriter _textWriter;
        private readonly Stream _stream;

        internal Serializer(TextWriter writer)
        {
            _textWriter = writer;
        }

        internal Serializer(Stream stream)
        {
            _stream = stream;
        }

        internal XmlWriter CreateWriter(XmlWriterSettings outputSettings)
        {
            var settings = outputSettings.Clone();
            settings.CloseOutput = false;
            // Bytes are written without a byte order mark.
            if (settings.Encoding is UTF8Encoding)
            {
                settings.Encoding = new UTF8Encoding(false);
            }
            return _textWriter != null ? XmlWriter.Create(_textWriter, settings) : XmlWriter.Create(_stream, settings);
        }
    }
}
