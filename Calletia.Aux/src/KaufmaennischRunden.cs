using System;

namespace Calletia.Aux
{
    /// <summary>
    /// Commercial rounding: a remainder of .5 or more rounds away from zero. For example
    /// Rund(2.345m, 2) gives 234.5, then 2.35. A negative value is rounded as its amount, so
    /// Rund(-2.345m, 2) = -2.35.
    /// </summary>
    public class KaufmaennischRunden
    {

        public static decimal Rund(decimal wert, int nachkommastellen)
        {
            if (nachkommastellen < 0)
                throw new ArgumentException("nachkommastellen");

            if (wert < 0)
                return -Rund(-wert, nachkommastellen);

            long rt;

            // The scale is 10^n. From n = 19 the long cast overflows.
            if (nachkommastellen == 0) rt = 1;
            else rt = (long) Math.Pow(10d, nachkommastellen);



            decimal dw = wert*rt;
            if ((dw - Math.Floor(dw)) >= 0.5m)
            {
                return (Math.Floor(dw) + 1)/rt;
            }
            return Math.Floor(dw)/rt;

        }


        /// <summary>
        /// The decimal cast throws OverflowException for NaN, infinity or magnitudes beyond the
        /// decimal range.
        /// </summary>
        public static double Rund(double wert, int nachkommastellen)
        {
            return Convert.ToDouble(Rund((decimal) wert, nachkommastellen));
        }
    }
}
