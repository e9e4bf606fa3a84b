/*
 * Starts the Windows Forms message loop with the main window, on a single-threaded apartment.
 */
using System;
using System.Windows.Forms;

namespace EqComp
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new App());
        }
    }
}
