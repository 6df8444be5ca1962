namespace Briravan.ELedger.Desktop.Domain.Enums;

/// <summary>
/// Client database engines an ERP source can be read from.
/// </summary>
public enum DatabaseProviderType
{
    MSSQL,
    FIREBIRD
}
