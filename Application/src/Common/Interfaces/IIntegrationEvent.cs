namespace Briravan.ELedger.Desktop.Application.Common.Interfaces;

/// <summary>
/// Marks a message that is published to the consumers of this program.
/// </summary>
public interface IIntegrationEvent
{
}
