/*
 * Resolves message keys through the registered factory. With JsonStringLocalizerFactory, an
 * unknown key comes back as itself, then formatted.
 */
using Microsoft.Extensions.Localization;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;

namespace Briravan.ELedger.Desktop.Infrastructure.Services;

/// <summary>
/// The program's messages, looked up through the registered IStringLocalizerFactory.
/// </summary>
public class Localizer : ILocalizer
{
    private readonly IStringLocalizer _stringLocalizer;

    public Localizer(IStringLocalizerFactory stringLocalizerFactory)
    {
        _stringLocalizer = stringLocalizerFactory.Create(typeof(Localizer));
    }

    /// <summary>
    /// The LocalizedString converts to its Value text, which has the arguments filled in by
    /// string.Format.
    /// </summary>
    public string Localize(string key, params object[] arguments) => _stringLocalizer[key, arguments];
}
