using System;
using System.Xml;
using System.Windows.Forms;
namespace GARVOZA.Common
{
    /// <summary>
    /// 系统配置文件读取
    /// </summary>
    public static class AppSettings
    {
        public static string AppConfig()
        {
            // The full executable path plus ".config" names the settings file next to the exe, for
            // example "Station.exe" gives "Station.exe.config".
            return (Application.ExecutablePath + ".config");
        }
        /// <summary>
        /// 读取配置文件值
        /// </summary>
        public static string GetValue(string appKey)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(AppConfig());
                XmlNode appSettings = doc.SelectSingleNode("//appSettings");
                // The key is put into the XPath text unescaped, so a key with a single quote makes
                // the expression invalid; only the add elements of appSettings are searched.
                XmlElement node = (XmlElement)appSettings.SelectSingleNode("add[@key='" + appKey + "']");
                return (node == null) ? "" : node.GetAttribute("value");
            }
            catch (Exception ex)
            {
                // Any failure, including a missing file or a missing appSettings section, comes
                // back as an empty string, the same as an absent key.
                return "";
            }
        }
        /// <summary>
        /// 设置配置文件值
        /// </summary>
        public static void SetValue(string AppKey, string AppValue)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(AppConfig());
                XmlNode appSettings = doc.SelectSingleNode("//appSettings");
                // Same appSettings lookup as GetValue; when no match is found, a new add element is
                // appended under the first appSettings node.
                XmlElement node = (XmlElement)appSettings.SelectSingleNode("add[@key='" + AppKey + "']");
                if (node != null)
                {
                    node.SetAttribute("value", AppValue);
                }
                else
                {
                    XmlElement newElem = doc.CreateElement("add");
                    newElem.SetAttribute("key", AppKey);
                    newElem.SetAttribute("value", AppValue);
                    appSettings.AppendChild(newElem);
                }
                // The file is rewritten in place; a running process that already read its
                // configuration does not see the new value until it reloads it.
                doc.Save(AppConfig());
                doc = null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
