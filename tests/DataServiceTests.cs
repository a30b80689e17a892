/*
 * Tests the data-service layer against the test database: the cached device, error and IO-status
 * catalogues, task creation through ManageTaskService, the lookup services, and the double-fork
 * helpers of CGeneralFunction that decide whether two monitor commands can be carried out together
 * by one stacker, lift or gate. The constructor clears tasks and lookup tables, inserts a stacker
 * of kind 1, a lift of kind 2 and a gate of kind 6, and then reloads the caches so that they
 * include these devices. The double-fork tests build a pair of tasks and monitors with Pair, then
 * change single columns so that one condition flips at a time.
 */
using System;
using System.Data;
using GARVOZA.DataService;
using GARVOZA.Model;
using Xunit;

namespace GARVOZA.Tests
{
    public class DataServiceTests
    {
        /// <summary>
        /// The stacker and the lift share DBW1 address 200, which is how GetUpAndDownDevices finds
        /// one from the other; the gate has address 300 of its own.
        /// </summary>
        const int Stacker = 91001, Lift = 92001, Gate = 96001;

        public DataServiceTests()
        {
            TestDb.ClearTasks();
            foreach (var t in new[] { "T_Base_Device_State", "T_Base_LaneInfo", "T_ITEMTASKTYPE", "T_Base_AGV_Gate" })
                TestDb.Exec("delete from " + t);
            TestDb.Exec("delete from T_Base_Device where F_DeviceIndex in (@p0, @p1, @p2)", Stacker, Lift, Gate);
            string insert = "insert into T_Base_Device (F_DeviceIndex, F_DeviceKindIndex, F_DBW1Address, F_IfCorrelDoubleFork, F_DoubleForkDetect) values (@p0, @p1, @p2, '1', '1')";
            TestDb.Exec(insert, Stacker, 1, 200);
            TestDb.Exec(insert, Lift, 2, 200);
            TestDb.Exec(insert, Gate, 6, 300);
            // The caches are loaded only after the inserts, so they include the three test devices
            // as they stand at this moment.
            IOControlService.AddIOControlStatus();
            BaseDeviceService.AddDeviceInfo();
        }

        [Fact]
        public void DeviceCache_LoadsDevicesAndKeepsRuntimeState()
        {
            // Conveyor 12004 comes from the standing device table: kind 2, DBW1 address 8, no DBW2
            // address (-1), split byte 1, its connection text and key-device flag '0'.
            MDevice conveyor = BaseDeviceService.GetDeviceInfo(12004);
            Assert.Equal(2, conveyor.DeviceKind);
            Assert.Equal(8, conveyor.Dbw1Address);
            Assert.Equal(-1, conveyor.Dbw2Address);
            Assert.Equal(1, conveyor.SplitByte);
            Assert.Equal("S7:[S7 connection_1]", conveyor.S7Connection);
            Assert.Equal('0', conveyor.IfKeyDevice);
            Assert.Equal(2.00m, BaseDeviceService.GetDeviceInfo(65534).Dbw2Getlength);
            Assert.Equal(1, BaseDeviceService.GetDeviceKindIdx(Stacker));
            Assert.Equal("0", BaseDeviceService.GetSendOutDetect(Stacker));

            // Each Set call passes a fresh MDevice that holds only the index and the changed
            // fields. The changes still appear on the conveyor object read earlier, because
            // GetDeviceInfo hands out the cached instance itself and the setters update that
            // instance.
            BaseDeviceService.SetDeviceInfo(new MDevice { DeviceIndex = 12004, RunState = 3, TaskNo = 42, Barcode = "B1", HaveGoods = true });
            BaseDeviceService.SetDeviceLastRunState(new MDevice { DeviceIndex = 12004, LastRunState = 2 });
            BaseDeviceService.SetDeviceMessage(new MDevice { DeviceIndex = 12004, ReturnMessage = new[] { 9 } });
            Assert.Equal(3, conveyor.RunState);
            Assert.Equal(42, conveyor.TaskNo);
            Assert.Equal("B1", conveyor.Barcode);
            Assert.True(conveyor.HaveGoods);
            Assert.Equal(2, conveyor.LastRunState);
            Assert.Equal(new[] { 9 }, conveyor.ReturnMessage);

            // An index that is not in the cache gives null from GetDeviceInfo and an empty string
            // from GetSendOutDetect.
            Assert.Null(BaseDeviceService.GetDeviceInfo(1));
            Assert.Throws<NullReferenceException>(() => BaseDeviceService.GetDeviceKindIdx(1));
            Assert.Equal("", BaseDeviceService.GetSendOutDetect(1));
        }

        [Fact]
        public void ErrorCatalogue_KeysByKindAndCodeFromCode30()
        {
            // AddDeviceErrors keys each error by its device kind followed by its device error
            // code, so kind 1 and code 30 are found at 130. The row with code 29 is not loaded,
            // because only codes from 30 upward enter the catalogue, so 129 gives null.
            string insert = "insert into T_Base_Device_State (F_ErrorIndex, F_DeviceKindIndex, F_DeviceErrorIndex, F_ErrorName, F_ErrorLevel, F_ManageStatus) values (@p0, 1, @p1, @p2, 2, 0)";
            TestDb.Exec(insert, 1, 30, "货叉故障");
            TestDb.Exec(insert, 2, 29, "ignored");
            BaseDeviceService.AddDeviceErrors();
            MError error = BaseDeviceService.GetErrorInfo(130);
            Assert.Equal("货叉故障", error.ErrorName);
            Assert.Equal(2, error.ErrorLevel);
            Assert.Null(BaseDeviceService.GetErrorInfo(129));
        }

        [Fact]
        public void IOControlStatus_LooksCodesUp()
        {
            // Statuses are found by name in the cache that AddIOControlStatus filled; both an
            // unknown name and null give null.
            MIOControlStatus finish = IOControlService.GetIOControlStatus("TASKFINISH");
            Assert.Equal(14, finish.StatusID);
            Assert.Equal("任务正常结束", finish.Remark);
            Assert.Null(IOControlService.GetIOControlStatus("NOSUCH"));
            Assert.Null(IOControlService.GetIOControlStatus(null));
            Assert.Equal(25, CGeneralFunction.STACKEMPTYOUTPUTDOUBLE);
        }

        static DataRow Task(string barcode)
        {
            return TestDb.Table("select * from T_Manage_Task where FPALLETBARCODE=@p0", barcode).Rows[0];
        }

        [Fact]
        public void ManageTask_CreateMoveWritesTheTaskAndRefusesBadInput()
        {
            // The end cell 01-04-05 resolves to lane 18001 as FENDDEVICE, with column 4 and layer
            // 5, and the task gets kind 1. The following overloads add a task level of 3 with the
            // cell as start, and an integer before the type together with pickup type "3", stored
            // as 3.
            TestDb.Exec("insert into ST_CELL (FCELLCODE, FLaneWay, FStack) values ('01-04-05', 18001, 11001)");
            var mts = new ManageTaskService();
            Assert.True(mts.CreateMove("T1", "1", "12001", "01-04-05", "P1", out string r), r);
            DataRow row = Task("P1");
            Assert.Equal(1, Convert.ToInt32(row["F_ManageTaskKindIndex"]));
            Assert.Equal(18001, Convert.ToInt32(row["FENDDEVICE"]));
            Assert.Equal(4, Convert.ToInt32(row["FEndCol"]));
            Assert.Equal(5, Convert.ToInt32(row["FEndLayer"]));
            Assert.True(mts.CreateMove("T1", "1", "01-04-05", "12002", "P2", 3, out r), r);
            Assert.Equal("01-04-05", Task("P2")["FSTARTCELL"].ToString());
            Assert.Equal(3, Convert.ToInt32(Task("P2")["FTASKLEVEL"]));
            Assert.True(mts.CreateMove("T1", 2, "1", "12001", "12002", "P3", 5, "3", true, false, out r), r);
            Assert.Equal(3, Convert.ToInt32(Task("P3")["PICKUP_TYPE"]));

            // Each refusal returns false with a message in the out string: a pallet that already
            // has a task, the pickup type "x", and start or end codes that match no cell.
            Assert.False(mts.CreateMove("T2", "1", "12001", "12002", "P1", out r));
            Assert.Equal("此托盘任务已存在。", r);
            Assert.False(mts.CreateMove("T2", "1", "12001", "12002", "P4", 0, "x", false, false, out r));
            Assert.Equal("送货方式无效", r);
            Assert.False(mts.CreateMove("T2", "1", "12001", "09-09-09", "P5", out r));
            Assert.Contains("终点位置", r);
            Assert.False(mts.CreateMove("T2", "1", "09-09-09", "12001", "P6", out r));
            Assert.Contains("起点位置", r);
        }

        [Fact]
        public void ManageTask_CounterWrapsAfter9997AndMovesOn()
        {
            // Works as the static helper does: from a stored 9996 the three tasks get FID 9997, 1
            // and 2.
            TestDb.Exec("update T_Base_Manage_Task_Index_Auto_Task set F_ManageTaskIndex=9996");
            var mts = new ManageTaskService();
            foreach (string p in new[] { "P1", "P2", "P3" }) Assert.True(mts.CreateMove("T", "1", "12001", "12002", p, out _));
            Assert.Equal(9997, Convert.ToInt32(Task("P1")["FID"]));
            Assert.Equal(1, Convert.ToInt32(Task("P2")["FID"]));
            Assert.Equal(2, Convert.ToInt32(Task("P3")["FID"]));
        }

        [Fact]
        public void ManageTask_LastBoxMarksOpenTasksToTheBoundStation()
        {
            // A last-box move to station 12046 sets LAST_BOX_REMARK 3 on every task to that
            // station, including the earlier P1, while the task to 12002 keeps its null.
            var mts = new ManageTaskService();
            Assert.True(mts.CreateMove("T", "1", "12001", "12046", "P1", out _));
            Assert.True(mts.CreateMove("T", "1", "12001", "12002", "P2", out _));
            Assert.True(mts.CreateMove("T", "1", "12001", "12046", "P3", true, out string r), r);
            Assert.Equal(3, Convert.ToInt32(Task("P1")["LAST_BOX_REMARK"]));
            Assert.Equal(3, Convert.ToInt32(Task("P3")["LAST_BOX_REMARK"]));
            Assert.Equal(DBNull.Value, Task("P2")["LAST_BOX_REMARK"]);
        }

        [Fact]
        public void ManageTask_LooksTypesAndExceptionNumbersUp()
        {
            // With equipment type '03' the task just created, FID 1, has type index 2, and an
            // unknown id gives 0. The exception number reads -1 while FExceptionNO is unset and
            // the stored 12 once it is set, but passing 0 instead of 1 as the second argument
            // still gives -1.
            TestDb.Exec("update T_Warehouse set F_EQUIP_TYPE='03'");
            var mts = new ManageTaskService();
            Assert.True(mts.CreateMove("T", "1", "12001", "12002", "P1", out _));
            Assert.Equal(2, mts.GetTypeIndex(1));
            Assert.Equal(0, mts.GetTypeIndex(77));
            Assert.Equal(-1, mts.GetExceptionNOFromManageTask(1, 1));
            TestDb.Exec("update T_Manage_Task set FExceptionNO=12 where FID=1");
            Assert.Equal(12, mts.GetExceptionNOFromManageTask(1, 1));
            Assert.Equal(-1, mts.GetExceptionNOFromManageTask(1, 0));
        }

        [Fact]
        public void CommonService_LooksLanesPartnersAndTypesUp()
        {
            // GetLaneWay reads the stacker's lane from T_Base_LaneInfo and gives -1 when there is
            // none. GetUpAndDownDevices returns the other device with the same DBW1 address, so
            // the stacker finds the lift at 200, while 12004 at address 8 has no partner.
            // GetIfCorrelDoubleFork gives "0" for an unknown device, and GetIOType maps an item
            // task code to its internal code, or "" when no row matches.
            TestDb.Exec("insert into T_Base_LaneInfo (F_LaneDeviceIndex, F_StackIndex) values (18001, @p0)", Stacker);
            TestDb.Exec("insert into T_ITEMTASKTYPE (FCODE, FINTERCODE) values ('1', 'IN')");
            var cs = new CommonService();
            Assert.Equal(18001, cs.GetLaneWay(Stacker));
            Assert.Equal(-1, cs.GetLaneWay(Lift));
            Assert.Equal(Lift, cs.GetUpAndDownDevices(Stacker, 200));
            Assert.Equal(-1, cs.GetUpAndDownDevices(12004, 8));
            Assert.Equal("1", cs.GetIfCorrelDoubleFork(Stacker));
            Assert.Equal("0", cs.GetIfCorrelDoubleFork(1));
            Assert.Equal("IN", cs.GetIOType("1"));
            Assert.Equal("", cs.GetIOType("x'"));
        }

        [Fact]
        public void MonitorTask_ReadsBarcodesAndAssociations()
        {
            // Monitor 501 carries a barcode and points to 502. A null text or a missing monitor
            // gives "0" as the barcode, and a null association, or one pointing to a monitor that
            // does not exist (503 pointing to 999), gives 0.
            TestDb.Exec("insert into T_Monitor_Task (F_MonitorIndex, F_TxtParam, F_Associate) values (501, 'BOX1', 502), (502, NULL, NULL), (503, NULL, 999)");
            var ms = new MonitorTaskService();
            Assert.Equal("BOX1", ms.GetBarCodeFromMonitor(501));
            Assert.Equal("0", ms.GetBarCodeFromMonitor(502));
            Assert.Equal("0", ms.GetBarCodeFromMonitor(999));
            Assert.Equal(502, ms.GetAssociateMonitor(501));
            Assert.Equal(0, ms.GetAssociateMonitor(502));
            Assert.Equal(0, ms.GetAssociateMonitor(503));
        }

        [Fact]
        public void Warehouse_GivesTheWarehouseIndex()
        {
            // The seeded warehouse row has index "1".
            Assert.Equal("1", new WarehouseService().GetWarehouseIndex());
        }

        /// <summary>
        /// Manage tasks 1 and 2 form a pair (1 names 2); monitors 101 and 102 send them to the
        /// same device with the same command at X 7 and 8 of one level and row.
        /// </summary>
        static void Pair(int device, int command, string fork1, string fork2, int x2 = 8)
        {
            // Task 1 names task 2 through F_RELATIVECONTORLID and has SENDOUT_TYPE 2, and both
            // tasks have FIntoStepOK '1'. In each monitor F_NumParam1 is the level (1),
            // F_NumParam2 the X and F_NumParam3 the row (3), with status 0, route 6 and
            // ahead-detect D1.
            TestDb.Exec("insert into T_Manage_Task (FID, F_ManageTaskKindIndex, F_RELATIVECONTORLID, FIntoStepOK, SENDOUT_TYPE) values (1, 1, 2, '1', 2), (2, 1, -1, '1', 1)");
            string monitor = "insert into T_Monitor_Task (F_MonitorIndex, F_ManageTaskIndex, F_ManageTaskKindIndex, F_DeviceIndex, F_DeviceCommandIndex, F_NumParam1, F_NumParam2, F_NumParam3, F_UseAwayFork, F_Status, F_RouteID, F_AheadDetect) values (@p0, @p1, 1, @p2, @p3, 1, @p4, 3, @p5, 0, 6, 'D1')";
            TestDb.Exec(monitor, 101, 1, device, command, 7, fork1);
            TestDb.Exec(monitor, 102, 2, device, command, x2, fork2);
        }

        [Fact]
        public void DoubleFork_StackerNeedsNeighboursWithForksApart()
        {
            // On the stacker the pair syncs when the X values are neighbours, 7 and 8, and the
            // forks differ. Setting both forks to '1', or moving 102 to X 9, breaks it. With kind
            // 2 the pair still syncs at X 7 and 9. With kind 99 the answer is false while partner
            // task 2 has FIntoStepOK '1', and true once that is '0'.
            Pair(Stacker, 4, "0", "1");
            Assert.True(CGeneralFunction.DoubleForkIfSync(101, Stacker, 1));
            Assert.True(CGeneralFunction.DoubleForkIfSync(102, Stacker, 1));
            TestDb.Exec("update T_Monitor_Task set F_UseAwayFork='1'");
            Assert.False(CGeneralFunction.DoubleForkIfSync(101, Stacker, 1));
            TestDb.Exec("update T_Monitor_Task set F_UseAwayFork='0', F_NumParam2=9 where F_MonitorIndex=102");
            Assert.False(CGeneralFunction.DoubleForkIfSync(101, Stacker, 1));
            Assert.True(CGeneralFunction.DoubleForkIfSync(101, Lift, 2));
            Assert.False(CGeneralFunction.DoubleForkIfSync(101, Lift, 99));
            TestDb.Exec("update T_Manage_Task set FIntoStepOK='0' where FID=2");
            Assert.True(CGeneralFunction.DoubleForkIfSync(101, Lift, 99));
        }

        [Fact]
        public void DoubleFork_AgvGateNeedsSequenceAndForkOnOneSide()
        {
            // For the gate both monitors use fork '0' and the gate rows decide instead. Gates 7
            // and 8 match the monitors' X values and have sequences 1 and 2, one of them using the
            // away fork, and both are on the same channel side. Moving gate 8 to the other side,
            // or deleting its row, stops the sync.
            Pair(Gate, 1, "0", "0");
            TestDb.Exec("insert into T_Base_AGV_Gate (F_AGVGateDeviceIndex, F_Sequence, F_UseAwayFork, F_IfChannelLeft) values (7, 1, 0, 1), (8, 2, 1, 1)");
            Assert.True(CGeneralFunction.DoubleForkIfSync(101, Gate, 6));
            TestDb.Exec("update T_Base_AGV_Gate set F_IfChannelLeft=0 where F_AGVGateDeviceIndex=8");
            Assert.False(CGeneralFunction.DoubleForkIfSync(101, Gate, 6));
            TestDb.Exec("delete from T_Base_AGV_Gate where F_AGVGateDeviceIndex=8");
            Assert.False(CGeneralFunction.DoubleForkIfSync(101, Gate, 6));
        }

        [Fact]
        public void UseAwayFork_CellSettingWinsOverPartnerCoordinates()
        {
            // The cell at level 1, X 7, row 3 in warehouse A belongs to the stacker. Its
            // FDoubleFork 2 makes monitor 101 use the away fork (1), and FDoubleFork 1 makes it 0.
            // GetDoubleForkFromST_CELL returns the stored value only for matching coordinates.
            // With FDoubleFork 0, monitor 101 gets 0 and 102 gets 1 from the pair itself. The
            // one-argument overload returns the stored fork as text, or "-" for an unknown
            // monitor.
            Pair(Stacker, 4, "0", "1");
            TestDb.Exec("insert into ST_CELL (FCELLCODE, FWAREHOUSE, FStack, F_Z, F_X, F_Y, FDoubleFork) values ('01-07-03', 'A', @p0, 1, 7, 3, 2)", Stacker);
            Assert.Equal(1, CGeneralFunction.GetUseAwayFork(101, Stacker, 4));
            TestDb.Exec("update ST_CELL set FDoubleFork=1");
            Assert.Equal(0, CGeneralFunction.GetUseAwayFork(101, Stacker, 4));
            Assert.Equal(1, CGeneralFunction.GetDoubleForkFromST_CELL(1, 7, 3, "A"));
            Assert.Equal(0, CGeneralFunction.GetDoubleForkFromST_CELL(1, 8, 3, "A"));
            Assert.Equal("A", CGeneralFunction.GetWAREHOUSEFromSTCELL(Stacker));
            TestDb.Exec("update ST_CELL set FDoubleFork=0");
            Assert.Equal(0, CGeneralFunction.GetUseAwayFork(101, Stacker, 4));
            Assert.Equal(1, CGeneralFunction.GetUseAwayFork(102, Stacker, 4));
            Assert.Equal("0", CGeneralFunction.GetUseAwayFork(101));
            Assert.Equal("-", CGeneralFunction.GetUseAwayFork(999));
        }

        [Fact]
        public void MonitorLookups_FollowThePairBothWays()
        {
            Pair(Stacker, 4, "0", "1");
            // Each lookup reads one column of the monitor or of its manage task; the type 2 is
            // task 1's SENDOUT_TYPE, and an unknown monitor gives -1.
            Assert.Equal(1, CGeneralFunction.GetManageTaskIndexfromMonitor(101));
            Assert.Equal(1, CGeneralFunction.GetManageTaskKindIndexFromMonitor(101));
            Assert.Equal(4, CGeneralFunction.GetDeviceOrderFromMonitor(101));
            Assert.Equal(Stacker, CGeneralFunction.GetDeviceIndexFromMonitor(101));
            Assert.Equal(0, CGeneralFunction.GetBoxQuantityFromMonitor(101));
            Assert.Equal(2, CGeneralFunction.GetTypeFromMonitor(101));
            Assert.Equal(-1, CGeneralFunction.GetManageTaskIndexfromMonitor(999));
            Assert.Equal(-1, CGeneralFunction.GetDeviceOrderFromMonitor(999));
            // For the pick command 4, a second argument of 1 reads partner monitor 102 (X 8) and 2
            // reads monitor 101 (X 7, row 3, level 1); 5 gives -1.
            Assert.Equal(8, CGeneralFunction.GetDoubleForkX(1, 1, Stacker, 4));
            Assert.Equal(7, CGeneralFunction.GetDoubleForkX(1, 2, Stacker, 4));
            Assert.Equal(3, CGeneralFunction.GetDoubleForkY(1, 2, Stacker, 4));
            Assert.Equal(1, CGeneralFunction.GetDoubleForkZ(1, 2, Stacker, 4));
            Assert.Equal(-1, CGeneralFunction.GetDoubleForkX(1, 5, Stacker, 4));
            // GetDoubleForkMonitorInfo returns the partner's index, ahead-detect, device and route
            // as text, works from either side of the pair, and gives null for a device the
            // monitors are not on. The three-argument form answers false with 0, and true with 1
            // once the partner's status is 2.
            Assert.Equal(new[] { "102", "D1", Stacker.ToString(), "6" }, CGeneralFunction.GetDoubleForkMonitorInfo(101, Stacker));
            Assert.Equal("101", CGeneralFunction.GetDoubleForkMonitorInfo(102, Stacker)[0]);
            Assert.Null(CGeneralFunction.GetDoubleForkMonitorInfo(101, Lift));
            Assert.False(CGeneralFunction.GetDoubleForkMonitorInfo(101, Stacker, 0));
            TestDb.Exec("update T_Monitor_Task set F_Status=2 where F_MonitorIndex=102");
            Assert.True(CGeneralFunction.GetDoubleForkMonitorInfo(101, Stacker, 1));
            // With 5 as the last argument the X is read from F_NumParam5.
            TestDb.Exec("update T_Monitor_Task set F_NumParam5=11 where F_MonitorIndex=101");
            Assert.Equal(11, CGeneralFunction.GetXCoorFromMonitor(101, Stacker, 5));
            // a put (command 3) reads the target columns, its own and its partner's
            TestDb.Exec("update T_Monitor_Task set F_DeviceCommandIndex=3, F_NumParam4=2, F_NumParam5=F_MonitorIndex-90, F_NumParam6=5");
            // F_NumParam5 becomes the monitor index minus 90, so 101 holds 11 and 102 holds 12.
            // The partner X of 12 therefore shows that the second triple comes from monitor 102,
            // while Y and Z come from F_NumParam6 and F_NumParam4.
            Assert.Equal(new[] { 11, 5, 2 }, new[] { CGeneralFunction.GetXCoorFromMonitor(101, Stacker, 3), CGeneralFunction.GetYCoorFromMonitor(101, Stacker, 3), CGeneralFunction.GetZCoorFromMonitor(101, Stacker, 3) });
            Assert.Equal(new[] { 12, 5, 2 }, new[] { CGeneralFunction.GetDoubleForkX(1, 1, Stacker, 3), CGeneralFunction.GetDoubleForkY(1, 1, Stacker, 3), CGeneralFunction.GetDoubleForkZ(1, 1, Stacker, 3) });
            // The box quantity is the same F_NumParam5 column, which read 0 while it was null; the
            // double-fork detect flag is the stacker's F_DoubleForkDetect '1'.
            Assert.Equal(11, CGeneralFunction.GetBoxQuantityFromMonitor(101));
            Assert.Equal(1, CGeneralFunction.GetDoubleForkDetect(Stacker));
        }
    }
}
