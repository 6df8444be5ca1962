// Stand-in for the engine's type system (Saxon.Hej.type, Saxon.Hej.pattern): named item types
// that the function sets declare their signatures with. The stand-in checks no types.
using System;
using Saxon.Hej.om;
using Saxon.Hej.value;

namespace Saxon.Hej.type
{
    /// <summary>
    /// Types here carry a name, a genre and a cardinality and nothing else. There are no subtype
    /// relations and no validation, so any value passes, whereas Saxon checks values against these
    /// types and uses them in static type checking.
    /// </summary>
    public abstract class ItemType
    {
        public SequenceType one() => new SequenceType(this, Saxon.Hej.expr.StaticProperty.EXACTLY_ONE);
        public SequenceType zeroOrMore() => new SequenceType(this, Saxon.Hej.expr.StaticProperty.ALLOWS_ZERO_OR_MORE);
        public virtual Genre getGenre() => Genre.ANY;
    }

    public interface PlainType { }

    public interface SchemaType
    {
        string getName();
        StructuredQName getStructuredQName() => new StructuredQName("xs", NamespaceUri.SCHEMA, getName());
        int getFingerprint() => -1;
        bool isSimpleType() => this is SimpleType;
    }

    public interface SimpleType : SchemaType
    {
        bool isListType();
        /// <summary>
        /// Every simple type here reports false, xs:QName included, whereas Saxon treats xs:QName,
        /// xs:NOTATION and the types derived from them as namespace-sensitive.
        /// </summary>
        bool isNamespaceSensitive() => false;
        /// <summary>Why the text is not valid for this type, or null; the stand-in checks nothing.</summary>
        ValidationFailure validateContent(Saxon.Hej.str.UnicodeString value, object resolver, Saxon.Hej.lib.ConversionRules rules) => null;
    }

    public interface ComplexType : SchemaType
    {
        string getPreferredJsonLayout();
    }

    public abstract class AtomicType : ItemType, SimpleType, PlainType
    {
        public abstract string getName();
        public bool isListType() => false;
        public StructuredQName getStructuredQName() => new StructuredQName("xs", NamespaceUri.SCHEMA, getName());
        /// <summary>
        /// Each type gives -1 here, whereas Saxon gives every built-in type a fixed fingerprint.
        /// </summary>
        public int getFingerprint() => -1;
    }

    public class BuiltInAtomicType : AtomicType
    {
        private readonly string name;
        private readonly bool ordered;
        private BuiltInAtomicType(string name, bool ordered = true) { this.name = name; this.ordered = ordered; }
        public override string getName() => name;
        public bool isOrdered(bool optimistic) => ordered;
        public override Genre getGenre() => Genre.ATOMIC;
        public override string ToString() => "xs:" + name;

        public static readonly BuiltInAtomicType ANY_ATOMIC = new BuiltInAtomicType("anyAtomicType");
        public static readonly BuiltInAtomicType STRING = new BuiltInAtomicType("string");
        public static readonly BuiltInAtomicType NCNAME = new BuiltInAtomicType("NCName");
        public static readonly BuiltInAtomicType BOOLEAN = new BuiltInAtomicType("boolean");
        public static readonly BuiltInAtomicType DECIMAL = new BuiltInAtomicType("decimal");
        public static readonly BuiltInAtomicType INTEGER = new BuiltInAtomicType("integer");
        public static readonly BuiltInAtomicType NON_NEGATIVE_INTEGER = new BuiltInAtomicType("nonNegativeInteger");
        public static readonly BuiltInAtomicType UNSIGNED_BYTE = new BuiltInAtomicType("unsignedByte");
        public static readonly BuiltInAtomicType DOUBLE = new BuiltInAtomicType("double");
        public static readonly BuiltInAtomicType FLOAT = new BuiltInAtomicType("float");
        public static readonly BuiltInAtomicType QNAME = new BuiltInAtomicType("QName", false);
        public static readonly BuiltInAtomicType ANY_URI = new BuiltInAtomicType("anyURI");
        public static readonly BuiltInAtomicType UNTYPED_ATOMIC = new BuiltInAtomicType("untypedAtomic");
        public static readonly BuiltInAtomicType BASE64_BINARY = new BuiltInAtomicType("base64Binary");
        public static readonly BuiltInAtomicType HEX_BINARY = new BuiltInAtomicType("hexBinary");
        public static readonly BuiltInAtomicType DATE_TIME = new BuiltInAtomicType("dateTime");
        public static readonly BuiltInAtomicType DATE_TIME_STAMP = new BuiltInAtomicType("dateTimeStamp");
        public static readonly BuiltInAtomicType DAY_TIME_DURATION = new BuiltInAtomicType("dayTimeDuration");
    }

    public class AnyItemType : ItemType
    {
        private static readonly AnyItemType THE_INSTANCE = new AnyItemType();
        public static AnyItemType getInstance() => THE_INSTANCE;
    }

    public class NumericType : ItemType
    {
        private static readonly NumericType THE_INSTANCE = new NumericType();
        public static NumericType getInstance() => THE_INSTANCE;
    }

    public class AnyFunctionType : FunctionItemType
    {
        private static readonly AnyFunctionType THE_INSTANCE = new AnyFunctionType();
        public static AnyFunctionType getInstance() => THE_INSTANCE;
    }

    public abstract class FunctionItemType : ItemType
    {
        public override Genre getGenre() => Genre.FUNCTION;
    }

    public class SpecificFunctionType : FunctionItemType
    {
        private readonly SequenceType[] argumentTypes;
        private readonly SequenceType resultType;
        public static readonly SpecificFunctionType COMPONENT_FUNCTION_TYPE = new SpecificFunctionType(new SequenceType[0], SequenceType.ANY_SEQUENCE);
        public SpecificFunctionType(SequenceType[] argumentTypes, SequenceType resultType)
        {
            this.argumentTypes = argumentTypes;
            this.resultType = resultType;
        }
    }

    public class AnyType : ComplexType
    {
        private static readonly AnyType THE_INSTANCE = new AnyType();
        public static AnyType getInstance() => THE_INSTANCE;
        public string getName() => "anyType";
        public string getPreferredJsonLayout() => "mixed";
    }

    public class Untyped : ComplexType
    {
        private static readonly Untyped THE_INSTANCE = new Untyped();
        public static Untyped getInstance() => THE_INSTANCE;
        public string getName() => "untyped";
        public string getPreferredJsonLayout() => "mixed";
    }

    public class BuiltInListType : SimpleType
    {
        /// <summary>
        /// Every instance is named anySimpleType here, whereas Saxon's built-in list types are
        /// named types such as xs:IDREFS, xs:NMTOKENS and xs:ENTITIES.
        /// </summary>
        public string getName() => "anySimpleType";
        public bool isListType() => true;
    }

    /// <summary>Node kinds and the generic item types.</summary>
    public static class Type
    {
        public const short ELEMENT = 1, ATTRIBUTE = 2, TEXT = 3, WHITESPACE_TEXT = 4, PROCESSING_INSTRUCTION = 7,
            COMMENT = 8, DOCUMENT = 9, NAMESPACE = 13;
        public static readonly ItemType ITEM_TYPE = AnyItemType.getInstance();
        public static readonly ItemType NODE_TYPE = Saxon.Hej.pattern.AnyNodeTest.getInstance();
    }

    public class SchemaException : Saxon.Hej.trans.XPathException
    {
        public SchemaException(string message) : base(message) { }
        public SchemaException(Saxon.Hej.trans.XPathException cause) : base(cause.Message, cause) { }
        public Exception getException() => InnerException;
    }
}

namespace Saxon.Hej.pattern
{
    using Saxon.Hej.type;

    public abstract class NodeTest : ItemType
    {
        public abstract bool matches(NodeInfo node);
        public override Genre getGenre() => Genre.NODE;
    }

    public class NodeKindTest : NodeTest
    {
        private readonly int kind;
        private NodeKindTest(int kind) { this.kind = kind; }
        public int getNodeKind() => kind;
        public override bool matches(NodeInfo node) => node.getNodeKind() == kind;
        public static readonly NodeKindTest ELEMENT = new NodeKindTest(Type.ELEMENT);
        public static readonly NodeKindTest ATTRIBUTE = new NodeKindTest(Type.ATTRIBUTE);
        public static readonly NodeKindTest TEXT = new NodeKindTest(Type.TEXT);
        public static readonly NodeKindTest COMMENT = new NodeKindTest(Type.COMMENT);
        public static readonly NodeKindTest PROCESSING_INSTRUCTION = new NodeKindTest(Type.PROCESSING_INSTRUCTION);
        public static readonly NodeKindTest DOCUMENT = new NodeKindTest(Type.DOCUMENT);
        public static readonly NodeKindTest NAMESPACE = new NodeKindTest(Type.NAMESPACE);
    }

    public class AnyNodeTest : NodeTest
    {
        private static readonly AnyNodeTest THE_INSTANCE = new AnyNodeTest();
        public static AnyNodeTest getInstance() => THE_INSTANCE;
        public override bool matches(NodeInfo node) => true;
    }
}

namespace Saxon.Hej.value
{
    using Saxon.Hej.expr;
    using Saxon.Hej.type;

    public class SequenceType
    {
        private readonly ItemType primaryType;
        private readonly int cardinality;
        public SequenceType(ItemType primaryType, int cardinality) { this.primaryType = primaryType; this.cardinality = cardinality; }
        public static SequenceType one(ItemType t) => new SequenceType(t, StaticProperty.EXACTLY_ONE);
        public static SequenceType makeSequenceType(ItemType t, int cardinality) => new SequenceType(t, cardinality);

        public static readonly SequenceType ANY_SEQUENCE = new SequenceType(AnyItemType.getInstance(), StaticProperty.ALLOWS_ZERO_OR_MORE);
        public static readonly SequenceType SINGLE_ITEM = new SequenceType(AnyItemType.getInstance(), StaticProperty.EXACTLY_ONE);
        public static readonly SequenceType OPTIONAL_ITEM = new SequenceType(AnyItemType.getInstance(), StaticProperty.ALLOWS_ZERO_OR_ONE);
        public static readonly SequenceType SINGLE_BOOLEAN = new SequenceType(BuiltInAtomicType.BOOLEAN, StaticProperty.EXACTLY_ONE);
        public static readonly SequenceType SINGLE_STRING = new SequenceType(BuiltInAtomicType.STRING, StaticProperty.EXACTLY_ONE);
        public static readonly SequenceType OPTIONAL_STRING = new SequenceType(BuiltInAtomicType.STRING, StaticProperty.ALLOWS_ZERO_OR_ONE);
        public static readonly SequenceType STRING_SEQUENCE = new SequenceType(BuiltInAtomicType.STRING, StaticProperty.ALLOWS_ZERO_OR_MORE);
        public static readonly SequenceType OPTIONAL_INTEGER = new SequenceType(BuiltInAtomicType.INTEGER, StaticProperty.ALLOWS_ZERO_OR_ONE);
        public static readonly SequenceType OPTIONAL_ATOMIC = new SequenceType(BuiltInAtomicType.ANY_ATOMIC, StaticProperty.ALLOWS_ZERO_OR_ONE);
        public static readonly SequenceType ATOMIC_SEQUENCE = new SequenceType(BuiltInAtomicType.ANY_ATOMIC, StaticProperty.ALLOWS_ZERO_OR_MORE);
        public static readonly SequenceType SINGLE_NODE = new SequenceType(Saxon.Hej.pattern.AnyNodeTest.getInstance(), StaticProperty.EXACTLY_ONE);
        public static readonly SequenceType NODE_SEQUENCE = new SequenceType(Saxon.Hej.pattern.AnyNodeTest.getInstance(), StaticProperty.ALLOWS_ZERO_OR_MORE);
        public static readonly SequenceType FUNCTION_ITEM_SEQUENCE = new SequenceType(AnyFunctionType.getInstance(), StaticProperty.ALLOWS_ZERO_OR_MORE);
    }
}
