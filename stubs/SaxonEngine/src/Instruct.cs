// Stand-in for the engine's expression tree and its elaboration into evaluators (Saxon.Hej.expr,
// .expr.elab, .expr.parser, .trace), and for the XSLT style elements (Saxon.Hej.style). An
// expression evaluates through iterate(); elaborators turn that into pull, push, item and
// boolean evaluators. The stand-in parses no XPath and compiles no stylesheet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Saxon.Hej.@event;
using Saxon.Hej.expr;
using Saxon.Hej.expr.elab;
using Saxon.Hej.expr.parser;
using Saxon.Hej.om;
using Saxon.Hej.trace;
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Hej.value;

namespace Saxon.Hej.expr
{
    public enum OperandRole { NAVIGATE, INSPECT, FOCUS_CONTROLLED_ACTION, SINGLE_ATOMIC, ABSORB }

    /// <summary>A child expression in its parent; also a one-element list of itself.</summary>
    public class Operand : IEnumerable<Operand>
    {
        private readonly Expression parent;
        private Expression child;
        private readonly OperandRole role;
        public Operand(Expression parent, Expression child, OperandRole role) { this.parent = parent; this.child = child; this.role = role; }
        public Expression getChildExpression() => child;
        public void setChildExpression(Expression e) { child = e; }
        public void typeCheck(ExpressionVisitor visitor, ContextItemStaticInfo contextInfo) { child = child.typeCheck(visitor, contextInfo); }
        public IEnumerator<Operand> GetEnumerator() { yield return this; }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Passes a tail call back to the caller; the stand-in has none pending.</summary>
    public class TailCall
    {
        public virtual TailCall processLeavingTail() => null;
    }

    public abstract partial class Expression
    {
        public const int ITERATE_METHOD = 2, PROCESS_METHOD = 4, EVALUATE_METHOD = 1;

        public virtual IEnumerable<Operand> operands() => Enumerable.Empty<Operand>();
        protected IEnumerable<Operand> operandList(params Operand[] ops) => ops;
        protected IEnumerable<Operand> operandSparseList(params Operand[] ops) => ops.Where(o => o != null);
        public virtual int getIntrinsicDependencies() => 0;
        public virtual Saxon.Hej.s9api.Location getLocation() => Saxon.Hej.expr.parser.Loc.NONE;
        public virtual int getImplementationMethod() => ITERATE_METHOD;
        public virtual string getExpressionName() => GetType().Name;
        public virtual ItemType getItemType() => AnyItemType.getInstance();
        public virtual bool mayCreateNewNodes() => false;
        public virtual bool hasSpecialProperty(int property) => false;
        /// <summary>
        /// Returns the expression itself rather than a new tree, so a copy shares its operands with
        /// the original; in Saxon each expression builds a fresh copy.
        /// </summary>
        public virtual Expression copy(RebindingMap rebindings) => this;
        public virtual void export(ExpressionPresenter @out) { @out.startElement(getExpressionName(), this); @out.endElement(); }
        /// <summary>
        /// Returns the expression unchanged without visiting its operands; Saxon's default
        /// type-checks the children first.
        /// </summary>
        public virtual Expression typeCheck(ExpressionVisitor visitor, ContextItemStaticInfo contextInfo) => this;

        /// <summary>Evaluates the expression; the stand-in's own expressions override this.</summary>
        public virtual SequenceIterator iterate(XPathContext context)
        {
            var elab = makeElaborator();
            if (elab is PushElaborator)
            {
                var items = new SequenceCollector();
                dispatchTailCall(elab.elaborateForPush()(items, context));
                return items.iterate();
            }
            throw new XPathException("Expression " + getExpressionName() + " cannot be evaluated by this engine stand-in");
        }

        public virtual bool effectiveBooleanValue(XPathContext context) => SequenceTool.toGroundedValue(iterate(context)).effectiveBooleanValue();

        public virtual Elaborator getElaborator() => new PullElaborator();

        public Elaborator makeElaborator()
        {
            var e = getElaborator();
            e.setExpression(this);
            return e;
        }

        public static void dispatchTailCall(TailCall tc)
        {
            while (tc != null) tc = tc.processLeavingTail();
        }
    }

    public abstract class Instruction : Expression
    {
        public virtual int getInstructionNameCode() => -1;
        public override Elaborator getElaborator() => new PushElaborator();
    }

    public static class ExpressionTool
    {
        /// <summary>
        /// Does nothing here, so the target keeps whatever location it had; Saxon copies the
        /// source's location onto it.
        /// </summary>
        public static void copyLocationInfo(Expression from, Expression to) { }
        public static void clearStreamabilityData(Expression exp) { }
    }

    public class RebindingMap { }

    public class ContextItemExpression : Expression
    {
        /// <summary>
        /// With no context item this gives an empty sequence, where Saxon raises the dynamic error
        /// XPDY0002.
        /// </summary>
        public override SequenceIterator iterate(XPathContext context)
            => new ListIterator(context.getContextItem() == null ? new Item[0] : new[] { context.getContextItem() });
    }

    public class StringLiteral : Literal
    {
        public StringLiteral(string value) : base(new StringValue(value)) { }
    }

    public partial class Literal
    {
        public override SequenceIterator iterate(XPathContext context) => value.iterate();
    }

    /// <summary>Collects pushed items into a sequence.</summary>
    public class SequenceCollector : Outputter
    {
        private readonly List<Item> items = new List<Item>();
        public override void append(Item item) => items.Add(item);
        public SequenceIterator iterate() => new ListIterator(items);
    }

    public class ContextItemStaticInfo
    {
        private readonly ItemType itemType;
        /// <summary>
        /// The maybeUndefined flag is dropped, so nothing can ask whether the context item may be
        /// absent, which Saxon's class records.
        /// </summary>
        public ContextItemStaticInfo(ItemType itemType, bool maybeUndefined) { this.itemType = itemType; }
        public ItemType getItemType() => itemType;
    }

    public class ForEach : Expression
    {
        private readonly Expression select, action;
        public ForEach(Expression select, Expression action) { this.select = select; this.action = action; }
    }
}

namespace Saxon.Hej.@event
{
    /// <summary>Receives the items and events that push evaluation writes.</summary>
    public abstract class Outputter
    {
        public abstract void append(Item item);
    }
}

namespace Saxon.Hej.expr.elab
{
    public delegate TailCall PushEvaluator(Outputter output, XPathContext context);
    public delegate SequenceIterator PullEvaluator(XPathContext context);
    public delegate Item ItemEvaluator(XPathContext context);
    public delegate bool BooleanEvaluator(XPathContext context);

    public class SequenceEvaluator
    {
        private readonly PullEvaluator pull;
        public SequenceEvaluator(PullEvaluator pull) { this.pull = pull; }
        public Sequence evaluate(XPathContext context) => SequenceTool.toGroundedValue(pull(context));
    }

    /// <summary>Turns an expression into evaluators; each form rests on iterate() unless a subclass says otherwise.</summary>
    public abstract class Elaborator
    {
        private Expression expression;
        public void setExpression(Expression e) { expression = e; }
        public Expression getExpression() => expression;

        public virtual PullEvaluator elaborateForPull() => context => expression.iterate(context);

        public virtual PushEvaluator elaborateForPush()
        {
            var pull = elaborateForPull();
            return (output, context) =>
            {
                var iter = pull(context);
                Item i;
                while ((i = iter.next()) != null) output.append(i);
                return null;
            };
        }

        public virtual ItemEvaluator elaborateForItem()
        {
            var pull = elaborateForPull();
            return context => pull(context).next();
        }

        public virtual BooleanEvaluator elaborateForBoolean() => context => expression.effectiveBooleanValue(context);

        public SequenceEvaluator eagerly() => new SequenceEvaluator(elaborateForPull());
    }

    public class PullElaborator : Elaborator { }

    /// <summary>Elaborator of an instruction that writes its result: pulling collects what it pushes.</summary>
    public class PushElaborator : Elaborator
    {
        public override PullEvaluator elaborateForPull()
        {
            var push = elaborateForPush();
            return context =>
            {
                var items = new SequenceCollector();
                Expression.dispatchTailCall(push(items, context));
                return items.iterate();
            };
        }

        public override PushEvaluator elaborateForPush() => (output, context) => throw new XPathException("Instruction " + getExpression().getExpressionName() + " cannot be evaluated by this engine stand-in");
    }
}

namespace Saxon.Hej.expr.parser
{
    public class ExpressionVisitor
    {
        private readonly Configuration config;
        public ExpressionVisitor(Configuration config) { this.config = config; }
        public Configuration getConfiguration() => config;
    }

    public class RoleDiagnostic
    {
        public RoleDiagnostic(int kind, string operation, int operand) { }
    }
}

namespace Saxon.Hej.trace
{
    /// <summary>Writes an expression tree as nested elements.</summary>
    public partial class ExpressionPresenter
    {
        private readonly System.Text.StringBuilder sb = new System.Text.StringBuilder();
        private readonly Stack<string> open = new Stack<string>();
        private string childRole;
        public void startElement(string name, Expression expr)
        {
            sb.Append('<').Append(name);
            if (childRole != null) { sb.Append(" role=\"").Append(childRole).Append('"'); childRole = null; }
            sb.Append('>');
            open.Push(name);
        }
        public void setChildRole(string role) { childRole = role; }
        public void endElement() => sb.Append("</").Append(open.Pop()).Append('>');
        public override string ToString() => sb.ToString();
    }
}

namespace Saxon.Hej.style
{
    using Saxon.Hej.functions.registry;

    public class Compilation
    {
        private readonly Configuration config;
        private readonly CompilerInfo compilerInfo = new CompilerInfo();
        private readonly PackageData packageData = new PackageData();
        public Compilation(Configuration config) { this.config = config; }
        public Configuration getConfiguration() => config;
        public CompilerInfo getCompilerInfo() => compilerInfo;
        public PackageData getPackageData() => packageData;
    }

    public partial class CompilerInfo
    {
        private string targetEdition = "HE";
        public string getTargetEdition() => targetEdition;
    }

    public class ComponentDeclaration { }

    /// <summary>An element of a stylesheet; the stand-in builds none from XML and parses no expressions.</summary>
    public abstract class StyleElement
    {
        // The engine builds style elements from a stylesheet tree; the stand-in builds none, so
        // an element has no name, attributes or configuration of its own.
        public NodeName getNodeName() => null;
        public AttributeMap attributes() => new AttributeMap(new AttributeInfo[0]);
        public Configuration getConfiguration() => null;

        public virtual bool isInstruction() => false;
        public virtual bool isInXsltNamespace() => false;
        protected internal virtual bool mayContainSequenceConstructor() => true;
        protected internal virtual void prepareAttributes() { }
        public virtual void validate(ComponentDeclaration decl) { }
        public abstract Expression compile(Compilation exec, ComponentDeclaration decl);

        public Expression makeExpression(string text, AttributeInfo att) => throw new XPathException("The engine stand-in does not parse XPath: " + text, "XPST0003");
        public Expression typeCheck(string name, Expression exp) => exp;
        public void compileError(string message) => throw new XPathException(message, "XTSE0010");
        /// <summary>
        /// Warnings are dropped here; Saxon passes them to the compilation's error reporter.
        /// </summary>
        public void compileWarning(string message, string code) { }
        public void checkUnknownAttribute(NodeName name) => compileError("Attribute " + name.getDisplayName() + " is not allowed here");
        public void reportAbsence(string attribute) => compileError("Element must have an @" + attribute + " attribute");
        /// <summary>
        /// Accepts any content here; Saxon reports a static error when the element has child nodes.
        /// </summary>
        public void checkEmpty() { }
        public bool processBooleanAttribute(string name, string value) => value.Trim() is "yes" or "true" or "1" ? true
            : value.Trim() is "no" or "false" or "0" ? false : throw new XPathException(name + " must be yes or no", "XTSE0020");
        public void requireXslt40Element() { }
        /// <summary>
        /// Always an empty sequence here, whatever children the element has; Saxon compiles the
        /// element's children into an expression.
        /// </summary>
        public Expression compileSequenceConstructor(Compilation exec, ComponentDeclaration decl, bool includeParams) => new Literal(EmptySequence.getInstance());
    }

    public class XSLSequence : StyleElement
    {
        private Expression select;
        public Expression getSelectExpression() => select;
        public void setSelectExpression(Expression e) { select = e; }
        public override Expression compile(Compilation exec, ComponentDeclaration decl) => select;
    }
}
