// Stand-in for the EE-side engine classes that the EE configuration creates (packages, modes,
// streaming instructions, optimizer, XQuery update, IXSL elements, vendor EE functions) and the
// few engine helpers its other parts call. They hold their inputs and let calls pass; the stand-in
// compiles, optimizes, streams and updates nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Saxon.Eej.ee.stream.watch;
using Saxon.Ejavax.xml.transform;
using Saxon.Hej;
using Saxon.Hej.@event;
using Saxon.Hej.expr;
using Saxon.Hej.expr.accum;
using Saxon.Hej.expr.instruct;
using Saxon.Hej.expr.parser;
using Saxon.Hej.functions;
using Saxon.Hej.functions.registry;
using Saxon.Hej.lib;
using Saxon.Hej.om;
using Saxon.Hej.query;
using Saxon.Hej.s9api;
using Saxon.Hej.style;
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Hej.value;

namespace Saxon.Eej.ee.trans
{
    /// <summary>
    /// Imitates Saxon EE engine classes: constructors keep some arguments in fields or drop them,
    /// and most methods do nothing or return a fixed value, so no package is compiled, no input is
    /// streamed and no query is updated. Streamability reports every body as roaming and adds one
    /// reason. Each IXSL element raises a compile error that names its class. The EE vendor
    /// function set loads the PE set from SaxonEej by type name, so those functions come from that
    /// assembly.
    /// </summary>
    public class StylesheetPackageEE : StylesheetPackage { public StylesheetPackageEE(Configuration config) : base(config) { } }
    public class TemplateRuleEE : TemplateRule { }
    public class PackageLoaderEE : PackageLoaderHE { public PackageLoaderEE(Configuration config) : base(config) { } }
    public class PrincipalStylesheetModuleEE : PrincipalStylesheetModule { public PrincipalStylesheetModuleEE(XSLPackage node) : base(node) { } }

    public class ModeEE : SimpleMode
    {
        private readonly ISet<Accumulator> accumulators = new HashSet<Accumulator>();
        public ModeEE(StructuredQName modeName, CompilerInfo compilerInfo) : base(modeName) { }
        public ISet<Accumulator> getAccumulators() => accumulators;
    }

    public class AccumulatorRegistryEE : AccumulatorRegistry
    {
        public static void registerSelectedAccumulators(WatchManager wm, ISet<Accumulator> accumulators) { }
    }
}

namespace Saxon.Eej.ee.stream
{
    public enum Posture { GROUNDED, STRIDING, CRAWLING, CLIMBING, ROAMING }

    public class PostureAndSweep
    {
        private readonly Posture posture;
        public PostureAndSweep(Posture posture) { this.posture = posture; }
        public Posture getPosture() => posture;
    }

    /// <summary>Streamability analysis; the stand-in finds nothing streamable.</summary>
    public static class Streamability
    {
        public static PostureAndSweep getStreamability(Expression body, ContextItemStaticInfoEE info, IList<string> reasons)
        {
            reasons.Add("streamability is not analysed by the engine stand-in");
            return new PostureAndSweep(Posture.ROAMING);
        }
    }

    public class ContextItemStaticInfoEE : ContextItemStaticInfo
    {
        public static readonly ContextItemStaticInfoEE DEFAULT = new ContextItemStaticInfoEE(AnyItemType.getInstance(), true);
        public ContextItemStaticInfoEE(ItemType itemType, bool maybeUndefined) : base(itemType, maybeUndefined) { }
        public void setStrictStreamabilityRules(bool strict) { }
        public void setContextPostureStriding() { }
    }

    public class StreamInstr : Instruction
    {
        private readonly Expression href, body;
        public StreamInstr(Expression href, Expression body, ParseOptions options) { this.href = href; this.body = body; }
        public void setLocation(Location location) { }
        public void setRetainedStaticContext(RetainedStaticContext rsc) { }
        public void checkStreamability(IList<string> reasons, bool allowExtensions, bool strict) { }
        public Expression prepareForStreaming(PackageData packageData) => this;
    }

    public class StreamableUserFunction : UserFunction { }
}

namespace Saxon.Eej.ee.optim
{
    public class OptimizerEE : Optimizer { public OptimizerEE(Configuration config) : base(config) { } }
    public class SlotManagerEE : SlotManager { }
    public class QuickXPathParser { }

    public static class SearchableValue
    {
        public static GroundedValue makeSearchableValue(SequenceIterator iter) => SequenceTool.toGroundedValue(iter);
    }
}

namespace Saxon.Eej.ee.update
{
    public class PendingUpdateListImpl : PendingUpdateList { }
    public class XQueryParserExtensionEE : Saxon.Eej.expr.parser.ParserExtension { public XQueryParserExtensionEE(bool updating) { } }

    public class Projector : ProxyReceiver
    {
        public Projector(PathMap.PathMapRoot map, Receiver next) : base(next) { }
    }

    public class XQueryExpressionEE : XQueryExpression
    {
        public XQueryExpressionEE(Expression exp, QueryModule mainModule, bool streaming) : base(exp?.ToString()) { }
        /// <summary>
        /// Saxon builds the path map from the query's expression tree, but this stub returns an
        /// empty map, and that map's getContextDocumentRoot gives null.
        /// </summary>
        public PathMap getPathMap() => new PathMap();
    }
}

namespace Saxon.Hej.expr.parser
{
    public partial class PathMap
    {
        public PathMapRoot getContextDocumentRoot() => null;
    }
}

namespace Saxon.Eej.expr
{
    public class StaticQueryContextEE : StaticQueryContext
    {
        public StaticQueryContextEE(Configuration config, bool copyFromDefault) : base(config) { }
    }
}

namespace Saxon.Eej.expr.parser
{
    /// <summary>Base of the parser extensions that add PE and EE syntax.</summary>
    public abstract class ParserExtension { }
}

namespace Saxon.Eej.expr
{
    public class XQueryParserExtensionPE : Saxon.Eej.expr.parser.ParserExtension { }
}

namespace Saxon.Eej.ee.extfn
{
    /// <summary>The EE vendor set: the PE vendor functions, which the EE assembly supplies.</summary>
    public class VendorFunctionSetEE : BuiltInFunctionSet
    {
        private static readonly Lazy<VendorFunctionSetEE> THE_INSTANCE = new Lazy<VendorFunctionSetEE>(() => new VendorFunctionSetEE());
        public static VendorFunctionSetEE getInstance() => THE_INSTANCE.Value;
        private VendorFunctionSetEE() { importFunctionSet(loadFunctionSet("Saxon.Eej.functions.extfn.VendorFunctionSetPE, SaxonEej")); }
        public override NamespaceUri getNamespace() => NamespaceUri.SAXON;
        public override string getConventionalPrefix() => "saxon";
    }
}

namespace Saxon.Eej.xsltextn.style
{
    /// <summary>Saxon extension elements; the stand-in knows none.</summary>
    public static class SaxonElementFactoryEE
    {
        public static readonly Saxon.Eej.xsltextn.ExtensionElementCreator FACTORY = localName => null;
    }

    public static class Saxon6ElementFactory
    {
        public static readonly Saxon.Eej.xsltextn.ExtensionElementCreator FACTORY = localName => null;
    }
}

namespace Saxon.Eej.ee.extfn.js
{
    /// <summary>IXSL elements that only SaxonJS runs.</summary>
    public abstract class IXSLBrowserElement : StyleElement
    {
        public override bool isInstruction() => true;
        public override Expression compile(Compilation exec, ComponentDeclaration decl) { compileError(GetType().Name + " is available only in SaxonJS"); return null; }
    }

    public class IXSLScheduleAction : IXSLBrowserElement { }
    public class IXSLSetAttribute : IXSLBrowserElement { }
    public class IXSLRemoveAttribute : IXSLBrowserElement { }
    public class IXSLSetProperty : IXSLBrowserElement { }
    public class IXSLRemoveProperty : IXSLBrowserElement { }
    public class IXSLSetStyle : IXSLBrowserElement { }
}

namespace Saxon.Eej.xsltextn.instruct
{
    /// <summary>saxon:assign; the stand-in keeps its variable but does not run it.</summary>
    public class Assign : Instruction
    {
        private readonly Expression select;
        private GlobalVariable variable;
        public Assign(Expression select) { this.select = select; }
        public void fixup(GlobalVariable variable) { this.variable = variable; }
    }

    public class DeepUpdate : Instruction
    {
        private readonly Expression root, select, action;
        public DeepUpdate(Expression root, Expression select, Expression action) { this.root = root; this.select = select; this.action = action; }
    }
}

namespace Saxon.Hej.functions
{
    public delegate Sequence CallableDelegate(XPathContext context, Sequence[] arguments);

    public class CallableFunction : AbstractFunction
    {
        private readonly int arity;
        private readonly CallableDelegate callable;
        private readonly FunctionItemType type;
        public CallableFunction(int arity, CallableDelegate callable, FunctionItemType type) { this.arity = arity; this.callable = callable; this.type = type; }
        public override int getArity() => arity;
        public override StructuredQName getFunctionName() => null;
        public override Sequence call(XPathContext context, Sequence[] args) => callable(context, args);
    }

    public class AtomicConstructorFunction : AbstractFunction
    {
        private readonly AtomicType targetType;
        public AtomicConstructorFunction(AtomicType targetType, object resolver) { this.targetType = targetType; }
        public override int getArity() => 1;
        public override StructuredQName getFunctionName() => targetType.getStructuredQName();
        /// <summary>
        /// Saxon's constructor function casts its single argument to targetType, but this stub
        /// throws an XPathException on every call.
        /// </summary>
        public override Sequence call(XPathContext context, Sequence[] args) => throw new XPathException("Casting is not carried by the engine stand-in");
    }

    public class FunctionLiteral : Literal
    {
        public FunctionLiteral(FunctionItem f) : base(f) { }
    }

    public static class DocumentFn
    {
        /// <summary>
        /// Saxon's makeDoc fetches and parses the document at href, but this stub throws an
        /// XPathException with code FODC0002 for every href.
        /// </summary>
        public static NodeInfo makeDoc(string href, string baseURI, PackageData pd, ParseOptions options, XPathContext context, Location location, bool silent)
            => throw new XPathException("The engine stand-in parses no documents: " + href, "FODC0002");
    }
}

namespace Saxon.Hej.pattern
{
    public class NodeSelector : NodeTest
    {
        private readonly Func<NodeInfo, bool> predicate;
        private NodeSelector(Func<NodeInfo, bool> predicate) { this.predicate = predicate; }
        public static NodeSelector of(Func<NodeInfo, bool> predicate) => new NodeSelector(predicate);
        public override bool matches(NodeInfo node) => predicate(node);
    }

    public class Pattern
    {
        private readonly ItemType itemType;
        public Pattern(ItemType itemType) { this.itemType = itemType; }
        public ItemType getItemType() => itemType;
    }
}

namespace Saxon.Hej.tree.iter
{
    public interface AtomicIterator : SequenceIterator { }
}

namespace Saxon.Hej.value
{
    public static partial class Whitespace
    {
        /// <summary>Splits a string at whitespace into string values.</summary>
        public class Tokenizer : Saxon.Hej.tree.iter.AtomicIterator
        {
            private readonly Queue<string> tokens;
            public Tokenizer(Saxon.Hej.str.UnicodeString input) { tokens = new Queue<string>(input.ToString().Split(new[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)); }
            public Item next() => tokens.Count == 0 ? null : new StringValue(tokens.Dequeue());
        }
    }
}

namespace Saxon.Hej.trace
{
    public partial class ExpressionPresenter
    {
        public class ExportOptions
        {
            public StylesheetPackage rootPackage;
            public string target;
            public int targetVersion;
        }

        private ExportOptions options;
        public void setOptions(ExportOptions options) { this.options = options; }
        public void init(Configuration config, object destination, bool checksum) { }
    }

    public class ExpressionPresenterToJson
    {
        public ExpressionPresenterToJson(Saxon.Hej.serialize.JSONEmitter emitter, PipelineConfiguration pipe) { }
    }
}

namespace Saxon.Eej.ee.schema
{
    public class TypeHierarchyEE : TypeHierarchy
    {
        public TypeHierarchyEE(Configuration config) : base(config) { }
    }

    public static class NamespaceStatus
    {
        public const int Unavailable = 0, Loaded = 1, Surrogate = 2, Sealed = 3;
    }
}
