/*
 * Starts the application by enabling visual styles and default text rendering, then runs FrmMain
 * as the main window until it closes.
 */
using System;
using System.Windows.Forms;
using System.Security.Principal;
using System.Security.Permissions;

namespace USB_Monitor
{
    /// <summary>主程式</summary>
    internal static class Program
    {
        /// <summary>
        /// 應用程式的主要進入點。
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(new FrmMain());
        }
    }
}
