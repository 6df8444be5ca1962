// Stand-in for the engine classes that the EE configuration, schema compiler and streaming parts
// of SaxonEej name: schema components and documents, validators, streaming watches and feeds,
// optimizer, packages and styles. They hold what they are given; the stand-in validates,
// optimizes and streams nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Saxon.Ejavax.xml.transform;
using Saxon.Ejavax.xml.transform.stream;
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
using Saxon.Hej.str;
using Saxon.Hej.style;
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Hej.value;

namespace Saxon.Ejava.lang
{
    /// <summary>
    /// Imitates Java, JAXP and Saxon HE classes that the EE parts name. Most of them hold what they
    /// are given or return a fixed value. A few do real work: feature lookup by reflection over
    /// FeatureCode, built-in type lookup by name, and regular expressions compiled with the .NET
    /// Regex class.
    /// </summary>
    public class UnsupportedOperationException : NotSupportedException
    {
        public UnsupportedOperationException(string message = null) : base(message) { }
    }

    public class AssertionError : Exception
    {
        public AssertionError(object detail) : base(detail?.ToString()) { }
    }

    public class Runtime
    {
        private static readonly Runtime THE_INSTANCE = new Runtime();
        public static Runtime getRuntime() => THE_INSTANCE;
        public int availableProcessors() => Environment.ProcessorCount;
    }
}

namespace Saxon.Ejavax.xml.transform
{
    public interface Source
    {
        string getSystemId();
    }
}

namespace Saxon.Ejavax.xml.transform.stream
{
    public class StreamSource : Source
    {
        private readonly Stream stream;
        private readonly string systemId;
        public StreamSource(Stream stream) { this.stream = stream; }
        public StreamSource(Stream stream, string systemId) { this.stream = stream; this.systemId = systemId; }
        public string getSystemId() => systemId;
    }
}

namespace Saxon.Hej.type.javaprim
{
    public interface JJ_ResourceResolver { }
}


namespace Saxon.Hej.lib
{
    public class FeatureData
    {
        public readonly int code;
        public readonly string uri;
        public FeatureData(int code, string uri) { this.code = code; this.uri = uri; }
    }

    public static class FeatureIndex
    {
        /// <summary>
        /// The URI is the Saxon namespace followed by the constant's field name, so code 2 gives
        /// that namespace plus EXTERNAL_RESOURCE_THREADS, which is not the form of Saxon's feature
        /// URIs. A code that matches no constant makes First throw InvalidOperationException.
        /// </summary>
        public static FeatureData getData(int code) => new FeatureData(code, NamespaceUri.SAXON + typeof(FeatureCode).GetFields().First(f => (int)f.GetRawConstantValue() == code).Name);
    }

    public static class FeatureCode
    {
        public const int OCCURRENCE_LIMITS = 1, EXTERNAL_RESOURCE_THREADS = 2, SCHEMA_URI_RESOLVER = 3, SCHEMA_URI_RESOLVER_CLASS = 4,
            STREAMABILITY = 5, THRESHOLD_FOR_COMPILING_TYPES = 6, THRESHOLD_FOR_INLINING_FUNCTIONS = 7, MAX_COMPILED_CLASSES = 8,
            BYTE_CODE_EMITTER_CLASS = 9, CLASS_FILE_VERSION_MAJOR = 10, JIT_OF_FUNCTIONS = 11;
    }

    public interface ErrorReporter
    {
        void report(XmlProcessingException error);
    }

    /// <summary>Writes errors to the standard error stream.</summary>
    public class StandardErrorReporter : ErrorReporter
    {
        public void report(XmlProcessingException error) => Console.Error.WriteLine(error.getMessage());
    }

    public interface SchemaURIResolver
    {
        void setConfiguration(Configuration config);
    }

    public interface InvalidityHandler { }

    public class InvalidityHandlerWrappingErrorReporter : InvalidityHandler
    {
        private readonly ErrorReporter reporter;
        public InvalidityHandlerWrappingErrorReporter(ErrorReporter reporter) { this.reporter = reporter; }
    }

    public static class Validation
    {
        public const int STRICT = 1, LAX = 2, PRESERVE = 3, STRIP = 4, SKIP = 4, BY_TYPE = 8;
    }

    public class ParseOptions
    {
        private int validationMode = Validation.SKIP;
        private ErrorReporter errorReporter;
        public void setErrorReporter(ErrorReporter reporter) { errorReporter = reporter; }
        public int getSchemaValidationMode() => validationMode;
        public SpaceStrippingRule getSpaceStrippingRule() => null;
        public SchemaType getTopLevelType() => null;
        public StructuredQName getTopLevelElement() => null;
        public ValidationParams getValidationParams() => null;
        public int getValidationErrorLimit() => int.MaxValue;
        public bool isCheckEntityReferences() => false;
        public bool isContinueAfterValidationErrors() => false;
        public InvalidityHandler getInvalidityHandler() => null;
        public ErrorReporter getErrorReporter() => errorReporter;
    }

    public class ValidationParams { }

    public class StaticQueryContextFactory
    {
        public virtual StaticQueryContext newStaticQueryContext(Configuration config, bool copyFromDefault) => new StaticQueryContext(config);
    }
}

namespace Saxon.Hej.om
{
    public static class StandardNames
    {
        public const int XSLT_EVALUATE_EE = 1, SCHEMA_VALIDATION_EE = 2, XQUERY_UPDATE = 4, XSLT_STREAMING = 8;
    }

    public abstract class SpaceStrippingRule
    {
        public virtual Receiver makeStripper(Receiver next) => next;
    }

    public class IgnorableSpaceStrippingRule : SpaceStrippingRule
    {
        private static readonly IgnorableSpaceStrippingRule THE_INSTANCE = new IgnorableSpaceStrippingRule();
        public static IgnorableSpaceStrippingRule getInstance() => THE_INSTANCE;
    }

    public class FocusTrackingIterator : SequenceIterator
    {
        private readonly SequenceIterator @base;
        public FocusTrackingIterator(SequenceIterator @base) { this.@base = @base; }
        public Item next() => @base.next();
        public void close() => @base.close();
    }

    public class DummyNamespaceResolver
    {
        private static readonly DummyNamespaceResolver THE_INSTANCE = new DummyNamespaceResolver();
        public static DummyNamespaceResolver getInstance() => THE_INSTANCE;
    }
}

namespace Saxon.Hej.type
{
    public class TypeHierarchy
    {
        private readonly Configuration config;
        public TypeHierarchy(Configuration config) { this.config = config; }
    }

    public interface SchemaDeclaration { }

    public static class BuiltInType
    {
        private static readonly Dictionary<string, BuiltInAtomicType> byName = typeof(BuiltInAtomicType).GetFields()
            .Where(f => f.FieldType == typeof(BuiltInAtomicType)).Select(f => (BuiltInAtomicType)f.GetValue(null)).ToDictionary(t => t.getName());
        public static SchemaType getSchemaTypeByLocalName(string local) => byName.TryGetValue(local, out var t) ? t : null;
    }

    public class ValidationFailure
    {
        private readonly string message;
        private string errorCode = "FORG0001";
        private SchemaType schemaType;
        public ValidationFailure(string message) { this.message = message; }
        public void setErrorCode(string code) { errorCode = code; }
        public void setSchemaType(SchemaType type) { schemaType = type; }
        public XPathException makeException() => new XPathException(message, errorCode);
    }

    public class ValidationException : XPathException
    {
        public ValidationException(XPathException cause) : base(cause.Message, cause) { }
    }
}

namespace Saxon.Hej.trans
{
    public enum FunctionStreamability { UNCLASSIFIED, ABSORBING, INSPECTION, FILTER, SHALLOW_DESCENT, DEEP_DESCENT, ASCENT }

    public class XmlProcessingIncident : XmlProcessingException
    {
        /// <summary>
        /// The location argument is dropped, whereas Saxon's incident keeps it for reporting; only
        /// the message and code reach the wrapped XPathException.
        /// </summary>
        public XmlProcessingIncident(string message, string code, Location location) : base(new XPathException(message, code)) { }
        public XmlProcessingIncident asWarning() { setWarning(true); return this; }
    }

    public class SymbolicName
    {
        private readonly int kind;
        private readonly StructuredQName name;
        public SymbolicName(int kind, StructuredQName name) { this.kind = kind; this.name = name; }
        public override bool Equals(object o) => o is SymbolicName s && s.kind == kind && s.name.Equals(name);
        public override int GetHashCode() => HashCode.Combine(kind, name);
    }
}

namespace Saxon.Hej.s9api
{
    public partial class XmlProcessingException
    {
        private bool isWarning;
        public XmlProcessingException(SchemaException e) : this(new XPathException(e.Message)) { }
        public void setWarning(bool w) { isWarning = w; }
        public string getMessage() => getXPathException().Message;
    }
}

namespace Saxon.Hej.expr.parser
{
    /// <summary>A location in a source document.</summary>
    public class Loc : Location
    {
        public static readonly Loc NONE = new Loc(null, -1, -1);
        private readonly string systemId;
        private readonly int line, column;
        public Loc(string systemId, int line, int column) { this.systemId = systemId; this.line = line; this.column = column; }
        public string getSystemId() => systemId;
        public int getLineNumber() => line;
        public int getColumnNumber() => column;
    }

    public class XPathParser
    {
        private readonly StaticContext env;
        public XPathParser(StaticContext env) { this.env = env; }
        public void setAccelerator(object accelerator) { }
        public void setParserExtension(object extension) { }
    }

    public class OptimizerOptions
    {
        public const int JIT = 1, REGEX_CACHE = 2;
        public static readonly OptimizerOptions FULL_HE_OPTIMIZATION = new OptimizerOptions(REGEX_CACHE);
        public static readonly OptimizerOptions FULL_EE_OPTIMIZATION = new OptimizerOptions(JIT | REGEX_CACHE);
        private readonly int options;
        public OptimizerOptions(int options) { this.options = options; }
        public int getOptions() => options;
        public bool isSet(int option) => (options & option) != 0;
        public OptimizerOptions intersect(OptimizerOptions other) => new OptimizerOptions(options & other.options);
    }

    public class Optimizer
    {
        private readonly Configuration config;
        private OptimizerOptions options;
        public Optimizer(Configuration config) { this.config = config; }
        public void setOptimizerOptions(OptimizerOptions options) { this.options = options; }
    }

    public partial class PathMap
    {
        public class PathMapRoot
        {
            /// <summary>
            /// Saxon computes this from the path map, but this stub always returns true.
            /// </summary>
            public bool hasUnknownDependencies() => true;
        }
    }
}

namespace Saxon.Hej.expr
{
    public interface StaticContext { }

    public class ItemMappingFunction
    {
        private readonly Func<Item, Item> f;
        public ItemMappingFunction(Func<Item, Item> f) { this.f = f; }
        public Item mapItem(Item item) => f(item);
    }

    public class XPathContextMajor : XPathContext
    {
        public XPathContextMajor(Configuration config) : base(config) { }
        public class ThreadManager { }
    }

    public static class ReferenceCount
    {
        public const int HAS_MANY = 10;
    }

    public abstract class ComponentInvocation : Expression
    {
        public abstract SymbolicName getSymbolicName();
    }

    public class UserFunctionReference : ComponentInvocation
    {
        private readonly SymbolicName name;
        private UserFunction function;
        public UserFunctionReference(SymbolicName name) { this.name = name; }
        public override SymbolicName getSymbolicName() => name;
        public void setFunction(UserFunction f) { function = f; }
    }
}

namespace Saxon.Hej.expr.instruct
{
    public class UserFunction { }
    public class MemoFunction : UserFunction { }
    public class GlobalVariable { }
    public class GlobalParam : GlobalVariable { }
    public class SlotManager { }
    public class TemplateRule { }

    public class Executable
    {
        private bool schemaAware;
        public void setSchemaAware(bool aware) { schemaAware = aware; }
        public bool createsSecondaryResult() => false;
    }

    public class GlobalParameterSet
    {
        private readonly Dictionary<StructuredQName, Sequence> values = new Dictionary<StructuredQName, Sequence>();
        public void put(StructuredQName name, Sequence value) => values[name] = value;
    }
}

namespace Saxon.Hej.expr.accum
{
    public class AccumulatorRegistry { }
    public class Accumulator { }
}

namespace Saxon.Hej.regex
{
    public class RegularExpression
    {
        private readonly System.Text.RegularExpressions.Regex regex;
        /// <summary>
        /// Saxon compiles its own XPath regex dialect, but here the pattern goes straight to .NET
        /// Regex, so .NET syntax applies. Only the flags i, m, s and x are read, and any other
        /// letter, q included, is ignored where Saxon would reject or apply it.
        /// </summary>
        public RegularExpression(string pattern, string flags)
        {
            var options = System.Text.RegularExpressions.RegexOptions.None;
            if (flags.Contains('i')) options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            if (flags.Contains('m')) options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            if (flags.Contains('s')) options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            if (flags.Contains('x')) options |= System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace;
            regex = new System.Text.RegularExpressions.Regex(pattern, options);
        }
    }
}

namespace Saxon.Hej.query
{
    public class QueryModule
    {
        public CodeInjector getCodeInjector() => null;
    }

    public class CodeInjector
    {
        public void process(XQueryExpression exp) { }
    }

    public class XQueryParser : XPathParser
    {
        public XQueryParser(StaticContext env) : base(env) { }
    }

    public partial class StaticQueryContext
    {
        private bool schemaAware;
        public void setSchemaAware(bool aware) { schemaAware = aware; }
        public bool isSchemaAware() => schemaAware;
    }
}

namespace Saxon.Hej.@event
{
    public delegate Receiver FilterFactoryFunction(Receiver next);

    public class FilterFactory
    {
        private readonly FilterFactoryFunction f;
        public FilterFactory(FilterFactoryFunction f) { this.f = f; }
    }

    /// <summary>Sends every event to two receivers.</summary>
    public class TeeOutputter : ProxyReceiver
    {
        private readonly Receiver second;
        /// <summary>
        /// Saxon's TeeOutputter copies each event to both receivers. Here only the first goes to
        /// the base, and the second is only stored.
        /// </summary>
        public TeeOutputter(Receiver first, Receiver second) : base(first) { this.second = second; }
    }

    public class LocationCopier
    {
        public LocationCopier(bool wholeDocument, string systemId) { }
        public void notifyElementNode(NodeInfo node) { }
    }

    public class PathMaintainer : ProxyReceiver
    {
        public PathMaintainer(Receiver next) : base(next) { }
    }

    public partial class PipelineConfiguration
    {
        private ErrorReporter errorReporter;
        private Controller controller;
        private Saxon.Api.HostLanguage hostLanguage = Saxon.Api.HostLanguage.XSLT;
        private readonly Dictionary<string, object> components = new Dictionary<string, object>();
        private bool recover;
        public ErrorReporter getErrorReporter() => errorReporter;
        public void setErrorReporter(ErrorReporter reporter) { errorReporter = reporter; }
        public Controller getController() => controller;
        public void setController(Controller c) { controller = c; }
        public Saxon.Api.HostLanguage getHostLanguage() => hostLanguage;
        public void setHostLanguage(Saxon.Api.HostLanguage language) { hostLanguage = language; }
        public void setComponent(string name, object value) => components[name] = value;
        public void setCopyInformee(Action<NodeInfo> informee) { }
        public void setRecoverFromValidationErrors(bool recover) { this.recover = recover; }
    }
}

namespace Saxon.Api
{
    public enum HostLanguage { XSLT, XQUERY, XML_SCHEMA, XPATH, UNKNOWN }
}

namespace Saxon.Hej.style
{
    public class StyleNodeFactory
    {
        private readonly Configuration config;
        private readonly Compilation compilation;
        public StyleNodeFactory(Configuration config, Compilation compilation) { this.config = config; this.compilation = compilation; }
        public virtual AccumulatorRegistry makeAccumulatorManager() => new AccumulatorRegistry();
        public virtual PrincipalStylesheetModule newPrincipalModule(XSLPackage node) => new PrincipalStylesheetModule(node);
    }

    public class StylesheetPackage
    {
        private readonly Configuration config;
        private readonly Dictionary<SymbolicName, Component> components = new Dictionary<SymbolicName, Component>();
        private readonly ISet<NamespaceUri> schemaNamespaces = new HashSet<NamespaceUri>();
        public StylesheetPackage(Configuration config) { this.config = config; }
        /// <summary>
        /// The dictionary is never filled, so this always returns null, whereas Saxon returns the
        /// package's named components.
        /// </summary>
        public Component getComponent(SymbolicName name) => components.TryGetValue(name, out var c) ? c : null;
        public ISet<NamespaceUri> getSchemaNamespaces() => schemaNamespaces;
        /// <summary>
        /// Saxon reports the version the package was compiled for, but this stub always returns 30.
        /// </summary>
        public int getHostLanguageVersion() => 30;
        public AccumulatorRegistry getAccumulatorRegistry() => null;
    }

    public class PrincipalStylesheetModule
    {
        public PrincipalStylesheetModule(XSLPackage node) { }
    }

    public class XSLPackage : StyleElement
    {
        public override Expression compile(Compilation exec, ComponentDeclaration decl) => null;
    }

    public class XSLTemplate : StyleElement
    {
        public override Expression compile(Compilation exec, ComponentDeclaration decl) => null;
        public void compileError(string message, string code) => throw new XPathException(message, code);
        public Saxon.Hej.pattern.Pattern getMatch() => new Saxon.Hej.pattern.Pattern(AnyItemType.getInstance());
    }

    public partial class CompilerInfo
    {
        private OptimizerOptions optimizerOptions;
        public void setOptimizerOptions(OptimizerOptions options) { optimizerOptions = options; }
    }
}

namespace Saxon.Hej.trans.packages
{
    public interface IPackageLoader { }
}

namespace Saxon.Hej.trans.rules
{
    public class Rule
    {
        public int getPrecedence() => 0;
        public int getMinImportPrecedence() => 0;
    }
}

namespace Saxon.Hej.serialize
{
    public class UTF8Writer : StreamWriter
    {
        public UTF8Writer(Stream stream) : base(stream, new System.Text.UTF8Encoding(false)) { }
    }
}

namespace Saxon.Hej.lib
{
    public class InvalidityReportGenerator
    {
        public InvalidityReportGenerator(Configuration config) { }
    }
}

namespace Saxon.Hej.expr
{
    public class PendingUpdateList { }
}

namespace Saxon.Eej.xsltextn
{
    public delegate Saxon.Hej.style.StyleElement ExtensionElementCreator(string localName);
}
