/*
 * Builds a map from each prefix in scope for a node to its namespace URI, adding the xml prefix
 * first. A node that reports no namespace bindings gives an empty sequence.
 */
using Saxon.Eej.functions;
using Saxon.Hej.expr;
using Saxon.Hej.functions;
using Saxon.Hej.om;
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Hej.value;
using Saxon.Impl.DataModel;

namespace Saxon.Eej.functions.qt4
{
	public class InScopeNamespacesFn : SystemFunction
	{
		public override Sequence call(XPathContext context, Sequence[] arguments)
		{
			NodeInfo node = (NodeInfo)arguments[0].head();
			NamespaceMap bindings = node.getAllNamespaces();
			if (bindings == null)
			{
				return EmptySequence.getInstance();
			}
			ImmMap result = new ImmMap();
			result.initialPut(new StringValue("xml", BuiltInAtomicType.NCNAME), new StringValue("http://www.w3.org/XML/1998/namespace"));
			foreach (NamespaceBinding nb in bindings)
			{
				// The empty prefix of a default namespace is typed xs:string, since an empty
				// string is not a valid NCName.
				StringValue prefix = new StringValue(nb.getPrefix(), nb.getPrefix().Length == 0 ? BuiltInAtomicType.STRING : BuiltInAtomicType.NCNAME);
				result.initialPut(prefix, new StringValue(nb.getNamespaceUri().toUnicodeString()));
			}
			return result;
		}
	}
}
