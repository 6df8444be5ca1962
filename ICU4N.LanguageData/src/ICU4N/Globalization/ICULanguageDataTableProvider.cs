/*
 * Supplies a language data table provider tied to this assembly, reachable only through the static
 * Instance property.
 */
namespace ICU4N.Globalization
{
    public class ICULanguageDataTableProvider : LanguageDataTableProvider
    {
        private ICULanguageDataTableProvider()
            : base(typeof(ICULanguageDataTableProvider).Assembly)
        {
        }

        /// <summary>
        /// Each read constructs a new provider instead of returning a shared one.
        /// </summary>
        public static ICULanguageDataTableProvider Instance => new ICULanguageDataTableProvider();
    }
}
