// Stand-in for Windows Installer (msiexec.exe), which the Install launcher starts.
// It installs nothing: it records the arguments it was started with in msiexec.log
// (in the current directory) and prints them.
using System;
using System.IO;

namespace MsiexecStub
{
    static class Program
    {
        static int Main(string[] args)
        {
            string line = string.Join(" ", args);
            File.AppendAllText("msiexec.log", line + Environment.NewLine);
            Console.WriteLine("msiexec " + line);
            return 0;
        }
    }
}
