using System;
using System.Windows.Forms;

namespace XamlEditor
{
    static class Program
    {
        /// <summary>
        /// The main program for the XAML editor.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before any window is created, otherwise Windows Forms throws
            // InvalidOperationException.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
