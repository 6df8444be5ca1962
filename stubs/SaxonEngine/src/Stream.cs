// Stand-in for the engine's streaming machinery (Saxon.Eej.ee.stream, .watch, .feed, .om),
// multithreading (Saxon.Eej.ee.parallel) and the grouping iterators they build on. The stand-in
// streams nothing: these hold their settings and pass calls through.
using System.Collections.Generic;
using System.Linq;
using Saxon.Eej.ee.stream.feed;
using Saxon.Eej.ee.stream.om;
using Saxon.Eej.ee.stream.watch;
using Saxon.Hej;
using Saxon.Hej.@event;
using Saxon.Hej.expr;
using Saxon.Hej.expr.instruct;
using Saxon.Hej.om;
using Saxon.Hej.trans;
using Saxon.Hej.trans.rules;

namespace Saxon.Hej.om
{
    public partial interface GroundedValue
    {
        /// <summary>
        /// Nothing here streams or runs on several threads: each class keeps or drops its settings,
        /// the watch manager only collects watches, and the factory returns a plain
        /// ItemMappingIterator and a null thread manager, whereas Saxon-EE's factory runs the
        /// mapping on several threads.
        /// </summary>
        bool containsNode(NodeInfo node) => asIterable().Contains(node);
    }
}

namespace Saxon.Hej.tree.iter
{
    /// <summary>An iterator whose current item and position are set by hand.</summary>
    public class ManualIterator : SequenceIterator
    {
        private Item current;
        private int position;
        public ManualIterator(Item item, int position) { current = item; this.position = position; }
        public Item next() => null;
        public Item current_() => current;
        public ManualIterator getSnapShot(XPathContext context) => new ManualIterator(current, position);
    }
}

namespace Saxon.Hej.expr.sort
{
    public interface GroupIterator : SequenceIterator
    {
        AtomicSequence getCurrentGroupingKey();
        GroundedValue currentGroup();
    }
}

namespace Saxon.Hej.trans
{
    public abstract partial class Mode
    {
        private Component declaringComponent;
        public Component getDeclaringComponent() => declaringComponent ??= new Component.M(this);
        /// <summary>The best rule for a node within the precedence range; the stand-in holds no rules.</summary>
        public virtual Rule getRule(Item item, int minImportPrecedence, int maxImportPrecedence, XPathContext context) => null;
    }
}

namespace Saxon.Hej.pattern
{
    public class NodeTestPattern
    {
        private readonly NodeTest test;
        public NodeTestPattern(NodeTest test) { this.test = test; }
    }
}

namespace Saxon.Eej.ee.stream.om
{
    /// <summary>A node seen during streaming.</summary>
    public abstract class FleetingNode : Saxon.Hej.tree.util.Orphan
    {
        protected FleetingNode(Configuration config) : base(config) { }
    }
}

namespace Saxon.Eej.ee.stream.feed
{
    public abstract class ItemFeed { }

    public class DecomposingFeed : ItemFeed
    {
        public DecomposingFeed(Outputter @out, XPathContext context) { }
    }
}

namespace Saxon.Eej.ee.stream.watch
{
    public class Watch { }

    public class Trigger : Watch
    {
        public Trigger(Saxon.Hej.pattern.NodeTestPattern pattern, ApplyTemplatesAction action, XPathContext context) { }
    }

    public class WatchManager
    {
        private readonly PipelineConfiguration pipe;
        private readonly List<Watch> watches = new List<Watch>();
        private XPathContext context;
        private Outputter output;
        public WatchManager(PipelineConfiguration pipe) { this.pipe = pipe; }
        public void setXPathContext(XPathContext context) { this.context = context; }
        public void setOutputter(Outputter output) { this.output = output; }
        public void addWatch(Watch watch, bool permanent) => watches.Add(watch);
    }

    public class ContentDetector : ProxyReceiver
    {
        public ContentDetector(WatchManager wm) : base(null) { }
    }

    /// <summary>Applies templates to streamed nodes.</summary>
    public class ApplyTemplatesAction
    {
        private readonly XPathContext context;
        private Component.M mode;
        public ApplyTemplatesAction(Expression expression, ItemFeed result, XPathContext context) { this.context = context; }
        protected internal virtual Rule getRule(FleetingNode node) => null;
        protected XPathContext getLocalContext() => context;
        protected XPathContext getContext() => context;
        protected Component.M getMode() => mode;
        public void setMode(Component.M mode) { this.mode = mode; }
        /// <summary>
        /// These three setters discard their argument, whereas Saxon's action keeps each one for
        /// the templates it applies.
        /// </summary>
        public void setWatchManager(WatchManager wm) { }
        public void setActualParams(ParameterSet p) { }
        public void setTunnelParams(ParameterSet p) { }
    }
}

namespace Saxon.Eej.ee.parallel
{
    public class MultithreadingFactory
    {
        private readonly Configuration config;
        public MultithreadingFactory(Configuration config) { this.config = config; }
        public SequenceIterator makeMultithreadedItemMappingIterator(SequenceIterator @base, ItemMappingFunction action) => new ItemMappingIterator(@base, action);
        public XPathContextMajor.ThreadManager makeThreadManager() => null;
    }

    public class MultithreadedFocusTrackingIterator : FocusTrackingIterator
    {
        public MultithreadedFocusTrackingIterator(SequenceIterator @base) : base(@base) { }
    }
}
