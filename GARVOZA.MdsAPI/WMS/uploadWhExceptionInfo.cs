/*
 * Sends one device exception record to the WMS. Notify fills the warehouse id, an empty operation
 * number, the device number and name, the message and the time. It then serializes them and calls
 * the inherited wrapper of the same name. The reply has no fields of its own; success means the
 * call went through and the reply's RESULT_FLAG equals the numeric Success value.
 */
using System;
using GARVOZA.MdsAPI.WMS;

namespace GARVOZA.MdsAPI.WMS
{
    /// <summary>
    /// WCS本身如及设备的异常信息上传到WMS,WMS存储到异常记录表T_WH_ERROR_HIS
    /// </summary>
    public class uploadWhExceptionInfo : PlatformBase
    {
        /// <summary>
        /// Reused across calls, so each Notify sets every field again, including clearing OPER_NO.
        /// </summary>
        private PARA _inPara;
        private DATA _outPara;

        public uploadWhExceptionInfo()
        {
            _inPara = new PARA();
        }

        public bool Notify(string DEVICE_NO, string DEVICE_NAME, string EXCEPTION_MSG, string EXCEPTION_TIME, out string sResult)
        {
            bool rtn = true;
            sResult = string.Empty;
            string sOutPara = string.Empty;

            try
            {
                // 构造入参
                _inPara.WH_ID = GetWarehouseIndex();
                // A device exception has no task, so the operation number stays empty.
                _inPara.OPER_NO = string.Empty;
                _inPara.DEVICE_NO = DEVICE_NO;
                _inPara.DEVICE_NAME = DEVICE_NAME;
                _inPara.EXCEPTION_MSG = EXCEPTION_MSG;
                // The time text is forwarded unchecked; this method neither formats nor validates
                // it, so it reaches the WMS exactly as passed in.
                _inPara.EXCEPTION_TIME = EXCEPTION_TIME;

                string sInPara = Serializer<PARA>(_inPara);
                // If the call fails, Notify returns false with sResult empty. If an exception is
                // thrown here, sResult holds its message.
                rtn = uploadWhExceptionInfo(sInPara, out sOutPara);

                if (rtn)
                {
                    _outPara = DeSerialize<DATA>(sOutPara);
                    rtn = _outPara.RESULT_FLAG.Equals(Enum.RESULT_FLAG.Success.ToString("d"));
                    // The raw reply is returned even when RESULT_FLAG reports failure, so callers
                    // can inspect it themselves.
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
            
            string _oper_no;
            /// <summary>
            /// 出入操作唯一编号,如无任务的异常不填
            /// </summary>
            public string OPER_NO
            {
                get { return _oper_no; }
                set { _oper_no = value; }
            }

            string _device_no;
            /// <summary>
            /// 设备编号
            /// </summary>
            public string DEVICE_NO
            {
                get { return _device_no; }
                set { _device_no = value; }
            }

            string _device_name;
            /// <summary>
            /// 设备名称
            /// </summary>
            public string DEVICE_NAME
            {
                get { return _device_name; }
                set { _device_name = value; }
            }

            string _exception_msg;
            /// <summary>
            /// 异常消息
            /// </summary>
            public string EXCEPTION_MSG
            {
                get { return _exception_msg; }
                set { _exception_msg = value; }
            }

            string _exception_time;
            /// <summary>
            /// 异常发生的时间以秒为单位YYYYMMDD HH:MM:SS
            /// </summary>
            public string EXCEPTION_TIME
            {
                get { return _exception_time; }
                set { _exception_time = value; }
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
