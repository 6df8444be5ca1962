using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Saxon.Eej.ee.extfn;
using Saxon.Eej.ee.extfn.js;
using Saxon.Eej.ee.schema;
using Saxon.Eej.ee.schema.sdoc;
using Saxon.Eej.ee.stream;
using Saxon.Eej.ee.stream.feed;
using Saxon.Eej.ee.stream.om;
using Saxon.Eej.ee.stream.watch;
using Saxon.Eej.ee.validate;
using Saxon.Eej.xsltextn.style;
using Saxon.Eej.ee.config;
using Saxon.Eej.ee.optim;
using Saxon.Eej.expr;
using Saxon.Eej.ee.trans;
using Saxon.Eej.ee.parallel;
using Saxon.Eej.trans;
using Saxon.Eej.ee.update;
using Saxon.Hej;
using Saxon.Hej.expr;
using Saxon.Hej.expr.accum;
using Saxon.Hej.expr.instruct;
using Saxon.Hej.expr.parser;
using Saxon.Hej.functions;
using Saxon.Hej.functions.registry;
using Saxon.Hej.lib;
using Saxon.Hej.om;
using Saxon.Hej.pattern;
using Saxon.Hej.query;
using Saxon.Hej.regex;
using Saxon.Hej.serialize;
using Saxon.Hej.style;
using Saxon.Hej.trace;
using Saxon.Hej.trans;
using Saxon.Hej.trans.packages;
using Saxon.Hej.type;
using Saxon.Hej.@event;

using Saxon.Ejava.lang;
using Saxon.Ejava.util;
using Saxon.Ejavax.xml.transform;
using Saxon.Ejavax.xml.transform.stream;

using Saxon.Impl.Helpers;

using Saxon.Ejava.time;
using Saxon.Hej.str;
using Saxon.Hej.type.javaprim;

namespace Saxon.Eej.config
{
    /// <summary>
    /// This subclass of Configuration is the one normally used for Saxon-EE.
    /// </summary>
    public sealed class EnterpriseConfiguration : ProfessionalConfiguration
    {
        private int licensedFeatures; // initialized to 0
        Dictionary<NamespaceUri, int> namespaceStatus = new Dictionary<NamespaceUri, int>();
        private int[] occurrenceLimits = new int[] { 100, 250 };
        private SchemaURIResolver schemaURIResolver;
        private readonly SchemaURIResolver standardSchemaResolver;
        private PreparedSchema superSchema;
        private int resultDocumentThreadsLimit = Runtime.getRuntime().availableProcessors();
        private long regexAttempts = 0;
        private int thresholdForCompilingTypes = 100;
        private int thresholdForInliningFunctions = 100;
        private int maxCompiledClasses = 10000;
        private MultithreadingFactory multithreadingFactory;

        private Optional<bool> streamabilityEnabled = Optional<bool>.empty();
        private readonly ConcurrentDictionary<String, RegularExpression> regexCache = new ConcurrentDictionary<String, RegularExpression>();

        public EnterpriseConfiguration()
        {
            multithreadingFactory = new MultithreadingFactory(this);
            internalSetBooleanProperty(Feature<bool>.ALLOW_MULTITHREADING, true);
            setStaticQueryContextFactory(new EnterpriseStaticQueryContextFactory(this));
            optimizerOptions = OptimizerOptions.FULL_EE_OPTIMIZATION;
            defaultXsltCompilerInfo.setOptimizerOptions(optimizerOptions);
            standardSchemaResolver = new StandardSchemaResolver(this);
            superSchema = new PreparedSchema(this);
        }

        ///
        /// The makeStaticQueryContext() method is overridden to create a StaticQueryContextEE object
        ///
        /// @param copyFromDefault set to true if values are to be initialized to the values in the default static context
        /// @return the new StaticQueryContext
        ///
        protected internal override StaticQueryContext makeStaticQueryContext(bool copyFromDefault)
        {
            StaticQueryContext ssqc = base.makeStaticQueryContext(copyFromDefault);
            if (defaultStaticQueryContext != null)
            {
                ssqc.setSchemaAware(defaultStaticQueryContext.isSchemaAware());
            }
            return ssqc;
        }

        ///
        /// Get the configuration code for the edition
        ///
        /// @return the string "EE", identifying this as the Enterprise Edition.
        ///

        public override String getEditionCode()
        {
            return "EE";
        }

        ///
        /// Set a configuration property
        ///
        /// @param name  The name of the property to be set
        /// @param value The value of the property

        public override void setFeature(FeatureData feature, Object value)
        {
            int id = feature.code;
            String featureName = FeatureIndex.getData(id).uri;
            switch (id)
            {
                case FeatureCode.OCCURRENCE_LIMITS:
                    {
                        String stringVal = value.ToString();
                        int comma = stringVal.IndexOf(',');
                        // The comma must come after at least one character. This rejects ",5" and
                        // input with no comma. For example, "100,250" splits at index 3 into 100
                        // and 250.
                        if (comma < 1)
                        {
                            throw new IllegalArgumentException("Value of " + featureName + "must be two integers, comma-separated");
                        }
                        try
                        {
                            int min = Utils.ParseInt(stringVal.Substring(0, comma));
                            int max = Utils.ParseInt(stringVal.Substring(comma + 1));
                            // setOccurrenceLimits rejects values where min is less than 1 or min
                            // is not less than max. Its IllegalArgumentException is not caught
                            // here, so it passes through with its own message.
                            setOccurrenceLimits(min, max);
                        }
                        catch (NumberFormatException e)
                        {
                            throw new IllegalArgumentException("Value of " + featureName + "must be two integers, comma-separated");
                        }
                        break;
                    }
                case FeatureCode.EXTERNAL_RESOURCE_THREADS:
                    {
                        resultDocumentThreadsLimit = requireInteger(featureName, value);
                        break;
                    }
                case FeatureCode.SCHEMA_URI_RESOLVER:
                    if (!(value is SchemaURIResolver))
                    {
                        throw new IllegalArgumentException("SCHEMA_URI_RESOLVER value must be an instance of net.sf.saxon.lib.SchemaURIResolver");
                    }
                    setSchemaURIResolver((SchemaURIResolver)value);
                    break;
                case FeatureCode.SCHEMA_URI_RESOLVER_CLASS:
                    setSchemaURIResolver((SchemaURIResolver)instantiateClassName(featureName, value, typeof(SchemaURIResolver)));
                    break;
                case FeatureCode.STREAMABILITY:
                    switch (requireString(featureName, value))
                    {
                        case "off":
                            setStreamabilityEnabled(false);
                            break;
                        case "standard":
                            setStreamabilityEnabled(true);
                            break;
                        case "extended":
                            throw new IllegalArgumentException("The value STREAMABILITY = 'extended' is no longer recognized");
                        default:
                            throw new IllegalArgumentException("Unrecognized value STREAMABILITY = '" + value + "': must be 'off' or 'standard'");
                    }
                    break;
                case FeatureCode.THRESHOLD_FOR_COMPILING_TYPES:
                    thresholdForCompilingTypes = requireInteger(featureName, value);
                    break;
                case FeatureCode.THRESHOLD_FOR_INLINING_FUNCTIONS:
                    thresholdForInliningFunctions = requireInteger(featureName, value);
                    break;
                case FeatureCode.MAX_COMPILED_CLASSES:
                    maxCompiledClasses = requireInteger(featureName, value);
                    break;
                // These options are accepted and silently ignored, so configurations written for a
                // bytecode-generating build still load here.
                case FeatureCode.BYTE_CODE_EMITTER_CLASS:
                    break;
                case FeatureCode.CLASS_FILE_VERSION_MAJOR:
                    break;
                case FeatureCode.JIT_OF_FUNCTIONS:
                    break;
                default:
                    base.setFeature(feature, value);
                    break;
            }

        }

        ///
        /// Get the value of a Boolean configuration property
        ///
        /// @param name The name of the configuration property
        /// @return The value of the property

        protected internal override Object getFeature(FeatureData feature)
        {
            int id = feature.code;
            // Boolean features always go to the base class, even when the feature code also
            // matches a case below.
            if (Configuration.booleanFeatures.contains(id))
            {
                return base.getFeature(feature);
            }
            switch (id)
            {
                case FeatureCode.BYTE_CODE_EMITTER_CLASS:
                    // No bytecode emitter exists in this build, so the setting always reads back
                    // as an empty string.
                    return "";
                case FeatureCode.OCCURRENCE_LIMITS:
                    return occurrenceLimits[0].ToString() + "," + occurrenceLimits[1].ToString();
                case FeatureCode.THRESHOLD_FOR_COMPILING_TYPES:
                    return thresholdForCompilingTypes;
                case FeatureCode.THRESHOLD_FOR_INLINING_FUNCTIONS:
                    return thresholdForInliningFunctions;
                case FeatureCode.MAX_COMPILED_CLASSES:
                    return maxCompiledClasses;
                case FeatureCode.EXTERNAL_RESOURCE_THREADS:
                    return resultDocumentThreadsLimit;
                case FeatureCode.SCHEMA_URI_RESOLVER:
                    return getSchemaURIResolver();
                case FeatureCode.SCHEMA_URI_RESOLVER_CLASS:
                    // The assembly-qualified type name, so that it can be passed back to
                    // SCHEMA_URI_RESOLVER_CLASS, which expects a class name it can instantiate.
                    return getSchemaURIResolver().GetType().AssemblyQualifiedName;
                case FeatureCode.STREAMABILITY:
                    return isStreamabilityEnabled() ? "standard" : "off";
                default:
                    return base.getFeature(feature);
            }
        }

        override public void checkLicensedFeature(int feature, String name, int localLicenseId)
        {
            // A negative id means there is no package-local licence. Otherwise a secondary licence
            // that grants the feature is enough, and the main licence is never consulted.
            if (localLicenseId >= 0)
            {
                if (isFeatureAllowedBySecondaryLicense(localLicenseId, feature))
                {
                    return;
                }
            }
            // When a licence has already been found missing, loading is forced again instead of
            // failing straight away. Any failure is rethrown as a LicenseException that keeps its
            // reason code, or OTHER if the error was not a LicenseException.
            if (isLicenseNotFound())
            {
                try
                {
                    forceLoadLicense();
                }
                catch (Exception err)
                {
                    int e = (err is LicenseException ? ((LicenseException)err).getReason() : LicenseException.OTHER);
                    throw new LicenseException(err.Message + ". A license is needed to use " + name, e);
                }
            }

            // A licence is loaded lazily, on the first check of a licensed feature.
            if (!isLicenseFound())
            {
                try
                {
                    loadLicense();
                }
                catch (Exception err)
                {
                    int e = (err is LicenseException ? ((LicenseException)err).getReason() : LicenseException.OTHER);
                    throw new LicenseException(err.Message + ". A license is needed to use " + name, e);
                }
            }
            reportIfMissingLicenseFeature(feature, name);
        }


        ///
        /// Set the licensed features available to this Saxon Configuration, based on
        /// the contents of the license
        ///
        protected internal override void setLicensedFeatures()
        {

            // Every EE licence grants the evaluate feature. The other bits are added only when the
            // licence field holds exactly "yes", so any other value, or a missing field, leaves
            // that bit unset.
            this.licensedFeatures = StandardNames.XSLT_EVALUATE_EE;
            if ("yes".Equals(getFeature("SAV")))
            {
                this.licensedFeatures = this.licensedFeatures | StandardNames.SCHEMA_VALIDATION_EE;
            }

            if ("yes".Equals(getFeature("SAQ")))
            {
                this.licensedFeatures = this.licensedFeatures | StandardNames.XQUERY_UPDATE;
            }

            if ("yes".Equals(getFeature("SAT")))
            {
                this.licensedFeatures = this.licensedFeatures | StandardNames.XSLT_STREAMING;
            }

        }

        ///
        /// Determine whether a particular feature is licensed
        /// @param feature the feature being tested
        /// @return true if the feature is licensed
        ///
        protected internal override bool testFeature(int feature)
        {
            // This is a bitmask test. It is true if any bit of feature is licensed, so passing a
            // combined mask is satisfied by a single bit.
            return (licensedFeatures & feature) != 0;
        }

        protected internal override void needEnterpriseEdition()
        {
            throw new UnsupportedOperationException("This operation requires a valid Saxon-EE license file");
        }


        ///
        /// Make a StyleNodeFactory for the given compilation.
        ///
        /// @return A new style node factory.
        ///
        ///
        public override StyleNodeFactory makeStyleNodeFactory(Compilation compilation)
        {
            PackageData pd = compilation.getPackageData();
            if (pd != null)
            {
                int localLicenseId = pd.getLocalLicenseId();
                int allowed = StandardNames.SCHEMA_VALIDATION_EE;
                // The EE style factory is used if either the package's secondary licence or the
                // main licence grants schema validation. Only a package that has neither falls
                // back to the base factory. A compilation without package data always gets the EE
                // factory.
                if (!isFeatureAllowedBySecondaryLicense(localLicenseId, allowed) && !isLicensedFeature(allowed))
                {
                    return base.makeStyleNodeFactory(compilation);
                }
            }

            return new StyleNodeFactoryEE(this, compilation);
        }

        public override StylesheetPackage makeStylesheetPackage()
        {
            return isLicensedFeature(StandardNames.XSLT_STREAMING) ? new StylesheetPackageEE(this) : new StylesheetPackage(this);
        }

        public override AccumulatorRegistry makeAccumulatorRegistry()
        {
            return new AccumulatorRegistryEE();
        }

        public override BuiltInFunctionSet getVendorFunctionSet()
        {
            return isLicensedFeature(StandardNames.SCHEMA_VALIDATION_EE) ? VendorFunctionSetEE.getInstance() : base.getVendorFunctionSet();
        }

        public override UserFunction newUserFunction(bool memoFunction, FunctionStreamability streamability)
        {
            // A memo function takes precedence, so a memo function that is also declared
            // streamable is still a MemoFunction.
            if (memoFunction)
            {
                return new MemoFunction();
            }
            else if (streamability != FunctionStreamability.UNCLASSIFIED)
            {
                return new StreamableUserFunction();
            }
            else
            {
                return new UserFunction();
            }
        }

        /// <summary>
        /// Get a TypeHierarchy object that contains information about schema types and their
        /// interrelationships
        /// </summary>
        /// <returns>the type hierarchy cache associated with this configuration</returns>
        /// 
        public override TypeHierarchy getTypeHierarchy()
        {
            // Creation is lazy and not locked, so concurrent first calls may each build a
            // TypeHierarchyEE and the last assignment wins.
            if (typeHierarchy == null)
            {
                typeHierarchy = new TypeHierarchyEE(this);
            }
            return typeHierarchy;
        }

        /// <summary>
        /// Set the SchemaURIResolver to be used for resolving references to schemas at compile time,
        /// e.g. in xsl:import-schema
        /// </summary>
        /// <param name="resolver">the SchemaURIResolver to be used</param>
        /// 
        public void setSchemaURIResolver(SchemaURIResolver resolver)
        {
            schemaURIResolver = resolver;
            // The resolver is bound to this configuration. A null resolver throws here, before the
            // field would otherwise be left cleared.
            resolver.setConfiguration(this);
        }

        /// <summary>
        /// Create a ValidityReporter
        /// </summary>
        /// <returns> a ValidityReporter</returns>
        /// 
        public override InvalidityReportGenerator createValidityReporter()
        {
            return new Saxon.Eej.ee.validate.InvalidityReportGeneratorEE(this);
        }

        public override IPackageLoader makePackageLoader()
        {
            return new PackageLoaderEE(this);
        }

        public SchemaCompiler newSchemaCompiler()
        {
            SchemaCompiler compiler = new SchemaCompiler(this);
            compiler.setLanguageVersion(xsdVersion);
            return compiler;
        }


        /// <summary>
        /// Set the occurrence limits used for conditional compilation
        /// </summary>
        /// <param name="minimum">the value for the minOccurs property</param>
        /// <param name="maximum">the value for the maxOccurs property</param>
        /// 
        public void setOccurrenceLimits(int minimum, int maximum)
        {
            // The range is min at least 1 and min strictly less than max. Equal values, such as 5
            // and 5, are rejected.
            if (minimum < 1 || minimum >= maximum)
            {
                throw new IllegalArgumentException("Invalid occurrence limits: min<1 or max<min");
            }
            occurrenceLimits = new int[] { minimum, maximum };
        }

        /// <summary>
        /// Get the occurrence limits used for conditional compilation
        /// </summary>
        /// <returns>an array of two integers holding the values for
        /// the minOccurs and maxOccurs properties respectively</returns>
        /// 
        public int[] getOccurrenceLimits()
        {
            // This returns the array itself, not a copy, so changing it changes the live limits.
            return occurrenceLimits;
        }

        /// <summary>
        /// Get the SchemaURIResolver to be used for resolving references to schemas at compile time,
        /// e.g. in xsl:import-schema
        /// </summary>
        /// <returns>the SchemaURIResolver to be used</returns>
        /// 
        public SchemaURIResolver getSchemaURIResolver()
        {
            var resolver = schemaURIResolver;
            // The field is read once, so a concurrent setter cannot make this return null between
            // the test and the return.
            return resolver == null ? standardSchemaResolver : resolver;
        }

        /// <summary>
        /// Read a schema from a given schema location, or retrieve it from
        /// a cache of schemas previously loaded (either imported explicitly or read
        /// as part of an xsi:schemaLocation attribute).
        /// </summary>
        /// <param name="pipe">The processing context.</param>
        /// <param name="baseURI">The base URI for the schema document</param>
        /// <param name="schemaLocation">the URL of the schema</param>
        /// <param name="expected">the expected namespace of the schema</param>
        /// <returns></returns>
        /// 
        public override NamespaceUri readSchema(PipelineConfiguration pipe, string baseURI, string schemaLocation, NamespaceUri expected)
        {
            // Locking on this keeps the status check and the compilation together, so one
            // namespace is not compiled twice at once. It is the lock the namespace-status methods
            // and clearSchemaCache take.
            lock (this)
            {
                int status = getNamespaceStatus(expected);
                // A schema is read only when its namespace is Unavailable, or when it is already
                // Loaded and MULTIPLE_SCHEMA_IMPORTS is on. Surrogate and Sealed namespaces, or
                // Loaded ones with that option off, return the expected namespace without reading
                // anything.
                if (status == NamespaceStatus.Unavailable ||
                        (status == NamespaceStatus.Loaded && getConfigurationProperty(Feature<bool>.MULTIPLE_SCHEMA_IMPORTS)))
                {
                    SchemaCompiler compiler = newSchemaCompiler();
                    if (pipe.getErrorReporter() != null)
                    {
                        compiler.setErrorReporter(pipe.getErrorReporter());
                    }
                    NamespaceUri thisSchemaNamespace = compiler.readSchema(pipe, baseURI, schemaLocation, expected);
                    // The automata are built and then checked right after reading, so content
                    // models are ready before the namespace is used for validation.
                    compiler.makeAllAutomata();
                    compiler.checkAllAutomata();
                    return thisSchemaNamespace;

                }
                else
                {
                    return expected;
                }
            }
        }


        /// <summary>
        /// Read and combine the schemas identified by an <c>xsi:schemaLocation</c> or
        /// <c>xsl:schemaLocation</c> attribute.
        /// If there are problems with individual schemas,
        /// the errors are reported and validation continues if possible with the remaining schemas.
        /// </summary>
        /// <param name="pipe">The pipeline configuration.</param>
        /// <param name="baseURI">The base URI for the schema document</param>
        /// <param name="schemaLocations">the URI identifying an XML resource containing a schemaLocation hint</param>
        /// <param name="expected">the expected namespace of the schema</param>
        /// 
        public override void readMultipleSchemas(PipelineConfiguration pipe, string baseURI, IList<string> schemaLocations, NamespaceUri expected)
        {
            SchemaCompiler compiler = newSchemaCompiler();
            compiler.readMultipleSchemas(pipe, baseURI, schemaLocations, expected);
        }

        /// <summary>
        /// Read an inline schema appearing as a child of a schema-aware instruction in the
        /// stylesheet (typically xsl:perform-sort, but also xsl:analyze-string). Must be a
        /// child of an xs:schema element.
        /// </summary>
        /// <param name="root">the xs:schema element of the inline schema document</param>
        /// <param name="expected">Expected namespace for the schema; null if there is no
        /// expectation</param>
        /// <param name="errorReporter">Handler for validation errors</param>
        /// <returns>the target namespace of the schema</returns>
        /// <exception cref="SchemaException">if reading the schema fails</exception>
        /// 
        public override NamespaceUri readInlineSchema(NodeInfo root, NamespaceUri expected, ErrorReporter errorReporter)
        {

            return newSchemaCompiler().readInlineSchema(root, expected, errorReporter);
        }

        /// <summary>
        /// Add a schema to the cache of imported schemas, given a SAX InputSource containing
        /// the text of the schema document. The SystemId of the InputSource will be the document
        /// URI of the schema; hence xs:include and xs:import directives in the schema will be
        /// resolved correctly. Create with a SAXSource if any other behavior is needed.
        /// </summary>
        /// <param name="schemaSource">The SAX InputSource containing the schema document in source form.</param>
        /// <param name="errorReporter">The errorHandler that is notified of any errors
        /// encountered while reading the schema, or null to use the default handler.</param>
        /// <exception cref="T:Saxon.Hej.type.SchemaException">if a schema cannot be read from the supplied InputSource, or if the schema is invalid</exception>

        public override void addSchemaSource(Source schemaSource, ErrorReporter errorReporter)
        {
            addSchemaSource(schemaSource, errorReporter, newSchemaCompiler());
        }

        /// <summary>
        /// Add a schema to the cache of imported schemas, given a SAX InputSource containing
        /// the text of the schema document. The SystemId of the InputSource will be the document
        /// URI of the schema; hence xs:include and xs:import directives in the schema will be
        /// resolved correctly. Create with a SAXSource if any other behavior is needed.
        /// </summary>
        /// <param name="schemaSource">The SAX InputSource containing the schema document in source form.</param>
        /// <param name="errorReporter">The errorHandler that is notified of any errors
        /// encountered while reading the schema, or null to use the default handler.</param>
        /// <param name="compiler">The SchemaCompiler in use.</param>
        /// <exception cref="T:Saxon.Hej.type.SchemaException">if a schema cannot be read from the supplied InputSource, or if the schema is invalid</exception>

        public void addSchemaSource(Source schemaSource, ErrorReporter errorReporter, SchemaCompiler compiler)
        {
            lock (this)
            {
                try
                {
                    if (errorReporter != null)
                    {
                        compiler.setErrorReporter(errorReporter);
                    }

                    PipelineConfiguration pipe = makePipelineConfiguration();
                    pipe.setErrorReporter(errorReporter != null ? errorReporter : makeErrorReporter());
                    pipe.setHostLanguage(Saxon.Api.HostLanguage.XML_SCHEMA);
                    SchemaDocument schemaDoc = SchemaReader.read(schemaSource, compiler, pipe, null);

                    // A schema document that holds a compiled export is imported directly and
                    // returns early, so validation and the status update below are skipped for it.
                    if (schemaDoc.isCompiledSchemaDocument())
                    {
                        try
                        {
                            importComponents(schemaDoc.getDocument().getRootNode().asActiveSource());
                            return;
                        }
                        catch (XPathException e)
                        {
                            throw new SchemaException(e);
                        }
                    }

                    compiler.validate(schemaDoc);
                    setNamespaceStatus(schemaDoc.getTargetNamespace(), NamespaceStatus.Loaded);
                }
                catch (UncheckedXPathException e2)
                {
                    XPathException xPathException = e2.getXPathException();
                    if (xPathException is SchemaException)
                    {
                        throw (SchemaException)xPathException;
                    }
                    else
                    {
                        throw new SchemaException(xPathException);
                    }
                }
            }
        }

        /// <summary>
        /// Add a [PreparedSchema] to a Configuration
        /// </summary>
        /// <param name="pschema">the [PreparedSchema] that has been loaded by some means</param>
        /// 
        public void addSchema(PreparedSchema pschema)
        {
            lock (this)
            {
                checkLicensedFeature(StandardNames.SCHEMA_VALIDATION_EE,
                        "schema processing", pschema.getLocalLicenseId());
                // Adding the super-schema to itself would copy it onto itself, so it returns
                // early. The licence check above has still run by this point.
                if (pschema == superSchema)
                {
                    return;
                }
                if (pschema is SingleNamespaceSchema)
                {
                    NamespaceUri tns = ((SingleNamespaceSchema)pschema).getTargetNamespace();
                    setNamespaceStatus(tns, NamespaceStatus.Loaded);
                }
                else
                {
                    foreach (NamespaceUri ns in pschema.getTargetNamespaces())
                    {
                        setNamespaceStatus(ns, NamespaceStatus.Loaded);
                    }
                }
                // Namespaces are marked Loaded before the components are copied into the
                // super-schema. If the copy throws, the status still says Loaded.
                pschema.copyTo(superSchema, newSchemaCompiler());
                // The super-schema takes the local licence id of the most recently added schema,
                // replacing any earlier one.
                superSchema.setLocalLicenseId(pschema.getLocalLicenseId());
            }
        }

        /// <summary>
        /// Make a namespace available for schema import even though its schema document
        /// has not been loaded.
        /// </summary>
        /// <param name="namespace">the namespace whose availability for schema import is being declared</param>
        /// 
        public void addSurrogateSchema(NamespaceUri @namespace)
        {
            lock (this)
            {
                checkLicensedFeature(StandardNames.SCHEMA_VALIDATION_EE,
                    "schema processing", -1);
                setNamespaceStatus(@namespace, NamespaceStatus.Surrogate);
            }
        }

        public override void addSchemaForBuiltInNamespace(NamespaceUri @namespace)
        {
            // Any status other than Unavailable, including Surrogate or Sealed, means nothing is
            // loaded for that built-in namespace.
            if (getNamespaceStatus(@namespace) != NamespaceStatus.Unavailable)
            {
                return;
            }
            if (@namespace == NamespaceUri.XML)
            {
                addSchemaForXmlNamespace();
            }
            else if (@namespace == NamespaceUri.SCHEMA_INSTANCE)
            {
                addSchemaForXsiNamespace();
            }
            else if (@namespace == NamespaceUri.FN)
            {
                PlatformConfiguration platform = Hej.Version.platform;
                Stream schemaModel = platform.locateResource("xpath-functions.scm", new List<string>());
                if (isTiming())
                {
                    getLogger().info("Loading schema from resources for: http://www.w3.org/2005/xpath-functions");
                }
                try
                {
                    addSchemaSource(new StreamSource(schemaModel), makeErrorReporter());
                    // The resource stream is closed only on success. If addSchemaSource throws,
                    // the stream stays open.
                    schemaModel.Close();
                }
                catch (Exception e) when (e is SchemaException || e is IOException)
                {
                    // The original exception is not passed on, and only the resource name appears
                    // in the message.
                    throw new IllegalStateException("Failed to load internal copy of xpath-functions.scm");
                }
            }

            else
            {
                // Only the XML, XSI and FN namespaces have built-in schemas. Any other namespace
                // is rejected.
                throw new IllegalArgumentException(@namespace.ToString());
            }
        }

        private void addSchemaForXmlNamespace()
        {
            lock (this)
            {
                // This is checked again under the lock, because the caller's check happens outside
                // it and another thread may have loaded the schema in between.
                if (getNamespaceStatus(NamespaceUri.XML) == NamespaceStatus.Unavailable)
                {
                    try
                    {
                        addSchema(XMLNamespaceSchema.buildSchema(this));
                    }
                    catch (SchemaException err)
                    {
                        // The schema is built from in-code definitions, so a SchemaException here
                        // is treated as an internal error rather than a user error.
                        throw new AssertionError(err);
                    }
                    setNamespaceStatus(NamespaceUri.XML, NamespaceStatus.Loaded);
                }
            }
        }

        private void addSchemaForXsiNamespace()
        {
            lock (this)
            {
                if (getNamespaceStatus(NamespaceUri.SCHEMA_INSTANCE) == NamespaceStatus.Unavailable)
                {
                    try
                    {
                        addSchema(XSINamespaceSchema.buildSchema(this));
                    }
                    catch (SchemaException err)
                    {
                        throw new AssertionError(err);
                    }
                    setNamespaceStatus(NamespaceUri.SCHEMA_INSTANCE, NamespaceStatus.Loaded);
                }
            }
        }

        /// <summary>
        /// Get the status of a namespace. This is useful when xsi:schemaLocation
        /// or xsl:schemaLocation is used, to check whether the schema for a particular
        /// namespace has already been loaded.
        /// </summary>
        /// <param name="namespace">a namespace</param>
        /// <returns>one of <c>NamespaceStatus.Surrogate</c>,<c>NamespaceStatus.Loaded</c>,<c>NamespaceStatus.Sealed</c>,
        /// <c>NamespaceStatus.Unavailable</c></returns>
        /// 
        public int getNamespaceStatus(NamespaceUri @namespace)
        {
            lock (this)
            {
                return MapUtils.GetOrDefault(namespaceStatus, @namespace, NamespaceStatus.Unavailable);
            }
        }

        /// <summary>
        /// Set the status of a namespace as one of <c>NamespaceStatus.Surrogate</c>,
        /// <c>NamespaceStatus.Loaded</c>,<c>NamespaceStatus.Unavailable</c>
        /// </summary>
        /// <param name="namespace">a namespace URI</param>
        /// <param name="status">one of <c>NamespaceStatus.Surrogate</c>,
        /// <c>NamespaceStatus.Loaded</c>, or <c>NamespaceStatus.Unavailable</c></param>
        /// 
        public void setNamespaceStatus(NamespaceUri @namespace, int status)
        {
            lock (this)
            {
                // Unavailable is never stored. It is what a missing key means, so removing the
                // entry keeps the map holding only namespaces that are available in some form.
                if (status == NamespaceStatus.Unavailable)
                {
                    namespaceStatus.Remove(@namespace);
                }
                else
                {
                    MapUtils.Put(namespaceStatus, @namespace, status);
                }
            }
        }

        /// <summary>
        /// Report whether a particular schema namespace is available for use
        /// </summary>
        /// <param name="targetNamespace">the namespace of interest</param>
        /// <returns>true if the namespace may be used;
        /// false if it is not known whether schema documents for this namespace will be available</returns>
        /// 
        public override bool isSchemaAvailable(NamespaceUri targetNamespace)
        {
            return getNamespaceStatus(targetNamespace) != NamespaceStatus.Unavailable;
        }

        /// <summary>
        /// Remove a schema namespace from the set of known namespaces
        /// </summary>
        /// <param name="namespace">the namespace to be removed</param>
        /// 
        public void removeSchema(NamespaceUri @namespace)
        {
            lock (this)
            {
                namespaceStatus.Remove(@namespace);
            }
        }

        ///
        /// Get the set of imported namespaces
        ///
        /// @return the set of imported namespaces, as a Set of namespace URIs
        ///
        public override ISet<NamespaceUri> getImportedNamespaces()
        {
            lock (this)
            {
                // The key set is taken under the lock, but whether it is a live view or a copy
                // depends on MapUtils. If it is a live view, reading it later is not protected by
                // this lock.
                return MapUtils.KeySet(namespaceStatus);
            }
        }

        ///
        /// Get the super-schema, a schema containing the union of all schema components known to the configuration
        ///
        /// @return the PreparedSchema giving access to all known schema components
        ///
        public PreparedSchema getSuperSchema()
        {
            return superSchema;
        }

        ///
        /// Add a schema namespace to the set of "sealed" namespaces: those in which it is
        /// no longer permitted to add top-level components
        ///
        ///
        /// @param namespace the namespace URI to be sealed.
        ///
        public override void sealNamespace(NamespaceUri @namespace)
        {
            // The anonymous namespace is never sealed, so components with no namespace can still
            // be added.
            if (!@namespace.Equals(NamespaceUri.ANONYMOUS))
            {
                setNamespaceStatus(@namespace, NamespaceStatus.Sealed);
            }
        }

        ///
        /// Test whether a given namespace is sealed
        ///
        /// @param namespace the namespace URI to be tested
        /// @return true if the namespace URI is sealed.
        ///
        public bool isSealedNamespace(NamespaceUri @namespace)
        {
            return getNamespaceStatus(@namespace) == NamespaceStatus.Sealed;
        }

        ///
        /// Get the declared Global parameters
        ///
        /// @return the list of declared global variables. This is a list of objects of
        /// class GlobalParam
        /// @since 9.8
        ///
        public override ICollection<GlobalParam> getDeclaredSchemaParameters()
        {
            return getSuperSchema().getGlobalParams();
        }

        public override IEnumerable<SchemaType> getExtensionsOfType(SchemaType type)
        {
            if (type is UserDefinedType)
            {
                return ((UserDefinedType)type).getExtensionTypes();
            }
            else
            {
                return getSuperSchema().getExtensionsOfBuiltInType(type.getFingerprint());
            }
        }

        ///
        /// Import component definitions from a compiled package
        ///
        /// @param source the package to be imported
        ///
        public override void importComponents(Source source)
        {
            try
            {
                SchemaModelLoader smLoader = new SchemaModelLoader(this);
                PreparedSchema psc = smLoader.load(source);
                addSchema(psc);
                // addSchema has already copied psc into superSchema and marked single-namespace
                // schemas as Loaded. This repeats the copy, and the loop below marks every target
                // namespace.
                psc.copyTo(superSchema, newSchemaCompiler());
                foreach (NamespaceUri ns in psc.getTargetNamespaces())
                {
                    setNamespaceStatus(ns, NamespaceStatus.Loaded);
                }
            }
            catch (SchemaException e)
            {
                throw new XPathException(e);
            }
        }

        public override FunctionLibrary loadStubFunctionLibrary(StreamSource jsonSignatures)
        {
            StubFunctionLibrary lib = new StubFunctionLibrary(this);
            lib.loadSignatures(jsonSignatures);
            return lib;
        }

        ///
        /// Export the entire schema component model as an export file
        ///
        /// @param out receiver to receive the export file
        ///
        public override void exportComponents(Receiver @out)
        {

            SchemaModelSerializer serializer = new SchemaModelSerializer(this, @out);
            serializer.serialize();
        }

        ///
        /// Clear the cache of imported schema documents. Calling this method does not remove the
        /// component definitions from the schema cache, but it clears the necessary data to allow schema
        /// documents to be re-read, and to allow new components to be added to existing namespaces.
        ///
        public override void clearSchemaCache()
        {
            // Both the component pool and the status map are replaced, never cleared in place.
            // Anything still holding the old PreparedSchema from getSuperSchema keeps seeing the
            // old components. The lock on this waits for any readSchema in progress.
            lock (this)
            {
                superSchema = new PreparedSchema(this);
                namespaceStatus = new Dictionary<NamespaceUri, int>();
            }
        }

        ///
        /// Get the element declaration (in the context of this Configuration) corresponding
        /// to a given fingerprint. If the declaration is not found in the global pool, returns null.
        ///
        /// @param fingerprint the fingerprint of the name
        /// @return the matching global element declaration as an instance of SchemaDeclaration,
        /// or null if there is none.
        ///
        public override SchemaDeclaration getElementDeclaration(int fingerprint)
        {
            return superSchema.getElementDecl(fingerprint);
        }

        ///
        /// Get the element declaration corresponding to a given name. If the
        /// declaration is not found in the global pool, returns null.
        ///
        /// @param qName the qName of the required element declaration
        /// @return the matching global element declaration as an instance of SchemaElementDeclaration,
        /// or null if there is none.
        ///
        public override SchemaDeclaration getElementDeclaration(StructuredQName qName)
        {
            return superSchema.getElementDecl(qName);
        }

        ///
        /// Get the attribute declaration corresponding to a given name. If the
        /// declaration is not found in the global pool, returns null.
        ///
        /// @param fingerprint the fingerprint of the name of the global attribute declaration
        /// @return the matching global attribute declaration as an instance of SchemaAttributeDeclaration,
        /// or null if there is none.
        ///
        public override SchemaDeclaration getAttributeDeclaration(int fingerprint)
        {
            return superSchema.getAttributeDecl(fingerprint);
        }

        ///
        /// Get the attribute declaration corresponding to a given name. If the
        /// declaration is not found in the global pool, returns null.
        ///
        /// @param attributeName the qName of the attribute declaration whose name is required
        /// @return the matching global attribute declaration as an instance of SchemaAttributeDeclaration,
        /// or null if there is none.
        ///
        public override SchemaDeclaration getAttributeDeclaration(StructuredQName attributeName)
        {
            return superSchema.getAttributeDecl(attributeName);
        }

        ///
        /// Get a named schema type from this configuration
        ///
        /// @param name the qualified name of the type required
        /// @return the SchemaType object representing the type in question, or null if there
        /// is no type with this name defined in the configuration.
        ///
        public override SchemaType getSchemaType(StructuredQName name)
        {
            if (name.hasURI(NamespaceUri.SCHEMA))
            {
                SchemaType builtInType = BuiltInType.getSchemaTypeByLocalName(name.getLocalPart());
                if (builtInType != null)
                {
                    return builtInType;
                }
            }
            return superSchema.getType(name);
        }

        ///
        /// Create a union type that exactly matches a given set of primitive
        /// atomic types. This method is used by the XPath "cast as" operator.
        ///
        /// @param memberTypes The set of types to which the union is to be resolved.
        /// @return the union type whose type set consists of the supplied
        /// set of primitive types.
        ///
        public override ItemType makeUserUnionType(IList<AtomicType> memberTypes)
        {
            IList<TypeReference> memberTypeRefs = new List<TypeReference>(memberTypes.Count);
            foreach (AtomicType a in memberTypes)
            {
                memberTypeRefs.Add(new TypeReference(a.getFingerprint(), this, Loc.NONE));
            }
            UserUnionType result = new UserUnionType(this);
            StringBuilder sb = new StringBuilder(256);
            string sep = "";
            foreach (AtomicType a in memberTypes)
            {
                sb.append(sep);
                sep = "-";
                sb.append(a.getName());
            }
            string local = sb.ToString();
            StructuredQName qName = new StructuredQName("anon", NamespaceUri.ANONYMOUS, local);
            result.setTypeName(qName, getNamePool().allocateFingerprint(NamespaceUri.ANONYMOUS, local));
            result.setMemberTypeReferences(memberTypeRefs);
            return result;
        }

        ///
        /// Check whether there is a notation declaration with a given name
        ///
        /// @param uri       the namespace URI of the name
        /// @param local     the local part of the name
        /// @return true if there is a top-level notation declaration with this name
        ///
        public override bool isDeclaredNotation(NamespaceUri uri, string local)
        {
            return superSchema.getNotation(new StructuredQName("", uri, local)) != null;
        }

        ///
        /// Check whether a type is validly derived from a given type,
        /// following a given XPath axis.
        /// @param derived the derived type
        /// @param base    the base type
        /// @param block   the derivations that are blocked by the relevant element declaration
        ///
        /// @throws net.sf.saxon.type.SchemaException if the derivation is not allowed
        ///

        public override void checkTypeDerivationIsOK(SchemaType derived, SchemaType @base, int block)
        {
            if (derived.isSimpleType())
            {
                string whyNot = UserSimpleType.isTypeDerivationOK((SimpleType)derived, @base, block);
                if (whyNot != null)
                {
                    throw new SchemaException(whyNot);
                }
            }
            else
            {
                UserComplexType.checkTypeDerivation((ComplexType)derived, @base, block);
            }
        }

        ///
        /// Prepare to validate an XML document
        ///
        /// @param context The XPath evaluation context.
        /// @param options Options for parsing the source document. Required parameters are the BaseURI
        ///                and optionally a StripSpace value (null if not needed).
        ///

        public override void prepareValidationReporting(XPathContext context, ParseOptions options)
        {

        }

        ///
        /// Get a Receiver object which allows schema validation to be performed on a stream of events
        ///
        /// @param receiver           the receiver to which events are to be passed after validation
        /// @param systemId           the base URI of the stream being validated
        /// @param validationOptions  the required validation options
        /// @param initiatingLocation the location of the instruction that requested validation
        ///
        /// @return a Receiver object to be inserted into the pipeline.
        ///
        public override Receiver getDocumentValidator(Receiver receiver, string systemId,
                                                      ParseOptions validationOptions, Saxon.Hej.s9api.Location initiatingLocation)
        {
            int validationMode = validationOptions.getSchemaValidationMode();
            SpaceStrippingRule stripSpace = validationOptions.getSpaceStrippingRule();
            SchemaType topLevelType = validationOptions.getTopLevelType();
            StructuredQName topLevelElement = validationOptions.getTopLevelElement();
            ValidationParams validationParams = validationOptions.getValidationParams();
            PipelineConfiguration pipe = receiver.getPipelineConfiguration();

            // Full validation runs for strict or lax mode, or whenever a top-level type is given,
            // whatever the mode. Skip mode only strips annotations, and any other mode passes the
            // receiver through unchanged.
            if (validationMode == Validation.STRICT || validationMode == Validation.LAX || topLevelType != null)
            {
                Receiver r = receiver;
                // Without its own rule, the document falls back to the configuration's parse
                // options. Only the ignorable-whitespace rule inserts a stripper after validation.
                if (stripSpace == null)
                {
                    stripSpace = getParseOptions().getSpaceStrippingRule();
                }
                if (stripSpace == IgnorableSpaceStrippingRule.getInstance())
                {
                    r = stripSpace.makeStripper(r);
                }
                ValidationContext vc = new ValidationContext(getConversionRules()); // Saxon-EE only
                vc.setInitiatingLocation(initiatingLocation);
                vc.setErrorLimit(validationOptions.getValidationErrorLimit());
                // A controller is created on demand and marked schema-aware, so the validation
                // context always has one to use.
                if (pipe.getController() == null)
                {
                    // This should ensure that a Controller is instantiated when we need one, though only for the DocumentValidator constructor
                    pipe.setController(new Controller(this));
                    pipe.getController().getExecutable().setSchemaAware(true);
                }

                vc.setController(pipe.getController());
                vc.setValidationParams(validationParams);
                // The context is registered under this key so that later pipeline stages can look
                // it up by that name.
                pipe.setComponent("com.weldelia.ee.validate.ValidationContext", vc);

                if (validationOptions.isCheckEntityReferences())
                {
                    EntityValidator entityValidator = new EntityValidator(r);
                    entityValidator.setValidationContext(vc);
                    r = entityValidator;
                }

                // The invalidity handler has to be set before the validators below are given this
                // context.
                allocateInvalidityHandler(validationOptions, vc);
                IdValidator ids = new IdValidator(r);
                ids.setValidationContext(vc);
                ConstraintChecker constraints = new ConstraintChecker(pipe);
                constraints.setValidationContext(vc);
                // Validated events go both to ID checking, which forwards to the receiver, and to
                // identity-constraint checking.
                r = new TeeOutputter(ids, constraints);

                r = allocateAssertionTreeBuilder(r, pipe, vc);

                ValidationStack stack = new ValidationStack(r, validationMode, topLevelType);
                stack.setPipelineConfiguration(pipe);
                stack.setValidationContext(vc);

                vc.setConstraintChecker(constraints);
                if (topLevelElement != null)
                {
                    stack.setTopLevelElement(new FingerprintedQName(topLevelElement.getPrefix(), topLevelElement.getNamespaceUri(), topLevelElement.getLocalPart()));
                }

                Saxon.Api.HostLanguage hostLanguage = pipe.getHostLanguage();
                // In XSLT the error code depends on what was asked for: a type gives XTTE1540,
                // strict mode gives XTTE1510, and lax mode gives XTTE1515. XQuery always uses
                // XQDY0027, and schema validation uses no code. Other host languages leave the
                // code unset.
                if (hostLanguage == Saxon.Api.HostLanguage.XSLT)
                {
                    if (topLevelType != null)
                    {
                        vc.setErrorCode("XTTE1540");
                    }
                    else if (validationMode == Validation.STRICT)
                    {
                        vc.setErrorCode("XTTE1510");
                    }
                    else
                    {
                        vc.setErrorCode("XTTE1515");
                    }
                }
                else if (hostLanguage == Saxon.Api.HostLanguage.XQUERY)
                {
                    vc.setErrorCode("XQDY0027");
                }
                else if (hostLanguage == Saxon.Api.HostLanguage.XML_SCHEMA)
                {
                    // no error code
                    vc.setErrorCode(null);
                }

                XSIAttributeHandler xsiAttributeHandler = new XSIAttributeHandler(stack);
                xsiAttributeHandler.setSystemId(systemId);
                AttributeInheritor ai = new AttributeInheritor(xsiAttributeHandler);
                vc.setAttributeInheritor(ai);
                xsiAttributeHandler.setValidationContext(vc);

                PathMaintainer pm = new PathMaintainer(ai);
                pipe.setComponent("net.sf.saxon.event.PathMaintainer", pm);

                // This is the outermost receiver. Events flow from here through the path
                // maintainer, attribute inheritor, xsi handler and validation stack, and then on
                // to the pipeline built above.
                Receiver v = new DocumentValidator(pm, hostLanguage == Saxon.Api.HostLanguage.XSLT ? "XTTE1550" : "XQDY0061");

                LocationCopier locationCopier = new LocationCopier(true, systemId);
                // Copied element nodes report to the location copier, so location information for
                // copied nodes is kept.
                pipe.setCopyInformee(locationCopier.notifyElementNode);

                vc.startValidation(systemId);

                return v;

            }
            else if (validationMode == Validation.SKIP)
            {
                Receiver v = new SkipValidator(receiver);
                ValidationContext vc = new ValidationContext(getConversionRules());
                ((SkipValidator)v).setValidationContext(vc);
                ((SkipValidator)v).setSystemId(systemId);
                return v;
            }
            else
            {
                return receiver;
            }
        }

        private void allocateInvalidityHandler(ParseOptions validationOptions, ValidationContext vc)
        {
            // An explicit invalidity handler always wins. Otherwise the reporter is taken from the
            // options, then from the controller, and then a new default is made.
            if (validationOptions.getInvalidityHandler() == null)
            {
                ErrorReporter reporter = validationOptions.getErrorReporter();
                if (reporter == null)
                {
                    Controller controller = vc.getController();
                    if (controller != null)
                    {
                        reporter = controller.getErrorReporter();
                    }
                    else
                    {
                        reporter = makeErrorReporter();
                    }
                }

                vc.setInvalidityHandler(new InvalidityHandlerWrappingErrorReporter(reporter));
            }
            else
            {
                vc.setInvalidityHandler(validationOptions.getInvalidityHandler());
            }
        }

        public override Receiver getElementValidator(Receiver receiver, ParseOptions options, Saxon.Hej.s9api.Location location)
        {
            int validation = options.getSchemaValidationMode();
            SchemaType schemaType = options.getTopLevelType();
            StructuredQName elementName = options.getTopLevelElement();
            if (validation == Validation.SKIP)
            {
                // Annotations are stripped only when the receiver would keep them. Otherwise the
                // receiver is returned unchanged.
                if (receiver.usesTypeAnnotations())
                {
                    return new SkipValidator(receiver);
                }
                else
                {
                    return receiver;
                }
            }

            Receiver r = receiver;
            PipelineConfiguration pipe = receiver.getPipelineConfiguration();
            // Validation failures are recoverable if validation warnings are configured or the
            // options ask to continue after errors.
            pipe.setRecoverFromValidationErrors(isValidationWarnings() ||
                    options.isContinueAfterValidationErrors());
            ValidationContext vc = new ValidationContext(getConversionRules());
            vc.setErrorLimit(options.getValidationErrorLimit());
            vc.setController(pipe.getController());
            vc.setValidationParams(options.getValidationParams());
            vc.setInitiatingLocation(location);

            allocateInvalidityHandler(options, vc);

            ConstraintChecker constraints = new ConstraintChecker(pipe);
            constraints.setValidationContext(vc);
            r = new TeeOutputter(r, constraints);
            vc.setConstraintChecker(constraints);

            r = allocateAssertionTreeBuilder(r, pipe, vc);


            ContentValidator prevalidator = null;
            if (validation == Validation.BY_TYPE)
            {
                IList<ValidationFailure> errs = new List<ValidationFailure>(1);
                // Only the first collected failure is thrown. Later ones in the list are dropped.
                prevalidator = ContentValidator.makeValidatorForType(null, schemaType, pipe, r, errs);
                if (errs.Count != 0)
                {
                    throw errs[0].makeException();
                }
                prevalidator.setContainingElement(options.getTopLevelElement(), location);
                prevalidator.setValidationContext(vc);
            }
            else if (validation != Validation.PRESERVE)
            {
                if (elementName == null)
                {
                    throw new IllegalArgumentException("When validating an element, either a type or an element name must be supplied");
                }
                ElementDecl declaration = (ElementDecl)getElementDeclaration(elementName);
                // A declaration with type alternatives gets no prevalidator, because its type is
                // chosen later by the validation stack.
                if (declaration == null || !declaration.hasTypeAlternatives())
                {
                    IList<ValidationFailure> errs = new List<ValidationFailure>(1);
                    prevalidator = ContentValidator.makeValidator(declaration, elementName, location, vc, schemaType, validation, pipe, r, errs);
                    if (errs.Count != 0)
                    {
                        throw errs[0].makeException();
                    }
                }
            }

            // The stack always runs strict. The requested mode is enforced through the
            // prevalidator instead.
            ValidationStack stack = new ValidationStack(r, Validation.STRICT, null);
            stack.setValidationContext(vc);
            stack.setPipelineConfiguration(pipe);
            Saxon.Api.HostLanguage hostLanguage = pipe.getHostLanguage();
            if (hostLanguage == Saxon.Api.HostLanguage.XSLT)
            {
                if (validation == Validation.BY_TYPE)
                {
                    vc.setErrorCode("XTTE1540");
                }
                else if (validation == Validation.STRICT)
                {
                    vc.setErrorCode("XTTE1510");
                }
                else
                {
                    vc.setErrorCode("XTTE1515");
                }
            }
            else if (hostLanguage == Saxon.Api.HostLanguage.XQUERY)
            {
                vc.setErrorCode("XQDY0027");
            }
            else if (hostLanguage == Saxon.Api.HostLanguage.XML_SCHEMA)
            {
                // no error code
                vc.setErrorCode(null);
            }

            if (prevalidator != null)
            {
                stack.setInitialValidator(prevalidator);
            }
            XSIAttributeHandler xsiAttributeHandler = new XSIAttributeHandler(stack);
            AttributeInheritor ai = new AttributeInheritor(xsiAttributeHandler);
            vc.setAttributeInheritor(ai);
            xsiAttributeHandler.setValidationContext(vc);
            r = ai;
            vc.startValidation(location.getSystemId());
            return r;

        }

        /**
         * If XSD 1.1 is in use, allocate a receiver that checks assertion tests against descendants (or comments)
         *
         * @param destination destination receiver (an identity receiver)
         * @param pipe        pipeline configuration
         * @param vc          validation context object
         * @return a receiver that checks assertion tests.
         */

        private Receiver allocateAssertionTreeBuilder(Receiver destination, PipelineConfiguration pipe, ValidationContext vc)
        {
            // The assertion tree builder is inserted only for XSD 1.1, because XSD 1.0 has no
            // assertions.
            if (xsdVersion == Configuration.XSD11)
            {
                bool letCommentsParticipate = getBooleanProperty(Feature<bool>.ASSERTIONS_CAN_SEE_COMMENTS);
                AssertionTreeBuilder atb = new AssertionTreeBuilder(destination, letCommentsParticipate);
                atb.setPipelineConfiguration(pipe);
                vc.setAssertionTreeBuilder(atb);
                pipe.setComponent("com.weldelia.ee.validate.AssertionTreeBuilder", atb);
                return atb;
            }
            else
            {
                return destination;
            }
        }

        /// <summary>
        /// Validate an attribute value construced by XSLT new-attribute or attribute instructions
        /// </summary>
        /// <param name="nodeName">the name of the attribute</param>
        /// <param name="value">the variable</param>
        /// <param name="validation">the validation mode required</param>
        /// <returns></returns>
        /// <exception cref="T:Saxon.Hej.trans.XPathException"></exception>

        public override SimpleType validateAttribute(StructuredQName nodeName, UnicodeString value, int validation)
        {
            // Without a licence, no validation happens and the value is returned as untypedAtomic.
            if (isLicenseNotFound())
            {
                return BuiltInAtomicType.UNTYPED_ATOMIC;
            }
            AttributeDecl decl = (AttributeDecl)getAttributeDeclaration(nodeName);
            if (decl == null)
            {
                if (validation == Validation.STRICT)
                {
                    ValidationFailure ve = new ValidationFailure("No global attribute declaration found for attribute " + nodeName.getDisplayName() + "");
                    ve.setErrorCode("XTTE1512");
                    throw ve.makeException();
                }
                else
                {
                    return BuiltInAtomicType.UNTYPED_ATOMIC;
                }
            }
            SimpleType stype = decl.getSimpleType();
            // A parentless attribute has no in-scope namespaces, so QName-like types cannot be
            // validated. For this reason a dummy resolver is used below.
            if (stype.isNamespaceSensitive())
            {
                ValidationFailure ve = new ValidationFailure(
                        "Cannot create a parentless attribute whose type is namespace-sensitive (such as xs:QName)");
                ve.setSchemaType(stype);
                ve.setErrorCode("XTTE1545");
                throw ve.makeException();
            }
            ValidationFailure invalid = stype.validateContent(value, DummyNamespaceResolver.getInstance(), getConversionRules());
            if (invalid != null)
            {
                invalid.setSchemaType(stype);
                invalid.setErrorCode(validation == Validation.STRICT ? "XTTE1510" : "XTTE1515");
                throw invalid.makeException();
            }
            return stype;
        }

        ///
        /// Create a filter to remove all type annotations
        ///
        /// @param destination the receiver to which events will be sent after stripping annotations
        /// @return the new filter
        ///
        public override Receiver getAnnotationStripper(Receiver destination)
        {
            return new SkipValidator(destination);
        }

        ///
        /// Create an expression parser for the XPath expression syntax
        ///
        /// @param language  This argument must be "XPath" as XSLT 1.0 and XSD 1.0 are not
        ///                  supported in Saxon-EE
        /// @param updating  true if the expression is allowed to use XQuery updating syntax;
        ///                  false otherwise
        /// @param env       Static context for the expression parser
        /// @return the parser
        /// @throws IllegalArgumentException if XPath 2.0/3.0/3.1 is not licensed, or if the updating
        ///                                  option is set and XQuery update is not licensed
        ///
        public override XPathParser newExpressionParser(String language, bool updating, StaticContext env)
        {
            // The update check comes first, so a request for updating syntax fails even for XPath
            // when update is not licensed.
            if (updating && !isLicensedFeature(StandardNames.XQUERY_UPDATE))
            {
                throw new IllegalArgumentException("XQuery Update requires a Saxon-EE license");
            }
            if ("XQ".Equals(language))
            {
                XQueryParser parser = new XQueryParser(env);
                // The full EE extension, which carries the updating flag, takes precedence over
                // the PE extension. With neither licence, the plain parser is returned.
                if (isLicensedFeature(StandardNames.XQUERY_UPDATE))
                {
                    parser.setParserExtension(new XQueryParserExtensionEE(updating));
                }
                else if (isLicensedFeature(StandardNames.XSLT_EVALUATE_EE))
                {
                    parser.setParserExtension(new XQueryParserExtensionPE());
                }
                return parser;
            }
            else
            {
                XPathParser parser = base.newExpressionParser(language, updating, env);
                if (isLicensedFeature(StandardNames.SCHEMA_VALIDATION_EE))
                {
                    parser.setAccelerator(new QuickXPathParser());
                }
                return parser;
            }
        }


        /// <summary>
        /// Construct an <c>ExpressionPresenter</c> used for generating an export of the compiled
        /// stylesheet or query
        /// </summary>
        /// <param name="target">Export target, e.g. "XML" or "JS"</param>
        /// <param name="destination">The output stream to which the export will be written</param>
        /// <param name="rootPackage">The principal package of the stylesheet, used if the export is
        /// of a library package so the export only contains these components that are actually used
        /// </param>
        /// <returns>the newly constructed ExpressionPresenter</returns>

        public override ExpressionPresenter newExpressionExporter(String target, Stream destination, StylesheetPackage rootPackage)
        {
            checkLicensedFeature(StandardNames.XSLT_STREAMING, "stylesheet export", -1);
            ExpressionPresenter exp = new ExpressionPresenter();
            ExpressionPresenter.ExportOptions options = new ExpressionPresenter.ExportOptions();
            options.rootPackage = rootPackage;
            exp.setOptions(options);
            if (target == "JS" || target == "JS2" || target == "JS3")
            {
                // A language version of 40 or more means 4.0 extensions are in use, and these
                // cannot be exported to the JS targets.
                if (rootPackage.getHostLanguageVersion() >= 40)
                {
                    throw new XPathException("Cannot export SEF files to SaxonJS if 4.0 language extensions are enabled");
                }
                options.target = "JS";
                // JS and JS2 both give version 2, and only JS3 gives version 3. All other targets
                // use version 1.
                options.targetVersion = target.Equals("JS3") ? 3 : 2;
                PipelineConfiguration pipe = makePipelineConfiguration();
                JSONEmitter emitter = new JSONEmitter(pipe, new Saxon.Hej.serialize.UTF8Writer(destination), new Properties());
                exp.init(this, new ExpressionPresenterToJson(emitter, pipe), true);
            }
            else
            {
                options.target = target;
                options.targetVersion = 1;
                exp.init(this, new StreamResult(destination), true);
            }
            return exp;
        }

        ///
        /// Make a PendingUpdateList.
        ///
        /// This method is intended for internal use only.
        ///
        /// @return an (initially empty) PendingUpdateList
        ///
        public override PendingUpdateList newPendingUpdateList()
        {
            return new PendingUpdateListImpl();
        }

        ///
        /// Make a SchemaURIResolver
        ///
        /// @param resolver a wrapped resolver role
        /// @return the created SchemaURIResolver
        /// @since 10.0
        ///
        public override SchemaURIResolver makeSchemaURIResolver(JJ_ResourceResolver resolver)
        {
            StandardSchemaResolver schemaResolver = new StandardSchemaResolver(this);
            schemaResolver.setResourceResolver(resolver);
            return schemaResolver;
        }

        ///
        /// Create a document projector. This is an XQuery-level stream filter that projects a document
        /// based on analysis of the query to eliminate unwanted nodes.
        ///
        /// @param map the PathMap for the query, which governs the projection
        /// @return an OutputterFilter
        /// @throws net.sf.saxon.trans.XPathException if document projection is not licensed
        ///
        public override FilterFactory makeDocumentProjector(PathMap.PathMapRoot map)
        {
            checkLicensedFeature(StandardNames.XQUERY_UPDATE, "document projection", -1);
            return new FilterFactory((next) => new Projector(map, next));
        }

        ///
        /// Create a document projector for an XQuery expression. Returns null if document projection is
        /// not known to be safe for this expression
        ///
        /// @param exp an XQueryExpression whose result will be the input to the filter
        /// @return an OutputterFilter
        /// @since 10.0
        ///
        public override FilterFactory makeDocumentProjector(XQueryExpression exp)
        {
            if (exp is XQueryExpressionEE)
            {
                // Projection is returned only when the context document's path map has no unknown
                // dependencies. A null return means no projection.
                PathMap.PathMapRoot root = ((XQueryExpressionEE)exp).getPathMap().getContextDocumentRoot();
                if (root != null && !root.hasUnknownDependencies())
                {
                    return makeDocumentProjector(root);
                }
            }
            return null;
        }

        ///
        /// Get a focus tracker returning an iterator in which the current() function
        /// reflects the context at the time it was created.
        ///
        /// @param exec        the Executable in which the iterator will be used
        /// @param multithreaded true if the focus tracker is used for multithreaded execution
        /// @return a focus tracker, for example an instance of BasicFocusTrackingIterator
        ///
        public override Func<SequenceIterator, FocusTrackingIterator> getFocusTrackerFactory(Executable exec, bool multithreaded)
        {
            // Because && binds tighter than ||, this reads as multithreaded OR (multithreading
            // allowed AND the executable creates secondary results AND the streaming licence is
            // present).
            if (multithreaded || getBooleanProperty(Feature<bool>.ALLOW_MULTITHREADING) &&
                exec.createsSecondaryResult() && isLicensedFeature(StandardNames.XSLT_STREAMING))
            {
                return (seq) => new MultithreadedFocusTrackingIterator(seq);
            }
            else
            {
                return (seq) => new FocusTrackingIterator(seq);
            }
        }

        /// <summary>
        /// Set the default for streamability processing.
        /// </summary>
        /// <param name="enabled">if true then the default for
        /// streamability-checking is that xsl:accumulator and xsl:stream are enabled
        /// by default.
        /// </param>

        public void setStreamabilityEnabled(bool enabled)
        {
            streamabilityEnabled = Optional<bool>.of(enabled);
        }

        /// <summary>
        /// Get the default for streamability checking.
        /// </summary>
        /// <returns>true if this is enabled by default</returns>
        public override bool isStreamabilityEnabled()
        {
            // On first use, the default is derived from the licence and then cached. Calling
            // setStreamabilityEnabled later overrides it.
            if (!streamabilityEnabled.isPresent())
            {
                // Either a streaming licence or an update licence turns streamability on.
                streamabilityEnabled = Optional<bool>.of(isLicensedFeature(StandardNames.XSLT_STREAMING) || isLicensedFeature(StandardNames.XQUERY_UPDATE));
            }
            return streamabilityEnabled.get();
        }

        ///
        /// Make a streaming transformer for a given mode
        ///
        /// This method is intended for internal use only.
        ///
        /// @param mode the compiled mode
        /// @param ordinaryParams  parameters of the apply-templates call
        /// @param tunnelParams    tunnel parameters to be passed to the apply-templates call
        /// @param out             the Outputter to receive the results of calling the transformer
        /// @param context         the XPathContext, giving access to the controller
        /// @return a receiver. The caller supplies events corresponding to the input document to this
        /// receiver, and the construction phase of the streamed transformation is then executed,
        /// with its results sent to the supplied outputter.
        /// @throws net.sf.saxon.trans.XPathException if a streaming transformer is not available
        ///
        public override Receiver makeStreamingTransformer(Mode mode, ParameterSet ordinaryParams, ParameterSet tunnelParams,
                                                          Outputter @out, XPathContext context)
        {
            checkLicensedFeature(StandardNames.XSLT_STREAMING, "streaming", -1);
            PipelineConfiguration pipe = context.getController().makePipelineConfiguration();
            AccumulatorRegistryEE registry = (AccumulatorRegistryEE)
                    ((StylesheetPackage)((PreparedStylesheet)context.getController().getExecutable()).getTopLevelPackage()).getAccumulatorRegistry();
            // A mode with no accumulator set gets an empty set, so registration below always
            // receives a non-null set.
            ISet<Accumulator> accumulators = null;
            if (mode is ModeEE)
            {
                ISet<Accumulator> accSet = ((ModeEE)mode).getAccumulators();
                if (accSet != null)
                {
                    accumulators = accSet;
                }
            }
            if (accumulators == null)
            {
                accumulators = new HashSet<Accumulator>();
            }
            WatchManager wm = new WatchManager(pipe);
            wm.setXPathContext(context);
            wm.setOutputter(@out);
            if (registry != null)
            {
                AccumulatorRegistryEE.registerSelectedAccumulators(wm, accumulators);
            }
            DecomposingFeed decomposingFeed = new DecomposingFeed(@out, context);
            ApplyTemplatesAction action = new ApplyTemplatesAction(null, decomposingFeed, context);
            action.setMode((Component.M)mode.getDeclaringComponent());
            action.setWatchManager(wm);
            action.setActualParams(ordinaryParams);
            action.setTunnelParams(tunnelParams);
            Watch watch = new Trigger(new NodeTestPattern(NodeKindTest.DOCUMENT), action, context);
            // The watch fires on the document node, starting apply-templates once the streamed
            // root arrives.
            wm.addWatch(watch, true);
            return new ContentDetector(wm);
        }

        ///
        /// Make an expression representing an xsl:stream or equivalent instruction
        ///
        /// @param hrefExp      an expression that must evaluate to the URI of the document to be read
        /// @param body         the body of the instruction, the executable statement that is to be executed
        ///                     against the document once its root node is reached
        /// @param streaming    true if the document is to be processed in streaming mode; false if fully in-memory mode
        /// @param options      options for parsing and validating the source document
        /// @param packageData  static information about the Stylesheet package
        /// @param location     an explicit location to use for the information
        /// @param rsc          retained static context information
        /// @return an expression representing the streaming instruction
        ///

        public override Expression makeStreamInstruction(Expression hrefExp, Expression body,
                                                         bool streaming, ParseOptions options, PackageData packageData,
                                                         Saxon.Hej.s9api.Location location, RetainedStaticContext rsc)
        {
            if (streaming && isLicensedFeature(StandardNames.XSLT_STREAMING))
            {
                StreamInstr sinstr = new StreamInstr(hrefExp, body, options);
                sinstr.setLocation(location);
                sinstr.setRetainedStaticContext(rsc);
                // Under strict streamability, the check runs to record reasons, and its scratch
                // data is then cleared so later analysis starts fresh.
                if (getBooleanProperty(Feature<bool>.STRICT_STREAMABILITY))
                {
                    IList<string> reasons = new List<string>();
                    sinstr.checkStreamability(reasons, isStreamabilityEnabled(), true);
                    ExpressionTool.clearStreamabilityData(sinstr);
                }
                // Without package data, the instruction is returned before it is prepared for
                // streaming.
                return packageData == null ? sinstr : sinstr.prepareForStreaming(packageData);
            }
            else
            {
                return base.makeStreamInstruction(hrefExp, body, streaming, options, packageData, location, rsc);
            }
        }

        ///
        /// Check that a template is guaranteed streamable
        ///
        /// @param template the template to be checked
        /// @param body     the body of the template
        /// @throws net.sf.saxon.trans.XPathException if the expression does not satisfy the constraints on
        ///                                           guaranteed-streamable templates
        ///
        public override void checkStrictStreamability(XSLTemplate template, Expression body)
        {

            ContextItemStaticInfoEE info = (ContextItemStaticInfoEE)makeContextItemStaticInfo(template.getMatch().getItemType(), false);
            info.setContextPostureStriding();
            IList<string> reasons = new List<string>();
            // A template body is guaranteed-streamable only when its posture is grounded under a
            // striding context. Any other posture is a static error that lists the reasons.
            if (Streamability.getStreamability(body, info, reasons).getPosture() != Posture.GROUNDED)
            {
                StringBuilder message = new StringBuilder("Template rule is not guaranteed-streamable");
                foreach (string s in reasons)
                {
                    message.append("\n  *  ").append(s);
                }
                template.compileError(message.ToString(), "XTSE3430");
            }
            ExpressionTool.clearStreamabilityData(body);
        }

        ///
        /// Determine whether a node in a streamed tree is a "fleeting" node,
        /// that is, a node that will have disappeared as soon as the next event
        /// is processed.
        ///
        /// @param node the node to be tested; any other kind of node will be treated as not
        ///             being fleeting (for example, nodes in a DOM or dom4j tree).
        /// @return true if the node is fleeting.
        ///

        public override bool isStreamedNode(NodeInfo node)
        {
            return node is FleetingNode;
        }

        /**
         * Get a copy of the optimizer options. Note that if changes are made to the result (which does
         * not have to be a modifiable OptimizerOptions object), they will have no effect on the
         * optimizer settings used by this configuration.
         * @return the options that will be used for the Saxon optimizer. This will be the
         * intersection of the purchased product options with the implemented optimizer options
         */
        public override OptimizerOptions getOptimizerOptions()
        {
            // The intersection keeps the result limited to EE-implemented options, whatever was
            // assigned to the field.
            return optimizerOptions.intersect(OptimizerOptions.FULL_EE_OPTIMIZATION);
        }

        public override OptimizerOptions getPermittedOptimizerOptions()
        {
            return OptimizerOptions.FULL_EE_OPTIMIZATION;
        }

        ///
        /// Get the optimizer.
        ///
        /// This method is intended for internal use only.
        ///
        /// @return an Optimizer
        /// @since 9.3
        /// @throws net.sf.saxon.trans.XPathException if the feature is not licensed on this configuration
        ///
        public override Optimizer obtainOptimizer()
        {
            // The EE optimizer is cached once and keeps the options in force at that time. Later
            // changes to the options, such as the regex cache being switched off, do not reach it.
            if (!isLicensedFeature(StandardNames.SCHEMA_VALIDATION_EE))
            {
                return base.obtainOptimizer();
            }
            else if (optimizer == null)
            {
                optimizer = new OptimizerEE(this);
                optimizer.setOptimizerOptions(optimizerOptions.intersect(OptimizerOptions.FULL_EE_OPTIMIZATION));

            }
            return optimizer;
        }

        /// <summary>
        /// Get the optimizer in a variant in which certain optimizations are enabled or disabled. This is 
        /// used to validate more than one expression, in an instance where the optimizations used
        /// are more restricted than in the main query or stylesheet
        /// </summary>
        /// <param name="options">the options to be used for this optimizer</param>
        /// <returns>an Optimizer with the appropriate options set, intersected with
        /// the options set globally for the Configuration</returns>
        /// @throws net.sf.saxon.trans.XPathException if the feature is not licensed on this configuration
        public override Optimizer obtainOptimizer(OptimizerOptions options)
        {
            if (!isLicensedFeature(StandardNames.SCHEMA_VALIDATION_EE))
            {
                return base.obtainOptimizer(options);
            }
            else
            {
                // A new optimizer is built on every call and is never cached, because its options
                // vary from one caller to the next.
                Optimizer o2 = new OptimizerEE(this);
                o2.setOptimizerOptions(options.intersect(OptimizerOptions.FULL_EE_OPTIMIZATION));
                return o2;
            }
        }

        /**
         * Ask whether dynamic bytecode generation is enabled
         * @return true if dynamic bytecode generation is enabled; false if it is disabled
         */

        public override bool isJITEnabled()
        {
            return optimizerOptions.isSet(OptimizerOptions.JIT) && isLicensedFeature(StandardNames.XSLT_STREAMING);
        }

        public override XQueryExpression makeXQueryExpression(Expression exp, QueryModule mainModule, bool streaming)
        {
            if (!isLicensedFeature(StandardNames.XQUERY_UPDATE))
            {
                return base.makeXQueryExpression(exp, mainModule, streaming);
            }
            else
            {
                XQueryExpressionEE xe = new XQueryExpressionEE(exp, mainModule, streaming);
                // When a code injector is present, it processes the compiled query before the
                // query is returned.
                if (mainModule.getCodeInjector() != null)
                {
                    mainModule.getCodeInjector().process(xe);
                }
                return xe;
            }
        }

        ///
        /// Compile a regular expression
        ///
        /// @param regex         the source text of the regular expression, as a UnicodeString
        /// @param flags         the flags as defined in the XPath/XSD specifications
        /// @param hostLanguage  XSD, or XPath,  or XSLT
        /// @param warnings      if non-null, the method may add a warning to this list (for example,
        ///                      if a regular expression that uses non-standard features
        ///                      is backwards compatible with XPath 2.0 rules
        /// @return the compiled regular expression object
        ///
        public override RegularExpression compileRegularExpression(UnicodeString regex, String flags, String hostLanguage, IList<string> warnings)
        {
            // The regex cache key joins host language, flags and pattern text, so the same pattern
            // compiled under different flags or for a different host language gets its own entry.
            // For example, host "XP", flags "i" and pattern "a+" give the key "XPi=a+".
            if (optimizerOptions.isSet(OptimizerOptions.REGEX_CACHE))
            {
                // This counter is a plain long incremented without a lock, so concurrent
                // compilations can lose updates. It only feeds the reuse heuristic below.
                regexAttempts++;
                string key = hostLanguage + flags + "=" + regex;
                RegularExpression cached = MapUtils.Get(regexCache, key);
                if (cached == null)
                {
                    // Between the lookup and the store, two threads can both miss and both compile
                    // the same pattern. The last store wins, and either result is usable.
                    cached = base.compileRegularExpression(regex, flags, hostLanguage, warnings);
                    MapUtils.Put(regexCache, key, cached);
                    // This is a self-disabling heuristic. If 1000 distinct patterns have been
                    // cached within fewer than 5000 compile attempts, most patterns are not being
                    // reused, so caching is switched off and the cache is emptied. The test uses
                    // equality, so it fires only at the moment the count reaches exactly 1000.
                    // Because the options are rebuilt with XOR, the REGEX_CACHE bit is cleared
                    // here, and that is correct only because this branch runs while the bit is
                    // set.
                    if (regexCache.Count == 1000 && regexAttempts < 5000)
                    {
                        // Disable caching if it's getting filled up with non-reusable regular expressions
                        optimizerOptions = new OptimizerOptions(optimizerOptions.getOptions() ^ OptimizerOptions.REGEX_CACHE);
                        regexCache.Clear();
                    }
                }
                return cached;
            }
            return base.compileRegularExpression(regex, flags, hostLanguage, warnings);
        }


        ///
        /// Prepare a SlotManager object to be associated with a stack frame. This method is provided
        /// so it can be overridden in a subclass.
        /// @return a slot manager
        ///
        public override SlotManager makeSlotManager()
        {
            // With a debugger attached, the base slot manager is always used, whatever the
            // licence.
            if (getDebugger() != null)
            {
                return base.makeSlotManager();
            }
            return isLicensedFeature(StandardNames.SCHEMA_VALIDATION_EE) ? new SlotManagerEE() : new SlotManager();
        }

        /// <summary>
        /// Get the maximum number of xsl:result-document threads that can run concurrently
        /// </summary>
        /// <returns>the maximum number of threads to be used for processing xsl:result-document
        /// instructions</returns>
        public int getResultDocumentThreadsLimit()
        {
            return resultDocumentThreadsLimit;
        }

        /// <summary>
        /// Get the factory object used for creating threads for apply-templates and for-each instructions
        /// using xsl:mode @threads="yes".  The default factory is a static instance that is used
        /// to create threads limited only by the capacity of the hardware; it can be replaced by
        /// an instance of <c>MTCountdownLatchFactory</c> to constrain the number of threads
        /// dynamically, or by a customized <c>MultithreadingFactory</c> which chooses a factory
        /// for each transformation based on criteria appropriate to the application. The supplied
        /// factory is also used to constrain <c>xsl:result-document threads</c>
        ///
        /// @return the current <c>MultithreadingFactory</c>
        /// </summary>
        public MultithreadingFactory getMultithreadingFactory()
        {
            return multithreadingFactory;
        }

        /// <summary>
        /// Set the application-provided factory object used for creating threads for the processing of
        /// apply-templates and for-each instructions when xsl:mode @threads="yes" is specified.
        /// See {getMultithreadingFactory} for further details.
        /// </summary>
        /// <param name="factory">the new factory to be used for allocating threads to apply-templates and
        /// for-each instructions for tranformations that invoke this configuration</param>
        public void setMultithreadingFactory(MultithreadingFactory factory)
        {
            multithreadingFactory = factory;
        }

        public override SequenceIterator getMultithreadedItemMappingIterator(SequenceIterator @base, ItemMappingFunction action)
        {
            if (isLicensedFeature(StandardNames.SCHEMA_VALIDATION_EE) &&
                    getBooleanProperty(Feature<bool>.ALLOW_MULTITHREADING))
            {
                return multithreadingFactory.makeMultithreadedItemMappingIterator(@base, action);
            }
            else
            {
                return base.getMultithreadedItemMappingIterator(@base, action);
            }
        }

        public override GroundedValue makeSequenceExtent(Expression expression, int @ref, XPathContext context)
        {
            // A value that will be read many times is made searchable. A value read once is
            // grounded directly, with unchecked exceptions unwrapped.
            if (@ref == ReferenceCount.HAS_MANY)
            {
                return SearchableValue.makeSearchableValue(expression.iterate(context));
            }
            else
            {
                try
                {
                    return SequenceTool.toGroundedValue(expression.iterate(context));
                }
                catch (UncheckedXPathException e)
                {
                    throw e.getXPathException();
                }
            }
        }


        public override void declareBuiltInExtensionElementNamespaces()
        {
            try
            {
                setExtensionElementCreator(NamespaceUri.SAXON, SaxonElementFactoryEE.FACTORY);
                setExtensionElementCreator(NamespaceUri.SAXON6, Saxon6ElementFactory.FACTORY);
                setExtensionElementCreator(NamespaceUri.of("http://weldelia.com/ns/interactiveXSLT"), IXSLElementFactory.FACTORY);
            }
            catch (XPathException e)
            {
                throw new IllegalStateException(e.Message);
            }
        }

        /// <summary>
        /// Make a ContextItemStaticInfo object.
        /// This is an object allocated to the static context when analyzing a construct to show the
        /// statically-known type of the context item.
        ///
        /// This method is intended for internal use only.
        /// </summary>
        /// <param name="itemType"> The statically-known type of the context item; null is
        /// interpreted as {@code item()}. Note that the context item might not conform with
        /// this type if it was set dynamically.</param>
        /// <param name="maybeUndefined">Set to true if the context item may possibly be absent</param>
        /// <returns></returns>

        public override ContextItemStaticInfo makeContextItemStaticInfo(ItemType itemType, bool maybeUndefined)
        {
            if (isLicensedFeature(StandardNames.XSLT_STREAMING) || isLicensedFeature(StandardNames.XQUERY_UPDATE))
            {
                ContextItemStaticInfo info = new ContextItemStaticInfoEE(itemType, maybeUndefined);
                (info as ContextItemStaticInfoEE).setStrictStreamabilityRules(getBooleanProperty(Feature<bool>.STRICT_STREAMABILITY));
                return info;
            }
            else
            {
                return base.makeContextItemStaticInfo(itemType, maybeUndefined);
            }
        }

        /// <summary>
        /// Get the default ContextItemStaticInfo object. This is used when the caller does not specify one
        /// </summary>
        /// <returns>ContextItemStaticInfo.DEFAULT</returns>

        public override ContextItemStaticInfo getDefaultContextItemStaticInfo()
        {
            return ContextItemStaticInfoEE.DEFAULT;
        }

        /// <summary>
        /// Factory method: make a mode
        /// </summary>
        /// <param name="modeName">the name of the mode</param>
        /// <param name="compilerInfo">saved information about the compilation context of the mode</param>
        /// <returns>the newly constructed Mode object</returns>

        public override SimpleMode makeMode(StructuredQName modeName, CompilerInfo compilerInfo)
        {
            if (isLicensedFeature(StandardNames.XSLT_STREAMING))
            {
                return new ModeEE(modeName, compilerInfo);
            }
            else
            {
                return new ModePE(modeName);
            }
        }

        /// <summary>
        /// Construct a TemplateRule (a concrete subclass of Rule)
        /// </summary>
        /// <returns>the newly constructed TemplateRule</returns>

        public override TemplateRule makeTemplateRule()
        {
            return new TemplateRuleEE();
        }

        public override XPathContextMajor.ThreadManager makeThreadManager()
        {
            // Null means no thread manager, and therefore no multithreading.
            if (getBooleanProperty(Feature<bool>.ALLOW_MULTITHREADING))
            {
                return multithreadingFactory.makeThreadManager();
            }
            else
            {
                return null;
            }
        }

        public override CompilerInfo makeCompilerInfo()
        {
            return base.makeCompilerInfo();
        }

        /// <summary>
        /// This factory makes the EE context bound to the owning configuration, ignoring the config
        /// argument it is passed.
        /// </summary>
        private class EnterpriseStaticQueryContextFactory : StaticQueryContextFactory
        {
            private readonly EnterpriseConfiguration owner;

            public EnterpriseStaticQueryContextFactory(EnterpriseConfiguration owner)
            {
                this.owner = owner;
            }

            public override StaticQueryContext newStaticQueryContext(Configuration config, bool copyFromDefault)
            {
                return new StaticQueryContextEE(owner, copyFromDefault);
            }
        }
    }
}
