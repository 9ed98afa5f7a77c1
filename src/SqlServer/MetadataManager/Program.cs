using System;
using System.Windows.Forms;

namespace Pelvolio.SqlServer.MetadataManager
{
    internal static class Program
    {
        /// <summary>
        /// The start of the program: runs the main window until it closes.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Mainform());
        }
    }
}
