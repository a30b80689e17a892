/*
 * Loads IO port status rows into a static dictionary keyed by status code text, and serves lookups
 * by that code. AddIOControlStatus must run first and rebuilds the whole dictionary on each call.
 * GetIOControlStatus returns null for an unknown code, a null code, or a cache that was never
 * loaded, because it catches the resulting exceptions.
 */
using System.Collections.Generic;
using GARVOZA.Model;
using System.Data;
using GARVOZA.DBUtility;
using System;

namespace GARVOZA.DataService
{
    /// <summary>
    /// IO口状态管理服务
    /// </summary>
    public class IOControlService
    {
        private static Dictionary<string, MIOControlStatus> _IOControlStatus;
        /// <summary>
        /// IO口状态
        /// </summary>
        public static Dictionary<string, MIOControlStatus> IOControlStatus
        {
            get { return IOControlService._IOControlStatus; }
            set { IOControlService._IOControlStatus = value; }
        }
        /// <summary>
        /// 添加IO口状态
        /// </summary>
        public static void AddIOControlStatus()
        {
            // The old dictionary is replaced, so rows removed from the table leave the cache.
            _IOControlStatus = new Dictionary<string, MIOControlStatus>();
            DataView dv = DbHelperSQL.Query("SELECT * FROM T_Base_IOControlStatus ").Tables[0].DefaultView;
            for (int i = 0; i < dv.Count; i++)
            {
                MIOControlStatus iocs = new MIOControlStatus();
                // ToString on DBNull gives "", so a row without a code is stored under the empty
                // key.
                iocs.StatusCode = dv[i]["F_StatusCode"].ToString();
                if (dv[i]["F_StatusID"] == System.DBNull.Value)
                {
                    // A missing id becomes 0 and a missing remark becomes "-".
                    iocs.StatusID = 0;
                }
                else
                {
                    iocs.StatusID = System.Convert.ToInt32(dv[i]["F_StatusID"]);
                }
                if (dv[i]["F_Remark"] == System.DBNull.Value)
                {
                    iocs.Remark = "-";
                }
                else
                {
                    iocs.Remark = dv[i]["F_Remark"].ToString();
                }
                // A repeated status code makes Add throw and ends the load part-way.
                _IOControlStatus.Add(iocs.StatusCode, iocs);
            }
        }
        /// <summary>
        /// 通过key值返回当前IO的Status状态值
        /// </summary>
        /// <param name="StatusCode"></param>
        /// <returns></returns>
        public static MIOControlStatus GetIOControlStatus(string StatusCode)
        {
            try
            {
                // A null StatusCode makes ContainsKey throw ArgumentNullException, and a null
                // dictionary throws NullReferenceException. Both are caught below and turned into
                // null.
                if (_IOControlStatus.ContainsKey(StatusCode))
                {
                    return _IOControlStatus[StatusCode];
                }
                else
                    return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
