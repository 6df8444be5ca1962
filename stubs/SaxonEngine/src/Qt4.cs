// Stand-in for the XPath 4.0 functions that XPath40FunctionSet registers but SaxonEej does not hold
// (Saxon.Eej.functions.qt4 and the engine's Saxon.Hej.functions): registered only, their
// calls answer with the plain SystemFunction body. Saxon.Impl.Helpers.ParseHtml likewise.
using Saxon.Hej.functions;

namespace Saxon.Eej.functions.qt4
{
    /// <summary>
    /// Empty bodies here, unlike Saxon, where each of these classes implements its function's call.
    /// </summary>
    public class AtomicEqual : SystemFunction { }
    public class Intersperse : SystemFunction { }
    public class IsNaN : SystemFunction { }
    public class ItemsAt : SystemFunction { }
    public class ItemsEnding { public class ItemsBefore : SystemFunction { } public class ItemsUntil : SystemFunction { } }
    public class ItemsStarting { public class ItemsAfter : SystemFunction { } public class ItemsFrom : SystemFunction { } }
    public class IterateWhileFn : SystemFunction { }
    public class OpFn : SystemFunction { }
    public class ParcelFn : SystemFunction { }
    public class ParseQNameFn : SystemFunction { }
    public class ParseURI : SystemFunction { }
    public class Partition : SystemFunction { }
    public partial class Parts : SystemFunction { }
    public class Replicate : SystemFunction { }
    public class SequenceMatching
    {
        public class ContainsSequence : SystemFunction { }
        public class StartsWithSequence : SystemFunction { }
        public class EndsWithSequence : SystemFunction { }
    }
    public class Slice : SystemFunction { }
    public class SomeFn : SystemFunction { }
    public class TransitiveClosure : SystemFunction { }
    public class Trunk : SystemFunction { }
    public class UnparcelFn : SystemFunction { }
    public class VoidFn : SystemFunction { }
}

namespace Saxon.Impl.Helpers
{
    public class ParseHtml : SystemFunction { }
}
