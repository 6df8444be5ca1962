/*
 * Builds one shared registry of IXSL extension functions. The constructor first imports the
 * functions of IXSLFunctionSet and then registers more entries, each keyed by local name and
 * arity. Each entry gives a result type, a result cardinality, property flags and its argument
 * types. Names resolve in the IXSL namespace, conventionally written with the ixsl prefix. Every
 * entry creates its implementation through a factory lambda: call uses IXSLFunctionSet.Call, eval
 * uses IXSLFunctionSet.Eval, and every other entry registered here uses IXSLFunctionSet.Stub.
 */
using System;
using Saxon.Eej.ee.extfn.js;
using Saxon.Hej.functions;
using Saxon.Hej.functions.registry;
using Saxon.Hej.ma.map;
using Saxon.Hej.om;
using Saxon.Hej.type;
using Saxon.Ejava.util.function;

using static Saxon.Hej.functions.registry.BuiltInFunctionSet;
using static Saxon.Hej.type.BuiltInAtomicType;


namespace Saxon.Eej.ee.extfn.js
{
    public class IXSL3FunctionSet : BuiltInFunctionSet
    {

        /// <summary>
        /// Created once during type initialization, and the constructor is private, so every caller
        /// of getInstance shares this one instance and the same registered entries.
        /// </summary>
        private static readonly IXSL3FunctionSet THE_INSTANCE = new IXSL3FunctionSet();

        public static IXSL3FunctionSet getInstance()
        {
            return THE_INSTANCE;
        }


        /// <summary>
        /// Private so that the only instance is THE_INSTANCE; all registration happens here, before
        /// that instance can be handed out.
        /// </summary>
        private IXSL3FunctionSet()
        {
            init();
        }

        private void init()
        {

            // Runs before the registrations below, so this set starts from the entries of
            // IXSLFunctionSet and then adds the ones registered in this method.
            importFunctionSet(IXSLFunctionSet.getInstance());

            // Each register call takes a local name, an arity and a lambda that fills in the
            // entry. The lambda supplies a factory for the implementation object, the result item
            // type, the result cardinality (ONE, OPT or STAR) and property flags joined with
            // bitwise OR. Every entry in this method carries SIDE and LATE. Each arg call then
            // gives an argument's position, type and cardinality.
            register("abort-controller", 0, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
            );

            // Same name as the entry above but arity 1, so it is a separate entry; its integer
            // argument is OPT, so an empty sequence is accepted as well as one integer.
            register("abort-controller", 1, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, INTEGER, OPT, null)
            );

            register("all", 1, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, AnyFunctionType.getInstance(), ONE, null)
            );

            register("all-settled", 1, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, AnyFunctionType.getInstance(), ONE, null)
            );

            register("any", 1, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, AnyFunctionType.getInstance(), ONE, null)
            );

            // Returns STAR, so the result may hold any number of items; apply, call, eval and get
            // are the entries here that return STAR, while set-property returns OPT and the rest
            // return exactly one item.
            register("apply", 3, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    STAR, (SIDE | LATE))
                .arg(0, AnyItemType.getInstance(), ONE, null)
                .arg(1, AnyFunctionType.getInstance(), ONE, null)
                .arg(2, MapType.ANY_MAP_TYPE, OPT, null)
            );

            // One of only two entries with its own implementation class; argument 1 must be
            // exactly one string, and the trailing map may be empty.
            register("call", 4, e => e.populate(
                    () => new IXSLFunctionSet.Call(),
                    AnyItemType.getInstance(),
                    STAR, (SIDE | LATE))
                .arg(0, AnyItemType.getInstance(), ONE, null)
                .arg(1, STRING, ONE, null)
                .arg(2, AnyFunctionType.getInstance(), ONE, null)
                .arg(3, MapType.ANY_MAP_TYPE, OPT, null)
            );

            register("catch", 2, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, AnyItemType.getInstance(), ONE, null)
                .arg(1, AnyFunctionType.getInstance(), ONE, null)
            );

            register("doc", 1, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, STRING, OPT, null)
            );

            // The two-argument form of doc keeps the optional string and adds an optional item of
            // any type; a one-argument call matches the entry above instead.
            register("doc", 2, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, STRING, OPT, null)
                .arg(1, AnyItemType.getInstance(), OPT, null)
            );

            // Returns a single boolean rather than an arbitrary item, as unparsed-text-fetched
            // does.
            register("doc-fetched", 1, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    BOOLEAN,
                    ONE, (SIDE | LATE))
                .arg(0, STRING, OPT, null)
            );

            // The second implementation with its own class; the string is required and the map may
            // be empty.
            register("eval", 2, e => e.populate(
                    () => new IXSLFunctionSet.Eval(),
                    AnyItemType.getInstance(),
                    STAR, (SIDE | LATE))
                .arg(0, STRING, ONE, null)
                .arg(1, MapType.ANY_MAP_TYPE, OPT, null)
            );

            register("finally", 2, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, AnyItemType.getInstance(), ONE, null)
                .arg(1, AnyFunctionType.getInstance(), ONE, null)
            );

            register("get", 3, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    STAR, (SIDE | LATE))
                .arg(0, AnyItemType.getInstance(), ONE, null)
                .arg(1, STRING, ONE, null)
                .arg(2, MapType.ANY_MAP_TYPE, OPT, null)
            );

            // Unlike most map arguments in this set, the map here is ONE, so an empty sequence
            // does not match this argument.
            register("http-request", 1, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, MapType.ANY_MAP_TYPE, ONE, null)
            );

            register("http-request", 2, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, MapType.ANY_MAP_TYPE, ONE, null)
                .arg(1, AnyItemType.getInstance(), OPT, null)
            );


            // json-doc is registered for arities 1, 2 and 3, each adding one optional trailing
            // argument; a call with two arguments matches the arity-2 entry.
            register("json-doc", 1, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, STRING, OPT, null)
            );

            register("json-doc", 2, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, STRING, OPT, null)
                .arg(1, MapType.ANY_MAP_TYPE, OPT, null)
            );

            register("json-doc", 3, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, STRING, OPT, null)
                .arg(1, MapType.ANY_MAP_TYPE, OPT, null)
                .arg(2, AnyItemType.getInstance(), OPT, null)
            );

            register("json-parse", 1, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, STRING, ONE, null)
            );

            register("json-parse", 2, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, STRING, ONE, null)
                .arg(1, MapType.ANY_MAP_TYPE, OPT, null)
            );

            register("new", 2, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, STRING, ONE, null)
                .arg(1, AnyFunctionType.getInstance(), ONE, null)
            );

            register("new", 3, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, STRING, ONE, null)
                .arg(1, AnyFunctionType.getInstance(), ONE, null)
                .arg(2, MapType.ANY_MAP_TYPE, OPT, null)
            );

            register("race", 1, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, AnyFunctionType.getInstance(), ONE, null)
            );

            // The only argument registered here with STAR cardinality, so it accepts an empty
            // sequence or several items.
            register("resolve", 1, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, AnyItemType.getInstance(), STAR, null)
            );

            // The only entry flagged FOCUS as well as SIDE and LATE, and the only one returning
            // OPT. Its four arguments are a required string, an optional item, a required item and
            // a required boolean.
            register("set-property", 4, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    OPT, (FOCUS | SIDE | LATE))
                .arg(0, STRING, ONE, null)
                .arg(1, AnyItemType.getInstance(), OPT, null)
                .arg(2, AnyItemType.getInstance(), ONE, null)
                .arg(3, BOOLEAN, ONE, null)
            );

            // The integer argument is ONE, so an empty sequence does not match it.
            register("sleep", 1, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, INTEGER, ONE, null)
            );

            register("then", 2, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, AnyItemType.getInstance(), ONE, null)
                .arg(1, AnyFunctionType.getInstance(), ONE, null)
            );

            // unparsed-text follows the same pattern as doc and json-doc: arities 1 to 3, each
            // adding an optional trailing argument.
            register("unparsed-text", 1, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, STRING, OPT, null)
            );

            register("unparsed-text", 2, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, STRING, OPT, null)
                .arg(1, STRING, OPT, null)
            );

            register("unparsed-text", 3, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    AnyItemType.getInstance(),
                    ONE, (SIDE | LATE))
                .arg(0, STRING, OPT, null)
                .arg(1, STRING, OPT, null)
                .arg(2, AnyItemType.getInstance(), OPT, null)
            );

            register("unparsed-text-fetched", 1, e => e.populate(
                    () => new IXSLFunctionSet.Stub(),
                    BOOLEAN,
                    ONE, (SIDE | LATE))
                .arg(0, STRING, OPT, null)
            );


        }

        /// <summary>
        /// Function names registered above are looked up in this namespace, so they are found only
        /// under the IXSL namespace URI.
        /// </summary>
        public override NamespaceUri getNamespace()
        {
            return NamespaceUri.IXSL;
        }

        /// <summary>
        /// Only the conventional prefix; calls still match by namespace URI, whatever prefix a
        /// stylesheet binds to it.
        /// </summary>
        public override String getConventionalPrefix()
        {
            return "ixsl";
        }

    }

}
