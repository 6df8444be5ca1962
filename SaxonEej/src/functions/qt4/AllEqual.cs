/*
 * Returns true when the input holds at most one distinct value under the collation, so an empty or
 * single-item sequence also gives true. The whole distinct-value stream is counted rather than
 * stopping at the second value.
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
	public class AllEqual : CollatingFunctionFixed
	{
		public override Sequence call(XPathContext context, Sequence[] arguments)
		{
			StringCollator collator = getStringCollator();
			return BooleanValue.get((Count.count(new DistinctValues.DistinctIterator(arguments[0].iterate(), collator, context)) <= 1));
		}
	}
}
