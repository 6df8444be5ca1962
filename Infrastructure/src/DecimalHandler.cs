/*
 * Dapper type handler for decimal columns: values go into parameters unchanged, and on read
 * decimals are returned as they are while anything else is parsed using en-US rules with a
 * configurable decimal separator.
 */
using Dapper;
using System.Data;
using System.Globalization;

namespace Briravan.ELedger.Desktop.Infrastructure;

public class DecimalHandler : SqlMapper.TypeHandler<decimal>
{
    private readonly string _decimalSeperator;

    public DecimalHandler(string decimalSeperator)
    {
        _decimalSeperator = !string.IsNullOrEmpty(decimalSeperator) ? decimalSeperator : ".";
    }

    public override void SetValue(IDbDataParameter parameter, decimal value)
    {
        parameter.Value = value;
    }

    public override decimal Parse(object value)
    {
        if (value is decimal d)
            return d;
        // A fresh culture per call keeps the separator change local; with separator "," the string
        // "12,5" parses to 12.5.
        var culture = new CultureInfo("en-US");
        culture.NumberFormat.NumberDecimalSeparator = _decimalSeperator;

        return decimal.Parse(Convert.ToString(value, culture)!, culture);
    }
}
