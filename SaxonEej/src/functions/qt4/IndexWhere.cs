/*
 * Lazily returns the 1-based positions of the items for which the predicate returns true. An empty
 * or false predicate result counts as no match.
 */
using Saxon.Eej.functions;
using Saxon.Hej.expr;
using Saxon.Hej.functions;
using Saxon.Hej.om;
using Saxon.Hej.trans;
using Saxon.Hej.value;

namespace Saxon.Eej.functions.qt4
{
	public class IndexWhere : SystemFunction
	{
		/// <summary>
		/// Results range from 1 up to the maximum sequence length.
		/// </summary>
		public override IntegerValue[] getIntegerBounds()
		{
			return new IntegerValue[] { Int64Value.PLUS_ONE, Expression.MAX_SEQUENCE_LENGTH };
		}

		public override Sequence call(XPathContext context, Sequence[] arguments)
		{
			SequenceIterator iter = arguments[0].iterate();
			FunctionItem predicate = (FunctionItem)arguments[1].head();
			return new LazySequence(new IndexIterator(iter, context, predicate));
		}

		private class IndexIterator : SequenceIterator, Saxon.Ejava.io.Closeable
		{
			/// <summary>
			/// Position of the last item read from base; every item counts, whether or not it
			/// matched.
			/// </summary>
			private int index = 0;

			private readonly SequenceIterator @base;

			private readonly FunctionItem predicate;

			private readonly XPathContext context;

			public IndexIterator(SequenceIterator @base, XPathContext context, FunctionItem predicate)
			{
				this.@base = @base;
				this.context = context;
				this.predicate = predicate;
			}

			public void close()
			{
				@base.close();
			}

			public Item next()
			{
				Item next;
				// For (5, 8, 9, 12) with an is-even predicate, successive calls yield 2, then 4,
				// then null.
				while ((next = @base.next()) != null)
				{
					index++;
					try
					{
						BooleanValue test = (BooleanValue)SystemFunction.dynamicCall(predicate, context, new Sequence[] { next }).head();
						if (test != null && test.getBooleanValue())
						{
							return new Int64Value(index);
						}
					}
					catch (XPathException e)
					{
						// next cannot throw checked exceptions, so errors raised by the predicate
						// are wrapped.
						throw new UncheckedXPathException(e);
					}
				}
				return null;
			}
		}
	}
}
