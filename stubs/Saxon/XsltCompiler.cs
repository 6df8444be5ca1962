// Stand-in for Saxon.Api.XsltCompiler and XsltExecutable of the SaxonCS package: compiles a
// stylesheet with System.Xml.Xsl.XslCompiledTransform, so stylesheets are XSLT 1.0.
using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace Saxon.Api
{
    public class XsltCompiler
    {
        internal XsltCompiler()
        {
        }

        /// <summary>
        /// Reads and compiles the stylesheet, then closes the stream. A stylesheet that doesn't
        /// parse or compile throws (XmlException or XsltException).
        /// </summary>
        public XsltExecutable Compile(Stream stylesheet)
        {
            var transform = new XslCompiledTransform();
            using (var reader = XmlReader.Create(stylesheet, new XmlReaderSettings { CloseInput = true }))
            {
                transform.Load(reader, XsltSettings.Default, null);
            }
            return new XsltExecutable(transform);
        }
    }

    public class XsltExecutable
    {
        private readonly XslCompiledTransform _transform;

        internal XsltExecutable(XslCompiledTransform transform)
        {
            _transform = transform;
        }

        public Xslt30Transformer Load30() => new Xslt30Transformer(_transform);
    }
}
