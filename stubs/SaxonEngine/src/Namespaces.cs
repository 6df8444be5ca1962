// Stand-in markers for three engine namespaces that SaxonEej's files import (Saxon.Ejava.time in
// EnterpriseConfiguration, Saxon.Hej.xml in StyleNodeFactoryEE, Saxon.Hej.resource in
// EXPathBinaryFunctionSet) but take no type from: a namespace exists only through a type in it.

namespace Saxon.Ejava.time
{
    /// <summary>Marks the namespace that EnterpriseConfiguration imports.</summary>
    internal static class NamespaceMarker { }
}

namespace Saxon.Hej.xml
{
    /// <summary>Marks the namespace that StyleNodeFactoryEE imports.</summary>
    internal static class NamespaceMarker { }
}

namespace Saxon.Hej.resource
{
    /// <summary>Marks the namespace that EXPathBinaryFunctionSet imports.</summary>
    internal static class NamespaceMarker { }
}
