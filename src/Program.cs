/*
 * Starts the program by enabling visual styles and running MainForm as the message loop on an STA
 * thread.
 */
using System;
using System.Windows.Forms;
using DMXUploader2._0.UI;

namespace DMXUploader2._0
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
