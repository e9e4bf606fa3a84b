/*
 * xUnit tests drive the app end to end against a local data-centre service, which the static
 * constructor starts in this process and points both data centre names at through environment
 * variables. Helpers build TSPAIR traces of noise and synthetic arrivals, make rows on a fixed
 * station, close modal boxes from a timer while an action runs, raise protected mouse events by
 * reflection, and capture console output, where the browser engine in use prints each map script.
 * Parallel runs are turned off, as the tests share the console, the environment and Loader's
 * static station list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EqComp.Tests
{
    public class EqCompTests
    {
        const string QUAKE = "2014-04-01T23:46:47";

        static EqCompTests()
        {
            // The data-centre stand-in, in this process, on a free port of this machine.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            // Binding port 0 lets the system choose a free port, which is read back and released
            // for the service to use.
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // Main loops forever, so it runs on a background thread that ends with the test
            // process.
            new Thread(() => DataCenter.Program.Main(new[] { port.ToString() })) { IsBackground = true }.Start();
            // Loader reads these before the app settings, so every request goes to the local
            // service, each data centre under its own path prefix.
            Environment.SetEnvironmentVariable("IRISDMC", "http://127.0.0.1:" + port + "/IRISDMC");
            Environment.SetEnvironmentVariable("GEOFON", "http://127.0.0.1:" + port + "/GEOFON");
            // Gives the listener time to start before the first request.
            Thread.Sleep(1000);
        }

        static Station Find(string dmc, string net, string sta)
        {
            Loader.LoadStations(dmc, net);
            Station station = Loader.GetStation(net, sta);
            // The station list does not record its data centre, so it is set here for
            // DownloadStationData to find the base URL.
            station.datacenter = dmc;
            return station;
        }

        // A TSPAIR text at 20 samples a second.
        static string Trace(int count, Func<int, double> sample)
        {
            StringBuilder text = new StringBuilder("TIMESERIES XX_TEST__BHZ_D, " + count + " samples, 20 sps, 2024-01-02T03:04:05.000000, TSPAIR, INTEGER, COUNTS\n");
            for (int i = 0; i < count; i++)
            {
                // Samples are 50 ms apart, matching the 20 sps in the header line.
                text.Append(new DateTime(2024, 1, 2, 3, 4, 5).AddMilliseconds(50 * i).ToString("yyyy-MM-dd'T'HH:mm:ss.ffffff") + "  " + sample(i).ToString(CultureInfo.InvariantCulture) + "\n");
            }
            return text.ToString();
        }

        /// <summary>
        /// Alternates +1 and −1, so its peak is 1.
        /// </summary>
        static double Noise(int i) => i % 2 == 0 ? 1 : -1;

        // Quiet noise, a P arrival at sample 400 and an S eight times larger at sample 800.
        static double Quake(int i) => Noise(i) + (i >= 800 ? 800 * Math.Cos(Math.PI * (i - 800) / 20) : i >= 400 ? 100 * Math.Cos(2 * Math.PI * (i - 400) / 20) : 0);

        // A row as App builds it, on a station of the test's own.
        static CompView Row(App app, string ascii)
        {
            Station station = new Station { network = "XX", station = "TEST", latitude = "-20.5", longitude = "-70.1", elevation = "1000", siteName = "Prueba" };
            // Row index 0 and a Timeseries with text only, so MiniSeed is null.
            return new CompView(station, app.rowsPanel, app.map, 0, new Timeseries { ASCII = ascii });
        }

        // Runs the action, closing from a timer each modal box it opens; answer may fill one in.
        static List<string> ClosingPopUps(Action action, Func<Form, bool> answer = null)
        {
            List<string> seen = new List<string>();
            // A Windows Forms timer ticks only while messages are pumped, which a modal box's own
            // loop does while the action waits on it.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                // Copied to an array first, since closing a form changes OpenForms while it is
                // being enumerated.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                {
                    seen.Add(form.Text);
                    // An answer of true means the callback dealt with the form itself, so it is
                    // left open here.
                    if (answer == null || !answer(form))
                    {
                        form.Close();
                    }
                }
            };
            timer.Start();
            action();
            timer.Stop();
            return seen;
        }

        static void Mouse(Control control, string what, int x)
        {
            // OnMouseDown, OnMouseMove and OnMouseUp are protected, so reflection raises them as
            // left-button events at height 10.
            typeof(Control).GetMethod("OnMouse" + what, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, 10, 0) });
        }

        static Button RowButton(CompView row, string text)
        {
            // Takes the row panel's second child as the holder of the buttons and picks one by its
            // caption.
            return row.panel.Controls[1].Controls.OfType<Button>().First(b => b.Text == text);
        }

        static string ConsoleOf(Action action)
        {
            TextWriter original = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            // Restored in finally, so a throwing action does not leave the console captured.
            try { action(); } finally { Console.SetOut(original); }
            return output.ToString();
        }

        [Fact]
        public void TheDialogAddsAStationAsARow()
        {
            App app = new App();
            AddStationDialog dialog = new AddStationDialog();
            // Shown modelessly, as the add button does, so PerformClick returns and the test goes
            // on.
            dialog.Show();
            dialog.Controls["DMC"].Text = "GEOFON";
            dialog.Controls["NET"].Text = "CX";
            dialog.Controls["STA"].Text = "HMBCX";
            ((DateTimePicker)dialog.Controls["DAT"]).Value = new DateTime(2014, 4, 1, 23, 46, 47);
            ((Button)dialog.Controls["OK"]).PerformClick();

            CompView row = Assert.Single(app.rows);
            Assert.Matches(@"Magnitud: [\d.,]+ \(Ml\)", row.info.Label.Text);
            Assert.Matches(@"Radio: [1-9][\d.,]* Km", row.info.Label.Text);
            // A successful add ends with the dialog disposed.
            Assert.True(dialog.IsDisposed);
        }

        [Fact]
        public void TheDialogRefusesAnEmptyStation()
        {
            App app = new App();
            AddStationDialog dialog = new AddStationDialog();
            dialog.Show();
            dialog.Controls["NET"].Text = "CX";

            // With no station code, exactly one error box appears and the dialog stays open.
            Assert.Equal(new[] { "Error" }, ClosingPopUps(() => ((Button)dialog.Controls["OK"]).PerformClick()));
            Assert.Empty(app.rows);
            Assert.False(dialog.IsDisposed);
        }

        [Fact]
        public void ClosingTheFirstRowMovesTheOtherUp()
        {
            App app = new App();
            app.AddStation(Find("IRISDMC", "CX", "PSGCX"), QUAKE, 120, "BHZ", "--");
            app.AddStation(Find("GEOFON", "CX", "HMBCX"), QUAKE, 120, "BHZ", "--");
            app.Show();

            string map = ConsoleOf(() => RowButton(app.rows[0], "×").PerformClick());

            CompView row = Assert.Single(app.rows);
            Assert.Equal("HMBCX", row.stationData.station);
            Assert.Equal(0, row.Index);
            Assert.Equal(0, row.panel.Top);
            // With two rows the marker removed is index 1 even though the first row closed; HMBCX
            // is re-sent under index 0.
            Assert.Contains("RemoveStationCS(1)", map);
            Assert.Contains("AddStationCS(\"0|-20.2782,-69.8879|", map);
            Assert.EndsWith("- 1 estaciones", app.result.Text);
        }

        [Fact]
        public void RealTimeLoadsTheLastFiveMinutes()
        {
            App app = new App();
            app.AddStation(Find("IRISDMC", "IU", "LVC"), QUAKE, 120, "BHZ", "00");
            app.rows[0].UpdateRealTime();
            // Whatever window was added, the update holds 300 s at 20 samples a second, 6000
            // samples.
            Assert.Equal(300 * 20, app.rows[0].seisData.data.Count);
        }

        [Fact]
        public void ExportSavesTheMiniSeedOfTheRow()
        {
            App app = new App();
            app.Show();
            app.AddStation(Find("IRISDMC", "CX", "PSGCX"), QUAKE, 120, "BHZ", "--");
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mseed");

            // Fills the save dialog's focused box with the file name and accepts it; error boxes
            // get false and are closed by the timer.
            List<string> Export(string file) => ClosingPopUps(() => RowButton(app.rows[0], "▼").PerformClick(), save =>
            {
                if (save.Text == "Error") return false;
                save.ActiveControl.Text = file;
                ((Button)save.AcceptButton).PerformClick();
                return true;
            });

            Assert.DoesNotContain("Error", Export(path));
            // The saved file holds exactly the downloaded miniSEED bytes.
            Assert.Equal(app.rows[0].timeseries.MiniSeed, File.ReadAllBytes(path));
            File.Delete(path);
            // A folder that does not exist cannot be written to, and the user is told so.
            Assert.Contains("Error", Export(Path.Combine(path, "x.mseed")));
        }

        [Fact]
        public void ARowWithoutDataRefusesToExport()
        {
            App app = new App();
            app.Show();
            CompView row = null;
            // Building a two-sample row shows one error box; exporting that row, whose MiniSeed is
            // null, shows another.
            Assert.Equal(new[] { "Error" }, ClosingPopUps(() => row = Row(app, Trace(2, Noise))));
            Assert.Equal(new[] { "Error" }, ClosingPopUps(() => RowButton(row, "▼").PerformClick()));
        }

        [Fact]
        public void SeisDataReadsTspair()
        {
            SeisData data = new SeisData("TIMESERIES XX_TEST__BHZ_D, 2 samples, 20 sps, 2024-01-02T03:04:05.000000, TSPAIR, INTEGER, COUNTS\n2024-01-02T03:04:05.000000  5\n2024-01-02T03:04:05.050000  -12.5\n");
            Assert.Equal(new[] { 5, -12.5 }, data.data);
            // The second sample is 50 ms after the first and comes back as UTC; MAX is the
            // absolute value of −12.5.
            Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5, 50, DateTimeKind.Utc), data.times[1]);
            Assert.Equal(DateTimeKind.Utc, data.times[1].Kind);
            Assert.Equal(12.5, data.MAX);
        }

        [Fact]
        public void LoaderFindsOnlyTheStationsOfTheDataCentre()
        {
            Loader.LoadStations("IRISDMC", "CX");
            Assert.Equal("-19.5972", Loader.GetStation("CX", "PSGCX").latitude);
            // HMBCX is found under GEOFON in the other tests, so loading the IRISDMC list does not
            // find it.
            Assert.Null(Loader.GetStation("CX", "HMBCX"));
        }

        [Fact]
        public void AChannelTheDataCentreLacksGivesNoData()
        {
            // The local service serves only BH channels, so XYZ gets a 404, WebClient throws and
            // the loader gives null.
            Assert.Null(Loader.DownloadStationData(Find("IRISDMC", "CX", "PSGCX"), QUAKE, 120, "XYZ", "--"));
        }

        [Fact]
        public void TheAutomaticPickFindsPAndS()
        {
            CompView row = Row(new App(), Trace(2400, Quake));
            // The pick starts at sample 400, the P arrival, and S minus P is 20 s.
            Assert.Equal(400, row.plot.GetSelectionStart());
            Assert.Equal(20m, row.PS_Seconds.Value);
            // 801 is the S peak of 800 plus the noise's +1 at even sample 800; ML = log10(80100) +
            // 3·log10(160) − 2.92 ≈ 4.90 + 6.61 − 2.92 ≈ 8.6.
            double ml = Math.Log10(801 * 100) + 3 * Math.Log10(8 * 20) - 2.92;
            Assert.Contains("Magnitud: " + Math.Round(ml, 1) + " (Ml)", row.info.Label.Text);
        }

        [Fact]
        public void NoArrivalLeavesTheSelectionEmpty()
        {
            CompView row = Row(new App(), Trace(2400, Noise));
            // Noise alone: no P is picked, so the selection stays 0..0 and P-S stays 0.
            Assert.Equal(0, row.plot.GetSelectionStart());
            Assert.Equal(0, row.plot.GetSelectionEnd());
            Assert.Equal(0m, row.PS_Seconds.Value);
            // A P-S value entered by hand, then a new km per second, with no origin to shift back.
            row.PS_Seconds.Value = 10;
            row.KMPerSecond.Value = 7;
            // 10 s at 7 km per second gives 70 km.
            Assert.Contains("Radio: 70 Km", row.info.Label.Text);
        }

        [Fact]
        public void DraggingOnThePlotSetsThePSSeconds()
        {
            App app = new App();
            app.rowsPanel.Width = 700;
            // 401 samples on a plot 400 pixels wide: a pixel a sample.
            CompView row = Row(app, Trace(401, Noise));
            Mouse(row.plot.control, "Down", 300);
            Mouse(row.plot.control, "Move", 200);
            // The press at 300 anchors the drag and the release at 100 leaves 100..300, 200
            // samples, which at 20 a second is 10 s.
            Mouse(row.plot.control, "Up", 100);
            Assert.Equal(100, row.plot.GetSelectionStart());
            Assert.Equal(10m, row.PS_Seconds.Value);
        }

        [Fact]
        public void TheRowSendsItsStationAndRadiusToTheMap()
        {
            CompView row = null;
            string map = ConsoleOf(() => row = Row(new App(), Trace(2400, Quake)));
            // The marker text carries index, coordinates, site name, codes and elevation, with the
            // radius unrounded; the label shows it rounded to one decimal.
            Assert.EndsWith("AddStationCS(\"0|-20.5,-70.1|Prueba - (XX TEST)(elevaci&oacute;n: 1000 km)|" + row.RadioKM + "\")');", map.Trim());
            Assert.Contains("Radio: " + Math.Round(row.RadioKM, 1) + " Km", row.info.Label.Text);
        }
    }
}
