/*
 * Turns on visual styles and runs the main form until the application exits.
 */
using System;
using System.Windows.Forms;

namespace Append32Win
{
    /// <summary>
    /// Точка входа программы
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
