/*
 * Exercises the warehouse order API in HouseBase, the platform notify classes and the StringUtil
 * and WCFHelper helpers against a test database reached through TestDb. The constructor resets
 * tasks and lookup tables and then seeds two cells, two lanes and two routes, so every test starts
 * from the same layout. Each Fact drives HouseBase or a notify class and then reads T_Manage_Task,
 * T_Warehouse and T_TASK_LIST back to check the effect. The shared house instance and the r field
 * carry the message of the last call, which Stop and the assertion messages read. The platform
 * tests expect a WMS service to answer at the configured URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Windows.Forms;
using CommonClassLib;
using GARVOZA.MdsAPI;
using GARVOZA.MdsAPI.Common;
using GARVOZA.MdsAPI.WCS;
using GARVOZA.MdsAPI.WMS;
using Xunit;

namespace GARVOZA.Tests
{
    /// <summary>
    /// Gives WCFHelper.Create a service contract to build a channel for in the last test.
    /// </summary>
    [ServiceContract]
    public interface IEcho
    {
        [OperationContract]
        string Echo(string text);
    }

    public class MdsApiTests
    {
        /// <summary>
        /// This is the text STOPTASK reports when a stop has to wait; Stop still expects the call
        /// itself to return true in that case.
        /// </summary>
        const string Busy = "正在停止，有未执行完的任务。";
        /// <summary>
        /// xUnit creates a new class instance for each Fact, so every test gets a fresh HouseBase
        /// and the constructor's reseeding runs before it.
        /// </summary>
        readonly HouseBase house = new HouseBase();
        /// <summary>
        /// Receives the out message of each HouseBase call, so Stop can compare it and asserts can
        /// show it as their failure message.
        /// </summary>
        string r;

        /// <summary>
        /// The order matters: tasks are cleared first, then the lookup tables, then the fixed
        /// cells, lane and routes are inserted. Lane 18001 has routes and lane 18002 has none,
        /// which the out-order test relies on for its routing failure.
        /// </summary>
        public MdsApiTests()
        {
            TestDb.ClearTasks();
            // Clearing these tables removes stations, RFID rows and vision rows left by earlier
            // tests, so each test adds only the rows it needs.
            foreach (var t in new[] { "T_Base_LaneInfo", "T_Base_Route", "T_Base_Stock_Station", "IO_RFID", "IO_VISION_DETAIL" })
                TestDb.Exec("delete from " + t);
            // WMS locations 0100 and 0421 are cells 05-03-02 (lane 18001, routes to 12032 and 12046) and 01-01-01 (lane 18002, no route)
            string cell = "insert into ST_CELL (FCELLCODE, FLaneWay, FStack, FCELLSTATUS) values (@p0, @p1, 11001, 0)";
            // Both cells belong to stack 11001 with status 0; the parameters fill @p0 and @p1 in
            // the order given.
            TestDb.Exec(cell, "05-03-02", 18001);
            TestDb.Exec(cell, "01-01-01", 18002);
            // Maps lane 18001 to stacker 11001, which the out test expects to find as FSTACK.
            TestDb.Exec("insert into T_Base_LaneInfo (F_LaneDeviceIndex, F_StackIndex) values (18001, 11001)");
            // Two routes leave the same lane. This lets the out test see whether the end device
            // follows the requested station 12032 or switches to 12046.
            TestDb.Exec("insert into T_Base_Route (F_RouteID, F_StartDevice, F_EndDevice) values (1, 18001, 12032), (2, 18001, 12046)");
        }

        /// <summary>
        /// Builds the location list with the pallet code "P" plus the location, so "0100" gives
        /// "P0100", which the in test reads back as FPALLETBARCODE. With no arguments the list is
        /// empty, which the error cases use.
        /// </summary>
        static List<HouseBase.LOCATION> Locs(params string[] wmsLocs)
        {
            return wmsLocs.Select(l => new HouseBase.LOCATION { LOC_NO = l, PALLET_CODE = "P" + l }).ToList();
        }

        /// <summary>
        /// Always reads the first row, so T_Warehouse must hold at least one row or Rows[0] throws.
        /// </summary>
        static DataRow Warehouse()
        {
            return TestDb.Table("select * from T_Warehouse").Rows[0];
        }

        /// <summary>
        /// Ordering by FID keeps rows in the order they were written, so Rows[0] is the first task
        /// and multi-location orders keep the order of their locations.
        /// </summary>
        static DataTable Tasks()
        {
            return TestDb.Table("select * from T_Manage_Task order by FID");
        }

        /// <summary>
        /// Uses object equality, so the columns must come back as strings that match exactly.
        /// </summary>
        static void AssertWarehouse(string taskNo, string type, string status)
        {
            DataRow w = Warehouse();
            Assert.Equal(taskNo, w["F_TASK_NO"]);
            Assert.Equal(type, w["F_TASK_TYPE"]);
            Assert.Equal(status, w["F_TASK_STATUS"]);
        }

        /// <summary>
        /// STOPTASK returns true both when the stop finishes, with an empty message, and when it
        /// must wait, with the Busy message.
        /// </summary>
        void Stop(string taskNo, string result)
        {
            Assert.True(house.STOPTASK(taskNo, out r));
            Assert.Equal(result, r);
        }

        /// <summary>
        /// Sums FREE_LOC_NUM over every lane in the platform reply, so one reserved location lowers
        /// the total by one. int.Parse throws if a count is not numeric; the xml is the assertion
        /// message so a failed call shows the reply.
        /// </summary>
        static int FreeLocations()
        {
            Assert.True(new getFreeLocNum().Notify(out string xml), xml);
            return XmlSerialization.DeSerialize<getFreeLocNum.DATA>(xml).LANE_LIST.Sum(l => int.Parse(l.FREE_LOC_NUM));
        }

        [Fact]
        public void Platform_CallsTheWmsServiceAndReadsItsReplies()
        {
            // Getting an in location is expected to reserve one, so the free total drops by one;
            // uploading an out for the same location gives it back.
            int free = FreeLocations();
            Assert.True(new getInStackLocation().Notify("IN1", "P1", "12002", out string xml), xml);
            string loc = XmlSerialization.DeSerialize<getInStackLocation.DATA>(xml).LOC_NO;
            // The returned location must already be in the two-digit WCS form, such as 05-03-02.
            Assert.Matches(@"^\d\d-\d\d-\d\d$", loc);
            Assert.Equal(free - 1, FreeLocations());
            // the WCS location goes back in the platform's form, which the platform accepts
            Assert.True(new uploadStackIODet().Notify("OUT1", "02", loc, out xml), xml);
            Assert.Equal(free, FreeLocations());

            // A check for location loc and box BOX1 is expected to answer BOX_TYPE "1".
            Assert.True(new getInOutCheckInfo().Notify("CHK1", "2", loc, "BOX1", "A|B", out xml), xml);
            Assert.Equal("1", XmlSerialization.DeSerialize<getInOutCheckInfo.DATA>(xml).BOX_TYPE);
            Assert.True(new uploadWhExceptionInfo().Notify("11001", "1号堆垛机", "货叉故障", "20240101 08:00:00", out xml), xml);
            // the platform's RESULT_FLAG 0 gives false
            Assert.False(new uploadWhExceptionInfo().Notify("11001", "1号堆垛机", "", "20240101 08:00:00", out xml));

            // Each name is looked up on PlatformBase by reflection and called with a parameter
            // string and an out reply. After Invoke the reply is read back from args[1]. A missing
            // method makes GetMethod return null, and the test then fails with an exception.
            var platform = new PlatformBase();
            foreach (string name in new[] { "getUserBind", "getEquipBoxBind", "getEmptyBoxPos", "getBoxBarCode", "taskStart" })
            {
                // The null slot stands for the out parameter and holds the reply after the call.
                var args = new object[] { "<PARA><WH_ID>1</WH_ID></PARA>", null };
                Assert.True((bool)typeof(PlatformBase).GetMethod(name).Invoke(platform, args), name + ": " + args[1]);
                Assert.Contains("<RESULT_FLAG>1</RESULT_FLAG>", (string)args[1]);
            }
        }

        [Fact]
        public void Platform_UnreachableGivesFalse()
        {
            // A PlatformBase is built first, so any setup it does to the static URL happens before
            // that value is saved and replaced.
            new PlatformBase();
            FieldInfo url = typeof(PlatformBase).GetField("_PlatformUrl", BindingFlags.NonPublic | BindingFlags.Static);
            object saved = url.GetValue(null);
            // Nothing listens on port 1 of the loopback address, so the call fails and Notify is
            // expected to return false rather than throw. The finally block puts the static URL
            // back because other tests share it.
            url.SetValue(null, "http://127.0.0.1:1/WmsService.asmx?wsdl");
            try
            {
                Assert.False(new getFreeLocNum().Notify(out _));
            }
            finally
            {
                url.SetValue(null, saved);
            }
        }

        [Fact]
        public void StartIn_CreatesTheTaskAndQueuesOtherOrders()
        {
            // An IO_RFID row for 12002 makes that station known; 12099 has no row and is refused.
            TestDb.Exec("insert into IO_RFID (STATION_CODE) values ('12002')");
            Assert.False(house.START_INTASK("1", "02", "3", "IN0", "12099", "", Locs(), "", out r));
            Assert.Equal("未找到入库站台", r);
            // With an empty location list the order is accepted and recorded in T_Warehouse, but
            // no T_Manage_Task row is written.
            Assert.True(house.START_INTASK("1", "02", "3", "IN0", "12002", "", Locs(), "", out r), r);
            AssertWarehouse("IN0", "In", "RUN");
            Assert.Empty(Tasks().Rows);
            // Setting F_TASK_NO back to '0' frees the warehouse, so the next order is taken as new
            // rather than queued.
            TestDb.Exec("update T_Warehouse set F_TASK_NO='0'");

            // WMS location 0100 becomes cell 05-03-02, and the in task gets FCONTROLTASKTYPE "1".
            // The third argument "3" ends up in F_EQUIP_LEFT.
            Assert.True(house.START_INTASK("1", "02", "3", "IN1", "12001", "", Locs("0100"), "<in/>", out r), r);
            DataRow task = Tasks().Rows[0];
            Assert.Equal("IN1", task["FMANAGEID"]);
            Assert.Equal("P0100", task["FPALLETBARCODE"]);
            Assert.Equal("05-03-02", task["FENDCELL"]);
            Assert.Equal("1", task["FCONTROLTASKTYPE"]);
            AssertWarehouse("IN1", "In", "RUN");
            Assert.Equal("3", Warehouse()["F_EQUIP_LEFT"]);

            // the running order again changes nothing; another order waits in T_TASK_LIST
            Assert.True(house.START_INTASK("1", "02", "3", "IN1", "12001", "", Locs("0100"), "<in/>", out r));
            Assert.Single(Tasks().Rows);
            // While IN1 runs, an out order is queued: r names the running order, and the order's
            // xml is kept in XMLIN.
            Assert.True(house.START_OUTTASK("1", "02", "OUT2", "12032", "", Locs("0100"), "<out/>", out r));
            Assert.Contains("IN1", r);
            DataRow queued = TestDb.Table("select * from T_TASK_LIST").Rows[0];
            Assert.Equal("OUT2", queued["TASK_NO"]);
            Assert.Equal("Waiting", queued["TASK_STATUS"]);
            Assert.Equal("<out/>", queued["XMLIN"]);
            Assert.True(house.START_INVENTORYTASK("1", "02", "INV3", Locs("0100"), "", out r));
            Assert.True(house.STARTARRANGETASK("1", "02", "A4", "1", Locs("0100"), "", out r));
            // METHOD_NAME records which API each queued order came through, in arrival order by
            // TASK_ID.
            Assert.Equal(new object[] { "START_OUTTASK", "START_INVENTORYTASK", "STARTARRANGETASK" }, TestDb.Table("select METHOD_NAME from T_TASK_LIST order by TASK_ID").Rows.Cast<DataRow>().Select(row => row[0]));

            // stopping a queued order marks it stopped; then it is no longer found
            Stop("OUT2", "");
            // Stopping a queued order only marks its row stopped and leaves the running IN1
            // untouched. A second STOPTASK for it returns false because stopped rows are no longer
            // matched.
            Assert.Equal("stopped", TestDb.Scalar("select TASK_STATUS from T_TASK_LIST where TASK_NO='OUT2'"));
            Assert.False(house.STOPTASK("OUT2", out r));
            Assert.Equal("未找到对应任务。", r);
            AssertWarehouse("IN1", "In", "RUN");
        }

        [Fact]
        public void StartOut_WritesRoutedTasksAndFlipsTheStation()
        {
            // An out order with no locations is refused before anything is written.
            Assert.False(house.START_OUTTASK("1", "05", "O1", "12032", "S1", Locs(), "", out r));
            Assert.Equal("出库下发的货位号为空！", r);
            // A vision detail row that a successful out order is expected to delete, which the
            // count at the end checks.
            TestDb.Exec("insert into IO_VISION_DETAIL () values ()");
            // Equip type 05 with station 12032 is expected to route to the other end device,
            // 12046, with SENDOUT_TYPE 1. Cell 05-03-02 gives start column 3 and start layer 2.
            Assert.True(house.START_OUTTASK("1", "05", "O1", "12032", "S1", Locs("0100"), "", out r), r);
            DataRow task = Tasks().Rows[0];
            Assert.Equal(18001, Convert.ToInt32(task["FSTARTDEVICE"]));
            Assert.Equal("05-03-02", task["FSTARTCELL"]);
            Assert.Equal(12046, Convert.ToInt32(task["FENDDEVICE"]));
            Assert.Equal(11001, Convert.ToInt32(task["FSTACK"]));
            Assert.Equal(3, Convert.ToInt32(task["FStartCol"]));
            Assert.Equal(2, Convert.ToInt32(task["FStartLayer"]));
            Assert.Equal(1, Convert.ToInt32(task["SENDOUT_TYPE"]));
            AssertWarehouse("O1", "Out", "RUN");
            Assert.Equal("S1", Warehouse()["F_IO_WH_SORT_CODE"]);
            Assert.Equal(0L, TestDb.Scalar("select count(*) from IO_VISION_DETAIL"));
            // The equip-type 05 station row reads 0 after O1 and 1 after the later 05 order O3.
            Assert.Equal(0, TestDb.Scalar("select change_station from T_Base_Stock_Station where equip_type='05'"));

            // Tasks are cleared and the warehouse is freed between orders, so each START_OUTTASK
            // is handled as a new order.
            TestDb.Exec("delete from T_Manage_Task");
            TestDb.Exec("update T_Warehouse set F_TASK_NO='0'");
            // Equip type 03 keeps the requested station 12032 as the end device and gets
            // SENDOUT_TYPE 2.
            Assert.True(house.START_OUTTASK("1", "03", "O2", "12032", "", Locs("0100"), "", out r), r);
            task = Tasks().Rows[0];
            Assert.Equal(12032, Convert.ToInt32(task["FENDDEVICE"]));
            Assert.Equal(2, Convert.ToInt32(task["SENDOUT_TYPE"]));
            TestDb.Exec("update T_Warehouse set F_TASK_NO='0'");
            Assert.True(house.START_OUTTASK("1", "05", "O3", "12032", "", Locs("0100"), "", out r), r);
            Assert.Equal(1, TestDb.Scalar("select change_station from T_Base_Stock_Station where equip_type='05'"));

            TestDb.Exec("update T_Warehouse set F_TASK_NO='0'");
            // Location 0421 is cell 01-01-01 on lane 18002, which has no route, so it gets the
            // route error. Location 0001 has no seeded cell, so it gets the missing-cell error.
            // Neither failure takes the warehouse, so F_TASK_NO stays "0".
            Assert.False(house.START_OUTTASK("1", "02", "O4", "12032", "", Locs("0421"), "", out r));
            Assert.Equal("起始位置和结束位置不在有效路径的范围内！", r);
            Assert.False(house.START_OUTTASK("1", "02", "O4", "12032", "", Locs("0001"), "", out r));
            Assert.Equal("起始位置和起始货位编码在数据库中没有记录或货位不可用！", r);
            Assert.Equal("0", Warehouse()["F_TASK_NO"]);
        }

        [Fact]
        public void Inventory_WritesCountTasksAndStopsWhenThePendingOnesAreGone()
        {
            // An inventory order with no locations is refused with its own empty-list message.
            Assert.False(house.START_INVENTORYTASK("1", "02", "INV1", Locs(), "", out r));
            Assert.Equal("盘库下发的货位号为空！", r);
            // One count task of type "5" is written for each location, in the given order. The
            // cell on lane 18002 gets start device 18002 and end device 0.
            Assert.True(house.START_INVENTORYTASK("1", "02", "INV1", Locs("0100", "0421"), "", out r), r);
            DataTable tasks = Tasks();
            Assert.Equal(new object[] { "05-03-02", "01-01-01" }, tasks.Rows.Cast<DataRow>().Select(t => t["FSTARTCELL"]));
            Assert.All(tasks.Rows.Cast<DataRow>(), t => Assert.Equal("5", t["FCONTROLTASKTYPE"]));
            Assert.Equal(18002, Convert.ToInt32(tasks.Rows[1]["FSTARTDEVICE"]));
            Assert.Equal(0, Convert.ToInt32(tasks.Rows[1]["FENDDEVICE"]));
            AssertWarehouse("INV1", "Inventory", "RUN");

            // a task already split into device tasks stays and the stop waits; pending ones go
            TestDb.Exec("update T_Manage_Task set FIntoStepOK='1' where FSTARTCELL='05-03-02'");
            Stop("INV1", Busy);
            Assert.Single(Tasks().Rows);
            AssertWarehouse("INV1", "Inventory", "STOPPING");
            TestDb.Exec("delete from T_Manage_Task");
            // An RFID row whose SOURCE_CELL_CODE is one of the order's cells also holds the stop.
            // Once that code is cleared, the stop finishes and the warehouse returns to "0", ""
            // and FREE.
            TestDb.Exec("insert into IO_RFID (STATION_CODE, SOURCE_CELL_CODE) values ('12004', '05-03-02')");
            Stop("INV1", Busy);
            TestDb.Exec("update IO_RFID set SOURCE_CELL_CODE=''");
            Stop("INV1", "");
            AssertWarehouse("0", "", "FREE");
        }

        [Fact]
        public void ArrangeAndPack_RecordTheOrderAndThePackTask()
        {
            // An arrange order with no locations is refused with its own empty-list message.
            Assert.False(house.STARTARRANGETASK("1", "02", "A1", "1", Locs(), "", out r));
            Assert.Equal("整理下发的货位号为空！", r);
            Assert.True(house.STARTARRANGETASK("1", "02", "A1", "1", Locs("0100"), "", out r), r);
            AssertWarehouse("A1", "Arrange", "RUN");
            // Stopping an arrange order returns an empty message but leaves the warehouse at RUN.
            Stop("A1", "");
            AssertWarehouse("A1", "Arrange", "RUN");

            // PACKTASK writes a manage task for the box from 12001 to 12004 with FLANEWAY -1,
            // under the arrange order's number A1.
            Assert.True(house.PACKTASK("A1", "BOX1", out r), r);
            DataRow task = Tasks().Rows[0];
            Assert.Equal("BOX1", task["FPALLETBARCODE"]);
            Assert.Equal(12001, Convert.ToInt32(task["FSTARTDEVICE"]));
            Assert.Equal(12004, Convert.ToInt32(task["FENDDEVICE"]));
            Assert.Equal(-1, Convert.ToInt32(task["FLANEWAY"]));
        }

        [Fact]
        public void StopIn_WaitsForStationGoodsAndTasks()
        {
            Assert.True(house.START_INTASK("1", "02", "1", "IN1", "12001", "", Locs("0100"), "", out r), r);
            // The stop waits while the PLC row bound to 12046 carries a barcode, then while a
            // manage task remains, and only then frees the warehouse.
            TestDb.Exec("update T_Base_PLC_Ask set F_Barcode='B1' where F_BindingDevice=12046");
            Stop("IN1", Busy);
            AssertWarehouse("IN1", "In", "STOPPING");
            TestDb.Exec("update T_Base_PLC_Ask set F_Barcode=''");
            Stop("IN1", Busy);
            TestDb.Exec("delete from T_Manage_Task");
            Stop("IN1", "");
            AssertWarehouse("0", "", "FREE");
        }

        [Fact]
        public void StopOut_DropsUnsplitTasksAndFreesWhenThePlatformIsEmpty()
        {
            Assert.True(house.START_OUTTASK("1", "02", "O1", "12032", "", Locs("0100"), "", out r), r);
            // With a split task the stop reports Busy and keeps the task.
            TestDb.Exec("update T_Manage_Task set FIntoStepOK='1'");
            Stop("O1", Busy);
            Assert.Single(Tasks().Rows);
            AssertWarehouse("O1", "Out", "STOPPING");
            TestDb.Exec("update T_Manage_Task set FIntoStepOK='0'");
            // Once the task is no longer split it is dropped, but goods flagged at 12032 keep the
            // order STOPPING until the flag is cleared.
            TestDb.Exec("update T_Base_PLC_Ask set F_HAVE_GOODS=true where F_BindingDevice=12032");
            Stop("O1", Busy);
            Assert.Empty(Tasks().Rows);
            AssertWarehouse("O1", "Out", "STOPPING");
            TestDb.Exec("update T_Base_PLC_Ask set F_HAVE_GOODS=false");
            Stop("O1", "");
            AssertWarehouse("0", "", "FREE");
        }

        [Fact]
        public void EquipStatus_AnswersDevicesOrAFormatError()
        {
            // A valid WH_ID request is expected to list devices, including 12032 with its station
            // name.
            Assert.True(new getWhEquipStatus().Notify("<PARA><WH_ID>1</WH_ID></PARA>", out string xml), xml);
            var data = XmlSerialization.DeSerialize<getWhEquipStatus.DATA>(xml);
            Assert.Equal("1", data.RESULT_FLAG);
            Assert.Contains(data.DETAIL_LIST, d => d.DEVICE_NO == "12032" && d.DEVICE_NAME == "12032出库站台");

            // A malformed "<PARA>" returns false with RESULT_FLAG 0, the format-error text and an
            // empty device list.
            Assert.False(new getWhEquipStatus().Notify("<PARA>", out xml));
            data = XmlSerialization.DeSerialize<getWhEquipStatus.DATA>(xml);
            Assert.Equal("0", data.RESULT_FLAG);
            Assert.Equal("入参错误（格式错误）", data.ERROR_INFO);
            Assert.Empty(data.DETAIL_LIST);

            // InvokeHouse dispatches by method name and gives the same device list.
            Assert.True(house.InvokeHouse("getWhEquipStatus", "<PARA><WH_ID>1</WH_ID></PARA>", out xml), xml);
            Assert.Contains(XmlSerialization.DeSerialize<getWhEquipStatus.DATA>(xml).DETAIL_LIST, d => d.DEVICE_NO == "12004");
        }

        [Fact]
        public void LocationNumbers_ConvertBothWays()
        {
            // Worked pairs: 0100 maps to 05-03-02 and back, 84 maps to 06-12-07 and 504 maps to
            // 01-12-07. Every number from 1 to 504 must survive the round trip as its four-digit
            // form.
            Assert.Equal("05-03-02", Base.getWCS_LOC_NO("0100"));
            Assert.Equal("0100", Base.getWMS_LOC_NO("05-03-02"));
            Assert.Equal("06-12-07", Base.getWCS_LOC_NO("84"));
            Assert.Equal("01-12-07", Base.getWCS_LOC_NO("504"));
            Assert.All(Enumerable.Range(1, 504), n => Assert.Equal(n.ToString("0000"), Base.getWMS_LOC_NO(Base.getWCS_LOC_NO(n.ToString()))));
            // Empty input maps to empty output in both directions, while a non-numeric WMS number
            // throws FormatException.
            Assert.Equal("", Base.getWCS_LOC_NO(""));
            Assert.Equal("", Base.getWMS_LOC_NO(""));
            Assert.Throws<FormatException>(() => Base.getWCS_LOC_NO("A1"));
        }

        [Fact]
        public void StringUtil_PinyinSplitAndRows()
        {
            // Only Chinese characters give letters: "1号" yields "", and AddFirstPinyin leaves
            // "abc" unchanged.
            Assert.Equal("Z", StringUtil.GetFirstPinyin("中国"));
            Assert.Equal("zgckj1", StringUtil.GetChineseSpell("中国仓库机1"));
            Assert.Equal("D堆垛机", StringUtil.AddFirstPinyin("堆垛机"));
            Assert.Equal("abc", StringUtil.AddFirstPinyin("abc"));
            Assert.Equal("", StringUtil.GetFirstPinyin("1号"));
            // "btn_Save_1" split on '_' gives "Save" at index 1. "btnSave" has no part at index 2,
            // and the expected result is the whole input.
            Assert.Equal("Save", StringUtil.GetSplitStr("btn_Save_1", new[] { '_' }, 1));
            Assert.Equal("btnSave", StringUtil.GetSplitStr("btnSave", new[] { '_' }, 2));

            // With a null table AddAll returns a new table whose first row name is "-". With an
            // existing table it returns the same instance and puts the hashtable's row before the
            // existing "A".
            DataTable added = StringUtil.AddAll(null, new Hashtable());
            Assert.Equal("-", added.Rows[0]["name"]);
            var table = new DataTable();
            table.Columns.Add("name");
            table.Rows.Add("A");
            Assert.Same(table, StringUtil.AddAll(table, new Hashtable { { "name", "全部" } }));
            Assert.Equal(new object[] { "全部", "A" }, table.Rows.Cast<DataRow>().Select(row => row["name"]));
        }

        [Fact]
        public void StringUtil_ConfigControlsListsAndInvoke()
        {
            // UseAppConfig points configuration at the test settings, and a missing key is
            // expected to throw InvalidOperationException.
            TestDb.UseAppConfig();
            Assert.Equal("http://127.0.0.1:8090/WmsService.asmx?wsdl", StringUtil.GetConfig("PlatformUrl"));
            Assert.Throws<InvalidOperationException>(() => StringUtil.GetConfig("NoSuchKey"));
            // A throwaway config with four keys is written. SetConfig must change only DarkCasket,
            // so "value=\"9\"" appears exactly once; a missing file gives false and a message.
            File.WriteAllText("MdsApiTests.config", "<configuration><appSettings><add key=\"DarkCasket\" value=\"0\" /><add key=\"DarkCasketSize\" value=\"1\" /><add key=\"DarkCasketSum\" value=\"2\" /><add key=\"HostName\" value=\"h\" /></appSettings></configuration>");
            Assert.True(StringUtil.SetConfig("MdsApiTests.config", "DarkCasket", "9", out r), r);
            Assert.Equal(1, File.ReadAllText("MdsApiTests.config").Split(new[] { "value=\"9\"" }, StringSplitOptions.None).Length - 1);
            Assert.False(StringUtil.SetConfig("NoSuchFile.config", "HostName", "x", out r));
            Assert.NotEmpty(r);

            // GetControls searches nested containers by name prefix in control order, so txtName
            // inside the group comes before txtCode. GetControl finds nested controls, and when
            // nothing matches it returns a control with an empty Name rather than null.
            var panel = new Panel();
            var group = new GroupBox { Name = "grpMain" };
            var name = new TextBox { Name = "txtName" };
            var code = new TextBox { Name = "txtCode" };
            group.Controls.Add(name);
            panel.Controls.Add(group);
            panel.Controls.Add(code);
            Assert.Equal(new Control[] { name, code }, StringUtil.GetControls(panel, "txt", new List<Control>()));
            Assert.Same(name, StringUtil.GetControl(panel, "txtName"));
            Assert.Same(code, StringUtil.GetControl(panel, "txtCode"));
            Assert.Equal("", StringUtil.GetControl(panel, "none").Name);

            // ListToDataTable makes one row per item, and DataTableToList maps columns back by
            // property name.
            var lanes = new List<PlatformBase.LANE> { new PlatformBase.LANE { LANE_NO = "1", FREE_LOC_NUM = "83" }, new PlatformBase.LANE { LANE_NO = "2", FREE_LOC_NUM = "84" } };
            DataTable dt = StringUtil.ListToDataTable(lanes);
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("84", StringUtil.DataTableToList<PlatformBase.LANE>(dt, new Hashtable())[1].FREE_LOC_NUM);
            // A hashtable entry maps property FREE_LOC_NUM to column LANE_NO, so the second row
            // yields "2" instead of "84".
            Assert.Equal("2", StringUtil.DataTableToList<PlatformBase.LANE>(dt, new Hashtable { { "FREE_LOC_NUM", "LANE_NO" } })[1].FREE_LOC_NUM);
            // An empty list gives a table with no columns, and an int? property becomes an int
            // column.
            Assert.Empty(StringUtil.ListToDataTable(new List<PlatformBase.LANE>()).Columns);
            Assert.Equal(typeof(int), StringUtil.ListToDataTable(new List<Tuple<int?>> { Tuple.Create((int?)5) }).Columns[0].DataType);

            // Invoke calls a method by type and method name with the listed arguments and returns
            // its out message in r. PACKTASK writes task T9, and STOPTASK for an unknown order
            // returns false.
            Assert.True(new StringUtil().Invoke("GARVOZA.MdsAPI.HouseBase", "PACKTASK", new List<object> { "T9", "BOX9" }, out r), r);
            Assert.Equal("T9", Tasks().Rows[0]["FMANAGEID"]);
            Assert.False(new StringUtil().Invoke("GARVOZA.MdsAPI.HouseBase", "STOPTASK", new List<object> { "NOSUCH" }, out r));
            Assert.Equal("未找到对应任务。", r);
        }

        [Fact]
        public void WcfHelper_BuildsBindingsAndChannels()
        {
            // The name "WSHttpBinding" is expected to give a BasicHttpBinding with no security and
            // a 65535000-byte message limit. "basicHttpBinding" gives a 301-second send timeout.
            var ws = Assert.IsType<BasicHttpBinding>(WCFHelper.CreateBinding("WSHttpBinding"));
            Assert.Equal(BasicHttpSecurityMode.None, ws.Security.Mode);
            Assert.Equal(65535000, ws.MaxReceivedMessageSize);
            Assert.Equal(TimeSpan.FromSeconds(301), Assert.IsType<BasicHttpBinding>(WCFHelper.CreateBinding("basicHttpBinding")).SendTimeout);
            Assert.Equal(SecurityMode.None, Assert.IsType<NetTcpBinding>(WCFHelper.CreateBinding("NetTcpBinding")).Security.Mode);
            Assert.IsType<NetNamedPipeBinding>(WCFHelper.CreateBinding("NetNamedPipeBinding"));
            Assert.IsType<WSDualHttpBinding>(WCFHelper.CreateBinding("WSDualHttpBinding"));
            Assert.IsType<WSFederationHttpBinding>(WCFHelper.CreateBinding("WSFederationHttpBinding"));
            // An unknown name gives null, and a null name throws NullReferenceException.
            Assert.Null(WCFHelper.CreateBinding("UdpBinding"));
            Assert.Throws<NullReferenceException>(() => WCFHelper.CreateBinding(null));

            // Only checks that a channel object comes back for the address.
            Assert.NotNull(WCFHelper.Create<IEcho>("http://127.0.0.1:8090/Echo.svc"));
        }
    }
}
