using System.Collections.Generic;
using Saxon.Hej;
using Saxon.Hej.expr;
using Saxon.Hej.expr.instruct;
using Saxon.Hej.expr.parser;
using Saxon.Hej.om;
using Saxon.Hej.style;
using Saxon.Hej.trace;

namespace Saxon.Eej.ee.extfn.js
{
	/// <summary>
	/// Implements the <ixsl:promise> instruction defined in SaxonJS
	/// @since 9.8
	/// </summary> 
	public class IXSLPromise : StyleElement {

		/*@NotNull*/
		private Expression select;
		private Expression onCompletion;
		private Expression onFailure;

		/**
    * Determine whether this node is an instruction.
    *
    * @return true
    */

		public override bool isInstruction() {
			return true;
		}

		/**
    * Specify that xsl:sequence is allowed
    *
    * @return false: it is not allowed
    */

		protected internal override bool mayContainSequenceConstructor() {
			return false;
		}

		/**
    * Handle the attributes of this element
    *
    * @throws XPathException if any error is detected
    */
		protected internal override void prepareAttributes() {
			// The attribute names are compared by display name, so only unprefixed select,
			// on-completion and on-failure are recognised; anything else goes to the
			// unknown-attribute check.
			foreach (AttributeInfo att in attributes()) {
				NodeName name = att.getNodeName();
				string attName = name.getDisplayName();
				if (attName.Equals("select")) {
					string sel = att.getValue();
					select = makeExpression(sel, att);

				} else if (attName.Equals("on-completion")) {
					string sel = att.getValue();
					onCompletion = makeExpression(sel, att);

				} else if (attName.Equals("on-failure")) {
					string sel = att.getValue();
					onFailure = makeExpression(sel, att);

				} else {
					checkUnknownAttribute(name);
				}
			}
			// select is required; on-completion and on-failure may stay null.
			if (select == null) {
				reportAbsence("select");
			}
		}

		/**
    * Perform validation of this instruction.
    * @throws XPathException if any error is detected
    */
		public override void validate(ComponentDeclaration decl) {
			// The instruction must have no content, consistent with mayContainSequenceConstructor
			// returning false.
			checkEmpty();
			// typeCheck is also applied to the optional attributes, which may be null at this
			// point.
			select = typeCheck("select", select);
			onCompletion = typeCheck("on-completion", onCompletion);
			onFailure = typeCheck("on-failure", onFailure);
		}

		/**
    * Compile this instruction and all contained instructions
    *
    * @param exec The compilation context
    * @param decl The containing XSLT package
    * @return the compiled instruction
    * @throws XPathException if any error is detected
    */

		/*@NotNull*/
		public override Expression compile(Compilation exec, ComponentDeclaration decl) {
			// Compiling for any target edition other than JS3 is a static error; the instruction
			// is still built and returned after the error is reported.
			if (!"JS3".Equals(exec.getCompilerInfo().getTargetEdition())) {
				compileError("ixsl:promise is available only if the target edition is JS3");
			}
			return new PromiseInstr(select, onCompletion, onFailure);
		}

		private class PromiseInstr : Instruction {

			/*@NotNull*/
			private readonly Operand selectOp;
			/*@Nullable*/
			private Operand onCompletionOp;
			/*@Nullable*/
			private Operand onFailureOp;

			/**
        * Create an ixsl:promise instruction
        *
        * @param select       the select attribute (required)
        * @param onCompletion the on-completion attribute (optional; null if absent)
        * @param onFailure    the on-failure attribute (optional; null if absent)
        */
			public PromiseInstr(Expression select, Expression onCompletion, Expression onFailure) {
				// All three operands take the SINGLE_ATOMIC role; the optional ones are created
				// only when present, so their fields stay null otherwise.
				selectOp = new Operand(this, select, OperandRole.SINGLE_ATOMIC);
				if (onCompletion != null) {
					onCompletionOp = new Operand(this, onCompletion, OperandRole.SINGLE_ATOMIC);
				}
				if (onFailure != null) {
					onFailureOp = new Operand(this, onFailure, OperandRole.SINGLE_ATOMIC);
				}
			}

			/*@NotNull*/
			public Expression getSelect() {
				return selectOp.getChildExpression();
			}

			/*@Nullable*/
			public Expression getOnCompletion() {
				if (onCompletionOp != null) {
					return onCompletionOp.getChildExpression();
				} else {
					return null;
				}
			}

			/*@Nullable*/
			public Expression getOnFailure() {
				if (onFailureOp != null) {
					return onFailureOp.getChildExpression();
				} else {
					return null;
				}
			}

			public override int getImplementationMethod() {
				return Expression.PROCESS_METHOD;
			}

			public override IEnumerable<Operand> operands() {
				// The sparse list allows the null optional operands to be passed in.
				return operandSparseList(selectOp, onCompletionOp, onFailureOp);
			}

			public override string getExpressionName() {
				// The exported element name is "schedule", not "promise", and it must match the
				// element written in export.
				return "schedule";
			}

			public override string ToString() {
				return "promise";
			}


			/// <summary>
			/// Children are written in a fixed order, select, then on-completion, then on-failure;
			/// absent optional ones are omitted rather than written empty.
			/// </summary>
			public override void export(ExpressionPresenter @out) {
				@out.startElement("schedule", this);
				@out.setChildRole("select");
				selectOp.getChildExpression().export(@out);
				if (onCompletionOp != null) {
					@out.setChildRole("on-completion");
					onCompletionOp.getChildExpression().export(@out);
				}
				if (onFailureOp != null) {
					@out.setChildRole("on-failure");
					onFailureOp.getChildExpression().export(@out);
				}
				@out.endElement();
			}

			/*@NotNull*/

			public override Expression copy(RebindingMap rm) {
				// This class is never compiled unless SaxonJS is used, so this method is never used. But in some contexts we want
				// to venture into copying the stylesheet tree while Saxon-HE (the typical configuration) is in use.
				// See for example bug 4579.

				PromiseInstr newInstr =
					new PromiseInstr(copy(getSelect(), rm),
						copy(getOnCompletion(), rm),
						copy(getOnFailure(), rm));
				// Copies the source location so that errors in the copy are still reported at the
				// original instruction.
				ExpressionTool.copyLocationInfo(this, newInstr);
				return newInstr;
			}

			/*@Nullable*/
			private Expression copy(/*@Nullable*/ Expression exp /*@NotNull*/ , RebindingMap rebindings) {
				// Null stands for an absent optional attribute and is passed through unchanged
				// instead of being copied.
				if (exp != null) {
					return exp.copy(rebindings);
				} else {
					return null;
				}
			}
		}
	}

}
