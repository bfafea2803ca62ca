using System;
using Microsoft.VisualBasic.ApplicationServices;
using GalaSoft.MvvmLight.Messaging;

namespace Pelrovel.im
{
    public class Single : WindowsFormsApplicationBase
    {
        private App app;

        public Single()
        {
            // Set whether or not this is a single-instance application
            this.IsSingleInstance = true;
        }

        // Is automatically called by VB.NET base class when the application starts 
        protected override bool OnStartup(StartupEventArgs eventArgs)
        {
            // Instantiate the WPF application class
            this.app = new App();
            this.app.InitializeComponent();

            this.app.Run();

            // Do not start the application again
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            this.app.Activate();
        }
    }
}
