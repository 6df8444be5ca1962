using Saxon.Hej.om;
using Saxon.Hej.s9api;
using Saxon.Hej.tree.iter;
using Saxon.Hej.value;
using System;
using Item = Saxon.Hej.om.Item;
using Saxon.Hej.expr;
using Saxon.Hej.expr.parser;
using Saxon.Hej.functions;
using Saxon.Hej.functions.registry;
using Saxon.Hej.lib;
using Saxon.Hej.ma.map;
using Saxon.Hej.pattern;
using Saxon.Hej.trans;
using Saxon.Hej.type;
namespace Saxon.Eej.ee.extfn.js
{
	/// <summary>
	/// This class implements the function set supporting the IXSL extensions for SaxonJS. However,
	/// most of the functions are only schema-defined stubs as these extensions are supported only
	/// in SaxonJS.
	/// </summary>
	public class IXSLFunctionSet : BuiltInFunctionSet
	{
		/// <summary>
		/// Get an instance of this function library (note, the instance is shared)
		/// </summary>
		/// <returns>Returns an instance of the IXSL function library. This may be a shared instance, so must not be modified</returns>

		public static IXSLFunctionSet getInstance()
		{
			// The same instance is returned on every call and is shared by all callers, so it must
			// not be modified after construction.
			return THE_INSTANCE;
		}

		// private constructor
		private IXSLFunctionSet()
		{
			init();
		}

		/// <summary>
		/// Initialised once when the class is first used; the private constructor runs init, so
		/// every function is registered before the instance is handed out.
		/// </summary>
		private static readonly IXSLFunctionSet THE_INSTANCE = new IXSLFunctionSet();



		private void init()
		{
			// Each entry gives local name, arity, result type and cardinality, and a property flag
			// value; the implementation object is created by the supplier on each binding, and
			// these stub entries throw when called.
			register("page", 0, (e) => e.populate(() => new Stub(),
					NodeKindTest.DOCUMENT,
					ONE,
					8704)
				);

			/* The source*/
			register("source", 0, (e) => e.populate(() => new Source(),
					NodeKindTest.DOCUMENT,
					OPT,
					LATE)
				);

			// Registered with the LATE flag like ixsl:source, rather than the 8704 used by most
			// other entries.
			register("window", 0, (e) => e.populate(() => new Stub(),
					AnyItemType.getInstance(),
					ONE,
					LATE)
				);

			/* The query params */
			register("query-params", 0, (e) => e.populate(() => new Stub(),
					MapType.ANY_MAP_TYPE,
					ONE,
					8704)
				);

			/* The value of the browser event */
			register("event", 0, (e) => e.populate(() => new Stub(),
					AnyItemType.getInstance(),
					OPT,
					8704)
				);

			/* The location of the document's href */
			register("location", 0, (e) => e.populate(() => new Stub(),
					BuiltInAtomicType.STRING,
					ONE,
					8704)
				);

			/* The style of an HTML element node */
			register("style", 1, (e) => e.populate(() => new Stub(),
					MapType.ANY_MAP_TYPE,
					ONE,
					8704)
					.arg(0, AnyItemType.getInstance(), OPT, null)
				);

			/* The value of an HTML element attribute */
			register("get", 2, (e) => e.populate(() => new Stub(),
					AnyItemType.getInstance(),
					STAR,
					8704)
					.arg(0, AnyItemType.getInstance(), ONE, null)
					.arg(1, BuiltInAtomicType.STRING, ONE, null)
				);

			/* The call extension */
			register("call", 3, (e) => e.populate(() => new Call(),
					AnyItemType.getInstance(),
					STAR,
					8704)
					.arg(0, AnyItemType.getInstance(), ONE, null)
					.arg(1, BuiltInAtomicType.STRING, ONE, null)
					.arg(2, AnyFunctionType.getInstance(), ONE, null)
				);

			/* The contains extension */
			register("contains", 2, (e) => e.populate(() => new Stub(),
					BuiltInAtomicType.BOOLEAN,
					ONE,
					8704)
					.arg(0, AnyItemType.getInstance(), ONE, null)
					.arg(1, BuiltInAtomicType.STRING, ONE, null)
				);

			/* The eval extension */
			register("eval", 1, (e) => e.populate(() => new Eval(),
					AnyItemType.getInstance(),
					STAR,
					8704)
					.arg(0, BuiltInAtomicType.STRING, ONE, null)
				);

			/* The apply extension */
			register("apply", 2, (e) => e.populate(() => new Stub(),
					AnyItemType.getInstance(),
					STAR,
					8704)
					.arg(0, AnyItemType.getInstance(), ONE, null)
					.arg(1, AnyFunctionType.getInstance(), ONE, null)
				);

			/* The schedule-action extension, 3 arguments */
			register("schedule-action", 3, (e) => e.populate(() => new ScheduleActionFn(),
					AnyItemType.getInstance(),
					STAR,
					8704)
					.arg(0, BuiltInAtomicType.INTEGER, ONE, null)
					.arg(1, BuiltInAtomicType.STRING, OPT, null)
					.arg(2, AnyItemType.getInstance(), STAR, null)
				);

			/* The schedule-action extension, 4 arguments */
			register("schedule-action", 4, (e) => e.populate(() => new ScheduleActionFn(),
					AnyItemType.getInstance(),
					STAR,
					8704)
					.arg(0, BuiltInAtomicType.INTEGER, ONE, null)
					.arg(1, BuiltInAtomicType.STRING, OPT, null)
					.arg(2, AnyItemType.getInstance(), STAR, null)
					.arg(3, MapType.ANY_MAP_TYPE, OPT, null)
				);

			/* The setAttribute extension */
			register("set-attribute", 3, (e) => e.populate(() => new Stub(),
					AnyItemType.getInstance(),
					OPT,
					31236)
					.arg(0, BuiltInAtomicType.STRING, ONE, null)
					.arg(1, BuiltInAtomicType.STRING, ONE, null)
					.arg(2, AnyItemType.getInstance(), ONE, null)
				);

			/* The removeAttribute extension */
			register("remove-attribute", 2, (e) => e.populate(() => new Stub(),
					AnyItemType.getInstance(),
					OPT,
					31236)
					.arg(0, BuiltInAtomicType.STRING, ONE, null)
					.arg(1, AnyItemType.getInstance(), ONE, null)
				);

			/* The setProperty extension */
			register("set-property", 3, (e) => e.populate(() => new Stub(),
					AnyItemType.getInstance(),
					OPT,
					31236)
					.arg(0, BuiltInAtomicType.STRING, ONE, null)
					.arg(1, AnyItemType.getInstance(), OPT, null)
					.arg(2, AnyItemType.getInstance(), ONE, null)
				);

			/* The removeProperty extension */
			register("remove-property", 2, (e) => e.populate(() => new Stub(),
					AnyItemType.getInstance(),
					OPT,
					31236)
					.arg(0, BuiltInAtomicType.STRING, ONE, null)
					.arg(1, AnyItemType.getInstance(), ONE, null)
				);

			/* The setStyle extension */
			register("set-style", 3, (e) => e.populate(() => new Stub(),
					AnyItemType.getInstance(),
					OPT,
					31236)
					.arg(0, BuiltInAtomicType.STRING, ONE, null)
					.arg(1, BuiltInAtomicType.STRING, OPT, null)
					.arg(2, AnyItemType.getInstance(), ONE, null)
				);
		}

		/// <summary>
		/// All functions in this set are bound in the IXSL namespace; the prefix below is only the
		/// conventional one.
		/// </summary>
		public override NamespaceUri getNamespace() {
			return NamespaceUri.IXSL;
		}

		public override string getConventionalPrefix() {
			return "ixsl";
		}

		/// <summary>
		/// Static type checking succeeds for these calls; the failure only happens if a call is
		/// actually evaluated at run time.
		/// </summary>
		public class Stub : SystemFunction {
			public override Sequence call(XPathContext context, Sequence[] args) {
				// The message uses the registered local name, so one class serves every stubbed
				// function.
				throw new XPathException("ixsl:" + getDetails().name.getLocalPart() + " is available only in SaxonJS");
			}
		}

		/// <summary>
		/// Returns the global context item of the transformation, which may be absent, matching the
		/// OPT cardinality registered for ixsl:source.
		/// </summary>
		public class Source : SystemFunction {
			public override Sequence call(XPathContext context, Sequence[] arguments) {
				return context.getController().getGlobalContextItem();
			}
		}

		public class ScheduleActionFn : SystemFunction {

			internal Location location;

			public override Expression makeFunctionCall(params Expression[] arguments) {
				// Delay the evaluation of the third argument, but because it's a callback it must be independent of
				// the focus, so we make its dependencies explicit.
				Expression[] args = Saxon.Ejava.util.Arrays.copyOf<Expression>(arguments, arguments.Length);
				// The third argument is wrapped as an unevaluated expression inside a literal, so
				// call receives the expression itself rather than its value.
				args[2] = Literal.makeLiteral(new ObjectValue<Expression>(arguments[2]));
				ExpressionTool.copyLocationInfo(arguments[2], args[2]);
				// Kept so that document loading errors in call can be reported against the call
				// site.
				this.location = arguments[0].getLocation();
				return base.makeFunctionCall(args);
			}

			public override Sequence call(XPathContext context, Sequence[] arguments) {
				// The delay is read only to enforce the cast; its value is not used here.
				_ = (IntegerValue) arguments[0].head();
				StringValue resources = (StringValue) arguments[1].head();
				Expression actions = ((ObjectValue<Expression>)arguments[2].head()).getObject();

				// With no resources argument, no documents are loaded and the actions run at once.
				if (resources != null) {
					// In Saxon-HE we'll load the documents directly, but ignore the delay. This is fine when SaxonJS
					// doesn't do anything with the content, since the main value is to prefetch the data.
					AtomicIterator iter = new Whitespace.Tokenizer(resources.getUnicodeStringValue());
					String baseURI = getRetainedStaticContext().getStaticBaseUriString();
					PackageData pd = getRetainedStaticContext().getPackageData();
					ParseOptions options = context.getConfiguration().getParseOptions();
					ItemMappingFunction mappingFunction = ItemMapper.of(token =>
						DocumentFn.makeDoc(token.getStringValue(), baseURI, pd, options, context, location, false)
					);

					SequenceIterator mappingIterator = context.getConfiguration().getMultithreadedItemMappingIterator(iter, mappingFunction);
					try {
						// Forcing the iterator makes every document load now, before the actions
						// run; loading errors surface as unchecked exceptions and are rethrown as
						// the checked form.
						SequenceTool.toGroundedValue(mappingIterator);
					} catch (UncheckedXPathException err) {
						throw err.getXPathException();
					}
				}
				// The actions are evaluated lazily against the caller's context.
				return new LazySequence(actions.iterate(context));
			}
		}


		public class Call : SystemFunction {

			public override Sequence call(XPathContext context, Sequence[] arguments) {

				return EmptySequence.getInstance();
			}
		}

		public class Eval : SystemFunction {

			public override Sequence call(XPathContext context, Sequence[] arguments) {

				return EmptySequence.getInstance();
			}
		}
	}
}
