namespace Briravan.ELedger.Desktop.Application.Common.Interfaces;

/// <summary>
/// The user of the current request.
/// </summary>
public interface IUser
{
    string? Id { get; }
    string? UserName { get; }
}
