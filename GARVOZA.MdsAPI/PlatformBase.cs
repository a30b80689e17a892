/*
 * Wraps calls from this system to the WMS platform web service and gives the request classes a
 * common base. Each named wrapper passes its own method name as the remote operation to
 * InvokePlatForm. InvokePlatForm sends the XML text to the endpoint URL held in one static field,
 * logs the exchange and returns the call's success flag. Request classes derive from this type,
 * build their input objects and call the matching wrapper. Invoke instead creates a class by name
 * in the same assembly and calls one of its methods in process.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using GARVOZA.MdsAPI.Common;
using GARVOZA.MdsAPI.WMS;
using GARVOZA.MdsAPI.WCS;

namespace GARVOZA.MdsAPI
{
    #region "与WMS平台接口类"
    public class PlatformBase : Base
    {
        /// <summary>
        /// Shared by every instance and subclass; filled from the PlatformUrl setting and reused
        /// afterwards.
        /// </summary>
        static string _PlatformUrl;

        public PlatformBase()
        {
            // The setting is read only while the field is null or empty, so an empty setting is
            // read again by each new instance.
            if (string.IsNullOrEmpty(_PlatformUrl))
            {
                _PlatformUrl = GARVOZA.MdsAPI.Common.StringUtil.GetConfig("PlatformUrl");
            }
        }

        /// <summary>
        /// 调用WMS
        /// </summary>
        public bool InvokePlatForm(string sMethodName, string sXmlIn, out string sXmlOut)
        {
            bool rtn = true;
            sXmlOut = string.Empty;
            DateTime dt1 = System.DateTime.Now;
            DateTime dt2;

            // The request XML is passed as the single argument of the remote operation, and the
            // helper's return value becomes the result.
            try
            {
                // 调用WEBSERVICE
                rtn = WebServiceHelper.Invoke(_PlatformUrl, "", sMethodName, new object[] { sXmlIn }, out sXmlOut);
            }
            catch (Exception ex)
            {
                // Exceptions do not escape: the call reports false and puts the exception text in
                // sXmlOut, so the log and the caller see the message where reply XML would be.
                rtn = false;
                sXmlOut = ex.Message;
            }
            finally
            {
                // Logging runs after success and failure alike. It records the method, the
                // request, the reply or error text and the start time under a fixed folder on
                // drive D.
                dt2 = System.DateTime.Now;
                string sLog = string.Format("WCS调用WMS开始时间：{3}\n\r方法：{0}\n\r入参：{1}\n\r出参：{2}\n\r", sMethodName, sXmlIn, sXmlOut, dt1.ToString("yyyyMMdd HH:mm:ss"));
                GARVOZA.Common.LogUtil.WriteLog("D:\\调度与平台接口日志\\log", "WCS调用WMS", sLog);
                Debug.WriteLine(sLog);
            }

            return rtn;
        }

        #region ==调用平台的webservice==
        /// <summary>
        /// 用反射调用平台WebService
        /// </summary>
        /// <param name="sClassFullName">完整类名，格式：命名空间+点+类名</param>
        /// <param name="sMethodName">方法名称</param>
        /// <param name="sXmlIn">方法入参</param>
        /// <param name="sXmlOut">方法出参</param>
        public bool Invoke(string sClassFullName, string sMethodName, string sXmlIn, out string sXmlOut)
        {
            bool rtn = true;
            sXmlOut = string.Empty;

            // The class is looked up in the assembly of the object's runtime type, so a subclass
            // from another assembly searches that assembly. An unknown class or method is not
            // caught here and reaches the caller as an exception. A normal return always reports
            // true, with the method's result turned into text by ToString.
            Type types = this.GetType();
            Assembly assembly = types.Assembly;
            object obj = assembly.CreateInstance(sClassFullName);
            Type type = obj.GetType();
            MethodInfo method = type.GetMethod(sMethodName);
            object[] objParam = new object[]{ sXmlIn };
            object objRes = method.Invoke(obj, objParam);

            sXmlOut = objRes.ToString();
            return rtn;
        }


        /// <summary>
        /// 获取出库盘点信息
        /// </summary>
        public bool getInOutCheckInfo(string sXmlIn, out string sXmlOut)
        {
            // GetCurrentMethod().Name yields this method's own name, so the remote operation is
            // named after the wrapper; renaming any wrapper below changes which operation it
            // calls.
            return InvokePlatForm(System.Reflection.MethodBase.GetCurrentMethod().Name, sXmlIn, out sXmlOut);
        }

        /// <summary>
        /// 获取入库货位信息
        /// </summary>
        public bool getInStackLocation(string sXmlIn, out string sXmlOut)
        {
            return InvokePlatForm(System.Reflection.MethodBase.GetCurrentMethod().Name, sXmlIn, out sXmlOut);
        }

        /// <summary>
        /// 上传任务出入明细
        /// </summary>
        public bool uploadStackIODet(string sXmlIn, out string sXmlOut)
        {
            return InvokePlatForm(System.Reflection.MethodBase.GetCurrentMethod().Name, sXmlIn, out sXmlOut);
        }

        /// <summary>
        /// 上传WCS系统异常信息
        /// </summary>
        public bool uploadWhExceptionInfo(string sXmlIn, out string sXmlOut)
        {
            return InvokePlatForm(System.Reflection.MethodBase.GetCurrentMethod().Name, sXmlIn, out sXmlOut);
        }

        /// <summary>
        /// 人机绑定关系
        /// </summary>
        public bool getUserBind(string sXmlIn, out string sXmlOut)
        {
            return InvokePlatForm(System.Reflection.MethodBase.GetCurrentMethod().Name, sXmlIn, out sXmlOut);
        }

        /// <summary>
        /// 设备与空框绑定
        /// </summary>
        public bool getEquipBoxBind(string sXmlIn, out string sXmlOut)
        {
            return InvokePlatForm(System.Reflection.MethodBase.GetCurrentMethod().Name, sXmlIn, out sXmlOut);
        }

        /// <summary>
        /// 获取线体空位
        /// </summary>
        public bool getEmptyBoxPos(string sXmlIn, out string sXmlOut)
        {
            return InvokePlatForm(System.Reflection.MethodBase.GetCurrentMethod().Name, sXmlIn, out sXmlOut);
        }

        /// <summary>
        /// 获取任务垛位中所有养均辆箱码
        /// </summary>
        public bool getBoxBarCode(string sXmlIn, out string sXmlOut)
        {
            return InvokePlatForm(System.Reflection.MethodBase.GetCurrentMethod().Name, sXmlIn, out sXmlOut);
        }

        /// <summary>
        /// 任务开始时状态修改
        /// </summary>
        public bool taskStart(string sXmlIn, out string sXmlOut)
        {
            return InvokePlatForm(System.Reflection.MethodBase.GetCurrentMethod().Name, sXmlIn, out sXmlOut);
        }

        public bool getFreeLocNum(string sXmlIn, out string sXmlOut)
        {
            return InvokePlatForm(System.Reflection.MethodBase.GetCurrentMethod().Name, sXmlIn, out sXmlOut);
        }
        #endregion

        /// <summary>
        /// 取得当前操作的唯一编号
        /// </summary>
        public string GetOperNo()
        {
            // Ticks counts 100-nanosecond intervals of the local clock, so the value depends only
            // on the clock reading at the call and grows with time.
            return System.DateTime.Now.Ticks.ToString();
        }

        /// <summary>
        /// One lane row in the getFreeLocNum reply, holding a lane number and its free location
        /// count as text.
        /// </summary>
        [Serializable]
        public class LANE
        {
            string _lane_no;
            public string LANE_NO
            {
                get { return _lane_no; }
                set { _lane_no = value; }
            }

            string _free_loc_num;
            public string FREE_LOC_NUM
            {
                get { return _free_loc_num; }
                set { _free_loc_num = value; }
            }

        }

    }
    #endregion
}
