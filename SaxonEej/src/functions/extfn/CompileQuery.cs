/*
 * Compiles the string value of the first argument as an XQuery query, using a new static query
 * context from the configuration, and returns the compiled XQueryExpression wrapped as an object
 * value.
 */
using System;
using Saxon.Hej.expr;
using Saxon.Hej.functions;
using Saxon.Hej.om;
using Saxon.Hej.query;
using Saxon.Hej.value;

namespace Saxon.Eej.functions.extfn
{
    public class CompileQuery : SystemFunction
    {
        public override Sequence call(XPathContext context, Sequence[] arguments)
        {
            String expr = arguments[0].head().getStringValue();
            return new ObjectValue<XQueryExpression>(context.getConfiguration().newStaticQueryContext().compileQuery(expr), typeof(XQueryExpression));
        }
    }

}
