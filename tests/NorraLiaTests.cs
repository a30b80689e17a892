/*
 * Drives the HTTP endpoints the AGV side calls, through an HttpServer started once for the class,
 * and the SendDataToAgv client. Each test clears tasks, seeds one IO_RFID row for 12002 with goods
 * and the split flag set, and loads device info so Goods can set SplitByte_0 of device 12004. Call
 * posts JSON through AgvCall to paths under "agv/" and parses the reply so tests can read success
 * and message. AgvCall.Warehouse, Task, Monitors and ManageTasks seed and count rows in the same
 * database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using GARVOZA.DataService;
using GARVOZA.NorraLia;
using GARVOZA.NorraLia.DalvaVikModel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GARVOZA.Tests
{
    public class NorraLiaTests
    {
        /// <summary>
        /// A static constructor runs once before the class is first used, so one server serves
        /// every test.
        /// </summary>
        static NorraLiaTests()
        {
            HttpServer.start();
        }

        public NorraLiaTests()
        {
            TestDb.ClearTasks();
            TestDb.Exec("delete from IO_RFID");
            TestDb.Exec("insert into IO_RFID (STATION_CODE, HAVE_GOODS, split_flag) values ('12002', 1, 1)");
            // Loads device info so GetDeviceInfo(12004) finds the device Goods writes to.
            BaseDeviceService.AddDeviceInfo();
        }

        static JObject Call(string path, object body)
        {
            return JObject.Parse(AgvCall.Post("NorraLiaServerUrl", "agv/" + path, body));
        }

        /// <summary>
        /// The tests use 1 for goods on the conveyor and 0 for none.
        /// </summary>
        static void Goods(int atConveyor)
        {
            BaseDeviceService.GetDeviceInfo(12004).SplitByte_0 = atConveyor;
        }

        [Fact]
        public void RequestDilivery_AllowedOnlyWithGoodsAtTheConveyor()
        {
            // With no running order, requestDilivery succeeds only while 12004 has goods and
            // otherwise returns the no-goods message.
            Goods(1);
            Assert.True((bool)Call("requestDilivery", new { cell = "12004", box = "NL1" })["success"]);
            Goods(0);
            JObject refused = Call("requestDilivery", new { cell = "12004", box = "NL1" });
            Assert.False((bool)refused["success"]);
            Assert.Equal("pick up location have not goods", (string)refused["message"]);

            // During an inventory order the IO_RFID split_flag must also be set; with it cleared
            // the request fails even with goods present.
            AgvCall.Warehouse("RUN", "Inventory");
            Goods(1);
            Assert.True((bool)Call("requestDilivery", new { cell = "12004", box = "NL1" })["success"]);
            TestDb.Exec("update IO_RFID set split_flag=0");
            Assert.False((bool)Call("requestDilivery", new { cell = "12004", box = "NL1" })["success"]);
        }

        [Fact]
        public void ConfirmAndStoreCalls_MoveTheMonitorTasks()
        {
            AgvCall.Warehouse("RUN", "Inventory");
            AgvCall.Task("NL2", "2", "05-03-02");
            // confirmDilivery is expected to remove the command-4 monitor tasks, set the command-5
            // task to status 1, and clear split_flag and HAVE_GOODS.
            Assert.True((bool)Call("confirmDilivery", new { cell = "12004", box = "NL2" })["success"]);
            Assert.Equal(0, AgvCall.Monitors(4));
            Assert.Equal(1, Convert.ToInt32(TestDb.Scalar("select F_Status from T_Monitor_Task where F_DeviceCommandIndex=5")));
            Assert.Equal("False|False", string.Join("|", TestDb.Table("select split_flag, HAVE_GOODS from IO_RFID").Rows[0].ItemArray));

            Goods(0);
            // requestStore needs the conveyor empty and answers the occupied message otherwise.
            // confirmStore removes the command-5 tasks and sets HAVE_GOODS back to 1.
            Assert.True((bool)Call("requestStore", new { cell = "12004", box = "NL2" })["success"]);
            Goods(1);
            Assert.Equal("destination has been occupied", (string)Call("requestStore", new { cell = "12004", box = "NL2" })["message"]);
            Assert.True((bool)Call("confirmStore", new { cell = "12004", box = "NL2" })["success"]);
            Assert.Equal(0, AgvCall.Monitors(5));
            Assert.Equal(1, Convert.ToInt32(TestDb.Scalar("select HAVE_GOODS from IO_RFID")));
        }

        [Fact]
        public void BoxNotifications_FinishTheTasks()
        {
            AgvCall.Task("NL3", "2", "05-03-03");
            // BoxTakenNotify removes the command-4 tasks and leaves the rest at status 2. For a
            // type "2" task, BoxReleasedNotify removes the command-5 tasks but keeps the manage
            // task.
            Assert.True((bool)Call("BoxTakenNotify", new { containerCode = "NL3" })["success"]);
            Assert.Equal(0, AgvCall.Monitors(4));
            Assert.Equal(2, Convert.ToInt32(TestDb.Scalar("select F_Status from T_Monitor_Task")));
            Assert.True((bool)Call("BoxReleasedNotify", new { containerCode = "NL3" })["success"]);
            Assert.Equal(0, AgvCall.Monitors(5));
            Assert.Equal(1, AgvCall.ManageTasks());

            TestDb.Exec("delete from T_Manage_Task");
            // For a type "1" in task, BoxReleasedNotify removes the manage task, and the test
            // expects an uploadStackIODet entry with LOC_NO 0216 to appear in the day's log
            // afterwards.
            AgvCall.Task("NL4", "1", "04-07-06");
            AgvCall.Warehouse("RUN", "In");
            string log = "D:\\调度与平台接口日志\\log" + "\\\\" + "WCS调用WMS" + "\\" + DateTime.Now.ToString("yyyyMMdd") + ".log";
            // read while sharing writes, so that LogUtil's own write of the entry is not refused
            Func<int> uploads = () =>
            {
                if (!File.Exists(log)) return 0;
                using (var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.GetEncoding("gb2312")))
                    return Regex.Matches(reader.ReadToEnd(), "uploadStackIODet[^方]*<LOC_NO>0216</LOC_NO>").Count;
            };
            int before = uploads();
            Assert.True((bool)Call("BoxReleasedNotify", new { containerCode = "NL4" })["success"]);
            Assert.Equal(0, AgvCall.ManageTasks());
            // The log entry may appear after the reply, so the test polls for up to 30 seconds for
            // the count to rise.
            Assert.True(SpinWait.SpinUntil(() => uploads() > before, 30000));
            Assert.True((bool)Call("BoxStatusNotify", new { containerCode = "NL4", status = "done" })["success"]);
            // A GET is answered with a fixed error text, and an unknown path gives an empty reply.
            Assert.Equal("不是POST请求或传入数据有误", AgvCall.Get("NorraLiaServerUrl", "agv/BoxStatusNotify"));
            Assert.Equal("", AgvCall.Post("NorraLiaServerUrl", "agv/nothing", new { }));
        }

        [Fact]
        public void SendDataToAgv_CreatesAppendsCompletesAndCancelsOrders()
        {
            // The created order's taskid must be positive, and the next created order gets taskid
            // plus one. Appending works until the order is completed and fails after. Cancelling
            // succeeds once, and a second cancel answers code "1".
            var boxes = new List<BoxList> { new BoxList { src = "05-03-02", dst = "12004", box = "NL5" } };
            CreateOrderResponse created = SendDataToAgv.SendOutOrInvTasksToAgv(new CreateOrder { orderno = "O1", appendflag = true, boxlist = boxes });
            Assert.True(created.success);
            int taskid = created.result.taskid;
            Assert.True(taskid > 0);
            Assert.Equal(taskid + 1, SendDataToAgv.SendFirstInTaskToAgv(new CreateOrder { orderno = "O2", boxlist = boxes }).result.taskid);
            Assert.True(SendDataToAgv.SendSuperaddTaskToAgv(new AppendOrder { taskid = taskid, boxlist = boxes }).success);
            Assert.Equal(taskid, SendDataToAgv.SendStopAppendTaskToAgv(new CompleteOrder { taskid = taskid }).result.taskid);
            Assert.False(SendDataToAgv.SendSuperaddTaskToAgv(new AppendOrder { taskid = taskid, boxlist = boxes }).success);
            Assert.True(SendDataToAgv.cancelAgvOrder(new CancelOrder { taskid = taskid }).success);
            Assert.Equal("1", SendDataToAgv.cancelAgvOrder(new CancelOrder { taskid = taskid }).code);
        }
    }
}
