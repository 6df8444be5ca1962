/*
 * Turns a character description into a string. Two-character backslash escapes \n, \t and \r, and
 * '#'-prefixed decimal or '#x' hexadecimal code points are handled inline. Anything else is looked
 * up as a name in a table loaded once from the entities.txt resource, and the entry's text is
 * returned. Unrecognised forms reach invalid, which always throws FOCH0005.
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
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Hej.value;
using Saxon.Impl.Helpers;

namespace Saxon.Eej.functions.qt4
{
	public class CharFn : SystemFunction
	{
		/// <summary>
		/// Name-to-text table shared by all instances; it stays null until the first entity lookup
		/// builds it.
		/// </summary>
		private static Dictionary<UnicodeString, UnicodeString> ENTITIES = null;

		/// <summary>
		/// Key under which build stores a newline before it reads the file.
		/// </summary>
		public static UnicodeString NewLineName = BMPString.of("NewLine");

		public override Sequence call(XPathContext context, Sequence[] arguments)
		{
			UnicodeString name = ((StringValue)arguments[0].head()).getUnicodeStringValue();
			if (!name.isEmpty())
			{
				int firstChar = name.codePointAt(0);
				// Only exactly two characters count as an escape. A longer name starting with a
				// backslash, or a lone '#', falls through to the entity lookup.
				if (firstChar == '\\' && name.length() == 2)
				{
					switch (name.codePointAt(1))
					{
					case 'n':
						return new StringValue(new UnicodeChar(10));
					case 't':
						return new StringValue(new UnicodeChar(9));
					case 'r':
						return new StringValue(new UnicodeChar(13));
					default:
						return invalid(name);
					}
				}
				else if (firstChar == '#' && name.length() >= 2)
				{
					try
					{
						int code;
						// '#x41' is parsed as hex 41 and '#65' as decimal 65; the resulting code
						// must also pass the configuration's valid-character check.
						if (name.codePointAt(1) == 'x')
						{
							code = Utils.ParseInt(name.substring(2).ToString(), 16);
						}
						else
						{
							code = Utils.ParseInt(name.substring(1).ToString(), 10);
						}
						if (!context.getConfiguration().getValidCharacterChecker().test(code))
						{
							throw new XPathException("Character supplied to fn:char is not a valid XML character: " + name, "FOCH0005");
						}
						return new StringValue(new UnicodeChar(code));
					}
					catch (Saxon.Ejava.lang.NumberFormatException)
					{
						// invalid always throws, so control does not continue past this handler.
						invalid(name);
					}
				}
				else
				{
					return new StringValue(readEntity(name));
				}
			}
			return invalid(name);
		}

		public Sequence invalid(UnicodeString name)
		{
			throw new XPathException("Invalid argument to fn:char(): " + Err.wrap(name.ToString()), "FOCH0005");
		}

		public UnicodeString readEntity(UnicodeString name)
		{
			// The lock lets only one thread build the table, on first use.
			lock (typeof(CharFn))
			{
				if (ENTITIES == null)
				{
					build();
				}
			}
			UnicodeString it = MapUtils.Get<UnicodeString, UnicodeString>(ENTITIES, name);
			if (it == null)
			{
				// A name with no entry raises FOCH0005 through invalid.
				invalid(name);
			}
			return it;
		}

		private static void build()
		{
			ENTITIES = new Dictionary<UnicodeString, UnicodeString>(2500);
			MapUtils.Put<UnicodeString, UnicodeString>(ENTITIES, NewLineName, new UnicodeChar(10));
			var ins = Saxon.Hej.Version.platform.locateResource("entities.txt", new List<string>());
			if (ins == null)
			{
				throw new Exception("Unable to read entities.txt file");
			}
			LineNumberReader reader = new LineNumberReader(new System.IO.StreamReader(ins, System.Text.Encoding.UTF8), 2048);
			try
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					// Each line is split at its first '=': the text before it is the name and the
					// text after it is the value.
					int i = line.IndexOf('=');
					string name = line.Substring(0, i);
					UnicodeString value = StringTool.fromCharSequence(line.Substring(i + 1));
					// Single-character values are stored as UnicodeChar.
					if (value.length() == 1)
					{
						value = new UnicodeChar(value.codePointAt(0));
					}
					MapUtils.Put<UnicodeString, UnicodeString>(ENTITIES, new Twine8(name), value);
				}
				reader.Close();
			}
			catch (System.IO.IOException e)
			{
				throw new Exception("Failed to read entities.txt file", e);
			}
		}
	}
}
