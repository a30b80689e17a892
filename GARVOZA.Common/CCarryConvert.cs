/*
 * Converts numbers between bases, splits a 16-bit value into two bytes and joins it back, and
 * keeps a per-day communication log split into numbered files. The WriteDarkCasket overloads
 * format one line per message (time, interface, command, address, content) and pass it to a
 * WriteCommLog overload. WriteCommLog picks the first numbered file for the date that is missing
 * or still under the DarkCasketSize setting. ReadCommLog concatenates the numbered files of the
 * default folder, and NeatenDarkCasket deletes the oldest files beyond the DarkCasketSum setting
 * in three named folders. Both settings are read from the application configuration on each call.
 */
using System;
using System.IO;
using System.Configuration;
using System.Reflection;

namespace GARVOZA.Common
{
    public static class CCarryConvert
    {
        /// <summary>
        /// 十进制转十六进制
        /// </summary>
        /// <param name="dec">十进制数</param>
        /// <returns>返回转换好的十六进制数</returns>
        public static string DecimalToHex(byte dec)
        {
            // Lowercase hex with no padding: 10 gives "a" and 255 gives "ff".
            return Convert.ToString(dec, 16);
        }

        /// <summary>
        /// 十进制转十六进制
        /// </summary>
        /// <param name="dec">十进制数</param>
        /// <returns>返回转换好的十六进制数</returns>
        public static string DecimalToHex(int dec)
        {
            // A negative value comes out in two's complement, so -1 gives "ffffffff".
            return Convert.ToString(dec, 16);
        }


        /// <summary>
        /// 把10进制转化为8进制数据
        /// </summary>
        /// <param name="dec">要转换的数据</param>
        /// <returns>返回计算结果</returns>
        public static string DecimalToOct(byte dec)
        {
            // No padding: 8 gives "10" and 255 gives "377".
            return Convert.ToString(dec, 8);
        }

        /// <summary>
        /// 把二进制转化为10进制的数据
        /// </summary>
        /// <param name="bin">二进制的数据</param>
        /// <returns>返回十进制的早先数值</returns>
        public static int BinToDecimal(string bin)
        {
            // "101" gives 5. A character other than 0 or 1 throws FormatException, and a 32-digit
            // string starting with 1 gives a negative result.
            return Convert.ToInt32(bin, 2);
        }


        /// <summary>
        /// 把8进制转化为10进制的数据
        /// </summary>
        /// <param name="Oct">八进制的数据</param>
        /// <returns>返回十进制的早先数值</returns>
        public static int OctToDecimal(string Oct)
        {
            // "17" gives 15. The digits 8 and 9 throw FormatException.
            return Convert.ToInt32(Oct, 8);
        }
        


        /// <summary>
        /// 把十六进制转化为10进制的数据
        /// </summary>
        /// <param name="hex">16进制的数据</param>
        /// <returns>返回10进制的数值</returns>
        public static int HexToDecimal(string hex)
        {
            // "ff" or "FF" gives 255. Eight digits starting at 8 or above give a negative int.
            return Convert.ToInt32(hex, 16);
        }

        /// <summary>
        /// 把十六进制转化为Byte数据
        /// </summary>
        /// <param name="hex">16进制的数据</param>
        /// <returns>返回Byte数值</returns>
        public static byte HexToByte(string hex)
        {
            // The value must fit in a byte: "1A" gives 26, and "100" throws OverflowException.
            return Convert.ToByte(hex, 16);
        }
        /// <summary>
        /// 从整数中取出bit
        /// </summary>
        /// <param name="Int">整数值</param>
        /// <param name="bitno">0-15位</param>
        /// <returns>byte</returns>
        public static byte GetBitFromInteger(int Int,int bitno)
        {
            // The mask is 2 to the power bitno, built through double and converted back to int.
            // For Int = 5 and bitno = 2 the mask is 4 and 5 & 4 = 4, so the result is 1. Any bitno
            // up to 30 works, and 31 throws OverflowException because the mask no longer fits in
            // an int.
            if ((Int & Convert.ToInt32(Math.Pow(2, Convert.ToDouble(bitno)))) == Convert.ToInt32(Math.Pow(2, Convert.ToDouble(bitno))))
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 16位整数插值成2个byte
        /// </summary>
        /// <param name="_int16">16位整数</param>
        /// <returns>byte[]</returns>
        public static byte[] GetByteFromInt16(int _int16)
        {
            char[] splitChar = { '.' };
            string[] splitStr;
            byte[] bytes=new byte[2];
            // The high byte is taken by shifting right eight bits, turned into text, split at '.',
            // and parsed back. An int's text has no '.', so the split leaves the number unchanged.
            splitStr = Convert.ToString(_int16>>8).Split(splitChar);
            bytes[0] = Convert.ToByte(splitStr[0]);
            // The result is high byte first: 4660 (0x1234) gives [18, 52]. A value above 65535 or
            // a negative value makes the high part fall outside 0–255, and Convert.ToByte throws
            // OverflowException.
            bytes[1] = Convert.ToByte(_int16 & 0xff);
            return bytes;
        }

        /// <summary>
        /// 获取INT16
        /// </summary>
        /// <param name="_bytes">传入2个BYTE,前者填充高字节</param>
        /// <returns>返回一个整数</returns>
        public static UInt16 GetInt16FromBytes(byte[] _bytes)
        {
            // The inverse of GetByteFromInt16, element 0 being the high byte: [18, 52] gives 18 ×
            // 256 + 52 = 4660. An array shorter than two throws IndexOutOfRangeException.
            return Convert.ToUInt16(_bytes[1] + _bytes[0] * 256);
        }

        public static string ReadCommLog(string mydate)
        {
            // The day's log is read where WriteCommLog writes it: the DarkCasket folder beside this
            // assembly, as the date (yyyy-MM-dd) plus 01, 02 … in turn.
            mydate = Convert.ToDateTime(mydate).ToString("yyyy-MM-dd");
            // The date is parsed with the current culture's rules, as in WriteCommLog, so both
            // must see the same date format.
            string myPath = Path.GetFullPath(System.Reflection.Assembly.GetExecutingAssembly().Location);
            myPath = Path.GetDirectoryName(myPath);
            myPath = Path.Combine(myPath, "DarkCasket", mydate);
            // A missing first file throws FileNotFoundException.
            using (StreamReader sr = new StreamReader(myPath + "01.log"))
            {
                string text = sr.ReadToEnd();
                // Reading stops at the first missing number. If 01, 02 and 04 exist, only 01 and
                // 02 are returned.
                for (int i = 2; File.Exists(myPath + i.ToString("00") + ".log"); i++)
                    text += File.ReadAllText(myPath + i.ToString("00") + ".log");
                return text;
            }
        }

        /// <summary>
        /// 写入通讯指令日志
        /// 默认存储到DarkCasket文件夹中
        /// </summary>
        /// <param name="mydate">DateTime.Today.ToShortDateString()</param>
        /// <param name="textline">通讯指令信息</param>
        /// <returns>bool</returns>
        public static bool WriteCommLog(string mydate, string textline)
        {
            // The first file for the date that is missing is created with a header line and the
            // entry. An existing file is appended to unless it is larger than DarkCasketSize
            // bytes, in which case the next number is tried. Any exception prints its message to
            // the console and returns false, including a missing DarkCasketSize setting.
            try
            {
                mydate = Convert.ToDateTime(mydate).ToString("yyyy-MM-dd");
                string myPath = Path.GetFullPath(System.Reflection.Assembly.GetExecutingAssembly().Location);
                myPath = Path.GetDirectoryName(myPath);
                myPath = Path.Combine(myPath, "DarkCasket");
                if (!Directory.Exists(myPath))
                {
                    Directory.CreateDirectory(myPath);
                }

                string num = string.Empty;
                string filePath = string.Empty;
                for (int i = 1; i <= 99; i++)
                {
                    // Pads the number to two digits, so 7 gives "07" and 12 stays "12", the same
                    // as i.ToString("00") in ReadCommLog.
                    if (i.ToString().Length < 2)
                    {
                        num = "0" + i.ToString();
                    }
                    else
                    {
                        num = i.ToString();
                    }

                    filePath = Path.Combine(myPath, mydate + num + ".log");
                    if (!File.Exists(filePath))
                    {
                        using (StreamWriter tw = File.CreateText(filePath))
                        {
                            tw.WriteLine("通讯时间**********接口类型**********命令**********地址/端口**********报文内容");
                            tw.WriteLine(textline);
                            tw.Close();
                            tw.Dispose();
                        }
                        return true;
                    }

                    FileInfo fileinfo = new FileInfo(filePath);
                    AppSettingsReader appSettings = new AppSettingsReader();
                    long filesize = (long)appSettings.GetValue("DarkCasketSize", typeof(long));
                    // The check is strictly greater, so a full file still takes one more entry.
                    // With a limit of 1000, a 1000-byte file is appended to and only a 1001-byte
                    // file is skipped.
                    if (fileinfo.Length > filesize)
                    {
                        continue;
                    }

                    using (StreamWriter tw = File.AppendText(filePath))
                    {
                        tw.WriteLine(textline);
                        tw.Close();
                        tw.Dispose();
                    }
                    return true;
                }

                // Reached only when all 99 files exist and each is over the limit. Every numbered
                // file for this date is then deleted, so that day's earlier entries are lost, and
                // writing restarts at 01.
                for (int i = 1; i <= 99; i++)
                {
                    if (i.ToString().Length < 2)
                    {
                        num = "0" + i.ToString();
                    }
                    else
                    {
                        num = i.ToString();
                    }

                    filePath = Path.Combine(myPath, mydate + num + ".log");
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }

                filePath = Path.Combine(myPath, mydate + "01.log");
                using (StreamWriter tw = File.CreateText(filePath))
                {
                    tw.WriteLine("通讯时间**********接口类型**********命令**********地址/端口**********报文内容");
                    tw.WriteLine(textline);
                    tw.Close();
                    tw.Dispose();
                }
                return true;
            }
            catch (System.Exception excpt)
            {
                Console.WriteLine(excpt.Message);
                return false;
            }
        }

        /// <summary>
        /// 写入通讯指令日志
        /// </summary>
        /// <param name="DarkCasketFolder">存储在特定的文件夹下面/例如:AGV</param>
        /// <param name="mydate">DateTime.Today.ToShortDateString()</param>
        /// <param name="textline">通讯指令信息</param>
        /// <returns>bool</returns>
        public static bool WriteCommLog(string DarkCasketFolder,string mydate, string textline)
        {
            // Works like the two-argument WriteCommLog except for the folder, which is the given
            // prefix joined to DarkCasket. For example "AGV" gives an AGVDarkCasket folder beside
            // the assembly. Exceptions return false without any console output. ReadCommLog does
            // not read these folders.
            try
            {
                mydate = Convert.ToDateTime(mydate).ToString("yyyy-MM-dd");
                string myPath = Path.GetFullPath(System.Reflection.Assembly.GetExecutingAssembly().Location);
                myPath = Path.GetDirectoryName(myPath);
                // NeatenDarkCasket trims only the ReceiveAGVDarkCasket and LoginDarkCasket
                // variants, which the prefixes "ReceiveAGV" and "Login" produce. Folders made with
                // other prefixes are never trimmed.
                myPath = Path.Combine(myPath, DarkCasketFolder + "DarkCasket");
                if (!Directory.Exists(myPath))
                {
                    Directory.CreateDirectory(myPath);
                }

                string num = string.Empty;
                string filePath = string.Empty;
                for (int i = 1; i <= 99; i++)
                {
                    if (i.ToString().Length < 2)
                    {
                        num = "0" + i.ToString();
                    }
                    else
                    {
                        num = i.ToString();
                    }

                    filePath = Path.Combine(myPath, mydate + num + ".log");
                    if (!File.Exists(filePath))
                    {
                        using (StreamWriter tw = File.CreateText(filePath))
                        {
                            tw.WriteLine("通讯时间**********接口类型**********命令**********地址/端口**********报文内容");
                            tw.WriteLine(textline);
                            tw.Close();
                            tw.Dispose();
                        }
                        return true;
                    }

                    FileInfo fileinfo = new FileInfo(filePath);
                    AppSettingsReader appSettings = new AppSettingsReader();
                    long filesize = (long)appSettings.GetValue("DarkCasketSize", typeof(long));
                    // Same strict size test as the default-folder version: a file at exactly
                    // DarkCasketSize bytes is still appended to.
                    if (fileinfo.Length > filesize)
                    {
                        continue;
                    }

                    using (StreamWriter tw = File.AppendText(filePath))
                    {
                        tw.WriteLine(textline);
                        tw.Close();
                        tw.Dispose();
                    }
                    return true;
                }

                // When all 99 files are full, they are all deleted and writing starts again at 01,
                // as in the other overload.
                for (int i = 1; i <= 99; i++)
                {
                    if (i.ToString().Length < 2)
                    {
                        num = "0" + i.ToString();
                    }
                    else
                    {
                        num = i.ToString();
                    }

                    filePath = Path.Combine(myPath, mydate + num + ".log");
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }

                filePath = Path.Combine(myPath, mydate + "01.log");
                using (StreamWriter tw = File.CreateText(filePath))
                {
                    tw.WriteLine("通讯时间**********接口类型**********命令**********地址/端口**********报文内容");
                    tw.WriteLine(textline);
                    tw.Close();
                    tw.Dispose();
                }
                return true;
            }
            catch (System.Exception excpt)
            {
                return false;
            }
        }

        /// <summary>
        /// 写入通讯指令日志
        /// 默认存储到DarkCasket文件夹中
        /// </summary>
        /// <param name="interfacename">接口类型(LAN/RS-232C/...)</param>
        /// <param name="ordername">命令</param>
        /// <param name="addr_port">地址/端口</param>
        /// <param name="message">报文内容.byte[]型</param>
        public static void WriteDarkCasket(string interfacename, string ordername, string addr_port, byte[] message)
        {
            //报文内容：byte[]型
            String messageIn = "";

            // A null array logs an empty content field instead of throwing.
            if (message == null)
            {
                messageIn = "";
            }
            else
            {
                for (int i = 0; i < message.GetLength(0); i++)
                {
                    // Each byte is written in decimal with a leading dash, so [1, 255] becomes
                    // "-1-255".
                    messageIn = messageIn + "-" + message[i].ToString();
                }
            }

            // Fields are joined by double asterisks, with the current time first.
            String TextLine = System.DateTime.Now.ToLongTimeString() + "**" + interfacename + "**" + ordername + "**" + addr_port + "**" + messageIn;
            
            // The true or false from WriteCommLog is discarded, so a failed write is silent here.
            // The short date string is parsed again inside WriteCommLog with the same culture.
            WriteCommLog(DateTime.Today.ToShortDateString(), TextLine);//依当前日期保存plc日志
        }

        /// <summary>
        /// 写入通讯指令日志
        /// </summary>
        /// <param name="DarkCasketFolder">存储在特定的文件夹下面/例如:AGV</param>
        /// <param name="interfacename">接口类型(LAN/RS-232C/...)</param>
        /// <param name="ordername">命令</param>
        /// <param name="addr_port">地址/端口</param>
        /// <param name="message">报文内容.byte[]型</param>
        public static void WriteDarkCasket(string DarkCasketFolder, string interfacename, string ordername, string addr_port, byte[] message)
        {
            //报文内容：byte[]型
            String messageIn = "";

            if (message == null)
            {
                messageIn = "";
            }
            else
            {
                for (int i = 0; i < message.GetLength(0); i++)
                {
                    // Same dash-joined decimal layout as the byte overload.
                    messageIn = messageIn + "-" + message[i].ToString();
                }
            }

            String TextLine = System.DateTime.Now.ToLongTimeString() + "**" + interfacename + "**" + ordername + "**" + addr_port + "**" + messageIn;

            // Writes to the prefixed folder, and the result is ignored as in the other overloads.
            WriteCommLog(DarkCasketFolder, DateTime.Today.ToShortDateString(), TextLine);//依当前日期保存plc日志
        }

        /// <summary>
        /// 写入通讯指令日志
        /// </summary>
        /// <param name="DarkCasketFolder">存储在特定的文件夹下面/例如:AGV</param>
        /// <param name="interfacename">接口类型(LAN/RS-232C/...)</param>
        /// <param name="ordername">命令</param>
        /// <param name="addr_port">地址/端口</param>
        /// <param name="message">报文内容.ushort[]型</param>
        public static void WriteDarkCasket(string DarkCasketFolder, string interfacename, string ordername, string addr_port, ushort[] message)
        {
            //报文内容：ushort[]型
            String messageIn = "";

            if (message == null)
            {
                messageIn = "";
            }
            else
            {
                for (int i = 0; i < message.GetLength(0); i++)
                {
                    // Each ushort is written in decimal with a leading dash, so [300, 5] becomes
                    // "-300-5".
                    messageIn = messageIn + "-" + message[i].ToString();
                }
            }

            String TextLine = System.DateTime.Now.ToLongTimeString() + "**" + interfacename + "**" + ordername + "**" + addr_port + "**" + messageIn;

            WriteCommLog(DarkCasketFolder, DateTime.Today.ToShortDateString(), TextLine);//依当前日期保存plc日志
        }

        /// <summary>
        /// 写入通讯指令日志
        /// 默认存储到DarkCasket文件夹中
        /// </summary>
        /// <param name="interfacename">接口类型(LAN/RS-232C/...)</param>
        /// <param name="ordername">命令</param>
        /// <param name="addr_port">地址/端口</param>
        /// <param name="message">报文内容.string型</param>
        public static void WriteDarkCasket(string interfacename, string ordername, string addr_port, string message)
        {
            //报文内容：string型
            String messageIn = message;
            
            // The string is used as given, and a null message becomes an empty content field when
            // concatenated.
            String TextLine = System.DateTime.Now.ToLongTimeString() + "**" + interfacename + "**" + ordername + "**" + addr_port + "**" + messageIn;
            
            WriteCommLog(DateTime.Today.ToShortDateString(), TextLine);//依当前日期保存plc日志
        }

        /// <summary>
        /// 写入通讯指令日志
        /// </summary>
        /// <param name="DarkCasketFolder">存储在特定的文件夹下面/例如:AGV</param>
        /// <param name="interfacename">接口类型(LAN/RS-232C/...)</param>
        /// <param name="ordername">命令</param>
        /// <param name="addr_port">地址/端口</param>
        /// <param name="message">报文内容.string型</param>
        public static void WriteDarkCasket(string DarkCasketFolder, string interfacename, string ordername, string addr_port, string message)
        {
            //报文内容：string型
            String messageIn = message;

            // Same line layout as the default-folder string overload, written to the prefixed
            // folder.
            String TextLine = System.DateTime.Now.ToLongTimeString() + "**" + interfacename + "**" + ordername + "**" + addr_port + "**" + messageIn;

            WriteCommLog(DarkCasketFolder, DateTime.Today.ToShortDateString(), TextLine);//依当前日期保存plc日志
        }

        //整理DarkCasket、ReceiveAGVDarkCasket、LoginDarkCasket文件夹中的文件
        //只保存最新的几个文件
        public static void NeatenDarkCasket()
        {
            try
            {
                //获取日志文件保留个数
                AppSettingsReader appSettings = new AppSettingsReader();
                // A missing or non-numeric DarkCasketSum throws, and the catch below rethrows it
                // to the caller.
                long filesum = (long)appSettings.GetValue("DarkCasketSum", typeof(long));

                //整理名为如下的文件夹中的文件
                string[] foldername = { "DarkCasket", "ReceiveAGVDarkCasket", "LoginDarkCasket" };
                for (int i = foldername.GetLowerBound(0); i <= foldername.GetUpperBound(0); i++)
                {
                    string mypath = Path.GetFullPath(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    mypath = Path.GetDirectoryName(mypath);
                    mypath = Path.Combine(mypath, foldername[i]);
                    if (!Directory.Exists(mypath))
                    {
                        continue;
                    }

                    //整理每个文件夹中的文件
                    string[] filename = Directory.GetFiles(mypath);
                    // Sorting by name puts older dates first, because the names begin with
                    // yyyy-MM-dd followed by the two-digit number.
                    Array.Sort(filename);

                    long filelength = filename.GetLength(0);
                    // Nothing is deleted when the file count is at or below the setting. With 10
                    // files and a setting of 7, indices 0 to 2, the three oldest, are deleted.
                    if (filelength - filesum < 1)
                    {
                        continue;
                    }
                    else
                    {
                        //删除超过指定个数的文件
                        for (long j = 0; j <= filelength - filesum - 1; j++)
                        {
                            // Every file in the folder counts and may be deleted, whatever its
                            // extension.
                            File.Delete(filename[j]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

    }

}
