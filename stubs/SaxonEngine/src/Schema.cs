// Stand-in for the engine's schema model and schema-document reader (Saxon.Eej.ee.schema, .sdoc,
// .fsa), its validators (Saxon.Eej.ee.validate) and streaming classes (Saxon.Eej.ee.stream and
// below). Components hold what they are given; the stand-in reads no schema document and
// validates and streams nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Saxon.Eej.config;
using Saxon.Eej.ee.schema;
using Saxon.Eej.ee.schema.sdoc;
using Saxon.Ejavax.xml.transform;
using Saxon.Hej;
using Saxon.Hej.@event;
using Saxon.Hej.expr;
using Saxon.Hej.expr.instruct;
using Saxon.Hej.lib;
using Saxon.Hej.om;
using Saxon.Hej.s9api;
using Saxon.Hej.str;
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Hej.value;

namespace Saxon.Eej.ee.schema
{
    /// <summary>A set of schema components, by name.</summary>
    public class PreparedSchema
    {
        private readonly Configuration config;
        private readonly Dictionary<StructuredQName, SchemaType> types = new Dictionary<StructuredQName, SchemaType>();
        private readonly Dictionary<StructuredQName, SchemaDeclaration> elements = new Dictionary<StructuredQName, SchemaDeclaration>();
        private readonly Dictionary<StructuredQName, SchemaDeclaration> attributes = new Dictionary<StructuredQName, SchemaDeclaration>();
        private readonly Dictionary<StructuredQName, object> notations = new Dictionary<StructuredQName, object>();
        private readonly List<GlobalParam> globalParams = new List<GlobalParam>();
        private readonly ISet<NamespaceUri> targetNamespaces = new HashSet<NamespaceUri>();
        private int localLicenseId = -1;

        public PreparedSchema(Configuration config) { this.config = config; }
        public static PreparedSchema merge(PreparedSchema a, PreparedSchema b) { var m = new PreparedSchema(a.config); a.copyTo(m, null); b.copyTo(m, null); return m; }
        public void copyTo(PreparedSchema target, object compiler)
        {
            foreach (var t in types) target.types[t.Key] = t.Value;
            foreach (var e in elements) target.elements[e.Key] = e.Value;
            foreach (var a in attributes) target.attributes[a.Key] = a.Value;
            foreach (var n in notations) target.notations[n.Key] = n.Value;
            target.targetNamespaces.UnionWith(targetNamespaces);
        }
        public int getLocalLicenseId() => localLicenseId;
        public void setLocalLicenseId(int id) { localLicenseId = id; }
        public ISet<NamespaceUri> getTargetNamespaces() => targetNamespaces;
        public SchemaDeclaration getElementDecl(int fingerprint) => elements.TryGetValue(config.getNamePool().getStructuredQName(fingerprint), out var d) ? d : null;
        public SchemaDeclaration getElementDecl(StructuredQName name) => elements.TryGetValue(name, out var d) ? d : null;
        public SchemaDeclaration getAttributeDecl(int fingerprint) => attributes.TryGetValue(config.getNamePool().getStructuredQName(fingerprint), out var d) ? d : null;
        public SchemaDeclaration getAttributeDecl(StructuredQName name) => attributes.TryGetValue(name, out var d) ? d : null;
        public SchemaType getType(StructuredQName name) => types.TryGetValue(name, out var t) ? t : null;
        public object getNotation(StructuredQName name) => notations.TryGetValue(name, out var n) ? n : null;
        public IEnumerable<SchemaType> getExtensionsOfBuiltInType(int fingerprint) => new SchemaType[0];
        public ICollection<GlobalParam> getGlobalParams() => globalParams;
        public void addGlobalParam(GlobalParam param) => globalParams.Add(param);
        /// <summary>
        /// Always reports success; Saxon's PreparedSchema.validate checks the components for
        /// consistency and reports the errors it finds.
        /// </summary>
        public bool validate(object compiler) => true;
    }

    public class SingleNamespaceSchema : PreparedSchema
    {
        private readonly NamespaceUri targetNamespace;
        public SingleNamespaceSchema(Configuration config, NamespaceUri targetNamespace) : base(config) { this.targetNamespace = targetNamespace; getTargetNamespaces().Add(targetNamespace); }
        public NamespaceUri getTargetNamespace() => targetNamespace;
    }

    public static class XMLNamespaceSchema
    {
        /// <summary>
        /// The schema holds only its target namespace with no declarations, whereas Saxon's schema
        /// for the XML namespace declares xml:lang, xml:space, xml:base and xml:id.
        /// </summary>
        public static PreparedSchema buildSchema(Configuration config) => new SingleNamespaceSchema(config, NamespaceUri.XML);
    }

    public static class XSINamespaceSchema
    {
        /// <summary>
        /// Again namespace only; Saxon's version declares xsi:type, xsi:nil, xsi:schemaLocation and
        /// xsi:noNamespaceSchemaLocation.
        /// </summary>
        public static PreparedSchema buildSchema(Configuration config) => new SingleNamespaceSchema(config, NamespaceUri.SCHEMA_INSTANCE);
    }

    public class StandardSchemaResolver : SchemaURIResolver
    {
        private Configuration config;
        private Saxon.Hej.type.javaprim.JJ_ResourceResolver resolver;
        public StandardSchemaResolver(Configuration config) { this.config = config; }
        public void setConfiguration(Configuration config) { this.config = config; }
        public void setResourceResolver(Saxon.Hej.type.javaprim.JJ_ResourceResolver resolver) { this.resolver = resolver; }
    }

    public class SchemaModelLoader
    {
        private readonly Configuration config;
        public SchemaModelLoader(Configuration config) { this.config = config; }
        public PreparedSchema load(Source source) => throw new SchemaException("The engine stand-in reads no compiled schema models");
    }

    public class SchemaModelSerializer
    {
        private readonly Receiver @out;
        private readonly Stack<string> open = new Stack<string>();
        public SchemaModelSerializer(Configuration config, Receiver @out) { this.@out = @out; }
        /// <summary>
        /// Nothing reaches the receiver: serialize writes no output and emitAttribute drops its
        /// arguments, so only the element-name stack changes, while Saxon's serializer emits the
        /// schema component model as XML events.
        /// </summary>
        public void serialize() { }
        public void startElement(string name) => open.Push(name);
        public void emitAttribute(string name, string value) { }
        public void endElement() => open.Pop();
    }

    public class StubFunctionLibrary : Saxon.Hej.functions.FunctionLibrary
    {
        public StubFunctionLibrary(Configuration config) { }
        public void loadSignatures(Saxon.Ejavax.xml.transform.stream.StreamSource source) { }
    }

    public abstract class UserDefinedType : ItemType, SchemaType
    {
        private StructuredQName typeName;
        private int fingerprint;
        public virtual string getName() => typeName?.getLocalPart();
        public void setTypeName(StructuredQName name, int fingerprint) { typeName = name; this.fingerprint = fingerprint; }
        public int getFingerprint() => fingerprint;
        public StructuredQName getStructuredQName() => typeName;
        public IEnumerable<SchemaType> getExtensionTypes() => new SchemaType[0];
        public string getDescription() => typeName?.getDisplayName() ?? "anonymous type";
    }

    public class UserSimpleType : UserDefinedType, SimpleType
    {
        public bool isListType() => false;
        /// <summary>
        /// Null means the derivation is allowed, so every derivation passes here; Saxon returns a
        /// message giving the reason when it is not allowed.
        /// </summary>
        public static string isTypeDerivationOK(SimpleType derived, SchemaType @base, int block) => null;
    }

    public class UserUnionType : UserSimpleType
    {
        private IList<TypeReference> members;
        public UserUnionType(Configuration config) { }
        public void setMemberTypeReferences(IList<TypeReference> members) { this.members = members; }
    }

    public class UserComplexType : UserDefinedType, ComplexType, Location
    {
        public string getPreferredJsonLayout() => "mixed";
        public void makeAutomaton(object compiler) { }
        public Saxon.Eej.ee.schema.fsa.FiniteStateMachine getFiniteStateMachine() => null;
        /// <summary>
        /// Accepts every derivation, where Saxon throws a SchemaException for one that breaks the
        /// derivation rules.
        /// </summary>
        public static void checkTypeDerivation(ComplexType derived, SchemaType @base, int block) { }
    }

    public class TypeReference
    {
        public TypeReference(int fingerprint, Configuration config, Location location) { }
    }

    public class ElementDecl : SchemaDeclaration
    {
        /// <summary>
        /// Fixed false, so conditional type assignment (xs:alternative) is never reported.
        /// </summary>
        public bool hasTypeAlternatives() => false;
    }

    public class AttributeDecl : SchemaDeclaration
    {
        private readonly SimpleType type;
        public AttributeDecl(SimpleType type) { this.type = type; }
        public SimpleType getSimpleType() => type;
    }

    /// <summary>An XPath assertion in a schema: a compiled condition and the variable that holds the value.</summary>
    public class Assertion
    {
        private readonly Saxon.Hej.sxpath.XPathExpression condition;
        private readonly StructuredQName valueVariable;
        public Assertion(Saxon.Hej.sxpath.XPathExpression condition, StructuredQName valueVariable) { this.condition = condition; this.valueVariable = valueVariable; }
        public Saxon.Hej.sxpath.XPathExpression getCondition() => condition;
        public StructuredQName getValueVariable() => valueVariable;
        public void serialize(SchemaModelSerializer serializer) { serializer.startElement("assertion"); serializer.endElement(); }
        public Sequence getComponentAsFunction() => EmptySequence.getInstance();
    }

    public class IdentityConstraint
    {
        public void typeCheck(object compiler, SchemaType type) { }
    }

    public class IdentityConstraintReference
    {
        private readonly IdentityConstraint target;
        public IdentityConstraintReference(IdentityConstraint target) { this.target = target; }
        public object getTarget() => target;
    }
}

namespace Saxon.Eej.ee.schema.fsa
{
    public class FiniteStateMachine
    {
        /// <summary>Why the base machine does not subsume the other, or null; the stand-in builds no machines.</summary>
        public static string subsumesMachine(FiniteStateMachine @base, FiniteStateMachine sub, object compiler) => null;
    }
}

namespace Saxon.Eej.ee.schema.sdoc
{
    public class XSDSchema
    {
        private readonly PreparedSchema schema;
        private readonly NamespaceUri targetNamespace;
        public XSDSchema(PreparedSchema schema, NamespaceUri targetNamespace) { this.schema = schema; this.targetNamespace = targetNamespace; }
        public NamespaceUri getTargetNamespace() => targetNamespace;
        public PreparedSchema getSchema() => schema;
        public ICollection<GlobalParam> getGlobalParams() => schema.getGlobalParams();
        /// <summary>
        /// Fixed zero whatever was read.
        /// </summary>
        public int getErrorCount() => 0;
    }

    public class SchemaDocument
    {
        private readonly TreeInfo document;
        private readonly XSDSchema schema;
        public SchemaDocument(TreeInfo document) { this.document = document; }
        public SchemaDocument(TreeInfo document, XSDSchema schema) { this.document = document; this.schema = schema; }
        public bool isCompiledSchemaDocument() => schema == null;
        public TreeInfo getDocument() => document;
        public XSDSchema getXSDSchema() => schema;
        public NamespaceUri getTargetNamespace() => schema?.getTargetNamespace() ?? NamespaceUri.NULL;
    }

    /// <summary>An element of a schema document.</summary>
    public class SchemaElement : Saxon.Hej.tree.util.Orphan
    {
        private readonly XSDSchema schema;
        public SchemaElement(Configuration config, XSDSchema schema) : base(config) { this.schema = schema; setNodeKind(Saxon.Hej.type.Type.ELEMENT); }
        public XSDSchema getXSDSchema() => schema;
    }

    /// <summary>Reads schema documents; the stand-in has no XSD parser and refuses.</summary>
    public static class SchemaReader
    {
        public static Source getSource(string baseURI, string schemaLocation, object compiler, NamespaceUri expected) => null;
        public static Source[] getSources(string baseURI, string[] locations, object compiler, NamespaceUri expected) => new Source[locations.Length];
        public static SchemaDocument read(Source source, object compiler, PipelineConfiguration pipe, SchemaElement referrer)
            => throw new SchemaException("The engine stand-in reads no schema documents");
    }

    public class SchemaDocumentTransformer
    {
        public SchemaDocumentTransformer(Configuration config, string stylesheet) { }
        public TreeInfo transform(object compiler, PipelineConfiguration pipe, SchemaElement referrer, NodeInfo input, GlobalParameterSet parameters)
            => throw new SchemaException("The engine stand-in runs no schema-document transformations");
    }
}

namespace Saxon.Eej.ee.validate
{
    public class ValidationContext
    {
        /// <summary>
        /// Of all the settings below, only the controller is kept; the error limit, error code,
        /// invalidity handler and the rest are dropped without effect.
        /// </summary>
        private Controller controller;
        public ValidationContext(ConversionRules rules) { }
        public void setInitiatingLocation(Location location) { }
        public void setErrorLimit(int limit) { }
        public void setController(Controller c) { controller = c; }
        public Controller getController() => controller;
        public void setValidationParams(ValidationParams p) { }
        public void setErrorCode(string code) { }
        public void setAttributeInheritor(AttributeInheritor ai) { }
        public void setConstraintChecker(ConstraintChecker c) { }
        public void setAssertionTreeBuilder(AssertionTreeBuilder atb) { }
        public void setInvalidityHandler(InvalidityHandler handler) { }
        public void startValidation(string systemId) { }
    }

    /// <summary>A validating step of the pipeline; the stand-in passes events through.</summary>
    public class ValidatingFilter : ProxyReceiver
    {
        protected ValidationContext validationContext;
        public ValidatingFilter(Receiver next) : base(next) { }
        public void setValidationContext(ValidationContext vc) { validationContext = vc; }
        public void setSystemId(string systemId) { }
        public void setPipelineConfiguration(PipelineConfiguration pipe) { }
    }

    public class EntityValidator : ValidatingFilter { public EntityValidator(Receiver next) : base(next) { } }
    public class IdValidator : ValidatingFilter { public IdValidator(Receiver next) : base(next) { } }
    public class ConstraintChecker : ValidatingFilter { public ConstraintChecker(PipelineConfiguration pipe) : base(null) { } }
    public class XSIAttributeHandler : ValidatingFilter { public XSIAttributeHandler(Receiver next) : base(next) { } }
    public class AttributeInheritor : ValidatingFilter { public AttributeInheritor(Receiver next) : base(next) { } }
    public class DocumentValidator : ValidatingFilter { public DocumentValidator(Receiver next, string errorCode) : base(next) { } }
    public class SkipValidator : ValidatingFilter { public SkipValidator(Receiver next) : base(next) { } }
    public class AssertionTreeBuilder : ValidatingFilter { public AssertionTreeBuilder(Receiver next, bool comments) : base(next) { } }

    public class ValidationStack : ValidatingFilter
    {
        public ValidationStack(Receiver next, int validationMode, SchemaType topLevelType) : base(next) { }
        public void setTopLevelElement(NodeName name) { }
        public void setInitialValidator(ContentValidator v) { }
    }

    public class ContentValidator : ValidatingFilter
    {
        public ContentValidator(Receiver next) : base(next) { }
        public static ContentValidator makeValidatorForType(object parent, SchemaType type, PipelineConfiguration pipe, Receiver next, IList<ValidationFailure> errors) => new ContentValidator(next);
        /// <summary>
        /// Every argument but next is ignored and a pass-through filter comes back; Saxon chooses a
        /// validator suited to the declaration and type, such as a simple-content, complex-content
        /// or skip validator.
        /// </summary>
        public static ContentValidator makeValidator(ElementDecl decl, StructuredQName name, Location location, ValidationContext vc, SchemaType type, int validation, PipelineConfiguration pipe, Receiver next, IList<ValidationFailure> errors) => new ContentValidator(next);
        public void setContainingElement(StructuredQName name, Location location) { }
    }

    public class InvalidityReportGeneratorEE : InvalidityReportGenerator
    {
        public InvalidityReportGeneratorEE(Configuration config) : base(config) { }
    }
}

namespace Saxon.Hej.sxpath
{
    /// <summary>A compiled XPath expression; the stand-in compiles none, so evaluation refuses.</summary>
    public class XPathExpression
    {
        public XPathDynamicContext createDynamicContext() => new XPathDynamicContext();
        public Item evaluateSingle(XPathDynamicContext context) => throw new XPathException("The engine stand-in evaluates no XPath expressions");
    }

    public class XPathDynamicContext
    {
        private readonly Dictionary<StructuredQName, Sequence> variables = new Dictionary<StructuredQName, Sequence>();
        public void setVariable(StructuredQName name, Sequence value) => variables[name] = value;
    }
}
