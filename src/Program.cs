/*
 * Starts the DBUpdate window and hands it the first command-line argument as the old database
 * path.
 */
using System;
using System.Windows.Forms;

namespace UpdateDB
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // With no arguments, the path stays an empty string.
            string oldDB="";
            if(args.Length>0)
                oldDB = args[0];
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            DBUpdate updateMaster = new DBUpdate();
            updateMaster.OldDBPath = oldDB;
            Application.Run(updateMaster);
        }
    }
}
