// Stand-in for the engine's package loader (Saxon.Hej.trans.PackageLoaderHE): the table
// of element loaders that the PE loader adds to, and the hooks it overrides. The stand-in reads
// no exported package.
using System;
using System.Collections.Generic;
using Saxon.Hej.expr;
using Saxon.Hej.expr.instruct;
using Saxon.Hej.functions;
using Saxon.Hej.om;
using Saxon.Hej.style;
using Saxon.Hej.trans;

namespace Saxon.Hej.functions
{
    public class FunctionLibraryList : FunctionLibrary
    {
        private readonly List<FunctionLibrary> libraries = new List<FunctionLibrary>();
        /// <summary>
        /// Libraries are only collected here and nothing looks up functions in them, unlike Saxon's
        /// FunctionLibraryList, which binds a function call by asking its libraries in the order
        /// they were added.
        /// </summary>
        public void addFunctionLibrary(FunctionLibrary library) => libraries.Add(library);
    }
}

namespace Saxon.Hej.trans
{
    using Saxon.Hej.trans.packages;

    public class PackageLoaderHE : IPackageLoader
    {
        /// <summary>Element loaders, by the exported element's name.</summary>
        protected static readonly Dictionary<string, Func<PackageLoaderHE, NodeInfo, Expression>> eMap = new Dictionary<string, Func<PackageLoaderHE, NodeInfo, Expression>>();

        private readonly Configuration config;
        public readonly List<Action> completionActions = new List<Action>();
        protected readonly Stack<StylesheetPackage> packStack = new Stack<StylesheetPackage>();

        public PackageLoaderHE(Configuration config) { this.config = config; }
        public Configuration getConfiguration() => config;
        public StylesheetPackage getTopLevelPackage() => packStack.Count == 0 ? null : packStack.ToArray()[packStack.Count - 1];

        public void needsPELicense(string name)
        {
            if (!config.isLicensedFeature(Configuration.LicenseFeature.PROFESSIONAL_EDITION))
                throw new XPathException("Loading " + name + " requires a Saxon-PE license", "SXPK0002");
        }

        public StructuredQName getQNameAttribute(NodeInfo element, string name)
        {
            string v = element.getAttributeValue(NamespaceUri.NULL, name);
            return v == null ? null : StructuredQName.fromEQName(v);
        }

        public Expression getFirstChildExpression(NodeInfo element) => throw new XPathException("The engine stand-in loads no exported packages");
        public Expression getSecondChildExpression(NodeInfo element) => throw new XPathException("The engine stand-in loads no exported packages");
        public Expression getExpressionWithRole(NodeInfo element, string role) => throw new XPathException("The engine stand-in loads no exported packages");

        protected internal virtual void readSchemaNamespaces(NodeInfo packageElement) { }
        protected internal virtual UserFunction makeFunction(string flags) => new UserFunction();
        protected internal virtual bool processComponentReference(StylesheetPackage pack, ComponentInvocation call) => true;
        protected internal virtual void addVendorFunctionLibrary(FunctionLibraryList targetList, Configuration config) { }
        protected internal virtual SystemFunction makeEXPathBinaryFunction(StructuredQName qName, int arity) => null;
        protected internal virtual SystemFunction makeEXPathFileFunction(StructuredQName qName, int arity) => null;
    }
}
