/*
 * Serializes an XDM sequence as one JSON string. The call method materializes the input, checks
 * the optional options map, and fills a JsonConversionContext that every emit method shares: the
 * JSON emitter writing into one buffer, a layout map keyed by name fingerprint, optional per-name
 * uniformity data, and a stack of element names. emitSequence and emitItem dispatch on item kind,
 * and elements pass through emitElement into emitElementContent. That method takes a layout from
 * the layouts option, else from the schema type, else from bit flags computed by
 * getElementProperties. The finished buffer is returned as a string.
 */
using System;
using System.Collections.Generic;
using Saxon.Hej.@event;
using Saxon.Hej.expr;
using Saxon.Hej.functions;
using Saxon.Hej.ma.arrays;
using Saxon.Hej.ma.map;
using KeyValuePair = Saxon.Hej.ma.map.KeyValuePair;
using Saxon.Hej.om;
using Saxon.Hej.str;
using Saxon.Hej.tree.iter;
using Saxon.Hej.type;
using Saxon.Hej.value;
using Saxon.Hej.z;
using Saxon.Impl.DataModel;
using Saxon.Impl.Helpers;
using Type = Saxon.Hej.type.Type;

namespace Saxon.Eej.functions.qt4
{
    public class XdmToJsonFn : SystemFunction
    {

        /// <summary>
        /// Declares the accepted options with their types and defaults: indent, uniform and
        /// escape-solidus default to false, and layouts defaults to an empty map. Assigned once by
        /// the static constructor.
        /// </summary>
        public static OptionsParameter OPTION_DETAILS;

        // The expected type of the layouts option is a map from QName to string
        private static readonly SequenceType layoutMapType;

        static XdmToJsonFn()
        {
            layoutMapType = new SequenceType(new MapType(Hej.type.BuiltInAtomicType.QNAME, SequenceType.SINGLE_STRING), StaticProperty.EXACTLY_ONE);
            OptionsParameter op = new OptionsParameter();
            op.addAllowedOption("indent", SequenceType.SINGLE_BOOLEAN, BooleanValue.FALSE);
            op.addAllowedOption("uniform", SequenceType.SINGLE_BOOLEAN, BooleanValue.FALSE);
            op.addAllowedOption("escape-solidus", SequenceType.SINGLE_BOOLEAN, BooleanValue.FALSE);
            op.addAllowedOption("layouts", layoutMapType, new ImmMap());
            OPTION_DETAILS = op;

        }

        /// <summary>
        /// Per-call state threaded through every emit method; call creates a fresh instance, so
        /// nothing carries over between calls. uniformityData stays null unless the uniform option
        /// is true, and emitElementContent tests that null to choose between shared and per-element
        /// properties.
        /// </summary>
        private class JsonConversionContext
        {
            public Hej.Configuration config;
            public Hej.serialize.JSONEmitter emitter;
            public IntToIntHashMap uniformityData;
            /// <summary>
            /// Maps the name-pool fingerprint of an element name to its layout string from the
            /// layouts option; stays empty when no options are given.
            /// </summary>
            public IntHashMap<String> layoutMap = new IntHashMap<String>();
            /// <summary>
            /// Names of the elements opened through emitElement, innermost on top; a child's key is
            /// a bare local name only when its namespace matches the top entry.
            /// </summary>
            public Stack<StructuredQName> elementNameStack = new Stack<StructuredQName>();
        }

        public override Sequence call(Hej.expr.XPathContext context, Sequence[] arguments)
        {
            GroundedValue value = arguments[0].materialize();
            JsonConversionContext jcc = new JsonConversionContext();
            jcc.config = context.getConfiguration();

            // The no-namespace dummy at the bottom keeps Peek from failing on a top-level element.
            // It also means a top-level element in no namespace gets its bare local name, while
            // one in a namespace gets an EQName.
            jcc.elementNameStack.Push(new StructuredQName("", NamespaceUri.NULL, "dummy"));

            IDictionary<String, GroundedValue> options = new Dictionary<String, GroundedValue>();
            Boolean indent = false;
            Boolean escapeSolidus = false;
            Boolean uniform = false;
            // Without a second argument all three flags stay false and the layout map stays empty.
            if (arguments.Length > 1)
            {
                MapItem suppliedOptions = (MapItem)arguments[1].head();
                options = getDetails().optionDetails.processSuppliedOptions(suppliedOptions, context);
                indent = ((BooleanValue)MapUtils.Get<string, GroundedValue>(options, "indent")).getBooleanValue();
                escapeSolidus = ((BooleanValue)MapUtils.Get<string, GroundedValue>(options, "escape-solidus")).getBooleanValue();
                uniform = ((BooleanValue)MapUtils.Get<string, GroundedValue>(options, "uniform")).getBooleanValue();

                initLayoutMap(jcc, options, context.getConfiguration());

            }
            PipelineConfiguration pipe = context.getConfiguration().makePipelineConfiguration();
            UnicodeBuilder buffer = new UnicodeBuilder();
            Ejava.util.Properties props = new Ejava.util.Properties();
            // Serializer properties for the emitter; indent and escape-solidus copy the option
            // values as "yes" or "no".
            props.setProperty("{http://saxon.sf.net/}unfailing", "yes");
            props.setProperty("indent", (indent ? "yes" : "no"));
            props.setProperty("escape-solidus", (escapeSolidus ? "yes" : "no"));
            // Uniformity data must be complete before emission starts, because emitElementContent
            // reads it for each untyped element; it is gathered over the whole input at once.
            if (uniform)
            {
                jcc.uniformityData = gatherUniformityData(value);
            }

            // The emitter writes into buffer, which is read only after the whole value has been
            // emitted.
            jcc.emitter = new Hej.serialize.JSONEmitter(pipe, buffer, props);
            // forceArray is false, so an empty input yields JSON null, a single item is written
            // unwrapped, and two or more items become an array.
            emitSequence(value, jcc, false);
            return new StringValue(buffer.toUnicodeString());
        }

        /// <summary>
        /// Converts each QName key of the layouts map to a name-pool fingerprint so
        /// emitElementContent can look layouts up by element.getFingerprint(); allocateFingerprint
        /// gives a fingerprint even for a name no input node uses yet. Values are stored as raw
        /// strings and only interpreted when an element with that name is emitted.
        /// </summary>
        private void initLayoutMap(JsonConversionContext jcc, IDictionary<String, GroundedValue> checkedOptions, Hej.Configuration config)
        {
            MapItem lm = (MapItem)MapUtils.Get<string, GroundedValue>(checkedOptions, "layouts").materialize();
            foreach (KeyValuePair pair in lm.keyValuePairs())
            {
                StructuredQName key = ((QNameValue)pair.key).getStructuredQName();
                int fp = config.getNamePool().allocateFingerprint(key.getNamespaceUri(), key.getLocalPart());
                jcc.layoutMap.put(fp, ((StringValue)pair.value).getStringValue());
            }


        }

        /// <summary>
        /// Visits the descendant elements of each document node and each element plus its
        /// descendants, merging every element's properties into one entry per name fingerprint.
        /// Atomic values, maps, arrays, functions and other node kinds contribute nothing, and the
        /// contents of maps and arrays are not searched.
        /// </summary>
        private IntToIntHashMap gatherUniformityData(GroundedValue input)
        {
            IntToIntHashMap data = new IntToIntHashMap();
            foreach (Item item in input.asIterable())
            {
                if (item is NodeInfo)
                {
                    if (((NodeInfo)item).getNodeKind() == Type.DOCUMENT)
                    {
                        AxisIterator iter = ((NodeInfo)item).iterateAxis(AxisInfo.DESCENDANT, Hej.pattern.NodeKindTest.ELEMENT);
                        NodeInfo node;
                        while ((node = (NodeInfo)iter.next()) != null)
                        {
                            updateUniformityData(node, data);
                        }

                    }
                    else if (((NodeInfo)item).getNodeKind() == Type.ELEMENT)
                    {
                        AxisIterator iter = ((NodeInfo)item).iterateAxis(AxisInfo.DESCENDANT_OR_SELF, Hej.pattern.NodeKindTest.ELEMENT);
                        NodeInfo node;
                        while ((node = (NodeInfo)iter.next()) != null)
                        {
                            updateUniformityData(node, data);
                        }

                    }
                }
            }
            return data;
        }

        /// <summary>
        /// ORs one element's properties into the stored value for its name, so elements sharing a
        /// name end with the union of their bits. The entry is written on first sight even when the
        /// value is 0, so the name is recorded as seen.
        /// </summary>
        void updateUniformityData(NodeInfo element, IntToIntHashMap data)
        {
            int fp = element.getFingerprint();
            var exists = data.contains(fp);
            int properties = exists ? data.get(fp) : 0;
            int props = getElementProperties(element, properties);
            if (props != properties || !exists)
            {
                data.put(fp, props);
            }
        }

        /// <summary>
        /// Bit flags held in one int per element; bits 24 to 30 are flags, and the low 20 bits,
        /// masked with (1&lt;&lt;20)-1, hold the fingerprint of the child element name when all
        /// child elements share one name.
        /// </summary>
        private const int HAS_ATTRIBUTES = 1 << 30;
        private const int HAS_CHILD_ELEMENTS = 1 << 29;
        private const int HAS_NON_WHITESPACE_TEXT_NODES = 1 << 28;
        private const int HAS_WHITESPACE_TEXT_NODES = 1 << 27;
        private const int HAS_DIVERSE_CHILD_ELEMENTS = 1 << 26;
        private const int HAS_REPEATED_CHILD_ELEMENTS = 1 << 25;
        private const int HAS_UNIQUE_CHILD_ELEMENTS = 1 << 24;

        /// <summary>
        /// Adds the bits found on element to the incoming properties and returns the result. Bits
        /// are only ever set, never cleared, which is what lets updateUniformityData merge several
        /// elements of one name; passing 0 gives the properties of the element alone.
        /// </summary>
        int getElementProperties(NodeInfo element, int properties)
        {
            // 1 << 30 = has attributes
            if ((properties & HAS_ATTRIBUTES) == 0 && element.attributes().size() > 0){
                properties |= HAS_ATTRIBUTES;
            }

            // The child scan is skipped once the bits already show both child elements and
            // non-white text, because the layout is then mixed whatever follows. In that case
            // whitespace and repetition bits from this element are not added.
            if ((properties & (HAS_CHILD_ELEMENTS | HAS_NON_WHITESPACE_TEXT_NODES)) != (HAS_CHILD_ELEMENTS | HAS_NON_WHITESPACE_TEXT_NODES) && element.hasChildNodes())
            {
                // name holds the fingerprint of the first child element, -1 until one is seen;
                // count counts child elements and set collects their names.
                int name = -1;
                int count = 0;
                bool hasRepeatedName = false;
                IntSet set = new IntHashSet();
                foreach (NodeInfo node in element.children())
                {
                    if (node.getNodeKind() == Type.TEXT)
                    {
                        if (Whitespace.isAllWhite(node.getUnicodeStringValue()))
                        {
                            properties |= HAS_WHITESPACE_TEXT_NODES;
                        }
                        else
                        {
                            properties |= HAS_NON_WHITESPACE_TEXT_NODES;
                        }

                    }
                    else if (node.getNodeKind() == Type.ELEMENT)
                    {
                        int fp = node.getFingerprint();
                        if (set.contains(fp))
                        {
                            hasRepeatedName = true;
                        }
                        count = count+1;
                        properties |= HAS_CHILD_ELEMENTS;
                        set.add(fp);
                        // Each later child element is compared with the first one only: a
                        // different name sets DIVERSE and the same name sets REPEATED. For
                        // children a, b, b both b's differ from a, so DIVERSE is set, REPEATED is
                        // not, and hasRepeatedName still becomes true.
                        if (name != -1)
                        {
                            if (name != fp)
                            {
                                properties |= HAS_DIVERSE_CHILD_ELEMENTS;
                            }
                            else
                            {
                                properties |= HAS_REPEATED_CHILD_ELEMENTS;
                            }
                        }
                        else
                        {
                            name = node.getFingerprint();
                        }

                    }
                }

                // When every child element has the first one's name, that name's low 20 bits go
                // into the low field; if an earlier element of the same name already stored a
                // different child name, DIVERSE is set instead. One item with children x, x stores
                // fp(x), and a later item with children y, y then marks the name diverse.
                if (name != -1 && (properties & HAS_DIVERSE_CHILD_ELEMENTS) == 0)
                {
                    if ((properties & ((1<<20)-1)) == 0)
                    {
                        properties |= name & ((1<<20)-1);
                    }
                    else if ((properties & ((1<<20)-1)) != (name & ((1<<20)-1)))
                    {
                        properties |= HAS_DIVERSE_CHILD_ELEMENTS;
                    }
                }

                // A single child element counts as diverse, so an element with exactly one child
                // is never laid out as a list by content analysis.
                if (count == 1)
                {
                    properties |= HAS_DIVERSE_CHILD_ELEMENTS;
                }
                // UNIQUE is set whenever no child element name occurs twice, which includes an
                // element with only text children.
                if (!hasRepeatedName)
                {
                    properties |= HAS_UNIQUE_CHILD_ELEMENTS;
                }

            }
            return properties;
        }

        /// <summary>
        /// Writes a value as JSON: an empty value becomes null and a single item is written bare.
        /// With forceArray true the items always go into an array, so a list-typed value with one
        /// token still gives a one-member array and an empty one gives [].
        /// </summary>
        void emitSequence(GroundedValue val, JsonConversionContext jcc, Boolean forceArray)
        {


            if (val.getLength() == 0 && !forceArray)
            {
                jcc.emitter.writeAtomicValue(null);
            }
            else if (val.getLength() == 1 && !forceArray)
            {
                emitItem(val.head(), jcc);
            }
            else
            {
                jcc.emitter.startArray(true);
                foreach (Item item in val.asIterable())
                {
                    emitItem(item, jcc);

                }
                jcc.emitter.endArray();
            }

        }

        /// <summary>
        /// Writes a single item, choosing the JSON form by its kind: atomic values directly, nodes
        /// as one-key maps tagged with "#" or "@" names, arrays and maps structurally, and function
        /// items as a description.
        /// </summary>
        void emitItem(Item item, JsonConversionContext jcc)
        {
            Hej.serialize.JSONEmitter emitter = jcc.emitter;
            if (item is AtomicValue)
            {
                if (item is NumericValue)
                {
                    // JSON has no NaN or infinity literals, so these numbers are written as the
                    // strings "NaN", "INF" and "-INF"; NaN is tested first because it is not
                    // infinite.
                    if (((NumericValue)item).isNaN())
                    {
                        emitter.writeStringValue("NaN");
                    }
                    else if (Double.IsInfinity(((NumericValue)item).getDoubleValue()))
                    {
                        emitter.writeStringValue(((NumericValue)item).getDoubleValue() < 0 ? "-INF" : "INF");
                    }
                    else
                    {
                        emitter.writeAtomicValue((AtomicValue)item);
                    }
                }
                else
                {
                    emitter.writeAtomicValue((AtomicValue)item);
                }

            }
            else if (item is NodeInfo)
            {
                int kind = ((NodeInfo)item).getNodeKind();
                switch (kind)
                {
                    // A document becomes {"#document": [...]} with its children in order;
                    // whitespace-only text children are dropped because stripSpace is true.
                    case Type.DOCUMENT:
                        {
                            emitter.startMap(true);
                            emitter.writeKey("#document");
                            // A childless document gives an empty array as the #document value.
                            emitMixedElementContent((NodeInfo)item, jcc, true);

                            emitter.endMap();
                            break;
                        }
                    // A standalone attribute becomes a one-key map: "@local" in no namespace,
                    // "@xml:local" in the XML namespace, otherwise "@" followed by its EQName.
                    case Type.ATTRIBUTE:
                        {
                            emitter.startMap(true);
                            StructuredQName qName = NodeName_1.nodeName((NodeInfo)item).getStructuredQName();
                            NamespaceUri uri = qName.getNamespaceUri();
                            String name;
                            if (uri.Equals(NamespaceUri.NULL))
                            {
                                name = "@" + qName.getLocalPart();
                            }
                            else if (uri.Equals(NamespaceUri.XML))
                            {
                                name = "@xml:" + qName.getLocalPart();
                            }
                            else
                            {
                                name = "@" + qName.getEQName();
                            }
                            emitter.writeKey(name);
                            SchemaType type = ((NodeInfo)item).getSchemaType();
                            // A list-typed attribute is forced into an array even when it holds
                            // one token.
                            emitSequence(item.atomize(), jcc, ((SimpleType)type).isListType());

                            emitter.endMap();
                            break;
                        }
                    case Type.COMMENT:
                        {
                            emitter.startMap(true);
                            emitter.writeKey("#comment");
                            emitter.writeStringValue(item.getStringValue());
                            emitter.endMap();
                            break;
                        }
                    case Type.PROCESSING_INSTRUCTION:
                        {
                            emitter.startMap(true);
                            emitter.writeKey("#processing-instruction");
                            emitter.startMap(true);
                            emitter.writeKey("#name");
                            emitter.writeStringValue(((NodeInfo)item).getDisplayName());
                            emitter.writeKey("#data");
                            emitter.writeStringValue(item.getStringValue());
                            emitter.endMap();
                            emitter.endMap();
                            break;
                        }
                    case Type.TEXT:
                        {
                            emitter.startMap(true);
                            emitter.writeKey("#text");
                            emitter.writeStringValue(item.getStringValue());
                            emitter.endMap();
                            break;
                        }
                    case Type.ELEMENT:
                        {
                            emitElement((NodeInfo)item, jcc);
                            break;
                        }
                    case Type.NAMESPACE:
                        {
                            emitter.startMap(true);
                            emitter.writeKey("#namespace");
                            emitter.startMap(true);
                            emitter.writeKey("#prefix");
                            emitter.writeStringValue(((NodeInfo)item).getDisplayName());
                            emitter.writeKey("#uri");
                            emitter.writeStringValue(item.getStringValue());
                            emitter.endMap();
                            emitter.endMap();
                            break;
                        }
                    default:
                        throw new Ejava.lang.IllegalStateException();
                }
            }
            else if (item is ArrayItem)
            {
                // Each array member is written with emitSequence, so an empty member becomes null
                // and a member of several items becomes a nested array.
                emitter.startArray(true);
                foreach (GroundedValue member in ((ArrayItem)item).members())
                {
                    emitSequence(member, jcc, false);
                }
                emitter.endArray();
            }
            else if (item is MapItem)
            {
                emitter.startMap(true);
                foreach (KeyValuePair kv in ((MapItem)item).keyValuePairs())
                {
                    // Keys are written as the string value of each map key.
                    emitter.writeKey(kv.key.getStringValue());
                    emitSequence(kv.value, jcc, false);
                }
                emitter.endMap();
            }
            else if (item is FunctionItem)
            {
                // A function item becomes {"#function": {"#name": ..., "#arity": ...}}; #name is
                // left out for anonymous functions, and the arity is written as a string such as
                // "2".
                emitter.startMap(true);
                emitter.writeKey("#function");
                emitter.startMap(true);
                StructuredQName name = ((FunctionItem)item).getFunctionName();
                if (name != null && !name.hasURI(NamespaceUri.ANONYMOUS))
                {
                    emitter.writeKey("#name");
                    emitter.writeStringValue(name.getEQName());

                }
                emitter.writeKey("#arity");
                emitter.writeStringValue((((FunctionItem)item).getArity() + ""));
                emitter.endMap();
                emitter.endMap();

            }
        }

        /// <summary>
        /// Writes an element as a one-key map whose key is its name and whose value is its content.
        /// Only elements written through this method are pushed on elementNameStack; children that
        /// list and record layouts write straight through emitElementContent are not, so their
        /// descendants compare namespaces with the nearest element that went through here.
        /// </summary>
        void emitElement(NodeInfo element, JsonConversionContext jcc)
        {

            StructuredQName name = Ejava.util.Objects.requireNonNull<QNameValue>(Hej.functions.NodeName_1.nodeName(element)).getStructuredQName();
            String key;
            // The key is the bare local name when the element shares the namespace of the
            // enclosing named element, else Q{uri}local. For a top-level a in namespace u with
            // child b in u, the keys are "Q{u}a" and "b".
            if (name.hasURI(jcc.elementNameStack.Peek().getNamespaceUri()))
            {
                key = name.getLocalPart();
            }
            else
            {
                key = name.getEQName();
            }
            // Pushed before the content is written so child elements compare with this one, and
            // popped after endMap to restore the parent.
            jcc.elementNameStack.Push(name);

            jcc.emitter.startMap(true);
            jcc.emitter.writeKey(key);
            emitElementContent(element, jcc);
            jcc.emitter.endMap();
            jcc.elementNameStack.Pop();
        }

        /// <summary>
        /// Writes only the value part of an element, after the caller has written its key or while
        /// inside an array. The layout comes from the first source that applies: the layouts option
        /// for this name, then the schema type's preferred layout for a typed element, then content
        /// analysis for untyped or anyType elements.
        /// </summary>
        void emitElementContent(NodeInfo element, JsonConversionContext jcc)
        {

            // A caller-supplied layout overrides the schema and content analysis. An unrecognized
            // layout string is taken as mixed, which loses nothing.
            String layout = jcc.layoutMap.get(element.getFingerprint());
            if (layout != null)
            {

                switch (layout)
                {
                    case "empty":
                        {

                            emitEmptyElementContent(element, jcc);
                            break;
                        }
                    case "empty-plus":
                        {

                            emitEmptyPlusElementContent(element, jcc);
                            break;
                        }
                    case "simple":
                        {

                            emitSimpleElementContent(element, jcc);
                            break;
                        }
                    case "simple-plus":
                        {

                            emitSimplePlusElementContent(element, jcc);
                            break;
                        }
                    case "list":
                        {

                            // A "list" layout from the option is used only when isSuitableAsList
                            // confirms it; otherwise the element falls back to mixed.
                            if (isSuitableAsList(element))
                            {
                                emitListElementContent(element, jcc);
                            }
                            else
                            {
                                emitMixedElementContent(element, jcc, false);
                            }
                            break;
                        }
                    case "list-plus":
                        {

                            if (isSuitableAsList(element))
                            {

                                // -1 tells emitListPlusElementContent to take the child name from
                                // the first child element.
                                emitListPlusElementContent(element, jcc, -1);
                            }
                            else
                            {
                                emitMixedElementContent(element, jcc, false);
                            }
                            break;
                        }
                    case "record":
                        {

                            emitRecordElementContent(element, jcc);
                            break;
                        }
                    // A "sequence" requested through the option keeps whitespace-only text, unlike
                    // the schema path, which calls emitSequenceElementContent and drops it.
                    case "sequence":
                        {

                            emitMixedElementContent(element, jcc, false);
                            break;
                        }
                    case "mixed":
                    default:
                        {

                            emitMixedElementContent(element, jcc, false);
                            break;
                        }
                }
            }
            else
            {
                // Only elements with a real type annotation take the schema path; untyped and
                // anyType elements go to content analysis.
                SchemaType type = element.getSchemaType();
                if (type != AnyType.getInstance() && type != Untyped.getInstance())
                {
                    if (type is SimpleType)
                    {
                        emitSimpleElementContent(element, jcc);
                    }

                    else
                    {
                        // The preferred layout may carry a detail after a slash: "list-plus/123"
                        // splits into layout "list-plus" and detail "123", which is parsed as the
                        // child-name fingerprint. A slash at position 0 is not split.
                        layout = ((ComplexType)type).getPreferredJsonLayout();
                        String detail = "";
                        int slash = layout.IndexOf("/");
                        if (slash > 0)
                        {
                            detail = layout.Substring(slash + 1);
                            layout = layout.Substring(0, slash);
                        }

                        // Unlike the option path, a layout string not listed here throws.
                        switch (layout)
                        {
                            case "simple-plus":
                                {

                                    emitSimplePlusElementContent(element, jcc);
                                    break;
                                }
                            case "empty":
                                {

                                    emitEmptyElementContent(element, jcc);
                                    break;
                                }
                            case "empty-plus":
                                {

                                    emitEmptyPlusElementContent(element, jcc);
                                    break;
                                }
                            case "list":
                                {

                                    emitListElementContent(element, jcc);
                                    break;
                                }
                            case "list-plus":
                                {

                                    emitListPlusElementContent(element, jcc, Impl.Helpers.Utils.ParseInt(detail));
                                    break;
                                }
                            case "record":
                                {

                                    emitRecordElementContent(element, jcc);
                                    break;
                                }
                            case "sequence":
                                {

                                    emitSequenceElementContent(element, jcc);
                                    break;
                                }
                            case "mixed":
                                {

                                    emitMixedElementContent(element, jcc, false);
                                    break;
                                }
                            default:
                                throw new Ejava.lang.IllegalStateException();
                        }
                    }
                }
                else
                {
                    // With uniform on, all elements of a name share the merged properties gathered
                    // up front and so get the same layout; otherwise each element is judged on its
                    // own content.
                    int properties;
                    if (jcc.uniformityData != null)
                    {
                        properties = jcc.uniformityData.get(element.getFingerprint());
                    }
                    else
                    {
                        properties = getElementProperties(element, 0);
                    }

                    // No text and no children gives empty, whitespace-only text gives simple,
                    // repeated same-named children give list, unique names give record, and
                    // anything else sequence; non-white text gives simple or mixed. The empty,
                    // simple and list forms switch to their plus form when attributes are present.
                    if ((properties & HAS_NON_WHITESPACE_TEXT_NODES) == 0)
                    {
                        if ((properties & HAS_CHILD_ELEMENTS) == 0)
                        {
                            if ((properties & HAS_WHITESPACE_TEXT_NODES) == 0)
                            {
                                if ((properties & HAS_ATTRIBUTES) == 0)
                                {
                                    emitEmptyElementContent(element, jcc);
                                }
                                else
                                {
                                    emitEmptyPlusElementContent(element, jcc);
                                }

                            }
                            else
                            {
                                if ((properties & HAS_ATTRIBUTES) == 0)
                                {
                                    emitSimpleElementContent(element, jcc);
                                }
                                else
                                {
                                    emitSimplePlusElementContent(element, jcc);
                                }

                            }

                        }
                        else if ((properties & HAS_WHITESPACE_TEXT_NODES) != 0 && (properties & HAS_CHILD_ELEMENTS) == 0)
                        {
                            if ((properties & HAS_ATTRIBUTES) == 0)
                            {
                                emitSimpleElementContent(element, jcc);
                            }
                            else
                            {
                                emitSimplePlusElementContent(element, jcc);
                            }

                        }
                        else if ((properties & HAS_DIVERSE_CHILD_ELEMENTS) == 0 && (properties & HAS_REPEATED_CHILD_ELEMENTS) != 0)
                        {
                            if ((properties & HAS_ATTRIBUTES) == 0)
                            {
                                emitListElementContent(element, jcc);
                            }
                            else
                            {

                                // The low 20 bits pass the shared child name fingerprint so
                                // list-plus can name its array.
                                emitListPlusElementContent(element, jcc, properties & ((1<<20)-1));
                            }

                        }
                        else if ((properties & HAS_UNIQUE_CHILD_ELEMENTS) != 0)
                        {
                            emitRecordElementContent(element, jcc);
                        }
                        else
                        {
                            emitSequenceElementContent(element, jcc);
                        }

                    }
                    else
                    {
                        if ((properties & HAS_CHILD_ELEMENTS) == 0)
                        {
                            if ((properties & HAS_ATTRIBUTES) == 0)
                            {
                                emitSimpleElementContent(element, jcc);
                            }
                            else
                            {
                                emitSimplePlusElementContent(element, jcc);
                            }

                        }
                        else
                        {
                            emitMixedElementContent(element, jcc, false);
                        }

                    }

                }

            }

        }

        /// <summary>
        /// Judges the element on its own, ignoring uniformity data: it must have at least two child
        /// elements, all of one name, and no non-white text.
        /// </summary>
        Boolean isSuitableAsList(NodeInfo element)
        {
            int properties = getElementProperties(element, 0);
            return (properties & HAS_DIVERSE_CHILD_ELEMENTS) == 0 && (properties & HAS_CHILD_ELEMENTS) != 0 &&
                (properties & HAS_NON_WHITESPACE_TEXT_NODES) == 0 && ((properties & ((1<<20)-1)) != 0);
        }

        /// <summary>
        /// An empty element becomes the empty string "".
        /// </summary>
        void emitEmptyElementContent(NodeInfo element, JsonConversionContext jcc)
        {
            jcc.emitter.writeStringValue("");
        }

        void emitEmptyPlusElementContent(NodeInfo element, JsonConversionContext jcc)
        {
            jcc.emitter.startMap(false);
            emitAttributes(element, jcc, false);
            jcc.emitter.endMap();
        }

        /// <summary>
        /// Writes the atomized value; a list-typed simple type forces an array even for one token.
        /// </summary>
        void emitSimpleElementContent(NodeInfo element, JsonConversionContext jcc)
        {
            SchemaType type = element.getSchemaType();
            Boolean listItem = type is SimpleType && ((SimpleType)type).isListType();
            emitSequence(element.atomize(), jcc, listItem);
        }

        void emitSimplePlusElementContent(NodeInfo element, JsonConversionContext jcc)
        {
            jcc.emitter.startMap(false);
            emitAttributes(element, jcc, false);
            jcc.emitter.writeKey("#content");
            SchemaType type = element.getSchemaType();
            Boolean listItem = type is SimpleType && ((SimpleType)type).isListType();
            emitSequence(element.atomize(), jcc, listItem);
            jcc.emitter.endMap();
        }

        /// <summary>
        /// Writes each child element's content into an array without the child names; text,
        /// comments and processing instructions are dropped.
        /// </summary>
        void emitListElementContent(NodeInfo element, JsonConversionContext jcc)
        {
            jcc.emitter.startArray(false);
            foreach (NodeInfo child in element.children(Hej.pattern.NodeKindTest.ELEMENT))
            {
                emitElementContent(child, jcc);
            }

            jcc.emitter.endArray();
        }

        void emitListPlusElementContent(NodeInfo element, JsonConversionContext jcc, int childFingerprint)
        {
            String childName;
            if (childFingerprint == -1)
            {

                // On the option path isSuitableAsList has already checked that a child element
                // exists, so next() finds one.
                NodeInfo first = (NodeInfo)element.iterateAxis(AxisInfo.CHILD, Hej.pattern.NodeKindTest.ELEMENT).next();
                if (first.getNamespaceUri().Equals(element.getNamespaceUri()))
                {
                    childName = first.getLocalPart();
                }
                else
                {
                    childName = "Q{" + first.getNamespaceUri() + "}" + first.getLocalPart();
                }

            }
            else
            {
                // The fingerprint comes from the schema detail or from the low 20 bits of the
                // properties and is resolved through the name pool.
                StructuredQName childNameStruct = jcc.config.getNamePool().getStructuredQName(childFingerprint);
                if (childNameStruct.getNamespaceUri().Equals(element.getNamespaceUri()))
                {
                    childName = childNameStruct.getLocalPart();
                }
                else
                {
                    childName = childNameStruct.getEQName();
                }

            }

            Hej.serialize.JSONEmitter emitter = jcc.emitter;
            emitter.startMap(false);
            emitAttributes(element, jcc, false);
            emitter.writeKey(childName);
            emitter.startArray(false);
            foreach (NodeInfo child in element.children())
            {
                if (child.getNodeKind() == Type.ELEMENT)
                {
                    emitElementContent(child, jcc);
                }
            }

            emitter.endArray();
            emitter.endMap();
        }

        /// <summary>
        /// Writes attributes and then one key per child element in document order; non-element
        /// children are dropped. A nilled element gives "#content": null instead of children.
        /// </summary>
        void emitRecordElementContent(NodeInfo element, JsonConversionContext jcc)
        {
            Hej.serialize.JSONEmitter emitter = jcc.emitter;
            emitter.startMap(false);
            emitAttributes(element, jcc, false);
            if (element.isNilled())
            {
                emitter.writeKey("#content");
                emitter.writeAtomicValue(null);
            }
            else
            {
                // First pass counts how many child elements have each name, so the second pass
                // knows which names need numbering.
                Boolean duplicates = false;
                IntToIntHashMap names = new IntToIntHashMap();
                foreach (NodeInfo child in element.children())
                {
                    if (child.getNodeKind() == Type.ELEMENT)
                    {
                        int fp = child.getFingerprint();
                        if (names.contains(fp))
                        {
                            duplicates = true;
                            names.put(fp, names.get(fp) + 1);
                        }
                        else
                        {
                            names.put(fp, 1);
                        }

                    }
                }

                IntToIntHashMap count = null;
                if (duplicates)
                {
                    count = new IntToIntHashMap();
                }

                foreach (NodeInfo child in element.children())
                {
                    if (child.getNodeKind() == Type.ELEMENT)
                    {
                        String key;
                        key = (child.getNamespaceUri().Equals(element.getNamespaceUri()))
                                ? child.getLocalPart()
                                : "Q{" + child.getNamespaceUri() + "}" + child.getLocalPart();
                        // Repeated names get a running index: children a, b, a give keys "a[1]",
                        // "b", "a[2]", while a name that appears once keeps its plain key.
                        if (duplicates)
                        {
                            int fp = child.getFingerprint();
                            if (names.get(fp) > 1)
                            {
                                int n = count.contains(fp) ? count.get(fp) + 1 : 1;
                                count.put(fp, n);
                                key = key + "[" + n + "]";
                            }
                        }
                        emitter.writeKey(key);
                        emitElementContent(child, jcc);
                    }
                }
            }

            emitter.endMap();
        }

        /// <summary>
        /// Same as mixed, but whitespace-only text nodes are dropped.
        /// </summary>
        void emitSequenceElementContent(NodeInfo element, JsonConversionContext jcc)
        {
            emitMixedElementContent(element, jcc, true);
        }

        void emitMixedElementContent(NodeInfo element, JsonConversionContext jcc, Boolean stripSpace)
        {
            Hej.serialize.JSONEmitter emitter = jcc.emitter;
            emitter.startArray(false);
            emitAttributes(element, jcc, true);
            if (element.isNilled())
            {
                emitter.writeAtomicValue(null);
            }
            else
            {
                foreach (NodeInfo child in element.children())
                {
                    switch (child.getNodeKind())
                    {
                        case Type.TEXT:
                            {
                                // With stripSpace true only whitespace-only text is skipped; text
                                // with any other character is written unchanged, spaces included.
                                if (!stripSpace || !Whitespace.isAllWhite(child.getUnicodeStringValue()))
                                {
                                    emitter.writeStringValue(child.getStringValue());
                                }

                                break;
                            }
                        case Type.COMMENT:
                            {
                                emitter.startMap(true);
                                emitter.writeKey("#comment");
                                emitter.writeStringValue(child.getStringValue());
                                emitter.endMap();
                                break;
                            }
                        case Type.PROCESSING_INSTRUCTION:
                            {
                                emitter.startMap(true);
                                emitter.writeKey("#processing-instruction");
                                emitter.startMap(true);
                                emitter.writeKey("#name");
                                emitter.writeStringValue(child.getDisplayName());
                                emitter.writeKey("#data");
                                emitter.writeStringValue(child.getStringValue());
                                emitter.endMap();
                                emitter.endMap();
                                break;
                            }
                        case Type.ELEMENT:
                            {
                                emitElement(child, jcc);
                                break;
                            }
                        default:
                            throw new Ejava.lang.IllegalStateException();
                    }
                }
            }

            emitter.endArray();
        }

        /// <summary>
        /// Writes the element's attributes as "@" keys with their atomized values. With individual
        /// true each attribute is wrapped in its own map for use inside an array; with false the
        /// pairs go into the map the caller already opened.
        /// </summary>
        void emitAttributes(NodeInfo element, JsonConversionContext jcc, Boolean individual)
        {
            AxisIterator it = element.iterateAxis(AxisInfo.ATTRIBUTE);
            NodeInfo att;
            while ((att = (NodeInfo)it.next()) != null)
            {
                NamespaceUri uri = att.getNamespaceUri();
                // Attributes in the XML Schema instance namespace, such as xsi:type or xsi:nil,
                // are never written.
                if (uri.Equals(NamespaceUri.SCHEMA_INSTANCE))
                {
                    continue;
                }

                if (individual)
                {
                    jcc.emitter.startMap(true);
                }

                String key;
                if (uri.Equals(NamespaceUri.NULL))
                {
                    key = "@" + att.getLocalPart();
                }
                else if (uri.Equals(NamespaceUri.XML))
                {
                    key = "@xml:" + att.getLocalPart();
                }
                else
                {
                    key = "@Q{" + att.getNamespaceUri() + "}" + att.getLocalPart();
                }

                jcc.emitter.writeKey(key);
                AtomicSequence value = att.atomize();
                // A list-typed attribute becomes an array even when it holds one token.
                Boolean listItem = ((SimpleType)att.getSchemaType()).isListType();
                emitSequence(value, jcc, listItem);
                if (individual)
                {
                    jcc.emitter.endMap();
                }

            }

        }
    }

}
