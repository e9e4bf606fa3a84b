/*
 * Puts a label on a panel at the given point and, for numeric values, a two-decimal up-down box
 * directly beneath it, both in the dark theme colours. Callers read the entered value through
 * numericUpDown.
 */
using System.Drawing;
using System.Windows.Forms;

namespace EqComp
{
    /// <summary>
    /// A label and, when numeric, an editable value under it.
    /// </summary>
    public class ValueControl
    {
        public Label Label;
        public NumericUpDown numericUpDown;

        public ValueControl(string text, float value, bool numeric, Panel parent, Point location, bool title = false)
        {
            this.Label = new Label();
            this.Label.Text = text;
            this.Label.ForeColor = Style.TextColor;
            this.Label.Location = location;
            // Non-title labels keep this fixed width, since AutoSize is off for them.
            this.Label.Width = 200;
            // A title grows with its text: the station name and the multi-line result.
            this.Label.AutoSize = title;
            parent.Controls.Add(this.Label);

            if (numeric)
            {
                this.numericUpDown = new NumericUpDown();
                this.numericUpDown.DecimalPlaces = 2;
                this.numericUpDown.Minimum = 0;
                // The range is zero to decimal.MaxValue, so negative numbers cannot be entered;
                // numericUpDown stays null when numeric is false.
                this.numericUpDown.Maximum = decimal.MaxValue;
                // The float is converted to decimal; a negative value makes this throw, because it
                // lies below Minimum.
                this.numericUpDown.Value = (decimal)value;
                this.numericUpDown.BackColor = Style.DarkColor;
                this.numericUpDown.ForeColor = Style.TextColor;
                this.numericUpDown.BorderStyle = BorderStyle.FixedSingle;
                // Aligned with the label's left edge, one label height lower.
                this.numericUpDown.Location = new Point(location.X, location.Y + this.Label.Height);
                parent.Controls.Add(this.numericUpDown);
            }
        }
    }
}
