/*
 * Reads monitor task rows by F_MonitorIndex, returning the stored text parameter or the index of
 * an associated monitor task. Missing rows give the fixed values "0" and 0 rather than errors,
 * while database failures are passed on to the caller.
 */
using GARVOZA.DBUtility;
using System.Data;

namespace GARVOZA.DataService
{
    /// <summary>
    /// 工作站管理接口，主要针对监控任务
    /// </summary>
    public class MonitorTaskService
    {
        public string GetBarCodeFromMonitor(int Monitorindex)
        {
            // Returns the F_TxtParam text for this monitor index. "0" is returned when no value
            // comes back.
            object val = DbHelperSQL.GetSingle("SELECT  F_TxtParam  FROM T_Monitor_Task WHERE (F_MonitorIndex = " + Monitorindex.ToString() + ")");
            if (val != null)
            {
                return val.ToString();
            }
            else
                return "0";
        }
        /// <summary>
        /// 通过当前工作站获取关联工作站的索引
        /// </summary>
        /// <param name="MonitorIndex"></param>
        /// <returns></returns>
        public int GetAssociateMonitor(int MonitorIndex)
        {
            DataView dv, dv1;
            try
            {
                // The first query reads the F_Associate value for this monitor. The second checks
                // that this value is itself an existing monitor index, so an association pointing
                // at a deleted task gives 0.
                string strsql = "select F_Associate from T_Monitor_Task where (F_Associate IS NOT NULL) and F_MonitorIndex=" + MonitorIndex.ToString();
                dv = DbHelperSQL.Query(strsql).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    string strsql1 = "select F_MonitorIndex from T_Monitor_Task where F_MonitorIndex=" + dv[0]["F_Associate"] ?.ToString();
                    dv1 = DbHelperSQL.Query(strsql1).Tables[0].DefaultView;
                    if (dv1.Count > 0)
                    {
                        // The value is converted through its text form, and non-numeric text would
                        // throw to the catch.
                        return System.Convert.ToInt32(dv1[0]["F_MonitorIndex"].ToString());
                    }
                    else
                        return 0;
                }
                else
                    return 0;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
                dv1 = null;
            }
        }                                  
    }
}
