namespace Briravan.ELedger.Desktop.Application.Common.Interfaces;

/// <summary>
/// Looks a message up by key in the current UI culture and formats it with the arguments.
/// </summary>
public interface ILocalizer
{
    string Localize(string key, params object[] arguments);
}
