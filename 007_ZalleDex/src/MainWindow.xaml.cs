/*
 * Application startup and single-instance handling. App fixes the culture and holds a named mutex
 * while it runs. SingletonManager uses the Visual Basic application framework, so a second launch
 * brings the existing Desktop window forward instead of opening another.
 */
using System;
using System.Windows;

namespace ZalleDex
{
    public partial class App : System.Windows.Application, System.Windows.Markup.IComponentConnector
    {
        private static string appGuid = "CB3AA742-D1D0-4E3C-B0EF-7C3EF160ED9E";
        /// <summary>
        /// Created already owned by the calling thread when App's statics are first used, and
        /// released in Main once Run returns.
        /// </summary>
        private static System.Threading.Mutex mutex = new System.Threading.Mutex(true, appGuid);

        public App()
        {
            // Pins this thread's culture to en-US, so numbers and dates format the same regardless
            // of machine settings.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
        }

        [STAThread]
        static void Main()
        {
            App app = new App();
            app.InitializeComponent();
            app.Run();
            mutex.ReleaseMutex();
        }
        
        void Application_Startup(object sender, StartupEventArgs e)
        {
            
        }
    }
}

namespace ZalleDex
{
    public class SingletonManager : Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
    {
        private Desktop window;
        private App app;

        public App application
        {
            get { return this.app; }
            private set { this.app = value; }
        }

        [STAThread]
        public static void Main(string[] args)
        {
            new SingletonManager().Run(args);
        }

        public SingletonManager()
        {
            base.IsSingleInstance = true;
        }

        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs eventArgs)
        {
            application = new App();            
            window = new Desktop();
            application.Run(window);
            // Returning false tells the framework not to start its own Windows Forms message loop;
            // Application.Run above has already blocked until WPF shut down.
            return false;
        }

        protected override void OnStartupNextInstance(Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            // Runs in the first process when another launch is attempted; a minimized window is
            // restored before Activate brings it forward.
            if (window.WindowState == System.Windows.WindowState.Minimized)
            {
                window.WindowState = System.Windows.WindowState.Normal;
            }

            window.Activate();
        }
    }
}
