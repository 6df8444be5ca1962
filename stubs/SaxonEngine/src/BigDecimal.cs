// Stand-in for Singulink.Numerics.BigDecimal (not served by the package registry here): a
// decimal number over System.Decimal, with the one parse call that SaxonEej makes.
using System;
using System.Globalization;

namespace Singulink.Numerics
{
    public readonly struct BigDecimal
    {
        private readonly decimal value;
        private BigDecimal(decimal value) { this.value = value; }
        public static BigDecimal Parse(string s, NumberStyles style, IFormatProvider provider) => new BigDecimal(decimal.Parse(s, style, provider));
        public decimal ToDecimal() => value;
        public override string ToString() => value.ToString(CultureInfo.InvariantCulture);
    }
}
