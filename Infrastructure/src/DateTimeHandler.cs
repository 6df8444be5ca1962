/*
 * Dapper type handler for DateTime columns: values go into parameters unchanged, and on read a
 * string is parsed with the configured exact format (default "yyyy-MM-dd", invariant culture)
 * while any other value is cast.
 */
using Dapper;
using System.Data;
using System.Globalization;

namespace Briravan.ELedger.Desktop.Infrastructure;

public class DateTimeHandler : SqlMapper.TypeHandler<DateTime>
{
    private readonly string _dateFormat;

    public DateTimeHandler(string dateFormat)
    {
        _dateFormat = !string.IsNullOrEmpty(dateFormat) ? dateFormat : "yyyy-MM-dd";
    }

    public override void SetValue(IDbDataParameter parameter, DateTime value)
    {
        parameter.Value = value;
    }

    public override DateTime Parse(object value)
    {
        return value is string
            ? DateTime.ParseExact(value.ToString()!, _dateFormat, CultureInfo.InvariantCulture)
            : (DateTime)value;
    }
}
