/*
 * Function set holding the XPath 3.1 built-in functions plus put, which takes exactly one node and
 * one string and returns an optional item. The shared instance is created when the class is
 * initialised.
 */
using System;

namespace Saxon.Eej.functions.registry
{
	public class XQUpdate10FunctionSet : Saxon.Hej.functions.registry.BuiltInFunctionSet
	{
		public static Saxon.Eej.functions.registry.XQUpdate10FunctionSet getInstance()
		{
			return THE_INSTANCE;
		}
		public XQUpdate10FunctionSet() : base()
		{
			init();
		}
		private void init()
		{
			importFunctionSet(Saxon.Hej.functions.registry.XPath31FunctionSet.getInstance());
			// Each arg call fixes one parameter's type and cardinality, here a single node and a
			// single string.
			register("put", 2, (e) => e.populate(() => new Saxon.Hej.functions.Put(), Saxon.Hej.type.AnyItemType.getInstance(), Saxon.Hej.functions.registry.BuiltInFunctionSet.OPT, Saxon.Hej.functions.registry.BuiltInFunctionSet.LATE).arg(0, Saxon.Hej.type.Type.NODE_TYPE, Saxon.Hej.functions.registry.BuiltInFunctionSet.ONE, null).arg(1, Saxon.Hej.type.BuiltInAtomicType.STRING, Saxon.Hej.functions.registry.BuiltInFunctionSet.ONE, null));
		}
		public static Saxon.Eej.functions.registry.XQUpdate10FunctionSet THE_INSTANCE = new Saxon.Eej.functions.registry.XQUpdate10FunctionSet();
	}
}
