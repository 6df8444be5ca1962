/*
 * Defines the object model that XmlSerializer maps to and from an XBRL GL instance document. Xbrli
 * is the root element and holds a schema reference, one context, a list of units and the
 * accounting entries, and the nested classes mirror the child elements down to the leaf facts.
 * Leaf classes carry their content as XML text plus contextRef or unitRef attributes, while
 * container classes keep private backing fields behind virtual properties. Most of those setters
 * turn an assigned null into a fresh empty object, but the backing fields still start as null
 * until something assigns them. Element and attribute names and namespaces come only from the
 * serialization attributes, so renaming a C# member does not change the XML.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models
{
	/// <summary>
	/// Root element xbrl in the XBRL instance namespace. XmlRoot fixes the document element's name
	/// and namespace, while XmlType only names the type for the serializer.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("Xbrli")]
	[System.Xml.Serialization.XmlRootAttribute(ElementName = "xbrl", Namespace = "http://www.xbrl.org/2003/instance")]
	public class Xbrli
	{
		/// <summary>
		/// None of these fields has an initializer, so every property of a freshly constructed
		/// Xbrli reads as null until its setter runs.
		/// </summary>
		private SchemaRef _schemaRef;
		private Context _context;
		private List<Unit> _unit;
		private AccountingEntries _accountingEntries;
		/// <summary>
		/// XmlSerializer writes every prefix in this collection as an xmlns declaration on the root
		/// element, so child elements in those namespaces reuse the prefixes instead of each
		/// carrying its own declaration.
		/// </summary>
		[XmlNamespaceDeclarations]
		public System.Xml.Serialization.XmlSerializerNamespaces xmlns = new System.Xml.Serialization.XmlSerializerNamespaces();

		/// <summary>
		/// The constructor fills the prefix table before any serialization. Without an entry,
		/// elements in that namespace would be declared by the serializer itself rather than under
		/// these prefixes.
		/// </summary>
		public Xbrli()
		{
			xmlns.Add("xbrli", "http://www.xbrl.org/2003/instance");
			xmlns.Add("iso639", "http://www.xbrl.org/2005/iso639");
			xmlns.Add("link", "http://www.xbrl.org/2003/linkbase");
			xmlns.Add("gl-bus", "http://www.xbrl.org/int/gl/bus/2006-10-25");
			xmlns.Add("xlink", "http://www.w3.org/1999/xlink");
			xmlns.Add("gl-cor", "http://www.xbrl.org/int/gl/cor/2006-10-25");
			xmlns.Add("gl-plt", "http://www.xbrl.org/int/gl/plt/2006-10-25");
			// Measure text such as "xbrli:pure" or "iso4217:TRY" is a plain string, so the
			// serializer does not check it. Those prefixes resolve only because the declarations
			// above are on the root.
			xmlns.Add("iso4217", "http://www.xbrl.org/2003/iso4217");
		}
		[System.Xml.Serialization.XmlElementAttribute("schemaRef", Namespace = "http://www.xbrl.org/2003/linkbase")]
		public virtual SchemaRef SchemaRef
		{
			get
			{
				return _schemaRef;
			}
			// Assigning null does not clear the reference; it installs an empty SchemaRef. Most
			// setters in this file follow the same null-to-empty pattern.
			set
			{
				if (value != null)
				{
					_schemaRef = value;
				}
				else
				{
					_schemaRef = new SchemaRef();
				}
			}
		}
		[System.Xml.Serialization.XmlElementAttribute("context", Namespace = "http://www.xbrl.org/2003/instance")]
		public virtual Context Context
		{
			get
			{
				return _context;
			}
			set
			{
				if (value != null)
				{
					_context = value;
				}
				else
				{
					_context = new Context();
				}
			}
		}
		[System.Xml.Serialization.XmlElementAttribute("unit", Namespace = "http://www.xbrl.org/2003/instance")]
		public virtual List<Unit> Unit
		{
			get
			{
				return _unit;
			}
			// Assigning null does not give an empty list. It rebuilds the two default units below,
			// so code that sets null to clear the units ends up with two entries.
			set
			{
				if (value != null)
				{
					_unit = value;
				}
				else
				{
					var unit = new List<Unit>();
					// The id "try" only repeats the default that the Unit constructor already
					// sets. In the next line the initializer replaces it with "countable", because
					// object initializers run after the constructor.
					unit.Add(new Unit() { id = "try", Measure = new() { Value = "iso4217:TRY" } });
					unit.Add(new Unit() { id = "countable", Measure = new() { Value = "xbrli:pure" } });
					_unit = unit;
				}
			}
		}
		[System.Xml.Serialization.XmlElementAttribute("accountingEntries", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
		public virtual AccountingEntries AccountingEntries
		{
			get
			{
				return _accountingEntries;
			}
			set
			{
				if (value != null)
				{
					_accountingEntries = value;
				}
				else
				{
					_accountingEntries = new AccountingEntries();
				}
			}
		}
	}

	/// <summary>
	/// The root models a single context. Its id attribute is typed as contextRef, the same type the
	/// leaf facts use for their contextRef attribute, so both sides serialize through one type.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("Context")]
	public class Context
	{
		private Entity _entity;
		private Period _period;

		[System.Xml.Serialization.XmlAttributeAttribute("id")]
		public contextRef id { get; set; }
		[System.Xml.Serialization.XmlElementAttribute("entity", Namespace = "http://www.xbrl.org/2003/instance")]
		public virtual Entity Entity
		{
			get
			{
				return _entity;
			}
			set
			{
				if (value != null)
				{
					_entity = value;
				}
				else
				{
					_entity = new Entity();
				}
			}
		}
		[System.Xml.Serialization.XmlElementAttribute("period", Namespace = "http://www.xbrl.org/2003/instance")]
		public virtual Period Period
		{
			get
			{
				return _period;
			}
			set
			{
				if (value != null)
				{
					_period = value;
				}
				else
				{
					_period = new Period();
				}
			}
		}
	}

	/// <summary>
	/// Three setters here ignore null: NumberOfEntries, MeasurableQuantity and
	/// IdentifierAuthorityCode. Assigning null leaves the previous value in place, and because the
	/// fields start null, an unset property stays null and the serializer omits its element.
	/// UniqueID instead follows the null-to-empty pattern.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("Segment")]
	public class Segment
	{
		private NumberOfEntries _numberOfEntries;
		private UniqueID _uniqueID;
		private MeasurableQuantity _measurableQuantity;
		private IdentifierAuthorityCode _identifierAuthorityCode;
		[System.Xml.Serialization.XmlElementAttribute("numberOfEntries", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
		public virtual NumberOfEntries NumberOfEntries
		{
			get
			{
				return _numberOfEntries;
			}
			set
			{
				if (value != null)
				{
					_numberOfEntries = value;
				}
			}
		}
		[System.Xml.Serialization.XmlElementAttribute("uniqueID", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
		public virtual UniqueID UniqueID
		{
			get
			{
				return _uniqueID;
			}
			set
			{
				if (value != null)
				{
					_uniqueID = value;
				}
				else
				{
					_uniqueID = new UniqueID();
				}
			}
		}
		[System.Xml.Serialization.XmlElementAttribute("measurableQuantity", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
		public virtual MeasurableQuantity MeasurableQuantity
		{
			get
			{
				return _measurableQuantity;
			}
			set
			{
				if (value != null)
				{
					_measurableQuantity = value;
				}
			}
		}
		[System.Xml.Serialization.XmlElementAttribute("identifierAuthorityCode", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
		public virtual IdentifierAuthorityCode IdentifierAuthorityCode
		{
			get
			{
				return _identifierAuthorityCode;
			}
			set
			{
				if (value != null)
				{
					_identifierAuthorityCode = value;
				}
			}
		}
	}


	/// <summary>
	/// Numeric fact held as an int. XmlText writes the number as the element's text in
	/// culture-independent form, and empty or non-numeric text fails when read back.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("NumberOfEntries")]
	public class NumberOfEntries
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public int Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("unitRef")]
		public unitRef unitRef { get; set; }
	}

	[System.Xml.Serialization.XmlTypeAttribute("MeasurableQuantity")]
	public class MeasurableQuantity
	{
		/// <summary>
		/// decimal keeps the quantity exact in base ten, so a value such as 0.1 round-trips without
		/// binary floating-point error.
		/// </summary>
		[System.Xml.Serialization.XmlTextAttribute()]
		public decimal Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("unitRef")]
		public unitRef unitRef { get; set; }
	}

	[System.Xml.Serialization.XmlTypeAttribute("Identifier")]
	public class Identifier
	{
		/// <summary>
		/// The constructor presets the scheme URI, so each identifier serializes with a scheme
		/// attribute unless the caller changes it. Setting scheme to null drops the attribute
		/// entirely.
		/// </summary>
		public Identifier()
		{
			scheme = "http://www.gib.gov.tr";
		}

		/// <summary>
		/// Because a namespace is given, the attribute is namespace-qualified. It is written under
		/// the xbrli prefix declared on the root rather than as a bare scheme attribute.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("scheme", Namespace = "http://www.xbrl.org/2003/instance")]
		public string scheme { get; set; }
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
	}

	/// <summary>
	/// A period here holds only an instant, and nothing models a start and end. A null Instant
	/// omits the instant element.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("Period")]
	public class Period
	{
		[System.Xml.Serialization.XmlElementAttribute("instant", Namespace = "http://www.xbrl.org/2003/instance")]
		public Instant Instant { get; set; }
	}


	[System.Xml.Serialization.XmlTypeAttribute("Instant")]
	public class Instant
	{
		/// <summary>
		/// The date is kept as a string, so its format is whatever the caller stores; the
		/// serializer neither parses nor checks it.
		/// </summary>
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
	}

	[System.Xml.Serialization.XmlTypeAttribute("Unit")]
	public class Unit
	{
		private Measure _measure;
		/// <summary>
		/// Every new Unit starts with id "try", so a unit created without an explicit id still
		/// carries one.
		/// </summary>
		public Unit()
		{
			id = "try";
		}

		[System.Xml.Serialization.XmlAttributeAttribute("id")]
		public string id { get; set; }
		[System.Xml.Serialization.XmlElementAttribute("measure", Namespace = "http://www.xbrl.org/2003/instance")]
		public virtual Measure Measure
		{
			get
			{
				return _measure;
			}
			// A null measure becomes an empty Measure, which serializes as a measure element with
			// no text.
			set
			{
				if (value != null)
				{
					_measure = value;
				}
				else
				{
					_measure = new Measure();
				}
			}
		}
	}


	[System.Xml.Serialization.XmlTypeAttribute("Measure")]
	public class Measure
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
	}

	/// <summary>
	/// Each entryHeader in the list becomes a separate repeated element directly under
	/// accountingEntries, with no wrapper element. This is because the list property carries
	/// XmlElement rather than XmlArray.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("AccountingEntries")]
	public class AccountingEntries
	{
		private DocumentInfo _documentInfo;
		private EntityInformation _entityInformation;
		private List<EntryHeader> _entryHeader;
		[System.Xml.Serialization.XmlElementAttribute("documentInfo", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
		public virtual DocumentInfo DocumentInfo
		{
			get
			{
				return _documentInfo;
			}
			set
			{
				if (value != null)
				{
					_documentInfo = value;
				}
				else
				{
					_documentInfo = new DocumentInfo();
				}
			}
		}
		[System.Xml.Serialization.XmlElementAttribute("entityInformation", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
		public virtual EntityInformation EntityInformation
		{
			get
			{
				return _entityInformation;
			}
			set
			{
				if (value != null)
				{
					_entityInformation = value;
				}
				else
				{
					_entityInformation = new EntityInformation();
				}
			}
		}
		[System.Xml.Serialization.XmlElementAttribute("entryHeader", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
		public virtual List<EntryHeader> EntryHeader
		{
			get
			{
				return _entryHeader;
			}
			// Null is swapped for an empty list, which serializes to no entryHeader elements at
			// all rather than an empty container.
			set
			{
				if (value != null)
				{
					_entryHeader = value;
				}
				else
				{
					_entryHeader = new List<EntryHeader>();
				}
			}
		}
	}

	/// <summary>
	/// The text content is an entriesType value rather than a string, so the serializer writes and
	/// reads whatever text representation that type defines.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("EntriesType")]
	public class EntriesType
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public entriesType Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
	}


	/// <summary>
	/// This and the following leaf classes share one shape: string content as element text plus a
	/// contextRef attribute. A null Value produces an element with no text.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("UniqueID")]
	public class UniqueID
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
	}

	[System.Xml.Serialization.XmlTypeAttribute("IdentifierAuthorityCode")]
	public class IdentifierAuthorityCode
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
	}

	[System.Xml.Serialization.XmlTypeAttribute("Language")]
	public class Language
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
	}


	[System.Xml.Serialization.XmlTypeAttribute("CreationDate")]
	public class CreationDate
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
	}

	[System.Xml.Serialization.XmlTypeAttribute("Creator")]
	public class Creator
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
	}


	[System.Xml.Serialization.XmlTypeAttribute("EntriesComment")]
	public class EntriesComment
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
	}


	[System.Xml.Serialization.XmlTypeAttribute("PeriodCoveredStart")]
	public class PeriodCoveredStart
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
	}

	[System.Xml.Serialization.XmlTypeAttribute("PeriodCoveredEnd")]
	public class PeriodCoveredEnd
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
	}

	[System.Xml.Serialization.XmlTypeAttribute("SourceApplication")]
	public class SourceApplication
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
	}

	/// <summary>
	/// Groups a phone number with its description. Both setters replace null with an empty object,
	/// so after null is assigned the pair still serializes as empty child elements.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("EntityPhoneNumber")]
	public class EntityPhoneNumber
	{
		private PhoneNumberDescription _phoneNumberDescription;
		private PhoneNumber _phoneNumber;
		[System.Xml.Serialization.XmlElementAttribute("phoneNumberDescription", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
		public virtual PhoneNumberDescription PhoneNumberDescription
		{
			get
			{
				return _phoneNumberDescription;
			}
			set
			{
				if (value != null)
				{
					_phoneNumberDescription = value;
				}
				else
				{
					_phoneNumberDescription = new PhoneNumberDescription();
				}
			}
		}
		[System.Xml.Serialization.XmlElementAttribute("phoneNumber", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
		public virtual PhoneNumber PhoneNumber
		{
			get
			{
				return _phoneNumber;
			}
			set
			{
				if (value != null)
				{
					_phoneNumber = value;
				}
				else
				{
					_phoneNumber = new PhoneNumber();
				}
			}
		}
	}

	[System.Xml.Serialization.XmlTypeAttribute("PhoneNumberDescription")]
	public class PhoneNumberDescription
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
	}

	[System.Xml.Serialization.XmlTypeAttribute("PhoneNumber")]
	public class PhoneNumber
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
	}

	/// <summary>
	/// Wrapper that only nests entityFaxNumber one level deeper in the bus namespace; it adds no
	/// data of its own.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("EntityFaxNumberStructure")]
	public class EntityFaxNumberStructure
	{
		private EntityFaxNumber _entityFaxNumber;
		[System.Xml.Serialization.XmlElementAttribute("entityFaxNumber", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
		public virtual EntityFaxNumber EntityFaxNumber
		{
			get
			{
				return _entityFaxNumber;
			}
			set
			{
				if (value != null)
				{
					_entityFaxNumber = value;
				}
				else
				{
					_entityFaxNumber = new EntityFaxNumber();
				}
			}
		}
	}


	[System.Xml.Serialization.XmlTypeAttribute("EntityFaxNumber")]
	public class EntityFaxNumber
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
	}

	/// <summary>
	/// Same wrapper shape as the fax structure, holding a single entityEmailAddress element.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("EntityEmailAddressStructure")]
	public class EntityEmailAddressStructure
	{
		private EntityEmailAddress _entityEmailAddress;
		[System.Xml.Serialization.XmlElementAttribute("entityEmailAddress", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
		public virtual EntityEmailAddress EntityEmailAddress
		{
			get
			{
				return _entityEmailAddress;
			}
			set
			{
				if (value != null)
				{
					_entityEmailAddress = value;
				}
				else
				{
					_entityEmailAddress = new EntityEmailAddress();
				}
			}
		}
	}


	/// <summary>
	/// Batch identifier and description follow the common leaf shape; both are free text tied to a
	/// context through contextRef.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("BatchID")]
	public class BatchID
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
	}


	[System.Xml.Serialization.XmlTypeAttribute("BatchDescription")]
	public class BatchDescription
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
	}

	[System.Xml.Serialization.XmlTypeAttribute("EntityEmailAddress")]
	public class EntityEmailAddress
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
	}


	/// <summary>
	/// Pairs an organization identifier with its description, both in the bus namespace. Assigning
	/// null to either yields an empty object rather than removing the element.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("OrganizationIdentifiers")]
	public class OrganizationIdentifiers
	{
		private OrganizationIdentifier _organizationIdentifier;
		private OrganizationDescription _organizationDescription;
		[System.Xml.Serialization.XmlElementAttribute("organizationIdentifier", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
		public virtual OrganizationIdentifier OrganizationIdentifier
		{
			get
			{
				return _organizationIdentifier;
			}
			set
			{
				if (value != null)
				{
					_organizationIdentifier = value;
				}
				else
				{
					_organizationIdentifier = new OrganizationIdentifier();
				}
			}
		}
		[System.Xml.Serialization.XmlElementAttribute("organizationDescription", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
		public virtual OrganizationDescription OrganizationDescription
		{
			get
			{
				return _organizationDescription;
			}
			set
			{
				if (value != null)
				{
					_organizationDescription = value;
				}
				else
				{
					_organizationDescription = new OrganizationDescription();
				}
			}
		}
	}


	/// <summary>
	/// Leaf fact for the identifier half of the pair above. The serializer does not restrict its
	/// content to any format, since it is an unchecked string.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("OrganizationIdentifier")]
	public class OrganizationIdentifier
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
	}


	/// <summary>
	/// Leaf fact for the description half of the pair, with the same text-plus-contextRef shape as
	/// the identifier.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("OrganizationDescription")]
	public class OrganizationDescription
	{
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute("contextRef")]
		public contextRef contextRef { get; set; }
	}
}
