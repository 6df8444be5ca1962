/*
 * Gives the Saxon tests shared helpers. Call builds a built-in function by name and argument count
 * and runs it against the single static Configuration. The other helpers build sequences and read
 * results back as strings. Lambda lets a test pass a .NET delegate where a function item is
 * expected.
 */
using System;
using System.Linq;
using Saxon.Hej;
using Saxon.Hej.expr;
using Saxon.Hej.functions;
using Saxon.Hej.functions.registry;
using Saxon.Hej.om;
using Saxon.Hej.value;

namespace SaxonEej.Tests
{
    /// <summary>Takes functions from a function set by name and arity and calls them, as the engine does.</summary>
    internal static class Engine
    {
        public static readonly Configuration Config = new Configuration();

        public static GroundedValue Call(BuiltInFunctionSet set, string name, params Sequence[] args)
        {
            // Throws with name#arity when the set has no function of that arity.
            SystemFunction f = set.makeFunction(name, args.Length)
                ?? throw new ArgumentException(name + "#" + args.Length + " is not registered");
            // Each call gets a fresh static context and a fresh dynamic context, both built on
            // Config.
            f.setRetainedStaticContext(new RetainedStaticContext(Config));
            // materialize turns the result into a grounded value, so it can be read after the call
            // returns.
            return f.call(new XPathContext(Config), args).materialize();
        }

        public static string[] Strings(GroundedValue v) => v.asIterable().Select(i => i.getStringValue()).ToArray();

        public static Sequence Seq(params Item[] items) => new SequenceExtent.Of<Item>(items);

        public static Sequence Ints(params long[] values) => Seq(values.Select(v => (Item)new Int64Value(v)).ToArray());
    }

    /// <summary>A function item made from a .NET delegate, as an inline function would be.</summary>
    internal class Lambda : AbstractFunction
    {
        private readonly Func<Sequence[], Sequence> body;
        public Lambda(int arity, Func<Sequence[], Sequence> body) { Arity = arity; this.body = body; }
        private int Arity { get; }
        public override int getArity() => Arity;
        /// <summary>
        /// Returns null because the item has no name.
        /// </summary>
        public override StructuredQName getFunctionName() => null;
        public override Sequence call(XPathContext context, Sequence[] args) => body(args);
    }
}
