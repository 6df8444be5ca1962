/*
 * Builds one shared registry of built-in function signatures for XPath 4.0. The private
 * constructor runs init exactly once; init first imports every entry of the XPath 3.1 set and then
 * registers the names and arities added here. Each register call pairs a local name with an arity,
 * or a minimum and maximum arity, and a lambda that fills in the entry: a factory for the
 * implementing object, the result item type, a flag such as ONE, OPT or STAR, optional property
 * bits, and one arg call per parameter, numbered from zero. A few function types built at the top
 * of init, plus three more declared mid-way, describe the callback parameters of entries such as
 * every, highest, iterate-while and partition. Callers reach the set only through getInstance.
 */
using Saxon.Ejava.util.function;
using Saxon.Eej.functions.qt4;
using Saxon.Hej.functions;
using Saxon.Hej.functions.registry;
using Saxon.Hej.ma;
using Saxon.Hej.ma.arrays;
using Saxon.Hej.ma.map;
using Saxon.Hej.om;
using Saxon.Hej.pattern;
using Saxon.Hej.type;
using Saxon.Hej.value;
using Saxon.Impl.Helpers;

namespace Saxon.Eej.functions.registry
{
    /// <summary>
    /// Holds no per-call state of its own; everything it knows is placed in the inherited registry
    /// while the single instance is being built.
    /// </summary>
    public class XPath40FunctionSet : BuiltInFunctionSet
    {
        /// <summary>
        /// Created during type initialization, so init has finished all its registrations before
        /// getInstance can hand the object to anyone.
        /// </summary>
        private static readonly XPath40FunctionSet THE_INSTANCE = new XPath40FunctionSet();

        /// <summary>
        /// Returns the same instance on every call; no locking is needed because the static
        /// initializer has already run init.
        /// </summary>
        public static XPath40FunctionSet getInstance()
        {
            return THE_INSTANCE;
        }

        /// <summary>
        /// Private so that the only instance is the static one, which keeps the registry from being
        /// populated twice.
        /// </summary>
        private XPath40FunctionSet()
        {
            init();
        }

        /// <summary>
        /// Must run only once per instance, since each register call adds another entry and calling
        /// it again would register every name a second time.
        /// </summary>
        void init()
        {
            // Runs before any local registration, so the entries below are layered on top of the
            // imported XPath 3.1 set rather than being added before it.
            importFunctionSet(XPath31FunctionSet.getInstance());

            // Callback shape for one item in, one boolean out. It is shared by all, every, some,
            // index-where and the four items-before, items-after, items-starting-where and
            // items-ending-where entries.
            SpecificFunctionType predicate = new SpecificFunctionType(
                [SequenceType.SINGLE_ITEM],
                SequenceType.SINGLE_BOOLEAN);
            // Callback shape taking two items and returning one boolean. Only the three-argument
            // forms of contains-sequence, starts-with-sequence and ends-with-sequence use it, to
            // decide whether two items match.
            SpecificFunctionType compareFnType = new SpecificFunctionType(
                [SequenceType.SINGLE_ITEM, SequenceType.SINGLE_ITEM],
                SequenceType.SINGLE_BOOLEAN);
            // Key callback for the three-argument highest and lowest. It maps one item to any
            // number of atomic values, which are then compared in place of the item itself.
            SpecificFunctionType keyFunctionType = new SpecificFunctionType(
                [SequenceType.SINGLE_ITEM],
                SequenceType.ATOMIC_SEQUENCE);
            // Step function for transitive-closure: it takes exactly one node and returns any
            // number of nodes, so it can be applied repeatedly to each newly reached node.
            SpecificFunctionType navigator = new SpecificFunctionType(
                [SequenceType.SINGLE_NODE],
                SequenceType.NODE_SEQUENCE);
            
            // Callback shape for the fifth argument of replace. It takes exactly one untyped
            // atomic value, then zero or more such values, and returns at most one item.
            SpecificFunctionType replaceAction = new SpecificFunctionType(
                [BuiltInAtomicType.UNTYPED_ATOMIC.one(),
                BuiltInAtomicType.UNTYPED_ATOMIC.zeroOrMore()],
                SequenceType.OPTIONAL_ITEM);

            // all and every are registered with the same EveryFn factory and identical signatures,
            // so they behave alike. BooleanValue.TRUE is the value paired with an empty first
            // argument, consistent with a test over no items holding.
            register("all", 1, e => e.populate(() => new EveryFn(), BuiltInAtomicType.BOOLEAN, ONE, LATE)
                .arg(0, AnyItemType.getInstance(), STAR, BooleanValue.TRUE));

            // Two-argument form: the second parameter is a predicate callback, required exactly
            // once and with no value for an empty argument.
            register("all", 2, e => e.populate(() => new EveryFn(), BuiltInAtomicType.BOOLEAN, ONE, LATE)
                .arg(0, AnyItemType.getInstance(), STAR, BooleanValue.TRUE)
                .arg(1, predicate, ONE, null));
            // The one-argument form has its own implementation class, while the two-argument form
            // below goes through CollatingFunctionFree with an optional collation string as its
            // last parameter.
            register("all-equal", 1, e => e.populate(() => new AllEqual(), BuiltInAtomicType.BOOLEAN, ONE, 1056)
                .arg(0, BuiltInAtomicType.ANY_ATOMIC, STAR, EMPTY));
            // CollatingFunctionFree is the factory for most of the collation-taking forms in this
            // set, including all-different, compare, contains, distinct-values, index-of, max, min
            // and the substring functions.
            register("all-equal", 2, e => e.populate(() => new CollatingFunctionFree(), BuiltInAtomicType.BOOLEAN, ONE, 1032)
                .arg(0, BuiltInAtomicType.ANY_ATOMIC, STAR, EMPTY)
                .arg(1, BuiltInAtomicType.STRING, OPT, null));
            register("all-different", 1, e => e.populate(() => new AllDifferent(),
                    BuiltInAtomicType.BOOLEAN, ONE, 1056)
                .arg(0, BuiltInAtomicType.ANY_ATOMIC, STAR, EMPTY));
            register("all-different", 2, e => e.populate(() => new CollatingFunctionFree(),
                    BuiltInAtomicType.BOOLEAN, ONE, 1032)
                .arg(0, BuiltInAtomicType.ANY_ATOMIC, STAR, EMPTY)
                .arg(1, BuiltInAtomicType.STRING, OPT, null));
            // Both operands are single atomic values of any type, so neither may be empty, and the
            // result is always one boolean.
            register("atomic-equal", 2, e => e.populate(() => new AtomicEqual(),
                    BuiltInAtomicType.BOOLEAN, ONE)
                .arg(0, BuiltInAtomicType.ANY_ATOMIC, ONE, null)
                .arg(1, BuiltInAtomicType.ANY_ATOMIC, ONE, null));
            // Accepts one or two arguments: a record matching BuildURI.uriStructureRecord and,
            // optionally in arity, a map; the second parameter is still declared ONE.
            register("build-uri", 1, 2, e => e.populate(() => new BuildURI(),
                    BuiltInAtomicType.STRING, ONE, 66048)
                .arg(0, BuildURI.uriStructureRecord, ONE, null)
                .arg(1, MapType.ANY_MAP_TYPE, ONE, null));
            // Takes exactly one string and returns exactly one string.
            register("char", 1, e => e.populate(() => new CharFn(), BuiltInAtomicType.STRING, ONE)
                .arg(0, BuiltInAtomicType.STRING, ONE, null));
            // Input may be empty, and the result may hold any number of strings, including none.
            register("characters", 1, e => e.populate(() => new CharactersFn(), BuiltInAtomicType.STRING, STAR)
                .arg(0, BuiltInAtomicType.STRING, OPT, null));
            register("collation-key", 2, e => e.populate(() => new CollatingFunctionFree(),
                    BuiltInAtomicType.BASE64_BINARY, ONE, 32)
                .arg(0, BuiltInAtomicType.STRING, ONE, null)
                .arg(1, BuiltInAtomicType.STRING, OPT, null));
            // The result is an optional integer. Both strings are optional and paired with EMPTY,
            // and the third parameter is the collation.
            register("compare", 3, e => e.populate(() => new CollatingFunctionFree(),
                    BuiltInAtomicType.INTEGER, OPT, 8)
                .arg(0, BuiltInAtomicType.STRING, OPT, EMPTY)
                .arg(1, BuiltInAtomicType.STRING, OPT, EMPTY)
                .arg(2, BuiltInAtomicType.STRING, OPT, null));
            // concat is registered with a single parameter that takes any number of atomic values;
            // SEQV is passed as its property value.
            register("concat", 1, e => e.populate(() => new Concat(), BuiltInAtomicType.STRING, ONE, SEQV)
                .arg(0, BuiltInAtomicType.ANY_ATOMIC, STAR, null));
            register("contains", 3, e => e.populate(() => new CollatingFunctionFree(),
                    BuiltInAtomicType.BOOLEAN, ONE, 8)
                .arg(0, BuiltInAtomicType.STRING, OPT, null)
                .arg(1, BuiltInAtomicType.STRING, OPT, BooleanValue.TRUE)
                .arg(2, BuiltInAtomicType.STRING, OPT, null));
            // Two-argument form compares items without a callback; BooleanValue.TRUE is paired
            // with an empty second argument, so an empty sequence to look for is treated as found.
            register("contains-sequence", 2, e => e.populate(() => new SequenceMatching.ContainsSequence(),
                    BuiltInAtomicType.BOOLEAN, ONE)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, AnyItemType.getInstance(), STAR, BooleanValue.TRUE));
            register("contains-sequence", 3, e => e.populate(() => new SequenceMatching.ContainsSequence(),
                    BuiltInAtomicType.BOOLEAN, ONE)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, AnyItemType.getInstance(), STAR, BooleanValue.TRUE)
                .arg(2, compareFnType, ONE, null));
            register("contains-token", 3, e => e.populate(() => new CollatingFunctionFree(),
                    BuiltInAtomicType.BOOLEAN, ONE, 8)
                .arg(0, BuiltInAtomicType.STRING, STAR, null)
                .arg(1, BuiltInAtomicType.STRING, ONE, null)
                .arg(2, BuiltInAtomicType.STRING, OPT, null));
            // A minimum and a maximum arity of one register the same single form as a plain arity
            // of one would.
            register("decode-from-uri", 1, 1, e => e.populate(() => new DecodeFromURI(),
                    BuiltInAtomicType.STRING, ONE, 66048)
                .arg(0, BuiltInAtomicType.STRING, OPT, null));
            // Only the two-argument form is registered here; the collation is its optional second
            // parameter.
            register("distinct-values", 2, e => e.populate(() => new CollatingFunctionFree(),
                    BuiltInAtomicType.ANY_ATOMIC, STAR, 1032)
                .arg(0, BuiltInAtomicType.ANY_ATOMIC, STAR, EMPTY)
                .arg(1, BuiltInAtomicType.STRING, OPT, null));
            // Like all-equal, the one-argument form uses its own class while the collation form
            // uses CollatingFunctionFree.
            register("duplicate-values", 1, e => e.populate(() => new DuplicateValues(),
                    BuiltInAtomicType.ANY_ATOMIC, STAR, 1056)
                .arg(0, BuiltInAtomicType.ANY_ATOMIC, STAR, EMPTY));
            register("duplicate-values", 2, e => e.populate(() => new CollatingFunctionFree(),
                    BuiltInAtomicType.ANY_ATOMIC, STAR, 1032)
                .arg(0, BuiltInAtomicType.ANY_ATOMIC, STAR, EMPTY)
                .arg(1, BuiltInAtomicType.STRING, OPT, null));
            register("ends-with", 3, e => e.populate(() => new CollatingFunctionFree(),
                    BuiltInAtomicType.BOOLEAN, ONE, 8)
                .arg(0, BuiltInAtomicType.STRING, OPT, null)
                .arg(1, BuiltInAtomicType.STRING, OPT, BooleanValue.TRUE)
                .arg(2, BuiltInAtomicType.STRING, OPT, null));
            // Mirrors contains-sequence and starts-with-sequence, with the same defaults and the
            // same optional third comparison callback.
            register("ends-with-sequence", 2, e => e.populate(() => new SequenceMatching.EndsWithSequence(),
                    BuiltInAtomicType.BOOLEAN, ONE)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, AnyItemType.getInstance(), STAR, BooleanValue.TRUE));
            register("ends-with-sequence", 3, e => e.populate(() => new SequenceMatching.EndsWithSequence(),
                    BuiltInAtomicType.BOOLEAN, ONE)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, AnyItemType.getInstance(), STAR, BooleanValue.TRUE)
                .arg(2, compareFnType, ONE, null));
            // error is declared to return at most one item of Type.ITEM_TYPE, with the QName and
            // description both optional.
            register("error", 2, e => e.populate(() => new Hej.functions.Error(),
                    Type.ITEM_TYPE, OPT, LATE)
                .arg(0, BuiltInAtomicType.QNAME, OPT, null)
                .arg(1, BuiltInAtomicType.STRING, OPT, null));
            // The third parameter accepts any number of items of Type.ITEM_TYPE.
            register("error", 3, e => e.populate(() => new Hej.functions.Error(),
                    Type.ITEM_TYPE, OPT, LATE)
                .arg(0, BuiltInAtomicType.QNAME, OPT, null)
                .arg(1, BuiltInAtomicType.STRING, OPT, null)
                .arg(2, Type.ITEM_TYPE, STAR, null));
            // Same registration as all with arity one; see the note there.
            register("every", 1, e => e.populate(() => new EveryFn(), BuiltInAtomicType.BOOLEAN, ONE, LATE)
                .arg(0, AnyItemType.getInstance(), STAR, BooleanValue.TRUE));
            register("every", 2, e => e.populate(() => new EveryFn(), BuiltInAtomicType.BOOLEAN, ONE, LATE)
                .arg(0, AnyItemType.getInstance(), STAR, BooleanValue.TRUE)
                .arg(1, predicate, ONE, null));
            // The QName is optional and the result is an optional string.
            register("expanded-QName", 1, e => e.populate(() => new ExpandedQNameFn(),
                    BuiltInAtomicType.STRING, OPT)
                .arg(0, BuiltInAtomicType.QNAME, OPT, null));
            // Pairing EmptySequence with an empty argument makes foot of an empty sequence return
            // an empty sequence.
            register("foot", 1, e => e.populate(() => new FootFn(), AnyItemType.getInstance(), OPT)
                .arg(0, AnyItemType.getInstance(), STAR, EmptySequence.getInstance()));
            // highest and lowest share the HighestOrLowest factory across all three arities each,
            // so the same class serves both names.
            register("highest", 1, e => e.populate(() => new HighestOrLowest(),
                    AnyItemType.getInstance(), STAR, LATE)
                .arg(0, AnyItemType.getInstance(), STAR, null));
            register("highest", 2, e => e.populate(() => new HighestOrLowest(),
                    AnyItemType.getInstance(), STAR, LATE)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, BuiltInAtomicType.STRING, OPT, null));
            // The third argument is the key function `keyFunctionType`. Without it, items are compared as they
            // are, using the collation in the second argument when it is given.
            register("highest", 3, e => e.populate(() => new HighestOrLowest(),
                    AnyItemType.getInstance(), STAR, LATE)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, BuiltInAtomicType.STRING, OPT, null)
                .arg(2, keyFunctionType, ONE, null));
            // Passes 513 as its property value, the same value trace uses below.
            register("identity", 1, e => e.populate(() => new IdentityFn(),
                    AnyItemType.getInstance(), STAR, 513)
                .arg(0, AnyItemType.getInstance(), STAR, null));
            // Takes exactly one value to search for and an optional collation, and returns any
            // number of integer positions.
            register("index-of", 3, e => e.populate(() => new CollatingFunctionFree(),
                    BuiltInAtomicType.INTEGER, STAR, 8)
                .arg(0, BuiltInAtomicType.ANY_ATOMIC, STAR, EMPTY)
                .arg(1, BuiltInAtomicType.ANY_ATOMIC, ONE, null)
                .arg(2, BuiltInAtomicType.STRING, OPT, null));
            // The result is zero or more integers; the predicate is required.
            register("index-where", 2, e => e.populate(() => new IndexWhere(),
                    BuiltInAtomicType.INTEGER, STAR, LATE)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, predicate, ONE, null));
            // Accepts exactly one element node and returns exactly one map.
            register("in-scope-namespaces", 1, e => e.populate(() => new InScopeNamespacesFn(),
                    MapType.ANY_MAP_TYPE, ONE, LATE)
                .arg(0, NodeKindTest.ELEMENT, ONE, null));
            // Both the sequence and the separator accept any number of items.
            register("intersperse", 2, e => e.populate(() => new Intersperse(),
                    AnyItemType.getInstance(), STAR, LATE)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, AnyItemType.getInstance(), STAR, null));
            // Takes exactly one atomic value of any type, not only numbers.
            register("is-NaN", 1, e => e.populate(() => new IsNaN(), BuiltInAtomicType.BOOLEAN, ONE, LATE)
                .arg(0, BuiltInAtomicType.ANY_ATOMIC, ONE, null));
            // items-after and items-starting-where use the ItemsStarting classes, and items-before
            // and items-ending-where use the ItemsEnding ones; all four take the shared predicate.
            register("items-after", 2, e => e.populate(() => new ItemsStarting.ItemsAfter(),
                    AnyItemType.getInstance(), STAR, LATE)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, predicate, ONE, null));
            // Both parameters are paired with EmptySequence, so an empty input or an empty list of
            // positions yields an empty result.
            register("items-at", 2, e => e.populate(() => new ItemsAt(),
                    AnyItemType.getInstance(), STAR)
                .arg(0, AnyItemType.getInstance(), STAR, EmptySequence.getInstance())
                .arg(1, BuiltInAtomicType.INTEGER, STAR, EmptySequence.getInstance()));
            register("items-before", 2, e => e.populate(() => new ItemsEnding.ItemsBefore(),
                    AnyItemType.getInstance(), STAR, LATE)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, predicate, ONE, null));
            register("items-ending-where", 2, e => e.populate(() => new ItemsEnding.ItemsUntil(),
                    AnyItemType.getInstance(), STAR, LATE)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, predicate, ONE, null));
            register("items-starting-where", 2, e => e.populate(() => new ItemsStarting.ItemsFrom(),
                    AnyItemType.getInstance(), STAR, LATE)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, predicate, ONE, null));
            // Unlike predicate, this shape takes a whole sequence, so iterate-while can test the
            // current value however many items it holds.
            SpecificFunctionType valuePredicate = new SpecificFunctionType(
                [SequenceType.ANY_SEQUENCE],
                SequenceType.SINGLE_BOOLEAN);
            // Step callback for iterate-while: it maps a sequence to a new sequence that becomes
            // the next value.
            SpecificFunctionType valueAction = new SpecificFunctionType(
                [SequenceType.ANY_SEQUENCE],
                SequenceType.ANY_SEQUENCE);
            // Takes a start value, then the test callback, then the step callback, in that order.
            register("iterate-while", 3, e => e.populate(() => new IterateWhileFn(),
                    AnyItemType.getInstance(), STAR)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, valuePredicate, ONE, null)
                .arg(2, valueAction, ONE, null));

            // See highest; the same three arities are registered with the same factory.
            register("lowest", 1, e => e.populate(() => new HighestOrLowest(), AnyItemType.getInstance(), STAR, LATE)
                .arg(0, AnyItemType.getInstance(), STAR, null));
            register("lowest", 2, e => e.populate(() => new HighestOrLowest(),
                    AnyItemType.getInstance(), STAR, LATE)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, BuiltInAtomicType.STRING, OPT, null));
            register("lowest", 3, e => e.populate(() => new HighestOrLowest(),
                    AnyItemType.getInstance(), STAR, LATE)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, BuiltInAtomicType.STRING, OPT, null)
                .arg(2, keyFunctionType, ONE, null));
            // Three-argument form: input string (optional), pattern (required) and an optional
            // flags string.
            register("matches", 3, e => e.populate(() => new Matches(),
                    BuiltInAtomicType.BOOLEAN, ONE)
                .arg(0, BuiltInAtomicType.STRING, OPT, null)
                .arg(1, BuiltInAtomicType.STRING, ONE, null)
                .arg(2, BuiltInAtomicType.STRING, OPT, null));
            // max and min share the same property value and both return at most one atomic value.
            register("max", 2, e => e.populate(() => new CollatingFunctionFree(),
                    BuiltInAtomicType.ANY_ATOMIC, OPT, 33800)
                .arg(0, BuiltInAtomicType.ANY_ATOMIC, STAR, EMPTY)
                .arg(1, BuiltInAtomicType.STRING, OPT, null));
            register("min", 2, e => e.populate(() => new CollatingFunctionFree(),
                    BuiltInAtomicType.ANY_ATOMIC, OPT, 33800)
                .arg(0, BuiltInAtomicType.ANY_ATOMIC, STAR, EMPTY)
                .arg(1, BuiltInAtomicType.STRING, OPT, null));
            // Function type of two sequences to one sequence. It is the declared result type of
            // op, which returns a function item rather than a value.
            SpecificFunctionType operatorType = new SpecificFunctionType(
                [SequenceType.ANY_SEQUENCE, SequenceType.ANY_SEQUENCE],
                SequenceType.ANY_SEQUENCE);
            // Takes exactly one string naming the operator and returns exactly one function of
            // operatorType.
            register("op", 1, e => e.populate(() => new OpFn(), operatorType, ONE, LATE)
                .arg(0, BuiltInAtomicType.STRING, ONE, null));
            // parcel wraps any number of items in a single Parcel.TYPE item, and unparcel below
            // takes that one item back to a sequence.
            register("parcel", 1, e => e.populate(() => new ParcelFn(), Parcel.TYPE, ONE)
                .arg(0, AnyItemType.getInstance(), STAR, null));
            // Returns exactly one document node, built from exactly one string.
            register("parse-html", 1, e => e.populate(() => new ParseHtml(),
                    NodeKindTest.DOCUMENT, ONE, 66048)
                .arg(0, BuiltInAtomicType.STRING, ONE, null));
            register("parse-integer", 1, e => e.populate(() => new ParseInteger(),
                    BuiltInAtomicType.INTEGER, ONE)
                .arg(0, BuiltInAtomicType.STRING, ONE, null));
            // The second integer parameter is required in this form; the one-argument form above
            // omits it.
            register("parse-integer", 2, e => e.populate(() => new ParseInteger(),
                    BuiltInAtomicType.INTEGER, ONE)
                .arg(0, BuiltInAtomicType.STRING, ONE, null)
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null));
            // One or two arguments; the map in the second parameter is optional, and exactly one
            // map is returned.
            register("parse-uri", 1, 2, e=> e.populate(() => new ParseURI(),
                MapType.ANY_MAP_TYPE, ONE)
                .arg(0, BuiltInAtomicType.STRING, ONE, null)
                .arg(1, MapType.ANY_MAP_TYPE, OPT, null));
            // Partition callback: it receives the current group as a sequence and the next single
            // item, and returns one boolean.
            SpecificFunctionType partitionFunctionType = new SpecificFunctionType(
                [SequenceType.ANY_SEQUENCE, SequenceType.SINGLE_ITEM],
                SequenceType.SINGLE_BOOLEAN);
            // Returns zero or more arrays of single items. Both parameters carry the INS flag
            // combined with their cardinality.
            register("partition", 2, e => e.populate(() => new Partition(),
                    new ArrayItemType(SequenceType.SINGLE_ITEM), STAR)
                .arg(0, AnyItemType.getInstance(), STAR | INS, null)
                .arg(1, partitionFunctionType, ONE | INS, null));
            // Returns exactly one map from strings to sequences, taking exactly one atomic value.
            register("parts", 1, e => e.populate(() => new Parts(),
                new MapType(BuiltInAtomicType.STRING, SequenceType.ANY_SEQUENCE), ONE)
                .arg(0, BuiltInAtomicType.ANY_ATOMIC, ONE, null));
            
            register("parse-QName", 1, e => e.populate(() => new ParseQNameFn(),
                    BuiltInAtomicType.QNAME, ONE)
                .arg(0, BuiltInAtomicType.STRING, ONE, null));
            // The sequence parameter carries TRA along with STAR; positions may be any number of
            // integers.
            register("remove", 2, e => e.populate(() => new Hej.functions.Remove(),
                    Type.ITEM_TYPE, STAR, 257)
                .arg(0, Type.ITEM_TYPE, STAR|TRA, EMPTY)
                .arg(1, BuiltInAtomicType.INTEGER, STAR, null));

            // Uses the method group Replace.make40 as the factory instead of a lambda. Arities two
            // through five are covered, and an empty input is paired with the empty string.
            register("replace", 2, 5, e => e.populate(Replace.make40
                    , BuiltInAtomicType.STRING, ONE)
                .arg(0, BuiltInAtomicType.STRING, OPT, StringValue.EMPTY_STRING)
                .arg(1, BuiltInAtomicType.STRING, ONE, null)
                .arg(2, BuiltInAtomicType.STRING, OPT, null)
                .arg(3, BuiltInAtomicType.STRING, OPT, null)
                .arg(4, replaceAction, OPT, null));
            // The count must be exactly one non-negative integer, so a negative count does not
            // match the declared type.
            register("replicate", 2, e => e.populate(() => new Replicate(),
                    AnyItemType.getInstance(), STAR)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, BuiltInAtomicType.NON_NEGATIVE_INTEGER, ONE, null));
            // Uses the CARD0 property value; both the relative and base strings are optional.
            register("resolve-uri", 2, e => e.populate(() => new ResolveURI(),
                    BuiltInAtomicType.ANY_URI, OPT, CARD0)
                .arg(0, BuiltInAtomicType.STRING, OPT, null)
                .arg(1, BuiltInAtomicType.STRING, OPT, null));
            // One to three arguments: the number, an optional integer precision and an optional
            // string for the third parameter.
            register("round", 1, 3, e => e.populate(() => new Round(),
                    NumericType.getInstance(), OPT, 2)
                .arg(0, NumericType.getInstance(), OPT, EMPTY)
                .arg(1, BuiltInAtomicType.INTEGER, OPT, null)
                .arg(2, BuiltInAtomicType.STRING, OPT, null));
            // Only the two-argument form is registered here, with the same property value and
            // empty pairing as round.
            register("round-half-to-even", 2, e => e.populate(() => new RoundHalfToEven(),
                    NumericType.getInstance(), OPT, 2)
                .arg(0, NumericType.getInstance(), OPT, EMPTY)
                .arg(1, BuiltInAtomicType.INTEGER, OPT, null));
            // Any of the three integer parameters may be empty, and arities one through four are
            // all valid.
            register("slice", 1, 4, e => e.populate(() => new Slice(),
                    AnyItemType.getInstance(), STAR)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, BuiltInAtomicType.INTEGER, OPT, null)
                .arg(2, BuiltInAtomicType.INTEGER, OPT, null)
                .arg(3, BuiltInAtomicType.INTEGER, OPT, null));
            // some differs from every in pairing BooleanValue.FALSE with an empty first argument.
            register("some", 1, e => e.populate(() => new SomeFn(),
                    BuiltInAtomicType.BOOLEAN, ONE, LATE)
                .arg(0, AnyItemType.getInstance(), STAR, BooleanValue.FALSE));
            register("some", 2, e => e.populate(() => new SomeFn(),
                    BuiltInAtomicType.BOOLEAN, ONE, LATE)
                .arg(0, AnyItemType.getInstance(), STAR, BooleanValue.FALSE)
                .arg(1, predicate, ONE, null));
            
            register("starts-with", 3, e => e.populate(() => new CollatingFunctionFree(),
                    BuiltInAtomicType.BOOLEAN, ONE, 8)
                .arg(0, BuiltInAtomicType.STRING, OPT, null)
                .arg(1, BuiltInAtomicType.STRING, OPT, BooleanValue.TRUE)
                .arg(2, BuiltInAtomicType.STRING, OPT, null));
            // Same defaults as contains-sequence; the third form adds the two-item comparison
            // callback.
            register("starts-with-sequence", 2, e => e.populate(() => new SequenceMatching.StartsWithSequence(),
                    BuiltInAtomicType.BOOLEAN, ONE)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, AnyItemType.getInstance(), STAR, BooleanValue.TRUE));
            register("starts-with-sequence", 3, e => e.populate(() => new SequenceMatching.StartsWithSequence(),
                    BuiltInAtomicType.BOOLEAN, ONE)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, AnyItemType.getInstance(), STAR, BooleanValue.TRUE)
                .arg(2, compareFnType, ONE, null));
            // Start is required and length optional, both of any numeric type; the sequence
            // carries TRA as remove's does.
            register("subsequence", 3, e => e.populate(() => new Subsequence_3(),
                    Type.ITEM_TYPE, STAR, 257)
                .arg(0, Type.ITEM_TYPE, STAR|TRA, EMPTY)
                .arg(1, NumericType.getInstance(), ONE, null)
                .arg(2, NumericType.getInstance(), OPT, null));
            // substring-after and substring-before share the same three-string signature, the last
            // string being the collation.
            register("substring-after", 3, e => e.populate(() => new CollatingFunctionFree(),
                    BuiltInAtomicType.STRING, ONE, 8)
                .arg(0, BuiltInAtomicType.STRING, OPT, null)
                .arg(1, BuiltInAtomicType.STRING, OPT, null)
                .arg(2, BuiltInAtomicType.STRING, OPT, null));
            register("substring-before", 3, e => e.populate(() => new CollatingFunctionFree(),
                    BuiltInAtomicType.STRING, ONE, 8)
                .arg(0, BuiltInAtomicType.STRING, OPT, null)
                .arg(1, BuiltInAtomicType.STRING, OPT, null)
                .arg(2, BuiltInAtomicType.STRING, OPT, null));
            // The two-argument form uses RegexFunctionSansFlags, while the three-argument form
            // uses its own Tokenize_3 class.
            register("tokenize", 2, e => e.populate(() => new RegexFunctionSansFlags(),
                    BuiltInAtomicType.STRING, STAR)
                .arg(0, BuiltInAtomicType.STRING, OPT, EMPTY)
                .arg(1, BuiltInAtomicType.STRING, OPT, null));
            register("tokenize", 3, e => e.populate(() => new Tokenize_3(),
                    BuiltInAtomicType.STRING, STAR)
                .arg(0, BuiltInAtomicType.STRING, OPT, EMPTY)
                .arg(1, BuiltInAtomicType.STRING, OPT, null)
                .arg(2, BuiltInAtomicType.STRING, OPT, null));
            // The traced value carries TRA and may be any sequence; the label is optional.
            register("trace", 2, e => e.populate(() => new Trace(),
                    Type.ITEM_TYPE, STAR, 513)
                .arg(0, Type.ITEM_TYPE, STAR|TRA, null)
                .arg(1, BuiltInAtomicType.STRING, OPT, null));

            // Starts from at most one node; an empty start is paired with EmptySequence, so it
            // yields an empty result.
            register("transitive-closure", 2, e => e.populate(() => new TransitiveClosure(),
                    AnyNodeTest.getInstance(), STAR)
                .arg(0, AnyNodeTest.getInstance(), OPT, EmptySequence.getInstance())
                .arg(1, navigator, ONE, null));

            // Like foot, trunk of an empty sequence is paired with an empty sequence.
            register("trunk", 1, e => e.populate(() => new Trunk(),
                    AnyItemType.getInstance(), STAR)
                .arg(0, AnyItemType.getInstance(), STAR, EmptySequence.getInstance()));
            register("unparcel", 1, e => e.populate(() => new UnparcelFn(),
                    AnyItemType.getInstance(), STAR)
                .arg(0, Parcel.TYPE, ONE, null));
            // The three unparsed-text entries share the property value 520, with an optional
            // location and an optional encoding string.
            register("unparsed-text", 2, e => e.populate(() => new UnparsedText(),
                    BuiltInAtomicType.STRING, OPT, 520)
                .arg(0, BuiltInAtomicType.STRING, OPT, null)
                .arg(1, BuiltInAtomicType.STRING, OPT, null));
            // Pairs BooleanValue.FALSE with an empty first argument, so an absent location reports
            // false.
            register("unparsed-text-available", 2, e => e.populate(() => new UnparsedTextAvailable(),
                    BuiltInAtomicType.BOOLEAN, ONE, 520)
                .arg(0, BuiltInAtomicType.STRING, OPT, BooleanValue.FALSE)
                .arg(1, BuiltInAtomicType.STRING, OPT, null));
            register("unparsed-text-lines", 2, e => e.populate(() => new UnparsedTextLines(),
                    BuiltInAtomicType.STRING, STAR, 520)
                .arg(0, BuiltInAtomicType.STRING, OPT, null)
                .arg(1, BuiltInAtomicType.STRING, OPT, null));
            // Accepts any sequence and is declared to return any number of items.
            register("void", 1, e => e.populate(() => new VoidFn(),
                    AnyItemType.getInstance(), STAR)
                .arg(0, AnyItemType.getInstance(), STAR, null));

            // Returns exactly one string for any input sequence.
            register("xdm-to-json", 1, e => e.populate(() => new XdmToJsonFn(),
                    BuiltInAtomicType.STRING, ONE)
                .arg(0, AnyItemType.getInstance(), STAR, null));
            // Only this entry attaches option details, tying its map parameter to
            // XdmToJsonFn.OPTION_DETAILS; the maps taken by build-uri and parse-uri get none here.
            register("xdm-to-json", 2, e => e.populate(() => new XdmToJsonFn(),
                    BuiltInAtomicType.STRING, ONE)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, MapType.ANY_MAP_TYPE, ONE, null)
                .setOptionDetails(XdmToJsonFn.OPTION_DETAILS));
        }
    }
}
