/*
 * Builds a table of extension functions in the vendor namespace and supplies the code for many of
 * them as nested SystemFunction subclasses. A single shared instance is created when the type is
 * initialized, and its constructor runs init. init first imports the entries of
 * VendorFunctionSetHE, then registers each further name and arity with a factory for its
 * implementation object, a result type and the argument types. At run time each nested class gets
 * the dynamic context and its evaluated argument sequences in call and returns a sequence. The
 * binary and octet functions share private static helpers that resolve encoding names, decode
 * bytes, check decoded characters against the configuration, and turn integer sequences into byte
 * arrays.
 */
namespace Saxon.Eej.functions.extfn;

using System.Collections.Generic;
using System.IO;
using System.Text;

using Saxon.Hej;
using Saxon.Hej.expr;
using Saxon.Hej.expr.instruct;
using Saxon.Hej.expr.number;
using Saxon.Hej.functions;
using Saxon.Hej.functions.registry;
using Saxon.Hej.ma.map;
using Saxon.Hej.om;
using Saxon.Hej.pattern;
using Saxon.Hej.serialize.charcode;
using Saxon.Hej.str;
using Saxon.Hej.trans;
using Saxon.Hej.tree.iter;
using Saxon.Hej.tree.tiny;
using Saxon.Hej.tree.util;
using Saxon.Hej.type;
using Saxon.Hej.value;
using Saxon.Hej.z;

using Saxon.Impl.DataModel;
using Saxon.Impl.Helpers;

    /// <summary>
    /// Extends BuiltInFunctionSet, so lookup is keyed by local name and arity. That is why names
    /// such as column-number, highest, parse and query appear several times, once per arity.
    /// getNamespace and getConventionalPrefix below give the namespace and prefix under which the
    /// entries registered here are exposed.
    /// </summary>
    public class VendorFunctionSetPE : BuiltInFunctionSet
    {

        ///
        /// <summary>
        /// The singleton instance of this class
        /// </summary>
        /// 
        private static readonly VendorFunctionSetPE INSTANCE = new VendorFunctionSetPE();

        /// <summary>
        /// Returns the instance built during type initialization. The public constructor can still
        /// create separate instances, and each of those runs init again with its own import and
        /// registrations.
        /// </summary>
        public static VendorFunctionSetPE getInstance()
        {
            return INSTANCE;
        }

        /// <summary>
        /// Registration is done eagerly here, so an instance has every entry in place before any
        /// lookup is made on it.
        /// </summary>
        public VendorFunctionSetPE()
        {
            init();
        }

        /// <summary>
        /// Initialize the function signatures
        /// </summary>
        ///

        private void init()
        {
            // The import runs before any local registration, so this set offers everything the
            // imported set has plus the entries added below.
            importFunctionSet(VendorFunctionSetHE.getInstance());    // includes all EXSLT functions

            // A function type that takes exactly one item and returns zero or one atomic value. It
            // is used only as the second argument of the two-argument highest and lowest.
            SpecificFunctionType orderKey = new SpecificFunctionType(
                [SequenceType.SINGLE_ITEM], SequenceType.OPTIONAL_ATOMIC);

            // Each registration follows the same fluent pattern. populate takes a factory lambda
            // that creates a new implementation object, the result item type, the result
            // cardinality (OPT, ONE or STAR) and a properties value (0, LATE, FOCUS, CTRL or a
            // numeric literal). Each arg call gives the position, item type and cardinality, plus
            // a fourth operand that is null, EMPTY or a constant. Here the first argument is
            // optional, and AdjustToCivilTime returns empty when it is empty.
            register("adjust-to-civil-time", 2, e => e
                .populate(() => new AdjustToCivilTime(), BuiltInAtomicType.DATE_TIME, OPT, LATE)
                .arg(0, BuiltInAtomicType.DATE_TIME, OPT, null)
                .arg(1, BuiltInAtomicType.STRING, ONE, null));

            // The result type is the record test analyzeUriResult, built from the parallel key and
            // type lists further down. The compiler therefore sees a precise field-by-field type
            // instead of an arbitrary map.
            register("analyze-uri", 1, e => e
                .populate(() => new AnalyzeUri(), VendorFunctionSetPE.analyzeUriResult, ONE, 0)
                .arg(0, BuiltInAtomicType.STRING, ONE, null));

            // Accepts any sequence and returns a single Parcel. The implementation is ParcelFn
            // from the qt4 package rather than a class in this file.
            register("array-member", 1, e => e
                .populate(() => new Saxon.Eej.functions.qt4.ParcelFn(), Saxon.Hej.ma.Parcel.TYPE, ONE, 0)
                .arg(0, AnyItemType.getInstance(), STAR, null));

            // Declared as a sequence of integers. Base64BinaryToOctets produces one unsigned-byte
            // value per byte, and an empty binary gives an empty sequence.
            register("base64Binary-to-octets", 1, e => e
                .populate(() => new Base64BinaryToOctets(), BuiltInAtomicType.INTEGER, STAR, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, ONE, null));

            // The binary argument is optional and the encoding name is required.
            // Base64BinaryToString returns empty for an empty binary before it looks at the
            // encoding.
            register("base64Binary-to-string", 2, e => e
                .populate(() => new Base64BinaryToString(), BuiltInAtomicType.STRING, OPT, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, OPT, EMPTY)
                .arg(1, BuiltInAtomicType.STRING, ONE, null));

            register("characters", 1, e => e
                .populate(() => new CharactersFn(), BuiltInAtomicType.STRING, STAR, 0)
                .arg(0, BuiltInAtomicType.STRING, ONE, null));

            // The zero-argument form is handled by the generic ContextItemAccessorFunction.
            // ColumnNumber serves only the one-argument form, whose empty argument gives an empty
            // result.
            register("column-number", 0, e => e
                .populate(() => new Saxon.Hej.functions.ContextItemAccessorFunction(), BuiltInAtomicType.INTEGER, ONE, 516));

            register("column-number", 1, e => e
                .populate(() => new ColumnNumber(), BuiltInAtomicType.INTEGER, OPT, 0)
                .arg(0, AnyNodeTest.getInstance(), OPT, EMPTY));

            // The compiled query is returned as an external object wrapping an XQueryExpression.
            // The query registrations further down take that same type as their first argument.
            register("compile-query", 1, e => e
                .populate(() => new CompileQuery(), JavaExternalObjectType.of(typeof(Saxon.Hej.query.XQueryExpression)), ONE, 0)
                .arg(0, BuiltInAtomicType.STRING, ONE, null));

            // Takes a document node and returns a wrapped PreparedStylesheet, which is the type
            // that transform expects as its first argument.
            register("compile-stylesheet", 1, e => e
                .populate(() => new CompileStylesheet(), JavaExternalObjectType.of(typeof(Saxon.Hej.PreparedStylesheet)), ONE, 0)
                .arg(0, NodeKindTest.DOCUMENT, ONE, null));

            // This and the next two registrations hand back engine objects wrapped in ObjectValue:
            // the configuration, the dynamic context and the controller. They give XPath code an
            // opaque handle, not a value it can inspect.
            register("configuration", 0, e => e
                .populate(() => new ConfigurationFn(), JavaExternalObjectType.of(typeof(Saxon.Hej.Configuration)), ONE, LATE));

            // Both context and get-context return the current XPathContext. ContextFn passes the
            // type explicitly to ObjectValue, while GetContext uses the one-argument constructor.
            register("context", 0, e => e
                .populate(() => new ContextFn(), JavaExternalObjectType.of(typeof(Saxon.Hej.expr.XPathContext)), ONE,516));

            register("controller", 0, e => e
                .populate(() => new ControllerFn(), JavaExternalObjectType.of(typeof(Saxon.Hej.Controller)), ONE, LATE));

            // Returns empty both when no mode is current and when the current mode is the unnamed
            // mode; see CurrentModeName.
            register("current-mode-name", 0, e => e
                .populate(() => new CurrentModeName(), BuiltInAtomicType.QNAME, OPT, 516));

            // A four-argument deep-equal. The third argument is an optional string and the fourth
            // is a required string; the implementation is SaxonDeepEqual.
            register("deep-equal", 4, e => e
                .populate(() => new Saxon.Hej.functions.SaxonDeepEqual(), BuiltInAtomicType.BOOLEAN, ONE, 0)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, AnyItemType.getInstance(), STAR, null)
                .arg(2, BuiltInAtomicType.STRING, OPT, null)
                .arg(3, BuiltInAtomicType.STRING, ONE, null));

            register("decimal-divide", 3, e => e
                .populate(() => new DecimalDivide(), BuiltInAtomicType.DECIMAL, OPT, 0)
                .arg(0, BuiltInAtomicType.DECIMAL, OPT, EMPTY)
                .arg(1, BuiltInAtomicType.DECIMAL, OPT, EMPTY)
                .arg(2, BuiltInAtomicType.INTEGER, ONE, null));

            // Both the argument and the result are optional document nodes. DiscardDocument
            // returns the node it was given, or empty for empty input.
            register("discard-document", 1, e => e
                .populate(() => new DiscardDocument(), NodeKindTest.DOCUMENT, OPT, 0)
                .arg(0, NodeKindTest.DOCUMENT, OPT, null));

            register("EQName", 1, e => e
                .populate(() => new EQName(), BuiltInAtomicType.QNAME, OPT, 0)
                .arg(0, BuiltInAtomicType.STRING, OPT, EMPTY));

            register("escape-NCName", 1, e => e
                .populate(() => new EscapeNCName(), BuiltInAtomicType.NCNAME, ONE, 0)
                .arg(0, BuiltInAtomicType.STRING, ONE, EMPTY));

            // Accepts between one and ten arguments. The first is a prepared expression of the
            // kind returned by the expression registrations below, and each of the remaining nine
            // positions takes any sequence.
            register("eval", 1, 10, e => e
                .populate(() => new Eval(), AnyItemType.getInstance(), STAR, FOCUS)
                .arg(0, JavaExternalObjectType.of(typeof(Evaluate.PreparedExpression)), ONE, null)
                .arg(1, AnyItemType.getInstance(), STAR, null)
                .arg(2, AnyItemType.getInstance(), STAR, null)
                .arg(3, AnyItemType.getInstance(), STAR, null)
                .arg(4, AnyItemType.getInstance(), STAR, null)
                .arg(5, AnyItemType.getInstance(), STAR, null)
                .arg(6, AnyItemType.getInstance(), STAR, null)
                .arg(7, AnyItemType.getInstance(), STAR, null)
                .arg(8, AnyItemType.getInstance(), STAR, null)
                .arg(9, AnyItemType.getInstance(), STAR, null));

            // Mirrors eval with the same arity range. The first argument here is the expression
            // text as a string rather than an already prepared expression.
            register("evaluate", 1, 10, e => e
                .populate(() => new Evaluate(), AnyItemType.getInstance(), STAR, FOCUS)
                .arg(0, BuiltInAtomicType.STRING, ONE, null)
                .arg(1, AnyItemType.getInstance(), STAR, null)
                .arg(2, AnyItemType.getInstance(), STAR, null)
                .arg(3, AnyItemType.getInstance(), STAR, null)
                .arg(4, AnyItemType.getInstance(), STAR, null)
                .arg(5, AnyItemType.getInstance(), STAR, null)
                .arg(6, AnyItemType.getInstance(), STAR, null)
                .arg(7, AnyItemType.getInstance(), STAR, null)
                .arg(8, AnyItemType.getInstance(), STAR, null)
                .arg(9, AnyItemType.getInstance(), STAR, null));

            // Compiles a string into an Evaluate.PreparedExpression for later use by eval. The
            // two-argument form below also takes an element node.
            register("expression", 1, e => e
                .populate(() => new ExpressionFn(), JavaExternalObjectType.of(typeof(Evaluate.PreparedExpression)), ONE, 0)
                .arg(0, BuiltInAtomicType.STRING, ONE, null));

            register("expression", 2, e => e
                .populate(() => new ExpressionFn(), JavaExternalObjectType.of(typeof(Evaluate.PreparedExpression)), ONE, 0)
                .arg(0, BuiltInAtomicType.STRING, ONE, null)
                .arg(1, NodeKindTest.ELEMENT, ONE, null));

            register("function-annotations", 1, e => e
                .populate(() => new FunctionAnnotations(), FunctionAnnotations.RETURN_TYPE, STAR, 0)
                .arg(0, AnyFunctionType.getInstance(), ONE, null));

            // See context above. The two differ only in how the ObjectValue is constructed.
            register("get-context", 0, e => e
                .populate(() => new GetContext(), JavaExternalObjectType.of(typeof(Saxon.Hej.expr.XPathContext)), ONE, 516));

            // The pseudo-attribute is looked up in the context item's string value, not in the
            // argument. The argument names the pseudo-attribute to find.
            register("get-pseudo-attribute", 1, e => e
                .populate(() => new GetPseudoAttribute(), BuiltInAtomicType.STRING, OPT, 516)
                .arg(0, BuiltInAtomicType.STRING, OPT, EMPTY));

            // Returns a sequence of arrays. The second argument uses the shared predicate type, a
            // function from one item to one boolean.
            register("group-starting", 2, e => e
                .populate(() => new GroupStarting(), Saxon.Hej.ma.arrays.ArrayItemType.ANY_ARRAY_TYPE, STAR, 0)
                .arg(0, AnyItemType.getInstance(), STAR, EMPTY)
                .arg(1, VendorFunctionSetPE.predicate, ONE, EMPTY));

            // Both arguments may be any number of nodes. HasSameNodes compares them position by
            // position.
            register("has-same-nodes", 2, e => e
                .populate(() => new HasSameNodes(), BuiltInAtomicType.BOOLEAN, ONE, 0)
                .arg(0, AnyNodeTest.getInstance(), STAR, null)
                .arg(1, AnyNodeTest.getInstance(), STAR, null));

            // Same conversion as base64Binary-to-octets, applied to a hexBinary value.
            register("hexBinary-to-octets", 1, e => e
                .populate(() => new HexBinaryToOctets(), BuiltInAtomicType.INTEGER, STAR, 0)
                .arg(0, BuiltInAtomicType.HEX_BINARY, ONE, null));

            register("hexBinary-to-string", 2, e => e
                .populate(() => new HexBinaryToString(), BuiltInAtomicType.STRING, OPT, 0)
                .arg(0, BuiltInAtomicType.HEX_BINARY, OPT, EMPTY)
                .arg(1, BuiltInAtomicType.STRING, ONE, null));

            // All four highest and lowest registrations use the HighestOrLowest class, and each
            // call of the factory creates a separate instance. The two-argument forms add the
            // orderKey function.
            register("highest", 1, e => e
                .populate(() => new HighestOrLowest(), AnyItemType.getInstance(), STAR, 0)
                .arg(0, AnyItemType.getInstance(), STAR, EMPTY));

            register("highest", 2, e => e
                .populate(() => new HighestOrLowest(), AnyItemType.getInstance(), STAR, 0)
                .arg(0, AnyItemType.getInstance(), STAR, EMPTY)
                .arg(1, orderKey, ONE, null));

            register("index", 2, e => e
                .populate(() => new Index(), AnyFunctionType.getInstance(), ONE, 0)
                .arg(0, AnyItemType.getInstance(), STAR, EMPTY)
                .arg(1, AnyItemType.getInstance(), ONE, EMPTY));

            // This and the four items-* registrations take the predicate function type as their
            // second argument. The items-* forms mark their first argument's cardinality with TRA,
            // combined by bitwise OR.
            register("index-where", 2, e => e
                .populate(() => new Saxon.Eej.functions.qt4.IndexWhere(), BuiltInAtomicType.INTEGER, STAR, 0)
                .arg(0, AnyItemType.getInstance(), STAR, EMPTY)
                .arg(1, VendorFunctionSetPE.predicate, ONE, EMPTY));

            // Takes exactly one element, with its cardinality combined with the INS flag, and
            // returns a function item.
            register("in-scope-namespaces", 1, e => e
                .populate(() => new Saxon.Eej.functions.qt4.InScopeNamespacesFn(), AnyFunctionType.getInstance(), ONE, 0)
                .arg(0, NodeKindTest.ELEMENT, ONE | INS, null));

            // The datetime argument is required, so InSummerTime reads it without a null check.
            // Its result is still optional, because the zone lookup may give no answer.
            register("in-summer-time", 2, e => e
                .populate(() => new InSummerTime(), BuiltInAtomicType.BOOLEAN, OPT, LATE)
                .arg(0, BuiltInAtomicType.DATE_TIME, ONE, null)
                .arg(1, BuiltInAtomicType.STRING, ONE, null));

            // Any node is accepted, but IsDefaulted can return true only for tiny-tree attribute
            // nodes.
            register("is-defaulted", 1, e => e
                .populate(() => new IsDefaulted(), BuiltInAtomicType.BOOLEAN, ONE, 0)
                .arg(0, AnyNodeTest.getInstance(), ONE, null));

            register("is-NaN", 1, e => e
                .populate(() => new Saxon.Eej.functions.qt4.IsNaN(), BuiltInAtomicType.BOOLEAN, ONE, 0)
                .arg(0, BuiltInAtomicType.ANY_ATOMIC, ONE, null));

            register("items-after", 2, e => e
                .populate(() => new Saxon.Eej.functions.qt4.ItemsStarting.ItemsAfter(), AnyItemType.getInstance(), STAR, 0)
                .arg(0, AnyItemType.getInstance(), STAR | TRA, EMPTY)
                .arg(1, VendorFunctionSetPE.predicate, ONE, EMPTY));

            register("items-from", 2, e => e
                .populate(() => new Saxon.Eej.functions.qt4.ItemsStarting.ItemsFrom(), AnyItemType.getInstance(), STAR, 0)
                .arg(0, AnyItemType.getInstance(), STAR | TRA, EMPTY)
                .arg(1, VendorFunctionSetPE.predicate, ONE, EMPTY));

            register("items-before", 2, e => e
                .populate(() => new Saxon.Eej.functions.qt4.ItemsEnding.ItemsBefore(), AnyItemType.getInstance(), STAR, 0)
                .arg(0, AnyItemType.getInstance(), STAR | TRA, EMPTY)
                .arg(1, VendorFunctionSetPE.predicate, ONE, EMPTY));

            register("items-until", 2, e => e
                .populate(() => new Saxon.Eej.functions.qt4.ItemsEnding.ItemsUntil(), AnyItemType.getInstance(), STAR, 0)
                .arg(0, AnyItemType.getInstance(), STAR | TRA, EMPTY)
                .arg(1, predicate, ONE, EMPTY));

            register("leading", 1, e => e
                .populate(() => new Leading(), AnyItemType.getInstance(), STAR, 0)
                .arg(0, AnyItemType.getInstance(), STAR, EMPTY));

            register("leading", 2, e => e
                .populate(() => new Leading(), AnyItemType.getInstance(), STAR, 0)
                .arg(0, AnyItemType.getInstance(), STAR, EMPTY)
                .arg(1, predicate, ONE, null));

            // The zero-argument form is handled like column-number above. The one-argument form
            // goes to LineNumber.
            register("line-number", 0, e => e
                .populate(() => new Saxon.Hej.functions.ContextItemAccessorFunction(), BuiltInAtomicType.INTEGER, ONE, 516));

            register("line-number", 1, e => e
                .populate(() => new LineNumber(), BuiltInAtomicType.INTEGER, OPT, 0)
                .arg(0, AnyNodeTest.getInstance(), OPT, EMPTY));

            register("lowest", 1, e => e
                .populate(() => new HighestOrLowest(), AnyItemType.getInstance(), STAR, 0)
                .arg(0, AnyItemType.getInstance(), STAR, EMPTY));


            register("lowest", 2, e => e
                .populate(() => new HighestOrLowest(), AnyItemType.getInstance(), STAR, 0)
                .arg(0, AnyItemType.getInstance(), STAR, EMPTY)
                .arg(1, orderKey, ONE, null));

            // A function type taking any sequence and returning one boolean. Only the
            // three-argument map-search uses it, as its third argument.
            var tester = new SpecificFunctionType([SequenceType.ANY_SEQUENCE], SequenceType.SINGLE_BOOLEAN);
            // The first argument's cardinality is combined with INS and the search key's with ABS.
            // The result is a sequence of maps.
            register("map-search", 2, e => e
                .populate(() => new MapSearch(), MapType.ANY_MAP_TYPE, STAR, 0)
                .arg(0, AnyItemType.getInstance(), STAR | INS, null)
                .arg(1, BuiltInAtomicType.ANY_ATOMIC, ONE | ABS, null));

            register("map-search", 3, e => e
                .populate(() => new MapSearch(), MapType.ANY_MAP_TYPE, STAR, 0)
                .arg(0, AnyItemType.getInstance(), STAR | INS, null)
                .arg(1, BuiltInAtomicType.ANY_ATOMIC, ONE | ABS, null)
                .arg(2, tester, ONE | INS, null));

            // The argument is an optional QName, and the result is a single integer.
            register("message-count", 1, e => e
                .populate(() => new MessageCount(), BuiltInAtomicType.INTEGER, ONE, 8704)
                .arg(0, BuiltInAtomicType.QNAME, OPT, null));

            // Returns a parentless namespace node. NamespaceNodeFn accepts an empty prefix but
            // rejects an empty URI.
            register("namespace-node", 2, e => e
                .populate(() => new NamespaceNodeFn(), NodeKindTest.NAMESPACE, ONE, 8704)
                .arg(0, BuiltInAtomicType.STRING, ONE, null)
                .arg(1, BuiltInAtomicType.STRING, ONE, null));

            // A local union of string and QName, so new-attribute and new-element can be given
            // their name in either form.
            LocalUnionType stringOrQName = new LocalUnionType([BuiltInAtomicType.STRING, BuiltInAtomicType.QNAME]);

            // All the new-* node constructors share the same properties value and each returns
            // exactly one node of the declared kind.
            register("new-attribute", 2, e => e
                .populate(() => new NewAttribute(), NodeKindTest.ATTRIBUTE, ONE, 74240)
                .arg(0, stringOrQName, ONE, null)
                .arg(1, BuiltInAtomicType.STRING, OPT, null));

            register("new-comment", 1, e => e
                .populate(() => new NewComment(), NodeKindTest.COMMENT, ONE, 74240)
                .arg(0, BuiltInAtomicType.STRING, OPT, null));

            // Takes any content sequence and returns one document node.
            register("new-document", 1, e => e
                .populate(() => new NewDocument(), NodeKindTest.DOCUMENT, ONE, 74240)
                .arg(0, AnyItemType.getInstance(), STAR, null));


            register("new-element", 2, e => e
                .populate(() => new NewElement(), NodeKindTest.ELEMENT, ONE, 74240)
                .arg(0, stringOrQName, ONE, null)
                .arg(1, AnyItemType.getInstance(), STAR, null));


            register("new-namespace", 2, e => e
                .populate(() => new NewNamespace(), NodeKindTest.NAMESPACE, ONE, 74240)
                .arg(0, BuiltInAtomicType.STRING, ONE, null)
                .arg(1, BuiltInAtomicType.STRING, ONE, null));

            register("new-processing-instruction", 2, e => e
                .populate(() => new NewProcessingInstruction(), NodeKindTest.PROCESSING_INSTRUCTION, ONE, 74240)
                .arg(0, BuiltInAtomicType.STRING, ONE, null)
                .arg(1, BuiltInAtomicType.STRING, STAR, null));

            register("new-text", 1, e => e
                .populate(() => new NewText(), NodeKindTest.TEXT, ONE, 74240)
                .arg(0, BuiltInAtomicType.STRING, OPT, null));


            // Both octets-to-* forms accept any number of integers. toByteArray rejects any value
            // outside 0 to 255, and an empty sequence yields an empty binary value.
            register("octets-to-base64Binary", 1, e => e
                .populate(() => new OctetsToBase64Binary(), BuiltInAtomicType.BASE64_BINARY, ONE, 0)
                .arg(0, BuiltInAtomicType.INTEGER, STAR, null));

            register("octets-to-hexBinary", 1, e => e
                .populate(() => new OctetsToHexBinary(), BuiltInAtomicType.HEX_BINARY, ONE, 0)
                .arg(0, BuiltInAtomicType.INTEGER, STAR, null));

            // An empty input string is accepted. The result is declared as exactly one document
            // node.
            register("parse", 1, e => e
                .populate(() => new Parse(), NodeKindTest.DOCUMENT, ONE, 66048)
                .arg(0, BuiltInAtomicType.STRING, OPT, EMPTY));


            // The options map is described by Doc_2.makeOptionsParameter, so the two-argument
            // parse and parse-html share that option set.
            register("parse", 2, e => e
                .populate(() => new Parse(),
                                  NodeKindTest.DOCUMENT,
                                  ONE,
                                  66048)
                .arg(0, BuiltInAtomicType.STRING, OPT, EMPTY)
                .arg(1, MapType.ANY_MAP_TYPE, ONE, EMPTY)
                .setOptionDetails(Doc_2.makeOptionsParameter()));

            // The implementation class comes from the Helpers namespace. Arities one and two
            // otherwise mirror parse.
            register("parse-html", 1, e => e
                .populate(() => new Saxon.Impl.Helpers.ParseHtml(),
                                  NodeKindTest.DOCUMENT,
                                  ONE,
                                  66048)
                .arg(0, BuiltInAtomicType.STRING, OPT, EMPTY));


            register("parse-html", 2, e => e
                .populate(() => new Saxon.Impl.Helpers.ParseHtml(),
                                  NodeKindTest.DOCUMENT,
                                  ONE,
                                  66048)
                .arg(0, BuiltInAtomicType.STRING, OPT, EMPTY)
                .arg(1, MapType.ANY_MAP_TYPE, ONE, EMPTY)
                .setOptionDetails(Doc_2.makeOptionsParameter()));

            // The result is a document node. The second argument is an optional string, and the
            // third is an optional item of any type.
            register("parse-XPath", 3, e => e
                .populate(() => new ParseXPath(), NodeKindTest.DOCUMENT, ONE, LATE)
                .arg(0, BuiltInAtomicType.STRING, ONE, EMPTY)
                .arg(1, BuiltInAtomicType.STRING, OPT, null)
                .arg(2, AnyItemType.getInstance(), OPT, null));

            // pedigree returns an optional function item, while with-pedigree further down always
            // returns a function item.
            register("pedigree", 1, e => e
                .populate(() => new PedigreeFn(), AnyFunctionType.getInstance(), OPT, 0)
                .arg(0, AnyFunctionType.getInstance(), ONE, null));

            // Returns a text rendering of the current stack; see PrintStack.
            register("print-stack", 0, e => e
                .populate(() => new PrintStack(), BuiltInAtomicType.STRING, ONE, 516));

            // Three arities share QueryFn. The one-argument form uses a different properties value
            // from the two- and three-argument forms.
            register("query", 1, e => e
                .populate(() => new QueryFn(), AnyItemType.getInstance(), STAR, 516)
                .arg(0, JavaExternalObjectType.of(typeof(Saxon.Hej.query.XQueryExpression)), OPT, EMPTY));

            register("query", 2, e => e
                .populate(() => new QueryFn(), AnyItemType.getInstance(), STAR, LATE)
                .arg(0, JavaExternalObjectType.of(typeof(Saxon.Hej.query.XQueryExpression)), OPT, EMPTY)
                .arg(1, AnyItemType.getInstance(), ONE, null));

            register("query", 3, e => e
                .populate(() => new QueryFn(), AnyItemType.getInstance(), STAR, LATE)
                .arg(0, JavaExternalObjectType.of(typeof(Saxon.Hej.query.XQueryExpression)), OPT, EMPTY)
                .arg(1, AnyItemType.getInstance(), ONE, null)
                .arg(2, AnyNodeTest.getInstance(), STAR, null));

            // Takes a string and returns the resource content as base64Binary.
            register("read-binary-resource", 1, e => e
                .populate(() => new ReadBinaryResource(), BuiltInAtomicType.BASE64_BINARY, ONE, LATE)
                .arg(0, BuiltInAtomicType.STRING, ONE, null));

            // A callback type from one string to one string, used as the third argument of both
            // replace-with forms.
            FunctionItemType stringReplacer = new SpecificFunctionType([SequenceType.SINGLE_STRING], SequenceType.SINGLE_STRING);

            // The input string may be empty, and the registration supplies the empty string as its
            // fourth operand.
            register("replace-with", 3, e => e
                .populate(() => new ReplaceWith(), BuiltInAtomicType.STRING, ONE, 0)
                .arg(0, BuiltInAtomicType.STRING, OPT, StringValue.EMPTY_STRING)
                .arg(1, BuiltInAtomicType.STRING, ONE, null)
                .arg(2, stringReplacer, ONE, null));

            register("replace-with", 4, e => e
                .populate(() => new ReplaceWith(), BuiltInAtomicType.STRING, ONE, 0)
                .arg(0, BuiltInAtomicType.STRING, OPT, StringValue.EMPTY_STRING)
                .arg(1, BuiltInAtomicType.STRING, ONE, null)
                .arg(2, stringReplacer, ONE, null)
                .arg(3, BuiltInAtomicType.STRING, ONE, null));

            // Serializes a single node. The second argument is any single item.
            register("serialize", 2, e => e
                .populate(() => new Serialize(), BuiltInAtomicType.STRING, ONE, 0)
                .arg(0, AnyNodeTest.getInstance(), ONE, null)
                .arg(1, AnyItemType.getInstance(), ONE, null));

            // The second argument is a sequence of integers, so any number of integers may be
            // passed.
            register("slice", 2, e => e
                .populate(() => new SaxonSlice(), AnyItemType.getInstance(), STAR, 0)
                .arg(0, AnyItemType.getInstance(), STAR, null)
                .arg(1, BuiltInAtomicType.INTEGER, STAR, null));

            // Encodes an optional string into hexBinary under a named encoding. The base64 form
            // below does the same into base64Binary.
            register("string-to-hexBinary", 2, e => e
                .populate(() => new StringToHexBinaryFn(), BuiltInAtomicType.HEX_BINARY, OPT, 0)
                .arg(0, BuiltInAtomicType.STRING, OPT, null)
                .arg(1, BuiltInAtomicType.STRING, ONE, null));

            register("string-to-base64Binary", 2, e => e
                .populate(() => new StringToBase64BinaryFn(), BuiltInAtomicType.BASE64_BINARY, OPT, 0)
                .arg(0, BuiltInAtomicType.STRING, OPT, null)
                .arg(1, BuiltInAtomicType.STRING, ONE, null));

            // Returns one integer per UTF-8 byte of the string; see StringToUTF8.
            register("string-to-utf8", 1, e => e
                .populate(() => new StringToUTF8(), BuiltInAtomicType.INTEGER, STAR, 0)
                .arg(0, BuiltInAtomicType.STRING, ONE, null));

            // Both system-id arities use SystemId. That class checks the argument count to decide
            // whether the node comes from the context item or from the argument.
            register("system-id", 0, e => e
                .populate(() => new SystemId(), BuiltInAtomicType.STRING, OPT, 516));

            register("system-id", 1, e => e
                .populate(() => new SystemId(), BuiltInAtomicType.STRING, OPT, 0)
                .arg(0, AnyNodeTest.getInstance(), OPT, EMPTY));

            // Takes no arguments and returns a single dateTimeStamp.
            register("timestamp", 0, e => e
                .populate(() => new TimestampFn(), BuiltInAtomicType.DATE_TIME_STAMP, ONE, 8704));

            // Takes a stylesheet from compile-stylesheet and a source node. The three-argument
            // form adds an arbitrary third sequence.
            register("transform", 2, e => e
                .populate(() => new TransformFn(), NodeKindTest.DOCUMENT, OPT, 0)
                .arg(0, JavaExternalObjectType.of(typeof(Saxon.Hej.PreparedStylesheet)), ONE, null)
                .arg(1, AnyNodeTest.getInstance(), ONE, null));

            register("transform", 3, e => e
                .populate(() => new TransformFn(), NodeKindTest.DOCUMENT, OPT, 0)
                .arg(0, JavaExternalObjectType.of(typeof(Saxon.Hej.PreparedStylesheet)), ONE, null)
                .arg(1, AnyNodeTest.getInstance(), ONE, null)
                .arg(2, AnyItemType.getInstance(), STAR, null));

            // A map type keyed by QName with values of any sequence, which is the shape
            // TunnelParamsFn builds.
            Saxon.Hej.ma.map.MapType parameterMapType = new Saxon.Hej.ma.map.MapType(BuiltInAtomicType.QNAME, SequenceType.ANY_SEQUENCE);

            register("tunnel-params", 0, e => e
                .populate(() => new TunnelParamsFn(), parameterMapType, ONE, LATE));


            // Accepts any optional item. TypeAnnotationFn gives a name for nodes, atomic values
            // and external objects, and empty for anything else.
            register("type-annotation", 1, e => e
                .populate(() => new TypeAnnotationFn(), BuiltInAtomicType.QNAME, OPT, 0)
                .arg(0, AnyItemType.getInstance(), OPT, null));

            // The inverse registration of escape-NCName: it takes an NCName and returns a string.
            register("unescape-NCName", 1, e => e
                .populate(() => new UnescapeNCName(), BuiltInAtomicType.STRING, ONE, 0)
                .arg(0, BuiltInAtomicType.NCNAME, ONE, EMPTY));

            // The argument's fourth operand is the EmptySequence instance. The properties value is
            // CTRL.
            register("unindexed", 1, e => e
                .populate(() => new Unindexed(), AnyItemType.getInstance(), STAR, CTRL)
                .arg(0, AnyItemType.getInstance(),STAR, EmptySequence.getInstance()));

            // The integer is checked against code point limits and the configuration's character
            // checker; see ValidCharacter.
            register("valid-character", 1, e => e
                .populate(() => new ValidCharacter(), BuiltInAtomicType.BOOLEAN, ONE, 0)
                .arg(0, BuiltInAtomicType.INTEGER, ONE, null));

            register("with-pedigree", 1, e => e
                .populate(() => new WithPedigree(), AnyFunctionType.getInstance(), ONE, 0)
                .arg(0, AnyFunctionType.getInstance(), ONE, null));

            // The result type comes from XQueryFn.functionType rather than a type built in this
            // method.
            register("xquery", 1, e => e
                .populate(() => new XQueryFn(), XQueryFn.functionType, ONE, 0)
                .arg(0, BuiltInAtomicType.STRING, ONE, null));

        }

        /// <summary>
        /// The namespace under which the entries registered in this set are exposed.
        /// </summary>
        public override NamespaceUri getNamespace()
        {
            return NamespaceUri.SAXON;
        }

        /// <summary>
        /// The prefix normally bound to that namespace.
        /// </summary>
        public override string getConventionalPrefix()
        {
            return "saxon";
        }

        ////////////////////////////////////////////////////////////////////////
        // Implementation details of extension functions follow
        ////////////////////////////////////////////////////////////////////////

        ///
        /// <summary>
        /// Normalize the name of an encoding to its canonical form if available
        /// </summary>
        /// <param name="encoding"> the name of the encoding, possibly an alias </param>
        /// <returns> the canonical name </returns>
        /// 

        private static string normalizeEncodingName(string encoding)
        {
            // Only the exact string "UTF8" is rewritten, so "UTF8" becomes "utf-8". Every other
            // name, including "utf8" and "UTF-8", is returned unchanged for the encoding lookup to
            // resolve.
            return encoding switch
            {
                "UTF8" =>
                    "utf-8",
                _ => encoding,
            };
        }

        ///
        /// <summary>
        /// Try to decode an array of bytes into a string, given an encoding
        /// </summary>
        /// <param name="context">   the dynamic context </param>
        /// <param name="bytes">     the byte array to be decoded </param>
        /// <param name="encoding">  the given encoding name </param>
        /// <returns> the decoded string </returns>
        /// 

        private static StringValue decodeString(XPathContext context, byte[] bytes, string encoding)
        {
            // Both callers normalize the name before passing it in. Normalizing again is harmless,
            // because "utf-8" maps to itself.
            encoding = normalizeEncodingName(encoding);

            StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.GetEncoding(encoding));
            // The buffer holds one char per input byte. For UTF-8 that is enough, because each
            // byte adds at most one UTF-16 unit: the three bytes E2 82 AC decode to a single char,
            // and a four-byte sequence becomes a surrogate pair.
            char[] array = new char[bytes.Length];
            // A single Read fills the buffer. Only the first length chars are checked and
            // returned, so unused buffer slots never reach the result.
            int length = reader.Read(array, 0, array.Length);
            // Every decoded character is checked against the configuration's checker before the
            // string is returned, so a disallowed character raises XTDE1180 instead of appearing
            // in the output.
            checkBytes(array, 0, length, context.getConfiguration().getValidCharacterChecker());
            return new StringValue(new string(array, 0, length));
        }

        ///
        /// <summary>
        /// Convert an input sequence to a byte array, checking the values
        /// </summary>
        /// 

        private static byte[] toByteArray(Sequence arg)
        {
            // The whole sequence is materialized first so its length is known. Each item is then
            // cast to IntegerValue, which the integer* argument type declared for the callers
            // allows.
            GroundedValue value = arg.materialize();
            byte[] buffer = new byte[value.getLength()];
            for (int i = 0; i < buffer.Length; i++)
            {
                long b = ((IntegerValue)value.itemAt(i)).longValue();
                // The range check runs before narrowing. Without it, 256 would become 0 and -1
                // would become 255 after the byte cast.
                if (b < 0 || b > 255)
                {
                    throw new XPathException("Integers in input sequence must be in range 0-255", "SXJX0001");
                }

                // After the check, the cast keeps the value unchanged.
                buffer[i] = (byte)b;
            }

            return buffer;
        }

        private static void checkBytes(char[] array, int start, int end, IntPredicateProxy checker)
        {


            // The end index is exclusive, so the checked text is array[start..end). Converting to
            // code points means a surrogate pair is tested as one character. firstInvalidChar
            // returns -1 when everything passes, and otherwise the offending value, which goes
            // into the message in hex.
            int bad = UTF16CharacterSet.firstInvalidChar(StringTool.codePoints(new string(array, start, end - start)), checker);
            if (bad != -1)
            {
                throw new XPathException("The byte sequence contains a character not allowed by XML (hex " + Utils.intToHexString(bad) + ")").withErrorCode("XTDE1180");
            }
        }

        // Supporting extension functions. These have been made public so other processors can
        // use the implementations.

        /// <summary>
        /// analyze-uri functions defines the return map (to test the type subsumption which is required
        /// to see if the function is deterministic for the optimizer)
        /// </summary> 

        private static readonly IList<string> analyzeUriKeys = Saxon.Ejava.util.Arrays.asList(new string[] { "isValid", "isAbsolute", "isOpaque", "port", "queryParams", "authority", "rawAuthority", "userInfo", "rawUserInfo", "scheme", "host", "schemeSpecificPart", "rawSchemeSpecificPart", "path", "rawPath", "query", "rawQuery", "fragment", "rawFragment", "asciiString", "error" });
        /// <summary>
        /// These types pair with analyzeUriKeys by position; both lists hold 21 entries. isValid,
        /// isAbsolute and isOpaque are single booleans, port is an optional integer, and
        /// queryParams is an optional map from string to single string. Each remaining key is an
        /// optional string. Adding a key means adding its type at the same index.
        /// </summary>
        private static readonly IList<SequenceType> analyzeUriValues = Saxon.Ejava.util.Arrays.asList(new SequenceType[] { SequenceType.SINGLE_BOOLEAN, SequenceType.SINGLE_BOOLEAN, SequenceType.SINGLE_BOOLEAN, SequenceType.OPTIONAL_INTEGER, SequenceType.makeSequenceType(new MapType(BuiltInAtomicType.STRING, SequenceType.SINGLE_STRING), StaticProperty.ALLOWS_ZERO_OR_ONE), SequenceType.OPTIONAL_STRING, SequenceType.OPTIONAL_STRING, SequenceType.OPTIONAL_STRING, SequenceType.OPTIONAL_STRING, SequenceType.OPTIONAL_STRING, SequenceType.OPTIONAL_STRING, SequenceType.OPTIONAL_STRING, SequenceType.OPTIONAL_STRING, SequenceType.OPTIONAL_STRING, SequenceType.OPTIONAL_STRING, SequenceType.OPTIONAL_STRING, SequenceType.OPTIONAL_STRING, SequenceType.OPTIONAL_STRING, SequenceType.OPTIONAL_STRING, SequenceType.OPTIONAL_STRING, SequenceType.OPTIONAL_STRING });
        /// <summary>
        /// Combines the parallel lists into the record type used as the analyze-uri result, with an
        /// empty third list and false as the last argument.
        /// </summary>
        private static readonly RecordTest analyzeUriResult = new RecordTest(analyzeUriKeys, analyzeUriValues, new List<string>(), false);


        // supporting data

        private static readonly FunctionItemType predicate = new SpecificFunctionType([SequenceType.SINGLE_ITEM], SequenceType.SINGLE_BOOLEAN);

        /// <summary>
        /// VendorFunctionSetPE.AdjustToCivilTime: implement function saxon:adjust-to-civil-time(dt, zoneId)
        /// </summary>

        public class AdjustToCivilTime : SystemFunction
        {
            /// <summary>
            /// An empty datetime gives empty. A datetime without a timezone is first given the
            /// context's implicit timezone, so a local time is read as being in that zone before
            /// conversion.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                DateTimeValue datetime = (DateTimeValue)arguments[0].head();
                if (datetime == null)
                {
                    return EmptySequence.getInstance();
                }

                if (!datetime.hasTimezone())
                {
                    datetime = (DateTimeValue)datetime.adjustTimezone(context.getImplicitTimezone());
                }

                // The zone identifier is taken from the second argument's string value.
                // civilTimeOffsetInSeconds returns the offset in seconds.
                int offset = NamedTimeZone.civilTimeOffsetInSeconds(datetime, arguments[1].head().getStringValue());
                // adjustTimezone takes minutes, so the offset is divided by 60. For example, 19800
                // seconds becomes 330 minutes, which is +05:30. Integer division drops any
                // leftover seconds.
                return (DateTimeValue)datetime.adjustTimezone(offset / 60);
            }
        }

        public class Base64BinaryToOctets : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                // The argument is declared as exactly one value, so head is not checked for null
                // here.
                byte[] bytes = ((Base64BinaryValue)arguments[0].head()).getBinaryValue();

                Item[] members = new Item[bytes.Length];
                for (int i = 0; i < members.Length; i++)
                {
                    // Masking with 255 gives 0 to 255 for each byte; a byte of 0xFF becomes 255.
                    // Each value is made as an integer derived from unsignedByte, and an empty
                    // binary yields an empty sequence.
                    members[i] = Int64Value.makeDerived(255 & bytes[i], BuiltInAtomicType.UNSIGNED_BYTE);
                }

                return new SequenceExtent.Of<Item>(members);
            }
        }

        public class Base64BinaryToString : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                // An IOException raised while decoding is wrapped as an XPathException.
                try
                {
                    Base64BinaryValue bin = (Base64BinaryValue)arguments[0].head();
                    // An empty binary argument returns empty before the encoding argument is read.
                    if (bin == null)
                    {
                        return EmptySequence.getInstance();
                    }

                    byte[] bytes = bin.getBinaryValue();
                    string encoding = arguments[1].head().getStringValue();
                    return decodeString(context, bytes, normalizeEncodingName(encoding));
                }
                catch (IOException e)
                {
                    throw new XPathException(e);
                }
            }
        }

        public class ColumnNumber : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                // An empty argument gives empty. Otherwise the node's own column number is
                // returned as an integer.
                NodeInfo item = (NodeInfo)arguments[0].head();

                if (item == null)
                {
                    return EmptySequence.getInstance();
                }

                return Int64Value.makeIntegerValue(item.getColumnNumber());
            }
        }

        public class ContextFn : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                // Hands the current dynamic context to the caller as an opaque external object.
                return new ObjectValue<XPathContext>(context, typeof(XPathContext));
            }
        }

        public class ControllerFn : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                // Wraps whatever controller the current context reports.
                return new ObjectValue<Controller>(context.getController(), typeof(Controller));
            }
        }

        public class ConfigurationFn : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                return new ObjectValue<Configuration>(context.getConfiguration(), typeof(Configuration));
            }
        }

        public class CurrentModeName : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                // A null current mode means no mode is in effect, for example when no template
                // rule is active.
                Component.M currentMode = context.getCurrentMode();
                if (currentMode == null)
                {
                    return EmptySequence.getInstance();
                }

                StructuredQName modeName = ((Mode)currentMode.getActor()).getModeName();
                // A mode without a name, or one named with the reserved unnamed-mode name, is
                // reported as empty rather than as that internal name.
                if (modeName == null || modeName.Equals(Mode.UNNAMED_MODE_NAME))
                {
                    return EmptySequence.getInstance();
                }

                return new QNameValue(modeName, BuiltInAtomicType.QNAME);
            }
        }

        public class DiscardDocument : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {

                // Locking this implementation object makes concurrent calls on the same object run
                // one at a time.
                lock (this)
                {
                    NodeInfo item = (NodeInfo)arguments[0].head();

                    if (item == null)
                    {
                        return EmptySequence.getInstance();
                    }

                    Controller controller = context.getController();
                    // The document URI is read from the pool before the document is discarded.
                    string documentURI = controller.getDocumentPool().getDocumentURI(item);
                    // Under an XSLT controller, the URI is also removed from the controller's
                    // unavailable output destinations.
                    if (documentURI != null && controller is XsltController)
                    {
                        ((XsltController)controller).removeUnavailableOutputDestination(new DocumentKey(documentURI));
                    }

                    // The whole tree containing the node is dropped from the pool, not just the
                    // node itself. The node is still returned to the caller.
                    controller.getDocumentPool().discard(item.getTreeInfo());
                    return item;
                }
            }
        }

        public class GetContext : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                return new ObjectValue<XPathContext>(context);
            }
        }

        public class GetPseudoAttribute : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                // The function reads the context item, so calling it with no context item set is
                // reported as an error.
                Item contextItem = context.getContextItem();
                if (contextItem == null)
                {
                    throw new XPathException("The context item for saxon:get-pseudo-attribute() is not set").withXPathContext(context);
                }

                // The context item's string value is searched for the pseudo-attribute named by
                // the argument. A null answer, meaning the name is not present, becomes an empty
                // sequence.
                string att = ProcInstParser.getPseudoAttribute(contextItem.getStringValue(), arguments[0].head().getStringValue());
                if (att != null)
                {
                    return new StringValue(att);
                }
                else
                {
                    return EmptySequence.getInstance();
                }
            }
        }

        public class HasSameNodes : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {

                // Both sequences are walked in step. The result is true only if they have the same
                // length and each pair of nodes is equal by NodeInfo.Equals.
                SequenceIterator s1 = arguments[0].iterate();
                SequenceIterator s2 = arguments[1].iterate();
                // A null iterator is treated as an empty sequence so the loop can call next on
                // both sides.
                if (s1 == null)
                {
                    s1 = EmptyIterator.getInstance();
                }

                if (s2 == null)
                {
                    s2 = EmptyIterator.getInstance();
                }

                NodeInfo n1;
                NodeInfo n2;

                while (true)
                {
                    n1 = (NodeInfo)s1.next();
                    n2 = (NodeInfo)s2.next();
                    // When either side is exhausted, the result is whether both are. For example,
                    // (a, b) against (a) finds b paired with null and gives false, while two empty
                    // sequences give true on the first step.
                    if (n1 == null || n2 == null)
                    {
                        return BooleanValue.get(n1 == n2);
                    }

                    // The first unequal pair ends the loop with false, without reading the rest of
                    // either sequence.
                    if (!(n1.Equals(n2)))
                    {
                        break;
                    }
                }

                return BooleanValue.FALSE;
            }
        }

        public class HexBinaryToOctets : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                // Same conversion as Base64BinaryToOctets; the hexBinary argument is also declared
                // as exactly one value.
                byte[] bytes = ((HexBinaryValue)arguments[0].head()).getBinaryValue();

                Item[] members = new Item[bytes.Length];
                for (int i = 0; i < members.Length; i++)
                {
                    members[i] = Int64Value.makeDerived(255 & bytes[i], BuiltInAtomicType.UNSIGNED_BYTE);
                }

                return new SequenceExtent.Of<Item>(members);
            }
        }

        public class HexBinaryToString : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                try
                {
                    // Follows Base64BinaryToString: empty input gives empty, and decodeString does
                    // the decoding and the character check.
                    HexBinaryValue bin = (HexBinaryValue)arguments[0].head();
                    if (bin == null)
                    {
                        return EmptySequence.getInstance();
                    }

                    byte[] bytes = bin.getBinaryValue();
                    string encoding = arguments[1].head().getStringValue();
                    return decodeString(context, bytes, normalizeEncodingName(encoding));
                }
                catch (IOException e)
                {
                    throw new XPathException(e);
                }
            }
        }

        public class InSummerTime : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                DateTimeValue datetime = (DateTimeValue)arguments[0].head();
                // As in AdjustToCivilTime, a datetime without a timezone takes the implicit
                // timezone before the zone rules are applied.
                if (!datetime.hasTimezone())
                {
                    datetime = (DateTimeValue)datetime.adjustTimezone(context.getImplicitTimezone());
                }

                Saxon.Ejava.util.Optional<bool> oresult = NamedTimeZone.inSummerTime(datetime, arguments[1].head().getStringValue());
                // NamedTimeZone.inSummerTime may give no answer. That case is returned as an empty
                // sequence rather than false.
                if (oresult.isPresent())
                {
                    return BooleanValue.get(oresult.get());
                }
                else
                {
                    return EmptySequence.getInstance();
                }
            }
        }

        public class IsDefaulted : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {

                NodeInfo att = (NodeInfo)arguments[0].head();
                // Only tiny-tree attribute nodes can report being defaulted. Any other node,
                // including elements or attributes held in another tree model, gives false.
                return BooleanValue.get(att is TinyAttributeImpl && ((TinyAttributeImpl)att).isDefaultedAttribute());
            }
        }

        public class LineNumber : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                // Same shape as ColumnNumber, but returns the node's line number.
                NodeInfo item = (NodeInfo)arguments[0].head();

                if (item == null)
                {
                    return EmptySequence.getInstance();
                }

                return Int64Value.makeIntegerValue(item.getLineNumber());
            }
        }

        public class NamespaceNodeFn : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                string prefix = arguments[0].head().getStringValue();
                UnicodeString uri = arguments[1].head().getUnicodeStringValue();

                // An empty prefix skips the NCName test, so a namespace node for the default
                // namespace can be built. A non-empty prefix such as "1a" is rejected.
                if (prefix.Length != 0 && !NameChecker.isValidNCName(StringTool.codePoints(prefix)))
                {
                    throw new XPathException("Namespace prefix " + Err.wrap(prefix) + " is not a valid NCName");
                }

                // The URI must not be empty, even when the prefix is empty.
                if (uri.isEmpty())
                {
                    throw new XPathException("URI of namespace node must not be empty");
                }

                // The node is an Orphan with no parent. Its name is the prefix as a no-namespace
                // name, and its string value is the URI.
                Orphan o = new Orphan(context.getConfiguration());
                o.setNodeKind(Saxon.Hej.type.Type.NAMESPACE);
                o.setNodeName(new NoNamespaceName(prefix));
                o.setStringValue(uri);
                return o;
            }
        }

        public class OctetsToBase64Binary : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                // Both octets-to-* functions use toByteArray, which raises SXJX0001 for any
                // integer outside 0 to 255.
                return new Base64BinaryValue(VendorFunctionSetPE.toByteArray(arguments[0]));
            }
        }


        public class OctetsToHexBinary : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                return new HexBinaryValue(VendorFunctionSetPE.toByteArray(arguments[0]));
            }
        }

        public class PrintStack : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                // The stack trace goes through a logger into an in-memory stream and is then read
                // back as UTF-8. The 1000 is only the stream's initial capacity, which grows as
                // needed.
                var memStream = new MemoryStream(1000);
                Saxon.Callbacks.StandardLogger logger = new Saxon.Callbacks.StandardLogger();
                logger.setPrintStream(new Saxon.Ejava.io.PrintStream(memStream));
                Saxon.Hej.lib.StandardDiagnostics sd = new Saxon.Hej.lib.StandardDiagnostics();
                sd.logStackTrace(context, logger, 2);
                string result = Encoding.UTF8.GetString(memStream.ToArray());
                // Carriage returns are removed, so the returned text uses plain line feeds as line
                // ends.
                var cleanString = result.Replace("\r","");
                return new StringValue(cleanString);
            }
        }

        public class StringToBase64BinaryFn : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                try
                {
                    // An empty string gives empty, before the encoding name is resolved.
                    StringValue input = (StringValue)arguments[0].head();
                    if (input == null)
                    {
                        return EmptySequence.getInstance();
                    }

                    StringValue encname = (StringValue)arguments[1].head();
                    // The encoding is resolved by name through StringUtils.EncodingForName, then
                    // used to encode the string. For example, "é" under UTF-8 becomes bytes C3 A9,
                    // so base64 "w6k=".
                    Encoding encoding = StringUtils.EncodingForName(encname.getStringValue());
                    byte[] bytes = encoding
                            .GetBytes(input.getStringValue());
                    // The encoded bytes become the base64Binary value unchanged.
                    return new Base64BinaryValue(bytes);
                }
                catch (IOException io)
                {
                    throw new XPathException(io);
                }
            }
        }

        public class StringToHexBinaryFn : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                try
                {
                    // Same steps as StringToBase64BinaryFn, except the bytes are wrapped as
                    // hexBinary; "é" under UTF-8 becomes C3A9.
                    StringValue input = (StringValue)arguments[0].head();
                    if (input == null)
                    {
                        return EmptySequence.getInstance();
                    }

                    StringValue encname = (StringValue)arguments[1].head();
                    Encoding encoding = StringUtils.EncodingForName(encname.getStringValue());
                    byte[] bytes = encoding
                            .GetBytes(input.getStringValue());
                    return new HexBinaryValue(bytes);
                }
                catch (IOException io)
                {
                    throw new XPathException(io);
                }
            }
        }

        public class StringToUTF8 : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                string s = arguments[0].head().getStringValue();
                // The initial capacity of two entries per UTF-16 unit is only a sizing guess; the
                // list grows as needed.
                List<IntegerValue> byteValues = new List<IntegerValue>(s.Length * 2);
                char next;
                byte[] bytes = new byte[4];
                for (int i = 0; i < s.Length; i++)
                {
                    // The following char, or 0 past the end, is passed along with the current one
                    // so the encoder can see both halves of a surrogate pair.
                    next = (i + 1 < s.Length ?
                        s[i + 1] : (char)0);
                    // getUTF8Encoding writes into the four-byte buffer and returns how many bytes
                    // were used. For example, "A" gives 65 and "é" gives 195 then 169.
                    int len = UTF8CharacterSet.getUTF8Encoding(s[i],
                            next, bytes);
                    for (int k = 0; k < len; k++)
                    {
                        // These are plain integer values, unlike the octets functions, which build
                        // unsignedByte-derived integers.
                        byteValues.Add(new Int64Value(255 & (long)bytes[k]));
                    }
                }

                return SequenceExtent.makeSequenceExtent<IntegerValue>(byteValues);
            }
        }

        public class SystemId : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                NodeInfo node;
                // The zero-argument registration reaches this branch. The context item must be a
                // node, otherwise the error is XPDY0002.
                if (arguments.Length == 0)
                {
                    Item contextItem = context.getContextItem();
                    if (!(contextItem is NodeInfo))
                    {
                        throw new XPathException("Context item for saxon:system-id is not a node", "XPDY0002");
                    }

                    node = (NodeInfo)contextItem;
                }
                else
                {
                    // The one-argument form takes the node from its argument.
                    node = (NodeInfo)arguments[0].head();
                }

                return new StringValue(node.getSystemId());
            }
        }

        public class TunnelParamsFn : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {

                // Parameter values are materialized before they are read. names[p] and getValue(p)
                // are paired by index.
                ParameterSet tunnelParams = context.getTunnelParameters();
                tunnelParams.materializeValues();
                StructuredQName[] names = tunnelParams.getParameterNames();
                ImmMap map = new ImmMap();
                for (int p = 0; p < tunnelParams.size(); p++)
                {
                    // Each value is materialized again before being stored, so the map holds fixed
                    // sequences keyed by the parameter's QName.
                    map.initialPut(new QNameValue(names[p], BuiltInAtomicType.QNAME), tunnelParams.getValue(p).materialize());
                }

                return map;
            }
        }

        public class TypeAnnotationFn : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                // Empty input gives empty. After that the item's kind decides which type name is
                // reported.
                Item item = arguments[0].head();
                if (item == null)
                {
                    return EmptySequence.getInstance();
                }
                else if (item is NodeInfo)
                {
                    // For a node, the schema type's name is returned, or empty when the node
                    // reports no schema type.
                    SchemaType type = ((NodeInfo)item).getSchemaType();
                    if (type == null)
                    {
                        return EmptySequence.getInstance();
                    }
                    return new QNameValue(type.getStructuredQName(), BuiltInAtomicType.QNAME);

                }
                else if (item is AtomicValue)
                {
                    // For an atomic value, its own item type is named; the integer 5 gives
                    // xs:integer.
                    return new QNameValue(((AtomicValue)item).getItemType().getStructuredQName(), BuiltInAtomicType.QNAME);
                }
                else if (item.getGenre() == Genre.EXTERNAL)
                {
                    // For an external object, the QName is made from the simple class name of the
                    // wrapped .NET object, because Type.Name carries no namespace. Maps, arrays
                    // and function items fall through to empty.
                    return new QNameValue(JavaExternalObjectType.classNameToQName(((AnyExternalObject)item).getWrappedObject().GetType().Name), BuiltInAtomicType.QNAME);
                }
                return EmptySequence.getInstance();
            }
        }

        public class UnparsedEntities : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                // The names of the unparsed entities come from the tree that contains the given
                // node. They are copied into a string sequence in the order the enumerator yields
                // them.
                IEnumerator<string> ids = ((NodeInfo)arguments[0].head()).getTreeInfo().getUnparsedEntityNames();
                IList<StringValue> names = new List<StringValue>();
                while (ids.MoveNext())
                {
                    names.Add(new StringValue(ids.Current));
                }

                return SequenceExtent.makeSequenceExtent<StringValue>(names);
            }
        }

        public class ValidCharacter : SystemFunction
        {
            public override Sequence call(XPathContext context, Sequence[] arguments)
            {
                // Because && short-circuits, (int)ch runs only for values from 1 to 1114111. A
                // huge value such as 4294967361 is therefore rejected instead of wrapping to 65.
                long ch = ((IntegerValue)arguments[0].head()).longValue();
                // Code point 0 and everything above 0x10FFFF are rejected before the
                // configuration's checker is consulted; 1114111 itself is checked.
                return BooleanValue.get(ch > 0 && ch <= 1114111 &&
                        context.getConfiguration().getValidCharacterChecker().test((int)ch));
            }
        }

    }
