/*
 * Compiles an array-building instruction into a call to an array function. In the XSLT namespace
 * it needs XSLT 4.0 support; in the extension namespace it needs a licensed edition. With no use
 * expression, each item becomes its own member. Otherwise use maps each item to one member, which
 * lets a member hold a whole sequence.
 */
using Saxon.Hej;
using Saxon.Hej.expr;
using Saxon.Hej.expr.instruct;
using Saxon.Hej.expr.parser;
using Saxon.Hej.functions;
using Saxon.Hej.ma.arrays;
using Saxon.Hej.ma.map;
using Saxon.Hej.om;
using Saxon.Hej.style;
using Saxon.Hej.trans;
using Saxon.Hej.value;

namespace Saxon.Eej.xsltextn.instruct
{
    /// <summary>
    /// Compile a saxon:array instruction (Saxon 11 extension, becomes xsl:array in XSLT 4.0)
    /// </summary>

    public class XSLArray : XSLSequence
    {

        private Expression use;


        public override bool isInXsltNamespace()
        {
            return getNodeName().hasURI(NamespaceUri.XSLT);
        }

        protected internal override void prepareAttributes()
        {
            foreach (AttributeInfo att in attributes())
            {

                NodeName nc = att.getNodeName();
                string val = att.getValue();

                switch (nc.getDisplayName())
                {
                    case "select":
                        setSelectExpression(makeExpression(val, att));
                        break;

                    case "use":
                        // use is evaluated once per selected item, with that item as context,
                        // because compile places it inside a for-each over select.
                        use = makeExpression(val, att);
                        break;

                    case "composite":
                        compileWarning(
                            "XSLT 4.0 spec change: replace composite='yes' with use='?value'",
                            "SXWN0001");
                        // support it for experimental XSLT
                        if (processBooleanAttribute("composite", val)) {
                            // composite="yes" becomes use="?value", which matches the single-entry
                            // "value" maps built by the array-member instruction. composite="no"
                            // leaves use unset.
                            use = makeExpression("?value", att);
                        }
                        break;

                    default:
                        checkUnknownAttribute(nc);
                        break;
                }
            }
        }

        public override void validate(ComponentDeclaration decl)
        {
            base.validate(decl);
            // use is type-checked after the inherited operands; it may still be null here if no
            // use or composite attribute set it.
            use = typeCheck("use", use);
        }

        public override Expression compile(Compilation exec, ComponentDeclaration decl)
        {
            if (isInXsltNamespace()) {
                requireXslt40Element();
            } else {
                if (!getConfiguration().isLicensedFeature(Configuration.LicenseFeature.PROFESSIONAL_EDITION)) {
                    compileError("saxon:array requires a Saxon-PE or -EE license");
                }
            }
            if (getSelectExpression() == null)
            {
                // Without a select attribute, the element's contained sequence constructor
                // supplies the items.
                Expression b = compileSequenceConstructor(exec, decl, false);
                setSelectExpression(b);
            }
            Expression exp;
            // A missing use, or use=".", calls array:build, making each selected item a member.
            // Otherwise a for-each turns each item into map{"value": use-result}, and
            // array:of-members makes each value a member: use="(., .)" over items 1,2 gives
            // [(1,1),(2,2)].
            if (use == null || use is ContextItemExpression) {
                exp = ArrayFunctionSet.getInstance(40).makeFunction("build", 1)
                    .makeFunctionCall(getSelectExpression());
            } else {
                Expression keyBinding = MapFunctionSet.getInstance(40).makeFunction("entry", 2)
                    .makeFunctionCall(new StringLiteral("value"), use);
                ForEach fe = new ForEach(getSelectExpression(), keyBinding);
                exp = ArrayFunctionSet.getInstance(40).makeFunction("of-members", 1)
                    .makeFunctionCall(fe);
            }
            // Location information is copied from the select expression onto the resulting call.
            ExpressionTool.copyLocationInfo(getSelectExpression(), exp);
            return exp;
        }
    }
}
