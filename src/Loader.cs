/*
 * Fetches station lists and waveform windows over HTTP from the data centres' web services. The
 * base URL for each data centre name comes from an environment variable of that name, or from the
 * app settings when the variable is unset. LoadStations fills one shared static list that
 * GetStation then searches, so a lookup only sees the stations of the last network and data centre
 * loaded. DownloadStationData asks the timeseries service twice for the same window, once as text
 * and once as miniSEED, and gives null if either request throws.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;

namespace EqComp
{
    /// <summary>
    /// Requests to the data centres' FDSN-style web services.
    /// </summary>
    public static class Loader
    {
        /// <summary>
        /// Replaced on each LoadStations call; GetStation searches only this list.
        /// </summary>
        private static List<Station> stations = new List<Station>();

        private static string BaseUrl(string dmc)
        {
            return Environment.GetEnvironmentVariable(dmc) ?? ConfigurationManager.AppSettings[dmc];
        }

        public static void LoadStations(string dmc, string net)
        {
            // Cleared before the download, so a failed request leaves the list empty rather than
            // holding the stations of the previous network.
            stations.Clear();
            string text;
            try
            {
                text = new WebClient().DownloadString(BaseUrl(dmc) + "/fdsnws/station/1/query?net=" + net + "&level=station&format=text");
            }
            catch (Exception ERR)
            {
                Console.WriteLine("ERROR: " + ERR.Message);
                return;
            }
            // Network|Station|Latitude|Longitude|Elevation|SiteName|StartTime|EndTime
            foreach (string line in text.Split('\n'))
            {
                string[] f = line.Split('|');
                // Skips lines starting with #, such as the column header, and lines with fewer
                // than six fields, such as the empty piece after the final newline.
                if (line.StartsWith("#") || f.Length < 6)
                {
                    continue;
                }
                // Coordinates and elevation are kept as trimmed text; the start and end time
                // fields are not read.
                stations.Add(new Station { network = f[0].Trim(), station = f[1].Trim(), latitude = f[2].Trim(), longitude = f[3].Trim(), elevation = f[4].Trim(), siteName = f[5].Trim() });
            }
        }

        public static Station GetStation(string net, string sta)
        {
            // First match on both codes, or null when no loaded station matches.
            return stations.Find(s => s.network == net && s.station == sta);
        }

        public static Timeseries DownloadStationData(Station station, string date, double seconds, string channel, string location)
        {
            // The duration is written with the invariant culture, so 120.5 goes out as 120.5 and
            // never with a comma; the output format is appended per request below.
            string url = BaseUrl(station.datacenter) + "/irisws/timeseries/1/query?net=" + station.network + "&sta=" + station.station + "&loc=" + location + "&cha=" + channel + "&start=" + date + "&duration=" + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture) + "&output=";
            try
            {
                WebClient client = new WebClient();
                // Both requests share one client and the text is fetched first; an exception from
                // either gives no Timeseries at all.
                return new Timeseries { ASCII = client.DownloadString(url + "ascii2"), MiniSeed = client.DownloadData(url + "miniseed") };
            }
            catch (Exception ERR)
            {
                Console.WriteLine("ERROR: " + ERR.Message);
                // Null tells AddStation to make no row.
                return null;
            }
        }
    }
}
