namespace Briravan.ELedger.Desktop.Application.Constants;

/// <summary>
/// Settings read from the process environment.
/// </summary>
public static class EnvironmentVariables
{
    /// <summary>
    /// Base address of the e-ledger cloud service, from ELEDGER_CLOUD_BASE_URI.
    /// </summary>
    public static string GET_BASE_URI => Environment.GetEnvironmentVariable("ELEDGER_CLOUD_BASE_URI");
}
