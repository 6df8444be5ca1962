using System.Linq;
using Saxon.Hej.expr;
using Saxon.Hej.expr.sort;
using Saxon.Hej.om;
using Saxon.Hej.tree.iter;
using Saxon.Hej.value;

namespace Saxon.Eej.ee.stream
{
    /// <summary>
    /// The caller sets key and group as it streams; both stay null until first set.
    /// </summary>
    public class ManualGroupIterator : ManualIterator, GroupIterator
    {
        private AtomicSequence currentGroupingKey;
        private GroundedValue currentGroupItems;

        public ManualGroupIterator(Item item, int position) : base(item, position)
        {
            
        }

        /// <summary>
        /// Returns this same object, so the snapshot shares state, and later changes to the key or
        /// group show through it.
        /// </summary>
        public new ManualGroupIterator getSnapShot(XPathContext context)
        {
            return this; // we don't need a snapshot for this structure
        }


        /**
         * Set the grouping key for the current group
         *
         * @param key the current grouping key (null is allowed, though will
         *            only work if a collation is used that recognizes two null keys are equal)
         */
        public void setCurrentGroupingKey(AtomicSequence key)
        {
            currentGroupingKey = key;
        }

        public AtomicSequence getCurrentGroupingKey()
        {
            return currentGroupingKey;
        }

        /**
         * Set the current group (used for by group-starting-with - the caller
         * supplies a grouping key to go with it)
         *
         * @param group the current group
         */
        public void setCurrentGroup(GroundedValue group)
        {
            currentGroupItems = group;
        }

        public void appendToCurrentGroup(Item item)
        {
            currentGroupItems = new SequenceExtent.Of<Item>(currentGroupItems.asIterable().Append(item).ToList());
        }

        /// <summary>
        /// The item replaces any previous group, forming a one-item group.
        /// </summary>
        public void startNewCurrentGroup(Item item)
        {
            currentGroupItems = item;
        }

        public GroundedValue currentGroup()
        {
            return currentGroupItems;
        }

        public bool currentGroupContains(NodeInfo node)
        {
            // A group must be set or started first; while the group is still null this call
            // throws.
            return currentGroupItems.containsNode(node);
        }
    }
}
