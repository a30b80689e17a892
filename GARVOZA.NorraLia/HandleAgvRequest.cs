/*
 * Handles the callbacks an AGV sends to this WCS; each takes the raw JSON body and returns a
 * serialized BaseResponse. Pick-up and drop-off permission requests read split byte 0 of device
 * 12004. They answer code 0 when the station is in the state the move needs, and code 1 otherwise.
 * Completion callbacks delete or update t_monitor_task rows keyed by the box code in F_TxtParam,
 * using command indexes 4 and 5. When t_warehouse's F_TASK_TYPE is Inventory, they also update the
 * io_rfid flags for station 12002. putComplete also removes the finished manage task and may call
 * uploadStackIODet.Notify in the background.
 */
using Newtonsoft.Json;
using GARVOZA.NorraLia.DalvaVikModel; 
using System;
using System.Data;
using System.Linq; 
using GARVOZA.DataService;
using GARVOZA.DBUtility;
using GARVOZA.MdsAPI.WMS;
using System.Threading.Tasks;
using System.Threading;

namespace GARVOZA.NorraLia
{
    public class HandleAgvRequest
    {
        private static string containercode="";
        private static string tasktype = "";
        private static string loc_no = "";

        /// <summary>
        /// Doubles each single quote so a value can sit inside the quoted SQL literals built below.
        /// A null value concatenates as an empty literal.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static string takeDiliveryRequest(string content)
        {
            RequestDilivery requestDilivery = JsonConvert.DeserializeObject<RequestDilivery>(content);
            BaseResponse response = new BaseResponse();
            // The response starts as a refusal; only the checks below turn it into success.
            response.success = false;
            response.code = "1";
            response.message = "pick up location have not goods";
            object task_type = DbHelperSQL.GetSingle("select F_TASK_TYPE from t_warehouse");
            object splitFlag = DbHelperSQL.GetSingle("select split_flag from io_rfid");
            // In Inventory mode, both split_flag (compared as the text True) and the device byte
            // must be set. In any other mode only the device byte counts.
            if (task_type.ToString() == "Inventory")
            {
                if (splitFlag.ToString() == "True")
                   {
                    var station = BaseDeviceService.GetDeviceInfo(12004);
                    if (station.SplitByte_0 == 1)
                    {
                        // Waits 2 seconds before granting pick-up. This holds the request's thread
                        // and so delays the HTTP answer.
                        Thread.Sleep(2000);
                        response.success = true;
                        response.code = "0";
                        response.message = null;
                    }
                }
                
            }
            else
            {
                var station = BaseDeviceService.GetDeviceInfo(12004);
                if (station.SplitByte_0 == 1)
                {
                    response.success = true;
                    response.code = "0";
                    response.message = null;
                }
            }
            return JsonConvert.SerializeObject(response);
        }
        public static string takeDiliveryComplete(string content)
        {
            ConfirmDilivery confirmDilivery = JsonConvert.DeserializeObject<ConfirmDilivery>(content);
            // Command 4 rows for the box are removed and its command 5 rows are set to status 1.
            // takeComplete does the same delete but sets status 2.
            DbHelperSQL.ExecuteSql("delete t_monitor_task where F_DeviceCommandIndex=4 and F_TxtParam='" + EscapeSql(confirmDilivery.box) + "'");
            DbHelperSQL.ExecuteSql("update t_monitor_task set F_Status=1 where F_DeviceCommandIndex=5 and F_TxtParam='" + EscapeSql(confirmDilivery.box) + "'");
            object task_type = DbHelperSQL.GetSingle("select F_TASK_TYPE from t_warehouse");
            if (task_type.ToString() == "Inventory")
            {
                // split_flag is cleared on every io_rfid row, not only station 12002. Until it is
                // set again, the next Inventory pick-up request is refused.
                DbHelperSQL.ExecuteSql("update io_rfid set split_flag=0");
                DbHelperSQL.ExecuteSql("update IO_RFID set HAVE_GOODS=0 where STATION_CODE='12002'");
            }
            BaseResponse response = new BaseResponse();
            response.success = true;
            response.code = "0";
            response.message = null;
            return JsonConvert.SerializeObject(response);
        }
        public static string putDiliveryRequest(string content)
        {
            RequestStore requestStore = JsonConvert.DeserializeObject<RequestStore>(content);
            var station = BaseDeviceService.GetDeviceInfo(12004);
            BaseResponse response = new BaseResponse();
            // Drop-off is allowed only when split byte 0 is 0, the opposite of the pick-up check.
            if (station.SplitByte_0 == 0)
            {
                response.success = true;
                response.code = "0";
                response.message = null;
            }
            else
            {
                response.success = false;
                response.code = "1";
                response.message = "destination has been occupied";
            }
            return JsonConvert.SerializeObject(response);
        }
        public static string putDiliveryComplete(string content)
        {
            ConfirmStore confirmStore = JsonConvert.DeserializeObject<ConfirmStore>(content);
            DbHelperSQL.ExecuteSql("delete t_monitor_task where F_DeviceCommandIndex=5 and F_TxtParam='" + EscapeSql(confirmStore.box) + "'");
            object task_type = DbHelperSQL.GetSingle("select F_TASK_TYPE from t_warehouse");
            if (task_type.ToString() == "Inventory")
            {
                // After a drop-off in Inventory mode, station 12002 is marked as holding goods;
                // takeDiliveryComplete clears the mark again.
                DbHelperSQL.ExecuteSql("update IO_RFID set HAVE_GOODS=1 where STATION_CODE='12002'");
            }
            BaseResponse response = new BaseResponse();
            response.success = true;
            response.code = "0";
            response.message = null;
            return JsonConvert.SerializeObject(response);
        }
        public static string putComplete(string content)
        {
            BoxReleased boxReleased = JsonConvert.DeserializeObject<BoxReleased>(content); 
            // t_warehouse is read as a whole table and only its first row is used below. It must
            // hold at least one row, or the indexer throws.
            DataView warehouseDataView= DbHelperSQL.Query("select * from t_warehouse").Tables[0].DefaultView;
            DataView manageTaskDataView = DbHelperSQL.Query("select * from T_Manage_task where FPALLETBARCODE='" + EscapeSql(boxReleased.containerCode) + "'").Tables[0].DefaultView;
            // Both values come from the first matching manage task before that row is deleted.
            // They fall back to empty text when no task matches.
            string FCONTROLTASKTYPE = manageTaskDataView.Count > 0 ? manageTaskDataView[0]["FCONTROLTASKTYPE"].ToString() : "";
            string FENDCELL = manageTaskDataView.Count > 0 ? manageTaskDataView[0]["FENDCELL"].ToString() : "";
            // AGV确认放箱子到货叉，WCS删除生产任务（指令5）
            DbHelperSQL.ExecuteSql("delete t_monitor_task where F_DeviceCommandIndex=5 and F_TxtParam='" + EscapeSql(boxReleased.containerCode) + "'");
            //电池箱子放进来时
            if (manageTaskDataView.Count > 0 && manageTaskDataView[0]["FCONTROLTASKTYPE"].ToString() == "1")
            {
                DbHelperSQL.ExecuteSql("delete t_manage_task where FPALLETBARCODE='" + EscapeSql(boxReleased.containerCode) + "'");
            }
            // The notify runs only when the warehouse status is not FREE, a manage task was found,
            // and its control type is 1.
            if (warehouseDataView[0]["F_TASK_STATUS"].ToString() != "FREE" && manageTaskDataView.Count > 0)
            {
                if (FCONTROLTASKTYPE == "1")
                {
                    // Notify runs on a thread-pool task that is not awaited. The AGV gets its
                    // answer at once, and neither the notify result nor any exception is seen
                    // here.
                    Task.Run(() =>{
                        new uploadStackIODet().Notify(warehouseDataView[0]["F_TASK_NO"].ToString(), "02", FENDCELL, out string sResult);
                    });
                }
            }
            BaseResponse response = new BaseResponse();
            response.success = true;
            response.code = "0";
            response.message = null;
            return JsonConvert.SerializeObject(response);
        }
        public static string takeComplete(string content)
        {
            BoxTaken boxTaken = JsonConvert.DeserializeObject<BoxTaken>(content);
            DbHelperSQL.ExecuteSql("delete t_monitor_task where F_DeviceCommandIndex=4 and F_TxtParam='" + EscapeSql(boxTaken.containerCode) + "'");
            DbHelperSQL.ExecuteSql("update t_monitor_task set F_Status=2 where F_DeviceCommandIndex=5 and F_TxtParam='" + EscapeSql(boxTaken.containerCode) + "'");
            BaseResponse response = new BaseResponse();
            response.success = true;
            response.code = "0";
            response.message = null;
            return JsonConvert.SerializeObject(response);
        }
        public static string taskStatusHandle(string content)
        {
            // The status notice is parsed but not used; every call is answered with success.
            BoxStatus boxStatus = JsonConvert.DeserializeObject<BoxStatus>(content);
            BaseResponse response = new BaseResponse();
            response.success = true;
            response.code = "0";
            response.message = null;
            return JsonConvert.SerializeObject(response);
        }
    }
}
