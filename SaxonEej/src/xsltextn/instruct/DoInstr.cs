using System.Collections.Generic;
using Saxon.Hej.expr;
using Saxon.Hej.expr.elab;
using Saxon.Hej.expr.instruct;
using Saxon.Hej.expr.parser;
using Saxon.Hej.@event;
using Saxon.Hej.trace;
using Saxon.Hej.tree.iter;
using Saxon.Hej.trans;

namespace Saxon.Eej.xsltextn.instruct
{
    /// <summary>
    /// An xsl:do instruction, or equivalently an saxon:do instruction - which does everything
    /// the select expression does except deliver the result.
    /// </summary>

    public class DoInstr : Instruction
    {

        private readonly Operand actionOp;

        public DoInstr(Expression select)
        {
            // NAVIGATE role: the action is evaluated once per execution, and its result is never
            // passed on.
            actionOp = new Operand(this, select, OperandRole.NAVIGATE);
        }

        public Expression getActionExpr()
        {
            return actionOp.getChildExpression();
        }

        public override IEnumerable<Operand> operands()
        {
            return actionOp;
        }

        public override int getIntrinsicDependencies()
        {
            // Reports an intrinsic dependency, so the optimizer does not treat the instruction as
            // a pure expression it can move, merge or drop.
            return 33554432;
        }

        public override Expression copy(RebindingMap rebindings)
        {
            // The copy takes a fresh copy of the action, so rebinding variables in the copy leaves
            // this instruction untouched.
            DoInstr doInstr = new DoInstr(getActionExpr().copy(rebindings));
            ExpressionTool.copyLocationInfo(this, doInstr);
            return doInstr;
        }

        public override int getInstructionNameCode()
        {
            return 262;
        }

       
        /// <summary>
        /// Diagnostic print of expression structure. The abstract expression tree
        /// is written to the supplied output destination.
        /// </summary>
        /// <param name="out">the expression presenter used to display the structure</param>

        public override void export(ExpressionPresenter @out)
        {
            @out.startElement("do", this);
            getActionExpr().export(@out);
            @out.endElement();
        }

        /// <summary>
        /// Get an Elaborator for this expression. The elaborator is a strategy object, and allows
        /// different implementation strategies to be used for the same expression.
        /// </summary>
        /// <returns>an Elaborator suitable for evaluating this expression.</returns>

        public override Elaborator getElaborator()
        {
            return new DoInstructionElaborator();
        }

        /// <summary>
        /// Elaborator for the saxon:do instruction: executes its action expression and throws away the result
        /// </summary>

        public class DoInstructionElaborator : PushElaborator
        {

            public override PushEvaluator elaborateForPush()
            {

                DoInstr expr = (DoInstr)getExpression();
                // Eager evaluation makes the action run in full, so side effects happen even
                // though no item is ever read.
                SequenceEvaluator puller = expr.getActionExpr().makeElaborator().eagerly();

                // When invoked by push evaluation, simply ignore the results
                return (output, context) => {
                    // The result is thrown away; returning null means no tail call is pending for
                    // the caller.
                    puller.evaluate(context);
                    return null;
                };
            }

            public override PullEvaluator elaborateForPull()
            {

                DoInstr expr = (DoInstr)getExpression();
                SequenceEvaluator puller = expr.getActionExpr().makeElaborator().eagerly();

                // When invoked by pull evaluation, execute the expression but return an empty sequence
                return context => {
                    puller.evaluate(context);
                    // Pull callers always get an empty sequence, whatever the action produced.
                    return EmptyIterator.getInstance();
                };
            }

            public override ItemEvaluator elaborateForItem()
            {
                DoInstr expr = (DoInstr)getExpression();
                SequenceEvaluator puller = expr.getActionExpr().makeElaborator().eagerly();
                return context => {
                    puller.evaluate(context);
                    // Null stands for the empty sequence when the instruction is evaluated as a
                    // single item.
                    return null;
                };
            }
        }
    }
}
