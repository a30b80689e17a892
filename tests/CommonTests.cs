/*
 * Tests the shared helpers in GARVOZA.Common: settings read and written through AppSettings, label
 * printer commands and image encoding in BarcodeUtils, barcode prefix checks, the number
 * conversions and communication log files of CCarryConvert, and the daily text logs of LogUtil.
 * Most tests work in folders relative to the current directory and delete them first, so that file
 * contents can be compared exactly. Before every test the constructor points the configuration at
 * the application config through TestDb.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using GARVOZA.Common;
using Xunit;

namespace GARVOZA.Tests
{
    public class CommonTests
    {
        public CommonTests()
        {
            // Runs before every test, because xUnit builds a fresh instance per test, so each one
            // sees the same configuration file.
            TestDb.UseAppConfig();
        }

        [Fact]
        public void AppSettings_ReadsAndWritesTheConfigBesideTheExecutable()
        {
            // A missing key reads as the empty string, not null, and setting a key that already
            // exists replaces its value, so the second write wins.
            Assert.Equal("127.0.0.1", AppSettings.GetValue("HostName"));
            Assert.Equal("", AppSettings.GetValue("NoSuchKey"));
            AppSettings.SetValue("TestKey", "one");
            AppSettings.SetValue("TestKey", "two");
            Assert.Equal("two", AppSettings.GetValue("TestKey"));
        }

        [Fact]
        public void LabelCommands_AreBuiltAroundTheirFields()
        {
            // The text command puts the field origin at x 10, y 20 with font height 36 and width
            // 20 and ends with ^FS and CRLF. The bar command positions with ^FT and sets module
            // width 2, ratio 3 and height 80 through ^BY. PrintString wraps a body in ^XA and ^XZ,
            // so several field commands can be joined into one label.
            Assert.Equal("^FO10,20^ADN,36,20^CI0^FDBOX1^FS\r\n", BarcodeUtils.PrintTextString("10", "20", "36", "20", "BOX1"));
            Assert.Equal("^FT10,20^BY2,3,80^BCN,,N,N^FD123^FS\r\n", BarcodeUtils.PrintBarString("10", "20", "2", "3", "80", "123"));
            Assert.Equal("^XA\r\nBODY^XZ", new BarcodeUtils().PrintString("BODY"));
        }

        [Fact]
        public void LabelImages_AreEncodedRowByRow()
        {
            // Each pixel row is packed into bits, with a black pixel as 1 starting from the most
            // significant bit, padded to whole bytes and written as hex, one line per row. A
            // 10-pixel row needs two bytes: pixel 0 gives 8000, and pixel 9, bit 9 of 16, gives
            // 0040.
            var bmp = new Bitmap(10, 2);
            using (Graphics g = Graphics.FromImage(bmp)) g.Clear(Color.White);
            bmp.SetPixel(0, 0, Color.Black);
            bmp.SetPixel(9, 1, Color.Black);
            string code = BarcodeUtils.ConvertImageToCode(bmp);
            Assert.Equal("8000" + Environment.NewLine + "0040" + Environment.NewLine, code);
            // The ~DG header carries the graphic name, the total byte count 4 (2 bytes per row
            // times 2 rows) and the bytes per row 2, followed by the encoded rows.
            Assert.Equal("~DGLOGO.GRF,4,2," + code, BarcodeUtils.CreateBmpZPL(bmp, code, "LOGO"));
            // A freshly created 8-by-1 bitmap, whose pixels are all zero, encodes as FF with every
            // bit set.
            Assert.Equal("FF" + Environment.NewLine, BarcodeUtils.ConvertImageToCode(new Bitmap(8, 1)));

            using (var font = new Font(FontFamily.GenericSansSerif, 12))
            {
                // CreateImage returns null for empty text and otherwise a bitmap of positive size,
                // also for text with a line break; CreateImage2 gives a bitmap 300 pixels wide for
                // this short text.
                Assert.Null(BarcodeUtils.CreateImage("", font));
                Bitmap text = BarcodeUtils.CreateImage("AB\r\nCD", font);
                Assert.True(text.Width > 0 && text.Height > 0);
                Assert.Equal(300, BarcodeUtils.CreateImage2("AB", font).Width);
            }
        }

        [Fact]
        public void LabelPrint_SendsTheRawJobToTheNamedPrinter()
        {
            // The job sent to the named printer ends up in a file under printers with the
            // printer's name. That file is deleted first, and its bytes are read back in the
            // system default encoding so that the non-ASCII field data compares equal.
            string file = Path.Combine("printers", "ZT410");
            if (File.Exists(file)) File.Delete(file);
            var utils = new BarcodeUtils();
            Assert.True(utils.LabelPrint("ZT410", utils.PrintString(BarcodeUtils.PrintTextString("1", "1", "9", "5", "托盘1"))));
            Assert.Equal("^XA\r\n^FO1,1^ADN,9,5^CI0^FD托盘1^FS\r\n^XZ", File.ReadAllText(file, Encoding.Default));
        }

        [Fact]
        public void BarcodePrefixes_AllowOnlyDigitsAfterAPrefix()
        {
            // A code passes only when it starts with the prefix and every following character is a
            // digit; a prefix found later in the string does not count, and an empty prefix list
            // rejects the code.
            Assert.True(BarcodeUtils.validateBarcode("XH0012", "XH"));
            Assert.False(BarcodeUtils.validateBarcode("XH00A2", "XH"));
            Assert.False(BarcodeUtils.validateBarcode("AXH001", "XH"));
            Assert.True(BarcodeUtils.validateBoxCode("BX42", new[] { "XH", "BX" }));
            Assert.False(BarcodeUtils.validateBoxCode("BX42", new string[0]));
        }

        [Fact]
        public void CarryConvert_ConvertsBasesBitsAndBytes()
        {
            // DecimalToHex writes lower case without padding, and -1 comes out as the 32-bit two's
            // complement ffffffff. HexToByte throws OverflowException above 255, so 100 hex (256)
            // fails. GetBitFromInteger counts bits from 0: 5 is binary 101, so bit 2 is 1 and bit
            // 1 is 0. The 16-bit helpers put the high byte first, so 0x1234 becomes 0x12, 0x34,
            // and those bytes give 4660 back.
            Assert.Equal("a", CCarryConvert.DecimalToHex((byte)10));
            Assert.Equal("ffffffff", CCarryConvert.DecimalToHex(-1));
            Assert.Equal("10", CCarryConvert.DecimalToOct(8));
            Assert.Equal(5, CCarryConvert.BinToDecimal("101"));
            Assert.Equal(15, CCarryConvert.OctToDecimal("17"));
            Assert.Equal(255, CCarryConvert.HexToDecimal("ff"));
            Assert.Equal(31, CCarryConvert.HexToByte("1f"));
            Assert.Throws<OverflowException>(() => CCarryConvert.HexToByte("100"));
            Assert.Equal(1, CCarryConvert.GetBitFromInteger(5, 2));
            Assert.Equal(0, CCarryConvert.GetBitFromInteger(5, 1));
            Assert.Equal(new byte[] { 0x12, 0x34 }, CCarryConvert.GetByteFromInt16(0x1234));
            Assert.Equal(4660, CCarryConvert.GetInt16FromBytes(new byte[] { 0x12, 0x34 }));
        }

        /// <summary>
        /// Builds the day file name that the log writers use: today's date as yyyy-MM-dd, followed
        /// directly by a two-digit file number and .log, inside the folder.
        /// </summary>
        static string Today(string folder, string num)
        {
            return Path.Combine(folder, DateTime.Today.ToString("yyyy-MM-dd") + num + ".log");
        }

        [Fact]
        public void DarkCasket_WritesEachOverloadIntoItsFolder()
        {
            // The LAN overloads write into DarkCasket and the OPC overloads into OPCDarkCasket.
            // The first line of a new file is a header, and each call then adds one line with its
            // fields joined by **. Byte and ushort arrays appear as each value preceded by a dash,
            // and text appears as it is.
            foreach (string dir in new[] { "DarkCasket", "OPCDarkCasket" })
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            CCarryConvert.WriteDarkCasket("LAN", "Send", "127.0.0.1:80", new byte[] { 1, 255 });
            CCarryConvert.WriteDarkCasket("LAN", "Text", "127.0.0.1:80", "hello");
            CCarryConvert.WriteDarkCasket("OPC", "S7", "Write", "DB1", new byte[] { 7 });
            CCarryConvert.WriteDarkCasket("OPC", "S7", "Words", "DB1", new ushort[] { 300, 2 });
            CCarryConvert.WriteDarkCasket("OPC", "S7", "Text", "DB1", "abc");
            string[] plain = File.ReadAllLines(Today("DarkCasket", "01"));
            Assert.StartsWith("通讯时间", plain[0]);
            Assert.EndsWith("**LAN**Send**127.0.0.1:80**-1-255", plain[1]);
            Assert.EndsWith("**LAN**Text**127.0.0.1:80**hello", plain[2]);
            string opc = File.ReadAllText(Today("OPCDarkCasket", "01"));
            Assert.Contains("**S7**Write**DB1**-7", opc);
            Assert.Contains("**S7**Words**DB1**-300-2", opc);
            Assert.Contains("**S7**Text**DB1**abc", opc);
        }

        [Fact]
        public void CommLog_MovesToTheNextFilePastTheSizeAndRejectsBadDates()
        {
            string dir = "RollDarkCasket";
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            // The day file 01 is made one byte larger than 1 MiB (1048576 bytes). The next entry
            // leaves it untouched and starts file 02, whose first line is again the header, so the
            // text is on line two. The folder is the first argument followed by DarkCasket, here
            // RollDarkCasket. Both overloads return false on an unparsable date instead of
            // throwing.
            File.WriteAllText(Today(dir, "01"), new string('x', 1048577));
            Assert.True(CCarryConvert.WriteCommLog("Roll", DateTime.Today.ToShortDateString(), "next"));
            Assert.Equal(1048577, new FileInfo(Today(dir, "01")).Length);
            Assert.Equal("next", File.ReadAllLines(Today(dir, "02"))[1]);
            Assert.False(CCarryConvert.WriteCommLog("Roll", "not a date", "x"));
            Assert.False(CCarryConvert.WriteCommLog("not a date", "x"));
        }

        [Fact]
        public void CommLog_ReadsADayFileAndNeatenKeepsTheNewest()
        {
            // the day's numbered files in DarkCasket beside the program, whatever the working folder
            string day = Path.Combine("DarkCasket", "2026-01-01");
            Directory.CreateDirectory("DarkCasket");
            File.WriteAllText(day + "01.log", "one ");
            File.WriteAllText(day + "02.log", "two");
            File.Delete(day + "03.log");
            // The numbered day files are read in order and joined with no separator, so 01 and 02
            // give the single string with the space taken from file 01. A day without files throws
            // FileNotFoundException. The working folder is restored in finally so that later tests
            // using relative paths are not affected.
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Path.GetTempPath();
            try
            {
                Assert.Equal("one two", CCarryConvert.ReadCommLog("2026-01-01"));
                Assert.Throws<FileNotFoundException>(() => CCarryConvert.ReadCommLog("1999-01-01"));
            }
            finally { Environment.CurrentDirectory = cwd; }

            string dir = "LoginDarkCasket";
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            // Thirty-two daily files are created. NeatenDarkCasket keeps the newest 30 by name, so
            // after sorting the oldest file left is the third day's, and the files for the first
            // two days are gone.
            for (int i = 1; i <= 32; i++) File.WriteAllText(Path.Combine(dir, "2026-01-" + i.ToString("00") + "01.log"), "");
            CCarryConvert.NeatenDarkCasket();
            string[] kept = Directory.GetFiles(dir);
            Array.Sort(kept);
            Assert.Equal(30, kept.Length);
            Assert.EndsWith("2026-01-0301.log", kept[0]);
        }

        [Fact]
        public void LogUtil_AppendsDailyLinesWithAndWithoutTime()
        {
            string root = "UtilLog";
            // WriteLog starts each line with the time in milliseconds and a bar, WriteLogNoTime
            // writes the message alone, and WriteLogFile appends to the same daily yyyyMMdd file
            // when it gets the same root and category. The file is read back as gb2312, and
            // LogPath is the current directory followed by /Log.
            string file = root + "\\\\" + "Agv" + "\\" + DateTime.Now.ToString("yyyyMMdd") + ".log";
            if (File.Exists(file)) File.Delete(file);
            LogUtil.WriteLog(root, "Agv", "first");
            LogUtil.WriteLogNoTime(root, "Agv", "second");
            LogUtil.WriteLogFile("Agv", "third", root, FileMode.OpenOrCreate);
            string[] lines = File.ReadAllLines(file, Encoding.GetEncoding("gb2312"));
            Assert.Matches(@"^\d\d:\d\d:\d\d\.\d{3}\|first$", lines[0]);
            Assert.Equal("second", lines[1]);
            Assert.EndsWith("|third", lines[2]);
            Assert.Equal(Environment.CurrentDirectory + "/Log", LogUtil.LogPath);
        }
    }
}
