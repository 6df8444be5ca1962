/*
 * Returns the last item of the input, or an empty sequence for empty input. An unchecked error
 * raised while reading the input is rethrown as its XPathException.
 */
using Saxon.Eej.functions;
using Saxon.Hej.expr;
using Saxon.Hej.functions;
using Saxon.Hej.om;
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Hej.value;

namespace Saxon.Eej.functions.qt4
{
	public class FootFn : SystemFunction
	{
		public override Sequence call(XPathContext context, Sequence[] arguments)
		{
			try
			{
				return SequenceTool.itemOrEmpty(LastItemExpression.getLast(arguments[0].iterate()));
			}
			catch (UncheckedXPathException e)
			{
				throw e.getXPathException();
			}
		}
	}
}
