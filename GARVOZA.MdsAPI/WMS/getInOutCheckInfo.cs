/*
 * Asks the WMS for check details of one stack location. Notify fills a reusable PARA with the
 * warehouse id, task, a fresh operation number, direction flag, location and barcodes. It then
 * serializes the PARA and calls the inherited wrapper of the same name. On a successful call the
 * reply is parsed into DATA, and the result is true only when its RESULT_FLAG equals the numeric
 * Success value. DATA carries flags and counts as text, telling the caller how the box is to be
 * handled.
 */
using System;
using System.Xml.Serialization;
using GARVOZA.MdsAPI.WMS;

namespace GARVOZA.MdsAPI.WMS
{
    /// <summary>
    /// WCS调用WMS接口，本地任务终结扫描“虚拟垛位”获取“盘点任务明细”信息
    /// </summary>
    public class getInOutCheckInfo : PlatformBase
    {
        /// <summary>
        /// Created once in the constructor and reused; every Notify call overwrites each field
        /// before serializing.
        /// </summary>
        PARA _inPara;
        /// <summary>
        /// Holds the last parsed reply; Notify reads it only to check RESULT_FLAG.
        /// </summary>
        DATA _outPara;

        public getInOutCheckInfo()
        {
            _inPara = new PARA();
        }

        public bool Notify(string TASK_NO, string IO_FLAG, string LOC_NO, string BOX_BAR_CODES, string BAR_CODES, out string sResult)
        {
            bool rtn = true;
            sResult = string.Empty;
            string sOutPara = string.Empty;

            try
            {
                // 构造入参
                _inPara.WH_ID = GetWarehouseIndex();
                _inPara.TASK_NO = TASK_NO;
                // A new operation number is taken for each call from the clock ticks via
                // GetOperNo.
                _inPara.OPER_NO = GetOperNo();
                _inPara.IO_FLAG = IO_FLAG;
                // The box and item barcode strings are forwarded as one string each, without
                // splitting or checks.
                _inPara.BOX_BAR_CODES = BOX_BAR_CODES;
                _inPara.BAR_CODES = BAR_CODES;
                _inPara.LOC_NO = LOC_NO;

                string sInPara = Serializer<PARA>(_inPara);
                // When the web service call itself fails, Notify returns false with sResult empty.
                // When the service is reached, sResult is the raw reply text whatever RESULT_FLAG
                // says. On an exception here, sResult holds the exception message.
                rtn = getInOutCheckInfo(sInPara, out sOutPara);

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
                set { _wh_id = value; }
                get { return _wh_id; }
            }

            string _task_no;
            /// <summary>
            /// 任务单号
            /// </summary>
            public string TASK_NO
            {
                set { _task_no = value; }
                get { return _task_no; }
            }

            string _oper_no;
            /// <summary>
            /// 出入操作唯一编号
            /// </summary>
            public string OPER_NO
            {
                set { _oper_no = value; }
                get { return _oper_no; }
            }

            string _io_flag;
            /// <summary>
            /// 出入库标识
            /// </summary>
            public string IO_FLAG
            {
                set { _io_flag = value; }
                get { return _io_flag; }
            }

            string _box_bar_codes;
            /// <summary>
            /// 纸箱条码
            /// </summary>
            public string BOX_BAR_CODES
            {
                set { _box_bar_codes = value; }
                get { return _box_bar_codes; }
            }

            string _bar_codes;
            /// <summary>
            /// 光头条码
            /// </summary>
            public string BAR_CODES
            {
                set { _bar_codes = value; }
                get { return _bar_codes; }
            }

            string _loc_no;
            public string LOC_NO
            {
                get { return _loc_no; }
                // The setter stores the result of Base.getWMS_LOC_NO instead of the raw value. The
                // number sent is therefore the converted WMS form, and reading the property back
                // returns that form too.
                set { _loc_no = Base.getWMS_LOC_NO(value); }
            }
        }

        /// <summary>
        /// 出参
        /// </summary>
        [Serializable]
        public class DATA : OutPara
        {
            string _box_type;
            /// <summary>
            /// 空箱/纸箱 标识 (‘0’:空箱、‘1’:纸箱)
            /// </summary>
            public string BOX_TYPE
            {
                // Reply fields are kept as the text received, so flags compare as strings such as
                // "1" rather than as numbers.
                get { return _box_type; }
                set { _box_type = value; }
            }

            string _is_lastbox;
            /// <summary>
            /// 是否最后一箱 ‘0’:不是、‘1’:是
            /// </summary>
            public string IS_LASTBOX
            {
                get { return _is_lastbox; }
                set { _is_lastbox = value; }
            }

            string _is_restack;
            /// <summary>
            /// 是否返库 ‘0’:要出库、‘1’:不用出库重新返回弹压区继续盘点
            /// </summary>
            public string IS_RESTACK
            {
                get { return _is_restack; }
                set { _is_restack = value; }
            }

            string _is_det;
            /// <summary>
            /// 箱内光头条码是否一次性扫描完成 ‘0’: 还有条码未盘点、‘1’:箱内光头条码已经扫描完成
            /// </summary>
            public string IS_DET
            {
                get { return _is_det; }
                set { _is_det = value; }
            }

            string _repick_num;
            /// <summary>
            /// 需要重拣的数量 0 表示不需要重拣
            /// </summary>
            public string REPICK_NUM
            {
                get { return _repick_num; }
                set { _repick_num = value; }
            }

            string _repick_array;
            /// <summary>
            /// 需要重拣的光头条码 REPICK_ARRAY=1001|1002|1003 其中以“|”为分隔符
            /// </summary>
            public string REPICK_ARRAY
            {
                // Not split here; the barcodes stay together in one string.
                get { return _repick_array; }
                set { _repick_array = value; }
            }

            string _out_mode;
            /// <summary>
            /// 出库模式 3-无空框出库；4-有空框出库；7：分拣机抽检；6-重拣补货出库
            /// </summary>
            public string OUT_MODE
            {
                // Stored as received; nothing here checks it against the listed modes.
                get { return _out_mode; }
                set { _out_mode = value; }
            }

            string _box_lable;
            /// <summary>
            /// 整托标签
            /// </summary>
            public string BOX_LABLE
            {
                get { return _box_lable; }
                set { _box_lable = value; }
            }

            /// <summary>
            /// 箱号
            /// </summary>
            string _box_num;
            /// <summary>
            /// 箱号
            /// </summary>
            public string BOX_NUM
            {
                get { return _box_num; }
                set { _box_num = value; }
            }
        }
    }
}
