// Stand-in for the engine's configuration surface that the EE configuration overrides
// (Saxon.Hej.Configuration's factory and schema methods, Saxon.Eej.config.ProfessionalConfiguration),
// and for licence loading. Licence loading never finds a licence: every licensed feature is
// refused with a LicenseException, and no key or setting changes that.
using System;
using System.Collections.Generic;
using System.IO;
using Saxon.Ejava.lang;
using Saxon.Ejavax.xml.transform;
using Saxon.Ejavax.xml.transform.stream;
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
using Saxon.Hej.regex;
using Saxon.Hej.str;
using Saxon.Hej.style;
using Saxon.Hej.trace;
using Saxon.Hej.trans;
using Saxon.Hej.trans.packages;
using Saxon.Hej.type;
using Saxon.Hej.type.javaprim;
using Saxon.Eej.xsltextn;

namespace Saxon.Hej
{
    public partial class Configuration
    {
        public const int XSD11 = 11;
        /// <summary>
        /// The set is never filled, so contains gives false for every code; Saxon's own
        /// booleanFeatures holds the codes of all its boolean-valued features.
        /// </summary>
        public static readonly IntSetLookup booleanFeatures = new IntSetLookup();

        protected OptimizerOptions optimizerOptions = OptimizerOptions.FULL_HE_OPTIMIZATION;
        protected CompilerInfo defaultXsltCompilerInfo = new CompilerInfo();
        protected StaticQueryContext defaultStaticQueryContext;
        protected TypeHierarchy typeHierarchy;
        protected int xsdVersion = XSD11;
        protected Optimizer optimizer;
        private StaticQueryContextFactory staticQueryContextFactory = new StaticQueryContextFactory();
        private readonly ParseOptions parseOptions = new ParseOptions();
        private readonly Dictionary<NamespaceUri, ExtensionElementCreator> extensionElementCreators = new Dictionary<NamespaceUri, ExtensionElementCreator>();

        public class IntSetLookup
        {
            private readonly HashSet<int> set = new HashSet<int>();
            public bool contains(int i) => set.Contains(i);
        }

        // ---- licensing: the base edition has no licensed features
        private bool licenseFound;
        private bool licenseNotFound;
        protected bool isLicenseFound() => licenseFound;
        protected bool isLicenseNotFound() => licenseNotFound;
        protected void setLicenseNotFound() { licenseNotFound = true; licenseFound = false; }
        protected internal virtual void loadLicense() { setLicenseNotFound(); throw new LicenseException("No license is available in this edition", LicenseException.NOT_FOUND); }
        protected internal virtual void forceLoadLicense() => loadLicense();
        protected internal virtual void setLicensedFeatures() { }
        protected internal virtual bool testFeature(int feature) => false;
        protected internal virtual void needEnterpriseEdition() => throw new UnsupportedOperationException("This operation requires Saxon-EE");
        /// <summary>Secondary (package-local) licences: none is ever registered.</summary>
        protected bool isFeatureAllowedBySecondaryLicense(int localLicenseId, int feature) => false;
        /// <summary>A field of the loaded licence; with no licence there is none.</summary>
        protected string getFeature(string licenseField) => null;
        protected void reportIfMissingLicenseFeature(int feature, string name)
        {
            if (!testFeature(feature)) throw new LicenseException("Requested feature (" + name + ") requires a license", LicenseException.WRONG_FEATURES);
        }
        public virtual void checkLicensedFeature(int feature, string name, int localLicenseId)
            => throw new LicenseException("Requested feature (" + name + ") requires Saxon-EE", LicenseException.WRONG_CONFIGURATION);

        // ---- properties and features
        private readonly Dictionary<string, bool> booleanProperties = new Dictionary<string, bool>();
        public bool getBooleanProperty(Feature<bool> feature) => booleanProperties.TryGetValue(feature.name, out var b) ? b : feature.defaultValue;
        protected void internalSetBooleanProperty(Feature<bool> feature, bool value) => booleanProperties[feature.name] = value;
        /// <summary>
        /// Only stores the value under the feature's URI, with no type check and no effect on other
        /// settings, where Saxon's setFeature checks the value and applies it to the configuration.
        /// </summary>
        public virtual void setFeature(FeatureData feature, object value) => properties[feature.uri] = value;
        protected internal virtual object getFeature(FeatureData feature) => properties.TryGetValue(feature.uri, out var v) ? v : null;
        protected int requireInteger(string featureName, object value) => value is int i ? i : int.TryParse(value?.ToString(), out int j) ? j : throw new Saxon.Ejava.lang.IllegalArgumentException(featureName + " must be an integer");
        protected string requireString(string featureName, object value) => value as string ?? throw new Saxon.Ejava.lang.IllegalArgumentException(featureName + " must be a string");
        /// <summary>
        /// The required type and featureName go unused: any type Type.GetType can load is created,
        /// and a name that doesn't resolve throws, where Saxon also rejects an instance that isn't
        /// of the required class.
        /// </summary>
        protected object instantiateClassName(string featureName, object value, System.Type required)
            => Activator.CreateInstance(System.Type.GetType(value.ToString(), true));

        public virtual string getEditionCode() => "HE";
        /// <summary>
        /// Fixed at false whatever the timing feature is set to, where Saxon reports whether timing
        /// is switched on.
        /// </summary>
        public bool isTiming() => false;
        public Saxon.Callbacks.StandardLogger getLogger() => new Saxon.Callbacks.StandardLogger();
        public ParseOptions getParseOptions() => parseOptions;
        public bool isValidationWarnings() => false;
        public object getDebugger() => null;
        public ErrorReporter makeErrorReporter() => new StandardErrorReporter();
        public void setStaticQueryContextFactory(StaticQueryContextFactory factory) { staticQueryContextFactory = factory; }
        public void setExtensionElementCreator(NamespaceUri uri, ExtensionElementCreator creator) => extensionElementCreators[uri] = creator;

        // ---- factories the EE configuration overrides
        protected internal virtual StaticQueryContext makeStaticQueryContext(bool copyFromDefault) => staticQueryContextFactory.newStaticQueryContext(this, copyFromDefault);
        public virtual StyleNodeFactory makeStyleNodeFactory(Compilation compilation) => new StyleNodeFactory(this, compilation);
        public virtual StylesheetPackage makeStylesheetPackage() => new StylesheetPackage(this);
        public virtual AccumulatorRegistry makeAccumulatorRegistry() => new AccumulatorRegistry();
        public virtual BuiltInFunctionSet getVendorFunctionSet() => VendorFunctionSetHE.getInstance();
        public virtual UserFunction newUserFunction(bool memoFunction, FunctionStreamability streamability) => new UserFunction();
        public virtual TypeHierarchy getTypeHierarchy() => typeHierarchy ??= new TypeHierarchy(this);
        public virtual InvalidityReportGenerator createValidityReporter() => new InvalidityReportGenerator(this);
        public virtual IPackageLoader makePackageLoader() => new PackageLoaderHE(this);
        /// <summary>
        /// language and updating are ignored, so an XPath parser comes back even for XQuery, where
        /// Saxon gives an XQuery parser for that language.
        /// </summary>
        public virtual XPathParser newExpressionParser(string language, bool updating, StaticContext env) => new XPathParser(env);
        public virtual ExpressionPresenter newExpressionExporter(string target, Stream destination, StylesheetPackage rootPackage) { needEnterpriseEdition(); return null; }
        public virtual PendingUpdateList newPendingUpdateList() { needEnterpriseEdition(); return null; }
        public virtual SchemaURIResolver makeSchemaURIResolver(JJ_ResourceResolver resolver) => null;
        public virtual FilterFactory makeDocumentProjector(PathMap.PathMapRoot map) { needEnterpriseEdition(); return null; }
        public virtual FilterFactory makeDocumentProjector(XQueryExpression exp) { needEnterpriseEdition(); return null; }
        public virtual Func<SequenceIterator, FocusTrackingIterator> getFocusTrackerFactory(Executable exec, bool multithreaded) => seq => new FocusTrackingIterator(seq);
        public virtual bool isStreamabilityEnabled() => false;
        public virtual Receiver makeStreamingTransformer(Mode mode, ParameterSet ordinaryParams, ParameterSet tunnelParams, Outputter @out, XPathContext context)
            => throw new XPathException("Streaming requires Saxon-EE", "XTSE3430");
        /// <summary>
        /// hrefExp and the parse options are dropped and the body comes back unchanged, so no
        /// document is read; Saxon HE instead builds an instruction that loads the document and
        /// evaluates the body against it.
        /// </summary>
        public virtual Expression makeStreamInstruction(Expression hrefExp, Expression body, bool streaming, ParseOptions options, PackageData packageData, Saxon.Hej.s9api.Location location, RetainedStaticContext rsc)
            => body;
        public virtual void checkStrictStreamability(XSLTemplate template, Expression body) { }
        public virtual bool isStreamedNode(NodeInfo node) => false;
        public virtual OptimizerOptions getOptimizerOptions() => optimizerOptions;
        public virtual OptimizerOptions getPermittedOptimizerOptions() => OptimizerOptions.FULL_HE_OPTIMIZATION;
        public virtual Optimizer obtainOptimizer() => optimizer ??= new Optimizer(this);
        public virtual Optimizer obtainOptimizer(OptimizerOptions options) { var o = new Optimizer(this); o.setOptimizerOptions(options); return o; }
        public virtual bool isJITEnabled() => false;
        public virtual XQueryExpression makeXQueryExpression(Expression exp, QueryModule mainModule, bool streaming) => new XQueryExpression(exp?.ToString());
        /// <summary>
        /// hostLanguage and warnings are ignored, where Saxon hands them to its own regex compiler,
        /// which uses the host language to choose between XSD and XPath regex syntax.
        /// </summary>
        public virtual RegularExpression compileRegularExpression(UnicodeString regex, string flags, string hostLanguage, IList<string> warnings) => new RegularExpression(regex.ToString(), flags);
        public virtual SlotManager makeSlotManager() => new SlotManager();
        public virtual SequenceIterator getMultithreadedItemMappingIterator(SequenceIterator @base, ItemMappingFunction action) => new ItemMappingIterator(@base, action);
        public virtual GroundedValue makeSequenceExtent(Expression expression, int @ref, XPathContext context) => SequenceTool.toGroundedValue(expression.iterate(context));
        public virtual void declareBuiltInExtensionElementNamespaces() { }
        public virtual ContextItemStaticInfo makeContextItemStaticInfo(ItemType itemType, bool maybeUndefined) => new ContextItemStaticInfo(itemType, maybeUndefined);
        public virtual ContextItemStaticInfo getDefaultContextItemStaticInfo() => new ContextItemStaticInfo(AnyItemType.getInstance(), true);
        public virtual SimpleMode makeMode(StructuredQName modeName, CompilerInfo compilerInfo) => new SimpleMode(modeName);
        public virtual TemplateRule makeTemplateRule() => new TemplateRule();
        public virtual XPathContextMajor.ThreadManager makeThreadManager() => null;
        public virtual CompilerInfo makeCompilerInfo() => new CompilerInfo();

        // ---- schema: the base edition has no schema processor
        public virtual NamespaceUri readSchema(PipelineConfiguration pipe, string baseURI, string schemaLocation, NamespaceUri expected) { needEnterpriseEdition(); return null; }
        public virtual void readMultipleSchemas(PipelineConfiguration pipe, string baseURI, IList<string> schemaLocations, NamespaceUri expected) => needEnterpriseEdition();
        public virtual NamespaceUri readInlineSchema(NodeInfo root, NamespaceUri expected, ErrorReporter errorReporter) { needEnterpriseEdition(); return null; }
        public virtual void addSchemaSource(Source schemaSource, ErrorReporter errorReporter) => needEnterpriseEdition();
        public virtual void addSchemaForBuiltInNamespace(NamespaceUri @namespace) { }
        public virtual bool isSchemaAvailable(NamespaceUri targetNamespace) => false;
        public virtual ISet<NamespaceUri> getImportedNamespaces() => new HashSet<NamespaceUri>();
        public virtual void sealNamespace(NamespaceUri @namespace) { }
        public virtual ICollection<GlobalParam> getDeclaredSchemaParameters() => new List<GlobalParam>();
        public virtual IEnumerable<SchemaType> getExtensionsOfType(SchemaType type) => new SchemaType[0];
        public virtual void importComponents(Source source) => needEnterpriseEdition();
        public virtual FunctionLibrary loadStubFunctionLibrary(StreamSource jsonSignatures) { needEnterpriseEdition(); return null; }
        public virtual void exportComponents(Receiver @out) => needEnterpriseEdition();
        public virtual void clearSchemaCache() { }
        public virtual SchemaDeclaration getElementDeclaration(int fingerprint) => null;
        public virtual SchemaDeclaration getElementDeclaration(StructuredQName qName) => null;
        public virtual SchemaDeclaration getAttributeDeclaration(int fingerprint) => null;
        public virtual SchemaDeclaration getAttributeDeclaration(StructuredQName attributeName) => null;
        public virtual SchemaType getSchemaType(StructuredQName name) => name.hasURI(NamespaceUri.SCHEMA) ? BuiltInType.getSchemaTypeByLocalName(name.getLocalPart()) : null;
        public virtual ItemType makeUserUnionType(IList<AtomicType> memberTypes) => null;
        public virtual bool isDeclaredNotation(NamespaceUri uri, string local) => false;
        public virtual void checkTypeDerivationIsOK(SchemaType derived, SchemaType @base, int block) { }
        public virtual void prepareValidationReporting(XPathContext context, ParseOptions options) { }
        public virtual Receiver getDocumentValidator(Receiver receiver, string systemId, ParseOptions validationOptions, Saxon.Hej.s9api.Location initiatingLocation) => receiver;
        public virtual Receiver getElementValidator(Receiver receiver, ParseOptions options, Saxon.Hej.s9api.Location location) => receiver;
        public virtual SimpleType validateAttribute(StructuredQName nodeName, UnicodeString value, int validation) => BuiltInAtomicType.UNTYPED_ATOMIC;
        public virtual Receiver getAnnotationStripper(Receiver destination) => destination;
    }
}

namespace Saxon.Eej.config
{
    using Saxon.Hej;

    /// <summary>The PE configuration: licensed features need a licence, and licence loading never finds one.</summary>
    public class ProfessionalConfiguration : Configuration
    {
        /// <summary>
        /// No file is searched for or read, where Saxon-PE looks for a licence file and loads it,
        /// so here isLicensedFeature is false and checkLicensedFeature throws for every feature.
        /// </summary>
        protected internal override void loadLicense()
        {
            setLicenseNotFound();
            throw new LicenseException("No license file found", LicenseException.NOT_FOUND);
        }

        public override bool isLicensedFeature(int feature)
        {
            if (!isLicenseFound() && !isLicenseNotFound())
            {
                try { loadLicense(); }
                catch (LicenseException) { return false; }
            }
            return isLicenseFound() && testFeature(feature);
        }

        public override void checkLicensedFeature(int feature, string name, int localLicenseId)
        {
            if (!isLicenseFound())
            {
                try { loadLicense(); }
                catch (LicenseException e) { throw new LicenseException(e.Message + ". A license is needed to use " + name, e.getReason()); }
            }
            reportIfMissingLicenseFeature(feature, name);
        }

        public override string getEditionCode() => "PE";

        /// <summary>The PE vendor function set, which the EE assembly supplies.</summary>
        public override BuiltInFunctionSet getVendorFunctionSet() => BuiltInFunctionSet.loadFunctionSet("Saxon.Eej.functions.extfn.VendorFunctionSetPE, SaxonEej");
    }
}

namespace Saxon.Eej.config.pe
{
    using Saxon.Hej;

    public class StyleNodeFactoryPE : StyleNodeFactory
    {
        public StyleNodeFactoryPE(Configuration config, Compilation compilation) : base(config, compilation) { }
    }
}
