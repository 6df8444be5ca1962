/*
 * Lazily returns each value that occurs more than once in the input, once per such value and at
 * the position of its second occurrence. Values are compared by match keys built from the
 * collation and the context's implicit timezone, and all NaN values share one key. AllDifferent
 * reuses the nested iterator and stops at its first result.
 */
using System.Collections.Generic;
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
	public class DuplicateValues : CollatingFunctionFixed
	{
		public static readonly AtomicMatchKey NaN_MATCH_KEY = DistinctValues.NaN_MATCH_KEY;

		/// <summary>
		/// Streaming uses the distinct-values streamer name.
		/// </summary>
		public override string getStreamerName()
		{
			return "DistinctValues";
		}

		public override Sequence call(XPathContext context, Sequence[] arguments)
		{
			StringCollator collator = getStringCollator();
			return new LazySequence(new DuplicatesIterator(arguments[0].iterate(), collator, context));
		}

		public class DuplicatesIterator : SequenceIterator, Saxon.Ejava.io.Closeable
		{
			private readonly SequenceIterator @base;

			private readonly StringCollator collator;

			private readonly XPathContext context;

			/// <summary>
			/// Keys seen at least once.
			/// </summary>
			private readonly HashSet<AtomicMatchKey> firstValues = new HashSet<AtomicMatchKey>(40);

			/// <summary>
			/// Keys already returned, so a third or later occurrence is passed over.
			/// </summary>
			private readonly HashSet<AtomicMatchKey> secondValues = new HashSet<AtomicMatchKey>(40);

			public DuplicatesIterator(SequenceIterator @base, StringCollator collator, XPathContext context)
			{
				this.@base = @base;
				this.collator = collator;
				this.context = context;
			}

			public Item next()
			{
				int implicitTimezone = context.getImplicitTimezone();
				AtomicValue value;
				AtomicMatchKey key;
				// For input (a, b, a, a, b) the loop returns the a at position 3 and the b at
				// position 5. The a at position 4 fails secondValues.Add and is skipped.
				do
				{
					value = (AtomicValue)@base.next();
					if (value == null)
					{
						return null;
					}
					if (value.isNaN())
					{
						key = DuplicateValues.NaN_MATCH_KEY;
					}
					else
					{
						try
						{
							key = value.getXPathMatchKey(collator, implicitTimezone);
						}
						catch (NoDynamicContextException nde)
						{
							// next cannot throw a checked XPathException, so the missing-context
							// error is wrapped.
							throw new UncheckedXPathException(nde);
						}
					}
				}
				while (firstValues.Add(key) || !secondValues.Add(key));
				return value;
			}

			public void close()
			{
				@base.close();
			}
		}
	}
}
