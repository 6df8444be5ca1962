/*
 * Builds a URI string from a map whose keys follow uriStructureRecord, appending scheme,
 * authority, path, query and fragment in that order. For each part the structured keys win over
 * the flat one: userinfo, host and port over authority, path-segments over path, and
 * query-parameters over query. Structured parts go through URIFunctions' encoding helpers, while
 * flat authority, path and query strings are copied as given. The inherited settings hierarchical,
 * allowDeprecatedFeatures, omitDefaultPorts, pathSeparator and querySeparator are read after
 * checkOptions(arguments) runs. call itself may also assign hierarchical.
 */
using System;
using System.Collections.Generic;
using Saxon.Eej.functions;
using Saxon.Hej.expr;
using Saxon.Hej.functions;
using Saxon.Hej.ma.map;
using KeyValuePair = Saxon.Hej.ma.map.KeyValuePair;
using Saxon.Hej.om;
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Hej.value;
using Saxon.Impl.Helpers;

namespace Saxon.Eej.functions.qt4
{
	public class BuildURI : URIFunctions
	{
		/// <summary>
		/// Type of the query-parameters entry: string keys, each mapped to zero or more strings.
		/// </summary>
		private static readonly MapType STRING_MAP_TYPE = new MapType((PlainType)BuiltInAtomicType.STRING, SequenceType.STRING_SEQUENCE);

		/// <summary>
		/// Describes the accepted input map; every listed field is optional, and being extensible
		/// the record also admits keys not listed here.
		/// </summary>
		public static RecordTest uriStructureRecord = RecordTest.extensible(new RecordTest.Field[] { f("uri", SequenceType.SINGLE_STRING, true), f("scheme", SequenceType.SINGLE_STRING, true), f("authority", SequenceType.SINGLE_STRING, true), f("userinfo", SequenceType.SINGLE_STRING, true), f("host", SequenceType.SINGLE_STRING, true), f("port", SequenceType.SINGLE_STRING, true), f("path", SequenceType.SINGLE_STRING, true), f("query", SequenceType.SINGLE_STRING, true), f("fragment", SequenceType.SINGLE_STRING, true), f("path-segments", SequenceType.STRING_SEQUENCE, true), f("query-parameters", SequenceType.one(STRING_MAP_TYPE), true) });

		private static RecordTest.Field f(string name, SequenceType type, bool optional)
		{
			return new RecordTest.Field(name, type, optional);
		}

		public override Sequence call(XPathContext context, Sequence[] arguments)
		{
			MapItem request = (MapItem)arguments[0].head();
			checkOptions(arguments);
			Saxon.Ejava.lang.StringBuilder builder = new Saxon.Ejava.lang.StringBuilder();
			string scheme = "";
			if (request.get(URIFunctions.SCHEME) != null)
			{
				scheme = request.get(URIFunctions.SCHEME).getStringValue();
				builder.append(scheme);
				// A scheme in nonHierarchicalSchemes switches to the ':' separator and leaves the
				// first path segment unencoded, unless the request's hierarchical entry overrides
				// this just below.
				if (URIFunctions.nonHierarchicalSchemes.Contains(request.get(URIFunctions.SCHEME).getStringValue()))
				{
					hierarchical = false;
				}
			}
			if (request.get(URIFunctions.HIERARCHICAL) != null)
			{
				hierarchical = request.get(URIFunctions.HIERARCHICAL).effectiveBooleanValue();
			}
			// Nothing is written for an absent or empty scheme, so the result then starts with the
			// authority or path.
			if (!"".Equals(scheme))
			{
				if (hierarchical)
				{
					builder.append("://");
				}
				else
				{
					builder.append(":");
				}
			}

			// Any one of userinfo, host or port is enough to build the authority from parts; the
			// missing ones count as empty strings.
			if (request.get(URIFunctions.USERINFO) != null || request.get(URIFunctions.HOST) != null || request.get(URIFunctions.PORT) != null)
			{
				string userInfo = request.get(URIFunctions.USERINFO) == null ? "" : request.get(URIFunctions.USERINFO).getStringValue();
				string host = request.get(URIFunctions.HOST) == null ? "" : request.get(URIFunctions.HOST).getStringValue();
				string port = request.get(URIFunctions.PORT) == null ? "" : request.get(URIFunctions.PORT).getStringValue();
				// Unless deprecated features are allowed, userinfo with a colon anywhere but at
				// its end is dropped: "user:secret" gives no userinfo, while "user:" and "user"
				// are kept and followed by '@'.
				if (!allowDeprecatedFeatures)
				{
					int at = userInfo.IndexOf(":");
					if (at >= 0 && at != userInfo.Length - 1)
					{
						userInfo = "";
					}
				}
				if (!"".Equals(userInfo))
				{
					builder.append(userInfo).append("@");
				}
				builder.append(host);
				// The port follows ':' unless omitDefaultPorts is set and defaultPorts maps this
				// scheme to exactly the same port string; with no entry for the scheme the port is
				// written.
				if (!"".Equals(port) && (!omitDefaultPorts || !URIFunctions.defaultPorts.ContainsKey(scheme) ||
							 !port.Equals(Saxon.Impl.Helpers.MapUtils.Get<string, string>(URIFunctions.defaultPorts, scheme))))
				{
					builder.append(":").append(port);
				}
			}
			else
			{
				// Used only when none of userinfo, host and port are present; an absent authority
				// adds nothing.
				builder.append(request.get(URIFunctions.AUTHORITY) == null ? "" : request.get(URIFunctions.AUTHORITY).getStringValue());
			}

			if (request.get(URIFunctions.PATH_SEGMENTS) != null)
			{
				GroundedValue pathSegments = request.get(URIFunctions.PATH_SEGMENTS);
				// An empty sequence of segments gives an empty path.
				if (pathSegments.getLength() > 0)
				{
					// Only the first segment depends on hierarchical; later segments are always
					// encoded and joined with pathSeparator, so ("", "a", "b") gives an empty
					// first segment, then separator, a, separator, b.
					builder.append(hierarchical ? encodePathSegment(pathSegments.itemAt(0)) : pathSegments.itemAt(0).getStringValue());
				}
				for (int i = 1; i < pathSegments.getLength(); i++)
				{
					builder.append(pathSeparator);
					builder.append(encodePathSegment(pathSegments.itemAt(i)));
				}
			}
			else if (request.get(URIFunctions.PATH) != null)
			{
				builder.append(request.get(URIFunctions.PATH).getStringValue());
			}

			if (request.get(URIFunctions.QUERY_PARAMETERS) != null)
			{
				var qp = (MapItem)request.get(URIFunctions.QUERY_PARAMETERS);
				// The first entry written gets '?', and every later one gets querySeparator; an
				// entry whose key and value are both absent writes nothing.
				char ch = '?';
				foreach (KeyValuePair kvp in qp.keyValuePairs())
				{
					if (kvp.key != null || kvp.value != null)
					{
						builder.append(ch);
						ch = querySeparator;
						// A key with values yields one key=value pair per value, so {"q": ("x",
						// "y")} gives q=x, querySeparator, q=y. A key with no values yields the
						// bare key. An empty or absent key yields only the encoded value.
						if (kvp.key != null && kvp.key.getStringValue().Length != 0)
						{
							if (kvp.value != null && kvp.value.getLength() > 0)
							{
								for (int i = 0; i < kvp.value.getLength(); i++)
								{
									if (i > 0)
									{
										builder.append(ch);
									}
									builder.append(encodeQueryPart(kvp.key));
									builder.append("=");
									builder.append(encodeQueryPart(kvp.value.itemAt(i)));
								}
							}
							else
							{
								builder.append(encodeQueryPart(kvp.key));
							}
						}
						else
						{
							builder.append(encodeQueryPart(kvp.value));
						}
					}
				}
			}
			else if (request.get(URIFunctions.QUERY) != null)
			{
				// A flat query string is appended after '?' without encoding.
				builder.append("?").append(request.get(URIFunctions.QUERY).getStringValue());
			}

			if (request.get(URIFunctions.FRAGMENT) != null)
			{
				// Unlike the flat path and query, the fragment goes through
				// encodeFragmentIdentifier before '#' is prepended.
				builder.append("#").append(encodeFragmentIdentifier(request.get(URIFunctions.FRAGMENT)));
			}

			return new StringValue(builder.ToString());
		}
	}
}
