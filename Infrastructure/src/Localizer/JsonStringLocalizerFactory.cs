using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;

namespace Briravan.ELedger.Desktop.Infrastructure.Localizer;

/// <summary>
/// Localizers backed by the JSON files Resources/{culture}.json beside the program, one flat
/// key-to-message object per culture.
/// </summary>
public class JsonStringLocalizerFactory : IStringLocalizerFactory
{
    private readonly ConcurrentDictionary<string, Dictionary<string, string>> _cultures = new();
    private readonly CultureInfo _defaultCulture;

    /// <summary>
    /// A culture without messages (e.g. the invariant culture of a bus consumer's thread, where no
    /// request set one) falls back to the default request culture.
    /// </summary>
    public JsonStringLocalizerFactory(IOptions<RequestLocalizationOptions> options)
    {
        _defaultCulture = options.Value.DefaultRequestCulture.UICulture;
    }

    public IStringLocalizer Create(Type resourceSource) => new JsonStringLocalizer(this);

    public IStringLocalizer Create(string baseName, string location) => new JsonStringLocalizer(this);

    /// <summary>
    /// The messages of a culture, read once.
    /// </summary>
    internal Dictionary<string, string> GetMessages(CultureInfo culture) => _cultures.GetOrAdd(culture.Name, name =>
    {
        var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", $"{name}.json");
        return File.Exists(path)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
            : name == _defaultCulture.Name ? new Dictionary<string, string>() : GetMessages(_defaultCulture);
    });
}

/// <summary>
/// Looks keys up in the current UI culture's file; an unknown key comes back as itself.
/// </summary>
public class JsonStringLocalizer : IStringLocalizer
{
    private readonly JsonStringLocalizerFactory _factory;

    public JsonStringLocalizer(JsonStringLocalizerFactory factory)
    {
        _factory = factory;
    }

    public LocalizedString this[string name]
    {
        get
        {
            var found = _factory.GetMessages(CultureInfo.CurrentUICulture).TryGetValue(name, out var value);
            return new LocalizedString(name, found ? value : name, !found);
        }
    }

    public LocalizedString this[string name, params object[] arguments]
    {
        get
        {
            var message = this[name];
            return new LocalizedString(name, string.Format(CultureInfo.CurrentCulture, message.Value, arguments), message.ResourceNotFound);
        }
    }

    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) =>
        _factory.GetMessages(CultureInfo.CurrentUICulture).Select(x => new LocalizedString(x.Key, x.Value));
}
