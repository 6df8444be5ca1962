/*
 * Returns its single argument unchanged, as the same Sequence object.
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
	public class IdentityFn : SystemFunction
	{
		public override Sequence call(XPathContext context, Sequence[] arguments)
		{
			return arguments[0];
		}
	}
}
