// Stand-in for the SaxonCS package's own namespace, which 001's DependencyInjection.cs imports
// with "using SaxonCS;". Nothing in it is called, so it holds only this internal marker.
namespace SaxonCS
{
    internal static class SaxonCSNamespace
    {
    }
}
