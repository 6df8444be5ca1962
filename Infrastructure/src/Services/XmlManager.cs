namespace Briravan.ELedger.Desktop.Infrastructure.Services;

/// <summary>
/// Registered as a singleton by AddInfrastructureServices; nothing in the program calls a member
/// of it yet.
/// </summary>
public class XmlManager
{
}
