using System;
using System.Windows.Forms;
using AlriTra.Common;

namespace ObmeNia
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Log.SelfHost();
            Log.Write("");
            Log.Write("***********************************************************************");
            Log.Write("Starting ObmeNia (Version {0})", Properties.PackageVersion.Version);
            Log.Write("***********************************************************************");

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Expects at least four arguments, joined with spaces into the connection string;
            // fewer throws before the window opens.
            string connectionString = $"{args[0]} {args[1]} {args[2]} {args[3]}";
            Application.Run(new FormDesigner(connectionString));
        }
    }
}
