/*
 * Creates warehouse move tasks as rows in T_Manage_Task, and also looks up the warehouse index.
 * Each shorter CreateMove overload fills in defaults and calls the thirteen-argument version. That
 * version rejects a pallet barcode that already has a task, then turns the start and end into lane
 * numbers. For cell codes it also reads aisle, stack, column and layer from ST_CELL. It then takes
 * a new task id from GetAutoManageIdx and runs one INSERT whose quoted strings pass through
 * SqlEscape. GetAutoManageIdx reads and rewrites a one-row counter table, so a call that gets past
 * the pallet check has already moved the counter on, even if a later lookup or the insert fails.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.IO.Ports;
using System.Net.Sockets;
using System.Windows.Forms;
using GARVOZA.DBUtility;
using Microsoft.VisualBasic;
using System.Reflection;
using log4net;

namespace CommonClassLib
{
    public class StaticClass
    {
        /// <summary>
        /// Logger named after StaticClass. CreateMove writes failures here at Debug level, but only
        /// failures caught by its try block, because its validation branches return before reaching
        /// the log call.
        /// </summary>
        public static ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns F_WarehouseIndex from the first row of T_Warehouse as text, or "1" when the
        /// table has no rows; query errors are rethrown to the caller.
        /// </summary>
        public static string GetWarehouseIndex()
        {
            DataView dv = null;
            try
            {
                dv = DbHelperSQL.Query("select F_WarehouseIndex from   T_Warehouse").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    return dv[0]["F_WarehouseIndex"].ToString();
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { dv = null; }


        }

        /// <summary>
        /// 任务生成
        /// </summary>
        /// <param name="TASK_NO"></param>
        /// <param name="CONTROL_TASK_TYPE"></param>
        /// <param name="START_DEVICE"></param>
        /// <param name="END_DEVICE"></param>
        /// <param name="STOCK_BARCODE"></param>
        /// <param name="sResult"></param>
        /// <returns></returns>
        public static bool CreateMove(string TASK_NO, string CONTROL_TASK_TYPE, string START_DEVICE, string END_DEVICE, string STOCK_BARCODE, out string sResult)
        {
            // Defaults shared by the shorter overloads: no box label, pickup location 0, empty
            // pickup type (stored as 0), all three flags false and task level 1.
            return CreateMove(TASK_NO, CONTROL_TASK_TYPE, START_DEVICE, END_DEVICE, STOCK_BARCODE, "", 0, "", false, false, false, 1, out sResult);
        }

        /// <summary>
        /// 任务生成
        /// </summary>
        /// <param name="TASK_NO"></param>
        /// <param name="CONTROL_TASK_TYPE"></param>
        /// <param name="START_DEVICE"></param>
        /// <param name="END_DEVICE"></param>
        /// <param name="STOCK_BARCODE"></param>
        /// <param name="needback"></param>
        /// <param name="sResult"></param>
        /// <returns></returns>
        public static bool CreateMove(string TASK_NO, string CONTROL_TASK_TYPE, string START_DEVICE, string END_DEVICE, string STOCK_BARCODE, bool needback, out string sResult)
        {
            // The needback argument is passed on as IS_PICKUP.
            return CreateMove(TASK_NO, CONTROL_TASK_TYPE, START_DEVICE, END_DEVICE, STOCK_BARCODE, "", 0, "", needback, false, false, 1, out sResult);
        }

        /// <summary>
        /// 任务生成
        /// </summary>
        /// <param name="TASK_NO"></param>
        /// <param name="CONTROL_TASK_TYPE"></param>
        /// <param name="START_DEVICE"></param>
        /// <param name="END_DEVICE"></param>
        /// <param name="STOCK_BARCODE"></param>
        /// <param name="BOX_LABLE"></param>
        /// <param name="sResult"></param>
        /// <returns></returns>
        public static bool CreateMove(string TASK_NO, string CONTROL_TASK_TYPE, string START_DEVICE, string END_DEVICE, string STOCK_BARCODE, string BOX_LABLE, out string sResult)
        {
            // Same defaults as the first overload, except that the box label is kept and stored in
            // BOX_LABLE.
            return CreateMove(TASK_NO, CONTROL_TASK_TYPE, START_DEVICE, END_DEVICE, STOCK_BARCODE, BOX_LABLE, 0, "", false, false, false, 1, out sResult);
        }

        public static bool CreateMove(string TASK_NO, string CONTROL_TASK_TYPE, string START_DEVICE, string END_DEVICE, string STOCK_BARCODE, int PICKUP_LOCATION, string PICKUP_TYPE, bool IS_PICKUP, bool IS_OUT, bool IS_LASTBOX, out string sResult)
        {
            // Keeps the pickup details and flags but uses an empty box label and task level 1.
            return CreateMove(TASK_NO, CONTROL_TASK_TYPE, START_DEVICE, END_DEVICE, STOCK_BARCODE, "", PICKUP_LOCATION, PICKUP_TYPE, IS_PICKUP, IS_OUT, IS_LASTBOX, 1, out sResult);
        }

        /// <summary>
        /// Returns true only when the task row was inserted; sResult then stays empty. TASK_LEVEL
        /// is stored as the row's FTASKLEVEL.
        /// </summary>
        public static bool CreateMove(string TASK_NO, string CONTROL_TASK_TYPE, string START_DEVICE, string END_DEVICE, string STOCK_BARCODE, string BOX_LABLE, int PICKUP_LOCATION, string PICKUP_TYPE, bool IS_PICKUP, bool IS_OUT, bool IS_LASTBOX, int TASK_LEVEL, out string sResult)
        {

            // On every failure path sResult carries a message (Chinese text from the checks, or
            // the exception message) and the method returns false.
            bool bReturn = true;
            sResult = "";
            // Every task row is written with "-" in FUseAwayFork.
            string FUSEAWAYFORK = "-";
            try
            {
                
                // An empty barcode skips the duplicate check. A non-empty one fails if any
                // T_Manage_Task row already has that FPALLETBARCODE, whatever that row's status.
                if (STOCK_BARCODE != "")
                {
                    DataView palletTasks = DbHelperSQL.Query("select * from T_Manage_Task where FPALLETBARCODE = '" + SqlEscape(STOCK_BARCODE) + "'").Tables[0].DefaultView;
                    if (palletTasks.Count > 0)
                    {
                        sResult = "此托盘任务已存在。";
                        return false;
                    }
                }
                object laneWay;
                string ISTARTCELL = "";
                string IEND = "";
                // These defaults stay in place when neither end is a known cell. A
                // numeric-to-numeric move is therefore stored with lane and stack -1 and all four
                // column and layer values 0.
                int start_device = 0, end_device = 0; string FLANEWAY = "-1"; string FSTACK = "-1";
                #region 找这条巷道的位置
                int ISCOLBEGIN = 0;int ISLAYERBEGIN=0;int IECOLEND=0;int IELAYEREND=0;
                // A non-numeric device is treated as an ST_CELL cell code. An empty string also
                // lands here, because IsNumeric("") is false.
                if (!Information.IsNumeric(START_DEVICE))
                {
                    DataView cellView = DbHelperSQL.Query("SELECT FLaneWay,FStack FROM ST_CELL where FCELLCODE='" + SqlEscape(START_DEVICE) + "'").Tables[0].DefaultView;
                    if (cellView.Count > 0)
                    {
                        FLANEWAY = cellView[0]["FLaneWay"].ToString();
                        FSTACK = Convert.ToInt32(cellView[0]["FStack"]).ToString();
                        // Column and layer are parsed from fixed positions in the cell code. If
                        // the characters at indexes 3–4 are "12" and at 6–7 are "03", this gives
                        // column 12 and layer 3. A code shorter than eight characters throws,
                        // which ends up in the catch below.
                        ISCOLBEGIN = Convert.ToInt32(START_DEVICE.Substring(3, 2));
                        ISLAYERBEGIN = Convert.ToInt32(START_DEVICE.Substring(6, 2));
                    }
                }
                // Aisle, stack, column and layer come from the end cell whenever the end is a
                // cell, so a cell-to-cell move keeps its end column and layer too; its aisle and
                // stack are then the end cell's.
                if (!Information.IsNumeric(END_DEVICE))
                {
                    DataView cellView = DbHelperSQL.Query("SELECT FLaneWay,FStack FROM ST_CELL where FCELLCODE='" + SqlEscape(END_DEVICE) + "'").Tables[0].DefaultView;
                    if (cellView.Count > 0)
                    {
                        FLANEWAY = cellView[0]["FLaneWay"].ToString();
                        FSTACK = Convert.ToInt32(cellView[0]["FStack"]).ToString();
                        IECOLEND = Convert.ToInt32(END_DEVICE.Substring(3, 2));
                        IELAYEREND = Convert.ToInt32(END_DEVICE.Substring(6, 2));
                    }
                }
                // The id is taken before the lane checks below. A call that fails those checks
                // still leaves the counter advanced.
                int _ManageIdx = GetAutoManageIdx();
                #endregion
                
                //获取过去巷道号,起始搓出的巷道号
                if (Information.IsNumeric(START_DEVICE))
                {
                    start_device = Convert.ToInt32(START_DEVICE);
                    ISTARTCELL = "-";
                }
                else
                {
                    // This second lookup is what rejects an unknown start cell; the earlier block
                    // only skips filling in aisle and stack.
                    laneWay = DbHelperSQL.GetSingle("SELECT FLaneWay FROM ST_CELL where FCELLCODE='" + SqlEscape(START_DEVICE) + "'");
                    if (laneWay != null)
                    {
                        start_device = Convert.ToInt32(laneWay); //
                    }
                    else
                    {
                        sResult = "获取任务时：没找到调度任务索引：" + START_DEVICE + ",的起点位置！";
                        return false;
                    }
                    ISTARTCELL = START_DEVICE;
                }
                //获取过去巷道索引号 到达搓应的巷道号
                if (Information.IsNumeric(END_DEVICE))
                {
                    end_device = Convert.ToInt32(END_DEVICE);
                    IEND = "-";
                }
                else
                {
                    // An empty end leaves end_device at 0 and IEND empty, so the task is stored
                    // without an end cell and without an error.
                    if (END_DEVICE != "")
                    {
                        laneWay = DbHelperSQL.GetSingle("SELECT FLaneWay FROM ST_CELL where FCELLCODE='" + SqlEscape(END_DEVICE) + "'");
                        if (laneWay != null)
                        {
                            end_device = Convert.ToInt32(laneWay);
                        }
                        else
                        {
                            sResult = "获取任务时：没找到调度任务索引：" + END_DEVICE + ",的终点位置！";
                            return false;
                        }
                        IEND = END_DEVICE;
                    }

                }



                // Only the first warehouse row is read. An empty t_warehouse makes dv[0] throw,
                // and the catch turns that into the failure message.
                DataView dv = DbHelperSQL.Query("select F_EQUIP_TYPE from t_warehouse").Tables[0].DefaultView;
                string SENDOUT_TYPE = "1";
                // Equipment type "03" selects send-out type 2; any other value gives 1.
                if (dv[0][0].ToString() == "03")
                {
                    SENDOUT_TYPE = "2";
                }

                // Quoted text values are escaped, while lane, stack and the counters go in
                // unquoted as numbers. Warehouses are fixed at '1', status and step at '0', and
                // kind index at 1. PICKUP_TYPE must be empty (stored as 0) or an integer string,
                // because any other text makes Convert.ToInt32 throw. Booleans are written as 1 or
                // 0.
                string sSql = "INSERT INTO T_Manage_Task(FID, F_ManageTaskKindIndex,FMANAGEID,F_RELATIVECONTORLID,FPALLETBARCODE,FCONTROLTASKTYPE, "
                     + "FTASKLEVEL, FISRETURN,FSTARTWAREHOUSE, FSTARTCELL, FSTARTDEVICE,FENDWAREHOUSE,FENDCELL,FENDDEVICE, "
                     + "FSTATUS,FIntoStepOK,FREMARK,FLANEWAY,FSTACK,FUseAwayFork,SENDOUT_TYPE,"
                     + "FStartCol,FStartLayer,FEndCol,FEndLayer,PICKUP_LOCATION,PICKUP_TYPE,IS_PICKUP,IS_OUT,BOX_LABLE,LAST_BOX_REMARK) " +
                     "VALUES (" + _ManageIdx.ToString() + ",1,'" + SqlEscape(TASK_NO) + "',0,'" + SqlEscape(STOCK_BARCODE) + "','" + SqlEscape(CONTROL_TASK_TYPE) + "'," + TASK_LEVEL.ToString() + ",'"
                     + "0','1','" + SqlEscape(ISTARTCELL) + "','" + start_device.ToString() + "','1','" + SqlEscape(IEND) + "','" + end_device.ToString() + "','0','"
                     + "0','',"
                     + FLANEWAY + "," + FSTACK + ",'" + FUSEAWAYFORK + "'," + SENDOUT_TYPE + "," + ISCOLBEGIN.ToString() + "," + ISLAYERBEGIN.ToString() + "," + IECOLEND.ToString() + "," + IELAYEREND.ToString() + ","
                     + PICKUP_LOCATION.ToString() + "," + (PICKUP_TYPE == "" ? "0" : Convert.ToInt32(PICKUP_TYPE).ToString()) + "," + (IS_PICKUP ? 1 : 0).ToString() + "," + (IS_OUT ? 1 : 0).ToString() + ",'" + SqlEscape(BOX_LABLE) + "'," + (IS_LASTBOX ? 1 : 0).ToString() + ")";

                int result = DbHelperSQL.ExecuteSql(sSql);
                // Zero affected rows means nothing was inserted, and this is reported without an
                // exception.
                if (result == 0)
                {
                    sResult = "写入失败";
                    return false;
                }
                // Runs only after a successful insert. It sets the last-box flag on every
                // t_warehouse row, and it is sent through Query rather than ExecuteSql.
                if (IS_LASTBOX)
                {
                    DbHelperSQL.Query("update t_warehouse set F_LASTBOX_REACH_FLAG=1");
                }

            }
            catch (Exception e)
            {
                // Any exception from the queries or conversions above ends here. The method then
                // returns false with the exception text instead of throwing.
                sResult = e.Message;
                bReturn = false;
            }
            if(!bReturn)
                _log.Debug(sResult);

            return bReturn;
        }

        /// <summary>
        /// Doubles single quotes so a value stays inside its SQL string literal, so ab'c becomes
        /// ab''c. Null stays null, and concatenation then writes it as empty text.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Hands out task ids from 1 to 9997 by reading the stored counter, adding one, and saving
        /// the result back.
        /// </summary>
        private static int GetAutoManageIdx()
        {
            DataSet dataSet = null;
            try
            {
                int _ManageIdx = 1;
                dataSet = DbHelperSQL.Query("SELECT F_ManageTaskIndex FROM T_Base_Manage_Task_Index_Auto_Task");
                if (dataSet.Tables[0].DefaultView.Count > 0)
                {
                    // The counter wraps to 1 when the next value would reach 9998. A stored 41
                    // gives 42, but a stored 9997 gives 1.
                    if (Convert.ToInt32(dataSet.Tables[0].DefaultView[0]["F_ManageTaskIndex"]) + 1 >= 9998)
                    {
                        _ManageIdx = 1;
                    }
                    else
                    {
                        _ManageIdx = Convert.ToInt32(dataSet.Tables[0].DefaultView[0]["F_ManageTaskIndex"]) + 1;
                    }
                }
                else
                {
                    // With no counter row yet, numbering starts at 1 and the row is inserted
                    // below.
                    _ManageIdx = 1;
                }

                // The counter is read again before writing, and this fresh value decides between
                // UPDATE and INSERT.
                DataView counterView = DbHelperSQL.Query("select F_ManageTaskIndex from T_Base_Manage_Task_Index_Auto_Task").Tables[0].DefaultView;
                if (counterView.Count > 0)
                {
                    // A new id no larger than the stored one only comes from the wrap to 1, and
                    // that case is written so the next call continues from 2. Otherwise the larger
                    // id is saved as usual.
                    if (_ManageIdx <= Convert.ToInt32(counterView[0]["F_ManageTaskIndex"]))
                    {
                        if (_ManageIdx == 1)
                        {
                            DbHelperSQL.Query("UPDATE T_Base_Manage_Task_Index_Auto_Task SET F_ManageTaskIndex =" + _ManageIdx.ToString());
                        }
                    }
                    else
                    {
                        DbHelperSQL.Query("UPDATE T_Base_Manage_Task_Index_Auto_Task SET F_ManageTaskIndex =" + _ManageIdx.ToString());
                    }
                }
                else
                {
                    DbHelperSQL.Query("INSERT INTO T_Base_Manage_Task_Index_Auto_Task (F_ManageTaskIndex)VALUES (" + _ManageIdx.ToString() + ")");
                }


                // The caller uses this value directly as FID for the new T_Manage_Task row.
                return _ManageIdx;
            }
            catch (Exception ex)
            {
                throw ex;

            }
            finally { dataSet = null; }

        }
    }
}
