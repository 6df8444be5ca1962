/*
 * Extends the static query context with an extension function library that callers set explicitly
 * and the overridden getter returns.
 */
using Saxon.Hej.expr;
using Saxon.Eej.expr.parser;
using Saxon.Hej.functions;
using Saxon.Hej.query;

namespace Saxon.Eej.expr {

    /// <summary>
    /// Variant of StaticQueryContext that knows about the PE/EE products
    /// </summary>

    public class StaticQueryContextPE : StaticQueryContext
    {
        /// <summary>
        /// Neither constructor sets this, so it stays null until setExtensionFunctionLibrary is
        /// called.
        /// </summary>
        private FunctionLibrary extensionFunctionLibrary;

        public StaticQueryContextPE(Saxon.Hej.Configuration config) : base(config)
        {
        }

        public StaticQueryContextPE(Saxon.Eej.config.ProfessionalConfiguration config, bool initialize) : base(config, initialize)
        {
        }

        public void setExtensionFunctionLibrary(FunctionLibrary library)
        {
            extensionFunctionLibrary = library;
        }

        /// <summary>
        /// Returns the most recently set library, never consulting the base class implementation.
        /// </summary>
        public override FunctionLibrary getExtensionFunctionLibrary()
        {
            return extensionFunctionLibrary;
        }

    }
}
