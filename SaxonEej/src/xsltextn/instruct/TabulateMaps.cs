/*
 * Flattens maps found inside a tree of maps and arrays: each selected map is output with its
 * ancestors' other entries copied in, plus an array of the keys leading from the root down to it.
 * The push evaluator wraps each root item with a pedigree and evaluates select once per root, with
 * that root as context item. processRootItem walks each selected map's pedigree upward, collecting
 * keys and sibling entries, and appends the enriched map to the output. Type checking requires the
 * roots to be function items and the selected items to be maps.
 */
using System;
using System.Collections.Generic;
using Saxon.Ejava.util.function;
using Saxon.Eej.functions.extfn;
using Saxon.Eej.xsltextn.pedigree;
using Saxon.Hej;
using Saxon.Hej.expr;
using Saxon.Hej.expr.elab;
using Saxon.Hej.expr.instruct;
using Saxon.Hej.expr.parser;
using Saxon.Hej.@event;
using Saxon.Hej.functions;
using Saxon.Hej.ma.arrays;
using Saxon.Hej.ma.map;
using KeyValuePair = Saxon.Hej.ma.map.KeyValuePair;
using Saxon.Hej.om;
using Saxon.Hej.trace;
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Hej.tree.iter;
using Saxon.Hej.value;
using Saxon.Impl.Helpers;

namespace Saxon.Eej.xsltextn.instruct
{
    /// <summary>
    /// An saxon:tabulate instruction.
    /// </summary>

    public class TabulateMaps : Instruction
    {

        private readonly Operand rootOp;
        private readonly Operand selectOp;

        public TabulateMaps(Expression root, Expression select)
        {
            // The root is only inspected, whereas select is evaluated with each root as its focus.
            rootOp = new Operand(this, root, OperandRole.INSPECT);
            selectOp = new Operand(this, select, OperandRole.FOCUS_CONTROLLED_ACTION);
        }

        /// <summary>
        /// Get the root expression (which identifies the entry node of the tree)
        /// </summary>
        /// <returns>the root expression</returns>

        public Expression getRootExpression()
        {
            return rootOp.getChildExpression();
        }

        /// <summary>
        /// Get the select expression (which identifies the map items selected for keys)
        /// </summary>
        /// <returns>the select expression</returns>

        public Expression getSelectExpression()
        {
            return selectOp.getChildExpression();
        }

        public void setRootExpression(Expression expr)
        {
            rootOp.setChildExpression(expr);
        }

        public void setSelectExpression(Expression expr)
        {
            selectOp.setChildExpression(expr);
        }

        public override IEnumerable<Operand> operands()
        {
            return operandList(rootOp, selectOp);
        }

        public override int getInstructionNameCode()
        {
            return 265;
        }

        /**
         * Type-check the expression.
         *
         * @param visitor         the expression visitor
         * @param contextInfo     information about the context item
         * @return the type-checked expression
         */

        public override Expression typeCheck(ExpressionVisitor visitor, ContextItemStaticInfo contextInfo)
        {
            rootOp.typeCheck(visitor, contextInfo);
            // The root is checked first because its inferred item type becomes the static context
            // item type for select.
            ContextItemStaticInfo newContextInfo = new ContextItemStaticInfo(getRootExpression().getItemType(), false);
            selectOp.typeCheck(visitor, newContextInfo);

            TypeChecker tc = visitor.getConfiguration().getTypeChecker(false);

            Supplier<RoleDiagnostic> role0 = () =>
                new RoleDiagnostic(4, "saxon:tabulate-maps/root", 0);

            SequenceType rootType = SequenceType.FUNCTION_ITEM_SEQUENCE;
            // Roots are checked as a sequence of function items and select as a sequence of maps.
            // The checked expressions are stored back through the setters, since staticTypeCheck
            // returns the expression to use from then on.
            setRootExpression(tc.staticTypeCheck(getRootExpression(), rootType, role0, visitor));

            SequenceType selectType = MapType.SEQUENCE_OF_MAPS;
            Supplier<RoleDiagnostic> role1 = () =>
                new RoleDiagnostic(4, "saxon:tabulate-maps/select", 0);

            setSelectExpression(tc.staticTypeCheck(getSelectExpression(), selectType, role1, visitor));

            return this;
        }

        public override Expression copy(RebindingMap rebindings)
        {
            TabulateMaps tm = new TabulateMaps(getRootExpression().copy(rebindings), getSelectExpression().copy(rebindings));
            ExpressionTool.copyLocationInfo(this, tm);
            return tm;
        }

        public override ItemType getItemType()
        {
            return MapType.ANY_MAP_TYPE;
        }

        private void processRootItem(Outputter output, Item root, XPathContext c2)
        {
            // select runs in c2, whose focus is the current root, and its results are iterated
            // with their own focus tracking.
            FocusIterator selectIter = SequenceTool.focusTracker(getSelectExpression().iterate(c2));
            Item item;
            while ((item = selectIter.next()) != null)
            {
                // Only maps carrying a pedigree can be processed. A plain map or any non-map stops
                // the whole evaluation with SXTM0001.
                if (!(item is PedigreeMapItem))
                {
                    if (item is MapItem)
                    {
                        throw new XPathException("saxon:tabulate: selected item is a map with no pedigree", "SXTM0001");
                    }
                    else
                    {
                        throw new XPathException("saxon:tabulate: selected item is not a map", "SXTM0001");
                    }
                }

                MapItem outputItemRoot = ((MapItem)item);
                Pedigree pedigree = ((PedigreeValue)item).getPedigree();

                // The loop climbs from the selected map toward the root. Each pedigree gives the
                // container and this item's position in it, an index or a key. The loop ends when
                // a pedigree has no container.
                PedigreeValue container = pedigree.getContainer();

                LinkedList<AtomicValue> keys = new LinkedList<AtomicValue>();

                while (container != null)
                {

                    Item prevStep = (Item)container;

                    if (prevStep is ArrayItem)
                    {
                        // Array positions are stored 1-based, so index 0 yields key 1. Keys are
                        // pushed to the front, so the final list runs from the root down.
                        keys.AddFirst(new Int64Value(pedigree.getIndex() + 1));
                    }
                    else if (prevStep is MapItem)
                    {
                        keys.AddFirst(pedigree.getKey());

                        // Each other entry of an ancestor map is copied in, nearest ancestor
                        // first, so an existing key keeps its value. Example: root {"a":
                        // [{"x":1},{"y":2}], "id":5} selecting {"y":2} gives {"y":2, "id":5,
                        // "_keys": ["a", 2]}.
                        foreach (KeyValuePair kvp in ((MapItem)prevStep).keyValuePairs())
                        {
                            AtomicValue kv = kvp.key;
                            // don't add key of current item
                            if (!kv.isIdentical(pedigree.getKey()))
                            {

                                // don't replace any entry already present in the output map
                                if (outputItemRoot.get(kv) == null)
                                {
                                    outputItemRoot = outputItemRoot.addEntry(kv, kvp.value);
                                }
                                else if (kv is StringValue)
                                {
                                    string tryKeyStr = kv.getStringValue();
                                    for (int add = 1; add < Int32.MaxValue; add++)
                                    {
                                        tryKeyStr += add.ToString();
                                        StringValue tryGetStr = new StringValue(tryKeyStr);
                                        if (outputItemRoot.get(tryGetStr) == null)
                                        {
                                            outputItemRoot = outputItemRoot.addEntry(tryGetStr, kvp.value);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Step up one level: the container's own pedigree supplies the next container
                    // and the key or index under which this container sits.
                    pedigree = container.getPedigree();
                    container = pedigree.getContainer();
                }

                // The key list goes under "_keys". If the map already has that key, the first free
                // one of "_keys_", "_keys__" and so on is used instead.
                String keyListKeyStr = "_keys";
                // add on underbars until we create a new key that's
                // NOT present in the output map
                while (outputItemRoot.get(new StringValue(keyListKeyStr)) != null)
                {
                    keyListKeyStr += "_";
                }

                // The collected keys, root first, become the array's members; each member is a
                // single atomic value.
                List<GroundedValue> ancestorKeys = new List<GroundedValue>(keys);
                outputItemRoot = outputItemRoot.addEntry(new StringValue(keyListKeyStr), new SimpleArrayItem(ancestorKeys));

                // One enriched map is appended per selected map, so the output has as many items
                // as select yields across all roots.
                output.append(outputItemRoot);
            }
        }

    /// <summary>
    /// Diagnostic print of expression structure. The abstract expression tree
    /// is written to the supplied output destination.
    /// </summary>
    /// <param name="out">the expression presenter used to display the structure</param>

    public override void export(ExpressionPresenter @out)
    {
        // The export holds both operands in order, root first, then select.
        @out.startElement("tabulate", this);
        getRootExpression().export(@out);
        getSelectExpression().export(@out);
        @out.endElement();
    }

        /// <summary>
        /// Get an Elaborator for this expression. The elaborator is a strategy object, and allows
        /// different implementation strategies to be used for the same expression.
        /// </summary>
        /// <returns>an Elaborator suitable for evaluating this expression.</returns>

        public override Elaborator getElaborator()
    {
        return new TabulateMapsElaborator();
    }

    /// <summary>
    /// Elaborator for a saxon:tabulate instruction.
    /// </summary>

    private class TabulateMapsElaborator : PushElaborator
    {


        public override PushEvaluator elaborateForPush()
        {

            TabulateMaps expr = (TabulateMaps)getExpression();
            // The root items are pulled afresh on each call. Each one is wrapped by
            // makeRootWithPedigree before select sees it, and processRootItem relies on the
            // selected maps carrying a pedigree.
            var rootPull = expr.getRootExpression().makeElaborator().elaborateForPull();

            return (output, context) =>
            {
                // The select expression is applied to each root item in turn
                SequenceIterator roots = MappingIterator.map(rootPull(context), item => SingletonIterator.makeIterator(WithPedigree.makeRootWithPedigree(item)));
                // One minor context is made per evaluation, and its focus is set to the wrapped
                // roots, so the current root is the context item while select runs.
                XPathContext c2 = context.newMinorContext();
                FocusIterator focusIterator = c2.trackFocus(roots);

                Item root;
                while ((root = focusIterator.next()) != null)
                {
                    expr.processRootItem(output, root, c2);
                }

                // Results are written straight to output, so nothing is returned.
                return null;
            };
        }
    }
}
}
