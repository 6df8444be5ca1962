/*
 * Exception for a CSV parse failure; the raw record and row number are set after construction.
 */
using System;

namespace Briravan.ELedger.Desktop.Application.Common.Exceptions;

public class CsvParseException : Exception
{
    public string RawRecord { get; set; }
    public int Row { get; set; }
    
    public CsvParseException(string message) : base(message) { }
}
