using System.Collections.Generic;
using Saxon.Ejava.util;
using Saxon.Hej.@event;
using Saxon.Hej.om;
using Saxon.Hej.s9api;
using Saxon.Hej.type;
using Saxon.Impl.Helpers;


namespace Saxon.Eej.serialize
{
    /// <summary>
    /// Receiver class that sorts attributes into a canonical order; it does this by
    /// buffering one element at a time (there should be only one startElement event before
    /// the corresponding endElement).
    /// </summary>
    public class AttributeSorter : ProxyReceiver
    {
        private IDictionary<NodeName, int> knownAttributes;

        /// <summary>
        /// Attributes not named in the order list sort as if they held this rank. A "*" moves the
        /// ranks of later names past it, so those names follow the unlisted attributes.
        /// </summary>
        private const int MIDDLE_GROUND = 10000000; // range reserved for attributes not currently being sorted.

        /// <summary>
        /// Create an AttributeSorter
        /// </summary>
        /// <param name="next">the underlying Receiver that performs the next stage in the output pipeline</param>
        public AttributeSorter(Receiver next) : base(next)
        {
        }


        /// <summary>
        /// Set output properties
        /// </summary>
        /// <param name="details">the output properties to be used for serialization</param>
        public void setOutputProperties(Properties details)
        {
            string canon = details.getProperty("{http://saxon.sf.net/}canonical");
            string order; // a space-separated string containing the list of attributes to be output first (in order)
            if ("yes".Equals(canon))
            {
                // In canonical mode the order list is empty, so all attributes sort by namespace,
                // then by local name.
                order = "";
            } // Saxon purely sorts the attributes
            else
            {
                order = details.getProperty("{http://saxon.sf.net/}attribute-order");
                if (order == null)
                {
                    order = "";
                }
            }

            knownAttributes = new Dictionary<NodeName, int>();
            int seq = 0;
            // Tokens are Clark names, such as {uri}local, separated by whitespace.
            var tok = new StringTokenizer(order, " \t\n\r", false);
            while (tok.hasMoreTokens())
            {
                string token = tok.nextToken();
                if (token.Equals("*"))
                {
                    // wildcard for non-matching attributes
                    seq += MIDDLE_GROUND;
                }
                else
                {
                    // indicate that attributes with this name go in the list at a particular point.
                    StructuredQName clark = StructuredQName.fromClarkName(token);
                    // The prefix is left empty so that the lookup matches on URI and local name
                    // alone.
                    MapUtils.Put(knownAttributes, new FingerprintedQName("", clark.getNamespaceUri(), clark.getLocalPart()), seq++);
                }
            }
        }

        /// <summary>
        /// Notify the start of an element. Buffer the element name and attributes.
        /// </summary>
        /// <param name="elemName">the element name code - a code identifying the "qname" of the element
        /// (specifically, the first namecode allocated to this name code)</param>
        /// <param name="type">the element's type annotation</param>
        /// <param name="attributesIn">the element's attribute list</param>
        /// <param name="namespaces">the in-scope namespaces</param>
        /// <param name="location">provides information such as line number and system ID.</param>
        /// <param name="properties">bit fields holding additional information, for example whether
        /// the element has the xml:space property</param>
        public override void startElement(NodeName elemName, SchemaType type, AttributeMap attributesIn, NamespaceMap namespaces, Location location, int properties)
        {
            // no need to buffer if there are 0 or 1 attributes

            if (attributesIn.size() <= 1)
            {
                // With zero or one attribute the order cannot change, so the attributes pass
                // through unsorted.
                nextReceiver.startElement(elemName, type, attributesIn, namespaces, location, properties);
            }
            else {
                List<AttributeInfo> list = attributesIn.asList();
                ListUtils.Sort(list, (a, b) => {
                        NodeName aname = a.getNodeName();
                        NodeName bname = b.getNodeName();
                        // MinValue marks an attribute name that is not in the list.
                        int aRank = MapUtils.GetOrDefault(knownAttributes, aname, int.MinValue);
                        int bRank = MapUtils.GetOrDefault(knownAttributes, bname, int.MinValue);
                        if (aRank != int.MinValue)
                        {
                            if (bRank == int.MinValue)
                            {
                                // A listed name is compared with an unlisted one as if the
                                // unlisted one held the middle rank.
                                return aRank.CompareTo(MIDDLE_GROUND);
                            }
                            else
                            {
                                return aRank.CompareTo(bRank);
                            }
                        }
                        else
                        {
                            if (bRank != int.MinValue)
                            {
                                return MIDDLE_GROUND.CompareTo(bRank);
                            }
                            // The comparison is ordinal, which keeps the order the same in every
                            // culture.
                            int ns = string.Compare(aname.getNamespaceUri().ToString(), bname.getNamespaceUri().ToString(), System.StringComparison.Ordinal);
                            if (ns == 0)
                            {
                                ns = string.Compare(aname.getLocalPart(), bname.getLocalPart(), System.StringComparison.Ordinal);
                            }
                            return ns;
                        }
                    }
                );
                AttributeMap sorted = SequenceTool.attributeMapFromList(list);
                nextReceiver.startElement(elemName, type, sorted, namespaces, location, properties);
            }
        }
    }
}
