// Stand-in for the engine's pedigree maps (Saxon.Eej.xsltextn.pedigree), the focus-tracking and
// mapping iterators, the type checker and the array/map function libraries that SaxonEej's XSLT
// extension instructions use.
using System;
using System.Collections.Generic;
using Saxon.Eej.xsltextn.pedigree;
using Saxon.Hej.expr;
using Saxon.Hej.expr.parser;
using Saxon.Hej.functions;
using Saxon.Hej.functions.registry;
using Saxon.Hej.ma.map;
using Saxon.Hej.om;
using Saxon.Hej.type;
using Saxon.Hej.value;

namespace Saxon.Eej.xsltextn.pedigree
{
    public interface PedigreeValue
    {
        Pedigree getPedigree();
    }

    /// <summary>Where a value sits: its container, and its key or index there (null container at the root).</summary>
    public class Pedigree
    {
        private readonly PedigreeValue container;
        private readonly AtomicValue key;
        private readonly int index;
        public Pedigree(PedigreeValue container, AtomicValue key, int index) { this.container = container; this.key = key; this.index = index; }
        public PedigreeValue getContainer() => container;
        public AtomicValue getKey() => key;
        public int getIndex() => index;
    }

    /// <summary>A map that knows its pedigree; entries that are maps are given theirs when read.</summary>
    public class PedigreeMapItem : MapItem, PedigreeValue
    {
        private readonly MapItem map;
        private readonly Pedigree pedigree;
        public PedigreeMapItem(MapItem map, Pedigree pedigree) { this.map = map; this.pedigree = pedigree; }
        public Pedigree getPedigree() => pedigree;
        public override GroundedValue get(AtomicValue key)
        {
            var v = map.get(key);
            // Only entries that are maps get a pedigree; arrays come back plain, whereas Saxon
            // also wraps array entries (as PedigreeArrayItem).
            return v is MapItem m ? new PedigreeMapItem(m, new Pedigree(this, key, -1)) : v;
        }
        public override IEnumerable<Saxon.Hej.ma.map.KeyValuePair> keyValuePairs() => map.keyValuePairs();
        public override MapItem addEntry(AtomicValue key, GroundedValue value) => map.addEntry(key, value);
        public override int size() => map.size();
    }
}

namespace Saxon.Eej.functions.extfn
{
    public partial class WithPedigree
    {
        public static Item makeRootWithPedigree(Item item) => item is MapItem m ? new PedigreeMapItem(m, new Pedigree(null, null, -1)) : item;
    }
}

namespace Saxon.Hej.om
{
    /// <summary>An iterator that makes each item the context item in turn.</summary>
    public class FocusIterator : SequenceIterator
    {
        private readonly SequenceIterator @base;
        private readonly XPathContext context;
        private Item current;
        public FocusIterator(SequenceIterator @base, XPathContext context) { this.@base = @base; this.context = context; }
        public Item next()
        {
            current = @base.next();
            context?.setContextItem(current);
            return current;
        }
        public Item current_() => current;
        public void close() => @base.close();
    }

    public static partial class SequenceTool
    {
        public static FocusIterator focusTracker(SequenceIterator iter) => new FocusIterator(iter, null);
    }
}

namespace Saxon.Hej.expr
{
    public partial class XPathContext
    {
        public FocusIterator trackFocus(SequenceIterator iter) => new FocusIterator(iter, this);
    }
}

namespace Saxon.Hej.tree.iter
{
    public static class SingletonIterator
    {
        public static SequenceIterator makeIterator(Item item) => new ListIterator(item == null ? new Item[0] : new[] { item });
    }

    public class MappingIterator : SequenceIterator
    {
        private readonly SequenceIterator @base;
        private readonly Func<Item, SequenceIterator> action;
        private SequenceIterator results;
        private MappingIterator(SequenceIterator @base, Func<Item, SequenceIterator> action) { this.@base = @base; this.action = action; }
        public static SequenceIterator map(SequenceIterator @base, Func<Item, SequenceIterator> action) => new MappingIterator(@base, action);
        public Item next()
        {
            while (true)
            {
                if (results != null)
                {
                    var i = results.next();
                    if (i != null) return i;
                }
                var b = @base.next();
                if (b == null) return null;
                results = action(b);
            }
        }
        public void close() => @base.close();
    }
}

namespace Saxon.Hej.expr
{
    /// <summary>Checks expressions against required types; the stand-in checks nothing.</summary>
    public class TypeChecker
    {
        /// <summary>
        /// The supplied expression is returned unchanged whatever the required type; Saxon's
        /// TypeChecker may wrap it in conversions or run-time checks and raises a type error when
        /// it can never match.
        /// </summary>
        public Expression staticTypeCheck(Expression supplied, SequenceType req, Saxon.Ejava.util.function.Supplier<RoleDiagnostic> role, ExpressionVisitor visitor) => supplied;
    }
}

namespace Saxon.Hej.ma.arrays
{
    public class ArrayFunctionSet : BuiltInFunctionSet
    {
        private static readonly ArrayFunctionSet THE_INSTANCE = new ArrayFunctionSet();
        public static ArrayFunctionSet getInstance(int version) => THE_INSTANCE;
        private ArrayFunctionSet()
        {
            // Only array:build and array:of-members are registered, with plain SystemFunction
            // bodies; Saxon's set also registers array:get, array:size and the rest of the array
            // namespace.
            register("build", 1, e => e.populate(() => new ArrayBuild(), ArrayItemType.ANY_ARRAY_TYPE, ONE));
            register("of-members", 1, e => e.populate(() => new ArrayOfMembers(), ArrayItemType.ANY_ARRAY_TYPE, ONE));
        }
        public override NamespaceUri getNamespace() => NamespaceUri.ARRAY_FUNCTIONS;
        public override string getConventionalPrefix() => "array";
        private class ArrayBuild : SystemFunction { }
        private class ArrayOfMembers : SystemFunction { }
    }
}

namespace Saxon.Hej.ma.map
{
    public class MapFunctionSet : BuiltInFunctionSet
    {
        private static readonly MapFunctionSet THE_INSTANCE = new MapFunctionSet();
        public static MapFunctionSet getInstance(int version) => THE_INSTANCE;
        /// <summary>
        /// Only map:entry is registered here; Saxon's set also holds map:get, map:keys, map:merge
        /// and the other map functions.
        /// </summary>
        private MapFunctionSet() { register("entry", 2, e => e.populate(() => new MapEntry(), MapType.ANY_MAP_TYPE, ONE)); }
        public override NamespaceUri getNamespace() => NamespaceUri.MAP_FUNCTIONS;
        public override string getConventionalPrefix() => "map";
        private class MapEntry : SystemFunction { }
    }
}
