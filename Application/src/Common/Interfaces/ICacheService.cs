namespace Briravan.ELedger.Desktop.Application.Common.Interfaces;

/// <summary>
/// The program's cache, registered by the Infrastructure part.
/// </summary>
public interface ICacheService
{
}
