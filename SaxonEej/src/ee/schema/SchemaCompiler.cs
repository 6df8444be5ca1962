/*
 * Reads XSD schema documents, from locations, inline elements or prebuilt trees, and turns them
 * into a validated PreparedSchema. Work flows from SchemaReader into processSchemaDocument or
 * readMultipleSchemas, then into validate/compile, and finally into makeAllAutomata and
 * checkAllAutomata. The compiler holds the schema currently being built in preparedSchema; each
 * entry point sets that field before validation and clears it afterwards. It also keeps caches of
 * documents read and in progress, a deduplicated record of missing components, deferred
 * identity-constraint type checks, and queues of content-model automata to build and then compare.
 * Automata must be built before the restriction checks run, because those checks read each type's
 * finite state machine. Errors increment a counter and go to the error reporter.
 */
using System;
using System.Collections.Generic;
using Saxon.Eej.config;
using Saxon.Eej.ee.schema;
using Saxon.Eej.ee.schema.fsa;
using Saxon.Eej.ee.schema.sdoc;
using Saxon.Ejava.lang;
using Saxon.Ejavax.xml.transform;
using Saxon.Hej.expr;
using Saxon.Hej.expr.instruct;
using Saxon.Hej.expr.parser;
using Saxon.Hej.@event;
using Saxon.Hej.lib;
using Saxon.Hej.om;
using Saxon.Hej.s9api;
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Hej.value;
using Saxon.Impl.Helpers;

namespace Saxon.Eej.ee.schema {
    /// <summary>
    /// This class performs all the work of reading schema documents, checking that they
    /// are valid, and indexing them to create a PreparedSchema.
    /// </summary>
    public class SchemaCompiler {
        private readonly EnterpriseConfiguration config;
        /// <summary>
        /// Cache of parsed documents keyed by "systemId##targetNamespace", so one file can be held
        /// separately for each namespace it is read under.
        /// </summary>
        private readonly Dictionary<string, XSDSchema> documentsAlreadyRead = new Dictionary<string, XSDSchema>(10);
        /// <summary>
        /// System ids of documents whose reading has started but not yet finished; markAsRead
        /// removes the entry.
        /// </summary>
        private readonly HashSet<string> documentsBeingRead = new HashSet<string>(10);
        /// <summary>
        /// Keys of the form "componentType EQName" already reported, so each missing component is
        /// reported once.
        /// </summary>
        private readonly ISet<string> componentsReportedMissing = new HashSet<string>();
        private PreparedSchema preparedSchema;
        /// <summary>
        /// Complex types whose content-model automaton still has to be built; makeAllAutomata
        /// drains it.
        /// </summary>
        private ISet<UserComplexType> scheduledForAutomaton = new HashSet<UserComplexType>();
        /// <summary>
        /// Pairs of [base, derived] types awaiting a restriction check. Arrays compare by
        /// reference, so the same pair scheduled twice is kept and checked twice.
        /// </summary>
        private ISet<UserComplexType[]> scheduledForAutomatonCheck = new HashSet<UserComplexType[]>();
        /// <summary>
        /// Two-element array; setOccurrenceLimits stores {minimum, maximum} here.
        /// </summary>
        private int[] occurrenceLimits;
        private readonly SchemaURIResolver schemaURIResolver;
        private ErrorReporter errorReporter;
        /// <summary>
        /// Created on first use. typeCheckIdentityConstraints resets it to null after a successful
        /// pass.
        /// </summary>
        private Dictionary<IdentityConstraintReference, SchemaType> identityConstraintsAwaitingTypeChecking;
        private int errorCount;
        private readonly bool allowDanglingReferences;
        private PipelineConfiguration pipelineConfiguration;
        private SchemaDocumentTransformer chameleonTransformer;
        private SchemaDocumentTransformer overrideTransformer;
        /// <summary>
        /// XSD language version, initially 10 until setLanguageVersion replaces it.
        /// </summary>
        private int xsdlVersion = 10;

        public SchemaCompiler(EnterpriseConfiguration config) {
            this.config = config;
            errorReporter = config.makeErrorReporter();
            schemaURIResolver = config.getSchemaURIResolver();
            occurrenceLimits = config.getOccurrenceLimits();
            // Read once here, so later changes to the configuration property do not affect this
            // compiler.
            allowDanglingReferences = config.getBooleanProperty(Feature<bool>.ALLOW_UNRESOLVED_SCHEMA_COMPONENTS);
        }

        public EnterpriseConfiguration getConfiguration() {
            return this.config;
        }

        public NamePool getNamePool() {
            return this.config.getNamePool();
        }

        public void setLanguageVersion(int version) {
            xsdlVersion = version;
        }

        public int getLanguageVersion() {
            return xsdlVersion;
        }

        public void setPreparedSchema(PreparedSchema schema) {
            this.preparedSchema = schema;
        }

        public PreparedSchema getPreparedSchema() {
            return preparedSchema;
        }

        public ErrorReporter getErrorReporter() {
            // Recreates a reporter from the configuration if setErrorReporter was given null.
            if (errorReporter == null) {
                errorReporter = config.makeErrorReporter();
            }
            return errorReporter;
        }

        public void setErrorReporter(ErrorReporter reporter) {
            this.errorReporter = reporter;
        }

        public int getErrorCount() {
            return errorCount;
        }

        public void setOccurrenceLimits(int minimum, int maximum) {
            // The minimum must be at least 1 and the maximum strictly greater. For example, (1,1)
            // and (0,5) are both rejected, while (1,2) is accepted.
            if (minimum < 1 || minimum >= maximum) {
                throw new IllegalArgumentException("Invalid occurrence limits: min<1 or max<min");
            }
            this.occurrenceLimits = new int[]{minimum, maximum};
        }

        public int[] getOccurrenceLimits() {
            return occurrenceLimits;
        }

        public void setBeingRead(string systemId) {
            documentsBeingRead.Add(systemId);
        }

        public bool isBeingRead(string systemId) {
            return documentsBeingRead.Contains(systemId);
        }

        public void markAsRead(string systemId, XSDSchema schema) {
            documentsBeingRead.Remove(systemId);
            // The key must be built the same way as in getExistingSchemaDocument, or cached
            // documents would never be found.
            MapUtils.Put(documentsAlreadyRead, systemId + "##" + schema.getTargetNamespace(), schema);
        }

        public bool isAllowDanglingReferences() {
            return allowDanglingReferences;
        }

        public XSDSchema getExistingSchemaDocument(string systemId, NamespaceUri targetNamespace) {
            return MapUtils.Get(documentsAlreadyRead, systemId + "##" + targetNamespace);
        }

        public PipelineConfiguration getPipelineConfiguration() {
            return pipelineConfiguration;
        }

        public void setPipelineConfiguration(PipelineConfiguration pipelineConfiguration) {
            this.pipelineConfiguration = pipelineConfiguration;
        }

        public SchemaURIResolver getSchemaURIResolver() {
            return schemaURIResolver;
        }

        /// <summary>
        /// A precompiled (SCM) document is imported straight into the configuration and the
        /// expected namespace is returned as-is. A source document goes through
        /// processSchemaDocument, which checks the namespace and validates.
        /// </summary>
        public NamespaceUri readSchema(PipelineConfiguration pipe, string baseURI, string schemaLocation, /*@Nullable*/ NamespaceUri expected) {
            Source source = SchemaReader.getSource(baseURI, schemaLocation, this, expected);
            if (source == null) {
                throw new SchemaException("No schema could be loaded at location " + schemaLocation);
            }
            SchemaDocument sdoc = SchemaReader.read(source, this, pipe, null);
            NamespaceUri actualNamespace;
            if (sdoc.isCompiledSchemaDocument()) {
                // may happen due to cross-compilation in an XQuery module
                try {
                    config.importComponents(sdoc.getDocument().getRootNode().asActiveSource());
                    actualNamespace = expected;
                } catch (XPathException e) {
                    throw new SchemaException(e);
                }
            } else {
                return processSchemaDocument(sdoc, schemaLocation, expected);
            }
            return actualNamespace;
        }

        /// <summary>
        /// A namespace mismatch is fatal. The error code XTSE0215 is attached only when
        /// schemaLocation is null, which is how readInlineSchema calls this method.
        /// </summary>
        private NamespaceUri processSchemaDocument(SchemaDocument schemadoc, string schemaLocation, NamespaceUri expected) {
            if (schemadoc.isCompiledSchemaDocument()) {
                return expected;
            }
            NamespaceUri actualNamespace = schemadoc.getTargetNamespace();
            if (expected != null && !expected.Equals(actualNamespace)) {
                SchemaException err =
                    new SchemaException("Schema " +
                                         (schemaLocation == null ? "" : "at location " + schemaLocation + " ") +
                                         "has target namespace \"" + actualNamespace +
                                         "\" but requested namespace was \"" + expected + "\"");
                if (schemaLocation == null) {
                    err.setErrorCode("XTSE0215");
                }

                throw err;
            }

            PreparedSchema newSchema = schemadoc.getXSDSchema().getSchema();
            // Set so that components consulting getPreparedSchema during validation see this
            // schema; validate itself also manages the field, and it is cleared once validation
            // finishes.
            preparedSchema = newSchema;

            // do the compilation that needs to be done immediately (resolving QName references,
            // and simple validity checks)

            validate(schemadoc);

            preparedSchema = null;

            foreach (GlobalParam param in schemadoc.getXSDSchema().getGlobalParams()) {
                newSchema.addGlobalParam(param);
            }

            return actualNamespace;
        }

        /// <summary>
        /// The first call stores the schema as it is; each later call merges the new components
        /// into the one already held.
        /// </summary>
        private void retainSchemaComponents(PreparedSchema ps) {
            if (preparedSchema == null) {
                preparedSchema = ps;
            } else {
                preparedSchema = PreparedSchema.merge(preparedSchema, ps);
            }
        }

        /// <summary>
        /// Read a number of schema documents, reporting success/failure for each
        /// </summary>
        /// <param name="pipe">the pipeline configuration</param>
        /// <param name="baseURI">the base URI</param>
        /// <param name="schemaLocations">array of URI strings identifying the collection of schema documents</param>
        /// <param name="expected">the namespace we are expecting (null if we are expecting no-namespace)</param>
        public void readMultipleSchemas(PipelineConfiguration pipe, string baseURI, IList<string> schemaLocations, NamespaceUri expected) {
            // Copied into an array because SchemaReader.getSources takes an array; the resulting
            // sources are indexed in step with these locations.
            string[] locationsArray = new string[schemaLocations.Count];
            int j = 0;
            foreach (string location in schemaLocations) {
                locationsArray[j++] = location;
            }
            Source[] sources = SchemaReader.getSources(baseURI, locationsArray, this, expected);
            // An empty result leaves the compiler unchanged and reports nothing.
            if (sources.Length == 0) {
                return; // nothing to do
            }
            bool valid = false;
            SchemaException firstError = null;
            PreparedSchema accumulator = null;
            for (int i = 0; i < sources.Length; i++) {
                try {
                    Source source = sources[i];
                    if (source == null) {
                        throw new SchemaException("Unable to load schema at " + schemaLocations[i]);
                    }
                    SchemaDocument schemadoc = SchemaReader.read(source, this, pipe, null);
                    if (schemadoc.isCompiledSchemaDocument()) {
                        throw new SchemaException("Only source schema documents (not SCM compiled schemas) are accepted here");
                    }
                    // Set before the namespace check, so a document that parses but has the wrong
                    // namespace still counts as found, although its mismatch becomes the thrown
                    // error.
                    valid = true;
                    PreparedSchema one = schemadoc.getXSDSchema().getSchema();
                    if (accumulator == null) {
                        accumulator = one;
                    } else {
                        accumulator = PreparedSchema.merge(accumulator, one);
                    }

                    NamespaceUri actualNamespace = schemadoc.getTargetNamespace();
                    if (expected != null && !expected.Equals(actualNamespace)) {
                        throw new SchemaException("Schema at " + locationsArray[i] +
                                                   " has target namespace \"" + actualNamespace +
                                                   "\" but requested namespace was \"" + expected + "\"");
                    }
                } catch (SchemaException err) {
                    // Failures caused by I/O are only warnings, so one unreachable location does
                    // not stop the rest. For example, with three locations where the second cannot
                    // be fetched, the first and third are merged and a warning is reported. Any
                    // other SchemaException replaces the stored one, so the exception thrown is
                    // from the last such failure.
                    if (err.getException() is System.IO.IOException) {
                        XmlProcessingException xe = new XmlProcessingException(err);
                        xe.setWarning(true);
                        pipe.getErrorReporter().report(xe);
                    } else {
                        firstError = err;
                    }
                }
            }
            if (firstError != null) {
                // We encountered an error (but not an IOException) either parsing or validating
                // the schema. We need to report it.
                throw firstError;
            }
            // Reached when every source failed with an I/O error or was null-free but never
            // parsed; in that case no schema is built.
            if (!valid) {
                throw new SchemaException("No valid schema was found");
            }
            // Exposes the merged schema through getPreparedSchema while it is validated and its
            // automata are built.
            preparedSchema = accumulator;

            if (!accumulator.validate(this)) {
                throw new SchemaException("The schema is invalid");
            }
            // Final chores before registering the new schema: complete any deferred work
            makeAllAutomata();
            checkAllAutomata();
            preparedSchema = null;
        }

        /// <exception cref="SchemaException"></exception>

        public NamespaceUri readInlineSchema(NodeInfo root, NamespaceUri expected, /*@Nullable*/ ErrorReporter errorReporter) {
            // Read an xs:schema element appearing inside an instance document
            ErrorReporter reporter = errorReporter == null ? getErrorReporter() : errorReporter;
            // The chosen reporter replaces this compiler's own reporter for all later calls, not
            // just this read.
            setErrorReporter(reporter);
            PipelineConfiguration pipe = config.makePipelineConfiguration();
            pipe.setErrorReporter(reporter);
            pipe.setHostLanguage(Saxon.Api.HostLanguage.XML_SCHEMA);
            SchemaDocument schemadoc = SchemaReader.read(root.asActiveSource(), this, pipe, null);
            // Passing a null location makes a namespace mismatch carry error code XTSE0215.
            return processSchemaDocument(schemadoc, null, expected);
        }

        /// <summary>
        /// Compile the schema from the added schema documents
        /// </summary>
        /// <exception cref="SchemaException">if the schema is invalid</exception>
        public void compile() {
            // Requires preparedSchema to have been set, as validate and readMultipleSchemas do
            // before calling this.
            if (!preparedSchema.validate(this)) {
                throw new SchemaException("The schema is invalid");
            }
        }


        /// <summary>
        /// Compile a small schema document (typically including a pre-built document tree)
        /// </summary>
        /// <param name="doc">the schema document</param>
        /// <returns>the compiled schema</returns>
        /// <exception cref="SchemaException">if processing fails</exception>
        public PreparedSchema validate(SchemaDocument doc) {
            if (doc.isCompiledSchemaDocument()) {
                throw new SchemaException("Only source schema documents (not SCM compiled schemas) are accepted here");
            }
            XSDSchema scd = doc.getXSDSchema();
            preparedSchema = scd.getSchema();
            int errors = scd.getErrorCount();
            // Errors counted while the document was read abort compilation before any checks run.
            // One error gives "One error was found…"; three give "3 errors were found…".
            if (errors > 0) {
                throw new SchemaException(
                    (errors == 1 ? "One error was" : errors + " errors were") +
                    " found while processing the schema"
                );
            }
            foreach (GlobalParam param in scd.getGlobalParams()) {
                preparedSchema.addGlobalParam(param);
            }
            // Order matters: component validation schedules the automata, makeAllAutomata builds
            // them, and checkAllAutomata then compares the built machines.
            compile();
            makeAllAutomata();
            checkAllAutomata();
            PreparedSchema result = preparedSchema;
            preparedSchema = null;
            return result;
        }

        /// <summary>
        /// Report that a schema component being imported cannot be located
        /// </summary>
        /// <param name="componentType">The type of the component, e.g. "Type"</param>
        /// <param name="componentName">The name of the component</param>
        /// <returns>true if this is the first time we have reported this missing component,
        /// false if we have reported it before</returns>
        public bool reportMissingComponent(string componentType, StructuredQName componentName) {
            string key = componentType + " " + componentName.getEQName();
            // HashSet.Add returns false for a key already present, which gives the first-time-only
            // result.
            return componentsReportedMissing.Add(key);
        }

        /// <exception cref="SchemaException"></exception>

        public void error(string message, Location locator) {
            // Records and reports the error without throwing; callers decide whether to stop, for
            // example by checking getErrorCount.
            errorCount++;
            getErrorReporter().report(new XmlProcessingIncident(message, "SXXP0006", locator));
        }

        /** Report a warning found while schema validity checking.
        */
        /// <exception cref="SchemaException"></exception>
        public void warning(string message, string errorCode, Location locator) {
            // Stylesheet locations inside the override transformation are replaced with a
            // placeholder location whose line and column are -1, so the warning points at the
            // overridden schema instead.
            if (locator.getSystemId() != null && locator.getSystemId().EndsWith("override.xsl")) {
                // problem arising in "override.xsl" means the problem is in the schema document, not in the stylesheet
                locator = new Loc("schema_document_resulting_from_override_processing", -1, -1);
            }
            XmlProcessingIncident fe = new XmlProcessingIncident(message, errorCode, locator).asWarning();
            getErrorReporter().report(fe);
        }

        /// <exception cref="SchemaException"></exception>
        public void addPendingTypeCheck(IdentityConstraintReference constraint, SchemaType contextItemType) {
            if (identityConstraintsAwaitingTypeChecking == null) {
                identityConstraintsAwaitingTypeChecking = new Dictionary<IdentityConstraintReference, SchemaType>(20);
            }
            MapUtils.Put(identityConstraintsAwaitingTypeChecking, constraint, contextItemType);
        }

        /// <summary>
        /// Type-check all the identity constraints that have been encountered in the schema
        /// </summary>
        /// <exception cref="SchemaException">if for any reason the constraint cannot be checked</exception>
        public void typeCheckIdentityConstraints() {
            try {
                if (identityConstraintsAwaitingTypeChecking != null) {
                    // Each stored reference is resolved to its target, which must be an
                    // IdentityConstraint, and checked against the type recorded for it.
                    foreach (KeyValuePair<IdentityConstraintReference, SchemaType> e in identityConstraintsAwaitingTypeChecking) {
                        IdentityConstraint ic = (IdentityConstraint)e.Key.getTarget();
                        SchemaType type = e.Value;
                        ic.typeCheck(this, type);
                    }
                    // Cleared only after every check passes, so a second call does nothing. If any
                    // check fails, all pending entries are kept.
                    identityConstraintsAwaitingTypeChecking = null;
                }
            } catch (XPathException e) {
                throw new SchemaException(e);
            }
        }

        /// <summary>
        /// Carry out chameleon schema transformation
        /// </summary>
        public SchemaDocument doChameleonTransformation(NodeInfo input, SchemaElement referrer) {
            // Built once per compiler and reused for every chameleon include.
            if (chameleonTransformer == null) {
                chameleonTransformer = new SchemaDocumentTransformer(config, "chameleon.xsl");
            }
            MapUtils.Put(new Dictionary<StructuredQName, Sequence>(),
                           NamespaceUri.NULL.qName("newTargetNamespace"),
                           new AnyURIValue(referrer.getXSDSchema().getTargetNamespace().toUnicodeString()));
            // The referring schema's target namespace is passed as an xs:anyURI parameter named
            // newTargetNamespace, which the transformation uses to rehome the included components.
            GlobalParameterSet parameters = new GlobalParameterSet();
            parameters.put(NamespaceUri.NULL.qName("newTargetNamespace"),
                               new AnyURIValue(referrer.getXSDSchema().getTargetNamespace().toUnicodeString()));

            return new SchemaDocument(
                chameleonTransformer.transform(this, pipelineConfiguration, referrer, input, parameters));
        }

        /// <summary>
        /// Carry out override schema transformation
        /// </summary>
        public SchemaDocument doOverrideTransformation(NodeInfo input, SchemaElement referrer) {
            if (overrideTransformer == null) {
                overrideTransformer = new SchemaDocumentTransformer(config, "override.xsl");
            }
            GlobalParameterSet parameters = new GlobalParameterSet();
            // The referring override element node itself is passed to the transformation as
            // overrideElement.
            parameters.put(NamespaceUri.NULL.qName("overrideElement"), referrer);

            return new SchemaDocument(
                overrideTransformer.transform(this, pipelineConfiguration, referrer, input, parameters));
        }

        public void scheduleAutomaton(UserComplexType type) {
            scheduledForAutomaton.Add(type);
        }

        public void scheduleAutomatonCheck(UserComplexType @base, UserComplexType sub) {
            scheduledForAutomatonCheck.Add(new UserComplexType[]{@base, sub});
        }

        /// <exception cref="SchemaException">if no unique particle attribution is possible for the content model</exception>
        public void makeAllAutomata() {
            // The schedule is taken and emptied, so a later read does not redo these types.
            ISet<UserComplexType> types = scheduledForAutomaton;
            scheduledForAutomaton = new HashSet<UserComplexType>();
            foreach (UserComplexType type in types) {
                type.makeAutomaton(this);
            }
        }

        /// <exception cref="SchemaException">if the derived type's content model is not a valid restriction</exception>
        public void checkAllAutomata() {
            // The schedule is taken and emptied, so a failing pair is not checked again by a
            // later read.
            ISet<UserComplexType[]> pairs = scheduledForAutomatonCheck;
            scheduledForAutomatonCheck = new HashSet<UserComplexType[]>();
            foreach (UserComplexType[] pair in pairs) {
                UserComplexType sub = pair[1];
                UserComplexType @base = pair[0];
                // A null result means the base machine subsumes the derived one. A message
                // starting with "?" means the answer could not be decided, and that marker is
                // stripped; for example, "?reason" becomes "… . reason".
                string msg = FiniteStateMachine.subsumesMachine(@base.getFiniteStateMachine(), sub.getFiniteStateMachine(), this);
                if (msg != null) {
                    string message;
                    if (msg.StartsWith("?")) {
                        message = "Saxon is unable to determine whether or not the content model of the complex type " + sub.getDescription() +
                                  " is a valid restriction of the content model of the type " + @base.getDescription() + ". " + msg.Substring(1);
                    } else {
                        message = "The content model of the complex type " + sub.getDescription() +
                                  " is not a valid restriction of the content model of the type " + @base.getDescription() + ". " + msg;
                    }
                    // The error is reported and then thrown, so checking stops at the first
                    // failing pair. Pairs not yet checked are dropped along with it, because the
                    // queue has already been replaced.
                    error(message, sub);
                    throw new SchemaException(message);
                }
            }
        }
    }
}
