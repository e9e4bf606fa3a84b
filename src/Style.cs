/*
 * Shared colours: near-black backgrounds, white text, the blue used for the plot's selection
 * shading, and reds and a darker blue.
 */
using System.Drawing;

namespace EqComp
{
    /// <summary>
    /// Colours of the dark theme that AddStationDialog uses.
    /// </summary>
    public static class Style
    {
        public static Color DarkColor = Color.FromArgb(17, 17, 20);
        public static Color SecondaryDarkColor = Color.FromArgb(27, 27, 30);
        public static Color TextColor = Color.White;
        public static Color Red = Color.FromArgb(200, 40, 40);
        public static Color DarkRed = Color.FromArgb(120, 20, 20);
        public static Color DodgerBlue = Color.DodgerBlue;
        public static Color Blue = Color.FromArgb(20, 60, 160);
    }
}
