// Stand-in for the data centres' web services (IRIS DMC and GEOFON), which cannot be reached
// here. Each data centre is served on 127.0.0.1 under its own path prefix, with the stations of
// its file beside this program (IRISDMC.txt, GEOFON.txt), and waveforms computed from the
// request for the one earthquake of quake.txt ("origin UTC|latitude|longitude|magnitude").
// Usage: DataCenter.exe PORT
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace DataCenter
{
    public static class Program
    {
        const int RATE = 20;
        static readonly string DIR = AppDomain.CurrentDomain.BaseDirectory;

        public static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                int status = 404;
                byte[] body = new byte[0];
                try
                {
                    body = Answer(context.Request.Url.AbsolutePath.Split('/'), context.Request.QueryString, out status);
                }
                catch (Exception e)
                {
                    status = 400;
                    body = Encoding.UTF8.GetBytes(e.Message);
                }
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        // path: "", data centre, then the service's own path.
        static byte[] Answer(string[] path, NameValueCollection q, out int status)
        {
            status = 404;
            string file = Path.Combine(DIR, path[1] + ".txt");
            string service = string.Join("/", path.Skip(2));
            if (!File.Exists(file))
            {
                return new byte[0];
            }
            string[] lines = File.ReadAllLines(file);
            if (service == "fdsnws/station/1/query")
            {
                // Unlike the FDSN station service, only net is read, as an exact code with no
                // wildcards or lists, and level, format and the other parameters are ignored; the
                // answer is always the file's own lines.
                string[] found = lines.Where(l => l.Split('|')[0] == q["net"]).ToArray();
                status = found.Length > 0 ? 200 : 204;
                return Encoding.UTF8.GetBytes(lines[0] + "\n" + string.Join("\n", found) + "\n");
            }
            string[] sta = lines.Select(l => l.Split('|')).FirstOrDefault(f => f[0] == q["net"] && f[1] == q["sta"]);
            // Only BHZ, BHN and BHE at location -- or 00 are served, for any station in the file,
            // and the processing options of the real timeseries service are ignored.
            if (service != "irisws/timeseries/1/query" || sta == null || !new[] { "BHZ", "BHN", "BHE" }.Contains(q["cha"]) || !new[] { "--", "00" }.Contains(q["loc"]))
            {
                return new byte[0];
            }
            DateTime start = Time(q["start"]);
            string code = sta[0] + "_" + sta[1] + "_" + q["loc"].Replace("--", "") + "_" + q["cha"];
            int[] samples = Samples(sta, start, double.Parse(q["duration"], CultureInfo.InvariantCulture), new Random((code + start.Ticks).GetHashCode()));
            status = 200;
            if (q["output"] == "ascii2")
            {
                StringBuilder text = new StringBuilder("TIMESERIES " + code + "_D, " + samples.Length + " samples, " + RATE + " sps, " + Stamp(start) + ", TSPAIR, INTEGER, COUNTS\n");
                for (int i = 0; i < samples.Length; i++)
                {
                    text.Append(Stamp(start.AddTicks(i * TimeSpan.TicksPerSecond / RATE)) + "  " + samples[i] + "\n");
                }
                return Encoding.ASCII.GetBytes(text.ToString());
            }
            if (q["output"] == "miniseed")
            {
                return MiniSeed(code.Split('_'), start, samples);
            }
            // Output formats other than ascii2 and miniseed get 404 here, where the real service
            // also offers formats such as SAC.
            status = 404;
            return new byte[0];
        }

        static DateTime Time(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        static string Stamp(DateTime t)
        {
            return t.ToString("yyyy-MM-dd'T'HH:mm:ss.ffffff", CultureInfo.InvariantCulture);
        }

        // Noise of a few counts (the same for the same channel and start), then the P and S
        // arrivals at the times that the distance gives over textbook crustal velocities (6.0 and
        // 3.5 km/s); the amplitude grows with the magnitude and falls with the distance, and the
        // S is eight times the P.
        static int[] Samples(string[] sta, DateTime start, double seconds, Random noise)
        {
            string[] quake = File.ReadAllText(Path.Combine(DIR, "quake.txt")).Trim().Split('|');
            double[] q = quake.Skip(1).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            double km = Distance(q[0], q[1], double.Parse(sta[2], CultureInfo.InvariantCulture), double.Parse(sta[3], CultureInfo.InvariantCulture));
            double amplitude = Math.Pow(10, q[2]) / km;
            double sinceOrigin = (start - Time(quake[0])).TotalSeconds;
            int[] samples = new int[(int)(seconds * RATE)];
            for (int i = 0; i < samples.Length; i++)
            {
                double t = sinceOrigin + (double)i / RATE;
                samples[i] = (int)Math.Round(noise.Next(-3, 4) + Wave(t - km / 6.0, amplitude, 1.0, 10) + Wave(t - km / 3.5, 8 * amplitude, 0.5, 20));
            }
            return samples;
        }

        static double Wave(double t, double amplitude, double hz, double decay)
        {
            return t < 0 ? 0 : amplitude * Math.Exp(-t / decay) * Math.Cos(2 * Math.PI * hz * t);
        }

        static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            double r = Math.PI / 180;
            double a = Math.Pow(Math.Sin((lat2 - lat1) * r / 2), 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin((lon2 - lon1) * r / 2), 2);
            return 6371 * 2 * Math.Asin(Math.Sqrt(a));
        }

        // miniSEED 2: 512-byte records of a 48-byte header, blockette 1000 and 112 big-endian
        // 32-bit integers from byte 64.
        static byte[] MiniSeed(string[] code, DateTime start, int[] samples)
        {
            MemoryStream records = new MemoryStream();
            for (int first = 0; first < samples.Length; first += 112)
            {
                byte[] r = new byte[512];
                DateTime t = start.AddTicks(first * TimeSpan.TicksPerSecond / RATE);
                int n = Math.Min(112, samples.Length - first);
                Encoding.ASCII.GetBytes(((first / 112) + 1).ToString("D6") + "D " + code[1].PadRight(5) + code[2].PadRight(2) + code[3] + code[0].PadRight(2), 0, 20, r, 0);
                Put(r, 20, t.Year, 2);
                Put(r, 22, t.DayOfYear, 2);
                r[24] = (byte)t.Hour;
                r[25] = (byte)t.Minute;
                r[26] = (byte)t.Second;
                Put(r, 28, t.Ticks % TimeSpan.TicksPerSecond / 1000, 2);
                Put(r, 30, n, 2);
                Put(r, 32, RATE, 2);
                Put(r, 34, 1, 2);
                r[39] = 1;
                Put(r, 44, 64, 2);
                Put(r, 46, 48, 2);
                Put(r, 48, 1000, 2);
                r[52] = 3;
                r[53] = 1;
                r[54] = 9;
                for (int j = 0; j < n; j++)
                {
                    Put(r, 64 + 4 * j, samples[first + j], 4);
                }
                records.Write(r, 0, 512);
            }
            return records.ToArray();
        }

        static void Put(byte[] record, int at, long value, int bytes)
        {
            for (int b = bytes - 1; b >= 0; b--, value >>= 8)
            {
                record[at + b] = (byte)value;
            }
        }
    }
}
