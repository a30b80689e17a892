/*
 * Sends label text or raw bytes straight to a named Windows printer through the spooler in
 * winspool.drv, so the printer gets the bytes unchanged rather than a page rendered by a driver.
 * SendStringToPrinter encodes the text, copies it into unmanaged memory and hands it to
 * SendBytesToPrinter. SendBytesToPrinter makes the spooler calls in the nesting they need: open
 * printer, start document, start page, write, end page, end document, close.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GARVOZA.Common
{
    /// <summary>
    /// Sends raw printer commands (label command text) to a named printer through the Windows
    /// print spooler, winspool.drv.
    /// </summary>
    public class RawPrinterHelper
    {
        /// <summary>
        /// Sequential ANSI layout matches the DOC_INFO_1 structure that StartDocPrinter reads at
        /// level 1. The three fields are read by position, so their order must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public class DOCINFOA
        {
            [MarshalAs(UnmanagedType.LPStr)] public string pDocName;
            /// <summary>
            /// Left null, so the job goes to the printer itself rather than to an output file.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)] public string pOutputFile;
            [MarshalAs(UnmanagedType.LPStr)] public string pDataType;
        }

        [DllImport("winspool.drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string szPrinter, out IntPtr hPrinter, IntPtr pd);

        [DllImport("winspool.drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true)]
        public static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA di);

        [DllImport("winspool.drv", EntryPoint = "EndDocPrinter", SetLastError = true, ExactSpelling = true)]
        public static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "StartPagePrinter", SetLastError = true, ExactSpelling = true)]
        public static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "EndPagePrinter", SetLastError = true, ExactSpelling = true)]
        public static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "WritePrinter", SetLastError = true, ExactSpelling = true)]
        public static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, int dwCount, out int dwWritten);

        /// <summary>
        /// 将字节发送到打印机：one raw document of one page; true when every byte was written.
        /// </summary>
        public static bool SendBytesToPrinter(string szPrinterName, IntPtr pBytes, int dwCount)
        {
            IntPtr hPrinter;
            int dwWritten = 0;
            bool bSuccess = false;
            // The "RAW" data type makes the spooler pass the bytes through untouched; "Label" is
            // only the job name shown in the print queue.
            DOCINFOA di = new DOCINFOA { pDocName = "Label", pDataType = "RAW" };
            // Each End or Close call sits inside the block whose Start succeeded, so only stages
            // that were opened get closed. A failure at any stage leaves bSuccess false.
            if (OpenPrinter(szPrinterName.Normalize(), out hPrinter, IntPtr.Zero))
            {
                if (StartDocPrinter(hPrinter, 1, di))
                {
                    if (StartPagePrinter(hPrinter))
                    {
                        // A short write counts as failure: WritePrinter can return true after
                        // writing fewer than dwCount bytes, and dwWritten == dwCount catches that.
                        bSuccess = WritePrinter(hPrinter, pBytes, dwCount, out dwWritten) && dwWritten == dwCount;
                        EndPagePrinter(hPrinter);
                    }
                    EndDocPrinter(hPrinter);
                }
                ClosePrinter(hPrinter);
            }
            return bSuccess;
        }

        /// <summary>
        /// 将字符串发送到打印机，in the system's default code page.
        /// </summary>
        public static bool SendStringToPrinter(string szPrinterName, string szString)
        {
            // Encoding.Default is the machine's ANSI code page, so how non-ASCII label text prints
            // depends on that setting. The length passed on is the byte count, not the character
            // count.
            byte[] bytes = Encoding.Default.GetBytes(szString);
            IntPtr pBytes = Marshal.AllocCoTaskMem(bytes.Length);
            try
            {
                Marshal.Copy(bytes, 0, pBytes, bytes.Length);
                return SendBytesToPrinter(szPrinterName, pBytes, bytes.Length);
            }
            finally
            {
                // The finally block frees the unmanaged buffer even when the send throws.
                Marshal.FreeCoTaskMem(pBytes);
            }
        }
    }
}
