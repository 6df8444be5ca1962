/*
 * Decodes a percent-encoded string. The input is turned into UTF-8 bytes, and '%XX' escapes and
 * '+' are replaced by the bytes they denote. The bytes are then read back as UTF-8, and any code
 * point not allowed in XML 1.0 becomes a fixed replacement character. An absent or empty argument
 * gives an empty string.
 */
using System;
using System.Collections.Generic;
using Saxon.Eej.functions;
using Saxon.Hej;
using Saxon.Hej.expr;
using Saxon.Hej.functions;
using Saxon.Hej.om;
using Saxon.Hej.serialize.charcode;
using Saxon.Hej.str;
using Saxon.Hej.value;
using Saxon.Impl.Helpers;

namespace Saxon.Eej.functions.qt4
{
	public class DecodeFromURI : SystemFunction
	{
		public override Sequence call(XPathContext context, Sequence[] arguments)
		{
			if (arguments[0].head() == null)
			{
				return new StringValue("");
			}
			string value = arguments[0].head().getStringValue();
			if (value.Length == 0)
			{
				return new StringValue("");
			}
			return new StringValue(decode(value));
		}

		private static bool isHex(char ch)
		{
			// Only uppercase hex digits are accepted; the caller uppercases first, so '%2f' and
			// '%2F' decode alike.
			return (ch >= '0' && ch <= '9') || (ch >= 'A' && ch <= 'F');
		}

		public static string decode(string value)
		{
			IList<byte> tempByteHolder = new List<byte>();
			byte[] valueBytes = StringUtils.EncodingForName(System.Text.Encoding.UTF8).GetBytes(value);
			int i = 0;
			while (i < valueBytes.Length)
			{
				char hex1;
				char hex2;
				switch (((char)valueBytes[i]))
				{
				case '%':
					// A '%' with fewer than two bytes after it, as at the end of "a%4", adds one
					// replacement sequence and ends the loop, dropping what followed.
					if (i + 2 >= valueBytes.Length)
					{
						tempByteHolder.Add((byte)239);
						tempByteHolder.Add((byte)191);
						tempByteHolder.Add((byte)189);
						i = valueBytes.Length;
						continue;
					}
					hex1 = char.ToUpperInvariant((char)(valueBytes[i + 1] & 255));
					hex2 = char.ToUpperInvariant((char)(valueBytes[i + 2] & 255));
					// The escape always consumes three bytes, valid or not, so "%zz" yields one
					// replacement sequence and decoding resumes after it.
					i += 3;
					if (isHex(hex1) && isHex(hex2))
					{
						int intValue = Utils.ParseInt(hex1.ToString() + hex2.ToString(), 16);
						tempByteHolder.Add((byte)intValue);
					}
					else
					{
						tempByteHolder.Add((byte)239);
						tempByteHolder.Add((byte)191);
						tempByteHolder.Add((byte)189);
					}
					break;
				case '+':
					// '+' decodes to byte 32, an ASCII space.
					tempByteHolder.Add((byte)32);
					i++;
					break;
				default:
					tempByteHolder.Add(valueBytes[i]);
					i++;
					break;
				}
			}
			byte[] converted = new byte[tempByteHolder.Count];
			for (i = 0; i < tempByteHolder.Count; i++)
			{
				converted[i] = tempByteHolder[i];
			}
			UnicodeString s = StringView.of(System.Text.Encoding.UTF8.GetString(converted));
			Saxon.Ejava.lang.StringBuilder b = new Saxon.Ejava.lang.StringBuilder();
			Saxon.Hej.z.IntIterator iter = s.codePoints();
			while (iter.hasNext())
			{
				int ch = iter.next();
				// Checking after decoding also catches escapes such as "%00", which decode to a
				// control character XML 1.0 forbids.
				if (Saxon.Hej.serialize.charcode.XMLCharacterData.isValid10(ch))
				{
					b.appendCodePoint(ch);
				}
				else
				{
					b.appendCodePoint(65533);
				}
			}
			return b.ToString();
		}
	}
}
