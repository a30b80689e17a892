/*
 * Asks the WMS for free location counts per lane. Notify sends a request holding only the
 * warehouse id and, when the call succeeds, parses the reply into DATA with its list of LANE rows.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GARVOZA.MdsAPI.WMS;

namespace GARVOZA.MdsAPI.WMS
{
    /// <summary>
    /// 扫描“任务终结命令”条码，WCS给接口组发送订阅请求，获取弹压区垛位数量回传给WCS弹压区线体
    /// </summary>
    public class getFreeLocNum : PlatformBase
    {
        private PARA _inPara;
        private DATA _outPara;

        public getFreeLocNum()
        {
            _inPara = new PARA();
        }

        public bool Notify(out string sResult)
        {
            bool rtn = true;
            sResult = string.Empty;
            string sOutPara = string.Empty;

            try
            {
                // 构造入参
                _inPara.WH_ID = GetWarehouseIndex();

                string sInPara = Serializer<PARA>(_inPara);
                // This resolves to the inherited PlatformBase.getFreeLocNum, which sends
                // "getFreeLocNum" as the operation. If that call fails, Notify returns false with
                // sResult left empty; the raw reply is returned even when RESULT_FLAG reports
                // failure.
                rtn = getFreeLocNum(sInPara, out sOutPara);

                if (rtn)
                {
                    _outPara = DeSerialize<DATA>(sOutPara);
                    rtn = _outPara.RESULT_FLAG.Equals(Enum.RESULT_FLAG.Success.ToString("d"));
                    sResult = sOutPara;
                }
            }
            catch (Exception ex)
            {
                rtn = false;
                sResult = string.Format(ex.Message);
            }

            return rtn;
        }

        /// <summary>
        /// 入参
        /// </summary>
        [Serializable]
        public class PARA : InPara
        {
            string _wh_id;
            /// <summary>
            /// 平台定义的仓库编号
            /// </summary>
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
            List<LANE> _lane_list;
            /// <summary>
            /// XmlArrayItem names each item element LANE_LIST as well. The reply therefore nests as
            /// an outer LANE_LIST holding repeated LANE_LIST elements, each with LANE_NO and
            /// FREE_LOC_NUM.
            /// </summary>
            [XmlArrayItem("LANE_LIST")]
            public List<LANE> LANE_LIST
            {
                get { return _lane_list; }
                set { _lane_list = value; }
            }
        }
    }
}
