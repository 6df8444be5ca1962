using System.Collections.Generic;
using System.Linq;
using Saxon.Eej.config;
using Saxon.Eej.ee.schema;
using Saxon.Eej.xsltextn.instruct;
using Saxon.Hej.expr;
using Saxon.Hej.om;
using Saxon.Hej.trans;
using Saxon.Hej.value;
using Xunit;

namespace SaxonEej.Tests
{
    public class ExtensionInstructionTests
    {
        /// <summary>Counts how often it is evaluated and gives the new count.</summary>
        private class Tick : Expression
        {
            public int Count;
            public override SequenceIterator iterate(XPathContext context) => new Int64Value(++Count).iterate();
        }

        /// <summary>True while the counter is below a limit.</summary>
        private class Below : Expression
        {
            private readonly Tick tick;
            private readonly int limit;
            public Below(Tick tick, int limit) { this.tick = tick; this.limit = limit; }
            public override bool effectiveBooleanValue(XPathContext context) => tick.Count < limit;
        }

        [Fact]
        public void WhileRepeatsItsActionAndDoDiscardsTheResult()
        {
            var context = new XPathContext(Engine.Config);
            var tick = new Tick();
            var loop = SequenceTool.toGroundedValue(new While(new Below(tick, 3), tick).iterate(context));
            Assert.Equal(new[] { "1", "2", "3" }, Engine.Strings(loop));

            var once = new Tick();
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
            var first = Assert.Throws<LicenseException>(() => config.addSurrogateSchema(ns));
            Assert.Equal(LicenseException.NOT_FOUND, first.getReason());
            Assert.Contains("A license is needed to use schema processing", first.Message);
            Assert.Equal(NamespaceStatus.Unavailable, config.getNamespaceStatus(ns));
            // Asking again tries the licence again and is refused again.
            Assert.Throws<LicenseException>(() => config.addSchema(new PreparedSchema(config)));
            Assert.False(config.isLicensedFeature(StandardNames.XSLT_STREAMING));
            Assert.False(config.isStreamabilityEnabled());
            Assert.Equal("EE", config.getEditionCode());
        }

        [Fact]
        public void OccurrenceLimitsAreChecked()
        {
            var config = new EnterpriseConfiguration();
            config.setOccurrenceLimits(5, 9);
            Assert.Equal(new[] { 5, 9 }, config.getOccurrenceLimits());
            Assert.Throws<Saxon.Ejava.lang.IllegalArgumentException>(() => config.setOccurrenceLimits(9, 5));
        }
    }
}
