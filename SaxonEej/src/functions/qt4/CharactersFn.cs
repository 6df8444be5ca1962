/*
 * Splits a string into a lazily produced sequence of one-character strings, one per code point, by
 * mapping each integer code point from iterateCharacters back to a string. An empty-sequence
 * argument gives an empty sequence.
 */
using Saxon.Hej.expr;
using Saxon.Hej.functions;
using Saxon.Hej.om;
using Saxon.Hej.str;
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Hej.value;

namespace Saxon.Eej.functions.qt4
{
	public class CharactersFn : SystemFunction
	{
		public override Sequence call(XPathContext context, Sequence[] arguments)
		{
			StringValue @in = (StringValue)arguments[0].head();
			if (@in == null)
			{
				return EmptySequence.getInstance();
			}
			return new LazySequence(new ItemMappingIterator(@in.iterateCharacters(), ItemMapper.of(cp => new StringValue(new UnicodeChar((int)((IntegerValue)cp).longValue())))));
		}
	}
}
