using System.Collections.Generic;
using Saxon.Hej.expr;
using Saxon.Hej.expr.elab;
using Saxon.Hej.expr.instruct;
using Saxon.Hej.expr.parser;
using Saxon.Hej.@event;
using Saxon.Hej.trace;
using Saxon.Hej.tree.iter;
using Saxon.Hej.type;
using Saxon.Hej.value;

namespace Saxon.Eej.xsltextn.instruct
{

    /// <summary>
    /// An saxon:while instruction.
    /// </summary>

    public class While : Instruction
    {

        private readonly Operand conditionOp;

        private readonly Operand actionOp;

        public While(Expression test, Expression action)
        {
            // The test is only inspected and is evaluated again before each pass.
            conditionOp = new Operand(this, test, OperandRole.INSPECT);
            // FOCUS_CONTROLLED_ACTION: the action may run any number of times, including zero, so
            // it must not be hoisted out of the loop.
            actionOp = new Operand(this, action, OperandRole.FOCUS_CONTROLLED_ACTION);
        }

        /// <summary>
        /// Get the test expression
        /// </summary>
        /// <returns>the test expression</returns>

        public Expression getTest()
        {
            return conditionOp.getChildExpression();
        }

         /// <summary>
        /// Set the test expression
        /// </summary>
        /// <param name="test">the test expression</param>

        public void setTest(Expression test)
        {
            conditionOp.setChildExpression(test);
        }

        /// <summary>
        /// Get the action expression
        /// </summary>
        /// <returns>the action expression</returns>

        public Expression getAction()
        {
            return actionOp.getChildExpression();
        }

        /// <summary>
        /// Set the action expression
        /// </summary>
        /// <param name="action">the action expression</param>

        public void setAction(Expression action)
        {
            actionOp.setChildExpression(action);
        }

        public override IEnumerable<Operand> operands()
        {
            return operandList(conditionOp, actionOp);
        }

        public override int getInstructionNameCode()
        {
            return 271;
        }


        /// <summary>
        /// Get the action expression
        /// </summary>
        /// <returns>the action expression</returns>

        public Expression getActionExpression()
        {
            return getAction();
        }

        /// <summary>
        /// Make a clone of this instruction.
        /// </summary>
        /// <param name="rebindings">Variables that need to be re-bound</param>
        /// <returns>the copy of the original instruction</returns>
        public override Expression copy(RebindingMap rebindings)
        {
            While w = new While(getTest().copy(rebindings), getAction().copy(rebindings));
            ExpressionTool.copyLocationInfo(this, w);
            return w;
        }

        public override ItemType getItemType()
        {
            // The loop may yield zero or more results of the action, so the item type is the
            // action's item type.
            return getAction().getItemType();
        }

        /// <summary>
        /// Determine whether this instruction creates new nodes.
        /// </summary>
        public override bool mayCreateNewNodes()
        {
            // New nodes are assumed unless the action declares, through a special property, that
            // it creates none.
            return !getAction().hasSpecialProperty(8388608);
        }

        /// <summary>
        /// Diagnostic print of expression structure. The abstract expression tree
        /// is written to the supplied output destination.
        /// </summary>
        /// <param name="out">the expression presenter used to display the structure</param>

        public override void export(ExpressionPresenter @out)
        {
            @out.startElement("while", this);
            getTest().export(@out);
            getAction().export(@out);
            @out.endElement();
        }

        /// <summary>
        /// Get an Elaborator for this expression. The elaborator is a strategy object, and allows
        /// different implementation strategies to be used for the same expression.
        /// </summary>
        /// <returns>an Elaborator suitable for evaluating this expression.</returns>

        public override Elaborator getElaborator()
        {
            return new WhileElaborator();
        }

        // Elaborator for an saxon:while instruction.

        public class WhileElaborator : PushElaborator
        {

            public override PushEvaluator elaborateForPush()
            {

                While expr = (While)getExpression();
                BooleanEvaluator test = expr.getTest().makeElaborator().elaborateForBoolean();
                PushEvaluator action = expr.getAction().makeElaborator().elaborateForPush();

                return (output, context) => {
                    // The test is evaluated before every pass, so a false test at the start means
                    // the action never runs. The loop ends only through side effects, such as
                    // saxon:assign, that make the test false; otherwise it runs forever.
                    while (test(context))
                    {
                        // Any tail call the action returns is run in full inside this pass, so it
                        // completes before the test is evaluated again.
                        Expression.dispatchTailCall(action(output, context));
                    }
                    return null;
                };
            }
        }
    }
}
