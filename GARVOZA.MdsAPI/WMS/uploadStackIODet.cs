/*
 * Reports a finished stack-in or stack-out for one location to the WMS. Notify sends the warehouse
 * id, task number, a fresh operation number, direction flag and location, and reads back only the
 * result flag.
 */
using System;
using GARVOZA.MdsAPI.Common;
using System.Xml.Serialization;
using GARVOZA.MdsAPI.WMS;

namespace GARVOZA.MdsAPI.WMS
{
    /// <summary>
    /// 正常库->WMS出入库完成 WCS库存垛位对应信息及出入库信息传送给WMS,进而WMS回复成功后方可删除自身的垛位信息
    /// </summary>
    public class uploadStackIODet : PlatformBase
    {
        /// <summary>
        /// Reused across calls; each Notify sets all five fields again before serializing.
        /// </summary>
        private PARA _inPara;
        private DATA _outPara;

        public uploadStackIODet()
        {
            _inPara = new PARA();
        }
        public bool Notify(string TASK_NO, string IO_FLAG, string LOC_NO, out string sResult)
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
                // Forwarded as given; nothing here checks it against the two listed values.
                _inPara.IO_FLAG = IO_FLAG;
                _inPara.LOC_NO = LOC_NO;

                string sInPara = Serializer<PARA>(_inPara);
                // A failed call gives false with sResult empty. A reached service puts its raw
                // reply in sResult, and the result is true only when that reply's RESULT_FLAG
                // equals the numeric Success value.
                rtn = uploadStackIODet(sInPara, out sOutPara);

                if (rtn)
                {
                    // The reply has no fields of its own, so only the inherited result members are
                    // read.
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

            string _io_flag;
            /// <summary>
            /// 出入库标识：0-入库 1-出库
            /// </summary>
            public string IO_FLAG
            {
                get { return _io_flag; }
                set { _io_flag = value; }
            }

            string _loc_no;
            public string LOC_NO
            {
                get { return _loc_no; }
                // The location is stored as converted by Base.getWMS_LOC_NO, so the WMS receives
                // that form, not the value the caller passed.
                set { _loc_no = Base.getWMS_LOC_NO(value); }
            }
        }

        /// <summary>
        /// 出参
        /// </summary>
        [Serializable]
        public class DATA : OutPara
        {
           
        }
    }
}
