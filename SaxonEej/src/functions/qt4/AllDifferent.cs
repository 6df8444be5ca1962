/*
 * Returns false as soon as two input values match under the function's collation, and true
 * otherwise, including for an empty sequence. The first result of DuplicateValues' iterator marks
 * the first repeated value.
 */
using Saxon.Eej.functions;
using Saxon.Hej.expr;
using Saxon.Hej.expr.sort;
using Saxon.Hej.functions;
using Saxon.Hej.lib;
using Saxon.Hej.om;
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Hej.value;

namespace Saxon.Eej.functions.qt4
{
	public class AllDifferent : CollatingFunctionFixed
	{
		public override Sequence call(XPathContext context, Sequence[] arguments)
		{
			StringCollator collator = getStringCollator();
			DuplicateValues.DuplicatesIterator iterator = new DuplicateValues.DuplicatesIterator(arguments[0].iterate(), collator, context);
			if (iterator.next() != null)
			{
				// Closing releases the underlying input early, since the rest of the sequence is
				// no longer needed.
				iterator.close();
				return BooleanValue.FALSE;
			}
			return BooleanValue.TRUE;
		}
	}
}
