using System;
using GARVOZA.Common;
using GARVOZA.DataService;
using GARVOZA.Model;
using GARVOZA.OPCClient;

namespace GARVOZA.WCS
{
    /// <summary>
    /// WCS 启动程序：loads the device, error and IO-status caches from the database, connects the
    /// OPC link to the PLC, opens the HaiRou and NorraLia AGV listeners and runs until Enter is
    /// pressed or the input ends.
    /// </summary>
    public class Program
    {
        static void Main(string[] args)
        {
            BaseDeviceService.AddDeviceInfo();
            BaseDeviceService.AddDeviceErrors();
            IOControlService.AddIOControlStatus();
            string host = AppSettings.GetValue("HostName"), progID = AppSettings.GetValue("OPCProgID");
            CCommonOPCClient._notifyer = SplitStateBytes;
            if (CCommonOPCClient.ConnectOPCServer(host, progID))
                Console.WriteLine("OPC link connected to " + progID + " on " + host + ".");
            else
                Console.WriteLine("OPC link to " + progID + " on " + host + " not connected: "
                    + (String.IsNullOrEmpty(CCommonOPCClient.OpcError) ? "no such server there." : CCommonOPCClient.OpcError));
            HaiRouAPI.HttpServer.start();
            NorraLia.HttpServer.start();
            Console.WriteLine("AGV listeners: HaiRou " + AppSettings.GetValue("HaiRouServerUrl") + ", NorraLia " + AppSettings.GetValue("NorraLiaServerUrl"));
            Console.WriteLine("GARVOZA WCS is running. Press Enter to stop.");
            Console.ReadLine();
            HaiRouAPI.HttpServer.close();
            NorraLia.HttpServer.close();
        }

        /// <summary>
        /// 设备65534状态块变化：bits 0…7 of byte [SplitByte] of the block go to SplitByte_0…7 of
        /// every cached device whose SplitByte is 0 or more.
        /// </summary>
        public static void SplitStateBytes(Int32[] states)
        {
            foreach (MDevice dev in BaseDeviceService.DeviceInfo.Values)
            {
                if (dev.SplitByte < 0) continue;
                int b = states[dev.SplitByte];
                dev.SplitByte_0 = b & 1; dev.SplitByte_1 = b >> 1 & 1; dev.SplitByte_2 = b >> 2 & 1; dev.SplitByte_3 = b >> 3 & 1;
                dev.SplitByte_4 = b >> 4 & 1; dev.SplitByte_5 = b >> 5 & 1; dev.SplitByte_6 = b >> 6 & 1; dev.SplitByte_7 = b >> 7 & 1;
            }
        }
    }
}
