// Stand-in for the LED controller SDK (CommonClassLib.ListenDll) and the LED panels it drives:
// only the members the RFID station calls. A panel is addressed as the station's LEDPath setting
// names it; the stand-in keeps the last text sent to each address in Screens.
using System.Collections.Generic;

namespace CommonClassLib
{
    public static class ListenDll
    {
        /// <summary>The text each panel shows, by address.</summary>
        public static Dictionary<string, string> Screens = new Dictionary<string, string>();
        private static bool initialised;

        /// <summary>Initialises the SDK; returns 0.</summary>
        public static int LV_InitDllEx(int controllerType)
        {
            initialised = true;
            return 0;
        }

        /// <summary>Shows text on the panel at address: 0, or -1 before LV_InitDllEx or without an address.</summary>
        public static int LV_SendText(string address, string text)
        {
            if (!initialised || string.IsNullOrEmpty(address)) return -1;
            lock (Screens) Screens[address] = text;
            return 0;
        }
    }
}
