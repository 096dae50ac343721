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
            // with fewer, a message is shown and the window does not open.
            if (args.Length < 4)
            {
                Log.Write("Expected at least four arguments, got {0}", args.Length);
                MessageBox.Show("ObmeNia must be started with a connection string (four arguments).", "ObmeNia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            string connectionString = $"{args[0]} {args[1]} {args[2]} {args[3]}";
            Application.Run(new FormDesigner(connectionString));
        }
    }
}
