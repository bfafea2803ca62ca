/*
 * Main runs on an STA thread, creates a Single and passes the command-line arguments to its Run.
 */
using System;
using System.Windows;

namespace Pelrovel.im
{
    class Program
    {
        [STAThread()]
        [System.Diagnostics.DebuggerNonUserCode]
        public static void Main(string[] args)
        {
            Single single = new Single();
            single.Run(args);
        }
    }
}
