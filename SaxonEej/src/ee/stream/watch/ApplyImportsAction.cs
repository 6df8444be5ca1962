/*
 * Chooses, for streamed template application, a rule whose import precedence ranks below the
 * current template rule's, reusing the rest of the apply-templates behaviour.
 */
using Saxon.Eej.ee.stream.feed;
using Saxon.Eej.ee.stream.om;
using Saxon.Hej.expr;
using Saxon.Hej.trans;
using Saxon.Hej.trans.rules;

namespace Saxon.Eej.ee.stream.watch
{
    public class ApplyImportsAction : ApplyTemplatesAction
    {
        public ApplyImportsAction(Expression expression, ItemFeed result, XPathContext context) : base(expression,
            result, context)
        {
        }
        protected internal override Rule getRule(FleetingNode node)
        {
            Rule currentTemplateRule = getLocalContext().getCurrentTemplateRule();
            int minPrecedence = currentTemplateRule.getMinImportPrecedence();
            // Subtracting one excludes the current rule's own precedence; for example, precedence
            // 5 with minimum 3 searches only 3 to 4.
            int maxPrecedence = currentTemplateRule.getPrecedence() - 1;
            return ((Mode)getMode().getActor())
                .getRule(node, minPrecedence, maxPrecedence, getContext());
        }
    }
}
