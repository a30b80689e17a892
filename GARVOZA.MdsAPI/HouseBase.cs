/*
 * Turns warehouse task requests into database rows. InvokeHouse maps a method name to a class in
 * GARVOZA.MdsAPI.WCS, runs that class's Notify through Invoke, and logs the exchange. The START_*
 * methods share one busy check on the state row of T_warehouse: a repeated task number is accepted
 * silently, a different one is queued in T_TASK_LIST as Waiting, and only when the warehouse is
 * idle do they go on to create work and write a RUN state. Out and inventory tasks turn each
 * location into a T_Manage_Task row whose FID comes from GetAutoManageIdx and whose FMANAGEID
 * links it to the task. STOPTASK either cancels a queued request or winds the running task down
 * through STOPPING to FREE, depending on the task rows and station signals still present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARVOZA.Common;
using GARVOZA.DBUtility;
using System.Data;
using System.Diagnostics;
using GARVOZA.DataService;
using GARVOZA.MdsAPI.WCS;

namespace GARVOZA.MdsAPI
{
    public class HouseBase : Base
    {
        /// <summary>
        /// Location item of a task request; it is serializable, and its LOC_NO holds the converted
        /// code rather than the number that was given.
        /// </summary>
        [Serializable]
        public class LOCATION
        {
            string _loc_no;

            public string LOC_NO
            {
                get { return _loc_no; }
                // Assigning "0100" stores "05-03-02", so code that reads LOC_NO, such as the
                // Substring(3,2) and Substring(6,2) calls below, sees the dashed form; an empty
                // value stays empty.
                set { _loc_no = GARVOZA.MdsAPI.Base.getWCS_LOC_NO(value); }
            }
            string _pallet_code;

            public string PALLET_CODE
            {
                get { return _pallet_code; }
                set { _pallet_code = value; }
            }
            string _need_back;

            public string NEED_BACK
            {
                get { return _need_back; }
                set { _need_back = value; }
            }
        }
        /// <summary>
        /// Applies the same conversion on LOC_NO as LOCATION, with BOX_TYPE in place of NEED_BACK.
        /// </summary>
        public class LOC_BoxInvTask
        {
            string _loc_no;

            public string LOC_NO
            {
                get { return _loc_no; }
                set { _loc_no = GARVOZA.MdsAPI.Base.getWCS_LOC_NO(value); }
            }
            string _pallet_code;

            public string PALLET_CODE
            {
                get { return _pallet_code; }
                set { _pallet_code = value; }
            }
            string _box_type;

            public string BOX_TYPE
            {
                get { return _box_type; }
                set { _box_type = value; }
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles each single quote so a value stays one SQL string literal, so a'b becomes
            // a''b; null passes through as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 调用表库
        /// </summary>
        /// <param name="sMethodName">方法名</param>
        /// <param name="sXmlIn">入参</param>
        /// <param name="sXmlOut">出参</param>
        /// <returns></returns>
        public bool InvokeHouse(string sMethodName, string sXmlIn, out string sXmlOut)
        {
            // StartTime is captured before the call, so the log shows when the request arrived.
            DateTime StartTime = System.DateTime.Now;
            bool blnRet = true;
            sXmlOut = string.Empty;
            try
            {
                // The method name selects a class under GARVOZA.MdsAPI.WCS, and its Notify method
                // is invoked by reflection.
                string sClassFullNameWcsService = string.Format("GARVOZA.MdsAPI.WCS.{0}", sMethodName);
                blnRet = Invoke(sClassFullNameWcsService, "Notify", sXmlIn, out sXmlOut);
            }
            catch (Exception ex)
            {
                // Any failure, including a class name that matches no type, ends here: the result
                // is false and the exception message becomes the output text.
                blnRet = false;
                sXmlOut = ex.Message;
            }
            finally
            {
                // The finally block logs every call, successful or not, to the fixed log folder
                // and to the debug output, with the method name, the input and the output.
                DateTime EndTime = System.DateTime.Now;
                string sLogMsg = string.Format("平台调用表库接口开始时间 InvokeHouse：{3}\n\r方法：{0}\n\r入参：{1}\n\r出参：{2}\n\r", sMethodName, sXmlIn, sXmlOut, StartTime.ToString("yyyyMMdd HH:mm:ss"));
                LogUtil.WriteLog("D:\\调度与平台接口日志\\log", "WCS调用WMS", sLogMsg);
                Debug.WriteLine(sLogMsg);
            }
            return blnRet;
        }
        /// <summary>
        /// 反射方式调用
        /// </summary>
        /// <param name="sClassFullName"></param>
        /// <param name="sMethodName"></param>
        /// <param name="sXmlIn"></param>
        /// <param name="sXmlOut"></param>
        /// <returns></returns>
        public bool Invoke(string sClassFullName, string sMethodName, object sXmlIn, out string sXmlOut)
        {
            bool blnRet = true;
            sXmlOut = string.Empty;

            // Types are resolved in the assembly that declares the runtime type of this object. A
            // full name with no match makes CreateInstance return null, so instance.GetType()
            // throws.
            Type type = GetType();
            System.Reflection.Assembly asm = type.Assembly;
            object instance = asm.CreateInstance(sClassFullName);
            Type instanceType = instance.GetType();
            // GetMethod looks the method up by name alone, so the target must be public and must
            // have only one overload with that name.
            System.Reflection.MethodInfo method = instanceType.GetMethod(sMethodName);

            // The second slot stands in for the target's out parameter. Reflection writes the
            // callee's output back into paras[1], which is why that slot is read after the call
            // rather than sXmlOut.
            object[] paras = { sXmlIn, sXmlOut };
            object ret = method.Invoke(instance, paras);
            // The return value is converted to bool, so Notify is expected to return a Boolean or
            // a value convertible to one.
            blnRet = Convert.ToBoolean(ret);
            sXmlOut = paras[1].ToString();
            return blnRet;
        }
        /// <summary>
        /// Starts an inbound task. With no locations it only checks that the platform is a known
        /// IO_RFID station; otherwise it creates a single move from the platform to the first
        /// location through ManageTaskService. On success, both paths then record the task as
        /// running In.
        /// </summary>
        public bool START_INTASK(string WH_ID, string EQUIP_TYPE, string EQUIP_COUNT, string TASK_NO, string PLATFORM_NO, string IO_WH_SORT_CODE, List<LOCATION> LOC_LIST, string xmlin, out string sResult)
        {
            bool blnRet = true;
            sResult = string.Empty;

            // T_warehouse is read as a single state row: Rows[0] must exist, and an F_TASK_NO that
            // is null, "0" or empty means the warehouse is idle.
            DataSet ds = DbHelperSQL.Query("select * from T_warehouse");
            //如果有任务正在执行则往任务表中写数据
            if (ds.Tables[0].Rows[0]["F_TASK_NO"] != DBNull.Value && ds.Tables[0].Rows[0]["F_TASK_NO"].ToString() != "0" && ds.Tables[0].Rows[0]["F_TASK_NO"].ToString() != "")
            {
                // The same task number arriving again is treated as already accepted and returns
                // true with no change.
                if (ds.Tables[0].Rows[0]["F_TASK_NO"].ToString() == TASK_NO)
                {
                    return true;
                }
                else
                {
                    // A different task that arrives while the warehouse is busy is stored as
                    // Waiting in T_TASK_LIST with its raw XML. The call still reports true, with
                    // the running task's number and type in sResult; STOPTASK can later mark such
                    // a row stopped.
                    DbHelperSQL.ExecuteSql("insert into T_TASK_LIST (TASK_NO,METHOD_NAME,XMLIN,TASK_STATUS,TASK_START_TIME) values ('" + SqlText(TASK_NO) + "','START_INTASK','" + SqlText(xmlin) + "','Waiting',getdate())");
                    sResult = "有正在执行中的任务。任务号：" + ds.Tables[0].Rows[0]["F_TASK_NO"]?.ToString() + ",任务类型：" + ds.Tables[0].Rows[0]["F_TASK_TYPE"]?.ToString();
                    return true;
                }
            }

            if (LOC_LIST.Count == 0)
            {
                string sSQL = "select * from IO_RFID where STATION_CODE='" + SqlText(PLATFORM_NO) + "'";
                DataSet ds_rfid = DbHelperSQL.Query(sSQL);
                if (ds_rfid.Tables[0].Rows.Count == 0)
                {
                    sResult = "未找到入库站台";
                    return false;
                }
            }
            else
            {
                ManageTaskService mts = new ManageTaskService();
                // Only LOC_LIST[0] is used. Up is passed as its numeric string "1", and any
                // message from CreateMove comes back through sResult.
                mts.CreateMove(TASK_NO, Enum.CONTROL_TYPE.Up.ToString("d"), PLATFORM_NO, LOC_LIST[0].LOC_NO, LOC_LIST[0].PALLET_CODE, out sResult);
            }
            // The update has no WHERE clause, so it sets every row of T_WareHouse; EQUIP_COUNT is
            // stored as F_EQUIP_LEFT.
            DbHelperSQL.ExecuteSql("update T_WareHouse set F_WarehouseIndex='" + SqlText(WH_ID) + "',F_TASK_NO='" + SqlText(TASK_NO) + "',F_TASK_TYPE='In',F_TASK_STATUS='RUN',F_EQUIP_TYPE='" + SqlText(EQUIP_TYPE) + "',F_EQUIP_LEFT='" + SqlText(EQUIP_COUNT) + "',F_IO_WH_SORT_CODE='" + SqlText(IO_WH_SORT_CODE) + "'");

            return blnRet;
        }
        /// <summary>
        /// Starts an outbound task. After the shared busy check, each location becomes a Down row
        /// in T_Manage_Task aimed at the platform, and then the warehouse is marked running Out.
        /// </summary>
        public bool START_OUTTASK(string WH_ID, string EQUIP_TYPE, string TASK_NO, string PLATFORM_NO, string IO_WH_SORT_CODE, List<LOCATION> LOC_LIST, string xmlin, out string sResult)
        {
            bool blnRet = true;
            sResult = string.Empty;

            DataSet ds = DbHelperSQL.Query("select * from T_warehouse");
            //如果有任务正在执行则往任务表中写数据
            if (ds.Tables[0].Rows[0]["F_TASK_NO"] != DBNull.Value && ds.Tables[0].Rows[0]["F_TASK_NO"].ToString() != "0" && ds.Tables[0].Rows[0]["F_TASK_NO"].ToString() != "")
            {
                if (ds.Tables[0].Rows[0]["F_TASK_NO"].ToString() == TASK_NO)
                {
                    return true;
                }
                else
                {
                    DbHelperSQL.ExecuteSql("insert into T_TASK_LIST (TASK_NO,METHOD_NAME,XMLIN,TASK_STATUS,TASK_START_TIME) values ('" + SqlText(TASK_NO) + "','START_OUTTASK','" + SqlText(xmlin) + "','Waiting',getdate())");
                    sResult = "有正在执行中的任务。任务号：" + ds.Tables[0].Rows[0]["F_TASK_NO"]?.ToString() + ",任务类型：" + ds.Tables[0].Rows[0]["F_TASK_TYPE"]?.ToString();
                    return true;
                }
            }

            // An empty location list is rejected before anything is written.
            if (LOC_LIST.Count() <= 0)
            {
                sResult = "出库下发的货位号为空！";
                return false;
            }
            // For equipment type "05", a request for platform 12032 is redirected to 12046, so the
            // route check and every FENDDEVICE below use 12046.
            if (EQUIP_TYPE == "05" && PLATFORM_NO == "12032")
            {
                PLATFORM_NO = "12046";
            }
            try
            {

                DataView dv;

                dv = DbHelperSQL.Query("select * from T_Base_Stock_Station where equip_type='" + SqlText(EQUIP_TYPE) + " '").Tables[0].DefaultView;
                // The first out task for an equipment type adds its T_Base_Stock_Station row with
                // change_station 0. Each later one flips the value with XOR 1, so it alternates 0,
                // 1, 0 across calls.
                if (dv.Count == 0)
                {
                    DbHelperSQL.ExecuteSql("Insert into T_Base_Stock_Station values('" + SqlText(EQUIP_TYPE) + "',0)");
                }
                else
                {
                    DbHelperSQL.ExecuteSql("update T_Base_Stock_Station set change_station= change_station^1 where equip_type='" + SqlText(EQUIP_TYPE) + "'");
                }

                foreach (LOCATION loc in LOC_LIST)
                {
                    string strSql1, strSql2, strStartLane;
                    //出入库类型
                    string strType = Enum.CONTROL_TYPE.Down.ToString("d");
                    string strStartCell = "-";
                    string strEndDevice = PLATFORM_NO;
                    string strEndCell = "-";
                    DataSet dsCell;
                    //优先级
                    string strPriority = "-";
                    int lineIndex = 0;
                    int stackIndex = 0;
                    strStartCell = loc.LOC_NO;
                    // Cells whose FCELLSTATUS is '-1' are excluded. Returning here leaves the
                    // change_station toggle and any rows inserted for earlier locations in place,
                    // and the warehouse is not marked running.
                    dsCell = DbHelperSQL.Query("SELECT * FROM ST_CELL where FCELLSTATUS<> '-1' and FCELLCODE='" + strStartCell + "'");
                    if (dsCell.Tables[0].Rows.Count == 0)
                    {
                        sResult = "起始位置和起始货位编码在数据库中没有记录或货位不可用！";
                        return false;
                    }
                    //起始巷道
                    strStartLane = dsCell.Tables[0].Rows[0]["FLaneWay"].ToString();

                    lineIndex = Convert.ToInt32(strStartLane);

                    // The cell's lane, taken from FLaneWay, selects the stack index in
                    // T_Base_LaneInfo and is also the start device of the route lookup.
                    stackIndex = Convert.ToInt32(DbHelperSQL.GetSingle("SELECT F_StackIndex FROM T_Base_LaneInfo WHERE (F_LaneDeviceIndex = " + lineIndex + ")"));
                    //查询路径
                    strSql2 = "SELECT F_RouteID FROM T_Base_Route WHERE (F_StartDevice = " + strStartLane + ") AND (F_EndDevice = " + Convert.ToInt32(strEndDevice) + ")";
                    dsCell = DbHelperSQL.Query(strSql2).Tables[0].DataSet;
                    // A row in T_Base_Route from the lane to the platform is required; without one
                    // the method returns false and earlier inserts stay. A non-numeric platform
                    // makes Convert.ToInt32 throw, which the catch below reports.
                    if (dsCell.Tables[0].DefaultView.Count > 0)
                    {
                        //写入manage_task表
                        string strBegTime = DateTime.Now.ToString("u");
                        // The "u" format gives yyyy-MM-dd HH:mm:ssZ without converting
                        // DateTime.Now. Dropping the last character removes the Z and leaves the
                        // local time.
                        strBegTime = strBegTime.Substring(0, strBegTime.Length - 1);
                        int intMaxIdx = GetAutoManageIdx();
                        int intStartCol = 0;
                        int intStartLayer = 0;
                        // LOC_NO is in the dashed form, so for "05-03-02" FStartCol receives 3
                        // from characters 3 and 4, and FStartLayer receives 2 from characters 6
                        // and 7.
                        intStartCol = Convert.ToInt32(strStartCell.Substring(3, 2));
                        intStartLayer = Convert.ToInt32(strStartCell.Substring(6, 2));
                        int outType = 1;
                        // Equipment type "03" is written with SENDOUT_TYPE 2, and every other type
                        // with 1.
                        if (EQUIP_TYPE == "03")
                            outType = 2;
                        // FID comes from GetAutoManageIdx, and FMANAGEID carries TASK_NO, which is
                        // how STOPTASK finds this task's rows. FUseAwayFork receives the "-" held
                        // in strPriority, and GetWarehouseIndex is queried twice, once for the
                        // start warehouse and once for the end warehouse.
                        strSql1 = "insert into T_Manage_Task(FID,FPALLETBARCODE,FCONTROLTASKTYPE,F_ManageTaskKindIndex,FSTARTWAREHOUSE,FSTARTDEVICE,FSTARTCELL,FENDWAREHOUSE,FENDDEVICE,FENDCELL,FLANEWAY,FSTACK,FUseAwayFork,FBEGTIME,BOX_QUANTITY,UNPACK_QUANTITY,FStartCol,FStartLayer,FMANAGEID,SENDOUT_TYPE) values(" + intMaxIdx + ",'" + SqlText(loc.PALLET_CODE) + "','" + strType + "',1,'" + GetWarehouseIndex() + "','" + strStartLane + "','" + strStartCell + "','" + GetWarehouseIndex() + "','" + SqlText(strEndDevice) + "','" + strEndCell + "'," + lineIndex + "," + stackIndex + ",'" + strPriority + "','" + strBegTime + "',1,1," + intStartCol + "," + intStartLayer + ",'" + SqlText(TASK_NO) + "'," + outType + ")";
                        DbHelperSQL.ExecuteSql(strSql1);
                    }
                    else
                    {
                        sResult = "起始位置和结束位置不在有效路径的范围内！";
                        return false;
                    }
                }
                // The warehouse is marked running Out only after every location has produced a
                // row; IO_VISION_DETAIL is then emptied entirely.
                DbHelperSQL.ExecuteSql("update T_WareHouse set F_WarehouseIndex='" + SqlText(WH_ID) + "',F_TASK_NO='" + SqlText(TASK_NO) + "',F_TASK_TYPE='Out',F_TASK_STATUS='RUN',F_EQUIP_TYPE='" + SqlText(EQUIP_TYPE) + "',F_IO_WH_SORT_CODE='" + SqlText(IO_WH_SORT_CODE) + "'");
                DbHelperSQL.ExecuteSql("delete IO_VISION_DETAIL");
            }
            catch (Exception ex)
            {
                // Any exception yields false together with the message; rows and state written
                // before the failure are not rolled back.
                blnRet = false;
                sResult = "下达出库任务时出错：" + ex.Message;
            }

            return blnRet;
        }

        /// <summary>
        /// Produces the next FID from the counter row in T_Base_Manage_Task_Index_Auto_Task, in the
        /// range 1 to 9997. A stored 41 gives 42, a stored 9997 gives 1 because 9998 reaches the
        /// limit, and an empty table gives 1.
        /// </summary>
        private int GetAutoManageIdx()
        {
            DataSet dsManageTaskIndex = null;
            try
            {
                int tempID = 1;
                dsManageTaskIndex = DbHelperSQL.Query("SELECT F_ManageTaskIndex FROM T_Base_Manage_Task_Index_Auto_Task");
                if (dsManageTaskIndex.Tables[0].DefaultView.Count > 0)
                {
                    if (Convert.ToInt32(dsManageTaskIndex.Tables[0].DefaultView[0]["F_ManageTaskIndex"]) + 1 >= 9998)
                    {
                        tempID = 1;
                    }
                    else
                    {
                        tempID = Convert.ToInt32(dsManageTaskIndex.Tables[0].DefaultView[0]["F_ManageTaskIndex"]) + 1;
                    }
                }
                else
                {
                    tempID = 1;
                }

                DataSet ds = DbHelperSQL.Query("select F_ManageTaskIndex from T_Base_Manage_Task_Index_Auto_Task");
                DataView dv = ds.Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    // Normally tempID is the stored value plus one, so the first test passes and
                    // the new value is saved. At wrap tempID is 1, so the second test forces the
                    // reset.
                    if (tempID > Convert.ToInt32(dv[0]["F_ManageTaskIndex"]) || (Convert.ToInt32(dsManageTaskIndex.Tables[0].DefaultView[0]["F_ManageTaskIndex"]) + 1 >= 9998))
                    {
                        DbHelperSQL.Query("UPDATE T_Base_Manage_Task_Index_Auto_Task SET F_ManageTaskIndex =" + tempID);
                    }
                }
                else
                {
                    // With no counter row, the first value is inserted, and later calls update it.
                    DbHelperSQL.Query("INSERT INTO T_Base_Manage_Task_Index_Auto_Task (F_ManageTaskIndex)VALUES (" + tempID + ")");
                }
                return tempID;
            }
            catch (Exception ex)
            {
                // Errors are passed on to the caller, so a failed counter read aborts the insert
                // that needed the FID.
                throw ex;
            }
            finally
            {
                dsManageTaskIndex = null;
            }
        }
        /// <summary>
        /// Starts an inventory task. Each location becomes a Check row ("5") in T_Manage_Task with
        /// end device '0' and an empty end cell, and no route is looked up.
        /// </summary>
        public bool START_INVENTORYTASK(string WH_ID, string EQUIP_TYPE, string TASK_NO, List<LOCATION> LOC_LIST, string xmlin, out string sResult)
        {
            bool blnRet = true;
            sResult = string.Empty;

            DataSet ds = DbHelperSQL.Query("select * from T_warehouse");
            //如果有任务正在执行则往任务表中写数据
            if (ds.Tables[0].Rows[0]["F_TASK_NO"] != DBNull.Value && ds.Tables[0].Rows[0]["F_TASK_NO"].ToString() != "0" && ds.Tables[0].Rows[0]["F_TASK_NO"].ToString() != "")
            {
                if (ds.Tables[0].Rows[0]["F_TASK_NO"].ToString() == TASK_NO)
                {
                    return true;
                }
                else
                {
                    DbHelperSQL.ExecuteSql("insert into T_TASK_LIST (TASK_NO,METHOD_NAME,XMLIN,TASK_STATUS,TASK_START_TIME) values ('" + SqlText(TASK_NO) + "','START_INVENTORYTASK','" + SqlText(xmlin) + "','Waiting',getdate())");
                    sResult = "有正在执行中的任务。任务号：" + ds.Tables[0].Rows[0]["F_TASK_NO"]?.ToString() + ",任务类型：" + ds.Tables[0].Rows[0]["F_TASK_TYPE"]?.ToString();
                    return true;
                }
            }

            if (LOC_LIST.Count() <= 0)
            {
                sResult = "盘库下发的货位号为空！";
                return false;
            }

            // Unlike the out task, the warehouse is marked running Inventory before the rows are
            // written. A missing cell therefore returns false with the state already RUN and
            // earlier rows kept.
            DbHelperSQL.ExecuteSql("update T_WareHouse set F_WarehouseIndex='" + SqlText(WH_ID) + "',F_TASK_NO='" + SqlText(TASK_NO) + "',F_TASK_TYPE='Inventory',F_TASK_STATUS='RUN',F_EQUIP_TYPE='" + SqlText(EQUIP_TYPE) + "'");

            foreach (LOCATION loc in LOC_LIST)
            {
                string strSql1, strStartLane;
                //出入库类型
                string strType = Enum.CONTROL_TYPE.Check.ToString("d");
                string strStartCell = "-";
                DataSet dsCell;
                //优先级
                string strPriority = "-";
                int lineIndex = 0;
                int stackIndex = 0;
                strStartCell = loc.LOC_NO;
                dsCell = DbHelperSQL.Query("SELECT * FROM ST_CELL where FCELLSTATUS<> '-1' and FCELLCODE='" + strStartCell + "'");
                if (dsCell.Tables[0].Rows.Count == 0)
                {
                    sResult = "起始位置和起始货位编码在数据库中没有记录或货位不可用！";
                    return false;
                }
                //起始巷道
                strStartLane = dsCell.Tables[0].Rows[0]["FLaneWay"].ToString();

                lineIndex = Convert.ToInt32(strStartLane);

                //写入manage_task表
                {
                    try
                    {
                        stackIndex = Convert.ToInt32(DbHelperSQL.GetSingle("SELECT F_StackIndex FROM T_Base_LaneInfo WHERE (F_LaneDeviceIndex = " + lineIndex + ")"));
                        string strBegTime = DateTime.Now.ToString("u");
                        strBegTime = strBegTime.Substring(0, strBegTime.Length - 1);
                        int intMaxIdx = GetAutoManageIdx();
                        int intStartCol = 0;
                        int intStartLayer = 0;
                        intStartCol = Convert.ToInt32(strStartCell.Substring(3, 2));
                        intStartLayer = Convert.ToInt32(strStartCell.Substring(6, 2));
                        strSql1 = "insert into T_Manage_Task(FID,FPALLETBARCODE,FCONTROLTASKTYPE,F_ManageTaskKindIndex,FSTARTWAREHOUSE,FSTARTDEVICE,FSTARTCELL,FENDWAREHOUSE,FENDDEVICE,FENDCELL,FLANEWAY,FSTACK,FUseAwayFork,FBEGTIME,BOX_QUANTITY,UNPACK_QUANTITY,FStartCol,FStartLayer,FMANAGEID) values(" + intMaxIdx + ",'" + SqlText(loc.PALLET_CODE) + "','" + strType + "',1,'" + GetWarehouseIndex() + "','" + strStartLane + "','" + strStartCell + "','" + GetWarehouseIndex() + "','0'," + "''," + lineIndex + "," + stackIndex + ",'" + strPriority + "','" + strBegTime + "',1,1," + intStartCol + "," + intStartLayer + ",'" + SqlText(TASK_NO) + "')";
                        DbHelperSQL.ExecuteSql(strSql1);
                    }
                    catch (Exception ex)
                    {
                        // Exceptions here propagate to the caller instead of becoming a false
                        // result.
                        throw ex;
                    }

                }
            }
            return blnRet;
        }

        /// <summary>
        /// Returns one DETAIL per row of t_base_device, with its index, name and run state.
        /// Whenever it completes, the result is true and sResult stays empty.
        /// </summary>
        public bool GETWHEQUIPSTATUS(string WH_ID, out string sResult, out List<GARVOZA.MdsAPI.WCS.getWhEquipStatus.DETAIL> DETAIL_LIST)
        {

            WCS.getWhEquipStatus.DETAIL tempDetail;
            bool blnRet = true;
            sResult = string.Empty;
            DETAIL_LIST = new List<WCS.getWhEquipStatus.DETAIL>();

            DataSet ds1 = DbHelperSQL.Query("select F_DeviceIndex,F_DeviceName,F_RunState from t_base_device");
            foreach (DataRow dr1 in ds1.Tables[0].Rows)
            {
                tempDetail = new WCS.getWhEquipStatus.DETAIL();
                tempDetail.CUR_STATUS = dr1["F_RunState"].ToString();
                tempDetail.DEVICE_NO = dr1["F_DeviceIndex"].ToString();
                tempDetail.DEVICE_NAME = dr1["F_DeviceName"].ToString();
                DETAIL_LIST.Add(tempDetail);
            }
            return blnRet;
        }

        /// <summary>
        /// Queues a single T_Manage_Task row for a box barcode on a fixed path from station 12001
        /// to 12004, with task type "2", lane and stack -1, and no cells. It neither checks nor
        /// changes the warehouse state, and exceptions propagate.
        /// </summary>
        public bool PACKTASK(string TASK_NO, string BOX_BAR_CODE, out string sResult)
        {
            bool blnRet = true;
            sResult = string.Empty;
            string strSql;
            string strType = "2"; //任务类型
            string strStation = "12001";  //起始站台号
            string strStationIndex = "-";   //起始货位
            string strEndStation = "12004";  //结束站台号
            string strEndCell = "-"; //结束货位
            int lineIndex = -1;   //巷道
            int stackIndex = -1;
            try
            {
                //优先级
                string strPriority = "-";
                string strBegTime = DateTime.Now.ToString("u");
                strBegTime = strBegTime.Substring(0, strBegTime.Length - 1);
                int intMaxIdx = GetAutoManageIdx();
                int intStartCol = 0;
                int intStartLayer = 0;
                strSql = "insert into T_Manage_Task(FID,FPALLETBARCODE,FCONTROLTASKTYPE,F_ManageTaskKindIndex,FSTARTWAREHOUSE,FSTARTDEVICE,FSTARTCELL,FENDWAREHOUSE,FENDDEVICE,FENDCELL,FLANEWAY,FSTACK,FUseAwayFork,FBEGTIME,BOX_QUANTITY,UNPACK_QUANTITY,FStartCol,FStartLayer,FMANAGEID) values(" + intMaxIdx + ",'" + SqlText(BOX_BAR_CODE) + "','" + strType + "',1,'" + GetWarehouseIndex() + "','" + strStation + "','" + strStationIndex + "','" + GetWarehouseIndex() + "','" + strEndStation + "','" + strEndCell + "'," + lineIndex + "," + stackIndex + ",'" + strPriority + "','" + strBegTime + "',1,1," + intStartCol + "," + intStartLayer + ",'" + SqlText(TASK_NO) + "')";
                DbHelperSQL.ExecuteSql(strSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return blnRet;
        }
        /// <summary>
        /// After the shared busy check and the empty-list check, an arrange task only records the
        /// warehouse as running Arrange; no T_Manage_Task rows are created here.
        /// </summary>
        public bool STARTARRANGETASK(string WH_ID, string EQUIP_TYPE, string TASK_NO, string ARRANGE_TYPE, List<LOCATION> LOC_LIST, string xmlin, out string sResult)
        {
            bool blnRet = true;
            sResult = string.Empty;

            DataSet ds = DbHelperSQL.Query("select * from T_warehouse");
            //如果有任务正在执行则往任务表中写数据
            if (ds.Tables[0].Rows[0]["F_TASK_NO"] != DBNull.Value && ds.Tables[0].Rows[0]["F_TASK_NO"].ToString() != "0" && ds.Tables[0].Rows[0]["F_TASK_NO"].ToString() != "")
            {
                if (ds.Tables[0].Rows[0]["F_TASK_NO"].ToString() == TASK_NO)
                {
                    return true;
                }
                else
                {
                    DbHelperSQL.ExecuteSql("insert into T_TASK_LIST (TASK_NO,METHOD_NAME,XMLIN,TASK_STATUS,TASK_START_TIME) values ('" + SqlText(TASK_NO) + "','STARTARRANGETASK','" + SqlText(xmlin) + "','Waiting',getdate())");
                    sResult = "有正在执行中的任务。任务号：" + ds.Tables[0].Rows[0]["F_TASK_NO"]?.ToString() + ",任务类型：" + ds.Tables[0].Rows[0]["F_TASK_TYPE"]?.ToString();
                    return true;
                }
            }

            if (LOC_LIST.Count() <= 0)
            {
                sResult = "整理下发的货位号为空！";
                return false;
            }

            DbHelperSQL.ExecuteSql("update T_WareHouse set F_WarehouseIndex='" + SqlText(WH_ID) + "',F_TASK_NO='" + SqlText(TASK_NO) + "',F_TASK_TYPE='Arrange',F_TASK_STATUS='RUN',F_EQUIP_TYPE='" + SqlText(EQUIP_TYPE) + "'");
            return blnRet;
        }

        /// <summary>
        /// Stops a task. If the task is not the one in T_Warehouse, its queued T_TASK_LIST entry is
        /// marked stopped. Otherwise, the running task's type decides whether the warehouse is
        /// freed now or left STOPPING; for the running task, true with an empty sResult means the
        /// warehouse was reset to FREE.
        /// </summary>
        public bool STOPTASK(string TASK_NO, out string sResult)
        {

            bool blnRet = true;
            sResult = string.Empty;

            DataView dv;
            dv = DbHelperSQL.Query("select F_TASK_NO,F_TASK_TYPE,F_TASK_STATUS,F_EQUIP_TYPE from T_Warehouse").Tables[0].DefaultView;
            if (TASK_NO != dv[0]["F_TASK_NO"].ToString())
            {
                // Only Waiting or Running entries count, and when several match, only the first is
                // marked stopped.
                DataView dv2 = DbHelperSQL.Query("select * from t_task_list where TASK_STATUS in ('Waiting','Running') and task_no='" + SqlText(TASK_NO) + "'").Tables[0].DefaultView;
                if (dv2.Count > 0)
                {
                    DbHelperSQL.ExecuteSql("update t_task_list set TASK_STATUS='stopped' where task_id=" + dv2[0]["task_id"]?.ToString());
                    return true;
                }
                else
                {
                    blnRet = false;
                    sResult = "未找到对应任务。";
                    return blnRet;
                }
            }
            string strTaskType = dv[0]["F_TASK_TYPE"].ToString();
            switch (strTaskType)
            {
                case "In"://入库
                    //平台站台上有料箱或有未完成的任务时不能直接停止
                    bool blnIn = true;
                    // For an In task, every station with ask kind 2 is checked. A T_Manage_Task
                    // row for any task ending at its bound device, or a barcode on the station,
                    // blocks the stop.
                    dv = DbHelperSQL.Query("select f_Bindingdevice,f_Barcode from t_base_plc_ask where F_askkind=2").Tables[0].DefaultView;
                    for (int i = 0; i < dv.Count; i++)
                    {
                        DataView dv1;

                        dv1 = DbHelperSQL.Query("select FID from t_manage_task where FENDDEVICE=" + dv[i]["f_bindingdevice"]).Tables[0].DefaultView;
                        if (dv1.Count > 0 || dv[i]["f_Barcode"].ToString() != "")
                        {
                            blnIn = false;
                        }
                    }
                    if (blnIn == false)
                    {
                        DbHelperSQL.ExecuteSql("update T_Warehouse set f_task_status='STOPPING'");
                        sResult = "正在停止，有未执行完的任务。";
                        {
                            // This break leaves the switch, so the warehouse stays STOPPING and
                            // the task-row check below is skipped.
                            break;
                        }

                    }
                    DataTable dt;
                    dt = DbHelperSQL.Query("select * from t_manage_task where fmanageid='" + SqlText(TASK_NO) + "'").Tables[0];
                    if (dt.Rows.Count == 0)
                    {
                        // With no rows left for the task, F_TASK_NO is reset to '0', which the
                        // START_* busy checks treat as idle.
                        DbHelperSQL.ExecuteSql("update T_Warehouse set F_TASK_NO='0',f_TASK_TYPE='',f_task_status='FREE',F_IO_WH_SORT_CODE=''");
                    }
                    else
                    {
                        DbHelperSQL.ExecuteSql("update T_Warehouse set f_task_status='STOPPING'");
                        sResult = "正在停止，有未执行完的任务。";
                    }
                    break;
                case "Out"://出库

                    //删除未在堆垛机任务表中生成的堆垛机任务
                    DbHelperSQL.ExecuteSql("delete from t_manage_task where FIntoStepOK=0 and FMANAGEID='" + SqlText(TASK_NO) + "'");
                    // After the unstarted rows (FIntoStepOK=0) are deleted, the state is set to
                    // STOPPING before the checks. It stays STOPPING unless every check below frees
                    // the warehouse.
                    DbHelperSQL.ExecuteSql("update T_Warehouse set F_TASK_STATUS='STOPPING'");
                    dv = DbHelperSQL.Query("select FID from t_manage_task where FMANAGEID='" + SqlText(TASK_NO) + "'").Tables[0].DefaultView;
                    bool blnSuccess = false;

                    if (dv.Count == 0)
                    {
                        DataView dv1 = DbHelperSQL.Query("select * from t_base_plc_ask where f_askkind=2 and not f_barcode=''").Tables[0].DefaultView;
                        if (dv1.Count == 0)
                        {
                            DataView dv2 = DbHelperSQL.Query("select * from t_base_plc_ask where f_bindingdevice=12032").Tables[0].DefaultView;
                            bool blnNoGoods;
                            // A null F_HAVE_GOODS counts as goods present, and the row for device
                            // 12032 must exist.
                            if (dv2[0]["f_HAVE_GOODS"] != DBNull.Value)
                                blnNoGoods = !(bool)dv2[0]["F_HAVE_GOODS"];
                            else
                                blnNoGoods = false;
                            // Freeing needs all four conditions: no task rows left, no ask-kind-2
                            // barcode, device 12032 reporting no goods, and no IO_RFID row at
                            // station 12004 with a source cell.
                            if (blnNoGoods)
                            {
                                DataView dv3 = DbHelperSQL.Query("select SOURCE_CELL_CODE from IO_RFID where STATION_CODE='12004' and not SOURCE_CELL_CODE='' and SOURCE_CELL_CODE is not null").Tables[0].DefaultView;
                                if (dv3.Count == 0)
                                {
                                    DbHelperSQL.ExecuteSql("update T_Warehouse set F_TASK_NO='0',f_TASK_TYPE='',f_task_status='FREE',F_IO_WH_SORT_CODE=''");
                                    blnSuccess = true;
                                }
                            }
                        }

                    }
                    if (!blnSuccess)
                    {
                        sResult = "正在停止，有未执行完的任务。";

                    }
                    break;
                case "Inventory":
                    // For an Inventory task, only this task's unstarted Check rows (type '5') are
                    // deleted, followed by the same checks on remaining rows and on station 12004.
                    DbHelperSQL.ExecuteSql("delete from t_manage_task where FIntoStepOK=0 and FCONTROLTASKTYPE='5' and fmanageid='" + SqlText(TASK_NO) + "'");
                    DataTable dt1 = DbHelperSQL.Query("select * from t_manage_task where fmanageid='" + SqlText(TASK_NO) + "'").Tables[0];
                    if (dt1.Rows.Count == 0)
                    {
                        DataView dv3 = DbHelperSQL.Query("select SOURCE_CELL_CODE from IO_RFID where STATION_CODE='12004' and (not SOURCE_CELL_CODE='' and SOURCE_CELL_CODE is not null)").Tables[0].DefaultView;
                        if (dv3.Count == 0)
                        {
                            DbHelperSQL.ExecuteSql("update T_Warehouse set F_TASK_NO='0',f_TASK_TYPE='',f_task_status='FREE',F_IO_WH_SORT_CODE=''");
                        }
                        else
                        {
                            sResult = "正在停止，有未执行完的任务。";
                            DbHelperSQL.ExecuteSql("update T_Warehouse set f_task_status='STOPPING'");
                        }
                    }
                    else
                    {
                        sResult = "正在停止，有未执行完的任务。";
                        DbHelperSQL.ExecuteSql("update T_Warehouse set f_task_status='STOPPING'");
                    }
                    break;

            }

            return blnRet;
        }
    }
}
