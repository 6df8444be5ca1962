/*
 * Returns the EQName string of a QName value, as built by its StructuredQName, or an empty
 * sequence when the argument is empty.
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
	public class ExpandedQNameFn : SystemFunction
	{
		public override Sequence call(XPathContext context, Sequence[] arguments)
		{
			QNameValue qnval = (QNameValue)arguments[0].head();
			if (qnval == null)
			{
				return EmptySequence.getInstance();
			}
			return new StringValue(qnval.getStructuredQName().getEQName());
		}
	}
}
