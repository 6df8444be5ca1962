/*
 * Extends the package loader so an exported compiled package can be rebuilt with the extra
 * instructions and functions handled here. A static constructor adds builders to the shared
 * element map, each turning one exported element into an expression node. The overrides then
 * adjust how schema imports, user functions, function references and vendor or EXPath libraries
 * are resolved while a package is read. Assignment is two-phase: the instruction is built at once,
 * and its target variable is bound only when the completion actions run.
 */
using System.Collections.Generic;
using Saxon.Eej.config;
using Saxon.Eej.functions.extfn;
using Saxon.Hej;
using Saxon.Hej.expr;
using Saxon.Hej.expr.instruct;
using Saxon.Hej.functions;
using Saxon.Hej.functions.hof;
using Saxon.Hej.om;
using Saxon.Hej.pattern;
using Saxon.Hej.style;
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Impl.Helpers;

namespace Saxon.Eej.trans
{
    /// <summary>
    /// This class constructs a compiled stylesheet package, reading it in from a
    /// serialization of a compiled package
    /// </summary>

    public class PackageLoaderPE : PackageLoaderHE
    {

        static PackageLoaderPE() {

            MapUtils.Put(eMap, "acFnRef", (loader, element) =>
            {
                // The name attribute is looked up among the configuration's schema types. A name
                // that resolves to no type, or to a non-atomic one, fails the is-check and raises
                // the error below.
                StructuredQName name = loader.getQNameAttribute(element, "name");
                SchemaType type = loader.getConfiguration().getSchemaType(name);
                if (!(type is AtomicType))
                {
                    throw new XPathException("No atomic type " + name.getEQName() + " found");
                }
                // The constructor function is wrapped as a function literal, so the rebuilt
                // expression yields a function item rather than making a call.
                return new FunctionLiteral(new AtomicConstructorFunction((AtomicType) type, null));
            });

            MapUtils.Put(eMap, "assign", (loader, element) =>
            {
                loader.needsPELicense("saxon:assign");
                // set up the binding later, once all the variables are defined.
                StructuredQName varName = loader.getQNameAttribute(element, "name");
                Expression body = loader.getFirstChildExpression(element);
                
                Eej.xsltextn.instruct.Assign inst = new Eej.xsltextn.instruct.Assign(body);
                // This is deferred because the global variable may not be loaded yet when this
                // element is read. The action finds it in the top-level package by symbolic name
                // and binds the instruction to it.
                loader.completionActions.Add(() => {
                    SymbolicName key = new SymbolicName(218, varName);
                    var referent = (GlobalVariable) loader.getTopLevelPackage().getComponent(key).getActor();
                    inst.fixup(referent);
                });
                return inst;
            });

            MapUtils.Put(eMap, "deepUpdate", (loader, element) =>
            {
                loader.needsPELicense("saxon:deep-update");
                Expression root = loader.getExpressionWithRole(element, "root");
                Expression select = loader.getExpressionWithRole(element, "select");
                Expression action = loader.getExpressionWithRole(element, "action");
                return new Eej.xsltextn.instruct.DeepUpdate(root, select, action);
            });

            MapUtils.Put(eMap, "do", (loader, element) =>
            {
                Expression select = loader.getFirstChildExpression(element);
                return new Eej.xsltextn.instruct.DoInstr(select);
            });

            MapUtils.Put(eMap, "while", (loader, element) =>
            {
                loader.needsPELicense("saxon:while");
                Expression test = loader.getFirstChildExpression(element);
                Expression action = loader.getSecondChildExpression(element);
                return new Eej.xsltextn.instruct.While(test, action);
            });
        }

        /**
     * Create a Loader for PackageData files on a specific Configuration in Saxon-PE
     *
     * @param config the configuration
     */

        public PackageLoaderPE(ProfessionalConfiguration config) : base(config) {

        }



        /**
         * Read the schemaNamespaces
         *
         * @param packageElement the XSPackage element
         * @throws XPathException if namespaces are imported in a schema that
         * is not available
         */

        protected internal override void readSchemaNamespaces(NodeInfo packageElement)
        {

            Configuration config = getConfiguration();
            // Children are matched by local name alone, so a child called schema in any namespace
            // counts as a dependency.
            IEnumerable<NodeInfo> dependencies = packageElement.children(NodeSelector.of(n => n.getLocalPart().Equals("schema")));
            foreach (NodeInfo dependency in dependencies)
            {
                string ns = dependency.getAttributeValue(NamespaceUri.NULL, "ns");

                
                // A schema namespace that the configuration cannot supply raises SXPK0003. The
                // single anonymous-type namespace tested here is exempt. An empty ns value gives
                // the no-namespace wording in the message.
                if (!config.isSchemaAvailable(NamespaceUri.of(ns))
                    && !ns.Equals("http://ns.weldelia.com/anonymous-type"))
                {
                    throw new XPathException("The XSLT package requires access to " +
                                             (ns.Length == 0 ? "a no-namespace schema" : "a schema for namespace " + ns) +
                                             ", but this is not available in this Configuration",
                                             "SXPK0003");
                }

                // The namespace is recorded on the package at the top of the stack, which is the
                // one currently being read.
                packStack.Peek().getSchemaNamespaces().Add(NamespaceUri.of(ns));
            }


        }


        protected internal override UserFunction makeFunction(string flags)
        {
            // Any flags string containing the letter m yields a MemoFunction; every other string
            // yields a plain UserFunction.
            if (flags.Contains("m"))
            {
                return new MemoFunction();
            }
            else
            {
                return new UserFunction();
            }
        }

        protected internal override bool processComponentReference(StylesheetPackage pack, ComponentInvocation call)
        {
            SymbolicName symbolicName = call.getSymbolicName();
            // for function references, reuse the function already bound in this package
            if (call is UserFunctionReference)
            {
                // A function reference is looked up among this package's own components by its
                // symbolic name. If one is found, the reference is bound directly to it and false
                // is returned, bypassing the base handling.
                Component comp = pack.getComponent(symbolicName);
                if (comp == null)
                {
                    // not defined in this package; will be fixed up later or might throw an error
                    return base.processComponentReference(pack, call);
                }
                else
                {
                    ((UserFunctionReference) call).setFunction((UserFunction) comp.getActor());
                }
            }
            else
            {
                // Every non-function reference, and every function not defined in this package, is
                // left to the base loader, and its result is returned.
                return base.processComponentReference(pack, call);
            }

            return false;

        }

        protected internal override void addVendorFunctionLibrary(FunctionLibraryList targetList, Configuration config)
        {
            // The configuration passed in is cast to ProfessionalConfiguration, so any other
            // configuration type fails the cast here.
            targetList.addFunctionLibrary(((ProfessionalConfiguration) config).getVendorFunctionSet());
        }

        protected internal override SystemFunction makeEXPathBinaryFunction(StructuredQName qName, int arity)
        {
            // EXPath binary and file functions are both built from the local part and the arity
            // alone; the namespace of qName is not consulted.
            return EXPathBinaryFunctionSet.getInstance().makeFunction(qName.getLocalPart(), arity);
        }

        protected internal override SystemFunction makeEXPathFileFunction(StructuredQName qName, int arity)
        {
            return EXPathFileFunctionSet.getInstance().makeFunction(qName.getLocalPart(), arity);
        }

    }

}
