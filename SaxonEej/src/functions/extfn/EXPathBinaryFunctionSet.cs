using Saxon.Eej.ext.expath;
using Saxon.Eej.value;
using Saxon.Hej.expr;
using Saxon.Hej.functions;
using Saxon.Hej.functions.registry;
using Saxon.Hej.om;
using Saxon.Hej.pattern;
using Saxon.Hej.resource;
using Saxon.Hej.trans;
using Saxon.Hej.tree.iter;
using Saxon.Hej.type;
using Saxon.Hej.value;
using Saxon.Impl.Helpers;
using Saxon.Ejava.lang;
using Saxon.Ejava.util.function;
using Saxon.Ejava.util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text;
using Array = System.Array;

namespace Saxon.Eej.functions.extfn
{


    /// <summary>
    /// The EXPATH binary function set, no error code prefixing.
    /// Changed namepace URIs get the standard namespace prefix, eg. bin
    /// Error codes are returned with the default prefix of err as the namespace has not changed
    /// Modified to be a set of System Functions, rather than extension functions.
    /// </summary>
    public class EXPathBinaryFunctionSet : BuiltInFunctionSet
    {
        /// <summary>
        /// There is one shared instance; registration happens in the private constructor.
        /// </summary>
        private static readonly EXPathBinaryFunctionSet THE_INSTANCE = new EXPathBinaryFunctionSet();
        public static EXPathBinaryFunctionSet getInstance()
        {
            return THE_INSTANCE;
        }

        public const double VERSION = 1.0;

        /**
         * The namespace for this function module is http://expath.org/ns/binary
         */
        public static readonly NamespaceUri NAMESPACE = NamespaceUri.EXPATH_BINARY;

        /**
         * The standard namespace prefix for this function module is bin
         */
        public const string PREFIX = "bin";

        /**
         * The namespace for the errors is the namespace of this function module
         */
        public static readonly NamespaceUri ERROR_NAMESPACE = NAMESPACE;

        /**
         * The standard namespace prefix for this functions errors is bin
         */
        public const string ERROR_PREFIX = "bin";
        private const string defaultEndianness = "BE";

        /**
         * Error codes
         */
        private const string ERROR_DIFFERENT_LENGTH_ARGUMENTS = "differing-length-arguments";
        /// <summary>
        /// Before-start and after-end share one error code; only the message tells them apart.
        /// </summary>
        private const string ERROR_INDEX_BEFORE_START = "index-out-of-range";
        private const string ERROR_INDEX_AFTER_END = "index-out-of-range";
        private const string ERROR_NEGATIVE_SIZE = "negative-size";
        private const string ERROR_EMPTY_SEARCH_ITEM = "empty-search-item";
        private const string ERROR_OCTET_RANGE = "octet-out-of-range";
        private const string ERROR_NON_NUMERIC_CHAR = "non-numeric-character";
        private const string ERROR_UNKNOWN_ENCODING = "unknown-encoding";
        private const string ERROR_CONVERSION = "conversion-error";
        private const string ERROR_SIGNIFICANCE_ORDER = "unknown-significance-order";

        /// <summary>
        /// Quiet NaN values
        /// </summary>
        private const long QUIET_DOUBLE_NAN = unchecked((long)0x7ff8000000000000L);
        private const int QUIET_SINGLE_NAN = unchecked((int)0x7fc00000);

        private EXPathBinaryFunctionSet()
        {
            init();
        }

        private void init()
        {
            // Empty-sequence defaults on the binary arguments let a call with an absent operand
            // reach the function, which then returns empty.
            register("and", 2, (Entry e) => e.populate(() => new BinaryAnd(), BuiltInAtomicType.BASE64_BINARY, OPT, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance())
                .arg(1, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance()));
            register("bin", 1, (Entry e) => e.populate(() => new BinaryBin(), BuiltInAtomicType.BASE64_BINARY, OPT, 0)
                .arg(0, BuiltInAtomicType.STRING, OPT, EmptySequence.getInstance()));
            register("decode-string", 1, (Entry e) => e.populate(() => new BinaryDecodeString(), BuiltInAtomicType.STRING, OPT, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance())
                );
            register("decode-string", 2, (Entry e) => e.populate(() => new BinaryDecodeString(), BuiltInAtomicType.STRING, OPT, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance())
                .arg(1, BuiltInAtomicType.STRING, ONE, null)
                );
            register("decode-string", 3, (Entry e) => e.populate(() => new BinaryDecodeString(), BuiltInAtomicType.STRING, OPT, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance())
                .arg(1, BuiltInAtomicType.STRING, ONE, null)
                .arg(2, BuiltInAtomicType.INTEGER, ONE, null)
                );
            register("decode-string", 4, (Entry e) => e.populate(() => new BinaryDecodeString(), BuiltInAtomicType.STRING, OPT, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance())
                .arg(1, BuiltInAtomicType.STRING, ONE, null)
                .arg(2, BuiltInAtomicType.INTEGER, ONE, null)
                .arg(3, BuiltInAtomicType.INTEGER, ONE, null)
                );
            register("encode-string", 1, (Entry e) => e.populate(() => new BinaryEncodeString(), BuiltInAtomicType.BASE64_BINARY, OPT, 0)
                .arg(0, BuiltInAtomicType.STRING, OPT, EmptySequence.getInstance())
                );
            register("encode-string", 2, (Entry e) => e.populate(() => new BinaryEncodeString(), BuiltInAtomicType.BASE64_BINARY, OPT, 0)
                .arg(0, BuiltInAtomicType.STRING, OPT, EmptySequence.getInstance())
                .arg(1, BuiltInAtomicType.STRING, ONE, null)
                );
            register("find", 3, (Entry e) => e.populate(() => new BinaryFind(), BuiltInAtomicType.INTEGER, OPT, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance())
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                .arg(2, BuiltInAtomicType.BASE64_BINARY, ONE, null)
                );
            register("from-octets", 1, (Entry e) => e.populate(() => new BinaryFromOctets(), BuiltInAtomicType.BASE64_BINARY, ONE, 0)
                .arg(0, BuiltInAtomicType.INTEGER, STAR, null)
                );
            register("hex", 1, (Entry e) => e.populate(() => new BinaryHex(), BuiltInAtomicType.BASE64_BINARY, OPT, 0)
                .arg(0, BuiltInAtomicType.STRING, OPT, EmptySequence.getInstance())
                );
            register("insert-before", 3, (Entry e) => e.populate(() => new BinaryInsertBefore(), BuiltInAtomicType.BASE64_BINARY, OPT, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance())
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                .arg(2, BuiltInAtomicType.BASE64_BINARY, OPT, null)
                );
            register("join", 1, (Entry e) => e.populate(() => new BinaryJoin(), BuiltInAtomicType.BASE64_BINARY, ONE, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, STAR, null)
                );
            register("length", 1, (Entry e) => e.populate(() => new BinaryLength(), BuiltInAtomicType.INTEGER, ONE, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, ONE, EmptySequence.getInstance())
                );
            register("not", 1, (Entry e) => e.populate(() => new BinaryNot(), BuiltInAtomicType.BASE64_BINARY, OPT, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance())
                );
            register("octal", 1, (Entry e) => e.populate(() => new BinaryOctal(), BuiltInAtomicType.BASE64_BINARY, OPT, 0)
                .arg(0, BuiltInAtomicType.STRING, OPT, EmptySequence.getInstance())
                );
            register("or", 2, (Entry e) => e.populate(() => new BinaryOr(), BuiltInAtomicType.BASE64_BINARY, OPT, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance())
                .arg(1, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance())
                );
            register("pack-double", 1, (Entry e) => e.populate(() => new BinaryPackDouble(), BuiltInAtomicType.BASE64_BINARY, ONE, 0)
                .arg(0, BuiltInAtomicType.DOUBLE, ONE, null)
                );
            register("pack-double", 2, (Entry e) => e.populate(() => new BinaryPackDouble(), BuiltInAtomicType.BASE64_BINARY, ONE, 0)
                .arg(0, BuiltInAtomicType.DOUBLE, ONE, null)
                .arg(1, BuiltInAtomicType.STRING, ONE, null)
                );
            register("pack-float", 1, (Entry e) => e.populate(() => new BinaryPackFloat(), BuiltInAtomicType.BASE64_BINARY, ONE, 0)
                .arg(0, BuiltInAtomicType.FLOAT, ONE, null)
                );
            register("pack-float", 2, (Entry e) => e.populate(() => new BinaryPackFloat(), BuiltInAtomicType.BASE64_BINARY, ONE, 0)
                .arg(0, BuiltInAtomicType.FLOAT, ONE, null)
                .arg(1, BuiltInAtomicType.STRING, ONE, null)
                );
            register("pack-integer", 2, (Entry e) => e.populate(() => new BinaryPackInteger(), BuiltInAtomicType.BASE64_BINARY, ONE, 0)
                .arg(0, BuiltInAtomicType.INTEGER, ONE, null)
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                );
            register("pack-integer", 3, (Entry e) => e.populate(() => new BinaryPackInteger(), BuiltInAtomicType.BASE64_BINARY, ONE, 0)
                .arg(0, BuiltInAtomicType.INTEGER, ONE, null)
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                .arg(2, BuiltInAtomicType.STRING, ONE, null)
                );
            register("pad-left", 2, (Entry e) => e.populate(() => new BinaryPadLeft(), BuiltInAtomicType.BASE64_BINARY, OPT, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance())
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                );
            register("pad-left", 3, (Entry e) => e.populate(() => new BinaryPadLeft(), BuiltInAtomicType.BASE64_BINARY, OPT, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance())
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                .arg(2, BuiltInAtomicType.INTEGER, ONE, null)
                );
            register("pad-right", 2, (Entry e) => e.populate(() => new BinaryPadRight(), BuiltInAtomicType.BASE64_BINARY, OPT, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance())
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                );
            register("pad-right", 3, (Entry e) => e.populate(() => new BinaryPadRight(), BuiltInAtomicType.BASE64_BINARY, OPT, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance())
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                .arg(2, BuiltInAtomicType.INTEGER, ONE, null)
                );
            register("part", 2, (Entry e) => e.populate(() => new BinaryPart(), BuiltInAtomicType.BASE64_BINARY, OPT, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance())
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                );
            register("part", 3, (Entry e) => e.populate(() => new BinaryPart(), BuiltInAtomicType.BASE64_BINARY, OPT, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance())
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                .arg(2, BuiltInAtomicType.INTEGER, ONE, null)
                );
            register("shift", 2, (Entry e) => e.populate(() => new BinaryShift(), BuiltInAtomicType.BASE64_BINARY, OPT, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance())
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                );
            register("to-octets", 1, (Entry e) => e.populate(() => new BinaryToOctets(), BuiltInAtomicType.INTEGER, STAR, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, ONE, null)
                );
            register("unpack-double", 2, (Entry e) => e.populate(() => new BinaryUnpackDouble(), BuiltInAtomicType.DOUBLE, ONE, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, ONE, null)
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                );
            register("unpack-double", 3, (Entry e) => e.populate(() => new BinaryUnpackDouble(), BuiltInAtomicType.DOUBLE, ONE, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, ONE, null)
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                .arg(2, BuiltInAtomicType.STRING, ONE, null)
                );
            register("unpack-float", 2, (Entry e) => e.populate(() => new BinaryUnpackFloat(), BuiltInAtomicType.FLOAT, ONE, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, ONE, null)
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                );
            register("unpack-float", 3, (Entry e) => e.populate(() => new BinaryUnpackFloat(), BuiltInAtomicType.FLOAT, ONE, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, ONE, null)
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                .arg(2, BuiltInAtomicType.STRING, ONE, null)
                );
            register("unpack-integer", 3, (Entry e) => e.populate(() => new BinaryUnpackInteger(), BuiltInAtomicType.INTEGER, ONE, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, ONE, null)
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                .arg(2, BuiltInAtomicType.INTEGER, ONE, null)
                );
            register("unpack-integer", 4, (Entry e) => e.populate(() => new BinaryUnpackInteger(), BuiltInAtomicType.INTEGER, ONE, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, ONE, null)
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                .arg(2, BuiltInAtomicType.INTEGER, ONE, null)
                .arg(3, BuiltInAtomicType.STRING, ONE, null)
                );
            register("unpack-unsigned-integer", 3, (Entry e) => e.populate(() => new BinaryUnpackUnsignedInteger(), BuiltInAtomicType.INTEGER, ONE, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, ONE, null)
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                .arg(2, BuiltInAtomicType.INTEGER, ONE, null)
                );
            register("unpack-unsigned-integer", 4, (Entry e) => e.populate(() => new BinaryUnpackUnsignedInteger(), BuiltInAtomicType.INTEGER, ONE, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, ONE, null)
                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                .arg(2, BuiltInAtomicType.INTEGER, ONE, null)
                .arg(3, BuiltInAtomicType.STRING, ONE, null)
                );
            register("version", 0, (Entry e) => e.populate(() => new BinaryVersion(), BuiltInAtomicType.DECIMAL, ONE, 0)
                );
            register("xor", 2, (Entry e) => e.populate(() => new BinaryXor(), BuiltInAtomicType.BASE64_BINARY, OPT, 0)
                .arg(0, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance())
                .arg(1, BuiltInAtomicType.BASE64_BINARY, OPT, EmptySequence.getInstance())
                );
        }

        public override NamespaceUri getNamespace()
        {
            return NamespaceUri.EXPATH_BINARY;
        }

        public override string getConventionalPrefix()
        {
            return PREFIX;
        }

        /**
         * Issue an error, throwing an exception
         * @param message - the message to accompany the exception
         * @param code - the error code of the function exception
         * @throws XPathException
         */
        public static void error(String message, String code)
        {
            // This never returns normally. The error code is qualified by the module namespace
            // with the bin prefix.
            XPathException xe = new XPathException(message);
            xe.setErrorCodeQName(new StructuredQName(ERROR_PREFIX, ERROR_NAMESPACE, code));
            throw xe;
        }

        /**
         * Wrap an octet array as a binary value
         * @param result
         * @return
         */
        private static Base64BinaryValue one(byte[] result)
        {
            return new Base64BinaryValue(result);
        }

        /**
         * Check binary value offset and retrieval length for error condition,
         * terminates function if issue identified
         * @param value binary value
         * @param offset offset within binary value
         * @param length number of octets to retrieve
         * @throws XPathException
         */
        private static void checkIndex(Base64BinaryValue value, int offset, int length)
        {
            // The checks run in this order: negative offset, then negative length, then end
            // overflow. A negative length therefore reports negative-size rather than
            // index-out-of-range.
            if (offset < 0)
            {
                error("Attempting to retrieve data before the start of a binary data type", ERROR_INDEX_BEFORE_START);
            }
            int data = value.getLengthInOctets();
            if (length < 0)
            {
                error("Requested length of binary section is negative", ERROR_NEGATIVE_SIZE);
            }
            // This strict form requires offset to name an existing octet, so offset == length is
            // out of range, and any offset is out of range on an empty binary.
            if (offset >= data)
            {
                error("Attempting to retrieve data beyond the end of a binary data type; index:" + offset + " data:" + data, ERROR_INDEX_AFTER_END);
            }
            if (offset + length > data)
            {
                error("Attempting to retrieve data beyond the end of a binary data type; index:" + (offset + length) + " data:" + data, ERROR_INDEX_AFTER_END);
            }
        }

        /**
         * Check binary value offset and retrieval length for error condition,
         * terminates function if issue identified
         * @param value binary value
         * @param offset offset within binary value
         * @param length number of octets to retrieve
         * @throws XPathException
         */
        private static void checkIndexInclusive(Base64BinaryValue value, int offset, int length)
        {
            if (offset < 0)
            {
                error("Attempting to retrieve data before the start of a binary data type", ERROR_INDEX_BEFORE_START);
            }
            int data = value.getLengthInOctets();
            if (length < 0)
            {
                error("Requested length of binary section is negative", ERROR_NEGATIVE_SIZE);
            }
            // Unlike checkIndex, offset may equal the length, meaning the position just past the
            // last octet; this allows inserting at the end or taking a zero-length part there.
            if (offset > data)
            {
                error("Attempting to retrieve data beyond the end of a binary data type; index:" + offset + " data:" + data, ERROR_INDEX_AFTER_END);
            }
            if (offset + length > data)
            {
                error("Attempting to retrieve data beyond the end of a binary data type; index:" + (offset + length) + " data:" + data, ERROR_INDEX_AFTER_END);
            }
        }

        /**
         * Check to see if two items are the same length, exit with error if not
         * @param value1 
         * @param value2
         */
        private static void checkSameLength(Base64BinaryValue value1, Base64BinaryValue value2)
        {
            // Bitwise and, or and xor are defined only for operands of equal length; there is no
            // padding.
            if (value1.getLengthInOctets() != value2.getLengthInOctets())
            {
                error("The arguments to a bitwise operation are differing lengths", ERROR_DIFFERENT_LENGTH_ARGUMENTS);
            }
        }

        /**
         * Interpret the octet order parameter, defaulting to 'BE'
         * @param args
         * @param position
         * @return
         */
        private static bool endianness(Sequence[] args, int position)
        {
            String order;
            // When the order argument is absent, the default "BE" is used. Matching ignores case
            // and accepts three spellings for each order.
            if (args.Length <= position)
            {
                order = defaultEndianness;
            }
            else
            {
                order = args[position].head().getStringValue();
            }
            if (StringUtils.stringEqualsIgnoreCase(order, defaultEndianness) ||
                    StringUtils.stringEqualsIgnoreCase(order, "most-significant-first") ||
                    StringUtils.stringEqualsIgnoreCase(order, "big-endian"))
            {
                return true;
            }
            if (StringUtils.stringEqualsIgnoreCase(order, "LE") ||
                    StringUtils.stringEqualsIgnoreCase(order, "least-significant-first") ||
                    StringUtils.stringEqualsIgnoreCase(order, "little-endian"))
            {
                return false;
            }
            // error always throws, so the return below is never reached.
            error("Unrecognized octet-order request:" + order, ERROR_SIGNIFICANCE_ORDER);
            return false;
        }

        /**
         * Turn an input string of binary numbers into a binary value
         * @param s input string
         * @param base 16 (hexadecimal), 8 (octal), or 2 (binary)
         * @param bitLength bits per digit
         * @return binary value representation of input string
         * @throws XPathException
         */
        private static Base64BinaryValue inputNumber(String s, int @base, int bitLength)
        {
            // The first octet takes only the digits left over after the rest divide into whole
            // octets, so every later chunk fills exactly one octet. For hex "ABC" there are 12
            // bits, so 2 octets; END_MOD is 4, the first chunk is "A" giving 0x0A and the second
            // is "BC" giving 0xBC. For binary "101" the single chunk is the whole string. An empty
            // string gives a zero-length result and the loop never runs.
            int strBitLen = s.Length * bitLength;    //available bit length of string in bits
            int PER_OCTET = 8 / bitLength;           //bits per octet
            int RESULT_LENGTH = (strBitLen + 7) / 8; //octet array size
            int END_MOD = strBitLen % 8;             //end of string octet modulo number of bits
            byte[] result = new byte[RESULT_LENGTH];
            int start = 0;
            // When the bit count is a whole number of octets, the first chunk is a full octet's
            // worth of digits; otherwise it is END_MOD / bitLength digits, which keeps the value
            // right-aligned.
            int end = (END_MOD == 0 ? PER_OCTET : END_MOD / bitLength);
            int j = 0;
            try
            {
                while (start < s.Length)
                {
                    // The mask keeps only the low 8 bits of the parsed chunk. Each chunk holds at
                    // most 8 bits' worth of digits, so nothing is lost.
                    result[j++] = (byte)((Utils.ParseInt(s.Substring(start, end - start), @base)) & 0xFF);
                    start = end;
                    end = start + PER_OCTET;
                }
            }
            catch (NumberFormatException)
            {
                // A parse failure on any chunk is reported as the non-numeric-character error,
                // with the whole input string in the message.
                error("Wrong character in base " + @base + " binary constructor string:" + s, ERROR_NON_NUMERIC_CHAR);
            }
            return one(result);
        }

        /**
         * Find a binary string within a binary string
         * @param data containing binary string to be searched
         * @param pattern pattern binary data
         * @param offset to the start of the pattern within the data
         * @return found index or -1; otherwise
         */
        private static int find(byte[] data, byte[] pattern, int offset)
        {
            // This is a prefix-table (Knuth-Morris-Pratt) search: j is how many pattern octets
            // currently match, and on a mismatch it falls back through the failure table instead
            // of rescanning data. The pattern must be non-empty, because pattern[j] is read with j
            // == 0.
            int[] failure = computeFailure(pattern);
            int j = 0;
            if (data.Length == 0)
            {
                return -1;
            }

            // The scan starts at offset, but the returned index counts from the start of data, not
            // from offset.
            for (int i = offset; i < data.Length; i++)
            {
                while (j > 0 && pattern[j] != data[i])
                {
                    j = failure[j - 1];
                }
                if (pattern[j] == data[i])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    // i is the index of the last matched octet, so the match began pattern.Length
                    // - 1 octets earlier.
                    return i - pattern.Length + 1;
                }
            }
            return -1;
        }
        
        /**
         * Build an array of known index's that contain the same data sequence
         * @param pattern binary data pattern
         * @return array of matching index's
         */
        private static int[] computeFailure(byte[] pattern)
        {
            // failure[i] is the length of the longest proper prefix of pattern[0..i] that is also
            // a suffix of it. For the pattern A A B the table is 0, 1, 0.
            int[] failure = new int[pattern.Length];
            int j = 0;

            for (int i = 1; i < pattern.Length; i++)
            {
                while (j > 0 && pattern[j] != pattern[i])
                {
                    j = failure[j - 1];
                }
                if (pattern[j] == pattern[i])
                {
                    j++;
                }
                failure[i] = j;
            }
            return failure;
        }

        /**
         * Check that an encoding is supported for binary encode/decode
         * @param encoding
         * @throws XPathException
         */
        private static void checkEncoding(String encoding)
        {
            // The comparison ignores case; "utf-8" and "UTF-8" are both accepted. Only these five
            // names pass.
            String enc = encoding.ToUpper();
            if (!(enc.Equals("UTF-8") || enc.Equals("UTF-16") || enc.Equals("US-ASCII") || enc.Equals("ASCII") || enc.Equals("ISO-8859-1")))
            {
                error("Unsupported encoding in binary encode/decode:" + encoding, ERROR_UNKNOWN_ENCODING);
            }
        }

        /**
         * Convert numeric values into a binary sequence representing the integer  
         * @param in number for conversion to binary
         * @param length binary length
         * @param big true if big endian
         * @return binary representation of integer
         */
        private static Base64BinaryValue pack(long @in, int length, bool big)
        {
            // Octets are taken from the low end of the value. Big-endian writes them from the last
            // slot backwards, little-endian from the first slot forwards. For 0x0102 with length
            // 2, big gives 01 02 and little gives 02 01.
            byte[] result = new byte[length];
            if (big)
            {
                while (length > 0)
                {
                    result[--length] = (byte)(@in & 0xff);
                    // >> on a long is an arithmetic shift, so for lengths over 8 a negative value
                    // fills the extra octets with 0xFF and a non-negative one with 0x00.
                    @in = @in >> 8;
                }
            }
            else
            {
                int i = 0;
                while (length-- > 0)
                {
                    result[i++] = (byte)(@in & 0xff);
                    @in = @in >> 8;
                }
            }

            return one(result);
        }

        /** 
         * Convert binary form numeric value back into base ten integer
         * @param in binary rendition of value
         * @param offset offset within binary
         * @param length number of octets to use
         * @param big true if big endian
         * @return integer value
         */
        private static long unpack(byte[] @in, int offset, int length, bool big)
        {
            // The octets are read most-significant first in both orders; little-endian simply
            // walks backwards from offset + length. The result is unsigned for lengths up to 7,
            // since at most 56 bits are accumulated.
            long result = 0;
            if (big)
            {
                while (length-- > 0)
                {
                    result = (result << 8) + (@in[offset++] & 0xff);
                }
            }
            else
            {
                int index = offset + length;
                while (length-- > 0)
                {
                    result = (result << 8) + (@in[--index] & 0xff);
                }
            }

            return result;
        }

        /** 
         * Extract the octets of a binary form numeric value in most-significant-first order
         * @param in binary rendition of value
         * @param offset offset within binary
         * @param length number of octets to use
         * @param big true if big endian
         * @param unsigned true if unsigned, adding a leading zero octet
         * @return octets of the value
         */
        private static byte[] unpackBytes(byte[] @in, int offset, int length, bool big, bool unsigned)
        {
            // The output is always most-significant-first whatever the input order. The unsigned
            // form reserves a leading zero octet, so a two's-complement reader cannot see the top
            // bit as a sign.
            byte[] result = new byte[length + (unsigned ? 1 : 0)];
            int index = unsigned ? 1 : 0;
            if (big)
            {
                while (length-- > 0)
                {
                    result[index++] = @in[offset++];
                }
            } else {
                int indx = offset+length;
                while (length-- > 0)
                {
                    result[index++] = @in[--indx];
                }
            }

            return result;
        }

        /**
         * Implementation of the binaries function AND
         *  for 04 Dec 2012
         *  Version 1.0
         *  XsltFunctionAPI build 0.44
         *  Note this works if two empty sequences return an empty sequence
         * This function represents the EXPath extension function bin:and.
         */
        public class BinaryAnd : SystemFunction
        {
            public override Sequence call(
                    XPathContext context, Sequence[] arguments)
            {
                Base64BinaryValue value = (Base64BinaryValue)arguments[0].head();
                Base64BinaryValue second = (Base64BinaryValue)arguments[1].head();

                // If either operand is empty, the result is empty, and the length check is
                // skipped.
                if (value == null || second == null) { return EmptySequence.getInstance(); }

                checkSameLength(value, second);

                int length = value.getLengthInOctets();
                byte[] firstBinary = value.getBinaryValue();
                byte[] secondBinary = second.getBinaryValue();
                byte[] result = new byte[value.getLengthInOctets()];

                for (int i = 0; i < length; i++)
                {
                    result[i] = (byte)(firstBinary[i] & secondBinary[i]);
                }

                return one(result);
            }
        }

        /**
        * Implementation of the binary functions BIN
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        *  Note this works if two empty sequences return an empty sequence
        * This function represents the EXPath extension function bin:bin.
         */
        public class BinaryBin : SystemFunction
        {
            public override Sequence call(
                    XPathContext context, Sequence[] arguments)
            {
                StringValue value = (StringValue)arguments[0].head();
                if (value == null) { return EmptySequence.getInstance(); }
                return inputNumber(value.getStringValue(), 2, 1);
            }
        }

        /**
        * Implementation of the binary functions DECODE-STRING
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        *  Note this works if two empty sequences return an empty sequence
        * This function represents the EXPath extension function bin:decode-string.
         */
        public class BinaryDecodeString : SystemFunction
        {
            public override Sequence call(
                    XPathContext context, Sequence[] arguments)
            {
                Base64BinaryValue value = (Base64BinaryValue)arguments[0].head();
                if (value == null) { return EmptySequence.getInstance(); }

                String encoding;
                if (arguments.Length < 2)
                {
                    encoding = "UTF-8";
                }
                else
                {
                    encoding = arguments[1].head().getStringValue();
                }

                int offset;
                if (arguments.Length < 3)
                {
                    offset = 0;
                }
                else
                {
                    offset = (int)((NumericValue)arguments[2].head()).longValue();
                }

                int length;
                if (arguments.Length < 4)
                {
                    // By default, decoding runs from offset to the end of the binary, and the
                    // encoding is UTF-8.
                    length = value.getLengthInOctets() - offset;
                }
                else
                {
                    length = (int)((NumericValue)arguments[3].head()).longValue();
                }            

                checkIndexInclusive(value, offset, length);
                try
                {                    
                    return new StringValue(BinaryResource.decode(value.getBinaryValue(), offset, length, encoding));
                }
                catch (XPathException ex)
                {
                    // The error code is chosen from the message text: an unsupported-encoding
                    // message maps to unknown-encoding, and anything else maps to
                    // conversion-error.
                    ex.setErrorCodeQName(new StructuredQName(ERROR_PREFIX, ERROR_NAMESPACE, ex.Message.StartsWith("Unsupported encoding") ? ERROR_UNKNOWN_ENCODING : ERROR_CONVERSION));
                    throw;
                }
            }
        }

        /**
        * Implementation of the binary functions ENCODE-STRING
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        *  Note this works if two empty sequences return an empty sequence
        * This function represents the EXPath extension function bin:encode-string.
         */
        public class BinaryEncodeString : SystemFunction
        {
            public override Sequence call(
                    XPathContext context, Sequence[] arguments)
            {
                StringValue value = (StringValue)arguments[0].head();
                if (value == null) { return EmptySequence.getInstance(); }
                String str = value.head().getStringValue();

                String encoding;
                if (arguments.Length < 2)
                {
                    encoding = "UTF-8";
                }
                else
                {
                    encoding = arguments[1].head().getStringValue();
                }
                byte[] results;

                try
                {
                    results = BinaryResource.encode(str, encoding);
                }
                catch (XPathException ex)
                {
                    // The error code is mapped from the message prefix in the same way as in
                    // decode-string.
                    ex.setErrorCodeQName(new StructuredQName(ERROR_PREFIX, ERROR_NAMESPACE, ex.Message.StartsWith("Unsupported encoding") ? ERROR_UNKNOWN_ENCODING : ERROR_CONVERSION));
                    throw;
                }

                return one(results);
            }
        }

        /**
        * Implementation of the binary functions FIND
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        *  Note this works if two empty sequences return an empty sequence
        * This function represents the EXPath extension function bin:find.
         */
        public class BinaryFind : SystemFunction
        {
            public override Sequence call(
                    XPathContext context, Sequence[] arguments)
            {
                Base64BinaryValue value = (Base64BinaryValue)arguments[0].head();
                IntegerValue offsetValue = (IntegerValue)arguments[1].head();
                int offset = (int)offsetValue.longValue();
                Base64BinaryValue second = (Base64BinaryValue)arguments[2].head();

                if (value == null) { return EmptySequence.getInstance(); }

                byte[] firstBinary = value.getBinaryValue();
                // An empty search item matches immediately at the given offset, which is returned
                // without any range check on that offset.
                if (second.getLengthInOctets() == 0) { return offsetValue; } // empty final argument short cicuit
                // A length of 0 is passed so that only the offset is validated; it may equal the
                // length, and the search itself stops at the end of the data.
                checkIndexInclusive(value, offset, 0);

                byte[] secondBinary = second.getBinaryValue();

                // On success the returned index counts from the start of the binary, not from
                // offset.
                int found = find(firstBinary, secondBinary, offset);

                if (found == -1)
                {
                    return EmptySequence.getInstance();
                }
                else
                {
                    return new Int64Value(found);
                }
            }
        }

        /**
        * Implementation of the binary functions FROM_OCTETS
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        *  Note this works if two empty sequences return an empty sequence
        * This function represents the EXPath extension function bin:from-octets.
         */
        public class BinaryFromOctets : SystemFunction
        {
            public override Sequence call(
                    XPathContext context, Sequence[] arguments)
            {
                GroundedValue value = arguments[0].materialize();
                // The output is sized from the whole sequence up front. Any value outside 0 to 255
                // aborts with the octet-range error, so the buffer is never partly filled in a
                // result.
                byte[] results = new byte[value.getLength()];
                SequenceIterator iterator = value.iterate();
                int count = 0;
                Item item;
                while ((item = iterator.next()) != null)
                {
                    long number = ((IntegerValue)item).longValue();
                    if (0 <= number && number <= 255)
                    {
                        results[count++] = (byte)number;
                    }
                    else
                    {
                        error("Integer outside octet range in binary constructor:" + number, ERROR_OCTET_RANGE);
                    }
                }

                return one(results);
            }
        }

        /**
        * Implementation of the binary functions HEX
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        *  Note this works if two empty sequences return an empty sequence
        * This function represents the EXPath extension function bin:hex.
         */
        public class BinaryHex : SystemFunction
        {
            public override Sequence call(
                    XPathContext context, Sequence[] arguments)
            {
                StringValue value = (StringValue)arguments[0].head();
                if (value == null) { return EmptySequence.getInstance(); }

                return inputNumber(value.getStringValue(), 16, 4);
            }
        }

        /**
        * Implementation of the binary functions INSERT-BEFORE
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        *  Note this works if two empty sequences return an empty sequence
        * This function represents the EXPath extension function bin:insert-before.
         */
        public class BinaryInsertBefore : SystemFunction
        {
            public override Sequence call(
                    XPathContext context, Sequence[] arguments)
            {
                Base64BinaryValue value = (Base64BinaryValue)arguments[0].head();
                if (value == null) { return EmptySequence.getInstance(); }

                int firstLength = value.getLengthInOctets();
                int offset = (int)((IntegerValue)arguments[1].head()).longValue();
                Base64BinaryValue second = (Base64BinaryValue)arguments[2].head();
                // An empty insertion returns the input as it is, before the offset is checked.
                if (second == null)
                {
                    return value;
                }
                checkIndexInclusive(value, offset, 0);
                int secondLen = second.getLengthInOctets();
                byte[] results = new byte[firstLength + secondLen];
                // The result is built in three pieces: the prefix, the inserted octets, and the
                // remainder. For 01 02 03 with offset 1 and insert AA, the result is 01 AA 02 03.
                Saxon.Ejava.lang.System.arraycopy(value.getBinaryValue(), 0, results, 0, offset);
                Saxon.Ejava.lang.System.arraycopy(second.getBinaryValue(), 0, results, offset, secondLen);
                Saxon.Ejava.lang.System.arraycopy(value.getBinaryValue(), offset, results, offset + secondLen, firstLength - offset);

                return one(results);
            }
        }
      
        /**
        * Implementation of the binary functions JOIN
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        *  Note this works if two empty sequences return an empty sequence
        * This function represents the EXPath extension function bin:join.
         */
        public class BinaryJoin : SystemFunction
        {
            public override Sequence call(
                    XPathContext context, Sequence[] arguments)
            {
                int length = 0;
                Base64BinaryValue part;
                // The sequence is materialized because it is iterated twice: once to total the
                // lengths and once to copy. An empty sequence yields a zero-length binary rather
                // than the empty sequence.
                GroundedValue value = arguments[0].materialize();
                SequenceIterator iterator = value.iterate();
                while ((part = (Base64BinaryValue)iterator.next()) != null)
                {
                    length += part.getLengthInOctets();
                }
                byte[] results = new byte[length];
                int start = 0;
                iterator = value.iterate();
                while ((part = (Base64BinaryValue)iterator.next()) != null)
                {
                    int len = part.getLengthInOctets();
                    Saxon.Ejava.lang.System.arraycopy(part.getBinaryValue(), 0, results, start, len);
                    start += len;
                }

                return one(results);
            }
        }
     
        /**
        * Implementation of the binary functions LENGTH
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        *  Note this works if two empty sequences return an empty sequence
        * This function represents the EXPath extension function bin:length.
         */
        public class BinaryLength : SystemFunction
        {
            public override Sequence call(
                    XPathContext context, Sequence[] arguments)
            {
                return new Int64Value(((Base64BinaryValue)arguments[0].head()).getLengthInOctets());
            }
        }
        
        /**
        * Implementation of the binary functions NOT
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        *  Note this works if two empty sequences return an empty sequence
        * This function represents the EXPath extension function bin:not.
         */
        public class BinaryNot : SystemFunction
        {
            public override Sequence call(
                    XPathContext context, Sequence[] arguments)
            {
                Base64BinaryValue value = (Base64BinaryValue)arguments[0].head();
                if (value == null) { return EmptySequence.getInstance(); }

                int length = value.getLengthInOctets();
                byte[] input = value.getBinaryValue();
                byte[] results = new byte[length];

                int i = 0;
                while (i < length)
                {
                    // The index is advanced inside the expression; the same i is read before the
                    // increment.
                    results[i] = (byte)~input[i++];
                }
                return one(results);
            }
        }
      
        /**
        * Implementation of the binary functions OCTAL
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        *  Note this works if two empty sequences return an empty sequence
        * This function represents the EXPath extension function bin:octal.
         */
        public class BinaryOctal : SystemFunction
        {
            public override Sequence call(
                    XPathContext context, Sequence[] arguments)
            {
                StringValue value = (StringValue)arguments[0].head();
                if (value == null) { return EmptySequence.getInstance(); }

                Saxon.Ejava.lang.StringBuilder binary = new Saxon.Ejava.lang.StringBuilder();
                Saxon.Hej.z.IntIterator iterator = value.getUnicodeStringValue().codePoints();
                while (iterator.hasNext())
                {
                    int ch = iterator.next();
                    if (ch < '0' || ch > '7')
                    {
                        error("Wrong character in base 8 binary constructor string:" + ch, ERROR_NON_NUMERIC_CHAR);
                    }
                    // Code points '0' to '7' carry the digit value in their low three bits, so
                    // each digit becomes exactly three binary digits. For "17" the bits are
                    // 001111, which gives the single octet 0x0F.
                    binary.append(((ch & 4) == 0 ? "0" : "1"));
                    binary.append(((ch & 2) == 0 ? "0" : "1"));
                    binary.append(((ch & 1) == 0 ? "0" : "1"));
                }
                // The bit string is parsed as base 2, so a bit count that is not a multiple of 8
                // forms a short leading octet.
                return inputNumber(binary.ToString(), 2, 1);
            }
        }

        /**
        * Implementation of the binary functions OR
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        *  Note this works if two empty sequences return an empty sequence
        * This function represents the EXPath extension function bin:or.
         */
        public class BinaryOr : SystemFunction
        {
            public override Sequence call(
                    XPathContext context, Sequence[] arguments)
            {
                Base64BinaryValue value = (Base64BinaryValue)arguments[0].head();
                Base64BinaryValue second = (Base64BinaryValue)arguments[1].head();
                if (value == null || second == null) { return EmptySequence.getInstance(); }

                checkSameLength(value, second);

                int length = value.getLengthInOctets();
                byte[] firstBinary = value.getBinaryValue();
                byte[] secondBinary = second.getBinaryValue();
                byte[] result = new byte[value.getLengthInOctets()];

                for (int i = 0; i < length; i++)
                {
                    result[i] = (byte)(firstBinary[i] | secondBinary[i]);
                }

                return one(result);
            }
        }

        /**
         * Implementation of the binaries function PACK-DOUBLE
         */
        public class BinaryPackDouble : SystemFunction
        {
            public override Sequence call(
                XPathContext context, Sequence[] arguments)
            {
                DoubleValue value = (DoubleValue)arguments[0].head();
                long number;
                if (value.isNaN())
                {
                    // Every NaN is packed as the same quiet-NaN pattern, so the output does not
                    // depend on which NaN payload the input carried.
                    number = QUIET_DOUBLE_NAN;
                }
                else
                {
                    number = BitConverter.DoubleToInt64Bits(value.getDoubleValue());
                }
                int length = 8;

                // The octet order is optional argument 2 (index 1); when it is absent, big-endian
                // is used.
                return pack(number, length, endianness(arguments, 1));
            }
        }

        /**
         * Implementation of the binaries function PACK-FLOAT
         */
        public class BinaryPackFloat : SystemFunction
        {
            public override Sequence call(
                XPathContext context, Sequence[] arguments)
            {
                FloatValue value = (FloatValue)arguments[0].head();
                int number;
                if (value.isNaN())
                {
                    number = QUIET_SINGLE_NAN;
                }
                else
                {
                    // This reinterprets the float's bits as an int. GetBytes and ToInt32 use the
                    // same platform order, so the bits come back unchanged.
                    number = BitConverter.ToInt32(BitConverter.GetBytes(value.getFloatValue()), 0);
                }
                int length = 4;

                // The int is widened to long with sign extension, but only its low 4 octets are
                // written.
                return pack(number, length, endianness(arguments, 1));
            }
        }

        /**
        * Implementation of the binaries function PACK-INTEGER
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        *  Note this works if two empty sequences return an empty sequence
        * This function represents the EXPath extension function bin:pack-integer.
         */
        public class BinaryPackInteger : SystemFunction
        {
            public override Sequence call(
                XPathContext context, Sequence[] arguments)
            {
                IntegerValue value = (IntegerValue)arguments[0].head();
                // Only a negative size is rejected here. Fitting the value into the requested size
                // is left to packBytes.
                int length = (int)((IntegerValue)arguments[1].head()).longValue();

                if (length < 0)
                {
                    error("Requested length of integer packing is negative", ERROR_NEGATIVE_SIZE);
                }

                BigInteger number = value.asBigInteger();
                return one(packBytes(number, length, endianness(arguments, 2)));
            }

            private byte[] packBytes(BigInteger big, int requestedLength, bool bigEndian)
            {
                return BigIntegerUtils.toByteArray(big, requestedLength, bigEndian);
            }

        }

        /**
        * Implementation of the binaries function PAD-LEFT
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        *  This is the prepend operation.
        * This function represents the EXPath extension function bin:pad-left.
         */
        public class BinaryPadLeft : SystemFunction
        {
            public override Sequence call(
                XPathContext context, Sequence[] arguments)
            {
                Base64BinaryValue value = (Base64BinaryValue)arguments[0].head();
                if (value == null) { return EmptySequence.getInstance(); }

                int length = (int)((NumericValue)arguments[1].head()).longValue();
                int filler = 0;
                if (arguments.Length > 2)
                {
                    filler = (int)((NumericValue)arguments[2].head()).longValue();
                }
                if (length < 0)
                {
                    error("Pad size is negative", ERROR_NEGATIVE_SIZE);
                    return null;
                }
                if (filler < 0 || 255 < filler)
                {
                    error("Integer outside octet range in padding:" + filler, ERROR_OCTET_RANGE);
                    return null;
                }

                // A zero pad returns the input as it is. Negative sizes and fillers outside 0 to
                // 255 are rejected before this.
                if (length == 0)
                {
                    return value;
                }
                int start = value.getLengthInOctets();
                byte[] input = value.getBinaryValue();
                byte[] result = new byte[start + length];
                // The new array is already zero-filled, so only a non-zero filler needs writing.
                // For pad-left the filler goes in front of the copied input.
                if (filler != 0)
                {
                    Arrays.fill<byte>(result, 0, length, (byte)filler);
                }
                Saxon.Ejava.lang.System.arraycopy(input, 0, result, length, start);

                return one(result);
            }
        }
      
        /**
        * Implementation of the binaries function PAD-RIGHT
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        *  This is the append operation.
        * This function represents the EXPath extension function bin:pad-right.
         */
        public class BinaryPadRight : SystemFunction
        {
            public override Sequence call(
                XPathContext context, Sequence[] arguments)
            {
                Base64BinaryValue value = (Base64BinaryValue)arguments[0].head();
                if (value == null) { return EmptySequence.getInstance(); }

                int length = (int)((NumericValue)arguments[1].head()).longValue();
                int filler = 0;
                if (arguments.Length > 2)
                {
                    filler = (int)((NumericValue)arguments[2].head()).longValue();
                }
                if (length < 0)
                {
                    error("Pad size is negative", ERROR_NEGATIVE_SIZE);
                    return null;
                }
                if (filler < 0 || 255 < filler)
                {
                    error("Integer outside octet range in padding:" + filler, ERROR_OCTET_RANGE);
                    return null;
                }

                if (length == 0)
                {
                    return value;
                }
                int start = value.getLengthInOctets();
                byte[] input = value.getBinaryValue();
                byte[] result = new byte[start + length];

                Saxon.Ejava.lang.System.arraycopy(input, 0, result, 0, start);
                // The filler goes after the copied input; a zero filler relies on the array's
                // default zeros.
                if (filler != 0)
                {
                    Arrays.fill<byte>(result, start, start + length, (byte)filler);
                }
                return one(result);
            }
        }
      
        /**
        * Implementation of the binaries function PART
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        * This function represents the EXPath extension function bin:part.
         */
        public class BinaryPart : SystemFunction
        {
            public override Sequence call(
                XPathContext context, Sequence[] arguments)
            {

                Base64BinaryValue value = (Base64BinaryValue)arguments[0].head();
                if (value == null) { return EmptySequence.getInstance(); }

                int offset = (int)((NumericValue)arguments[1].head()).longValue();
                int length;
                if (arguments.Length == 2)
                {
                    // Without a length, the rest of the binary is taken. Math.Max keeps it at 0
                    // when offset is past the end, so the check below reports the offset rather
                    // than a negative size.
                    length = Math.Max(0, value.getLengthInOctets() - offset);
                }
                else
                {
                    length = (int)((NumericValue)arguments[2].head()).longValue();
                }
                checkIndexInclusive(value, offset, length);

                // A request for the whole binary returns the input value without copying.
                if ((offset == 0) && (length == value.getLengthInOctets()))
                {
                    return value;
                }
                byte[] result = new byte[length];
       
                Saxon.Ejava.lang.System.arraycopy(value.getBinaryValue(), offset, result, 0, length);

                return one(result);
            }
        }

        /**
        * Implementation of the binaries function SHIFT
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        * This function represents the EXPath extension function bin:shift.
         */
        public class BinaryShift : SystemFunction
        {
            public override Sequence call(
                    XPathContext context, Sequence[] arguments)
            {

                Base64BinaryValue value = (Base64BinaryValue)arguments[0].head();
                if (value == null) { return EmptySequence.getInstance(); }

                int amount = (int)((NumericValue)arguments[1].head()).longValue();
                if (amount == 0)
                {
                    return value;
                }
                int length = value.getLengthInOctets();
                byte[] input = value.getBinaryValue();
                byte[] result = new byte[length];
                // A positive amount moves bits toward index 0 (left) and zero-fills the tail. A
                // negative amount moves them toward the end and zero-fills the head. The octet
                // count and the leftover bit count are handled separately.
                int absamount = Math.Abs(amount);

                int octets = absamount / 8;
                int shift = absamount % 8;
                int index = 0;
                int outdex = 0;
                byte carry = 0;
                int rightshift;
                if (amount > 0)
                {
                    outdex = octets;
                    rightshift = 8 - shift;
                    if (shift == 0)
                    {
                        // A whole-octet shift is a plain copy displaced by the octet count. If the
                        // octet count reaches the length, nothing is copied and the result is all
                        // zeros.
                        while (outdex < length)
                        {
                            result[index++] = input[outdex++];
                        }
                        return one(result);
                    }
                    while (outdex < length)
                    {
                        // The carry is the top shift bits of the next octet brought down into the
                        // low end of this one. The last octet has no successor, so it gets 0. For
                        // 01 80 shifted by 1, the result is 03 00.
                        carry = (outdex == (length - 1) ? (byte)0 : (byte)(Utils.unsignedRightShift((int)input[outdex + 1], rightshift)));
                        result[index] = (byte)((input[outdex] << shift) | carry);
                        index++;
                        outdex++;
                    }


                }
                else
                {
                    index = octets;
                    rightshift = 8 - shift;
                    while (index < length)
                    {
                        // The carry holds the bits pushed out of the previous input octet, moved
                        // up to the top of this one. For 01 80 shifted by -1, the result is 00 C0.
                        // Output starts at index octets, so the first octets stay zero.
                        result[index] = (byte)(Utils.unsignedRightShift((input[outdex] & 0xff), shift) | carry);
                        carry = (byte)((input[outdex] & 0xff) << rightshift);
                        index++;
                        outdex++;
                    }
                }

                return one(result);
            }
        }
     
        /**
        * Implementation of the binaries function TO-OCTETS
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        * This function represents the EXPath extension function bin:to-octets.
         */
        public class BinaryToOctets : SystemFunction
        {
            public override Sequence call(
                XPathContext context, Sequence[] arguments)
            {

                Base64BinaryValue value = (Base64BinaryValue)arguments[0].head();
                IList<IntegerValue> values = new List<IntegerValue>();
                foreach (byte octet in value.getBinaryValue())
                {
                    // Each octet is returned as an unsigned byte in the range 0 to 255, never as a
                    // negative value.
                    values.Add(new Int64Value((octet & 0xff), BuiltInAtomicType.UNSIGNED_BYTE));
                }

                return SequenceExtent.makeSequenceExtent(values);
            }
        }

        /**
        * Implementation of the binaries function UNPACK-DOUBLE
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        * This function represents the EXPath extension function unpack-double and bin:unpack-double.
         */
        public class BinaryUnpackDouble : SystemFunction
        {
            public override Sequence call(
                XPathContext context, Sequence[] arguments)
            {

                Base64BinaryValue value = (Base64BinaryValue)arguments[0].head();
                int offset = (int)((NumericValue)arguments[1].head()).longValue();
                int length = 8;
                // Exactly 8 octets must lie inside the binary starting at offset.
                checkIndex(value, offset, length);
                double unpacked = toDouble(value.getBinaryValue(), offset, length, endianness(arguments, 2));

                if (!Double.IsNaN(unpacked))
                {
                    return new DoubleValue(unpacked);
                }

                // Any decoded NaN is returned as the shared NaN value.
                return DoubleValue.NaN;
            }

            private static double toDouble(byte[] bytes, int offset, int len, bool bigEndian)
            {
                return Utils.bytesToDouble(bytes, offset, bigEndian);
            }
        }

        /**
        * Implementation of the binaries function UNPACK-FLOAT
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        * This function represents the EXPath extension function unpack-float and bin:unpack-float.
         */
        public class BinaryUnpackFloat : SystemFunction
        {
            public override Sequence call(
                XPathContext context, Sequence[] arguments)
            {

                Base64BinaryValue value = (Base64BinaryValue)arguments[0].head();
                int offset = (int)((NumericValue)arguments[1].head()).longValue();
                int length = 4;
                // Exactly 4 octets must lie inside the binary starting at offset.
                checkIndex(value, offset, length);
                float unpacked = toFloat(value.getBinaryValue(), offset, length, endianness(arguments, 2));
                if (!(Single.IsNaN(unpacked)))
                {
                    return new FloatValue(unpacked);
                }

                return FloatValue.NaN;
            }

            private float toFloat(byte[] bytes, int offset, int len, bool bigEndian)
            {
                return Utils.bytesToFloat(bytes, offset, bigEndian);
            }
        }

        /**
        * Implementation of the binaries function UNPACK-INTEGER
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        *  Note this works if two empty sequences return an empty sequence
        * This function represents the EXPath extension function bin:unpack-integer.
         */
        public class BinaryUnpackInteger : SystemFunction
        {
            public override Sequence call(
                XPathContext context, Sequence[] arguments)
            {
                Base64BinaryValue value = (Base64BinaryValue)arguments[0].head();
                int offset = (int)((NumericValue)arguments[1].head()).longValue();
                int length = (int)((NumericValue)arguments[2].head()).longValue();
                // checkIndex rejects an offset equal to the binary's length even when length is 0,
                // so a zero-length read at the very end is an error here.
                checkIndex(value, offset, length);

                bool bigEnd = endianness(arguments, 3);
                if (length == 0)
                {
                    return Int64Value.ZERO;
                }

                byte[] @in = value.getBinaryValue();
                // The sign bit sits in the most significant octet, which is at offset for
                // big-endian and at the last octet of the range for little-endian.
                bool isNeg = (@in[ bigEnd ? offset : offset + length - 1] & 0x80) != 0;
                // From 8 octets upward the value cannot be represented by the long arithmetic used
                // below, so it is built as a signed BigInteger instead.
                if (length > 7)
                {
                    return new BigIntegerValue(bigIntegerFromBytes(offset, length, @in, bigEnd));
                }

                // Sign extension for short values: when the top bit is set, all bits above 8 *
                // length are forced on. For one octet 0xFF, unpack gives 255, the mask is -256,
                // and 255 | -256 is -1.
                long signBits = isNeg ? -(1L << (8 * length)) : 0;
                return new Int64Value(unpack(@in, offset, length, bigEnd) | signBits);
            }

            private BigInteger bigIntegerFromBytes(int offset, int len, byte[] @in, bool bigEnd)
            {
                return BigIntegerUtils.FromBytes(@in, offset, len, false, bigEnd);
            }
        }

        /**
        * Implementation of the binaries function UNPACK-UNSIGNED-INTEGER
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        *  Note this works if two empty sequences return an empty sequence
        * This function represents the EXPath extension function bin:unpack-unsigned-integer.
         */
        public class BinaryUnpackUnsignedInteger : SystemFunction
        {
            public override Sequence call(
                    XPathContext context, Sequence[] arguments)
            {

                Base64BinaryValue value = (Base64BinaryValue)arguments[0].head();
                int offset = (int)((NumericValue)arguments[1].head()).longValue();
                int length = (int)((NumericValue)arguments[2].head()).longValue();
                checkIndex(value, offset, length);
                byte[] @in = value.getBinaryValue();
                bool bigEnd = endianness(arguments, 3);
                checkIndex(value, offset, length);
                if (length == 0)
                {
                    return Int64Value.ZERO;
                }
                // Eight or more unsigned octets can exceed the largest long, so those go through
                // BigInteger with the unsigned flag set.
                if (length > 7)
                {
                    return new BigIntegerValue(bigIntegerFromBytes(@in, offset, length, bigEnd));
                }

                return new Int64Value(unpack(@in, offset, length, bigEnd));
            }

            private static BigInteger bigIntegerFromBytes(byte[] @in, int offset, int len, bool bigEnd)
            {
                return BigIntegerUtils.FromBytes(@in, offset, len, true, bigEnd);
            }
        }

        /**
        * Implementation of the binaries function VERSION
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        *  Note this works if two empty sequences return an empty sequence
        * This function represents the EXPath extension function bin:version.
         */
        public class BinaryVersion : SystemFunction
        {
            public override Sequence call(
                XPathContext context, Sequence[] arguments)
            {

                // This reports the module version constant as an xs:decimal.
                return new BigDecimalValue(VERSION);
            }
        }

        /**
        * Implementation of the binaries function XOR
        *   for 04 Dec 2012
        *   Version 1.0
        *   XsltFunctionAPI build 0.44
        *  Note this works if two empty sequences return an empty sequence
        * This function represents the EXPath extension function bin:xor.
         */
        public class BinaryXor : SystemFunction
        {
            public override Sequence call(
                XPathContext context, Sequence[] arguments)
            {
                Base64BinaryValue value = (Base64BinaryValue)arguments[0].head();
                Base64BinaryValue second = (Base64BinaryValue)arguments[1].head();
                if (value == null || second == null) { return EmptySequence.getInstance(); }

                checkSameLength(value, second);

                int length = value.getLengthInOctets();
                byte[] firstBinary = value.getBinaryValue();
                byte[] secondBinary = second.getBinaryValue();
                byte[] result = new byte[value.getLengthInOctets()];

                for (int i = 0; i < length; i++)
                {
                    result[i] = (byte)(firstBinary[i] ^ secondBinary[i]);
                }

                return one(result);
            }
        }
    }
}
