/*
 * Checks KaufmaennischRunden.Rund. A half at the last kept digit rounds away from zero for both
 * signs, and anything just below a half rounds down. The double overload rounds the value as
 * written, and a negative digit count throws ArgumentException.
 */
using System;
using Calletia.Aux;
using Xunit;

namespace Libraries.Tests
{
    public class RoundingTests
    {
        [Fact]
        public void HalfRoundsAwayFromZero()
        {
            // 2.345 to two places drops the digit 5, a half, so it rounds up to 2.35. Likewise,
            // 2.3449 drops 49 and stays at 2.34.
            Assert.Equal(2.35m, KaufmaennischRunden.Rund(2.345m, 2));
            Assert.Equal(2.34m, KaufmaennischRunden.Rund(2.3449m, 2));
            Assert.Equal(-2.35m, KaufmaennischRunden.Rund(-2.345m, 2));
            Assert.Equal(-2.34m, KaufmaennischRunden.Rund(-2.3449m, 2));
            // 2.5 to zero places gives 3, where banker's rounding would give 2.
            Assert.Equal(3m, KaufmaennischRunden.Rund(2.5m, 0));
        }

        [Fact]
        public void DoubleIsRoundedByItsDecimalValue()
        {
            // 2.675 is 2.67499999... in binary; the decimal detour rounds it as written.
            Assert.Equal(2.68, KaufmaennischRunden.Rund(2.675, 2));
        }

        [Fact]
        public void NegativeDigitsAreRejected()
        {
            Assert.Throws<ArgumentException>(() => KaufmaennischRunden.Rund(1m, -1));
        }
    }
}
