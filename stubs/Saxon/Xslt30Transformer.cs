// Stand-in for Saxon.Api.Xslt30Transformer of the SaxonCS package: runs a compiled stylesheet
// over a source document with System.Xml.Xsl.XslCompiledTransform.
using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace Saxon.Api
{
    public class Xslt30Transformer
    {
        private readonly XslCompiledTransform _transform;

        internal Xslt30Transformer(XslCompiledTransform transform)
        {
            _transform = transform;
        }

        /// <summary>
        /// Transforms the XML read from source and writes the result to destination, with the
        /// output method, encoding and indenting the stylesheet's xsl:output asks for. The source
        /// stream is left open.
        /// </summary>
        public void Transform(Stream source, Serializer destination)
        {
            using (var reader = XmlReader.Create(source, new XmlReaderSettings { CloseInput = false }))
            using (var writer = destination.CreateWriter(_transform.OutputSettings))
            {
                _transform.Transform(reader, null, writer);
            }
        }
    }
}
