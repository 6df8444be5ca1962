/*
 * Maps gl-cor:entityInformation and its nested address, accountant and contact structures for
 * XmlSerializer. Each property stands for one child element, and every leaf is its own wrapper
 * type. XmlSerializer writes the elements in declaration order, so moving a property changes the
 * output order. Null properties are left out when writing. When reading, an element with the right
 * local name but a different namespace is skipped, and its property stays null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

/// <summary>
/// gl-cor:entityInformation: the taxpayer's contact data, identifiers, address, fiscal year and
/// accountants; all children are in the bus namespace.
/// </summary>
[XmlType("EntityInformation")]
public class EntityInformation
{
    [XmlElement("entityPhoneNumber", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public EntityPhoneNumber EntityPhoneNumber { get; set; }

    [XmlElement("entityFaxNumberStructure", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public EntityFaxNumberStructure EntityFaxNumberStructure { get; set; }

    [XmlElement("entityEmailAddressStructure", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public EntityEmailAddressStructure EntityEmailAddressStructure { get; set; }

    /// <summary>
    /// XmlElement on a List means repeated organizationIdentifiers elements directly under
    /// entityInformation, with no wrapper element. Each occurrence becomes one list item on read,
    /// and a null or empty list writes nothing.
    /// </summary>
    [XmlElement("organizationIdentifiers", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public List<OrganizationIdentifiers> OrganizationIdentifiers { get; set; }

    [XmlElement("organizationAddress", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public OrganizationAddress OrganizationAddress { get; set; }

    [XmlElement("entityWebSite", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public EntityWebSite EntityWebSite { get; set; }

    [XmlElement("businessDescription", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public BusinessDescription BusinessDescription { get; set; }

    [XmlElement("fiscalYearStart", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public FiscalYearStart FiscalYearStart { get; set; }

    [XmlElement("fiscalYearEnd", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public FiscalYearEnd FiscalYearEnd { get; set; }

    /// <summary>
    /// Works like OrganizationIdentifiers: each repeated accountantInformation element is one
    /// accountant, with no wrapper element.
    /// </summary>
    [XmlElement("accountantInformation", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public List<AccountantInformation> AccountantInformation { get; set; }
}

/// <summary>
/// The taxpayer's address. Each part is a separate wrapper element in the bus namespace, written in
/// the order of the properties.
/// </summary>
[XmlType("OrganizationAddress")]
public class OrganizationAddress
{
    [XmlElement("organizationBuildingNumber", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public OrganizationBuildingNumber OrganizationBuildingNumber { get; set; }

    [XmlElement("organizationAddressStreet", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public OrganizationAddressStreet OrganizationAddressStreet { get; set; }

    [XmlElement("organizationAddressCity", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public OrganizationAddressCity OrganizationAddressCity { get; set; }

    [XmlElement("organizationAddressZipOrPostalCode", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public OrganizationAddressZipOrPostalCode OrganizationAddressZipOrPostalCode { get; set; }

    [XmlElement("organizationAddressCountry", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public OrganizationAddressCountry OrganizationAddressCountry { get; set; }
}

/// <summary>
/// One accountant. Name, address, engagement description and contact data are each optional
/// elements; a null one is not written.
/// </summary>
[XmlType("AccountantInformation")]
public class AccountantInformation
{
    [XmlElement("accountantName", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public AccountantName AccountantName { get; set; }

    [XmlElement("accountantAddress", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public AccountantAddress AccountantAddress { get; set; }

    [XmlElement("accountantEngagementTypeDescription", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public AccountantEngagementTypeDescription AccountantEngagementTypeDescription { get; set; }

    [XmlElement("accountantContactInformation", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public AccountantContactInformation AccountantContactInformation { get; set; }
}

/// <summary>
/// The same address parts as OrganizationAddress but under accountant element names. The two types
/// are not interchangeable when serialized.
/// </summary>
[XmlType("AccountantAddress")]
public class AccountantAddress
{
    [XmlElement("accountantBuildingNumber", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public AccountantBuildingNumber AccountantBuildingNumber { get; set; }

    [XmlElement("accountantStreet", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public AccountantStreet AccountantStreet { get; set; }

    [XmlElement("accountantCity", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public AccountantCity AccountantCity { get; set; }

    [XmlElement("accountantZipOrPostalCode", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public AccountantZipOrPostalCode AccountantZipOrPostalCode { get; set; }

    [XmlElement("accountantCountry", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public AccountantCountry AccountantCountry { get; set; }
}

/// <summary>
/// Phone, fax and email of an accountant. Each is written only when set.
/// </summary>
[XmlType("AccountantContactInformation")]
public class AccountantContactInformation
{
    [XmlElement("accountantContactPhone", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public AccountantContactPhone AccountantContactPhone { get; set; }

    [XmlElement("accountantContactFax", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public AccountantContactFax AccountantContactFax { get; set; }

    [XmlElement("accountantContactEmail", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public AccountantContactEmail AccountantContactEmail { get; set; }
}
