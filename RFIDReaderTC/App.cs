using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;

namespace RFIDReaderTC
{
    /// <summary>
    /// RFID读取站：starts the station with its MainWindow.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            new App().Run(new MainWindow());
        }

        /// <summary>
        /// 重新启动：starts the program anew, so that the saved settings are read again, and ends this one.
        /// </summary>
        public static void Restart()
        {
            Process.Start(Assembly.GetEntryAssembly().Location);
            Current.Shutdown();
        }
    }
}
