using System;

namespace CommonClassLib
{
    /// <summary>
    /// LED屏：shows the station's counts on the LED controller through ListenDll.
    /// </summary>
    public class LEDHelper
    {
        /// <summary>
        /// 刷新扫描屏：box and goods counts on the panel at ledPath; a failure is told in sResult.
        /// </summary>
        public static bool refreshScanScreen(string boxCount, string goodsCount, string ledPath, out string sResult)
        {
            sResult = string.Empty;
            try
            {
                int ret = ListenDll.LV_SendText(ledPath, "箱数量：" + boxCount + "\n表数量：" + goodsCount);
                if (ret != 0)
                    sResult = "LED屏刷新失败，错误码：" + ret;
            }
            catch (Exception ex)
            {
                sResult = "LED屏刷新失败：" + ex.Message;
            }
            return sResult == string.Empty;
        }
    }
}
