/*
 * Builds and runs one seismogram row: a panel with a plot of the station's samples, a column of
 * numeric inputs for P-S seconds, amplitude and km per second, and close and export buttons.
 * UpdateData and LPLOT redraw the plot and try an automatic P/S pick. A pick or a mouse selection
 * turns the time between two samples into the focused input's value. Compute then derives local
 * magnitude, moment magnitude, distance radius and origin time, shows them, and ToMap sends the
 * row to the map page. Index ties the row to its vertical slot, its entry in the application and
 * its map marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using net.TBMSP.Lib.File;

namespace EqComp
{
    public class CompView
    {
        public Panel panel;
        public Panel Parent;

        public Plot plot;
        public NumericUpDown PS_Seconds;
        public NumericUpDown AMPLITUDE;
        public NumericUpDown KMPerSecond;
        public NumericUpDown FocusedControl;

        public SeisData seisData;

        public ValueControl info;

        public DateTime Origin;

        public WebBrowser Map;

        public string StationTitle;
        /// <summary>
        /// Row position: sets the panel's vertical offset and identifies this row to
        /// App.app.RemoveStation and to the map script.
        /// </summary>
        public int Index;
        public Station stationData;
        public double Ml;
        public double FMw;
        public double RadioKM;

        public Timeseries timeseries;

        public CompView(Station station, Panel parent, WebBrowser map, int posY, Timeseries data)
        {
            this.timeseries = data;
            // Samples are parsed from the timeseries' ASCII text; seisData supplies both the
            // sample values and their times.
            this.seisData = new SeisData(data.ASCII);

            this.Parent = parent;

            this.stationData = station;
            this.StationTitle = station.siteName + " - (" + station.network + " " + station.station + ")";
            this.Index = posY;
            this.Map = map;

            
            int controlsWidth = 300;
            this.panel = new Panel();
            this.panel.Width = parent.Width;
            this.panel.Height = 300;
            this.panel.BorderStyle = BorderStyle.FixedSingle;

            // The plot gets the panel width minus the 300 px reserved for the controls column on
            // the right.
            this.plot = new Plot(panel, this.panel.Width - controlsWidth);

            for(int i = 0; i < seisData.data.Count; i++)
            {
                plot.AddXY(i, seisData.data[i]);
            }
            // Releasing the mouse on the plot ends a selection, which PlotSelection turns into a
            // time span.
            plot.control.MouseUp += this.PlotSelection;


            Panel controlsPanel = new Panel();
            controlsPanel.Width = controlsWidth;
            controlsPanel.Height = 300;
            controlsPanel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            controlsPanel.BackColor = Style.SecondaryDarkColor;


            Button CLOSE_BUT = new Button();
            CLOSE_BUT.Text = "×";
            CLOSE_BUT.Font = new System.Drawing.Font("Microsoft Sans Serif", 10);
            CLOSE_BUT.ForeColor = Style.TextColor;
            CLOSE_BUT.BackColor = Style.Red;
            CLOSE_BUT.Width = 24;
            CLOSE_BUT.Height = 24;
            // Pinned to the top-right corner; the export button sits 5 px below it.
            CLOSE_BUT.Location = new System.Drawing.Point(controlsPanel.Width - CLOSE_BUT.Width, 0);
            CLOSE_BUT.FlatStyle = FlatStyle.Flat;
            CLOSE_BUT.FlatAppearance.BorderColor = Style.DarkRed;
            CLOSE_BUT.FlatAppearance.BorderSize = 1;
            CLOSE_BUT.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            CLOSE_BUT.Click += this.CLOSE;
            controlsPanel.Controls.Add(CLOSE_BUT);

            Button EXPORT_BUT = new Button();
            EXPORT_BUT.Text = "▼";
            EXPORT_BUT.Font = new System.Drawing.Font("Microsoft Sans Serif", 10);
            EXPORT_BUT.ForeColor = Style.TextColor;
            EXPORT_BUT.BackColor = Style.DodgerBlue;
            EXPORT_BUT.Width = 24;
            EXPORT_BUT.Height = 24;
            EXPORT_BUT.Location = new System.Drawing.Point(controlsPanel.Width - EXPORT_BUT.Width, CLOSE_BUT.Height + 5);
            EXPORT_BUT.FlatStyle = FlatStyle.Flat;
            EXPORT_BUT.FlatAppearance.BorderColor = Style.Blue;
            EXPORT_BUT.FlatAppearance.BorderSize = 1;
            EXPORT_BUT.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            EXPORT_BUT.Click += this.SAVE;
            controlsPanel.Controls.Add(EXPORT_BUT);

            ValueControl TITLE_INFO = new ValueControl(StationTitle, 0, false, controlsPanel, new System.Drawing.Point(5, 5), true);
            ValueControl PS_INFO = new ValueControl(Texts.T_PS_Seconds, 0, true, controlsPanel, new System.Drawing.Point(10, 30));


            float DEFAULT_KM_PER_SECOND = 0;
            try
            {
                // Default km per second is 6 plus elevation/2000, so an elevation of "1000" gives
                // 6.5. Elevation is parsed invariant first, then with the decimal separator
                // swapped both ways; if all three attempts fail, the constructor throws.
                DEFAULT_KM_PER_SECOND = 6 + (float.Parse(stationData.elevation, System.Globalization.CultureInfo.InvariantCulture) / 2000);
            }
            catch
            {
                try
                {
                    DEFAULT_KM_PER_SECOND = 6 + (float.Parse(stationData.elevation.Replace(".", ",")) / 2000);
                }
                catch
                {
                    DEFAULT_KM_PER_SECOND = 6 + (float.Parse(stationData.elevation.Replace(",", ".")) / 2000);
                }
            }




            this.PS_Seconds = PS_INFO.numericUpDown;
            ValueControl AMPLITUDE_INFO = new ValueControl(Texts.T_Amplitude, 0, true, controlsPanel, new System.Drawing.Point(10, this.PS_Seconds.Location.Y + this.PS_Seconds.Height + 15));
            this.AMPLITUDE = AMPLITUDE_INFO.numericUpDown;

            ValueControl KM_PER_SECOND_INFO = new ValueControl(Texts.T_KMPerSecond, DEFAULT_KM_PER_SECOND, true, controlsPanel, new System.Drawing.Point(10, this.AMPLITUDE.Location.Y + this.AMPLITUDE.Height + 15));
            this.KMPerSecond = KM_PER_SECOND_INFO.numericUpDown;
            KM_PER_SECOND_INFO.numericUpDown.ValueChanged += this.UKMPerSecond;


            // Label-only control whose text Compute fills with the results.
            this.info = new ValueControl("", 0, false, controlsPanel, new System.Drawing.Point(5, this.KMPerSecond.Location.Y + this.KMPerSecond.Height + 20), true);


            this.PS_Seconds.GotFocus += this.SetFocusedControl;
            this.PS_Seconds.Click += this.SetFocusedControl;
            // FocusedControl starts on the P-S control and is repointed by SetFocusedControl whenever
            // that control is focused or clicked; PlotSelection writes the selected time span into it.
            this.FocusedControl = this.PS_Seconds;
            
            this.panel.Controls.Add(controlsPanel);
            // Placed at the panel's right edge; its right anchor keeps it there when the panel
            // widens with its parent.
            controlsPanel.Location = new System.Drawing.Point(this.panel.Width - controlsWidth, 0);
            parent.Controls.Add(this.panel);


            // OrderPosY runs Compute, which reads AMPLITUDE, PS_Seconds and KMPerSecond, so it has
            // to come after all three controls exist.
            this.OrderPosY(posY);


            this.panel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;



           
            // Sets the amplitude from the data and runs the automatic pick, which may call Compute
            // again.
            this.UpdateData();



            // A disabled plot marks a row without usable data, and SAVE checks this before
            // exporting.
            if(seisData.data.Count < 4)
            {
                ERROR.POP("Error en los parametros de la estación.");
                this.plot.control.Enabled = false;
            }
        }


        internal void UpdateRealTime()
        {

           // Fetches DOWNLOAD_MIN minutes that end 3 h 10 min before now UTC: at 12:00 UTC the
           // window starts at 08:45 and lasts 300 s.
           int DOWNLOAD_MIN = 5;
            

            DateTime DateUTC = DateTime.UtcNow;
            DateUTC = DateUTC.AddMinutes(-1 * DOWNLOAD_MIN);
            DateUTC = DateUTC.AddHours(-3);
            DateUTC = DateUTC.AddMinutes(-10);
            string DATE= DateUTC.ToString("yyyy-MM-dd HH:mm:ss").Replace(" ", "T");


            // The new timeseries replaces the old one, so a later export saves this latest
            // download.
            this.timeseries = Loader.DownloadStationData(this.stationData, DATE, DOWNLOAD_MIN * 60, this.stationData.channel, this.stationData.location);
            this.seisData = new SeisData(this.timeseries.ASCII);
            this.UpdateData();
        }


        private void UpdateData()
        {
            // Conversion to decimal throws if MAX lies outside the decimal range or is not a
            // number. Set before LPLOT, whose automatic pick computes with it.
            this.AMPLITUDE.Value = (decimal)this.seisData.MAX;
            this.LPLOT();
        }

        public void LPLOT()
        {
            // Clears and re-adds every sample, so the plot matches the current seisData.
            this.plot.ResetXY();
            for (int i = 0; i < this.seisData.data.Count; i++)
            {
                plot.AddXY(i, this.seisData.data[i]);
            }


            int INDEX_0 = 0;
            int INDEX_1 = 0;
            float MAX_AMP_BASE = 0;
            float FAMP = 0;
            // Stops two samples short of the end because each step also reads sample i+2; any
            // exception ends the scan.
            for (int i = 0; i < this.seisData.data.Count-2; i++)
            {
                try
                {
                    float A = (float)Math.Abs(this.seisData.data[i]);
                    float B = (float)Math.Abs(this.seisData.data[i + 2]);
                    // MAX_AMP_BASE is the largest absolute value among the first 100 samples and
                    // serves as the noise level.
                    if (i < 100 && A > MAX_AMP_BASE)
                    {
                        MAX_AMP_BASE = A;
                    }

                    // INDEX_0 is the first sample past 100 where both sample i and i+2 reach ten
                    // times the noise level; FAMP keeps that amplitude for the next threshold.
                    if (A >= MAX_AMP_BASE * 10 && B >= MAX_AMP_BASE * 10 && INDEX_0 == 0 && i > 100 && i > INDEX_0)
                    {
                        INDEX_0 = i;
                        FAMP = A;
                    }


                    // INDEX_1 is the first sample at least 100 beyond INDEX_0 where both i and i+2
                    // exceed 4× FAMP. With a noise level of 10, INDEX_0 needs samples of at least 100
                    // and INDEX_1 of at least 400.
                    if (A >= FAMP * 4 && B > FAMP * 4 && INDEX_1 == 0 && i > INDEX_0 + 100 && INDEX_0 != 0 && i > INDEX_1)
                    {
                        INDEX_1 = i;
                    }
                }
                catch { break; }
            }


            // The pick is accepted only when INDEX_1 lies more than 10 samples after INDEX_0.
            // Calling PlotSelection with nulls then fills the focused input and recomputes as if
            // the user had made the selection. Otherwise the selection is cleared.
            if(INDEX_0 >= 100 && INDEX_1 > (INDEX_0 + 10))
            {
                this.plot.SetSelection(INDEX_0, INDEX_1);
                this.PlotSelection(null, null);
            }
            else
            {
                this.plot.SetSelection(0, 0);
            }



        }

        private void SAVE(object sender, EventArgs e)
        {
            if(plot.control.Enabled)
            {
                SaveFileDialog SD = new SaveFileDialog();
                SD.InitialDirectory = "C:\\";
                SD.Title = "Exportar sismograma";
                SD.CheckFileExists = false;
                SD.CheckPathExists = false;
                SD.DefaultExt = ".mseed";
                SD.Filter = "MiniSeed (*.mseed)|*.mseed";
                SD.FilterIndex = 2;
                SD.RestoreDirectory = true;

                if(SD.ShowDialog() == DialogResult.OK)
                {
                    string FILE_PATH = SD.FileName;
                    try
                    {
                        // Writes the MiniSeed bytes kept in the timeseries; a failure is logged to
                        // the console and shown to the user.
                        FileBase.SaveSingleByteRoot(FILE_PATH, this.timeseries.MiniSeed);
                    }
                    catch (Exception e_) { Console.WriteLine("ERROR: " + e_); ERROR.POP("No se pudo exportar el sismograma: " + e_.Message); }
                }
                // Disposed whether or not a file was chosen.
                SD.Dispose();
            }
            else
            {
                ERROR.POP("No se puede exportar este sismograma, ya que no hay datos disponibles.");
            }
        }

        private void UKMPerSecond(object sender, EventArgs e)
        {
            // Only the km/s input is wired to this handler; the radius follows it, so 10 s at 6.5
            // km/s gives 65 km.
            this.Compute();
        }

        private void CLOSE(object sender, EventArgs e)
        {
            // The application drops this row by Index before the panel is removed from its parent
            // and disposed.
            App.app.RemoveStation(this.Index);
            this.Parent.Controls.Remove(this.panel);
            this.panel.Dispose();
        }

        public void OrderPosY(int posY)
        {
            this.Index = posY;
            // Rows are 310 px apart, a 300 px panel plus a 10 px gap, so slot 2 starts at y = 620.
            // Compute then runs, so the map receives the new Index.
            this.panel.Location = new System.Drawing.Point(0, 310 * posY);
            this.Compute();
        }



        private void SetFocusedControl(Object sender, EventArgs e)
        {
            // Cast to NumericUpDown; only PS_Seconds is wired to this handler.
            this.FocusedControl = (NumericUpDown)sender;
        }

        private void PlotSelection(object sender, MouseEventArgs e)
        {
            // Selection start and end are sample indices into seisData.times, so both must fall
            // within the data.
            this.Origin = this.seisData.times[this.plot.GetSelectionStart()];

            DateTime END_TIME = this.seisData.times[this.plot.GetSelectionEnd()];

            if (this.FocusedControl != null)
            {
                // Assigning a value outside the control's Minimum to Maximum range throws
                // ArgumentOutOfRangeException.
                this.FocusedControl.Value = (decimal)Methods.TimeDiff(this.Origin, END_TIME);
            }
            this.Compute();
        }

        private void Compute()
        {
            // The amplitude input is scaled by 100 before the magnitude formula, so 0.5 in the
            // control gives an AMP of 50.
            double AMP = (double)this.AMPLITUDE.Value * 100;
            double SEC = (double)this.PS_Seconds.Value;

            this.Ml = Methods.ComputeMagnitudeMl(AMP, SEC);
            this.FMw = Methods.MltoFMw(this.Ml);



            // RADIO
            this.RadioKM = (double)(this.PS_Seconds.Value * this.KMPerSecond.Value);


            // The origin shown is the selection start shifted back by the P-S interval. Until a pick
            // or a selection sets it, Origin is DateTime.MinValue, which cannot be shifted back and
            // is shown as it is.
            string TIMESTART = (this.Origin == DateTime.MinValue ? this.Origin : this.Origin.AddSeconds(-1 * (double)this.PS_Seconds.Value)).ToString("yyyy/MM/dd HH:mm:ss") + " (UTC)";
            // Ml and FMw are rounded to one decimal for display, so 3.46 shows as 3.5.
            this.info.Label.Text = Texts.T_Result + ":\n" + Texts.T_Magnitude + ": " + Math.Round(this.Ml, 1) + " (Ml) / " + Math.Round(this.FMw, 1) + " (FMw)\n" + Texts.T_RKM + ": " + Math.Round(this.RadioKM, 1) + " Km\nFecha de Origen UTC: " + TIMESTART;






            this.ToMap();
        }

        private void ToMap()
        {
            object[] funcParams = new object[1];
            // Builds a pipe-separated record for the page script: index|latitude,longitude|title
            // with elevation|radius, so row 0 with a 65 km radius ends in "|65". The accented word
            // is written as an HTML entity because the page shows it as HTML.
            funcParams[0] = this.Index + "|" + this.stationData.latitude + "," + this.stationData.longitude + "|" + this.StationTitle + "(elevaci&oacute;n: " + this.stationData.elevation + " km)|" + this.RadioKM;
            this.Map.Document.InvokeScript("AddStationCS", funcParams);
            // After the map is updated, the application recomputes.
            App.app.Compute();
        }
    }
}
