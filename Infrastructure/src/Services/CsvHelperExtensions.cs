/*
 * Adds a CsvHelper class-map helper that binds properties of T to CSV column positions from a
 * name-to-index dictionary. Each mapped property also gets boolean parsing based on the yes/no
 * values defined on ELedgerBaseLine.
 */
using CsvHelper.Configuration;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.Common.Models;
using CsvHelper;
using CsvHelper.TypeConversion;

namespace Briravan.ELedger.Desktop.Infrastructure.Services;

public static class CsvHelperExtensions
{
    public static void Map<T>(this ClassMap<T> classMap, IDictionary<string, int> csvMappings)
    {
        foreach (var csvMapping in csvMappings)
        {
            // The lookup is case-sensitive and covers public properties only, so each key must
            // match a property name exactly.
            var property = typeof(T).GetProperty(csvMapping.Key);
            if (property is null)
            {
                throw new ArgumentException($"Class {typeof(T).Name} does not have a property named {csvMapping.Key}");
            }

            // Column indexes are zero-based; the boolean option replaces the default true strings
            // with ELedgerBaseLine.YesNoPropertyValues.
            classMap.Map(typeof(T), property, true).Index(csvMapping.Value).TypeConverterOption.BooleanValues(true, true, ELedgerBaseLine.YesNoPropertyValues);
        }
    }
}
