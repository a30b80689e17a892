/*
 * Appends lines to one log file per day, named yyyyMMdd.log, inside a subfolder of a log root,
 * encoded as GB2312. The short WriteLog overloads pass through one another to the four-parameter
 * WriteLog with FileMode.OpenOrCreate, using LogPath as the root when none is given.
 * WriteLogNoTime reaches WriteLogNoTopTime in the same way. All writers share one static lock, so
 * writes from threads of this process never interleave, and a failed write is dropped without an
 * exception.
 */
using System;
using System.IO;
using System.Text;

namespace GARVOZA.Common
{
    public class LogUtil
    {

        /// <summary>
        /// Shared by every writing method, so directory creation and file writes run one at a time
        /// within the process.
        /// </summary>
        private readonly static object logLock = new object();
        /// <summary>
        /// log存储路径
        /// </summary>
        public static string LogPath { get { return Environment.CurrentDirectory + "/Log"; } }

        /// <summary>
        /// 写log文件
        /// </summary>
        /// <param name="dirName">文件夹名称</param>
        /// <param name="contentText">文件内容</param>
        public static void WriteLog(string dirName, string contentText)
        {
            // Uses LogPath as the root and OpenOrCreate through the next overload.
            WriteLog(LogPath, dirName, contentText);
        }


        /// <summary>
        /// 写log文件
        /// </summary>
        /// <param name="logPath">log存储路径</param>
        /// <param name="dirName">文件夹名称</param>
        /// <param name="contentText">文件内容</param>
        public static void WriteLog(string logPath, string dirName, string contentText)
        {         
            WriteLog(dirName, contentText, logPath, FileMode.OpenOrCreate);
        }

        /// <summary>
        /// 写log文件（不带时间）
        /// </summary>
        /// <param name="logPath">log存储路径</param>
        /// <param name="dirName">文件夹名称</param>
        /// <param name="contentText">文件内容</param>
        public static void WriteLogNoTime(string logPath, string dirName, string contentText)
        {
            // Writes contentText with no time prefix, through WriteLogNoTopTime.
            WriteLogNoTopTime(dirName, contentText, logPath, FileMode.OpenOrCreate);
        }



        /// <summary>
        /// 写log文件
        /// </summary>
        /// <param name="dirName">文件夹名称</param>
        /// <param name="contentText">文件内容</param>
        /// <param name="logPath">log存储路径</param>
        /// <param name="fm">工作模式</param>
        public static void WriteLog(string dirName, string contentText, string logPath, FileMode fm)
        {
            // The literal "\\\\" is two backslashes, so the path holds a doubled separator between
            // root and folder, and it ends in one backslash before the file name.
            string dirPath = logPath + "\\\\" + dirName + "\\";
            lock (logLock)
            {
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                //创建文件

                string filePath = dirPath + DateTime.Now.ToString("yyyyMMdd") + ".log";
                //变量
                FileStream fileStream = null;
                StreamWriter streamWriter = null;

                try
                {
                    //初始化
                    fileStream = new FileStream(filePath, fm);
                    // Seeking to the end makes OpenOrCreate append instead of overwriting the
                    // start of the file. If fm is Create or Truncate, the file is emptied before
                    // the seek.
                    fileStream.Seek(0, SeekOrigin.End);
                    streamWriter = new StreamWriter(fileStream, Encoding.GetEncoding("gb2312"));
                    // Each line starts with the time as HH:mm:ss.fff and a bar, for example
                    // "08:30:15.042|started".
                    streamWriter.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + "|" + contentText);

                }
                catch (Exception ex)
                {

                }
                finally
                {
                    // Closing the writer also flushes its buffer, and this runs even when opening
                    // or writing threw and the catch dropped the error.
                    if (streamWriter != null)
                    {
                        streamWriter.Close();
                    }
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                }

            }
        }

        /// <summary>
        /// 写log文件
        /// </summary>
        /// <param name="dirName">文件夹名称</param>
        /// <param name="contentText">文件内容</param>
        /// <param name="logPath">log存储路径</param>
        /// <param name="fm">工作模式</param>
        public static void WriteLogNoTopTime(string dirName, string contentText, string logPath, FileMode fm)
        {
            // Same path rule as WriteLog, with a doubled separator before the folder name.
            string dirPath = logPath + "\\\\" + dirName + "\\";
            lock (logLock)
            {
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                //创建文件
                string filePath = dirPath + DateTime.Now.ToString("yyyyMMdd") + ".log";
                //变量
                FileStream fileStream = null;
                StreamWriter streamWriter = null;

                try
                {
                    //初始化
                    fileStream = new FileStream(filePath, fm);
                    // Appends at the end of the file, as WriteLog does.
                    fileStream.Seek(0, SeekOrigin.End);
                    streamWriter = new StreamWriter(fileStream, Encoding.GetEncoding("gb2312"));
                    // The text is written exactly as given, with no time prefix, which is what
                    // separates this from WriteLog.
                    streamWriter.WriteLine(contentText);

                }
                catch (Exception ex)
                {

                }
                finally
                {
                    if (streamWriter != null)
                    {
                        streamWriter.Close();
                    }
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                }


            }


        }



        /// <summary>
        /// 写log文件
        /// </summary>
        /// <param name="dirName">文件夹名称</param>
        /// <param name="contentText">文件内容</param>
        /// <param name="logPath">log存储路径</param>
        /// <param name="fm">工作模式</param>        
        public static void WriteLogFile(string dirName, string contentText, string logPath, FileMode fm)
        {
            // Same path, day-file naming and locking as the four-parameter WriteLog.
            string dirPath = logPath + "\\\\" + dirName + "\\";
            lock (logLock)
            {
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                //创建文件

                string filePath = dirPath + DateTime.Now.ToString("yyyyMMdd") + ".log";
                //变量
                FileStream fileStream = null;
                StreamWriter streamWriter = null;

                try
                {
                    //初始化
                    fileStream = new FileStream(filePath, fm);
                    fileStream.Seek(0, SeekOrigin.End);
                    streamWriter = new StreamWriter(fileStream, Encoding.GetEncoding("gb2312"));
                    // Writes the same timestamped line as WriteLog, in the same HH:mm:ss.fff|
                    // format.
                    streamWriter.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + "|" + contentText);

                }
                catch (Exception ex)
                {

                }
                finally
                {
                    if (streamWriter != null)
                    {
                        streamWriter.Close();
                    }
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                }

            }
        }

    }
}
