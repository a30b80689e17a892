using System;
using GARVOZA.DataService;

namespace GARVOZA.WCS
{
    /// <summary>
    /// WCS 启动程序：loads the device, error and IO-status caches from the database and runs until
    /// Enter is pressed or the input ends.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            BaseDeviceService.AddDeviceInfo();
            BaseDeviceService.AddDeviceErrors();
            IOControlService.AddIOControlStatus();
            Console.WriteLine("GARVOZA WCS is running. Press Enter to stop.");
            Console.ReadLine();
        }
    }
}
