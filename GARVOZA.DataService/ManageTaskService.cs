/*
 * Creates management tasks in T_Manage_Task and reads fields back from them. All CreateMove
 * overloads funnel into the twelve-argument version. Where a caller leaves them out, the task kind
 * defaults to 1, the level to 1, pickup location to 0, pickup type to "", and both flags to false.
 * That version rejects a pallet that already has a task and resolves the start and end either as
 * numeric device indexes or as cell codes looked up in ST_CELL. It takes a new FID from a wrapping
 * counter table, then inserts the row and, for a last box, marks matching tasks at the PLC binding
 * devices. Failures come back as false with a message in sResult rather than as exceptions.
 */
using GARVOZA.DBUtility;
using System.Data;

namespace GARVOZA.DataService
{
    /// <summary>
    /// 任务管理接口
    /// </summary>
    public class ManageTaskService
    {     
        /// <summary>
        /// 创建入库任务:通用型 
        /// </summary>
        public bool CreateMove(string TASK_NO, string CONTROL_TASK_TYPE, string START_DEVICE, string END_DEVICE, string STOCK_BARCODE,out string sResult)
        {
            // Forwards to the ten-argument overload without a kind, which supplies kind 1 and
            // level 1.
            return CreateMove(TASK_NO, CONTROL_TASK_TYPE, START_DEVICE, END_DEVICE, STOCK_BARCODE, 0, "", false, false, out sResult);
        }
        /// <summary>
        /// 创建入库任务:通用型
        /// </summary>
        /// <param name="TASK_NO">任务号</param>
        /// <param name="ManageTaskKindIndex">调度任务类型0,空箱调度任务，1正常调度任务，2终止调度任务</param>
        /// <param name="CONTROL_TASK_TYPE">控制任务类型</param>
        /// <param name="START_DEVICE">起点设备</param>
        /// <param name="END_DEVICE">终点设备</param>
        /// <param name="STOCK_BARCODE">托盘条码</param>
        /// <param name="sResult">返回错误信息字符串</param>
        /// <returns>返回创建的结果</returns>
        public bool CreateMove(string TASK_NO, int ManageTaskKindIndex, string CONTROL_TASK_TYPE, string START_DEVICE, string END_DEVICE, string STOCK_BARCODE, out string sResult)
        {
            // Forwards to the overload that adds task level 1.
            return CreateMove(TASK_NO, ManageTaskKindIndex, CONTROL_TASK_TYPE, START_DEVICE, END_DEVICE, STOCK_BARCODE, 0, "", false, false, out sResult);
        }
         /// <summary>
         /// 创建出库任务:AGV取货专用
         /// </summary>
        public bool CreateMove(string TASK_NO, int ManageTaskKindIndex, string CONTROL_TASK_TYPE, string START_DEVICE, string END_DEVICE, string STOCK_BARCODE,
               int PICKUP_LOCATION, string PICKUP_TYPE, bool IS_PICKUP, bool IS_LASTBOX, out string sResult)
        {
            // Passes task level 1.
            return CreateMove(TASK_NO, ManageTaskKindIndex, CONTROL_TASK_TYPE, START_DEVICE, END_DEVICE, STOCK_BARCODE, PICKUP_LOCATION, PICKUP_TYPE, IS_PICKUP, IS_LASTBOX, 1, out sResult);
        }
        /// <summary>
        /// 创建入库任务:通用型
        /// </summary>
        public bool CreateMove(string TASK_NO, string CONTROL_TASK_TYPE, string START_DEVICE, string END_DEVICE, string STOCK_BARCODE, int TASK_LEVEL, out string sResult)
        {
            // Kind 1 is fixed and the caller's level is passed through.
            return CreateMove(TASK_NO, 1, CONTROL_TASK_TYPE, START_DEVICE, END_DEVICE, STOCK_BARCODE, 0, "", false, false, TASK_LEVEL, out sResult);
        }

        /// <summary>
        /// 创建入库任务:起重机出库接口,堆垛机倒空使用
        /// </summary>
        public bool CreateMove(string TASK_NO, string CONTROL_TASK_TYPE, string START_DEVICE, string END_DEVICE, string STOCK_BARCODE, bool IS_LASTBOX, out string sResult)
        {
            // Only IS_LASTBOX is taken from the caller; the pickup fields get their defaults.
            return CreateMove(TASK_NO, CONTROL_TASK_TYPE, START_DEVICE, END_DEVICE, STOCK_BARCODE, 0, "", false, IS_LASTBOX, out sResult);
        }

        /// <summary>
        /// 创建出库任务:AGV取货专用
        /// </summary>
        public bool CreateMove(string TASK_NO, string CONTROL_TASK_TYPE, string START_DEVICE, string END_DEVICE, string STOCK_BARCODE,
               int PICKUP_LOCATION, string PICKUP_TYPE, bool IS_PICKUP, bool IS_LASTBOX, out string sResult)
        {
            // Both task kind and task level are fixed at 1 here.
            return CreateMove(TASK_NO, 1, CONTROL_TASK_TYPE, START_DEVICE, END_DEVICE, STOCK_BARCODE, PICKUP_LOCATION, PICKUP_TYPE, IS_PICKUP, IS_LASTBOX, 1, out sResult);
        }

        /// <summary>
        /// 创建出入库任务:创建任务公共接口
        /// </summary>
        /// <param name="TASK_NO">任务号</param>
        /// <param name="ManageTaskKindIndex">调度任务类型0,空箱调度任务，1正常调度任务，2终止调度任务</param>
        /// <param name="CONTROL_TASK_TYPE">控制任务类型</param>
        /// <param name="START_DEVICE">起点设备</param>
        /// <param name="END_DEVICE">终点设备</param>
        /// <param name="STOCK_BARCODE">托盘条码</param>
        /// <param name="PICKUP_LOCATION">送货位置</param>
        /// <param name="PICKUP_TYPE">送货方式</param>
        /// <param name="IS_PICKUP">是否送货</param>
        /// <param name="IS_LASTBOX">是否最后一箱</param>
        /// <param name="TASK_LEVEL">任务优先级</param>
        /// <param name="sResult">任务创建结果 成功/失败字符串</param>
        /// <returns></returns>
        public bool CreateMove(string TASK_NO, int ManageTaskKindIndex, string CONTROL_TASK_TYPE, string START_DEVICE, string END_DEVICE, string STOCK_BARCODE,
        int PICKUP_LOCATION, string PICKUP_TYPE, bool IS_PICKUP, bool IS_LASTBOX, int TASK_LEVEL, out string sResult)
        {

            // Stays true unless the catch runs. Early checks return false directly with their own
            // message.
            bool bResult = true;
            sResult = "";
            try
            {
                string useAwayFork = "-";
                // A pallet barcode may have only one task row at a time, whatever that row's
                // status.
                DataView dv = DbHelperSQL.Query("select * from T_Manage_Task where FPALLETBARCODE = '" + STOCK_BARCODE?.Replace("'", "''") + "'").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    sResult = "此托盘任务已存在。";
                    return false;
                }
                DataView dvtmp;
                object val = null;
                string strStartName = "";
                string strEndName = "";
                int intStartDevice = 0;
                int intEndDevice = 0;
                string laneWay = "-1";
                int stackIdx = -1;
                int curStartRow = 0;
                int curStartCol = 0;
                int curEndRow = 0;
                int curEndCol = 0;
                // A start that is not numeric is treated as a cell code. If ST_CELL has no such
                // cell, this block is skipped, and the later lookup reports the error.
                if (!(Microsoft.VisualBasic.Information.IsNumeric(START_DEVICE)))
                {
                    dvtmp = DbHelperSQL.Query("SELECT FLaneWay,FStack FROM ST_CELL where FCELLCODE='" + START_DEVICE?.Replace("'", "''") + "'").Tables[0].DefaultView;
                    if (dvtmp.Count > 0)
                    {
                        laneWay = dvtmp[0]["FLaneWay"].ToString();
                        stackIdx = System.Convert.ToInt32(dvtmp[0]["FStack"]);
                        // Row and column come from fixed positions of the code: if characters 3–4
                        // are "05" and 6–7 are "12", the row is 5 and the column is 12. Shorter
                        // codes make Substring throw, which the catch reports. In the insert, the
                        // row goes to FStartCol and the column to FStartLayer.
                        curStartRow = System.Convert.ToInt32(START_DEVICE.Substring(3, 2));
                        curStartCol = System.Convert.ToInt32(START_DEVICE.Substring(6, 2));
                    }
                }
                // The end cell is resolved whenever the end is a cell code, so a cell-to-cell
                // move keeps its end position too; its lane and stack are then the end cell's.
                if (!Microsoft.VisualBasic.Information.IsNumeric(END_DEVICE))
                {
                    dvtmp = DbHelperSQL.Query("SELECT FLaneWay,FStack FROM ST_CELL where FCELLCODE='" + END_DEVICE?.Replace("'", "''") + "'").Tables[0].DefaultView;
                    if (dvtmp.Count > 0)
                    {
                        laneWay = dvtmp[0]["FLaneWay"].ToString();
                        stackIdx = System.Convert.ToInt32(dvtmp[0]["FStack"]);
                        curEndRow = System.Convert.ToInt32(END_DEVICE.Substring(3, 2));
                        curEndCol = System.Convert.ToInt32(END_DEVICE.Substring(6, 2));
                    }
                }
                //取任务索引
                int ManageAutoIdx;
                // The FID is taken from the counter before the start and end checks below.
                ManageAutoIdx = GetAutoManageIdx();
                //取调度任务起点和终点索引
                if (Microsoft.VisualBasic.Information.IsNumeric(START_DEVICE))
                {
                    intStartDevice = System.Convert.ToInt32(START_DEVICE);
                    strStartName = "-";
                }
                else
                {
                    // For a cell code, the start device index stored is the cell's FLaneWay value.
                    val = DbHelperSQL.GetSingle("SELECT FLaneWay FROM ST_CELL where FCELLCODE='" + START_DEVICE?.Replace("'", "''") + "'");
                    if (val != null)
                    {
                        intStartDevice = System.Convert.ToInt32(val);
                    }
                    else
                    {
                        sResult = "获取任务时：没找到调度任务索引：" + START_DEVICE + ",的起点位置！";
                        return false;
                    }
                    strStartName = START_DEVICE;
                }
                if (Microsoft.VisualBasic.Information.IsNumeric(END_DEVICE))
                {
                    intEndDevice = System.Convert.ToInt32(END_DEVICE);
                    strEndName = "-";
                }
                else
                {
                    // An empty end leaves intEndDevice at 0 and strEndName at "". A null END_DEVICE
                    // passes this test and reaches GetSingle with an empty code.
                    if (END_DEVICE != "")
                    {
                        val = DbHelperSQL.GetSingle("SELECT FLaneWay FROM ST_CELL where FCELLCODE='" + END_DEVICE?.Replace("'", "''") + "'");
                        if (val != null)
                        {
                            intEndDevice = System.Convert.ToInt32(val);
                        }
                        else
                        {
                            sResult = "获取任务时：没找到调度任务索引：" + END_DEVICE + ",的终点位置！";
                            return false;
                        }
                        strEndName = END_DEVICE;
                    }
                }
                // Reads the first warehouse row, and an empty table throws into the catch.
                // Equipment type "03" gives SENDOUT_TYPE 2, and any other value gives 1;
                // GetTypeIndex reads this value back.
                dvtmp = DbHelperSQL.Query("select F_EQUIP_TYPE from t_warehouse").Tables[0].DefaultView;
                string deviceType = "1";
                if (dvtmp[0][0].ToString() == "03")
                {
                    deviceType = "2";
                }
                int pickupType;
                // "" is allowed and stored as 0. Non-numeric text, or null, is rejected before
                // anything is written.
                if (PICKUP_TYPE != "" && !int.TryParse(PICKUP_TYPE, out pickupType))
                {
                    sResult = "送货方式无效";
                    return false;
                }
                //插入sql
                string strsql = "INSERT INTO T_Manage_Task(FID, F_ManageTaskKindIndex,FMANAGEID,F_RELATIVECONTORLID,FPALLETBARCODE,"
                + "FCONTROLTASKTYPE, FTASKLEVEL, FISRETURN,"
                + "FSTARTWAREHOUSE, FSTARTCELL, FSTARTDEVICE,"
                + "FENDWAREHOUSE,FENDCELL,FENDDEVICE, "
                + "FSTATUS,FIntoStepOK,FREMARK,"
                + "FLANEWAY,FSTACK,FUseAwayFork,"
                + "SENDOUT_TYPE,FStartCol,FStartLayer,FEndCol,FEndLayer,PICKUP_LOCATION,PICKUP_TYPE) VALUES ("
                + ManageAutoIdx.ToString() + "," + ManageTaskKindIndex.ToString() + ",'" + TASK_NO?.Replace("'", "''") + "',0,'" + STOCK_BARCODE?.Replace("'", "''") + "',"
                + "'" + CONTROL_TASK_TYPE?.Replace("'", "''") + "'," + TASK_LEVEL.ToString() + ",'0','1',"
                + "'" + strStartName?.Replace("'", "''") + "','" + intStartDevice.ToString() + "','1',"
                + "'" + strEndName?.Replace("'", "''") + "','" + intEndDevice.ToString() + "','0',"
                + "'0',''," + laneWay + "," + stackIdx.ToString() + ",'" + useAwayFork
                + "'," + deviceType + "," + curStartRow.ToString() + "," + curStartCol.ToString() + "," + curEndRow.ToString() + "," + curEndCol.ToString() + "," + PICKUP_LOCATION.ToString() + "," + (PICKUP_TYPE == "" ? "0" : PICKUP_TYPE) + ")";
                // Zero affected rows counts as a failure even though no exception was raised.
                int rowsAffected = DbHelperSQL.ExecuteSql(strsql);
                if (rowsAffected == 0)
                {
                    sResult = "写入失败";
                    return false;
                }
                //是否是最后一箱任务
                if (IS_LASTBOX)
                {
                    // Each PLC request row with F_askkind 2 names a binding device. Tasks ending
                    // at that device that have no LAST_BOX_REMARK yet get this new task's FID
                    // written into it.
                    dvtmp = DbHelperSQL.Query("select F_Bindingdevice,F_Barcode from t_base_plc_ask where F_askkind=2").Tables[0].DefaultView;
                    //根据绑定设备在当前任务列表查询该终点的任务，如果存在，写入最后一箱备注
                    for (int i = 0; i < dvtmp.Count; i++)
                    {
                        dv = DbHelperSQL.Query("select FID from t_manage_task where FENDDEVICE=" + dvtmp[i]["f_bindingdevice"] ?.ToString()).Tables[0].DefaultView;//当前创建任务的终点
                        if (dv.Count != 0)
                        {
                            DbHelperSQL.ExecuteSql("update T_MANAGE_TASK set LAST_BOX_REMARK=" + ManageAutoIdx.ToString() + " where LAST_BOX_REMARK is null and FENDDEVICE = '" + dvtmp[i]["f_bindingdevice"] ?.ToString() + "'");
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, from a query, a conversion or Substring, ends up here as the
                // message, with a false result.
                sResult = ex.Message;
                bResult = false;
            }

            return bResult;
        }
        /// <summary>
        /// 获取任务索引
        /// </summary>
        /// <returns></returns>
        private int GetAutoManageIdx()
        {
            DataSet ds;
            try
            {
                int intAutoIdx = 1;
                ds = DbHelperSQL.Query("SELECT F_ManageTaskIndex FROM T_Base_Manage_Task_Index_Auto_Task");
                if (ds.Tables[0].DefaultView.Count > 0)
                {
                    // The counter wraps before 9998: a stored 9996 gives 9997, while a stored 9997
                    // gives 9998, which fails the test, so the result is 1.
                    if (!(System.Convert.ToInt32(ds.Tables[0].DefaultView[0]["F_ManageTaskIndex"]) + 1 < 9998))
                    {
                        intAutoIdx = 1;
                    }
                    else
                        intAutoIdx = System.Convert.ToInt32(ds.Tables[0].DefaultView[0]["F_ManageTaskIndex"]) + 1;
                }
                else
                {
                    // With no counter row, numbering starts at 1, and a row is inserted below.
                    intAutoIdx = 1;
                }

                // The counter row is read a second time and saved when the new value is larger,
                // or when it wraps back to 1 so that the sequence restarts. The read and write
                // are not atomic, so two callers can receive the same number.
                DataView dv = DbHelperSQL.Query("select F_ManageTaskIndex from T_Base_Manage_Task_Index_Auto_Task").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    if (intAutoIdx > System.Convert.ToInt32(dv[0]["F_ManageTaskIndex"]) || intAutoIdx == 1)
                    {
                        DbHelperSQL.ExecuteSql("UPDATE T_Base_Manage_Task_Index_Auto_Task SET F_ManageTaskIndex =" + intAutoIdx.ToString());
                    }
                }
                else
                    DbHelperSQL.ExecuteSql("INSERT INTO T_Base_Manage_Task_Index_Auto_Task (F_ManageTaskIndex)VALUES (" + intAutoIdx.ToString() + ")");
                // The value is returned whether or not the update above wrote it.
                return intAutoIdx;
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

        /// <summary>
        /// Returns the SENDOUT_TYPE that CreateMove wrote (1 or 2), or 0 when no task has this FID.
        /// </summary>
        public int GetTypeIndex(int managerTaskIndex)
        {                    
            DataView dv;
            try
            {
                string strsql = "select * from T_Manage_Task where T_Manage_Task.fid=" + managerTaskIndex.ToString();
                dv = DbHelperSQL.Query(strsql).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    return System.Convert.ToInt32(dv[0]["SENDOUT_TYPE"]);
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
            }
        }         

        /// <summary>
        /// Both FID and task kind must match. Returns -1 when no row matches or FExceptionNO is
        /// null.
        /// </summary>
        public int GetExceptionNOFromManageTask(int FID, int ManTaskKind)
        {
            DataTable dt;
            try
            {
                string strsql = "SELECT FID, F_ManageTaskKindIndex, FExceptionNO FROM T_Manage_Task WHERE (FID = " + FID.ToString() +
                ") AND (F_ManageTaskKindIndex = " + ManTaskKind.ToString() + ") ";
                dt = DbHelperSQL.Query(strsql).Tables[0];
                if (dt.Rows.Count > 0)
                {
                    if (dt.Rows[0]["FExceptionNO"] == System.DBNull.Value)
                        return -1;
                    else
                        return System.Convert.ToInt32(dt.Rows[0]["FExceptionNO"]);
                }
                else
                    return -1;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                dt = null;
            }
        }
    }
}
