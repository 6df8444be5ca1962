/*
 * Turns a branch, its owning account and the account's accountants into one ELedgerDocument object
 * graph for an e-ledger XBRL file. GetELedgerDocument first builds the whole tree in one object
 * initializer. That pass fills the units, schema reference, context, document info and branch
 * contact and address facts, and leaves the organization-identifier and accountant lists empty. It
 * then appends the organization identifiers, replaces the empty entries comment with a generated
 * Turkish sentence, and adds one accountant block per accountant. EntryHeader is only constructed
 * with `new()`, and nothing here adds to it.
 */
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.Common.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Briravan.ELedger.Desktop.Application.Common.Extensions
{
    /// <summary>
    /// E-Defter XML dosyasını oluşturmak için gerekli ELedgerDocument objesini 
    /// AccountInformationBranchDto, AccountDto ve AccountAccountantDto objelerine göre üretir.
    /// </summary>
    public static class AccountInformationExtensions
    {
        /// <summary>
        /// Builds the XBRL ledger document for one branch; contextRef decides the ledger kind, journal_context
        /// giving the journal (yevmiyedefter) and any other value the general ledger (buyukdefter),
        /// and it is stamped on every element so all facts point at the same context.
        /// </summary>
        public static ELedgerDocument GetELedgerDocument(
            this AccountInformationBranchDto branch,
            contextRef contextRef,
            AccountDto account,
            ICollection<AccountAccountantDto> accountants,
            DateTime periodCoveredStart,
            DateTime periodCoveredEnd,
            string uniqueId)
        {
            // The local clock is formatted once as yyyy-MM-dd (ConvertToYearMonthDay with its
            // default "-" separator). The same string then serves as both the context's instant
            // and the document's CreationDate, so the two always agree even if the call spans
            // midnight.
            var creationDate = DateTime.Now.ConvertToYearMonthDay();

            // The context id is set to contextRef, which every fact below also carries, so all
            // facts resolve to this one context. Its entity identifier comes from
            // account.PartyIdentification under the gib.gov.tr scheme. Two units are declared:
            // "try" measured as iso4217:TRY and "countable" as xbrli:pure. EntriesComment starts
            // as an empty string and is overwritten further down. When the branch has no
            // FiscalYearStart or FiscalYearEnd, they default to 1 January and 31 December of
            // periodCoveredStart's year. OrganizationIdentifiers and AccountantInformation are
            // created empty here so the later Add calls have a list to fill.
            var ledgerDocument = new ELedgerDocument()
            {
                Xbrli = new Xbrli()
                {
                    Unit = new List<Unit>()
                    {
                        new Unit(){ id = "try",Measure = new Measure(){Value = "iso4217:TRY"}},
                        new Unit(){ id = "countable",Measure = new Measure(){Value = "xbrli:pure"}},
                    },
                    SchemaRef = new SchemaRef()
                    {
                        href = "../xsd/2006-10-25/plt/case-c-b/gl-plt-2006-10-25.xsd",
                        type = "simple"
                    },
                    Context = new Context()
                    {
                        Entity = new Entity()
                        {
                            Identifier = new Identifier()
                            {
                                scheme = "http://www.gib.gov.tr",
                                Value = account.PartyIdentification
                            }
                        },
                        Period = new Period()
                        {
                            Instant = new Instant()
                            {
                                Value = creationDate
                            }
                        },
                        id = contextRef
                    },
                    AccountingEntries = new AccountingEntries()
                    {
                        DocumentInfo = new DocumentInfo()
                        {
                            EntriesType = new EntriesType()
                            {
                                contextRef = contextRef,
                                Value = contextRef == contextRef.journal_context ? entriesType.yevmiyedefter : entriesType.buyukdefter
                            },
                            Language = new Language() { contextRef = contextRef, Value = "iso639:tr" },
                            CreationDate = new CreationDate() { contextRef = contextRef, Value = creationDate },
                            Creator = new Creator() { contextRef = contextRef, Value = account.CreatorName },
                            SourceApplication = new SourceApplication()
                            {
                                contextRef = contextRef,
                                Value = "0000000000##ORNEK KURUM A.Ş.##Örnek Defter Programı##1.0"
                            },
                            PeriodCoveredStart = new PeriodCoveredStart()
                            {
                                contextRef = contextRef,
                                Value = periodCoveredStart.ConvertToYearMonthDay()
                            },
                            PeriodCoveredEnd = new PeriodCoveredEnd()
                            {
                                contextRef = contextRef,
                                Value = periodCoveredEnd.ConvertToYearMonthDay()
                            },
                            EntriesComment = new EntriesComment()
                            {
                                contextRef = contextRef,
                                Value = string.Empty
                            },
                            UniqueID = new UniqueID()
                            {
                                contextRef = contextRef,
                                Value = uniqueId
                            }
                        },
                        EntityInformation = new EntityInformation()
                        {
                            OrganizationIdentifiers = new(),
                            EntityPhoneNumber = new()
                            {
                                PhoneNumber = new PhoneNumber()
                                {
                                    contextRef = contextRef,
                                    Value = branch.Telephone
                                },
                                PhoneNumberDescription = new PhoneNumberDescription()
                                {
                                    contextRef = contextRef,
                                    Value = "main"
                                }
                            },
                            EntityFaxNumberStructure = new EntityFaxNumberStructure()
                            {
                                EntityFaxNumber = new EntityFaxNumber()
                                {
                                    contextRef = contextRef,
                                    Value = branch.Telefax
                                }
                            },
                            EntityEmailAddressStructure = new EntityEmailAddressStructure()
                            {
                                EntityEmailAddress = new EntityEmailAddress()
                                {
                                    contextRef = contextRef,
                                    Value = branch.ElectronicMail
                                }
                            },
                            OrganizationAddress = new OrganizationAddress()
                            {
                                OrganizationAddressCity = new OrganizationAddressCity()
                                {
                                    contextRef = contextRef,
                                    Value = branch.CityName
                                },
                                OrganizationAddressCountry = new OrganizationAddressCountry()
                                {
                                    contextRef = contextRef,
                                    Value = "Türkiye"
                                },
                                OrganizationAddressStreet = new OrganizationAddressStreet()
                                {
                                    contextRef = contextRef,
                                    Value = branch.StreetName
                                },
                                OrganizationAddressZipOrPostalCode = new OrganizationAddressZipOrPostalCode()
                                {
                                    contextRef = contextRef,
                                    Value = branch.PostalZone
                                },
                                OrganizationBuildingNumber = new OrganizationBuildingNumber()
                                {
                                    contextRef = contextRef,
                                    Value = branch.BuildingNumber
                                }
                            },
                            EntityWebSite = new EntityWebSite()
                            {
                                WebSiteURL = new WebSiteURL()
                                {
                                    contextRef = contextRef,
                                    Value = branch.WebsiteUri
                                }
                            },
                            BusinessDescription = new BusinessDescription()
                            {
                                contextRef = contextRef,
                                Value = account.NaceCode
                            },
                            FiscalYearStart = new FiscalYearStart()
                            {
                                contextRef = contextRef,
                                Value = branch.FiscalYearStart.HasValue ?
                                    branch.FiscalYearStart.Value.ConvertToYearMonthDay() :
                                    new DateTime(periodCoveredStart.Year, 1, 1).ConvertToYearMonthDay()
                            },
                            FiscalYearEnd = new FiscalYearEnd()
                            {
                                contextRef = contextRef,
                                Value = branch.FiscalYearEnd.HasValue ?
                                    branch.FiscalYearEnd.Value.ConvertToYearMonthDay() :
                                    new DateTime(periodCoveredStart.Year, 12, 31).ConvertToYearMonthDay()
                            },
                            AccountantInformation = new()
                        },
                        EntryHeader = new()
                    }
                }
            };

            // The account's own identifier is always added first, ahead of any branch identifiers.
            // Its description depends only on the length of PartyIdentification: exactly 10
            // characters gives "Kurum Unvanı", and any other length, such as 11, gives "Adı
            // Soyadı".
            ledgerDocument.Xbrli.AccountingEntries.EntityInformation.OrganizationIdentifiers.Add(new OrganizationIdentifiers()
            {
                OrganizationIdentifier = new OrganizationIdentifier()
                {
                    contextRef = contextRef,
                    Value = account.FullName
                },
                OrganizationDescription = new OrganizationDescription()
                {
                    contextRef = contextRef,
                    Value = account.PartyIdentification.Length == 10 ? "Kurum Unvanı" : "Adı Soyadı"
                }
            });

            // The month name is taken from periodCoveredStart with the tr-TR culture, so it comes
            // out in Turkish. This single name is inserted next to both the start and the end day
            // in the comment below.
            var monthName = periodCoveredStart.ToString("MMMM", CultureInfo.CreateSpecificCulture("tr-TR"));
            // The range text has the shape "{start day} {month} {start year} - {end day} {month}
            // {end year} arası". For example, a start day of 1 and an end day of 31 in the same
            // year give "1 <month> <year> - 31 <month> <year> arası".
            var defaultComment = $"{periodCoveredStart.Day} {monthName} {periodCoveredStart.Year} - {periodCoveredEnd.Day} {monthName} {periodCoveredEnd.Year} arası";
            // Only a non-central branch gets its own identifiers, which are a name entry followed
            // by a number entry. A central branch is identified by the account entry alone.
            if (!branch.IsCentralBranch)
            {
                // The branch name gets " Şubesi" appended and is labelled "Şube Adı". It lands in
                // second position, right after the account identifier.
                ledgerDocument.Xbrli.AccountingEntries.EntityInformation.OrganizationIdentifiers.Add(new OrganizationIdentifiers()
                {
                    OrganizationIdentifier = new OrganizationIdentifier()
                    {
                        contextRef = contextRef,
                        Value = branch.Name + " Şubesi"
                    },
                    OrganizationDescription = new OrganizationDescription()
                    {
                        contextRef = contextRef,
                        Value = "Şube Adı"
                    }
                });
                // The branch code is left-padded with zeros to four characters, so "7" becomes
                // "0007". PadLeft never truncates, so a code of four or more characters such as
                // "12345" is kept as is.
                ledgerDocument.Xbrli.AccountingEntries.EntityInformation.OrganizationIdentifiers.Add(new OrganizationIdentifiers()
                {
                    OrganizationIdentifier = new OrganizationIdentifier()
                    {
                        contextRef = contextRef,
                        Value = branch.Code.PadLeft(4, '0')
                    },
                    OrganizationDescription = new OrganizationDescription()
                    {
                        contextRef = contextRef,
                        Value = "Şube No"
                    }
                });
                // This sentence starts with the date range, then names the account with the "'nin"
                // suffix and the branch, and ends with the ledger kind. The kind is "Yevmiye
                // defteri" when contextRef is journal_context and "büyük defter" otherwise, using
                // the same test as EntriesType.
                var branchComment = $"{defaultComment} {account.FullName}'nin {branch.Name} şubesine ait {(contextRef == contextRef.journal_context ? "Yevmiye defteri" : "büyük defter")}.";
                // This replaces the empty string the initializer put in EntriesComment, so the
                // written comment always names the period, the account and the ledger kind.
                ledgerDocument.Xbrli.AccountingEntries.DocumentInfo.EntriesComment.Value = branchComment;

            }
            else
            {
                // The central-branch variant leaves out the branch name and attaches "'ye ait"
                // directly to the account's full name. The ledger kind is chosen by the same
                // contextRef test.
                var branchComment = $"{defaultComment} {account.FullName}'ye ait {(contextRef == contextRef.journal_context ? "Yevmiye defteri" : "büyük defter")}.";
                ledgerDocument.Xbrli.AccountingEntries.DocumentInfo.EntriesComment.Value = branchComment;
            }

            // One AccountantInformation is appended per accountant, in the collection's
            // enumeration order. An empty collection leaves the list empty, and the accountants
            // argument itself is not modified because iteration runs over a ToList copy.
            accountants.ToList().ForEach((AccountAccountantDto accountant) =>
            {

                // The displayed name joins Title and FullName with a space. The engagement
                // description carries ContractNumber, the country is fixed to "Türkiye", and the
                // phone description is always "bookkeeper".
                ledgerDocument.Xbrli.AccountingEntries.EntityInformation.AccountantInformation.Add(new AccountantInformation()
                {
                    AccountantName = new AccountantName() { contextRef = contextRef, Value = $"{accountant.Title} {accountant.FullName}" },
                    AccountantAddress = new AccountantAddress()
                    {
                        AccountantCity = new AccountantCity() { contextRef = contextRef, Value = accountant.CityName },
                        AccountantBuildingNumber = new AccountantBuildingNumber() { contextRef = contextRef, Value = accountant.BuildingNumber },
                        AccountantStreet = new AccountantStreet() { contextRef = contextRef, Value = accountant.StreetName },
                        AccountantCountry = new AccountantCountry() { contextRef = contextRef, Value = "Türkiye" },
                        AccountantZipOrPostalCode = new AccountantZipOrPostalCode() { contextRef = contextRef, Value = accountant.PostalZone }
                    },
                    AccountantEngagementTypeDescription = new AccountantEngagementTypeDescription()
                    {
                        contextRef = contextRef,
                        Value = accountant.ContractNumber
                    },
                    AccountantContactInformation = new AccountantContactInformation()
                    {
                        AccountantContactEmail = new AccountantContactEmail()
                        {
                            AccountantContactEmailAddress = new AccountantContactEmailAddress()
                            {
                                contextRef = contextRef,
                                Value = accountant.ElectronicMail
                            }
                        },
                        AccountantContactFax = new AccountantContactFax()
                        {
                            AccountantContactFaxNumber = new AccountantContactFaxNumber()
                            {
                                contextRef = contextRef,
                                Value = accountant.Telefax
                            }
                        },
                        AccountantContactPhone = new AccountantContactPhone()
                        {
                            AccountantContactPhoneNumber = new AccountantContactPhoneNumber()
                            {
                                contextRef = contextRef,
                                Value = accountant.Telephone
                            },
                            AccountantContactPhoneNumberDescription = new AccountantContactPhoneNumberDescription()
                            {
                                contextRef = contextRef,
                                Value = "bookkeeper"
                            }
                        }
                    }
                });
            });

            // The returned document is fully populated except for EntryHeader, which holds
            // whatever its parameterless constructor created.
            return ledgerDocument;
        }
    }
}
