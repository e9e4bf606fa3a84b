namespace EqComp
{
    /// <summary>
    /// One station of a data centre's list, with the channel and location of its request.
    /// </summary>
    public class Station
    {
        public string network;
        public string station;
        public string latitude;
        public string longitude;
        public string elevation;
        public string siteName;
        public string channel;
        public string location;
        public string datacenter;
    }
}
