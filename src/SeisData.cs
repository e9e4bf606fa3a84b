/*
 * Parses TSPAIR text into parallel lists of UTC times and sample values, keeping the largest
 * absolute value seen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace EqComp
{
    /// <summary>
    /// The samples of a TSPAIR text: a "TIMESERIES ..." header, then one "time value" pair a line.
    /// </summary>
    public class SeisData
    {
        public List<double> data = new List<double>();
        public List<DateTime> times = new List<DateTime>();
        public double MAX = 0;

        public SeisData(string ascii)
        {
            foreach (string line in ascii.Split('\n'))
            {
                string[] pair = line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                // Lines that do not split into exactly two tokens, such as the empty piece after
                // the last newline, are skipped; the header is also skipped by its prefix.
                if (pair.Length != 2 || line.StartsWith("TIMESERIES"))
                {
                    continue;
                }
                // Times without a zone are read as UTC and kept with Kind Utc; a malformed time or
                // value throws out of the constructor.
                this.times.Add(DateTime.Parse(pair[0], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal));
                double value = double.Parse(pair[1], CultureInfo.InvariantCulture);
                this.data.Add(value);
                // Stays 0 when there are no samples.
                this.MAX = Math.Max(this.MAX, Math.Abs(value));
            }
        }
    }
}
