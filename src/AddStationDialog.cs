/*
 * Collects a data center, network, station, UTC start time, duration, channel and location code
 * and passes them to App.app.AddStation. Static fields remember the last date, network, data
 * center and duration across dialog instances: Load copies them into the controls and OK_Click
 * writes them back. On OK, the chosen network's stations are loaded, the station is looked up by
 * code and handed on with the other values. The dialog is disposed unless the field check or the
 * station lookup fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EqComp
{
    public class AddStationDialog : Form
    {
        private IContainer components = null;

        public AddStationDialog()
        {
            this.InitializeComponent();
        }

        private void AddStationDialog_Load(object sender, EventArgs e)
        {
            this.DAT.Format = DateTimePickerFormat.Custom;
            this.DAT.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            this.DAT.ShowUpDown = false;
            // Defaults to the current UTC time; a remembered DATE replaces it, because assigning
            // Text makes the picker parse that string.
            this.DAT.Value = DateTime.Now.ToUniversalTime();
            if (DATE != "")
            {
                this.DAT.Text = DATE;
            }
            if (NETWORK != "")
            {
                this.NET.Text = NETWORK;
            }
            if (DATACENTER != "")
            {
                // DMC is a drop-down list, so this text only takes effect when it matches one of
                // its items.
                this.DMC.Text = DATACENTER;
            }
            this.SEC.Value = SECONDS;
        }

        private void OK_Click(object sender, EventArgs e)
        {
            try
            {
                // Saved before any check, so the next dialog reopens with these values even when
                // this attempt fails.
                DATE = this.DAT.Text;
                NETWORK = this.NET.Text;
                DATACENTER = this.DMC.Text;
                SECONDS = (int)this.SEC.Value;


                bool FAILED = false;
                string DMC_ = this.DMC.Text;
                string NET_ = this.NET.Text.ToUpper();
                string STA_ = this.STA.Text.ToUpper();
                // Turns the picker's "yyyy-MM-dd HH:mm:ss" text into the "yyyy-MM-ddTHH:mm:ss"
                // form passed on to the application.
                string DAT_ = this.DAT.Text.Replace(" ", "T").ToUpper();
                decimal SEC_ = this.SEC.Value;
                string CHA_ = this.CHA.Text.ToUpper();
                string LOC_ = this.LOC.Text.ToUpper();





                // A duration of zero counts as missing; SEC accepts whole values from 0 to 1024.
                if (DMC_ != "" && NET_ != "" && STA_ != "" && DAT_ != "" && SEC_ != 0 && CHA_ != "" && LOC_ != "")
                {
                    FAILED = false;
                    // Stations must be loaded for this data center and network before GetStation
                    // can find one by network and station code.
                    Loader.LoadStations(DMC_, NET_);
                    Station STATION = Loader.GetStation(NET_, STA_);
                    if (STATION != null)
                    {
                        FAILED = false;
                        STATION.datacenter = DMC_;
                        if(!App.app.AddStation(STATION, DAT_, (double)SEC_, CHA_, LOC_))
                        {
                            ERROR.POP("Error en los parametros de la estación.");
                        }
                    }
                    else
                    {
                        FAILED = true;
                        ERROR.POP("Estación no encontrada.");
                    }
                }
                else
                {
                    FAILED = true;
                    ERROR.POP("Completa todos los parametros.");
                }

                if(!FAILED)
                {
                    this.Dispose();
                }

            }catch(FormatException ERR)
            {
                // Only FormatException is caught here; its details go to the console, and the
                // dialog stays open because Dispose is skipped.
                Console.WriteLine("ERROR -- 0");
                Console.WriteLine(ERR.Message);
                Console.WriteLine("-- 1");
                Console.WriteLine(ERR.StackTrace);
                Console.WriteLine("-- 2");
                Console.WriteLine(ERR.TargetSite);

                ERROR.POP("Error grave, revisar consola para más detalles.");

            }



        }








        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.NET = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.STA = new System.Windows.Forms.TextBox();
            this.DAT = new System.Windows.Forms.DateTimePicker();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.CHA = new System.Windows.Forms.TextBox();
            this.OK = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.LOC = new System.Windows.Forms.TextBox();
            this.SEC = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.DMC = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.SEC)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(143, 13);
            this.label1.TabIndex = 999;
            this.label1.Text = "Seleccionar Centro de Datos";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Location = new System.Drawing.Point(12, 49);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(89, 13);
            this.label3.TabIndex = 999;
            this.label3.Text = "Seleccionar Red:";
            // 
            // NET
            // 
            this.NET.BackColor = System.Drawing.Color.FromArgb(14, 14, 17);
            this.NET.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.NET.ForeColor = System.Drawing.Color.White;
            this.NET.Location = new System.Drawing.Point(15, 67);
            this.NET.Margin = new System.Windows.Forms.Padding(5);
            this.NET.MaxLength = 8;
            this.NET.Name = "NET";
            this.NET.Size = new System.Drawing.Size(215, 20);
            this.NET.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(12, 92);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(110, 13);
            this.label2.TabIndex = 1000;
            this.label2.Text = "Seleccionar Estación:";
            // 
            // STA
            // 
            this.STA.BackColor = System.Drawing.Color.FromArgb(14, 14, 17);
            this.STA.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.STA.ForeColor = System.Drawing.Color.White;
            this.STA.Location = new System.Drawing.Point(15, 110);
            this.STA.Margin = new System.Windows.Forms.Padding(5);
            this.STA.MaxLength = 8;
            this.STA.Name = "STA";
            this.STA.Size = new System.Drawing.Size(215, 20);
            this.STA.TabIndex = 2;
            // 
            // DAT
            // 
            this.DAT.CalendarForeColor = System.Drawing.Color.White;
            this.DAT.CalendarMonthBackground = System.Drawing.Color.FromArgb(14, 14, 17);
            this.DAT.CalendarTitleForeColor = System.Drawing.Color.White;
            this.DAT.Location = new System.Drawing.Point(15, 151);
            this.DAT.Name = "DAT";
            this.DAT.Size = new System.Drawing.Size(200, 20);
            this.DAT.TabIndex = 3;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ForeColor = System.Drawing.Color.White;
            this.label4.Location = new System.Drawing.Point(12, 135);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(207, 13);
            this.label4.TabIndex = 1003;
            this.label4.Text = "Seleccionar Fecha y Hora de Origen UTC:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.ForeColor = System.Drawing.Color.White;
            this.label5.Location = new System.Drawing.Point(12, 213);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(96, 13);
            this.label5.TabIndex = 1004;
            this.label5.Text = "Canal de Estación:";
            // 
            // CHA
            // 
            this.CHA.BackColor = System.Drawing.Color.FromArgb(14, 14, 17);
            this.CHA.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.CHA.ForeColor = System.Drawing.Color.White;
            this.CHA.Location = new System.Drawing.Point(15, 231);
            this.CHA.Margin = new System.Windows.Forms.Padding(5);
            this.CHA.MaxLength = 8;
            this.CHA.Name = "CHA";
            this.CHA.Size = new System.Drawing.Size(215, 20);
            this.CHA.TabIndex = 5;
            this.CHA.Text = "BHZ";
            // 
            // OK
            // 
            this.OK.BackColor = System.Drawing.Color.FromArgb(27, 27, 30);
            this.OK.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.OK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.OK.ForeColor = System.Drawing.Color.White;
            this.OK.Location = new System.Drawing.Point(15, 302);
            this.OK.Name = "OK";
            this.OK.Size = new System.Drawing.Size(215, 26);
            this.OK.TabIndex = 7;
            this.OK.Text = "Aceptar";
            this.OK.UseVisualStyleBackColor = false;
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.ForeColor = System.Drawing.Color.White;
            this.label6.Location = new System.Drawing.Point(12, 256);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(166, 13);
            this.label6.TabIndex = 1007;
            this.label6.Text = "Ubicación de semilla de Estación:";
            // 
            // LOC
            // 
            this.LOC.BackColor = System.Drawing.Color.FromArgb(14, 14, 17);
            this.LOC.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.LOC.ForeColor = System.Drawing.Color.White;
            this.LOC.Location = new System.Drawing.Point(15, 274);
            this.LOC.Margin = new System.Windows.Forms.Padding(5);
            this.LOC.MaxLength = 8;
            this.LOC.Name = "LOC";
            this.LOC.Size = new System.Drawing.Size(215, 20);
            this.LOC.TabIndex = 6;
            this.LOC.Text = "--";
            // 
            // SEC
            // 
            this.SEC.BackColor = System.Drawing.Color.FromArgb(14, 14, 17);
            this.SEC.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.SEC.ForeColor = System.Drawing.Color.White;
            this.SEC.Location = new System.Drawing.Point(15, 190);
            this.SEC.Maximum = new decimal(new int[] { 1024, 0, 0, 0 });
            this.SEC.Name = "SEC";
            this.SEC.Size = new System.Drawing.Size(120, 20);
            this.SEC.TabIndex = 4;
            this.SEC.Value = new decimal(new int[] { 120, 0, 0, 0 });
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.ForeColor = System.Drawing.Color.White;
            this.label7.Location = new System.Drawing.Point(12, 174);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(177, 13);
            this.label7.TabIndex = 1009;
            this.label7.Text = "Duración en segundos de los datos:";
            // 
            // DMC
            // 
            this.DMC.BackColor = System.Drawing.Color.FromArgb(14, 14, 17);
            this.DMC.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DMC.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.DMC.ForeColor = System.Drawing.Color.White;
            this.DMC.FormattingEnabled = true;
            this.DMC.Items.AddRange(new object[] { "IRISDMC", "GEOFON" });
            this.DMC.Location = new System.Drawing.Point(15, 25);
            this.DMC.Name = "DMC";
            this.DMC.Size = new System.Drawing.Size(215, 21);
            this.DMC.TabIndex = 0;
            // 
            // AddStationDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(17, 17, 20);
            this.ClientSize = new System.Drawing.Size(242, 338);
            this.Controls.Add(this.DMC);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.SEC);
            this.Controls.Add(this.LOC);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.CHA);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.DAT);
            this.Controls.Add(this.STA);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.NET);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddStationDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Añadir Sismograma";
            this.Load += new System.EventHandler(this.AddStationDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.SEC)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }



        // Parámetros previos
        public static string DATE = "";
        public static string NETWORK = "";
        public static string DATACENTER = "IRISDMC";
        public static int SECONDS = 120;


        private Label label1;
        private Label label3;
        private TextBox NET;
        private Label label2;
        private TextBox STA;
        private DateTimePicker DAT;
        private Label label4;
        private Label label5;
        private TextBox CHA;
        private Button OK;
        private Label label6;
        private TextBox LOC;
        private NumericUpDown SEC;
        private Label label7;
        private ComboBox DMC;
    }
}
