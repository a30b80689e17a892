/*
 * Exercises the static task-creation helpers of StaticClass and the generic XML helpers against
 * the shared test database reached through TestDb. Before each test the task tables are cleared
 * and one storage cell, 01-02-03 in lane 18001 and stack 11001, is inserted, so that moves naming
 * a cell can resolve their end device and coordinates from it. Each test then reads the written
 * T_Manage_Task row back by pallet barcode and checks its columns, the refusal messages, the
 * wrapping of the task counter and the warehouse flags set by a last-box move.
 */
using System;
using System.Data;
using CommonClassLib;
using Xunit;

namespace GARVOZA.Tests
{
    public class CommonClassLibTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so this runs before each one; the tasks are
        /// cleared first so that the duplicate-pallet check only sees pallets written by the
        /// current test.
        /// </summary>
        public CommonClassLibTests()
        {
            TestDb.ClearTasks();
            TestDb.Exec("insert into ST_CELL (FCELLCODE, FLaneWay, FStack, FWAREHOUSE) values (@p0, @p1, @p2, '1')", "01-02-03", 18001, 11001);
        }

        /// <summary>
        /// Takes the first task row for the pallet; Rows[0] throws when the query finds nothing, so
        /// a test fails right here if no task was written for that barcode.
        /// </summary>
        static DataRow Task(string barcode)
        {
            return TestDb.Table("select * from T_Manage_Task where FPALLETBARCODE=@p0", barcode).Rows[0];
        }

        [Fact]
        public void CreateMove_WritesTaskWithEndCellResolved()
        {
            // The end code 01-02-03 is looked up in ST_CELL, giving lane 18001 as both end device
            // and FLANEWAY and stack 11001 as FSTACK; the second and third parts of the code, 02
            // and 03, become FEndCol 2 and FEndLayer 3. This shortest overload leaves IS_PICKUP at
            // 0 and FTASKLEVEL at 1.
            Assert.True(StaticClass.CreateMove("T1", "1", "12001", "01-02-03", "P1", out string result), result);
            DataRow row = Task("P1");
            Assert.Equal(1, Convert.ToInt32(row["FID"]));
            Assert.Equal("T1", row["FMANAGEID"].ToString());
            Assert.Equal("12001", row["FSTARTDEVICE"].ToString());
            Assert.Equal("18001", row["FENDDEVICE"].ToString());
            Assert.Equal("01-02-03", row["FENDCELL"].ToString());
            Assert.Equal(18001, Convert.ToInt32(row["FLANEWAY"]));
            Assert.Equal(11001, Convert.ToInt32(row["FSTACK"]));
            Assert.Equal(2, Convert.ToInt32(row["FEndCol"]));
            Assert.Equal(3, Convert.ToInt32(row["FEndLayer"]));
            Assert.Equal(0, Convert.ToInt32(row["IS_PICKUP"]));
            Assert.Equal(1, Convert.ToInt32(row["FTASKLEVEL"]));
        }

        [Fact]
        public void CreateMove_OverloadsCarryTheirFields()
        {
            // With the cell as the start and a boolean added, IS_PICKUP becomes 1 and the cell's
            // column 2 lands in FStartCol instead of the end columns.
            Assert.True(StaticClass.CreateMove("T1", "2", "01-02-03", "12001", "P1", true, out string r1), r1);
            Assert.Equal(1, Convert.ToInt32(Task("P1")["IS_PICKUP"]));
            Assert.Equal(2, Convert.ToInt32(Task("P1")["FStartCol"]));
            // The overload ending in a string stores that string as BOX_LABLE, and plain device
            // numbers such as 12001 and 12002 are accepted as start and end without a matching
            // cell row.
            Assert.True(StaticClass.CreateMove("T1", "1", "12001", "12002", "P2", "BOX9", out string r2), r2);
            Assert.Equal("BOX9", Task("P2")["BOX_LABLE"].ToString());
            // The long overload stores pickup location 7 and pickup type "2" as the integer 2, and
            // its flags set IS_OUT to 1.
            Assert.True(StaticClass.CreateMove("T1", "1", "12001", "12002", "P3", 7, "2", true, true, false, out string r3), r3);
            DataRow row = Task("P3");
            Assert.Equal(7, Convert.ToInt32(row["PICKUP_LOCATION"]));
            Assert.Equal(2, Convert.ToInt32(row["PICKUP_TYPE"]));
            Assert.Equal(1, Convert.ToInt32(row["IS_OUT"]));
        }

        [Fact]
        public void CreateMove_RefusesDuplicatePalletAndUnknownCells()
        {
            Assert.True(StaticClass.CreateMove("T1", "1", "12001", "12002", "P1", out _));
            // A second move for P1 is refused even under a new task id, and the out string carries
            // the duplicate-pallet message.
            Assert.False(StaticClass.CreateMove("T2", "1", "12001", "12002", "P1", out string dup));
            Assert.Equal("此托盘任务已存在。", dup);
            // A dashed code that matches no ST_CELL row is refused, and the message names the end
            // position when the code is the target and the start position when it is the source.
            Assert.False(StaticClass.CreateMove("T3", "1", "12001", "09-09-09", "P2", out string end));
            Assert.Contains("终点位置", end);
            Assert.False(StaticClass.CreateMove("T4", "1", "09-09-09", "12001", "P3", out string start));
            Assert.Contains("起点位置", start);
        }

        [Fact]
        public void CreateMove_CounterWrapsAfter9997()
        {
            // Starting the stored counter at 9996, the next three tasks get FID 9997, then 1, then
            // 2, so after 9997 the sequence restarts at 1.
            TestDb.Exec("update T_Base_Manage_Task_Index_Auto_Task set F_ManageTaskIndex=9996");
            Assert.True(StaticClass.CreateMove("T1", "1", "12001", "12002", "P1", out _));
            Assert.Equal(9997, Convert.ToInt32(Task("P1")["FID"]));
            Assert.True(StaticClass.CreateMove("T1", "1", "12001", "12002", "P2", out _));
            Assert.Equal(1, Convert.ToInt32(Task("P2")["FID"]));
            Assert.True(StaticClass.CreateMove("T1", "1", "12001", "12002", "P3", out _));
            Assert.Equal(2, Convert.ToInt32(Task("P3")["FID"]));
        }

        [Fact]
        public void CreateMove_LastBoxSetsWarehouseFlagAndEquipTypeSetsSendOut()
        {
            // With equipment type '03' and the last-box flag cleared, a move whose last flag is
            // true sets F_LASTBOX_REACH_FLAG to 1 in T_Warehouse and writes SENDOUT_TYPE 2 and
            // LAST_BOX_REMARK 1 on the task.
            TestDb.Exec("update T_Warehouse set F_EQUIP_TYPE='03', F_LASTBOX_REACH_FLAG=0");
            Assert.True(StaticClass.CreateMove("T1", "1", "12001", "12002", "P1", 0, "", false, false, true, out string r), r);
            Assert.Equal(1, Convert.ToInt32(TestDb.Scalar("select F_LASTBOX_REACH_FLAG from T_Warehouse")));
            Assert.Equal(2, Convert.ToInt32(Task("P1")["SENDOUT_TYPE"]));
            Assert.Equal(1, Convert.ToInt32(Task("P1")["LAST_BOX_REMARK"]));
        }

        [Fact]
        public void GetWarehouseIndex_ReadsFirstRowOrFallsBack()
        {
            // The index is taken from the first T_Warehouse row, and "1" is returned when the
            // table is empty; the finally block puts one row back so that later tests that update
            // T_Warehouse still find it.
            TestDb.Exec("update T_Warehouse set F_WarehouseIndex='7'");
            Assert.Equal("7", StaticClass.GetWarehouseIndex());
            TestDb.Exec("delete from T_Warehouse");
            try { Assert.Equal("1", StaticClass.GetWarehouseIndex()); }
            finally { TestDb.Exec("insert into T_Warehouse (F_WarehouseIndex, F_TASK_NO, F_TASK_STATUS) values ('1', '0', 'FREE')"); }
        }

        /// <summary>
        /// A public type with public fields, as XmlSerializer needs to write and read it.
        /// </summary>
        public class Pallet { public string Code; public int Boxes; }

        [Fact]
        public void XmlSerialization_RoundTripsAndFailsSoft()
        {
            // Each public field becomes an element, so Code is written as <Code>P1</Code>;
            // DeSerialize reads both fields back and returns null on text that is not XML instead
            // of throwing.
            string xml = XmlSerialization.Serializer(new Pallet { Code = "P1", Boxes = 3 });
            Assert.Contains("<Code>P1</Code>", xml);
            Pallet back = XmlSerialization.DeSerialize<Pallet>(xml);
            Assert.Equal("P1", back.Code);
            Assert.Equal(3, back.Boxes);
            Assert.Null(XmlSerialization.DeSerialize<Pallet>("<not-xml"));
        }
    }
}
