/*
 * Takes the string value of the first argument's first item and returns whatever
 * Parts.uriComponents builds from it.
 */
using Saxon.Eej.functions.qt4;
using Saxon.Hej.expr;
using Saxon.Hej.om;

namespace Saxon.Eej.functions.extfn
{
    public class AnalyzeUri : Hej.functions.SystemFunction
    {
        public override Sequence call(XPathContext context, Sequence[] arguments)
        {
            return Parts.uriComponents(arguments[0].head().getStringValue());
        }
    }
}
