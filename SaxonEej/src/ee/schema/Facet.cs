using Saxon.Hej.om;
using Saxon.Hej.str;
using Saxon.Hej.type;
using Saxon.Hej.value;

namespace Saxon.Eej.ee.schema {
    /// <summary>
    /// A facet of a user-defined simple type. By default a facet constrains the value space, is not
    /// fixed, has no value of its own, accepts every atomic value and checks nothing against the
    /// base type's facets.
    /// </summary>
    public abstract class Facet {
        public virtual bool isConstraining() => true;
        public abstract string getName();
        public virtual UnicodeString getValue() => null;
        public bool isFixed() => false;
        public virtual void checkFacetRestriction(UserSimpleType type, SimpleType @base, SchemaCompiler compiler) { }
        public virtual bool testAtomicValue(AtomicValue value) => true;
        public abstract void serializeFacet(SchemaModelSerializer serializer);
        public abstract FunctionItem getFacetAsFunctionItem();
    }
}
