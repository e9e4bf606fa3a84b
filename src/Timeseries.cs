namespace EqComp
{
    /// <summary>
    /// One downloaded window: the samples as TSPAIR text and the same window as miniSEED.
    /// </summary>
    public class Timeseries
    {
        public string ASCII;
        public byte[] MiniSeed;
    }
}
