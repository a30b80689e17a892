/*
 * Answers double-fork questions for warehouse device tasks by querying T_Monitor_Task,
 * T_Manage_Task, ST_CELL and T_Base_AGV_Gate through DbHelperSQL. A monitor row belongs to a
 * manage task, and two manage tasks are paired through F_RELATIVECONTORLID; most partner lookups
 * first follow that link forward from the given task and, if nothing matches, look for the task
 * whose link points back at it. Small getters turn a monitor index into its manage task, task
 * kind, command and coordinates, with the coordinate column chosen by device kind and command. The
 * pair checks combine these to decide whether two partner tasks move together and which fork
 * serves a cell. Missing rows become -1, 0, an empty string, "-", null or false depending on the
 * method, database and conversion errors are rethrown, and the IO status codes are loaded from
 * IOControlService when the class is initialized.
 */
using System;
using System.Data;
using System.Data.OleDb;

using GARVOZA.DBUtility;

// ************************************************/
// Title:泛型函数
// Time:2018-10-01                                            
// Description:提供泛型函数常用函数，比如判断双叉等等。                        
// ************************************************/

namespace GARVOZA.DataService
{
    /// <summary>
    /// All members are static and every method runs its own queries, so each result reflects the
    /// database at call time; nothing is cached between calls apart from the device record in
    /// devinfo.
    /// </summary>
    public static class CGeneralFunction
    {
        // 交换数据
        static Model.MDevice devinfo; // device information

        /// <summary>
        ///  判双叉缓存区是否动作
        /// </summary>
        /// <param name="monitorIndex">发出监控ID</param>
        /// <param name="devIndex">发出设备ID</param>
        /// <param name="devKind">设备种类</param>
        /// <returns>true 或 false</returns>
        public static bool DoubleForkIfSync(int monitorIndex, int devIndex, int devKind)
        {
            // Each of these three reads the monitor row and returns -1 when the monitor index has
            // no row; that -1 is then passed on into the partner lookups as a task kind, task
            // index or command.
            int manTaskKind = CGeneralFunction.GetManageTaskKindIndexFromMonitor(monitorIndex);
            int manTask = CGeneralFunction.GetManageTaskIndexfromMonitor(monitorIndex);
            int order = CGeneralFunction.GetDeviceOrderFromMonitor(monitorIndex);
            // Capitals hold the partner task's coordinates for the same device and command, found
            // through F_RELATIVECONTORLID in either direction, or -1 when there is no partner.
            // Lower case hold this monitor's own coordinates, or -1 when its row is missing. All
            // six are read before the early return below, so every call runs these queries.
            int X = CGeneralFunction.GetDoubleForkX(manTaskKind, manTask, devIndex, order);
            int x = CGeneralFunction.GetXCoorFromMonitor(monitorIndex, devIndex, order);
            int Y = CGeneralFunction.GetDoubleForkY(manTaskKind, manTask, devIndex, order);
            int y = CGeneralFunction.GetYCoorFromMonitor(monitorIndex, devIndex, order);
            int Z = CGeneralFunction.GetDoubleForkZ(manTaskKind, manTask, devIndex, order);
            int z = CGeneralFunction.GetZCoorFromMonitor(monitorIndex, devIndex, order);
            // While the paired manage task has not yet set FIntoStepOK to '1', the pair counts as
            // synchronized whatever the device kind or coordinates.
            if (GetDoubleForkUnIntoStep(monitorIndex)) return true;
            switch (devKind)
            {
                case 1:   //堆垛机
                    // Queries the partner X again, which is already held in X; this branch
                    // succeeds only when both the partner's X and this task's x equal 1.
                    if (1 == CGeneralFunction.GetDoubleForkX(manTaskKind, manTask, devIndex, order) && CGeneralFunction.GetXCoorFromMonitor(monitorIndex, devIndex, order) == 1) 
                    {
                        return true;
                    }
                    // Adjacent X with identical Y and Z means the two cells sit side by side on
                    // one level. For example X=5, x=4, Y=y=3 and Z=z=1 passes, and
                    // EqualMonitorDoubleFork then decides by comparing the fork side each task
                    // uses.
                    if (Math.Abs(X - x) == 1 && Y == y && Z == z) // 若空托盘侧边磁尺，左右两个双叉后退，会导致堆垛机不要回零
                    {
                        if (CGeneralFunction.EqualMonitorDoubleFork(manTaskKind, manTask, devIndex, order)) //空托盘侧边磁尺，双叉不动作，左右两个储位都是伸出可双工。
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                // Hoist tasks always count as synchronized, without any coordinate comparison.
                case 2: //提升机
                    return true;
                case 6: //AGV 换向门
                    // For the AGV gate only X adjacency is tested, with Y and Z ignored; the gate
                    // ordering itself is judged by EqualAGVGateDoubleFork.
                    if (Math.Abs(X - x) == 1)
                    {
                        if (CGeneralFunction.EqualAGVGateDoubleFork(manTaskKind, manTask, devIndex, order)) //换向门，双叉不动作，前后两个储位都是伸出可双工。
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                // Any other device kind is not synchronized unless the into-step check above has
                // already returned true.
                default:
                    return false;
            }
        }

        /// <summary>
        /// 获取监控记录是否使用一侧双叉
        /// </summary>
        /// <param name="monitorIndex"></param>
        /// <returns></returns>
        public static string GetUseAwayFork(int monitorIndex)
        {
            // Returns the stored F_UseAwayFork of one monitor row as text, exactly as read, unlike
            // the three-argument overload, which derives 0 or 1 from cell settings and partner
            // positions.
            DataView dv = DbHelperSQL.Query("SELECT F_UseAwayFork FROM T_Monitor_Task " +
                                                    "WHERE (F_MonitorIndex = " + monitorIndex.ToString() + ")").Tables[0].DefaultView;
            if (dv.Count > 0)
            {
                return dv[0][0].ToString();
            }
            else
            {
                // A missing monitor row yields "-"; a NULL column in an existing row comes back as
                // an empty string, because DBNull.ToString returns one.
                return "-";
            }
        }

        /// <summary>
        /// 取储位伸出双叉
        /// </summary>
        /// <param name="monitorIndex">监控序号</param>
        /// <param name="devIndex">设备序号</param>
        /// <param name="devOrder">动作序号</param>
        /// <returns>1,伸出双叉  0,缩进双叉</returns>
        public static int GetUseAwayFork(int monitorIndex, int devIndex, int devOrder)
        {
            int z = 0; // Coordinate Z
            int x = 0; // Coordinate x
            int y = 0; // Coordinate y

            // This monitor's own coordinates, with columns chosen by device kind and command as in
            // the coordinate getters; each is -1 when the monitor row is missing.
            z = GetZCoorFromMonitor(monitorIndex, devIndex, devOrder);
            x = GetXCoorFromMonitor(monitorIndex, devIndex, devOrder);
            y = GetYCoorFromMonitor(monitorIndex, devIndex, devOrder);
            // devIndex is used as the FStack key to find the warehouse, so the cell lookup below
            // only matches cells whose FWAREHOUSE equals the value returned for that stack.
            string warehouse = GetWAREHOUSEFromSTCELL(devIndex);
            int manTaskKind = GetManageTaskKindIndexFromMonitor(monitorIndex);
            int manTask = GetManageTaskIndexfromMonitor(monitorIndex);

            DataView dv;
            // The initial 1 is never returned: the query result or the no-row branch overwrites it
            // before the switch.
            int doubleFork = 1;
            try
            {
                // Single quotes in the warehouse name are doubled so it stays one SQL string
                // literal, and a null warehouse is searched as an empty string.
                dv = DbHelperSQL.Query("SELECT FDoubleFork FROM ST_CELL " +
                    "WHERE (FWAREHOUSE='" + (warehouse ?? "").Replace("'", "''") + "') and (F_Z = " + z.ToString() + ") AND (F_X = " + x.ToString() + ") AND (F_Y = " + y.ToString() + ")").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    doubleFork = Convert.ToInt32(dv[0][0]);
                }
                else
                {
                    // A cell absent from ST_CELL is handled like a cell with FDoubleFork 0, so the
                    // fork is decided from the partner task's position.
                    doubleFork = 0;
                }

                // Mapping of the cell setting: 0 compares positions with the partner task, 1
                // returns 0 (retracted fork in the method summary's terms), 2 returns 1 (extended
                // fork), and any other stored value is returned unchanged.
                switch (doubleFork)
                {
                    case 0: // from T_Monitor_Task
                        // Positions are compared on X, then Y, then Z, and the task whose position
                        // is larger than its partner's gets 1. Example: own x=6 against partner
                        // x1=5 gives 1, x1=7 gives 0, and equal X moves on to compare Y the same
                        // way.
                        int x1 = GetDoubleForkX(manTaskKind, manTask, devIndex, devOrder);
                        // A partner X of -1 means no paired task could be found, and the extended
                        // fork (1) is chosen.
                        if (x1 != -1)
                        {
                            if (x1 == x)
                            {
                                int y1 = GetDoubleForkY(manTaskKind, manTask, devIndex, devOrder);
                                // If the partner Y or Z lookup returns -1, or all three
                                // coordinates are equal, doubleFork keeps the 0 it was given
                                // before the switch.
                                if (y1 != -1)
                                {
                                    if (y1 == y)
                                    {
                                        int z1 = GetDoubleForkZ(manTaskKind, manTask, devIndex, devOrder);
                                        if (z1 != -1)
                                        {
                                            if (z1 < z)
                                            {
                                                doubleFork = 1;
                                            }
                                            else if (z1 > z)
                                            {
                                                doubleFork = 0;
                                            }
                                        }
                                    }
                                    else if (y1 < y)
                                    {
                                        doubleFork = 1;
                                    }
                                    else
                                    {
                                        doubleFork = 0;
                                    }
                                }
                            }
                            else if (x1 < x)
                            {
                                doubleFork = 1;
                            }
                            else
                            {
                                doubleFork = 0;
                            }
                        }
                        else
                        {
                            doubleFork = 1;
                        }
                        break;
                    case 1: // from ST_CELL
                        doubleFork = 0;
                        break;
                    case 2: // from ST_CELL
                        doubleFork = 1;
                        break;
                    default:
                        break;
                }
                return doubleFork;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// 从库存储位取储位双叉信息
        /// </summary>
        /// <param name="z"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns>储位设置的双叉值，无储位时为0</returns>
        public static int GetDoubleForkFromST_CELL(int z, int x, int y, string FWAREHOUSE)
        {
            DataView dv;
            // Overwritten on both query outcomes, so its initial 1 is never returned.
            int doubleFork = 1;
            try
            {
                // Same cell lookup as in the three-argument GetUseAwayFork, but the raw
                // FDoubleFork value is returned without the 0/1/2 mapping. A missing cell gives 0;
                // a NULL FDoubleFork in an existing row makes Convert.ToInt32 throw, and the
                // exception is rethrown.
                dv = DbHelperSQL.Query("SELECT FDoubleFork FROM ST_CELL " +
                    "WHERE (FWAREHOUSE='" + (FWAREHOUSE ?? "").Replace("'", "''") + "') and (F_Z = " + z.ToString() + ") AND (F_X = " + x.ToString() + ") AND (F_Y = " + y.ToString() + ")").Tables[0].DefaultView;

                if (dv.Count > 0)
                {
                    doubleFork = Convert.ToInt32(dv[0][0]);
                }
                else
                {
                    doubleFork = 0;
                }

                return doubleFork;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// 获得下发储位仓库编号
        /// </summary>
        /// <param name="stackIndex"></param>
        /// <returns></returns>
        public static string GetWAREHOUSEFromSTCELL(int stackIndex)
        {
            DataView dv;
            try
            {
                // Takes the warehouse from whichever ST_CELL row with this FStack the database
                // returns first; the query has no ORDER BY, so which row that is, when a stack has
                // cells in several warehouses, is not fixed by the query.
                dv = DbHelperSQL.Query("SELECT FWAREHOUSE FROM ST_CELL " +
                        "WHERE  (FStack = " + stackIndex.ToString() + ")").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    return dv[0][0].ToString();
                }
                // An empty string means the stack has no cells; GetUseAwayFork then searches
                // ST_CELL for an empty FWAREHOUSE.
                return "";
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// 取双叉坐标X
        /// </summary>
        /// <param name="mankind"></param>
        /// <param name="fid"></param>
        /// <param name="devIdx"></param>
        /// <param name="devOrder"></param>
        /// <returns></returns>
        public static int GetDoubleForkX(int mankind, int fid, int devIdx, int devOrder)
        {
            DataView dv;
            // Devices that are not stackers always read F_NumParam2. A stacker reads F_NumParam2
            // for commands 2 and 4 and F_NumParam5 for commands 3 and 5, and any other command
            // falls back to F_NumParam2.
            string nameParam = "F_NumParam2";

            // GetDeviceKindIdx fetches the device record on every call and also overwrites the
            // shared devinfo field; it runs before the try block.
            if (CGeneralFunction.GetDeviceKindIdx(devIdx) == 1) //stacker
            {
                if (devOrder == 2 || devOrder == 4)
                {
                    nameParam = "F_NumParam2";
                }
                else if (devOrder == 3 || devOrder == 5)
                {
                    nameParam = "F_NumParam5";
                }
            }

            try
            {
                    // Forward direction: fid is this task, and its F_RELATIVECONTORLID names the
                    // partner manage task whose monitor row for the same device and command holds
                    // the coordinate. When no manage row exists for fid and mankind, -1 is
                    // returned at once, without trying the reverse direction.
                    DataView manDv=DbHelperSQL.Query("select F_RELATIVECONTORLID from T_Manage_Task where (FID = "+fid.ToString()+") AND  (F_ManageTaskKindIndex = "+mankind.ToString()+")").Tables[0].DefaultView;
                    if (manDv.Count == 0) return -1;

                    // The partner row must share the task kind, device index and command index; if
                    // several monitor rows match, the first one returned is used.
                    string strSql = "SELECT " + nameParam + " FROM T_Monitor_Task Where ( T_Monitor_Task.F_ManageTaskKindIndex = " + mankind.ToString() + ")  and (F_DeviceIndex=" + devIdx.ToString() + " and F_DeviceCommandIndex=" + devOrder.ToString() + ")  AND (T_Monitor_Task.F_ManageTaskIndex=" + manDv[0]["F_RELATIVECONTORLID"].ToString() + ")";
                    dv = DbHelperSQL.Query(strSql).Tables[0].DefaultView; 


                if (dv.Count > 0)
                {
                    // The value goes through Convert.ToInt32, so a NULL coordinate throws rather
                    // than producing -1.
                    return Convert.ToInt32(dv[0][nameParam]);
                }
                else
                {
                    // Reverse direction: no partner row was found through this task's own link, so
                    // the manage task of the same kind whose F_RELATIVECONTORLID equals fid is
                    // used instead. Example: task 10 links to 11 and task 11 holds -1; a call with
                    // fid=11 finds no monitor row for task -1, then reads task 10's row.
                    manDv = DbHelperSQL.Query("select T_Manage_Task.FID  from T_Manage_Task where (T_Manage_Task.F_ManageTaskKindIndex = "+mankind.ToString()+") AND (F_RELATIVECONTORLID = "+fid.ToString()+")").Tables[0].DefaultView;
                    if (manDv.Count == 0) return -1;

                     strSql = "SELECT " + nameParam + " FROM T_Monitor_Task Where ( T_Monitor_Task.F_ManageTaskKindIndex = " + mankind.ToString() + ") and (F_DeviceIndex=" + devIdx.ToString() + " and F_DeviceCommandIndex=" + devOrder.ToString() + ") and  (T_Monitor_Task.F_ManageTaskIndex= " + manDv[0]["FID"].ToString() + ")";
                     dv = DbHelperSQL.Query(strSql).Tables[0].DefaultView; 

                    if (dv.Count > 0)
                    {
                        return Convert.ToInt32(dv[0][nameParam]);
                    }
                    else
                    {
                        // -1 is the shared 'no partner coordinate' value that GetUseAwayFork tests
                        // for.
                        return -1;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// 取双叉坐标Y
        /// </summary>
        /// <param name="mankind"></param>
        /// <param name="fid"></param>
        /// <param name="devIdx"></param>
        /// <param name="devOrder"></param>
        /// <returns></returns>
        public static int GetDoubleForkY(int mankind, int fid, int devIdx, int devOrder)
        {
            DataView dv;
            // Uses the same column rule as GetDoubleForkX, shifted to the Y columns: F_NumParam3
            // normally and F_NumParam6 for stacker commands 3 and 5.
            string nameParam = "F_NumParam3";

            if (CGeneralFunction.GetDeviceKindIdx(devIdx) == 1) //stacker
            {
                if (devOrder == 2 || devOrder == 4)
                {
                    nameParam = "F_NumParam3";
                }
                else if (devOrder == 3 || devOrder == 5)
                {
                    nameParam = "F_NumParam6";
                }
            }

            try
            {
                // Same two-direction lookup as GetDoubleForkX; the conditions are written in a
                // different order but select the same rows, and a missing manage row again returns
                // -1 without trying the reverse direction.
                DataView manDv = DbHelperSQL.Query("select F_RELATIVECONTORLID from T_Manage_Task where FID = " + fid.ToString() + " and F_ManageTaskKindIndex=" + mankind.ToString()).Tables[0].DefaultView;
                if (manDv.Count == 0) return -1;

                string strSql = "SELECT " + nameParam + " FROM T_Monitor_Task Where (T_Monitor_Task.F_ManageTaskIndex=" + manDv[0]["F_RELATIVECONTORLID"].ToString() + "  ) and ( T_Monitor_Task.F_ManageTaskKindIndex = " + mankind.ToString() + ")  and (F_DeviceIndex=" + devIdx.ToString() + " and F_DeviceCommandIndex=" + devOrder.ToString() + ")";
                dv = DbHelperSQL.Query(strSql).Tables[0].DefaultView;

                if (dv.Count > 0)
                {
                    return Convert.ToInt32(dv[0][nameParam]);
                }
                else
                {
                    // Reverse direction, as in GetDoubleForkX: the manage task whose link points
                    // back at fid supplies the monitor row.
                    manDv = DbHelperSQL.Query("select FID from T_Manage_Task where F_RELATIVECONTORLID = " + fid.ToString() + " and F_ManageTaskKindIndex=" + mankind.ToString()).Tables[0].DefaultView;
                    if (manDv.Count == 0) return -1;

                     strSql = "SELECT " + nameParam + " FROM T_Monitor_Task Where (T_Monitor_Task.F_ManageTaskIndex=" + manDv[0]["FID"].ToString() + " ) and ( T_Monitor_Task.F_ManageTaskKindIndex = " + mankind.ToString() + ")  and (F_DeviceIndex=" + devIdx.ToString() + " and F_DeviceCommandIndex=" + devOrder.ToString() + ")";
                     dv = DbHelperSQL.Query(strSql).Tables[0].DefaultView;

                    if (dv.Count > 0)
                    {
                        return Convert.ToInt32(dv[0][nameParam]);
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// 取双叉坐标Z
        /// </summary>
        /// <param name="mankind"></param>
        /// <param name="fid"></param>
        /// <param name="devIdx"></param>
        /// <param name="devOrder"></param>
        /// <returns></returns>
        public static int GetDoubleForkZ(int mankind, int fid, int devIdx, int devOrder)
        {
            DataView dv;
            // Uses the same column rule for Z: F_NumParam1 normally and F_NumParam4 for stacker
            // commands 3 and 5. The partner link is resolved with a join instead of a separate lookup,
            // with the same two directions and -1 when nothing is found.
            string nameParam = "F_NumParam1";

            if (CGeneralFunction.GetDeviceKindIdx(devIdx) == 1) //stacker
            {
                if (devOrder == 2 || devOrder == 4)
                {
                    nameParam = "F_NumParam1";
                }
                else if (devOrder == 3 || devOrder == 5)
                {
                    nameParam = "F_NumParam4";
                }
            }

            try
            {
                // The join pairs manage task fid with the monitor rows of the task named in its
                // F_RELATIVECONTORLID, both of the same task kind. Unlike GetDoubleForkX, a
                // missing manage row does not return early here; it falls through to the reverse
                // join.
                dv = DbHelperSQL.Query("SELECT " + nameParam + " FROM T_Manage_Task,T_Monitor_Task " +
                    "Where (T_Manage_Task.F_RELATIVECONTORLID = T_Monitor_Task.F_ManageTaskIndex " +
                    " AND T_Manage_Task.F_ManageTaskKindIndex = T_Monitor_Task.F_ManageTASKKINDINDEX) and ( T_Monitor_Task.F_ManageTaskKindIndex = " + mankind.ToString() + ") " +
                    "AND (FID = " + fid.ToString() + ") and (F_DeviceIndex=" + devIdx.ToString() + " and F_DeviceCommandIndex=" + devOrder.ToString() + ")").Tables[0].DefaultView;

                if (dv.Count > 0)
                {
                    return Convert.ToInt32(dv[0][nameParam]);
                }
                else
                {
                    // Reverse join: the manage row is the one whose F_RELATIVECONTORLID equals
                    // fid, and its own FID selects the monitor rows.
                    dv = DbHelperSQL.Query("SELECT " + nameParam + " FROM T_Manage_Task,T_Monitor_Task " +
                        "Where (T_Manage_Task.FID = T_Monitor_Task.F_ManageTaskIndex " +
                        " AND T_Manage_Task.F_ManageTaskKindIndex = T_Monitor_Task.F_ManageTASKKINDINDEX) and ( T_Monitor_Task.F_ManageTaskKindIndex = " + mankind.ToString() + ") " +
                        "AND (F_RELATIVECONTORLID = " + fid.ToString() + ") and (F_DeviceIndex=" + devIdx.ToString() + " and F_DeviceCommandIndex=" + devOrder.ToString() + ")").Tables[0].DefaultView;

                    if (dv.Count > 0)
                    {
                        return Convert.ToInt32(dv[0][nameParam]);
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// 检查单双叉监控
        /// </summary>
        /// <param name="mankind"></param>
        /// <param name="fid"></param>
        /// <param name="devIdx"></param>
        /// <param name="devOrder"></param>
        /// <returns></returns>
        public static bool EqualMonitorDoubleFork(int mankind, int fid, int devIdx, int devOrder)
        {
            DataView dv;
            Char useAwayFork1 = '0';
            Char useAwayFork = '0';
            string strx = "F_NumParam2";
            string strY = "F_NumParam3";
            string strZ = "F_NumParam1";

            if (CGeneralFunction.GetDeviceKindIdx(devIdx) == 1) //stacker
            {
                // Commands 2 and 4 use the first column set, 3 and 5 the second, as in the
                // coordinate getters.
                if (devOrder == 4 || devOrder == 2)
                {
                    strx = "F_NumParam2";
                    strY = "F_NumParam3";
                    strZ = "F_NumParam1";
                }
                else if (devOrder == 5 || devOrder == 3)
                {
                    strx = "F_NumParam5";
                    strY = "F_NumParam6";
                    strZ = "F_NumParam4";
                }
            }

            try
            {
                int x1 = 0, y1 = 0, z1 = 0;
                int x = 0, y = 0, z = 0;

                // Partner row first: the forward join reads the coordinates and F_UseAwayFork of
                // the monitor row that belongs to the task linked from fid, for the same device
                // and command.
                string strSql = "SELECT " + strZ + "," + strx + "," + strY + ",F_UseAwayFork FROM T_Manage_Task,T_Monitor_Task " +
                    "Where (T_Manage_Task.F_RELATIVECONTORLID = T_Monitor_Task.F_ManageTaskIndex " +
                    " AND T_Manage_Task.F_ManageTaskKindIndex = T_Monitor_Task.F_ManageTASKKINDINDEX) and " +
                    "( T_Monitor_Task.F_ManageTaskKindIndex = " + mankind.ToString() + ") " +
                    "AND (FID = " + fid.ToString() + ") and (F_DeviceIndex=" + devIdx.ToString() + " and F_DeviceCommandIndex=" + devOrder.ToString() + ")";

                dv = DbHelperSQL.Query(strSql).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    z1 = Convert.ToInt32(dv[0][strZ]);
                    x1 = Convert.ToInt32(dv[0][strx]);
                    y1 = Convert.ToInt32(dv[0][strY]);
                    useAwayFork1 = Convert.ToChar(dv[0]["F_UseAwayFork"]);
                }
                else
                {
                    // Reverse join for the case where the partner is the manage task pointing at
                    // fid; when it also finds nothing, x1, y1 and z1 stay 0.
                    strSql = "SELECT " + strZ + "," + strx + "," + strY + ",F_UseAwayFork FROM T_Manage_Task,T_Monitor_Task " +
                        "Where (T_Manage_Task.FID = T_Monitor_Task.F_ManageTaskIndex " +
                        " AND T_Manage_Task.F_ManageTaskKindIndex = T_Monitor_Task.F_ManageTASKKINDINDEX) and " +
                        "( T_Monitor_Task.F_ManageTaskKindIndex = " + mankind.ToString() + ") AND (F_RELATIVECONTORLID = " + fid.ToString() + ") and (F_DeviceIndex=" + devIdx.ToString() + " and F_DeviceCommandIndex=" + devOrder.ToString() + ")";

                    DataView dv1 = DbHelperSQL.Query(strSql).Tables[0].DefaultView;
                    if (dv1.Count > 0)
                    {
                        z1 = Convert.ToInt32(dv1[0][strZ]);
                        x1 = Convert.ToInt32(dv1[0][strx]);
                        y1 = Convert.ToInt32(dv1[0][strY]);
                        useAwayFork1 = Convert.ToChar(dv1[0]["F_UseAwayFork"]);
                    }
                }

                // All-zero partner coordinates count as 'no partner', which also covers both joins
                // finding nothing, since x1, y1 and z1 start at 0.
                if (x1 == 0 && y1 == 0 && z1 == 0)
                {
                    return false;
                }

                // This task's own monitor row for the same device and command, found directly by
                // F_ManageTaskIndex = fid.
                strSql = "SELECT " + strZ + "," + strx + "," + strY + ",F_UseAwayFork FROM T_Monitor_Task " +
                   "Where ( F_ManageTASKKINDINDEX = " + mankind.ToString() + ") " +
                   "AND (F_ManageTaskIndex = " + fid.ToString() + ") and (F_DeviceIndex=" + devIdx.ToString() + " and F_DeviceCommandIndex=" + devOrder.ToString() + ")";


                DataView dv2 = DbHelperSQL.Query(strSql).Tables[0].DefaultView;

                if (dv2.Count > 0)
                {
                    z = Convert.ToInt32(dv2[0][strZ]);
                    x = Convert.ToInt32(dv2[0][strx]);
                    y = Convert.ToInt32(dv2[0][strY]);
                    useAwayFork = Convert.ToChar(dv2[0]["F_UseAwayFork"]);

                    // True only when the task further along X also has the higher F_UseAwayFork
                    // value, in either order; the flags are compared as characters. Example: own
                    // x=5 with '1' against partner x1=4 with '0' gives true, while own '0' against
                    // partner '1' gives false. Equal X or equal flags give false, and Y and Z play
                    // no part.
                    if ((x > x1 && useAwayFork > useAwayFork1) || (x1 > x && useAwayFork1 > useAwayFork))
                    {
                        return true;
                    }

                    return false;
                }

                // No own monitor row for this device and command gives false.
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// 检查换向门是否双工
        /// </summary>
        /// <param name="mankind"></param>
        /// <param name="fid"></param>
        /// <param name="devIdx"></param>
        /// <param name="devOrder"></param>
        /// <returns></returns>
        public static bool EqualAGVGateDoubleFork(int mankind, int fid, int devIdx, int devOrder)
        {
            DataView dv;
            // The chosen monitor column holds an AGV gate device index, not a coordinate. For a
            // kind-6 device, command 1 uses F_NumParam2 and commands 2 and 4 use F_NumParam5;
            // every other command or device kind keeps F_NumParam2.
            string strName = "F_NumParam2";

            if (CGeneralFunction.GetDeviceKindIdx(devIdx) == 6) //AGV Gate
            {
                if (devOrder == 1)
                {
                    strName = "F_NumParam2";
                }
                else if (devOrder == 2)
                {
                    strName = "F_NumParam5";
                }
                else if (devOrder == 4)
                {
                    strName = "F_NumParam5";
                }
            }

            try
            {
                // seq1, devIndex2 and ifChannelLeft2 describe the partner's gate; seq, devIndex1
                // and ifChannelLeft1 describe this task's gate.
                int seq1 = 0;
                int seq = 0;
                int ifChannelLeft2 = 0;
                int ifChannelLeft1 = 0;
                int devIndex1 = -1;
                int devIndex2 = -1;
                // Partner gate first, through the forward join on F_RELATIVECONTORLID, followed by
                // its F_Sequence from T_Base_AGV_Gate; a gate with no T_Base_AGV_Gate row gets
                // sequence 0.
                string strSql = "SELECT " + strName + " FROM T_Manage_Task,T_Monitor_Task " +
                    "Where (T_Manage_Task.F_RELATIVECONTORLID = T_Monitor_Task.F_ManageTaskIndex " +
                    " AND T_Manage_Task.F_ManageTaskKindIndex = T_Monitor_Task.F_ManageTASKKINDINDEX) and ( T_Monitor_Task.F_ManageTaskKindIndex = " + mankind.ToString() + ") " +
                    "AND (FID = " + fid.ToString() + ") and (F_DeviceIndex=" + devIdx.ToString() + " and F_DeviceCommandIndex=" + devOrder.ToString() + ")";

                dv = DbHelperSQL.Query(strSql).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    devIndex2 = Convert.ToInt32(dv[0][strName]);
                    dv = DbHelperSQL.Query("SELECT F_Sequence FROM T_Base_AGV_Gate WHERE (F_AGVGateDeviceIndex = " + devIndex2.ToString() + ")").Tables[0].DefaultView;
                    if (dv.Count > 0)
                    {
                        seq1 = Convert.ToInt32(dv[0]["F_Sequence"]);
                    }
                    else
                    {
                        seq1 = 0;
                    }
                }
                else
                {
                    // Reverse join when the partner is the task pointing at fid; if this also
                    // finds nothing, seq1 stays 0.
                    strSql = "SELECT " + strName + " FROM T_Manage_Task,T_Monitor_Task " +
                        "Where (T_Manage_Task.FID = T_Monitor_Task.F_ManageTaskIndex " +
                        " AND T_Manage_Task.F_ManageTaskKindIndex = T_Monitor_Task.F_ManageTASKKINDINDEX) and ( T_Monitor_Task.F_ManageTaskKindIndex = " + mankind.ToString() + ") " +
                        "AND (F_RELATIVECONTORLID = " + fid.ToString() + ") and (F_DeviceIndex=" + devIdx.ToString() + " and F_DeviceCommandIndex=" + devOrder.ToString() + ")";

                    dv = DbHelperSQL.Query(strSql).Tables[0].DefaultView;
                    if (dv.Count > 0)
                    {
                        devIndex2 = Convert.ToInt32(dv[0][strName]);
                        dv = DbHelperSQL.Query("SELECT F_Sequence FROM T_Base_AGV_Gate WHERE (F_AGVGateDeviceIndex = " + devIndex2.ToString() + ")").Tables[0].DefaultView;
                        if (dv.Count > 0)
                        {
                            seq1 = Convert.ToInt32(dv[0]["F_Sequence"]);
                        }
                        else
                        {
                            seq1 = 0;
                        }
                    }
                }
                // Sequence 0 stands for 'no partner gate', so the check stops here; a gate whose
                // stored F_Sequence is 0 is treated the same way.
                if (seq1 == 0)
                {
                    return false;
                }

                // This task's own gate index, read from its own monitor row for the same device
                // and command.
                strSql = "SELECT " + strName + " FROM T_Monitor_Task " +
                "Where ( F_ManageTASKKINDINDEX = " + mankind.ToString() + ") " +
                "AND (F_ManageTaskIndex = " + fid.ToString() + ") and (F_DeviceIndex=" + devIdx.ToString() + " and F_DeviceCommandIndex=" + devOrder.ToString() + ")";

                dv = DbHelperSQL.Query(strSql).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    devIndex1 = Convert.ToInt32(dv[0][strName]);
                    dv = DbHelperSQL.Query("SELECT F_Sequence FROM T_Base_AGV_Gate WHERE (F_AGVGateDeviceIndex = " + devIndex1.ToString() + ")").Tables[0].DefaultView;
                    if (dv.Count > 0)
                    {
                        seq = Convert.ToInt32(dv[0]["F_Sequence"]);
                    }
                    else
                    {
                        seq = 0;
                    }

                    int useAwayFork2 = 0;
                    int useAwayFork1 = 0;
                    // from T_Base_AGV_Gate
                    dv = DbHelperSQL.Query("SELECT F_UseAwayFork,F_IfChannelLeft FROM T_Base_AGV_Gate WHERE F_AGVGateDeviceIndex =" + devIndex2.ToString()).Tables[0].DefaultView;
                    if (dv.Count > 0)
                    {
                        useAwayFork2 = Convert.ToInt32(dv[0]["F_UseAwayFork"]);
                        ifChannelLeft2 = Convert.ToInt32(dv[0]["F_IfChannelLeft"]);
                    }
                    else
                    {
                        return false;
                    }

                    // from T_Base_AGV_Gate
                    dv = DbHelperSQL.Query("SELECT F_UseAwayFork,F_IfChannelLeft FROM T_Base_AGV_Gate WHERE F_AGVGateDeviceIndex =" + devIndex1.ToString()).Tables[0].DefaultView;
                    if (dv.Count > 0)
                    {
                        useAwayFork1 = Convert.ToInt32(dv[0]["F_UseAwayFork"]);
                        ifChannelLeft1 = Convert.ToInt32(dv[0]["F_IfChannelLeft"]);
                    }
                    else
                    {
                        return false;
                    }

                    // True only when both gates share the same F_IfChannelLeft and the gate with
                    // the higher F_Sequence also has the higher F_UseAwayFork. Example: own gate
                    // seq 3, flag 1, channel 1 against partner seq 2, flag 0, channel 1 gives
                    // true; swapping only the flags gives false, as does any difference in
                    // channel.
                    if (((seq > seq1 && useAwayFork1 > useAwayFork2 && (ifChannelLeft2 == ifChannelLeft1)) || (seq1 > seq && useAwayFork2 > useAwayFork1 && (ifChannelLeft2 == ifChannelLeft1))))
                    {
                        return true;
                    }

                    return false;
                }

                // No own monitor row for this device and command gives false.
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// 获取监控Z坐标
        /// </summary>
        /// <param name="monitorIndex"></param>
        /// <param name="devIdx"></param>
        /// <param name="devOrder"></param>
        /// <returns></returns>
        public static int GetZCoorFromMonitor(int monitorIndex, int devIdx, int devOrder)
        {
            DataView dv;
            string strParamName = "F_NumParam1";

            if (CGeneralFunction.GetDeviceKindIdx(devIdx) == 1) //stacker
            {
                if (devOrder == 2 || devOrder == 4)
                {
                    strParamName = "F_NumParam1";
                }
                else if (devOrder == 3 || devOrder == 5)
                {
                    strParamName = "F_NumParam4";
                }
            }

            try
            {
                // Direct lookup by F_MonitorIndex; -1 means no such row, and a NULL in the chosen
                // column makes Convert.ToInt32 throw.
                dv = DbHelperSQL.Query("SELECT " + strParamName + " FROM T_Monitor_Task WHERE (F_MonitorIndex = " + monitorIndex + ")").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    return Convert.ToInt32(dv[0][0]);
                }
                return -1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// 获取监控X坐标
        /// </summary>
        /// <param name="monitorIndex"></param>
        /// <param name="devIdx"></param>
        /// <param name="devOrder"></param>
        /// <returns></returns>
        public static int GetXCoorFromMonitor(int monitorIndex, int devIdx, int devOrder)
        {
            DataView dv;
            string strParamName = "F_NumParam2";

            // Stacker commands 2 and 4 read F_NumParam2, commands 3 and 5 F_NumParam5, as in the
            // Y and Z getters.
            if (CGeneralFunction.GetDeviceKindIdx(devIdx) == 1) //stacker
            {
                if (devOrder == 2 || devOrder == 4)
                {
                    strParamName = "F_NumParam2";
                }
                else if (devOrder == 3 || devOrder == 5)
                {
                    strParamName = "F_NumParam5";
                }
            }
            
            try
            {
                // For stacker commands 3 and 5, F_NumParam5 is read as the X coordinate;
                // GetBoxQuantityFromMonitor reads the same column without regard to the command.
                dv = DbHelperSQL.Query("SELECT " + strParamName + " FROM T_Monitor_Task WHERE (F_MonitorIndex = " + monitorIndex + ")").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    return Convert.ToInt32(dv[0][0]);
                }
                return -1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// 获取监控Y坐标
        /// </summary>
        /// <param name="monitorIndex"></param>
        /// <param name="devIdx"></param>
        /// <param name="devOrder"></param>
        /// <returns></returns>
        public static int GetYCoorFromMonitor(int monitorIndex, int devIdx, int devOrder)
        {
            DataView dv;
            string strParamName = "F_NumParam3";

            // Stacker commands 2 and 4 read F_NumParam3, commands 3 and 5 F_NumParam6, as in the
            // X getter. Other commands read F_NumParam3.
            if (CGeneralFunction.GetDeviceKindIdx(devIdx) == 1) //stacker
            {
                if (devOrder == 2 || devOrder == 4)
                {
                    strParamName = "F_NumParam3";
                }
                else if (devOrder == 3 || devOrder == 5)
                {
                    strParamName = "F_NumParam6";
                }
            }

            try
            {
                // -1 for a missing monitor row; GetUseAwayFork and DoubleForkIfSync then compare
                // that -1 against partner coordinates like any other value.
                dv = DbHelperSQL.Query("SELECT " + strParamName + " FROM T_Monitor_Task WHERE (F_MonitorIndex = " + monitorIndex + ")").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    return Convert.ToInt32(dv[0][0]);
                }
                return -1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// 根据监控指针取关联双叉任务的监控信息
        /// </summary>
        /// <param name="monitorIndex"></param>
        /// <param name="devIdx"></param>
        /// <returns>
        /// string[0]监控ID
        /// string[1]监控前方探测标志
        /// string[2]监控设备序号
        /// string[3]监控路径ID
        /// </returns>
        public static string[] GetDoubleForkMonitorInfo(int monitorIndex, int devIdx)
        {
            DataView dv;
            string[] monitorInfo = null;
            try
            {
                // The command index comes from this monitor, so the partner row found must be for
                // the same device and the same command.
                int mankind = CGeneralFunction.GetManageTaskKindIndexFromMonitor(monitorIndex);
                int fid = CGeneralFunction.GetManageTaskIndexfromMonitor(monitorIndex);
                int devOrder = CGeneralFunction.GetDeviceOrderFromMonitor(monitorIndex);

                // Forward join first, then the reverse join; the first direction that yields a row
                // is used, even if the other direction would also match.
                string sqlStr = "SELECT F_MonitorIndex,F_AheadDetect,F_DeviceIndex,F_RouteID FROM T_Manage_Task,T_Monitor_Task Where (T_Manage_Task.F_RELATIVECONTORLID = T_Monitor_Task.F_ManageTaskIndex " +
                   " AND T_Manage_Task.F_ManageTaskKindIndex = T_Monitor_Task.F_ManageTASKKINDINDEX) and ( T_Monitor_Task.F_ManageTaskKindIndex = " + mankind.ToString() + ") " +
                   "AND (FID = " + fid.ToString() + ") and (F_DeviceIndex=" + devIdx.ToString() + " and F_DeviceCommandIndex=" + devOrder.ToString() + ")";
                dv = DbHelperSQL.Query(sqlStr).Tables[0].DefaultView;

                if (dv.Count > 0)
                {
                    // The array always has four text entries in this order: monitor index,
                    // ahead-detect value, device index, route ID; NULL columns become empty
                    // strings.
                    monitorInfo = new string[4];
                    monitorInfo[0] = dv[0]["F_MonitorIndex"].ToString();
                    monitorInfo[1] = dv[0]["F_AheadDetect"].ToString();
                    monitorInfo[2] = dv[0]["F_DeviceIndex"].ToString();
                    monitorInfo[3] = dv[0]["F_RouteID"].ToString();
                }
                else
                {
                    sqlStr = "SELECT F_MonitorIndex,F_AheadDetect,F_DeviceIndex,F_RouteID FROM T_Manage_Task,T_Monitor_Task Where (T_Manage_Task.FID = T_Monitor_Task.F_ManageTaskIndex " +
                      " AND T_Manage_Task.F_ManageTaskKindIndex = T_Monitor_Task.F_ManageTASKKINDINDEX) and ( T_Monitor_Task.F_ManageTaskKindIndex = " + mankind.ToString() + ") " +
                      "AND (F_RELATIVECONTORLID = " + fid.ToString() + ") and (F_DeviceIndex=" + devIdx.ToString() + " and F_DeviceCommandIndex=" + devOrder.ToString() + ")";
                    dv = DbHelperSQL.Query(sqlStr).Tables[0].DefaultView;
                    if (dv.Count > 0)
                    {
                        monitorInfo = new string[4];
                        monitorInfo[0] = dv[0]["F_MonitorIndex"].ToString();
                        monitorInfo[1] = dv[0]["F_AheadDetect"].ToString();
                        monitorInfo[2] = dv[0]["F_DeviceIndex"].ToString();
                        monitorInfo[3] = dv[0]["F_RouteID"].ToString();
                    }
                    else
                    {
                        // null means neither direction found a partner monitor row.
                        return null;
                    }
                }
                return monitorInfo;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
                // The return statement has already taken the array reference, so setting the local
                // to null here does not change what the caller receives.
                monitorInfo = null;
            }
        }

        /// <summary>
        ///  根据监控指针判双叉缓存区是否动作
        /// </summary>
        /// <param name="monitorIndex"></param>
        /// <param name="devIdx"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public static bool GetDoubleForkMonitorInfo(int monitorIndex, int devIdx, int status)
        {
            DataView dv;
            try
            {
                int mankind = CGeneralFunction.GetManageTaskKindIndexFromMonitor(monitorIndex);
                int fid = CGeneralFunction.GetManageTaskIndexfromMonitor(monitorIndex);

                // Unlike the string[] overload, there is no command filter: any monitor row of the
                // partner task on devIdx with f_status above status counts. Example: status=0 is
                // met by a partner row on this device with f_status 1 or more.
                string sqlStr = "SELECT F_MonitorIndex,F_AheadDetect,F_DeviceIndex,F_RouteID FROM T_Manage_Task,T_Monitor_Task Where (T_Manage_Task.F_RELATIVECONTORLID = T_Monitor_Task.F_ManageTaskIndex " +
                   " AND T_Manage_Task.F_ManageTaskKindIndex = T_Monitor_Task.F_ManageTASKKINDINDEX) and ( T_Monitor_Task.F_ManageTaskKindIndex = " + mankind.ToString() + ") " +
                   "AND (FID = " + fid.ToString() + ") and (F_DeviceIndex=" + devIdx.ToString() + " and f_status>" + status.ToString() + ")";
                dv = DbHelperSQL.Query(sqlStr).Tables[0].DefaultView;

                if (dv.Count > 0)
                {
                    return true;
                }
                else
                {
                    // Reverse direction; false only when neither direction has such a row.
                    sqlStr = "SELECT F_MonitorIndex,F_AheadDetect,F_DeviceIndex,F_RouteID FROM T_Manage_Task,T_Monitor_Task Where (T_Manage_Task.FID = T_Monitor_Task.F_ManageTaskIndex " +
                      " AND T_Manage_Task.F_ManageTaskKindIndex = T_Monitor_Task.F_ManageTASKKINDINDEX) and ( T_Monitor_Task.F_ManageTaskKindIndex = " + mankind.ToString() + ") " +
                      "AND (F_RELATIVECONTORLID = " + fid.ToString() + ") and (F_DeviceIndex=" + devIdx.ToString() + " and f_status>" + status.ToString() + ")";
                    dv = DbHelperSQL.Query(sqlStr).Tables[0].DefaultView;
                    if (dv.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// Reports whether the paired manage task has not yet set FIntoStepOK to '1'. It follows
        /// this task's F_RELATIVECONTORLID when that is not -1; only when the link is -1, or no
        /// manage row exists, does it search for a task of the same kind linking back to fid. A
        /// true result makes DoubleForkIfSync return true at once.
        /// </summary>
        public static bool GetDoubleForkUnIntoStep(int monitorIndex)
        {
            DataView dv;
            try
            {
                int mankind = CGeneralFunction.GetManageTaskKindIndexFromMonitor(monitorIndex);
                int fid = CGeneralFunction.GetManageTaskIndexfromMonitor(monitorIndex);

                string sqlStr = "SELECT F_RELATIVECONTORLID FROM T_Manage_Task Where (T_Manage_Task.F_RELATIVECONTORLID <>-1 ) and ( F_ManageTaskKindIndex = " + mankind.ToString() + ") " +
                    "AND (FID = " + fid.ToString() + ")";
                dv = DbHelperSQL.Query(sqlStr).Tables[0].DefaultView;

                if (dv.Count > 0)
                {
                    // In SQL, FIntoStepOK<>'1' does not match NULL, so a partner whose FIntoStepOK
                    // is NULL is not reported. If the linked task already has '1', false is
                    // returned without trying the reverse link.
                    sqlStr = "SELECT FID FROM T_Manage_Task Where ( F_ManageTaskKindIndex = " + mankind.ToString() + ") " +
                        "AND (FID = " + dv[0][0].ToString() + " and FIntoStepOK<>'1')";

                    dv = DbHelperSQL.Query(sqlStr).Tables[0].DefaultView;
                    if (dv.Count > 0)
                    {
                        return true;
                    }
                }
                else
                {
                    sqlStr = "SELECT FID FROM T_Manage_Task Where ( F_ManageTaskKindIndex = " + mankind.ToString() + ") " +
                        "AND (F_RELATIVECONTORLID = " + fid.ToString() + ")";
                    // Takes the first task of this kind that links to fid; the query has no
                    // ordering, so with several such tasks which one is checked is not fixed by
                    // the query.
                    dv = DbHelperSQL.Query(sqlStr).Tables[0].DefaultView;
                    if (dv.Count > 0)
                    {
                        sqlStr = "SELECT FID FROM T_Manage_Task Where ( F_ManageTaskKindIndex = " + mankind.ToString() + ") " +
                    "AND (FID = " + dv[0][0].ToString() + " and FIntoStepOK<>'1')";
                        dv = DbHelperSQL.Query(sqlStr).Tables[0].DefaultView;
                        if (dv.Count > 0)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// 获取监控任务编号
        /// </summary>
        /// <param name="monitorIdx">监控编号</param>
        /// <returns>监控任务编号</returns>
        public static int GetManageTaskIndexfromMonitor(int monitorIdx)
        {
            DataView dv;
            try
            {
                // -1 for an unknown monitor index; the double-fork checks then search with FID -1.
                dv = DbHelperSQL.Query("SELECT F_ManageTaskIndex FROM T_Monitor_Task WHERE (F_MonitorIndex = " + monitorIdx + ")").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    return Convert.ToInt32(dv[0]["F_ManageTaskIndex"]);
                }
                return -1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// 获取监控任务类型编号
        /// </summary>
        /// <param name="monitorIdx">监控编号</param>
        /// <returns>监控任务类型编号</returns>
        public static int GetManageTaskKindIndexFromMonitor(int monitorIdx)
        {
            DataView dv;
            try
            {
                // A NULL F_ManageTaskKindIndex is not filtered out, so Convert.ToInt32 would
                // throw; GetDeviceOrderFromMonitor, by contrast, excludes NULLs in its WHERE
                // clause.
                dv = DbHelperSQL.Query("SELECT F_ManageTaskKindIndex FROM T_Monitor_Task WHERE (F_MonitorIndex = " + monitorIdx + ")").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    return Convert.ToInt32(dv[0]["F_ManageTaskKindIndex"]);
                }
                return -1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// 获取设备动作序号
        /// </summary>
        /// <param name="MonitorIndex">设备动作编号</param>
        /// <returns>返回设备动作序号</returns>
        public static int GetDeviceOrderFromMonitor(int MonitorIndex)
        {
            DataView dv;
            try
            {
                // The IS NOT NULL condition turns a NULL command into the same -1 as a missing
                // monitor row instead of a conversion error.
                string sqlStr = "select F_DeviceCommandIndex from T_Monitor_Task where (F_DeviceCommandIndex IS NOT NULL) and F_MonitorIndex=" + MonitorIndex;

                dv = DbHelperSQL.Query(sqlStr).Tables[0].DefaultView;

                if (dv.Count > 0)
                {
                    return Convert.ToInt32(dv[0]["F_DeviceCommandIndex"]);
                }
                return -1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }
        
        /// <summary>
        /// 根据设备索引，查询出该设备属于何类设备，库门，运输机等
        /// </summary>
        /// <param name="devIdx">设备索引</param>
        /// <returns>
        /// 返回该设备种类序号
        /// </returns>
        public static int GetDeviceKindIdx(int devIdx)
        {
            try
            {
                // The kind returned drives the column choice in every coordinate getter: 1 selects
                // the stacker rules, and 6 selects the gate rule in EqualAGVGateDoubleFork.
                devinfo = BaseDeviceService.GetDeviceInfo(devIdx);
                
                return devinfo.DeviceKind;
            }
            catch (Exception ex) 
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取设备序号
        /// </summary> 
        /// <param name="MonitorIndex">监控编号</param>
        /// <returns>设备序号</returns>
        public static int GetDeviceIndexFromMonitor(int MonitorIndex)
        {
            DataView dv;
            try
            {
                // As in GetDeviceOrderFromMonitor, a NULL device index and a missing row both give
                // -1.
                string sqlStr = "select F_DeviceIndex from T_Monitor_Task where (F_DeviceIndex IS NOT NULL) and F_MonitorIndex=" + MonitorIndex;

                dv = DbHelperSQL.Query(sqlStr).Tables[0].DefaultView;

                if (dv.Count > 0)
                {
                    return Convert.ToInt32(dv[0]["F_DeviceIndex"]);
                }
                return -1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// 取货架库进出库作业箱条数
        /// </summary> 
        /// <param name="MonitorIndex">监控编号</param>
        /// <returns>箱条数</returns>
        public static int GetBoxQuantityFromMonitor(int MonitorIndex)
        {
            DataView dv;
            try
            {
                // Reads F_NumParam5, the column the stacker getters use as X on commands 3 and 5;
                // a missing row or a NULL value gives 0 rather than -1.
                string sqlStr = "select F_NumParam5 from T_Monitor_Task where (F_NumParam5 IS NOT NULL) and F_MonitorIndex=" + MonitorIndex;

                dv = DbHelperSQL.Query(sqlStr).Tables[0].DefaultView;

                if (dv.Count > 0)
                {
                    return Convert.ToInt32(dv[0]["F_NumParam5"]);
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// 取监控对应管理任务的出库类型
        /// </summary> 
        /// <param name="MonitorIndex">监控编号</param>
        /// <returns>出库类型</returns>
        public static int GetTypeFromMonitor(int MonitorIndex)
        {
            DataView dv;
            try
            {
                // Joins on FID alone, without the task kind, and reads SENDOUT_TYPE from the first
                // joined row; if manage tasks of several kinds share that FID, whichever row comes
                // first decides. No matching manage task gives 0.
                string sqlStr = "select * from T_Manage_Task,T_Monitor_Task where T_Manage_Task.fid= T_Monitor_Task.F_ManageTaskIndex and F_MonitorIndex=" + MonitorIndex;

                dv = DbHelperSQL.Query(sqlStr).Tables[0].DefaultView;

                if (dv.Count > 0)
                {
                    return Convert.ToInt32(dv[0]["SENDOUT_TYPE"]);
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }
        /// <summary>
        /// Returns the device's DoubleForkDetect setting converted with Convert.ToInt32, then
        /// clears the shared devinfo field in finally; a failure in the fetch or the conversion is
        /// rethrown.
        /// </summary>
        public static int GetDoubleForkDetect(int devinx)
        {
            try
            {
                devinfo = BaseDeviceService.GetDeviceInfo(devinx);
                return Convert.ToInt32(devinfo.DoubleForkDetect);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                devinfo = null;
            }
        }

        #region IO委托过来的任务状态参数

        /// <summary>
        /// These codes are read from IOControlService by static field initializers during type
        /// initialization, and each keeps the StatusID found for its own name for the rest of the
        /// process. An exception thrown while loading any of them surfaces as a
        /// TypeInitializationException, and the class stays unusable afterwards.
        /// </summary>
        public static readonly int TASKWAIT = IOControlService.GetIOControlStatus("TASKWAIT").StatusID; // 任务执行前的等待

        public static readonly int TASKRUN = IOControlService.GetIOControlStatus("TASKRUN").StatusID; // 指定IO委托设备执行任务

        public static readonly int TASKALTERROUTEAPPLY = IOControlService.GetIOControlStatus("TASKALTERROUTEAPPLY").StatusID; // 请求换路-IWES新任务到达

        public static readonly int TASKALTERROUTEREPLY = IOControlService.GetIOControlStatus("TASKALTERROUTEREPLY").StatusID; // IO响应设备方

        public static readonly int TASKDELETE = IOControlService.GetIOControlStatus("TASKDELETE").StatusID; // 任务作废-未到达设备

        public static readonly int TASKSTOPOUTPUT = IOControlService.GetIOControlStatus("TASKSTOPOUTPUT").StatusID; // 任务作废-已到达设备

        public static readonly int TASKUNPACKFINISH = IOControlService.GetIOControlStatus("TASKUNPACKFINISH").StatusID; //拆码垛机已完成

        public static readonly int TASKTYPEERROR = IOControlService.GetIOControlStatus("TASKTYPEERROR").StatusID; //类型错误，将会转下达手动作业

        public static readonly int TASKPACKFINISH = IOControlService.GetIOControlStatus("TASKPACKFINISH").StatusID; //整个这组托盘放货完成

        public static readonly int TASKCANCEL = IOControlService.GetIOControlStatus("TASKCANCEL").StatusID; //托盘取消作业，将会转下达手动作业

        public static readonly int TASKREPEATINPUT = IOControlService.GetIOControlStatus("TASKREPEATINPUT").StatusID; //检测到重复入库

        public static readonly int TASKEMPTYOUTPUT = IOControlService.GetIOControlStatus("TASKEMPTYOUTPUT").StatusID; //检测到空库出库

        public static readonly int TASKABEND = IOControlService.GetIOControlStatus("TASKABEND").StatusID; // 任务异常完成

        public static readonly int TASKFINISH = IOControlService.GetIOControlStatus("TASKFINISH").StatusID; // 任务正常结束

        public static readonly int TASKINPUTRFIDERROR = IOControlService.GetIOControlStatus("TASKINPUTRFIDERROR").StatusID; //入库时读码失败

        public static readonly int TASKOUTCONFIRM = IOControlService.GetIOControlStatus("TASKOUTCONFIRM").StatusID; // 出库确认

        public static readonly int TASKCHANGEFORK = IOControlService.GetIOControlStatus("TASKCHANGEFORK").StatusID; //有任务动态改变伸出/缩进双叉

        public static readonly int TASKCONTROLREADED = IOControlService.GetIOControlStatus("TASKCONTROLREADED").StatusID; //控制命令已读取

        public static readonly int TASKSINGLEFORKRUN = IOControlService.GetIOControlStatus("TASKSINGLEFORKRUN").StatusID; //双工执行单工

        #endregion

        #region IO委托设备状态参数
        /// <summary>
        /// Device-side status codes, loaded the same way and at the same time as the task status
        /// codes above.
        /// </summary>
        public static readonly int STACKREPEATINPUT = IOControlService.GetIOControlStatus("STACKREPEATINPUT").StatusID; //重复入库

        public static readonly int STACKEMPTYOUTPUT = IOControlService.GetIOControlStatus("STACKEMPTYOUTPUT").StatusID; //空库出库

        public static readonly int STACKREPEATINPUTAWAY = IOControlService.GetIOControlStatus("STACKREPEATINPUTAWAY").StatusID; //重复入库（迁出口）

        public static readonly int STACKEMPTYOUTPUTAWAY = IOControlService.GetIOControlStatus("STACKEMPTYOUTPUTAWAY").StatusID; //空库出库（迁出口）

        public static readonly int STACKREPEATINPUTDOUBLE = IOControlService.GetIOControlStatus("STACKREPEATINPUTDOUBLE").StatusID; //重复入库（双工迁出口）

        public static readonly int STACKEMPTYOUTPUTDOUBLE = IOControlService.GetIOControlStatus("STACKEMPTYOUTPUTDOUBLE").StatusID; //空库出库（双工迁出口）

        #endregion
    }
}
