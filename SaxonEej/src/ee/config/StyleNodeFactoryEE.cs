using Saxon.Hej;
using Saxon.Hej.expr.accum;
using Saxon.Hej.om;
using Saxon.Hej.pattern;
using Saxon.Hej.style;
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Hej.xml;
using Saxon.Hej.lib;
using Saxon.Eej.ee.stream;
using Saxon.Eej.ee.trans;

namespace Saxon.Eej.ee.config
{
    /// <summary>
    /// Only these two factory methods differ from the PE factory.
    /// </summary>
    public class StyleNodeFactoryEE : Saxon.Eej.config.pe.StyleNodeFactoryPE
    {

        /// <summary>
        /// Create the factory, based on a particular Configuration
        /// </summary>
        /// <param name="config">The Configuration </param>
        /// <param name="compilation">the compilation being done</param>
        public StyleNodeFactoryEE(Configuration config, Compilation compilation) : base(config, compilation)
        {
        }

        /// <summary>
        /// Create an <code>AccumulatorRegistry</code>
        /// </summary>
        /// <returns>the newly constructed <code>AccumulatorRegistry</code></returns>
        public override AccumulatorRegistry makeAccumulatorManager()
        {
            // Each call returns a new registry, so callers share no accumulator state.
            return new AccumulatorRegistryEE();
        }

        /// <summary>
        /// Overrides the base factory so the package's principal module is the EE variant, built
        /// from the given package node.
        /// </summary>
        public override PrincipalStylesheetModule newPrincipalModule(XSLPackage node)
        {
            return new PrincipalStylesheetModuleEE(node);
        }


    }
}
