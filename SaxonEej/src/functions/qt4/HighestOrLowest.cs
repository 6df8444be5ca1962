/*
 * Returns every item whose key is greatest ("highest") or least ("lowest"), in input order, and
 * keeps all ties. Keys come from the supplied function, or data() by default, and are compared
 * under the named or default collation. A single pass keeps the best key so far and a list of the
 * items that share it. Items whose key is empty or NaN are left out.
 */
using System;
using System.Collections.Generic;
using Saxon.Eej.functions;
using Saxon.Hej;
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
	public class HighestOrLowest : SystemFunction
	{
		public override Sequence call(XPathContext context, Sequence[] arguments)
		{
			Configuration config = context.getConfiguration();
			string collename = null;
			if (arguments.Length >= 2)
			{
				StringValue suppliedCollationName = (StringValue)arguments[1].head();
				if (suppliedCollationName != null)
				{
					try
					{
						// A relative collation name is resolved against the static base URI; a
						// malformed one becomes an XPathException.
						collename = ResolveURI.makeAbsolute(suppliedCollationName.getStringValue(), getStaticBaseUriString()).ToString();
					}
					catch (System.UriFormatException err)
					{
						throw new XPathException(err);
					}
				}
			}
			if (collename == null)
			{
				collename = getRetainedStaticContext().getDefaultCollationName();
			}
			StringCollator collator = config.getCollation(collename);
			if (collator == null)
			{
				throw new XPathException("Unknown collation " + collename, "FOCH0002");
			}
			AtomicComparer comparer = new GenericAtomicComparer(collator, context);
			// Reversing the comparer lets the same keep-the-greatest loop below find the least
			// key.
			if (getFunctionName().getLocalPart().Equals("lowest"))
			{
				comparer = new DescendingComparer(comparer);
			}
			FunctionItem fn;
			if (arguments.Length >= 3)
			{
				fn = (FunctionItem)arguments[2].head();
			}
			else
			{
				fn = makeFunction("data", getRetainedStaticContext(), 1);
			}
			// One-slot argument array, reused for every key-function call.
			Sequence[] singleton = new Sequence[1];
			AtomicValue currentMaxAtomicValue = null;
			IList<Item> results = new List<Item>();
			SequenceIterator iterator = arguments[0].iterate();
			Item item;
			while ((item = iterator.next()) != null)
			{
				singleton[0] = item;
				Sequence mapped = dynamicCall(fn, context, singleton);
				// Only the first item of the key function's result is used.
				Item mapValue = mapped.head();
				if (mapValue != null)
				{
					if (!(mapValue is AtomicValue))
					{
						throw new XPathException("Result of function supplied as second argument to " + getFunctionName().getDisplayName() + " must be an atomic value", "XPTY0004");
					}
					AtomicValue nextKey = (AtomicValue)mapped.head();
					// Untyped keys are compared as xs:double, so untyped "10" ranks above "9";
					// text that does not parse raises FORG0001.
					if (nextKey.isUntypedAtomic())
					{
						StringToDouble s2d = context.getConfiguration().getConversionRules().getStringToDoubleConverter();
						try
						{
							nextKey = new DoubleValue(s2d.stringToNumber(nextKey.getUnicodeStringValue()));
						}
						catch (Saxon.Ejava.lang.NumberFormatException e)
						{
							throw new XPathException("Failed to convert key to xs:double: " + e.Message, "FORG0001").withXPathContext(context);
						}
					}
					// NaN keys never reach the comparison, so a NaN neither wins nor ties.
					if (!nextKey.isNaN())
					{
						// Types whose values have no ordering raise a FORG0006 type error.
						if (!nextKey.getPrimitiveType().isOrdered(false))
						{
							throw new XPathException("Type " + (nextKey.getPrimitiveType())?.ToString() + " is not an ordered type").withErrorCode("FORG0006").asTypeError().withXPathContext(context);
						}
						if (currentMaxAtomicValue == null)
						{
							results.Add(item);
							currentMaxAtomicValue = nextKey;
						}
						else
						{
							int comparison;
							try
							{
								// Keys whose types cannot be compared with each other cause
								// InvalidCastException here, which is reported as FORG0006.
								comparison = comparer.compareAtomicValues(nextKey, currentMaxAtomicValue);
							}
							catch (InvalidCastException)
							{
								throw new XPathException("Keys computed for " + getFunctionName().getDisplayName() + " are not comparable", "FORG0006");
							}
							// For highest with keys 3, 5, 5, 2 the list holds item 1, then item 2
							// alone, then items 2 and 3, and key 2 changes nothing.
							if (comparison > 0)
							{
								results.Clear();
								results.Add(item);
								currentMaxAtomicValue = nextKey;
							}
							else
							{
								if (comparison == 0)
								{
									results.Add(item);
								}
							}
						}
					}
				}
			}
			return new SequenceExtent.Of<Item>(results);
		}
	}
}
