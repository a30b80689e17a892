/*
 * Plain data holder for a list of device records; every field, including sizes and memory, is a
 * string, so any numeric parsing is left to callers.
 */
using System.Collections.Generic;

namespace CommonClassLib
{
    public class DeviceInfo
    {
        public List<Device> device;

        public class Device
        {
            public string ip { get; set; }
            public string mac { get; set; }
            public string name { get; set; }
            public string pattern { get; set; }
            public string width { get; set; }
            public string height { get; set; }
            public string systemVersion { get; set; }
            public string cardMemory { get; set; }
        }
    }
}
