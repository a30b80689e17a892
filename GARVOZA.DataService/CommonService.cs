/*
 * Answers lookup questions for task and device handling: the lane of a stacking device, another
 * device sharing a DBW1 address, a device's double-fork setting, and the internal code for a
 * control task type. When nothing matches, each method returns a fixed value (-1, "0" or "")
 * instead of throwing. Database errors still reach the caller. GetIfCorrelDoubleFork reads the
 * BaseDeviceService cache, so it depends on AddDeviceInfo having run.
 */
using GARVOZA.DBUtility;
using System.Data;

namespace GARVOZA.DataService
{
    /// <summary>
    /// 公共服务基础类
    /// </summary>
    public class CommonService
    {

        /// <summary>
        /// 根据出入库设备索引获取巷道信息
        /// </summary>
        /// <param name="StackDeviceIndex"></param>
        /// <returns></returns>
        public int GetLaneWay(int StackDeviceIndex)
        {
            // Only the first matching row is used. With no row the method returns -1.
            DataView dv = DbHelperSQL.Query("SELECT F_LaneDeviceIndex FROM T_Base_LaneInfo WHERE (F_StackIndex = " + StackDeviceIndex.ToString() + ")").Tables[0].DefaultView;
            if (dv.Count > 0)
            {
                return System.Convert.ToInt32(dv[0][0]);
            }
            else
                return -1;
        }
        /// <summary>
        /// 上下行设备索引
        /// </summary>
        /// <returns></returns>
        public int GetUpAndDownDevices(int devinx, int DB1Address) 
        {
            // Finds some other device whose F_DBW1Address equals DB1Address, leaving out devinx
            // itself. Only one value comes back even when several devices match.
            string strsql = string.Format("SELECT F_DeviceIndex FROM T_Base_Device WHERE (F_DeviceIndex != {0}) and F_DBW1Address ={1}", devinx, DB1Address);
                      
            object val = DbHelperSQL.GetSingle(strsql);
            if (val != null)
            {
                return System.Convert.ToInt32(val);
            }
            else
                return -1;
        }
        /// <summary>
        /// 是否关联双叉车
        /// </summary>
        /// <param name="devinx"></param>
        /// <returns></returns>
        public string GetIfCorrelDoubleFork(int devinx)
        {
            // An unknown index gives "0". A known device that had no value in the table also holds
            // "0", set by AddDeviceInfo, so both cases look the same.
            var dev = BaseDeviceService.GetDeviceInfo(devinx);
            if (dev == null)
            {
                return "0";
            }
            else
            {
                return dev.IfCorrelDoubleFork;
            }
        }
        /// <summary>
        /// 获取任务类型接口
        /// </summary>
        /// <param name="FCONTROLTASKTYPE"></param>
        /// <returns></returns>
        public string GetIOType(string FCONTROLTASKTYPE)
        {
            DataSet ds;
            try
            {
                // Single quotes are doubled inside the literal. A null task type becomes FCODE='',
                // which gives "" unless such a code exists.
                ds = DbHelperSQL.Query("SELECT FCODE, FINTERCODE FROM T_ITEMTASKTYPE where FCODE='" + FCONTROLTASKTYPE?.Replace("'", "''") + "'");
                if (ds.Tables[0].DefaultView.Count > 0)
                {
                    // Only the first matching row's FINTERCODE is returned.
                    return ds.Tables[0].DefaultView[0]["FINTERCODE"].ToString();
                }
                else
                    return "";
            }
            catch (System.Exception ex)
            {

                throw ex;
            }
            finally
            {
                ds = null;
            }
        }
    }
}
