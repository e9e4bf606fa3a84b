/*
 * Shows the given message in a modal box titled Error, with an error icon.
 */
using System.Windows.Forms;

namespace EqComp
{
    public static class ERROR
    {
        public static void POP(string message)
        {
            MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
