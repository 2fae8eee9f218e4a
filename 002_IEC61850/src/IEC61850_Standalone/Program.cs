/*
 * Entry point: "-h" or "--help" as the first argument shows usage and exits. Otherwise all
 * arguments go to the iec61850 form, which holds the message loop.
 */
using System;
using System.Windows.Forms;

namespace IEC61850_Standalone
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application..
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string help = "usage: \"IEC61850 Custom Logic.exe\" filename ipaddress\n";
            if(args.Length > 0)
            {
                // Only the first argument is checked for help.
                if(args[0] == "-h" || args[0] == "--help")
                {
                    MessageBox.Show(help, "IEC61850 Custom Logi");
                    return;
                }

            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new iec61850(args));
        }
    }

}
