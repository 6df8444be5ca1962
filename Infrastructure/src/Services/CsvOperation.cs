/*
 * Reads typed records from CSV files, CSV bytes or the first sheet of an Excel workbook, and
 * writes records to CSV. The CSV paths share one CsvHelper configuration pattern: en-US culture,
 * '#' comment lines skipped, header validation, missing fields and bad data ignored, and either a
 * fixed or detected delimiter. The mapped CSV reader and the Excel reader accept a
 * property-name-to-column dictionary; the Excel reader falls back to EXCEL_COLUMN_DEFAULT. All
 * work runs synchronously and the methods return completed tasks.
 */
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using System.Globalization;
using Briravan.ELedger.Desktop.Application.Common.Exceptions;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.Common.Models;
using ClosedXML.Excel;
using System.Reflection;

namespace Briravan.ELedger.Desktop.Infrastructure.Services;

public class CsvOperation : ICsvOperation
{
    /// <summary>
    /// Zero-based column positions of the standard ELedgerBaseLine layout; ReadFromExcel adds 1 for
    /// ClosedXML's one-based columns, so EnteredBy is column 1 and PartyIdentification column 18.
    /// </summary>
    public static readonly Dictionary<string, int> EXCEL_COLUMN_DEFAULT = new()
    {
        { nameof(ELedgerBaseLine.EnteredBy) , 0 },
        { nameof(ELedgerBaseLine.EnteredDate) , 1 },
        { nameof(ELedgerBaseLine.EntryNumberCounter) , 2 },
        { nameof(ELedgerBaseLine.EntryNumber) , 3 },
        { nameof(ELedgerBaseLine.EntryComment) , 4 },
        { nameof(ELedgerBaseLine.MainAccountCode) , 5 },
        { nameof(ELedgerBaseLine.MainAccountDescription) , 6 },
        { nameof(ELedgerBaseLine.SubAccountCode) , 7 },
        { nameof(ELedgerBaseLine.SubAccountDescription) , 8 },
        { nameof(ELedgerBaseLine.Amount) , 9 },
        { nameof(ELedgerBaseLine.DebitCreditType) , 10 },
        { nameof(ELedgerBaseLine.DocumentType) , 11 },
        { nameof(ELedgerBaseLine.DocumentTypeDescription) , 12 },
        { nameof(ELedgerBaseLine.DocumentNumber) , 13 },
        { nameof(ELedgerBaseLine.DocumentDate) , 14 },
        { nameof(ELedgerBaseLine.PaymentMethod) , 15 },
        { nameof(ELedgerBaseLine.DetailComment) , 16 },
        { nameof(ELedgerBaseLine.PartyIdentification) , 17 },
    };


    /// <summary>
    /// Reads CSV into T, optionally mapping columns by index and applying a custom date format;
    /// parse failures surface as CsvParseException carrying the raw record and row.
    /// </summary>
    public Task<List<T>> ReadFromCsvAsync<T>(
        string path,
        Dictionary<string, int>? mapping,
        string dateFormat,
        string decimalSeperator,
        string delimiter,
        bool hasHeaderRecord = true)
    {

        try
        {
            var culture = new CultureInfo("en-US");
            var csvConfiguration = new CsvConfiguration(culture)
            {
                HasHeaderRecord = hasHeaderRecord,
                Comment = '#',
                AllowComments = true,
                HeaderValidated = null,
                MissingFieldFound = missingFieldFoundArgs =>
                {
                },
                BadDataFound = badDataFoundArgs =>
                {
                },

            };

            // An explicit delimiter turns off detection; with none given, CsvHelper guesses it
            // from the file contents.
            if (!string.IsNullOrEmpty(delimiter))
            {
                csvConfiguration.Delimiter = delimiter;
                csvConfiguration.DetectDelimiter = false;

            }
            else
            {
                csvConfiguration.DetectDelimiter = true;
            }

            using var reader = File.OpenText(path);
            using var csv = new CsvReader(reader, csvConfiguration);

            if (mapping != null)
            {
                // The map is always built for ELedgerBaseLine; the extension throws
                // ArgumentException if a mapping key names no property on it.
                var classMap = new DefaultClassMap<ELedgerBaseLine>();
                classMap.Map(mapping);
                csv.Context.RegisterClassMap(classMap);
            }

            if (!string.IsNullOrEmpty(dateFormat))
            {
                // The same exact format is set for both DateTime and nullable DateTime so optional
                // date columns parse the same way.
                csv.Context.TypeConverterOptionsCache.AddOptions<DateTime>(new TypeConverterOptions
                {
                    Formats = new[]
                    {
                        dateFormat
                    }
                });
                csv.Context.TypeConverterOptionsCache.AddOptions<DateTime?>(new TypeConverterOptions
                {
                    Formats = new[]
                    {
                        dateFormat
                    }
                });
            }

            if (!string.IsNullOrEmpty(decimalSeperator))
            {
                culture.NumberFormat.NumberDecimalSeparator = decimalSeperator;
            }

            // GetRecords is lazy, so ToList forces every row to be read before the reader and file
            // are disposed at the end of this scope.
            return Task.FromResult(csv.GetRecords<T>().ToList());
        }
        catch (CsvHelperException e)
        {
            // Row and RawRecord are taken from the parser state at the moment of failure, pointing
            // to the offending line.
            throw new CsvParseException(e.Message)
            {
                RawRecord = e.Context.Parser.RawRecord,
                Row = e.Context.Parser.Row
            };
        }
    }
    /// <summary>
    /// Reads CSV from a file into T using CsvHelper's default header-name mapping, with no date or
    /// decimal overrides and no exception translation.
    /// </summary>
    public Task<List<T>> ReadFromCsvAsync<T>(string path, string delimiter, bool hasHeaderRecord = true)
    {
        var csvConfiguration = new CsvConfiguration(new CultureInfo("en-US"))
        {
            HasHeaderRecord = hasHeaderRecord,
            Comment = '#',
            AllowComments = true,
            HeaderValidated = null,
            MissingFieldFound = missingFieldFoundArgs =>
            {
            },
            BadDataFound = badDataFoundArgs =>
            {
            },

        };

        if (!string.IsNullOrEmpty(delimiter))
        {
            csvConfiguration.Delimiter = delimiter;
            csvConfiguration.DetectDelimiter = false;

        }
        else
        {
            csvConfiguration.DetectDelimiter = true;
        }
        using var reader = File.OpenText(path);
        using var csv = new CsvReader(reader, csvConfiguration);
        return Task.FromResult(csv.GetRecords<T>().ToList());
    }
    /// <summary>
    /// Same as the path overload but reads from an in-memory byte array.
    /// </summary>
    public Task<List<T>> ReadFromCsvAsync<T>(byte[] content, string delimiter, bool hasHeaderRecord = true)
    {
        var csvConfiguration = new CsvConfiguration(new CultureInfo("en-US"))
        {
            HasHeaderRecord = hasHeaderRecord,
            Comment = '#',
            AllowComments = true,
            HeaderValidated = null,
            MissingFieldFound = missingFieldFoundArgs =>
            {
            },
            BadDataFound = badDataFoundArgs =>
            {
            },

        };

        if (!string.IsNullOrEmpty(delimiter))
        {
            csvConfiguration.Delimiter = delimiter;
            csvConfiguration.DetectDelimiter = false;

        }
        else
        {
            csvConfiguration.DetectDelimiter = true;
        }

        using var stream = new MemoryStream(content);
        // The true flag lets the reader pick the encoding from a byte-order mark when the bytes
        // begin with one.
        using var reader = new StreamReader(stream, true);
        using var csv = new CsvReader(reader, csvConfiguration);
        return Task.FromResult(csv.GetRecords<T>().ToList());
    }
    /// <summary>
    /// Writes the records to the given path, replacing any existing file; a header row from T's
    /// members is written when hasHeaderRecord is true.
    /// </summary>
    public Task WriteCsvData<T>(
        string destinationPath,
        List<T> data,
        string delimiter,
        bool hasHeaderRecord = true)
    {
        var csvConfiguration = new CsvConfiguration(new CultureInfo("en-US"))
        {
            HasHeaderRecord = hasHeaderRecord,
            Comment = '#',
            AllowComments = true,
        };

        if (!string.IsNullOrEmpty(delimiter))
        {
            csvConfiguration.Delimiter = delimiter;
            csvConfiguration.DetectDelimiter = false;

        }
        else
        {
            csvConfiguration.DetectDelimiter = true;
        }

        using var writer = new StreamWriter(destinationPath);
        using var csv = new CsvWriter(writer, csvConfiguration);
        csv.WriteRecords(data);
        return Task.CompletedTask;
    }

    


    /// <summary>
    /// Reads rows from the first worksheet into new T instances; row 1 is treated as the header and
    /// data starts at row 2.
    /// </summary>
    public Task<List<T>> ReadFromExcel<T>(string path,
        Dictionary<string, int>? mapping,
        string dateFormat,
        string decimalSeperator)
    {
        var culture = new CultureInfo("en-US");
        if (!string.IsNullOrEmpty(decimalSeperator))
        {
            culture.NumberFormat.NumberDecimalSeparator = decimalSeperator;
        }

        // Sets the calling thread's culture and UI culture, so ClosedXML conversions use the
        // chosen decimal separator; this stays set on the thread after the method returns.
        Thread.CurrentThread.CurrentCulture = culture;
        Thread.CurrentThread.CurrentUICulture = culture;
        List<T> recordList = new List<T>();
        using var wb = new XLWorkbook(path);
        var ws = wb.Worksheet(1);
        
        for (int row = 2; row <= ws.Rows().Count(); row++)
    {
        var properties = typeof(T).GetProperties();
        // T needs a public parameterless constructor for Activator to build each record.
        var record = Activator.CreateInstance(typeof(T))!;
        foreach (var property in properties)
        {
            // Every public property of T needs a key in the mapping in use, otherwise First
            // throws; with no mapping, EXCEL_COLUMN_DEFAULT applies.
            var colIndex = (mapping ?? EXCEL_COLUMN_DEFAULT).First(x => x.Key == property.Name).Value + 1;
            
            // Only string, DateTime, DateTime?, decimal and int properties are filled; properties
            // of any other type keep their default value.
            var propertyType = property.PropertyType;
            if (propertyType == typeof(string))
            {
                var cellValue = ws.Cell(row, colIndex).GetValue<string>();
                property.SetValue(record, cellValue);
            }
            else if (propertyType == typeof(DateTime))
            {
                if (!string.IsNullOrEmpty(dateFormat))
                {
                    var cell = ws.Cell(row, colIndex);
                    // Cells Excel already stores as dates are taken directly, and only text cells
                    // go through the exact-format parse.
                    if (cell.DataType == XLDataType.DateTime)
                    {
                        property.SetValue(record, cell.GetValue<DateTime>());
                    }  
                    else
                    {
                        var val = cell.GetText();
                        // ParseExact with invariant culture throws FormatException when the text
                        // does not match dateFormat exactly.
                        property.SetValue(record, DateTime.ParseExact(val, dateFormat, CultureInfo.InvariantCulture));
                    }
                }
                else
                {
                    var cellValue = ws.Cell(row, colIndex).GetValue<DateTime>();
                    property.SetValue(record, cellValue);

                }
            }
            else if (propertyType == typeof(DateTime?))
            {
                var cellValue = ws.Cell(row, colIndex).GetValue<DateTime?>();
                property.SetValue(record, cellValue);
            }
            else if (propertyType == typeof(decimal))
            {
                var cellValue = ws.Cell(row, colIndex).GetValue<decimal>();
                property.SetValue(record, cellValue);
            }
            else if (propertyType == typeof(int))
            {
                var cellValue = ws.Cell(row, colIndex).GetValue<int>();
                property.SetValue(record, cellValue);
            }
        }
        recordList.Add((T)record);
    }
        return Task.FromResult(recordList);
    }
    
    
    
}
