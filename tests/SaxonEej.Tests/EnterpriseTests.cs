/*
 * Exercises parts of the Saxon enterprise library directly, without compiling a stylesheet. It
 * covers extension instructions run over hand-made expressions, an EnterpriseConfiguration with no
 * licence, the schema compiler's limits, the preprocess facet, the package loader's function
 * factories and the manual group iterator. Some tests share Engine.Config, while others build
 * their own EnterpriseConfiguration. Outcomes are read from return values, result types and thrown
 * exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using Saxon.Eej.config;
using Saxon.Eej.ee.schema;
using Saxon.Eej.ee.stream;
using Saxon.Eej.functions.extfn;
using Saxon.Eej.trans;
using Saxon.Eej.xsltextn.instruct;
using Saxon.Hej.expr;
using Saxon.Hej.om;
using Saxon.Hej.trans;
using Saxon.Hej.tree.util;
using Saxon.Hej.value;
using Xunit;

namespace SaxonEej.Tests
{
    public class ExtensionInstructionTests
    {
        /// <summary>Counts how often it is evaluated and gives the new count.</summary>
        private class Tick : Expression
        {
            /// <summary>
            /// Public so Below and the assertions can read how many evaluations happened.
            /// </summary>
            public int Count;
            /// <summary>
            /// Increments before yielding, so the n-th evaluation gives n.
            /// </summary>
            public override SequenceIterator iterate(XPathContext context) => new Int64Value(++Count).iterate();
        }

        /// <summary>True while the counter is below a limit.</summary>
        private class Below : Expression
        {
            private readonly Tick tick;
            private readonly int limit;
            public Below(Tick tick, int limit) { this.tick = tick; this.limit = limit; }
            /// <summary>
            /// Reads the count without evaluating Tick, so only the loop body advances it.
            /// </summary>
            public override bool effectiveBooleanValue(XPathContext context) => tick.Count < limit;
        }

        [Fact]
        public void WhileRepeatsItsActionAndDoDiscardsTheResult()
        {
            var context = new XPathContext(Engine.Config);
            var tick = new Tick();
            // The condition is tested before each pass. Counts 0, 1 and 2 are below 3 and run the
            // body, yielding 1, 2 and 3; at 3 the loop stops.
            var loop = SequenceTool.toGroundedValue(new While(new Below(tick, 3), tick).iterate(context));
            Assert.Equal(new[] { "1", "2", "3" }, Engine.Strings(loop));

            var once = new Tick();
            // DoInstr evaluates its operand once and yields nothing.
            var done = SequenceTool.toGroundedValue(new DoInstr(once).iterate(context));
            Assert.Equal(0, done.getLength());
            Assert.Equal(1, once.Count);
        }
    }

    public class EnterpriseConfigurationTests
    {
        [Fact]
        public void LicensedFeaturesAreRefusedWithoutALicence()
        {
            var config = new EnterpriseConfiguration();
            var ns = NamespaceUri.of("urn:example");
            // Schema processing needs a licence, and none is found.
            var first = Assert.Throws<LicenseException>(() => config.addSurrogateSchema(ns));
            Assert.Equal(LicenseException.NOT_FOUND, first.getReason());
            Assert.Contains("A license is needed to use schema processing", first.Message);
            // After the refusal, the namespace is recorded as unavailable.
            Assert.Equal(NamespaceStatus.Unavailable, config.getNamespaceStatus(ns));
            // Asking again tries the licence again and is refused again.
            Assert.Throws<LicenseException>(() => config.addSchema(new PreparedSchema(config)));
            Assert.False(config.isLicensedFeature(StandardNames.XSLT_STREAMING));
            // Streaming is neither licensed nor enabled.
            Assert.False(config.isStreamabilityEnabled());
            // Without the streaming licence, modes and packages are the PE kinds.
            Assert.IsType<ModePE>(config.makeMode(new StructuredQName("", NamespaceUri.NULL, "m"), null));
            // IsType requires the exact Hej package type, not a subclass.
            Assert.IsType<Saxon.Hej.style.StylesheetPackage>(config.makeStylesheetPackage());
        }
    }

    public class SchemaCompilerTests
    {
        [Fact]
        public void CompilerTakesLimitsFromTheConfigurationAndChecksThem()
        {
            var compiler = new EnterpriseConfiguration().newSchemaCompiler();
            // The default occurrence limits come from the configuration.
            Assert.Equal(new[] { 100, 250 }, compiler.getOccurrenceLimits());
            // A lower limit of 0 is rejected.
            Assert.Throws<Saxon.Ejava.lang.IllegalArgumentException>(() => compiler.setOccurrenceLimits(0, 5));
            var name = new StructuredQName("", NamespaceUri.NULL, "invoice");
            // The first report for a missing component returns true; a repeat for the same name
            // returns false.
            Assert.True(compiler.reportMissingComponent("element", name));
            Assert.False(compiler.reportMissingComponent("element", name));
            // A schema file that cannot be found gives a SchemaException whose message names the
            // file.
            var e = Assert.Throws<Saxon.Hej.type.SchemaException>(() => compiler.readSchema(Engine.Config.makePipelineConfiguration(), null, "missing.xsd", null));
            Assert.Contains("missing.xsd", e.Message);
        }

        [Fact]
        public void PreprocessFacetWithoutAReverseActionGivesNoReverseAction()
        {
            var facet = new PreprocessFacet().getFacetAsFunctionItem();
            // With no reverse action set, asking for the reverse action returns an empty sequence.
            var reverse = facet.call(new XPathContext(Engine.Config), new Sequence[] { new StringValue("reverse action") });
            Assert.Equal(0, reverse.materialize().getLength());
        }
    }

    public class PackageLoaderTests
    {
        /// <summary>
        /// Exposes only the protected factory methods of PackageLoaderPE so they can be called
        /// directly.
        /// </summary>
        private class Loader : PackageLoaderPE
        {
            public Loader(ProfessionalConfiguration config) : base(config) { }
            public Saxon.Hej.functions.SystemFunction File(string name, int arity) => makeEXPathFileFunction(new StructuredQName("file", NamespaceUri.EXPATH_FILE, name), arity);
            public Saxon.Hej.functions.SystemFunction Bin(string name, int arity) => makeEXPathBinaryFunction(new StructuredQName("bin", NamespaceUri.EXPATH_BINARY, name), arity);
            public Saxon.Hej.expr.instruct.UserFunction Function(string flags) => makeFunction(flags);
        }

        [Fact]
        public void LoaderMakesExpathAndMemoFunctions()
        {
            var loader = new Loader(new EnterpriseConfiguration());
            Assert.IsType<EXPathFileFunctionSet.FileExists>(loader.File("exists", 1));
            Assert.IsType<EXPathBinaryFunctionSet.BinaryHex>(loader.Bin("hex", 1));
            // The flags string "pm" gives a MemoFunction, while "p" gives a function of another
            // type.
            Assert.IsType<Saxon.Hej.expr.instruct.MemoFunction>(loader.Function("pm"));
            Assert.IsNotType<Saxon.Hej.expr.instruct.MemoFunction>(loader.Function("p"));
        }
    }

    public class StreamingTests
    {
        [Fact]
        public void ManualGroupIteratorHoldsTheCurrentGroup()
        {
            var node = new Orphan(Engine.Config);
            var group = new ManualGroupIterator(node, 1);
            group.setCurrentGroup(new SequenceExtent.Of<Item>(new Item[] { new StringValue("x"), node }));
            group.setCurrentGroupingKey(new StringValue("k"));
            Assert.True(group.currentGroupContains(node));
            // A second Orphan, made the same way, is not counted as a member of the group.
            Assert.False(group.currentGroupContains(new Orphan(Engine.Config)));
            Assert.Equal("k", group.getCurrentGroupingKey().getStringValue());
        }

        [Fact]
        public void AppendingToTheGroupKeepsItsEarlierItems()
        {
            var node = new Orphan(Engine.Config);
            var group = new ManualGroupIterator(node, 1);
            // After starting a group with the node, appending a string keeps the node, giving a
            // length of 2.
            group.startNewCurrentGroup(node);
            group.appendToCurrentGroup(new StringValue("x"));
            Assert.Equal(2, group.currentGroup().getLength());
            Assert.True(group.currentGroupContains(node));
        }
    }
}
