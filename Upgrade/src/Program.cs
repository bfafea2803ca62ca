using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace Upgrade
{
    static class Program
    {
        /// <summary>
        /// Started by UpgradeAlert with the download address of the new installer.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                DownloadAndStart(args[0]);
            }
            catch
            {
                MessageBox.Show("Failed to download the new version!");
            }
        }

        /// <summary>
        /// Downloads the file at the address into the temp folder under its own name and starts it.
        /// </summary>
        internal static Process DownloadAndStart(string address)
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(address).LocalPath));
            using (var client = new WebClient())
            {
                client.DownloadFile(address, file);
            }
            return Process.Start(file);
        }
    }
}
