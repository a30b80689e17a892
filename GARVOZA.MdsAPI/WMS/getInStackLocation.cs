/*
 * Asks the WMS to assign a storage location for an incoming pallet. Notify sends the warehouse id,
 * task number, a fresh operation number, pallet code and lane. On a successful call it parses the
 * reply into DATA, whose only own field is the assigned location.
 */
using System;
using System.Xml.Serialization;
using GARVOZA.MdsAPI.WMS;

namespace GARVOZA.MdsAPI.WMS
{
    /// <summary>
    /// 入库分配货位
    /// </summary>
    public class getInStackLocation : PlatformBase
    {
        /// <summary>
        /// Reused across calls; each call sets every field again.
        /// </summary>
        PARA _inPara;
        DATA _outPara;

        public getInStackLocation()
        {
            _inPara = new PARA();
        }

        public bool Notify(string TASK_NO, string PALLET_CODE, string LANE_NO, out string sResult)
        {
            bool rtn = true;
            sResult = string.Empty;
            string sOutPara = string.Empty;

            try
            {
                // 构造入参
                _inPara.WH_ID = GetWarehouseIndex();
                _inPara.TASK_NO = TASK_NO;
                _inPara.OPER_NO = GetOperNo();
                _inPara.PALLET_CODE = PALLET_CODE;
                _inPara.LANE_NO = LANE_NO;

                string sInPara = Serializer<PARA>(_inPara);
                // On a failed call Notify returns false with sResult empty. Otherwise sResult is
                // the raw reply, and a true result also requires RESULT_FLAG to equal the numeric
                // Success value.
                rtn = getInStackLocation(sInPara, out sOutPara);

                if (rtn)
                {
                    _outPara = DeSerialize<DATA>(sOutPara);
                    rtn = _outPara.RESULT_FLAG.Equals(Enum.RESULT_FLAG.Success.ToString("d"));
                    // sResult is the unconverted reply text, so a caller parsing it gets the
                    // location as the WMS sent it, not the form produced by the DATA setter.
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
            /// <summary>
            /// 平台定义的仓库编号
            /// </summary>
            string _wh_id;
            /// <summary>
            /// 平台定义的仓库编号
            /// </summary>
            public string WH_ID
            {
                get { return _wh_id; }
                set { _wh_id = value; }
            }

            string _task_no;
            /// <summary>
            /// 任务单号
            /// </summary>
            public string TASK_NO
            {
                get { return _task_no; }
                set { _task_no = value; }
            }

            string _oper_no;
            /// <summary>
            /// 出入操作唯一编号
            /// </summary>
            public string OPER_NO
            {
                get { return _oper_no; }
                set { _oper_no = value; }
            }

            string _pallet_code;
            /// <summary>
            /// 托盘编号
            /// </summary>
            public string PALLET_CODE
            {
                get { return _pallet_code; }
                set { _pallet_code = value; }
            }

            string _lane_no;
            /// <summary>
            /// 入库货物来源
            /// </summary>
            public string LANE_NO
            {
                get { return _lane_no; }
                set { _lane_no = value; }
            }
        }

        /// <summary>
        /// 出参
        /// </summary>
        [Serializable]
        public class DATA : OutPara
        {
            string _loc_no;
            /// <summary>
            /// 入库货位编号
            /// </summary>
            public string LOC_NO
            {
                get { return _loc_no; }
                // Parsing the reply runs this setter, so the stored number is what
                // Base.getWCS_LOC_NO returns for the received value. This class uses getWCS_LOC_NO
                // where the request classes use getWMS_LOC_NO.
                set { _loc_no = Base.getWCS_LOC_NO(value); }
            }
        }
    }
}
