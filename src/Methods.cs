using System;

namespace EqComp
{
    public static class Methods
    {
        /// <summary>Seconds from a to b.</summary>
        public static double TimeDiff(DateTime a, DateTime b)
        {
            return (b - a).TotalSeconds;
        }

        /// <summary>
        /// Richter's local magnitude from the amplitude and the S-P time, as the nomogram is
        /// written in Lay &amp; Wallace (1995), Modern Global Seismology:
        /// ML = log10 A + 3 log10(8 Δt) - 2.92.
        /// </summary>
        public static double ComputeMagnitudeMl(double amplitude, double psSeconds)
        {
            return Math.Log10(amplitude) + 3 * Math.Log10(8 * psSeconds) - 2.92;
        }

        /// <summary>
        /// Moment magnitude from ML after Grünthal, Wahlström &amp; Stromeyer (2009), J. Seismol.
        /// 13: Mw = 0.67 + 0.56 ML + 0.046 ML².
        /// </summary>
        public static double MltoFMw(double ml)
        {
            return 0.67 + 0.56 * ml + 0.046 * ml * ml;
        }
    }
}
