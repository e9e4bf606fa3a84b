using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace EqComp
{
    /// <summary>
    /// Main window: a top bar with the add button, the real-time switch and the overall result;
    /// the seismogram rows on the left and the map on the right.
    /// </summary>
    public class App : Form
    {
        public static App app;

        public List<CompView> rows = new List<CompView>();
        public Panel rowsPanel;
        public WebBrowser map;
        public Label result;
        public CheckBox realTime;
        private Timer realTimeTimer = new Timer();

        public App()
        {
            app = this;
            this.Text = "EqComp";
            this.BackColor = Style.DarkColor;
            this.ForeColor = Style.TextColor;
            this.ClientSize = new Size(1300, 700);

            this.map = new WebBrowser();
            this.map.Dock = DockStyle.Fill;
            this.Controls.Add(this.map);

            this.rowsPanel = new Panel();
            this.rowsPanel.AutoScroll = true;
            this.rowsPanel.Dock = DockStyle.Left;
            this.rowsPanel.Width = 850;
            this.Controls.Add(this.rowsPanel);

            Panel TOP_BAR = new Panel();
            TOP_BAR.Dock = DockStyle.Top;
            TOP_BAR.Height = 36;
            TOP_BAR.BackColor = Style.SecondaryDarkColor;
            this.Controls.Add(TOP_BAR);

            Button ADD_BUT = new Button();
            ADD_BUT.Text = "Añadir Sismograma";
            ADD_BUT.FlatStyle = FlatStyle.Flat;
            ADD_BUT.FlatAppearance.BorderColor = Color.Black;
            ADD_BUT.Location = new Point(5, 5);
            ADD_BUT.Size = new Size(150, 26);
            // Not modal: the dialog closes itself with Dispose, which ends no modal loop under Mono.
            ADD_BUT.Click += (s, e) => new AddStationDialog().Show(this);
            TOP_BAR.Controls.Add(ADD_BUT);

            this.realTime = new CheckBox();
            this.realTime.Text = "Tiempo real";
            this.realTime.Location = new Point(170, 8);
            this.realTime.CheckedChanged += (s, e) => this.realTimeTimer.Enabled = this.realTime.Checked;
            TOP_BAR.Controls.Add(this.realTime);
            this.realTimeTimer.Interval = 60 * 1000;
            this.realTimeTimer.Tick += (s, e) => this.rows.ForEach(row => row.UpdateRealTime());

            this.result = new Label();
            this.result.AutoSize = true;
            this.result.Location = new Point(290, 11);
            TOP_BAR.Controls.Add(this.result);

            this.map.Navigate(Path.Combine(Application.StartupPath, "map.html"));
        }

        public bool AddStation(Station station, string date, double seconds, string channel, string location)
        {
            Timeseries data = Loader.DownloadStationData(station, date, seconds, channel, location);
            if (data == null)
            {
                return false;
            }
            // Kept for UpdateRealTime, which asks for the same channel again.
            station.channel = channel;
            station.location = location;
            this.rows.Add(new CompView(station, this.rowsPanel, this.map, this.rows.Count, data));
            this.Compute();
            return true;
        }

        public void RemoveStation(int index)
        {
            this.rows.RemoveAt(index);
            // The rows below re-send their markers under their new index, so the marker left
            // over is the one of the old last index.
            this.map.Document.InvokeScript("RemoveStationCS", new object[] { this.rows.Count });
            for (int i = index; i < this.rows.Count; i++)
            {
                this.rows[i].OrderPosY(i);
            }
            this.Compute();
        }

        public void Compute()
        {
            if (this.rows.Count == 0)
            {
                this.result.Text = "";
                return;
            }
            this.result.Text = "Magnitud promedio: " + Math.Round(this.rows.Average(r => r.Ml), 1) + " (Ml) / " + Math.Round(this.rows.Average(r => r.FMw), 1) + " (FMw) - " + this.rows.Count + " estaciones";
        }
    }
}
