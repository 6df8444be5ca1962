// J16: ICU4N loads the ICU4N.LanguageData add-on by name and reads its embedded language tables.
using System;
using ICU4N.Globalization;

var turkish = new UCultureInfo("tr");
Console.WriteLine($"tr in en: {turkish.GetDisplayName(new UCultureInfo("en"))}");
Console.WriteLine($"tr in tr: {turkish.GetDisplayName(new UCultureInfo("tr"))}");
Console.WriteLine($"en in tr: {new UCultureInfo("en").GetDisplayName(new UCultureInfo("tr"))}");
