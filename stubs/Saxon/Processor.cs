// Stand-in for Saxon.Api.Processor of the SaxonCS package: the factory SaxonXsltService starts
// from. It makes compilers and serializers; the work itself is done by System.Xml.Xsl.
using System.IO;

namespace Saxon.Api
{
    public class Processor
    {
        public XsltCompiler NewXsltCompiler() => new XsltCompiler();

        /// <summary>A destination that writes the transform's output as text.</summary>
        public Serializer NewSerializer(TextWriter writer) => new Serializer(writer);

        /// <summary>A destination that writes the transform's output as bytes.</summary>
        public Serializer NewSerializer(Stream stream) => new Serializer(stream);
    }
}
