/*
 * Defines the "preprocess" facet, which rewrites a simple value's lexical form by evaluating an
 * XPath expression held in an Assertion, with an optional second expression that maps a value
 * back. preprocess and postprocess run the same steps. Each compiles a dynamic context from the
 * assertion's condition, binds the input string to the assertion's value variable when one is
 * declared, and returns the single result as a string. The facet never rejects a value. It
 * serializes itself as a "preprocess" element holding both assertions, and it exposes its
 * properties to XPath through a one-argument lookup function.
 */
using Saxon.Hej.expr;
using Saxon.Hej.expr.instruct;
using Saxon.Hej.functions;
using Saxon.Hej.om;
using Saxon.Hej.str;
using Saxon.Hej.sxpath;
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Hej.value;

namespace Saxon.Eej.ee.schema {
    public class PreprocessFacet : Facet {
        /// <summary>
        /// Forward transformation applied to input before validation; preprocess, serializeFacet
        /// and the "action" lookup all dereference it, so it must be set before any of them is
        /// called.
        /// </summary>
        internal Assertion action;
        /// <summary>
        /// Optional inverse transformation. When it is null, postprocess returns its input
        /// unchanged and serialization emits only the forward action.
        /// </summary>
        internal Assertion reverseAction;

        public PreprocessFacet() { }

        public PreprocessFacet(Assertion action, Assertion reverseAction) {
            this.action = action;
            this.reverseAction = reverseAction;
        }

        /// <summary>
        /// Not constraining because testAtomicValue accepts every value; the facet only transforms
        /// the lexical form.
        /// </summary>
        public override bool isConstraining() {
            return false;
        }

        public override string getName() {
            return "preprocess";
        }

        public override UnicodeString getValue() {
            return null;
        }

        public Assertion getAction() {
            return action;
        }

        public Assertion getReverseAction() {
            return reverseAction;
        }

        public void setAction(Assertion action) {
            this.action = action;
        }

        public void setReverseAction(Assertion action) {
            reverseAction = action;
        }

        public override void checkFacetRestriction(UserSimpleType type, SimpleType @base, SchemaCompiler compiler) {
        }

        /// <summary>
        /// If the action declares no value variable, the expression is evaluated without the input
        /// bound. Any XPath evaluation failure is rethrown as a ValidationException so that callers
        /// see a validation error.
        /// </summary>
        public UnicodeString preprocess(UnicodeString input) {
            XPathExpression exp = action.getCondition();
            try {
                XPathDynamicContext context = exp.createDynamicContext();
                if (action.getValueVariable() != null) {
                    context.setVariable(action.getValueVariable(), new StringValue(input));
                }
                return exp.evaluateSingle(context).getUnicodeStringValue();
            } catch (XPathException e) {
                throw new ValidationException(e);
            }
        }

        /// <summary>
        /// Mirrors preprocess using the reverse action, except that a missing reverse action is
        /// treated as the identity mapping.
        /// </summary>
        public UnicodeString postprocess(UnicodeString input) {
            if (reverseAction == null) {
                return input;
            }
            XPathExpression exp = reverseAction.getCondition();
            try {
                XPathDynamicContext context = exp.createDynamicContext();
                if (reverseAction.getValueVariable() != null) {
                    context.setVariable(reverseAction.getValueVariable(), new StringValue(input));
                }
                return exp.evaluateSingle(context).getUnicodeStringValue();
            } catch (XPathException e) {
                throw new ValidationException(e);
            }
        }

        public override bool testAtomicValue(AtomicValue value) {
            return true;
        }

        /// <summary>
        /// The "fixed" attribute is written only when the facet is fixed. The forward action is
        /// always serialized before the optional reverse action.
        /// </summary>
        public override void serializeFacet(SchemaModelSerializer serializer) {
            serializer.startElement(getName());
            if (isFixed()) {
                serializer.emitAttribute("fixed", "true");
            }
            action.serialize(serializer);
            if (reverseAction != null) {
                reverseAction.serialize(serializer);
            }
            serializer.endElement();
        }

        public override FunctionItem getFacetAsFunctionItem() {
            return new CallableFunction(
                1,
                new CallableDelegate((context, arguments) => {
                    // The argument names a facet property, and an unknown name yields the empty
                    // sequence, as does "reverse action" on a facet that has none.
                    switch (arguments[0].head().getStringValue()) {
                        case "class":
                            return new StringValue(getName());
                        case "implementation":
                            return new ObjectValue<PreprocessFacet>(this);
                        case "action":
                            return action.getComponentAsFunction();
                        case "reverse action":
                            return reverseAction == null ? EmptySequence.getInstance() : reverseAction.getComponentAsFunction();
                        case "fixed":
                            return BooleanValue.get(isFixed());
                        default:
                            return EmptySequence.getInstance();
                    }
                }),
                SpecificFunctionType.COMPONENT_FUNCTION_TYPE);
        }
    }
}
