/*
 * Splits a string into a lazily built sequence of one-character strings, one per code point, by
 * mapping each integer code point from iterateCharacters back to a string.
 */
using Saxon.Hej.expr;
using Saxon.Hej.functions;
using Saxon.Hej.om;
using Saxon.Hej.value;

namespace Saxon.Eej.functions.extfn
{
    /// <summary>
    /// Implement saxon:characters()
    /// </summary>
    public class CharactersFn : SystemFunction
    {

        public override Sequence call(XPathContext context, Sequence[] arguments)
        {
            StringValue s = (StringValue)arguments[0].head();
            // An empty argument gives null from head(), so the result is an empty sequence.
            if (s == null)
            {
                return EmptySequence.getInstance();
            }
            else
            {
                return new LazySequence(
                        new ItemMappingIterator(s.iterateCharacters(),
                                      ItemMapper.of((Item cp) => {
                                                                     // Each code point is cast from its IntegerValue and
                                                                     // wrapped as a single character, so "ab" yields "a"
                                                                     // then "b".
                                                                     return new StringValue(new Hej.str.UnicodeChar((int)((IntegerValue)cp).longValue()));
                                                                 })));
            }
        }
    }
}
