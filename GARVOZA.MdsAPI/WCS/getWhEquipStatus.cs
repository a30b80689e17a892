/*
 * Answers an equipment status request on this side. Notify turns incoming XML into a PARA and asks
 * the inherited GETWHEQUIPSTATUS for the warehouse's devices. It always sends back a DATA reply as
 * XML, carrying a result flag, error text and a list of DETAIL rows. The reply object is held in a
 * field and reused across calls, and each call overwrites its flag, error text and list.
 */
using System;
using System.Collections.Generic;
using GARVOZA.MdsAPI.Common;
using System.Xml.Serialization;

namespace GARVOZA.MdsAPI.WCS
{
    public class getWhEquipStatus : HouseBase
    {
        /// <summary>
        /// Holds the last parsed request; replaced on every Notify call.
        /// </summary>
        PARA _inPara = null;
        DATA _outPara = new DATA();

        public getWhEquipStatus()
        {  
        }

        public bool Notify(string sXmlIn, out string sXmlOut)
        {
            // 调用结果
            bool rtn = true;
            // 操作错误返回错误信息
            string sErrorInfo = string.Empty;
            // 本函数对应的出参对象
            sXmlOut = string.Empty;
            // Starts empty, so a reply built after a format error or an exception still carries a
            // list, just with no rows.
            List<DETAIL> list = new List<DETAIL>();

            try
            {
                // 处理传入的XML字符串，匹配到XML的入参对象
                _inPara = DeSerialize<PARA>(sXmlIn);

                // 验证入参对象是否正确
                rtn = _inPara != null;

                // A null parse result is reported as a format error. The early return still runs
                // the finally block, so sXmlOut gets a serialized failure reply.
                if (!rtn)
                {
                    sErrorInfo = string.Format("入参错误（格式错误）");
                    return rtn;
                }

                rtn = this.GETWHEQUIPSTATUS(_inPara.WH_ID, out sErrorInfo, out list);
            }
            catch (Exception ex)
            {
                // 捕获处理异常，设置调用失败的信息
                rtn = false;
                sErrorInfo = string.Format(ex.Message);
            }
            finally
            {
                // 设置出参的状态信息以及调用正确或者失败的情况
                if (rtn)
                    _outPara.RESULT_FLAG = Enum.RESULT_FLAG.Success.ToString("d");
                else
                    _outPara.RESULT_FLAG = Enum.RESULT_FLAG.Fail.ToString("d");
                
                // 错误信息
                _outPara.ERROR_INFO = sErrorInfo;

                // 设置出参的详细数据集合
                _outPara.DETAIL_LIST = list;

                // 返回出参的XML字符串
                sXmlOut = Serializer<DATA>(_outPara);
            }

            return rtn;
        }

        /// <summary>
        /// 出参详细
        /// </summary>
        [Serializable]
        public class DETAIL
        {
            /// <summary>
            /// One device row: number, name and current status, all kept as text.
            /// </summary>
            string _device_no;
            public string DEVICE_NO
            {
                get { return _device_no; }
                set { _device_no = value; }
            }

            string _device_name;
            public string DEVICE_NAME
            {
                get { return _device_name; }
                set { _device_name = value; }
            }

            string _cur_status;
            public string CUR_STATUS
            {
                get { return _cur_status; }
                set { _cur_status = value; }
            }
        }

        /// <summary>
        /// 入参
        /// </summary>
        [Serializable]
        public class PARA
        {
            string _wh_id;
            public string WH_ID
            {
                get { return _wh_id; }
                set { _wh_id = value; }
            }
        }

        /// <summary>
        /// 出参
        /// </summary>
        [Serializable]
        public class DATA : OutPara
        {
            string _wh_id;
            public string WH_ID
            {
                get { return _wh_id; }
                set { _wh_id = value; }
            }

            List<DETAIL> _detail_list = null;
            public List<DETAIL> DETAIL_LIST
            {
                get { return _detail_list; }
                set { _detail_list = value; }
            }
        }
    }
}
