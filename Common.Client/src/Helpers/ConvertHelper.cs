/*
 * Formats a byte count as a size string in decimal units (powers of 1000, not 1024), using the
 * smallest unit whose next threshold the value is below, so 1500 becomes "1.5 Kb" and 2500000
 * becomes "2.5 Mb".
 */
namespace Common.Client.Helpers
{
    public static class ConvertHelper
    {
        public static string ConvertNbBytesIntoReadableString(long nbBytes)
        {
            // Every negative count also passes this test and prints unscaled in bytes.
            if (nbBytes < 1000)
            {
                return string.Format("{0} bytes", nbBytes);
            }

            if (nbBytes < 1000 * 1000)
            {
                return string.Format("{0:0.##} Kb", nbBytes / 1000.0);
            }

            if (nbBytes < 1000 * 1000 * 1000)
            {
                return string.Format("{0:0.##} Mb", nbBytes / (1000.0 * 1000.0));
            }

            // Double literals are needed here because 1000 to the fourth power exceeds the int
            // range that the earlier integer thresholds fit in.
            if (nbBytes < 1000.0 * 1000.0 * 1000.0 * 1000.0)
            {
                return string.Format("{0:0.##} Gb", nbBytes / (1000.0 * 1000.0 * 1000.0));
            }

            // Any count of 10^12 or more ends here, with three decimals rather than two, so larger
            // magnitudes still print in Tb.
            return string.Format("{0:0.###} Tb", nbBytes / (1000.0 * 1000.0 * 1000.0 * 1000.0));
        }
    }
}
