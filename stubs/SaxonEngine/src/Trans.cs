// Stand-in for the engine's query, stylesheet, mode and component classes (Saxon.Hej.query,
// Saxon.Hej.trans, Saxon.Hej.expr.instruct): holders that let SaxonEej's calls pass; the stand-in
// compiles no query or stylesheet.
using System;
using System.Collections.Generic;
using Saxon.Hej.expr;
using Saxon.Hej.functions;
using Saxon.Hej.om;
using Saxon.Hej.value;

namespace Saxon.Hej.query
{
    /// <summary>A query held as its text; the stand-in does not compile or run it.</summary>
    public class XQueryExpression
    {
        /// <summary>
        /// Queries, parameter sets and document URIs are held in plain .NET fields and collections.
        /// compileQuery only wraps the text, so a query with a syntax error is accepted here,
        /// whereas Saxon compiles the query and throws an XPathException on such an error.
        /// </summary>
        private readonly string text;
        public XQueryExpression(string text) { this.text = text; }
    }

    public partial class StaticQueryContext
    {
        private readonly Configuration config;
        public StaticQueryContext(Configuration config) { this.config = config; }
        public StaticQueryContext(Configuration config, bool initialize) : this(config) { }
        public Configuration getConfiguration() => config;
        public virtual FunctionLibrary getExtensionFunctionLibrary() => null;
        public XQueryExpression compileQuery(string query) => new XQueryExpression(query);
    }
}

namespace Saxon.Hej.functions
{
    public interface FunctionLibrary { }
}

namespace Saxon.Hej
{
    public class PreparedStylesheet : Saxon.Hej.expr.instruct.Executable
    {
        public Saxon.Hej.style.StylesheetPackage getTopLevelPackage() => null;
    }

    public partial class Configuration
    {
        public virtual Saxon.Hej.query.StaticQueryContext newStaticQueryContext() => new Saxon.Hej.query.StaticQueryContext(this);
    }

    public partial class Controller
    {
        private readonly Saxon.Hej.om.DocumentPool documentPool = new Saxon.Hej.om.DocumentPool();
        private Saxon.Hej.expr.instruct.Executable executable = new PreparedStylesheet();
        public Saxon.Hej.expr.instruct.Executable getExecutable() => executable;
        public Saxon.Hej.lib.ErrorReporter getErrorReporter() => config.makeErrorReporter();
        public Item getGlobalContextItem() => null;
        public Saxon.Hej.om.DocumentPool getDocumentPool() => documentPool;
    }
}

namespace Saxon.Hej.om
{
    public class DocumentPool
    {
        private readonly Dictionary<TreeInfo, string> uris = new Dictionary<TreeInfo, string>();
        public string getDocumentURI(NodeInfo node) => node.getTreeInfo() != null && uris.TryGetValue(node.getTreeInfo(), out var u) ? u : null;
        public void add(TreeInfo doc, string uri) => uris[doc] = uri;
        public void discard(TreeInfo doc) { if (doc != null) uris.Remove(doc); }
    }
}

namespace Saxon.Hej.expr.instruct
{
    public class ParameterSet
    {
        private readonly List<StructuredQName> names = new List<StructuredQName>();
        private readonly List<Sequence> values = new List<Sequence>();
        public void put(StructuredQName name, Sequence value) { names.Add(name); values.Add(value); }
        public void materializeValues() { for (int i = 0; i < values.Count; i++) values[i] = values[i].materialize(); }
        public StructuredQName[] getParameterNames() => names.ToArray();
        public int size() => names.Count;
        public Sequence getValue(int i) => values[i];
    }
}

namespace Saxon.Hej.expr
{
    /// <summary>A named part of a package (a mode, function, variable...).</summary>
    public class Component
    {
        private readonly object actor;
        public Component(object actor) { this.actor = actor; }
        public object getActor() => actor;

        public class M : Component
        {
            public M(Saxon.Hej.trans.Mode mode) : base(mode) { }
        }
    }

    public partial class RetainedStaticContext
    {
        private readonly PackageData packageData = new PackageData();
        public PackageData getPackageData() => packageData;
    }

    public partial class XPathContext
    {
        private Saxon.Hej.expr.instruct.ParameterSet tunnelParameters = new Saxon.Hej.expr.instruct.ParameterSet();
        public Saxon.Hej.expr.instruct.ParameterSet getTunnelParameters() => tunnelParameters;
        public Component.M getCurrentMode() => null;
    }
}

namespace Saxon.Hej.trans
{
    public abstract partial class Mode
    {
        public static readonly StructuredQName UNNAMED_MODE_NAME = new StructuredQName("xsl", NamespaceUri.XSLT, "unnamed");
        private readonly StructuredQName modeName;
        protected Mode(StructuredQName modeName) { this.modeName = modeName; }
        public StructuredQName getModeName() => modeName;
    }

    /// <summary>A mode; the stand-in keeps no template rules.</summary>
    public class SimpleMode : Mode
    {
        public SimpleMode(StructuredQName modeName) : base(modeName) { }
        /// <summary>
        /// This always gives false here, so every mode reads as not streamable, whereas Saxon gives
        /// true for a mode declared with streamable="yes".
        /// </summary>
        public bool isDeclaredStreamable() => false;
        public virtual void prepareStreamability() { }
        public void computeStreamability() { }
        public void invertStreamableTemplates() { }
    }

    public class XsltController : Controller
    {
        private readonly HashSet<string> unavailable = new HashSet<string>();
        public XsltController(Configuration config) : base(config) { }
        public void removeUnavailableOutputDestination(Saxon.Hej.om.DocumentKey key) => unavailable.Remove(key.ToString());
    }
}
