/*
 * Serves one file over a loopback HTTP listener. It checks that Upgrade.Program.DownloadAndStart
 * saves the file as PelrovelSetup.exe in the temp folder and starts it, with the started program's
 * run showing up as one new line in msiexec.log.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace Pelrovel.Tests
{
    public class UpgradeTests
    {
        // Upgrade downloads the installer from 127.0.0.1 into the temp folder and starts it; the installer
        // served is the msiexec stand-in, which appends a line to msiexec.log in the current directory.
        [Fact]
        public async Task DownloadAndStartSavesTheInstallerInTempAndStartsIt()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the output folder until one holds Pelrovel.sln.
            while (!File.Exists(Path.Combine(root, "Pelrovel.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            byte[] installer = File.ReadAllBytes(Path.Combine(root, "stubs", "msiexec", "bin", "Debug", "net48", "msiexec.exe"));
            string downloaded = Path.Combine(Path.GetTempPath(), "PelrovelSetup.exe");
            // A file left by an earlier run can't satisfy the byte comparison.
            File.Delete(downloaded);
            string log = Path.GetFullPath("msiexec.log");
            // Counting existing lines makes the check demand exactly one new line.
            int logLines = File.Exists(log) ? File.ReadAllLines(log).Length : 0;

            // Port 0 lets the OS choose a free port, released again so HttpListener can take it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                // Answers only the first request; awaiting serve rethrows any failure there.
                var serve = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    context.Response.OutputStream.Write(installer, 0, installer.Length);
                    context.Response.Close();
                });

                using (var started = Upgrade.Program.DownloadAndStart("http://127.0.0.1:" + port + "/download/PelrovelSetup.exe"))
                {
                    Assert.True(started.WaitForExit(60000));
                }
                await serve;
            }

            Assert.Equal(installer, File.ReadAllBytes(downloaded));
            Assert.Equal(logLines + 1, File.ReadAllLines(log).Length);
        }
    }
}
