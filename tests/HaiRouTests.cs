/*
 * Drives the WCS's HTTP endpoints the way the AGV control system does, and checks how task status
 * reports change manage tasks, monitor commands, storage cells and the error counter of device
 * 11001. The static constructor starts HttpServer once for the class. Each test then clears tasks
 * and RFID rows, resets that counter and reloads the device cache. AgvCall posts JSON to the URL
 * held in the settings, seeds a manage task with a pick and a put monitor and its cell, and counts
 * the rows left afterwards.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using GARVOZA.Common;
using GARVOZA.DataService;
using GARVOZA.HaiRouAPI;
using GARVOZA.HaiRouAPI.HaiRouModel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GARVOZA.Tests
{
    /// <summary>Posts JSON to a listener of the WCS as the AGV systems do.</summary>
    static class AgvCall
    {
        public static string Post(string setting, string path, object body)
        {
            // The base address comes from the named setting; the anonymous body is turned into
            // JSON and sent as UTF-8 with UploadString, which posts it.
            return new WebClient { Encoding = Encoding.UTF8 }.UploadString(AppSettings.GetValue(setting) + path, JObject.FromObject(body).ToString());
        }

        public static string Get(string setting, string path)
        {
            return new WebClient { Encoding = Encoding.UTF8 }.DownloadString(AppSettings.GetValue(setting) + path);
        }

        /// <summary>A manage task for the box with its monitor commands 4 (pick) and 5 (put), and its cell.</summary>
        public static void Task(string box, string type, string cell)
        {
            // Type "1" seeds an inbound task with an empty cell, and any other type an outbound
            // task whose cell has status 1 and holds the box. Monitors 1 and 2 carry the box as
            // text so that a report for that box finds them.
            TestDb.Exec("insert into T_Manage_Task (FID, FPALLETBARCODE, FCONTROLTASKTYPE, FENDCELL) values (1, @p0, @p1, @p2)", box, type, cell);
            TestDb.Exec("insert into T_Monitor_Task (F_MonitorIndex, F_DeviceCommandIndex, F_TxtParam, F_Status) values (1, 4, @p0, 0), (2, 5, @p0, 0)", box);
            TestDb.Exec("insert into ST_CELL (FCELLCODE, FCELLSTATUS, FPALLETBARCODE) values (@p0, @p1, @p2)", cell, type == "1" ? 0 : 1, type == "1" ? "" : box);
        }

        public static int Monitors(int command)
        {
            return Convert.ToInt32(TestDb.Scalar("select count(*) from T_Monitor_Task where F_DeviceCommandIndex=@p0", command));
        }

        public static int ManageTasks()
        {
            return Convert.ToInt32(TestDb.Scalar("select count(*) from T_Manage_Task"));
        }

        public static void Warehouse(string status, string type)
        {
            TestDb.Exec("update T_Warehouse set F_TASK_STATUS=@p0, F_TASK_TYPE=@p1, F_TASK_NO='WMS-1'", status, type);
        }
    }

    public class HaiRouTests
    {
        static HaiRouTests()
        {
            // Runs once before the first test of the class, so the listener is started only once.
            HttpServer.start();
        }

        public HaiRouTests()
        {
            TestDb.ClearTasks();
            TestDb.Exec("delete from IO_RFID");
            // Failed uploads increase this counter, and the tests expect it to read exactly 1
            // afterwards.
            TestDb.Exec("update T_Base_Device set F_ErrorCount=0 where F_DeviceIndex=11001");
            BaseDeviceService.AddDeviceInfo();
        }

        static string Report(string eventType, string box, string cell)
        {
            // Returns the code of the JSON answer, "0" for accepted and "1" for refused, or ""
            // when the body is empty.
            string answer = AgvCall.Post("HaiRouServerUrl", "conveyor/taskStatusReport", new { eventType, containerCode = box, locationCode = cell });
            return answer == "" ? "" : (string)JObject.Parse(answer)["code"];
        }

        [Fact]
        public void TaskStatus_InboundWhileAnOrderRunsUploadsAndStoresTheBox()
        {
            AgvCall.Warehouse("RUN", "In");
            AgvCall.Task("HR1", "1", "05-03-02");
            // While an inbound order runs, the load report removes the pick monitor. The unload
            // report then removes the put monitor and the manage task and stores the box in the
            // cell, setting its status to 1.
            Assert.Equal("0", Report("tote_load", "HR1", "12004"));
            Assert.Equal(0, AgvCall.Monitors(4));
            Assert.Equal("0", Report("tote_unload", "HR1", "05-03-02"));
            Assert.Equal(0, AgvCall.Monitors(5));
            Assert.Equal(0, AgvCall.ManageTasks());
            Assert.Equal("HR1", TestDb.Scalar("select FPALLETBARCODE from ST_CELL where FCELLSTATUS=1"));
        }

        [Fact]
        public void TaskStatus_FailedUploadIsCountedAndItsRetryProcessed()
        {
            AgvCall.Warehouse("RUN", "In");
            AgvCall.Task("HR2", "1", "bad-cell");
            // An unload to a cell that does not exist fails: the answer is "1", the error counter
            // rises to 1, and the put monitor stays. After the task's FENDCELL is corrected, the
            // same report, still naming the bad location, succeeds and clears both monitor and
            // task, so the task's end cell decides.
            Assert.Equal("1", Report("tote_unload", "HR2", "bad-cell"));
            Assert.Equal(1, Convert.ToInt32(TestDb.Scalar("select F_ErrorCount from T_Base_Device where F_DeviceIndex=11001")));
            Assert.Equal(1, AgvCall.Monitors(5));
            TestDb.Exec("update T_Manage_Task set FENDCELL='05-03-02'");
            Assert.Equal("0", Report("tote_unload", "HR2", "bad-cell"));
            Assert.Equal(0, AgvCall.Monitors(5));
            Assert.Equal(0, AgvCall.ManageTasks());
        }

        [Fact]
        public void TaskStatus_FreeWarehouseAndOutboundTasks()
        {
            AgvCall.Task("HR3", "2", "05-03-03");
            // With the warehouse free, a load for a known box is accepted and a load for a box
            // without a task is refused. The unload empties the cell's barcode but keeps the
            // manage task.
            Assert.Equal("0", Report("tote_load", "HR3", "05-03-03"));
            Assert.Equal("1", Report("tote_load", "HR4", "05-03-03"));
            Assert.Equal("0", Report("tote_unload", "HR3", "05-03-03"));
            Assert.Equal("", TestDb.Scalar("select FPALLETBARCODE from ST_CELL"));
            Assert.Equal(1, AgvCall.ManageTasks());

            AgvCall.Warehouse("RUN", "Out");
            AgvCall.Task("HR6", "2", "05-03-05");
            // During an outbound order, an unload at an unknown location answers "1" and counts
            // one error, and no put monitor is left afterwards.
            Assert.Equal("1", Report("tote_unload", "HR6", "no-cell"));
            Assert.Equal(0, AgvCall.Monitors(5));
            Assert.Equal(1, Convert.ToInt32(TestDb.Scalar("select F_ErrorCount from T_Base_Device where F_DeviceIndex=11001")));
        }

        [Fact]
        public void TaskStatus_InventoryHandlesBothTaskTypes()
        {
            AgvCall.Warehouse("RUN", "Inventory");
            TestDb.Exec("insert into IO_RFID (STATION_CODE, put_flag) values ('12002', 1)");
            AgvCall.Task("HR5", "1", "05-03-04");
            // During inventory the load report also clears put_flag on the RFID row for station
            // 12002. The unload then stores the box and removes the task, as it does for an
            // inbound order.
            Assert.Equal("0", Report("tote_load", "HR5", "12004"));
            Assert.Equal(0, Convert.ToInt32(TestDb.Scalar("select put_flag from IO_RFID")));
            Assert.Equal("0", Report("tote_unload", "HR5", "05-03-04"));
            Assert.Equal(0, AgvCall.ManageTasks());
            Assert.Equal("HR5", TestDb.Scalar("select FPALLETBARCODE from ST_CELL"));
            // a failed upload keeps the task for the AGV's retry; a box without a task is answered
            AgvCall.Task("HR7", "1", "bad-cell");
            Assert.Equal("1", Report("tote_unload", "HR7", "bad-cell"));
            Assert.Equal(1, AgvCall.ManageTasks());
            Assert.Equal("0", Report("tote_load", "HR8", "12004"));
        }

        [Fact]
        public void ConveyorCalls_AnswerByTheConveyorsState()
        {
            // Unloading is allowed while conveyor 12003's cached SplitByte_0 is 0 and refused once
            // the test sets it to 1, because the endpoint reads the same cached device. A GET to a
            // POST endpoint gets a plain error text, and an unknown path gets an empty body.
            Assert.Contains("\"allow\":true", AgvCall.Post("HaiRouServerUrl", "conveyor/unloadContainerReq", new { slotCode = "1-1" }));
            BaseDeviceService.GetDeviceInfo(12003).SplitByte_0 = 1;
            JObject refused = JObject.Parse(AgvCall.Post("HaiRouServerUrl", "conveyor/unloadContainerReq", new { slotCode = "1-1" }));
            Assert.Equal("1", (string)refused["code"]);
            Assert.False((bool)refused["data"]["allow"]);
            Assert.Equal("success", (string)JObject.Parse(AgvCall.Post("HaiRouServerUrl", "conveyor/errorMesReport", new { code = "E1", msg = "jam" }))["msg"]);
            Assert.Equal("0", (string)JObject.Parse(AgvCall.Post("HaiRouServerUrl", "conveyor/unloadContainerFinish", new { slotCode = "1-1" }))["code"]);
            Assert.Equal("0", (string)JObject.Parse(AgvCall.Post("HaiRouServerUrl", "conveyor/loadContainerFinish", new { slotCode = "1-1" }))["code"]);
            Assert.Equal("不是POST请求或传入数据有误", AgvCall.Get("HaiRouServerUrl", "conveyor/loadContainerFinish"));
            Assert.Equal("", AgvCall.Post("HaiRouServerUrl", "conveyor/nothing", new { }));
        }

        [Fact]
        public void SendDataToAgv_CallsEachEndpointOfTheControlSystem()
        {
            // The tick stamp makes every task and container code new on each run. Sending or
            // cancelling the same code a second time, or reporting the same arrival twice, answers
            // "1", and a repeated single load answers "200" with an error message.
            string stamp = DateTime.Now.Ticks.ToString();
            Assert.Equal("kubot-7", SendDataToAgv.getRobotStatue("kubot-7").robotCode);
            Assert.Equal("0", SendDataToAgv.SendTaskToAgv("1", "12004", "05-03-02", "T" + stamp, "").code);
            Assert.Equal("1", SendDataToAgv.SendTaskToAgv("2", "05-03-02", "12004", "T" + stamp, "B1").code);
            Assert.Equal("0", SendDataToAgv.SendCancelToAgv("T" + stamp).code);
            Assert.Equal("1", SendDataToAgv.SendCancelToAgv("T" + stamp).code);
            var list = new List<task> { new task { taskCode = "L" + stamp, taskDescribe = new OutTaskDescribe { containerCode = "B2" } } };
            Assert.Equal("0", SendDataToAgv.SendTasksToAgv(list).code);
            var action = new HaiRouAPI.HaiRouModel.Inv.CreateActionTask { robotCode = "kubot-1", tasks = new List<HaiRouAPI.HaiRouModel.Inv.task> { new HaiRouAPI.HaiRouModel.Inv.task { taskCode = "A" + stamp } } };
            Assert.Equal("0", SendDataToAgv.SendTasksToAgv(action).code);
            Assert.Equal("0", SendDataToAgv.ContainerCreate("C" + stamp).code);
            Assert.Equal("0", SendDataToAgv.TestBoxArrive("1-2", "C" + stamp).code);
            Assert.Equal("1", SendDataToAgv.TestBoxArrive("1-2", "C" + stamp).code);
            Assert.Equal("0", SendDataToAgv.LetGo().code);
            Assert.Equal("0", SendDataToAgv.TestSingleLoadTask().code);
            ApplyResult refused = SendDataToAgv.TestSingleLoadTask();
            Assert.Equal("200", refused.code);
            Assert.Equal("容器到达接口失败", refused.msg);
            Assert.Equal("0", SendDataToAgv.TestSingleUnloadTask().code);
        }
    }
}
