/*
 * Returns true when the predicate holds for every item, and stops and closes the input at the
 * first false. An empty input gives true.
 */
using Saxon.Hej.expr;
using Saxon.Hej.functions;
using Saxon.Hej.functions.hof;
using Saxon.Hej.om;
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Hej.value;

namespace Saxon.Eej.functions.qt4
{
	public class EveryFn : SystemFunction
	{
		public override Sequence call(XPathContext context, Sequence[] arguments)
		{
			SequenceIterator iter = arguments[0].iterate();
			FunctionItem predicate;
			if (arguments.Length <= 1)
			{
				// Without a predicate the identity function is coerced to an item-to-boolean type,
				// so each item itself must be usable as a boolean.
				FunctionItem f = makeFunction40("identity", getRetainedStaticContext(), 1);
				SpecificFunctionType sft = new SpecificFunctionType(new SequenceType[] { SequenceType.SINGLE_ITEM }, SequenceType.SINGLE_BOOLEAN);
				predicate = new CoercedFunction(f, sft, false);
			}
			else
			{
				predicate = (FunctionItem)arguments[1].head();
			}
			Item it;
			while ((it = iter.next()) != null)
			{
				if (!((BooleanValue)dynamicCall(predicate, context, new Sequence[] { it }).head()).getBooleanValue())
				{
					iter.close();
					return BooleanValue.FALSE;
				}
			}
			return BooleanValue.TRUE;
		}
	}
}
