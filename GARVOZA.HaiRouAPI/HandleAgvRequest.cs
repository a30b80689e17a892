/*
 * Answers the status and box-handling reports the AGV posts, turning each JSON body into database
 * changes and an ApplyResult JSON reply. taskStatueResponse is the main path. It reads the first
 * t_warehouse row to choose between the normal flow and the Inventory flow. It then deletes the
 * box's t_monitor_task command rows and updates its st_cell cell. For task type "1" it also calls
 * uploadStackIODet.Notify before removing the T_Manage_task row. Three static fields are shared by
 * every call and remember the last event and cell, so repeated reports are answered without
 * redoing the work. The other handlers answer fixed success or a conveyor availability check.
 */
using GARVOZA.DataService;
using GARVOZA.DBUtility;
using GARVOZA.HaiRouAPI.HaiRouModel;
using GARVOZA.MdsAPI.WMS;
using GARVOZA.Model;
using System;
using System.Data;
using System.Linq;

namespace GARVOZA.HaiRouAPI
{
    public   class HandleAgvRequest
    {
        /// <summary>
        /// Container code and event type of the last report handled; a report that repeats both is
        /// acknowledged at once. Refusal paths clear lastContainerCode so the AGV's retry is
        /// processed again.
        /// </summary>
        static string lastContainerCode = "";
        static string lastEventType = "";
        /// <summary>
        /// The last FENDCELL for which Notify succeeded in the Inventory flow; while it stays the
        /// same, Notify is not called again.
        /// </summary>
        static string loc_no = "";
        public static string taskStatueResponse(string content)//WCS处理接口逻辑
        {
            string err = "";
            // If containerCode or eventType is missing, the Equals calls below throw. Inside the
            // try of the normal flow, that ends in a success reply.
            TaskStatues t = Newtonsoft.Json.JsonConvert.DeserializeObject<TaskStatues>(content);
            ApplyResult result = new ApplyResult();// 返回给AGV
            bool res = true;
            // The first t_warehouse row drives the whole method: F_TASK_TYPE selects the Inventory
            // flow, and F_TASK_NO is read further down. If the table is empty, index 0 throws
            // here, outside any try.
            DataView stackMView = DbHelperSQL.Query("select * from t_warehouse").Tables[0].DefaultView;
            if (stackMView[0]["F_TASK_TYPE"].ToString() != "Inventory")
            {
                try
                {
                    //AGV开始取货
                    if (t.eventType.Equals("tote_load"))
                    {
                        // A duplicate report (same box and same event as the last one handled) is
                        // acknowledged without touching the database.
                        if (t.containerCode.Equals(lastContainerCode) && t.eventType.Equals(lastEventType))
                        {
                            result.code = "0";
                            result.msg = "success";
                            result.data = "";

                            return Newtonsoft.Json.JsonConvert.SerializeObject(result);
                        }
                        // Recorded before the database work. The refusal branches clear
                        // lastContainerCode again, but a thrown exception does not, so an
                        // identical retry after an exception is answered as a duplicate.
                        lastContainerCode = t.containerCode;
                        lastEventType = t.eventType;

                        int states = 0;
                        DataView mView = DbHelperSQL.Query("select * from T_Manage_task where FPALLETBARCODE='" + SqlValue(t.containerCode) + "'").Tables[0].DefaultView;
                        DataView stackMView1 = DbHelperSQL.Query("select * from T_warehouse").Tables[0].DefaultView;
                        // With F_TASK_STATUS "FREE", only the command-index-4 row is removed, and
                        // the reply follows the ExecuteSql result. A non-zero result gives code
                        // "0"; zero gives code "1" and clears lastContainerCode.
                        if (stackMView1[0]["F_TASK_STATUS"].ToString() == "FREE")
                        {
                            states = DbHelperSQL.ExecuteSql("delete t_monitor_task where F_TxtParam='" + SqlValue(t.containerCode) + "' and F_DeviceCommandIndex=4");

                            if (states != 0)
                            {
                                result.code = "0";
                                result.msg = "success";
                                result.data = "";

                                return Newtonsoft.Json.JsonConvert.SerializeObject(result);
                            }
                            else
                            {
                                lastContainerCode = "";
                                result.code = "1";
                                result.msg = "false";
                                result.data = "";

                                return Newtonsoft.Json.JsonConvert.SerializeObject(result);
                            }
                        }
                        else
                        {
                            if (mView[0]["FCONTROLTASKTYPE"].ToString() == "2")
                            {
                                states = DbHelperSQL.ExecuteSql("delete t_monitor_task where F_TxtParam='" + SqlValue(t.containerCode) + "' and F_DeviceCommandIndex=4");
                            }
                            else
                            {
                                states = DbHelperSQL.ExecuteSql("delete t_monitor_task where F_TxtParam='" + SqlValue(t.containerCode) + "' and F_DeviceCommandIndex=4");
                            }

                            // res still holds its initial true here, so this branch replies
                            // success whatever states holds.
                            if (res)
                            {
                                result.code = "0";
                                result.msg = "success";
                                result.data = "";

                                return Newtonsoft.Json.JsonConvert.SerializeObject(result);
                            }

                            else
                            {
                                result.code = "1";
                                result.msg = "false";
                                result.data = "";

                                return Newtonsoft.Json.JsonConvert.SerializeObject(result);
                            }
                        }

                       
                    }
                    else if (t.eventType.Equals("tote_unload"))//AGV完成放货，WCS处理任务
                    {
                        if (t.containerCode.Equals( lastContainerCode) && t.eventType.Equals(lastEventType))
                        {
                            result.code = "0";
                            result.msg = "success";
                            result.data = "";

                            return Newtonsoft.Json.JsonConvert.SerializeObject(result);
                        }
                        lastContainerCode = t.containerCode;
                        lastEventType = t.eventType;

                        DataView mView = DbHelperSQL.Query("select * from T_Manage_task where FPALLETBARCODE='" + SqlValue(t.containerCode) + "'").Tables[0].DefaultView;
                        DataView stackMView1 = DbHelperSQL.Query("select * from T_warehouse").Tables[0].DefaultView;

                        // In the FREE case no upstream notification is made. The command-index-5
                        // row is removed; then type "1" marks the cell as occupied by this box and
                        // deletes its management task, while type "2" empties the cell.
                        if (stackMView1[0]["F_TASK_STATUS"].ToString() == "FREE")
                        {
                            int states = 0;
                            states = DbHelperSQL.ExecuteSql("delete t_monitor_task where F_TxtParam='" + SqlValue(t.containerCode) + "' and F_DeviceCommandIndex=5");
                            if (mView[0]["FCONTROLTASKTYPE"].ToString() == "1")
                            {
                                states = DbHelperSQL.ExecuteSql("update st_cell set FCELLSTATUS=1,FPALLETBARCODE='" + SqlValue(t.containerCode) + "' where FCELLCODE='" + SqlValue(t.locationCode) + "'");
                                states = DbHelperSQL.ExecuteSql("delete T_Manage_Task where FPALLETBARCODE='" + SqlValue(t.containerCode) + "'");
                            }
                            else if(mView[0]["FCONTROLTASKTYPE"].ToString() == "2")
                            {
                                states = DbHelperSQL.ExecuteSql("update st_cell set FCELLSTATUS=0,FPALLETBARCODE='' where FCELLCODE='" + SqlValue(t.locationCode) + "'");
                            }

                            // states keeps only the last statement's result: the T_Manage_Task
                            // delete for type "1", the cell update for "2", and the monitor delete
                            // for any other type.
                            if (states != 0)
                            {
                                result.code = "0";
                                result.msg = "success";
                                result.data = "";

                                return Newtonsoft.Json.JsonConvert.SerializeObject(result);
                            }

                            else
                            {
                                lastContainerCode = "";
                                result.code = "1";
                                result.msg = "false";
                                result.data = "";

                                return Newtonsoft.Json.JsonConvert.SerializeObject(result);
                            }
                        }

                        // When the status is not FREE, the box's FCONTROLTASKTYPE decides the
                        // work. For a type other than "1" or "2", states1 stays 0 and the reply is
                        // a refusal.
                        int states1 = 0;
                        if (mView[0]["FCONTROLTASKTYPE"].ToString() == "1")
                        {
                           
                            // For type "1", Notify with the warehouse F_TASK_NO, the fixed "02"
                            // argument and the task's FENDCELL must succeed before any local row
                            // changes. If it fails, res is false, nothing is changed locally and
                            // the reply is a refusal.
                            res = new uploadStackIODet().Notify(stackMView1[0]["F_TASK_NO"].ToString(), "02", mView[0]["FENDCELL"].ToString(), out err);
                         
                            if (res)
                            {
                                states1 = DbHelperSQL.ExecuteSql("delete t_monitor_task where F_TxtParam='" + SqlValue(t.containerCode) + "' and F_DeviceCommandIndex=5");
                                states1 = DbHelperSQL.ExecuteSql("update st_cell set FCELLSTATUS=1,FPALLETBARCODE='" + SqlValue(t.containerCode) + "' where FCELLCODE='" + SqlValue(t.locationCode) + "'");
                                states1 = DbHelperSQL.ExecuteSql("delete T_Manage_Task where FPALLETBARCODE='" + SqlValue(t.containerCode) + "'");
                            }
                                
                        }
                        else if (mView[0]["FCONTROLTASKTYPE"].ToString() == "2")
                        {
                            states1 = DbHelperSQL.ExecuteSql("delete t_monitor_task where F_TxtParam='" + SqlValue(t.containerCode) + "' and F_DeviceCommandIndex=5");
                            states1 = DbHelperSQL.ExecuteSql("update st_cell set FCELLSTATUS=0,FPALLETBARCODE='' where FCELLCODE='" + SqlValue(t.locationCode) + "'");
                        }

                     
                        // Success needs both a non-zero last statement result and a successful
                        // Notify. For type "2", res keeps its initial true.
                        if (states1 != 0 && res)
                        {
                            result.code = "0";
                            result.msg = "success";
                            result.data = "";

                            return Newtonsoft.Json.JsonConvert.SerializeObject(result);
                        }
                       
                           
                        
                        else
                        {
                            // A refusal here also adds one to the error count of device 11001.
                            ErrorCountAdd(11001);
                            lastContainerCode = "";
                            result.code = "1";
                            result.msg = "false";
                            result.data = "";

                            return Newtonsoft.Json.JsonConvert.SerializeObject(result);
                        }
                    }
                    else
                    {
                        // Events other than tote_load and tote_unload are acknowledged without any
                        // action.
                        result.code = "0";
                        result.msg = "success";
                        result.data = "";

                        return Newtonsoft.Json.JsonConvert.SerializeObject(result);
                    }
                }
                catch (Exception)//报错之后，不管什么任务都通知AGV，返回成功
                {
                    // Any exception in the normal flow still returns success to the AGV. One
                    // example is a box with no T_Manage_task row, where reading mView[0] throws.
                    result.code = "0";
                    result.msg = "success";
                    result.data = "";

                    return Newtonsoft.Json.JsonConvert.SerializeObject(result);
                }
            }
            else
            {
                // Inventory flow: lastContainerCode is not checked here. If the box has no
                // management task, nothing is changed and res stays true, so the reply is success.
                DataView mView = DbHelperSQL.Query("select * from T_Manage_task where FPALLETBARCODE='" + SqlValue(t.containerCode) + "'").Tables[0].DefaultView;
                if (mView.Count > 0 && t.eventType.Equals("tote_load"))//开始取货
                {
                    if (mView[0]["FCONTROLTASKTYPE"].ToString() == "2")
                    {
                        DbHelperSQL.ExecuteSql("delete t_monitor_task where F_TxtParam='" + SqlValue(t.containerCode) + "' and F_DeviceCommandIndex=4");
                    }
                    else
                    {
                        DbHelperSQL.ExecuteSql("delete t_monitor_task where F_TxtParam='" + SqlValue(t.containerCode) + "' and F_DeviceCommandIndex=4");
                        // Resets put_flag on every io_rfid row, not just a row for this box.
                        DbHelperSQL.ExecuteSql("update io_rfid set put_flag='0'");
                    }

                }
                else if (mView.Count > 0 && t.eventType.Equals("tote_unload"))//放货到达
                {
                    if (mView[0]["FCONTROLTASKTYPE"].ToString() == "1")//清空出库
                    {
                        // Notify is sent once per end cell. While loc_no equals FENDCELL it is
                        // skipped and res keeps its true value, so later boxes for the same cell
                        // are stored locally without a new notification.
                        if (loc_no != mView[0]["FENDCELL"].ToString())
                        {
                            res = new uploadStackIODet().Notify(stackMView[0]["F_TASK_NO"].ToString(), "02", mView[0]["FENDCELL"].ToString(), out err);
                        }
                        
                        if (res)
                        {
                            // Updated only after Notify succeeded, so a failed cell is tried again
                            // on the next report.
                            loc_no = mView[0]["FENDCELL"].ToString();
                            DbHelperSQL.ExecuteSql("delete t_monitor_task where F_TxtParam='" + SqlValue(t.containerCode) + "' and F_DeviceCommandIndex=5");
                            DbHelperSQL.ExecuteSql("update st_cell set FCELLSTATUS=1,FPALLETBARCODE='" + SqlValue(t.containerCode) + "' where FCELLCODE='" + SqlValue(t.locationCode) + "'");
                            DbHelperSQL.ExecuteSql("delete t_manage_task where FPALLETBARCODE='" + SqlValue(t.containerCode) + "'");
                        }
                    }
                    else
                    {
                        DbHelperSQL.ExecuteSql("delete t_monitor_task where F_TxtParam='" + SqlValue(t.containerCode) + "' and F_DeviceCommandIndex=5");
                        DbHelperSQL.ExecuteSql("update st_cell set FCELLSTATUS=0,FPALLETBARCODE='' where FCELLCODE='" + SqlValue(t.locationCode) + "'");
                    }

                }
                // Only a failed Notify turns this reply into a refusal; the database results are
                // not checked in this flow.
                result.code = res ? "0" : "1";
                result.msg = res ? "success" : "false";
                result.data = "";

                return Newtonsoft.Json.JsonConvert.SerializeObject(result);
            }
            return "";
        }
        /// <summary>
        /// SQL字符串转义
        /// </summary>
        private static string SqlValue(string value)
        {
            // Doubles single quotes so the value stays inside its quoted SQL literal; A'1 becomes
            // A''1. Null becomes an empty string, so a missing code matches rows whose field is
            // empty.
            return value == null ? "" : value.Replace("'", "''");
        }
        /// <summary>
        /// 异常计数
        /// </summary>
        /// <param name="DeviceIndex">设备号</param>
        private static void ErrorCountAdd(int DeviceIndex)
        {
            // Reads the device's F_ErrorCount and writes it back plus one: 4 becomes 5, and NULL
            // becomes 1. If the device row is missing, the count stays 0 and the update matches no
            // row.
            int _ErrorCount = 0;
            DataView mView = DbHelperSQL.Query("select F_ErrorCount from t_base_device where F_DeviceIndex=" + DeviceIndex).Tables[0].DefaultView;
            if (mView.Count > 0)
            {
                if (mView[0][0] == System.DBNull.Value) _ErrorCount = 1;
                else _ErrorCount = Convert.ToInt32(mView[0][0]) + 1;
            }
            DbHelperSQL.ExecuteSql("update t_base_device set F_ErrorCount=" + _ErrorCount + " where F_DeviceIndex=" + DeviceIndex);
        }
        /// <summary>
        /// 报错
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static string ErrorMesResponse(string content)
        {
            // Returns the posted body with code and msg overwritten as success, so any data the
            // AGV sent comes back unchanged; the error itself is not stored.
            ApplyResult result = Newtonsoft.Json.JsonConvert.DeserializeObject<ApplyResult>(content);
            result.code = "0";
            result.msg = "success";
            return Newtonsoft.Json.JsonConvert.SerializeObject(result);
        }

        /// <summary>
        /// 请求下机械手至输送线
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static string PutBoxApply(string content)
        {
           
            // The body is parsed but not used; the answer depends only on device state.
            UnloadContainerReq t = Newtonsoft.Json.JsonConvert.DeserializeObject<UnloadContainerReq>(content);
            // Unloading is allowed only when both device 12004 and device 12003 have SplitByte_0
            // equal to 0. Any other value on either device gives code "1" with allow false.
            MDevice Connect_X1 = BaseDeviceService.GetDeviceInfo(12004);
            MDevice Connect_X2 = BaseDeviceService.GetDeviceInfo(12003);//输送线1

            UnloadContainerReqRes result = new UnloadContainerReqRes();
            ucrrData ucrr = new ucrrData();
            if (Connect_X1.SplitByte_0 == 0 && Connect_X2.SplitByte_0==0)
            {
                result.code = "0";
                result.msg = "success";
                ucrr.allow = true;
                result.data = ucrr;
            }
            else
            {
                result.code = "1";
                result.msg = "false";
                ucrr.allow = false;
                result.data = ucrr;
            }
            //制作json并且返回

            return Newtonsoft.Json.JsonConvert.SerializeObject(result);
        }
        /// <summary>
        /// 下机械手至输送线完成
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static string PutBoxFinish(string content)
        {
            // The body is parsed and discarded; this handler always answers success.
            UnloadContainerFinish t = Newtonsoft.Json.JsonConvert.DeserializeObject<UnloadContainerFinish>(content);

            ApplyResult result = new ApplyResult();
            result.code = "0";
            result.msg = "success";

            return Newtonsoft.Json.JsonConvert.SerializeObject(result);
        }
        /// <summary>
        /// 取箱完成
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static string TaskBoxFinish(string content)
        {
            // Like PutBoxFinish, it replies success without changing any state.
            LoadContainerFinish t = Newtonsoft.Json.JsonConvert.DeserializeObject<LoadContainerFinish>(content);
            ApplyResult result = new ApplyResult();
            result.code = "0";
            result.msg = "success";

            return Newtonsoft.Json.JsonConvert.SerializeObject(result);
        }

    }
}
