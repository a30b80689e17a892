/*
 * Reads the warehouse index from the first T_Warehouse row and returns "1" when the table is
 * empty.
 */
using GARVOZA.DBUtility;
using System.Data;

namespace GARVOZA.DataService
{
    /// <summary>
    /// 仓库管理服务
    /// </summary>
    public class WarehouseService
    {
        /// <summary>
        /// 获取仓库索引
        /// </summary>
        public string GetWarehouseIndex()
        {
            DataView dv;
            try
            {
                dv = DbHelperSQL.Query("select F_WarehouseIndex from T_Warehouse").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    // Only the first row counts, and its value is returned as text.
                    return dv[0]["F_WarehouseIndex"].ToString();
                }
                else
                    return "1";
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }       
    }
}
