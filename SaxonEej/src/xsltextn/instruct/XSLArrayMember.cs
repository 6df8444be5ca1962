/*
 * Compiles an array-member instruction into a single-entry map whose "value" entry holds the
 * member's whole sequence. A missing select is replaced by the element's sequence constructor. An
 * enclosing composite array unwraps the map with ?value, so one member can hold a sequence of any
 * length.
 */
using Saxon.Hej;
using Saxon.Hej.expr;
using Saxon.Hej.functions;
using Saxon.Hej.ma.map;
using Saxon.Hej.om;
using Saxon.Hej.style;
using Saxon.Hej.trans;
using Saxon.Hej.value;

namespace Saxon.Eej.xsltextn.instruct
{
    /// <summary>
    /// Compile a saxon:array-member instruction (Saxon 11 extension, becomes xsl:array-member in XSLT 4.0)
    /// </summary>

    public class XSLArrayMember : XSLSequence
    {

        public override bool isInXsltNamespace()
        {
            return getNodeName().hasURI(NamespaceUri.XSLT);
        }

        public override Expression compile(Compilation exec, ComponentDeclaration decl)
        {
            if (isInXsltNamespace()) {
                requireXslt40Element();
            } else {
                if (!getConfiguration().isLicensedFeature(Configuration.LicenseFeature.PROFESSIONAL_EDITION)) {
                    compileError("xsl:array-member requires a Saxon-PE or -EE license");
                }
            }
            if (getSelectExpression() == null)
            {
                var exp = compileSequenceConstructor(exec, decl, false);
                setSelectExpression(exp);
            }
            // Wrapping the sequence in one map keeps it together as a single item, so it is not
            // flattened into the surrounding sequence.
            return MapFunctionSet.getInstance(31).makeFunction("entry", 2)
                .makeFunctionCall(new StringLiteral("value"), getSelectExpression());
        }
    }
}
