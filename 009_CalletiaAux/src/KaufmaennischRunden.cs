using System;

namespace Calletia.Aux
{
    /// <summary>
    /// Commercial rounding: a remainder of .5 or more rounds toward +infinity. For example
    /// Rund(2.345m, 2) gives 234.5, then 2.35. For negatives the floor rule gives Rund(-2.345m, 2)
    /// = -2.34.
    /// </summary>
    public class KaufmaennischRunden
    {

        public static decimal Rund(decimal wert, int nachkommastellen)
        {
            if (nachkommastellen < 0)
                throw new ArgumentException("nachkommastellen");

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
