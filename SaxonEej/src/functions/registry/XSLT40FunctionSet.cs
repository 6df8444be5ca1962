/*
 * Singleton XSLT 4.0 function set that extends the XSLT 3.0 set and reports XPath40FunctionSet as
 * its matching XPath function set. Because the constructor is private, getInstance is the only way
 * to obtain it.
 */
namespace Saxon.Eej.functions.registry
{
	public class XSLT40FunctionSet : Saxon.Hej.functions.registry.XSLT30FunctionSet
	{
		public static Saxon.Eej.functions.registry.XSLT40FunctionSet getInstance()
		{
			return THE_INSTANCE;
		}
		protected internal override Saxon.Hej.functions.registry.BuiltInFunctionSet correspondingXPathFunctionSet()
		{
			return Saxon.Eej.functions.registry.XPath40FunctionSet.getInstance();
		}
		private XSLT40FunctionSet()
		{
		}
		private static readonly Saxon.Eej.functions.registry.XSLT40FunctionSet THE_INSTANCE = new Saxon.Eej.functions.registry.XSLT40FunctionSet();
	}
}
