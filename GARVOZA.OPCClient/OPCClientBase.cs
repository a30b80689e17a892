/*
 * Sends device commands to a PLC as OPC item writes, and a factory creates the communication
 * objects by name through reflection. CSendDeviceOrder looks up each device's row in T_Base_Device
 * and uses its F_DBW1Address as the base offset for items named "DB1,byte…" or "DB1,int…". Each
 * command fills parallel arrays of item names and values, points the static CCommonOPCClient at
 * the configured host and ProgID, and writes all items in one synchronous call. Task commands are
 * written twice: first with the leading flag byte at 0, then with that byte set to MessageIndex.
 * After that the values are logged through CCarryConvert.WriteDarkCasket and an extra barcode may
 * be sent to a linked device. Failures in CSendDeviceOrder come back as false, with the reason
 * kept in CommLayerError.
 */
using System;
using GARVOZA.Common;
using GARVOZA.Model;
using GARVOZA.DataService;
using System.Data;
using GARVOZA.DBUtility;
using System.Reflection;//提供加载和操作程序集的 Assembly 类型。
using Microsoft.VisualBasic;

namespace GARVOZA.OPCClient
{
    /// <summary>
    /// 此类是通讯方法工厂
    /// </summary>
    public sealed class CommModeCreate
    {
        /// <summary>
        /// Shared by both factory methods. Each call overwrites it before reading it, and since
        /// GetAssemblyName ignores its argument, the value is always "GARVOZA.OPCClient".
        /// </summary>
        private static string assemblyName = "";
        /// <summary>
        /// 私有构造，防止实例化
        /// </summary>
        private CommModeCreate()
        {
        }

        /// <summary>
        /// 创建得到设备状态
        /// </summary>
        /// <returns></returns>
        public static IGetDeviceState CreateGetDeviceState(int Devices)
        {
            try
            {
                // The device number is passed on, but the name that comes back does not depend on
                // it, so every device gets its type from the same assembly.
                assemblyName = GetAssemblyName(Devices);
                string className = assemblyName + ".CGetDeviceState";
                // The type name resolves to "GARVOZA.OPCClient.CGetDeviceState". If the loaded
                // assembly has no type of that name, CreateInstance returns null and the cast of
                // null succeeds, so the caller receives null rather than an exception.
                return (IGetDeviceState)Assembly.Load(assemblyName).CreateInstance(className);
            }
            catch (Exception e)
            {
                // Load errors and an InvalidCastException from a type that does not implement the
                // interface reach the caller here; nothing is swallowed.
                throw e;
            }
        }
        /// <summary>
        /// 创建发送设备命令方法
        /// </summary>
        /// <returns></returns>
        public static ISendDeviceOrder CreateSendDeviceOrder(int Devices)
        {
            try
            {
                assemblyName = GetAssemblyName(Devices);
                string className = assemblyName + ".CSendDeviceOrder";
                // Loads the assembly by its display name and instantiates
                // "GARVOZA.OPCClient.CSendDeviceOrder". A missing assembly throws; a missing type
                // yields null.
                return (ISendDeviceOrder)Assembly.Load(assemblyName).CreateInstance(className);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// 返回本层DLL名称
        /// </summary>
        /// <returns></returns>
        private static string GetAssemblyName(int Devices)
        {
            try
            {
				// Constant result: the Devices value is never consulted, so the try/catch around
				// it has nothing that can throw.
				return "GARVOZA.OPCClient";
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
    /// <summary>
    /// 发送设备命令类
    /// </summary>
    public class CSendDeviceOrder : ISendDeviceOrder
    {
        #region 属性
        /// <summary>
        /// Set only on a failure path and never cleared on success, so after a successful call it
        /// may still hold the message from an earlier failure. Callers should read it only after a
        /// false return.
        /// </summary>
        private string _commLayerError;//通讯层通讯失败原因
        private MDevice devinfo;
        /// <summary>
        /// 得到通讯层错误信息
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string CommLayerError
        {
            get { return _commLayerError; }
            set { _commLayerError = value; }
        }
        #endregion
        #region 构造
        /// <summary>
        /// 构造函数
        /// </summary>
        public CSendDeviceOrder()
        {
        }
        #endregion
        #region 发送数据
        public bool SendDeviceOrder(int MessageIndex, int TaskIndex, int Order, int DeviceIndex, int StartX, int StartY,
                                    int StartZ, int EndX, int EndY, int EndZ, string DoubleFork)
        {
            try
            {
                return true;
            }
            catch (Exception e)
            {
                _commLayerError = "OPCClient.CSendDeviceOrder.SendDeviceOrder发生错误：" + e.Message;
                return false;
            }
        }


        /// <summary>
        /// 发送堆垛机命令
        /// </summary>
        /// <param name="Order"></param>
        /// <param name="DeviceIndex"></param>
        /// <param name="StartX"></param>
        /// <param name="StartY"></param>
        /// <param name="StartZ"></param>
        /// <param name="EndX"></param>
        /// <param name="EndY"></param>
        /// <param name="EndZ"></param>
        /// <returns></returns>
        public bool SendDeviceOrder(int MessageIndex, int TaskIndex, int Order, int DeviceIndex, int StartX, int StartY,
                                    int StartZ, int EndX, int EndY, int EndZ)
        {
            // Stacker-crane command (device kind "1"). It writes nine items starting at
            // F_DBW1Address: byte +0 is the flag, byte +1 is Order, int +2 is TaskIndex, bytes +4
            // to +6 are start X/Y/Z, and bytes +7 to +9 are end X/Y/Z.
            string[] ItemNames = null;
            string[] ItemValues = null;
            try
            {
                int Source_EquipType = 0;//巷道堆垛机上货位水平位置
                int Destination_EquipType = 0;//巷道堆垛机下货位垂直位置
                // Receives F_DBW1Address. Every item address below is this base plus a fixed
                // offset.
                int i2init = 0;//PLC地址2偏移量
                //根据设备索引查询出设备，判断是否是堆垛机，不是堆垛机则返回错误
                DataView dvDev = DbHelperSQL.Query("SELECT F_DBW1Address,F_DBWSendLength,F_DeviceIndex,F_DeviceKindIndex," +
                    "F_OPCProgID, F_RemoteIP FROM T_Base_Device where F_DeviceIndex=" + DeviceIndex).Tables[0].DefaultView;
                // An unknown DeviceIndex returns no rows and ends here with false, before anything
                // is written.
                if (dvDev.Count == 0)
                {
                    _commLayerError = "OPCClient.CSendDeviceOrder.SendDeviceOrder发生错误：在设备表中没找到设备所引！";
                    return false;
                }
                // Devices of any kind other than "1" are refused, so this overload only ever
                // writes to stacker cranes.
                if (dvDev[0]["F_DeviceKindIndex"].ToString() != "1")
                {
                    _commLayerError = "OPCClient.CSendDeviceOrder.SendDeviceOrder发生错误：堆垛机以外的设备使用此方法不正确!";
                    return false;
                }
                //1、判断参数是否正确
                if (dvDev[0]["F_DeviceKindIndex"].ToString() == "1")
                {
                    devinfo = BaseDeviceService.GetDeviceInfo(DeviceIndex);//得到设备信息
                    //定义发送数据项名称
                    ItemNames = new string[9];
                    ItemValues = new string[9];
                    // The Z coordinates are reduced to a side code before sending. Zero stays 0,
                    // any nonzero even value becomes 2 and any odd value becomes 1. For example,
                    // StartZ 4 is sent as 2 and EndZ 3 is sent as 1. Since -3 % 2 is -1, negative
                    // odd values also become 1.
                    if (StartZ != 0)
                    {
                        if (StartZ % 2 == 0) { StartZ = 2; }
                        else { StartZ = 1; }
                    }
                    if (EndZ != 0)
                    {
                        if (EndZ % 2 == 0) { EndZ = 2; }
                        else { EndZ = 1; }
                    }
                    if (Source_EquipType != 0)
                    {
                        if (Source_EquipType % 2 == 0) { Source_EquipType = 2; }
                        else { Source_EquipType = 1; }
                    }
                    if (Destination_EquipType != 0)
                    {
                        if (Destination_EquipType % 2 == 0) { Destination_EquipType = 2; }
                        else { Destination_EquipType = 1; }
                    }
                    // Worked example with F_DBW1Address 100: the items are DB1,byte100 (flag),
                    // byte101 (Order), int102 (TaskIndex, covering bytes 102–103), then byte104 to
                    // byte109 for the six coordinates. A null F_DBW1Address makes Convert.ToInt32
                    // throw, and the catch turns that into false.
                    i2init = Convert.ToInt32(dvDev[0]["F_DBW1Address"]);
                    ItemNames[0] = "DB1,byte" + Convert.ToString(i2init);
                    // In the first pass the flag byte is 0. It takes the real MessageIndex only in
                    // the second write below, after the rest of the block has already been written
                    // once.
                    ItemValues[0] = "0";

                    ItemNames[1] = "DB1,byte" + Convert.ToString(i2init + 1);
                    ItemValues[1] = Convert.ToString(Order);

                    ItemNames[2] = "DB1,int" + Convert.ToString(i2init + 2);
                    ItemValues[2] = Convert.ToString(TaskIndex);

                    ItemNames[3] = "DB1,byte" + Convert.ToString(i2init + 4);
                    ItemValues[3] = Convert.ToString(StartX);

                    ItemNames[4] = "DB1,byte" + Convert.ToString(i2init + 5);
                    ItemValues[4] = Convert.ToString(StartY);

                    ItemNames[5] = "DB1,byte" + Convert.ToString(i2init + 6);
                    ItemValues[5] = Convert.ToString(StartZ);

                    ItemNames[6] = "DB1,byte" + Convert.ToString(i2init + 7);
                    ItemValues[6] = Convert.ToString(EndX);

                    ItemNames[7] = "DB1,byte" + Convert.ToString(i2init + 8);
                    ItemValues[7] = Convert.ToString(EndY);

                    ItemNames[8] = "DB1,byte" + Convert.ToString(i2init + 9);
                    ItemValues[8] = Convert.ToString(EndZ);
                    #region 2、写入前准备及发送数据
                    // Hostname and ProgID are static on CCommonOPCClient and come from application
                    // settings on every call. F_OPCProgID and F_RemoteIP from the device row are
                    // selected but not used for the connection.
                    CCommonOPCClient.Hostname = AppSettings.GetValue("HostName");
                    CCommonOPCClient.ProgID = AppSettings.GetValue("OPCProgID");
                    // A failed write returns false here without setting CommLayerError in this
                    // method, so the second pass, the log and the barcode are all skipped.
                    if (!CCommonOPCClient.SyncWriteAllItemValue(ItemNames, ItemValues))
                    {
                        return false;
                    }
                    // The second pass resends all nine items. Only item 0 changes, to
                    // MessageIndex; the other eight repeat the values already written.
                    ItemNames[0] = "DB1,byte" + Convert.ToString(i2init);
                    ItemValues[0] = Convert.ToString(MessageIndex);
                    if (!CCommonOPCClient.SyncWriteAllItemValue(ItemNames, ItemValues))
                    {
                        return false;
                    }
                    #endregion
                    #region 3、写数据至历史状态表NDC_STATE
                    //写条码，标志位均写写至DBWStart
                    string logText = "";
                    // Joins values 0 to 8 with "**" prefixes. For example, MessageIndex 1, Order
                    // 2, TaskIndex 35, start 3/4/1 and end 5/6/2 give
                    // "**1**2**35**3**4**1**5**6**2".
                    for (int i = 0; !(i > 8); i++)
                    {
                        logText += "**"+ItemValues[i];
                    }
                    CCarryConvert.WriteDarkCasket("OPCClient", "SendDeviceOrder", DeviceIndex.ToString(), logText);
                    // Unlike the position overloads, this one calls WriteBarcode whatever
                    // MessageIndex is. A barcode failure makes the whole call return false even
                    // though both OPC writes have already been done.
                    if (!WriteBarcode(DeviceIndex, TaskIndex))
                    {
                        return false;
                    }
                    #endregion
                }
                return true;
            }
            catch (Exception e)
            {
                _commLayerError = "OPCClient.CSendDeviceOrder.SendDeviceOrder发生错误：" + e.Message;
                return false;
            }
            finally
            {
                ItemNames = null;
                ItemValues = null;
            }
        }

        /// <summary>
        /// 把一个位置写入堆垛机PLC
        /// </summary>
        /// <param name="Order">任务类型</param>
        /// <param name="DeviceIndex">设备索引</param>
        /// <param name="ArrowDeviceIndex">位置</param>
        /// <returns></returns>
        public bool SendDeviceOrder(int MessageIndex, int TaskIndex, int Order, int DeviceIndex, int ArrowDeviceIndex)
        {
            // Non-crane command carrying a target position. Kind "7" devices succeed with nothing
            // sent, and kind "1" devices are refused. All other kinds get Order, the task or
            // equipment values, and ArrowDeviceIndex, written with the same two-pass flag
            // handshake.
            MDevice dev;
            string[] ItemNames = null;
            string[] ItemValues = null;
            try
            {
                int Source_EquipType = 0;//巷道堆垛机上货位水平位置
                int Destination_EquipType = 0;//巷道堆垛机下货位垂直位置
                int lastItem = 0;//记录日志的最后一项
                int i2init = 0;//PLC地址2偏移量
                //根据设备索引查询出设备，判断是否是堆垛机，不是堆垛机则返回错误
                DataView dvDev = DbHelperSQL.Query("SELECT F_DBW1Address,F_DBWSendLength,F_DeviceIndex,F_DeviceKindIndex," +
                    "F_OPCProgID, F_RemoteIP FROM T_Base_Device where F_DeviceIndex=" + DeviceIndex).Tables[0].DefaultView;
                if (dvDev.Count == 0)
                {
                    _commLayerError = "OPCClient.CSendDeviceOrder.SendDeviceOrder发生错误：设备索引不存在!";
                    return false;
                }
                dev = BaseDeviceService.GetDeviceInfo(DeviceIndex);//得到设备信息
                //定义发送数据项名称
                int itemCount = (dev != null && (dev.IfCorrelDoubleFork == "1" || dev.UseCommonDB == "1")) ? 5 : 4;
                // Five items are used when the device has IfCorrelDoubleFork or UseCommonDB set to
                // "1", otherwise four. If GetDeviceInfo returns null, the array has four items,
                // but reading dev.IfCorrelDoubleFork below throws, and the catch turns that into
                // false.
                ItemNames = new string[itemCount];
                ItemValues = new string[itemCount];
                // Only items 0 to 3 are logged. A fifth item, when present, is written to the PLC
                // but left out of the log text.
                lastItem = 3;
                //1、判断参数是否正确--此类设备无需发送
                if (dvDev[0]["F_DeviceKindIndex"].ToString() == "7")
                {
                    // Kind "7" counts as success without any write, log entry or barcode. This
                    // check comes after the arrays have been sized.
                    return true;
                }
                //1、判断参数是否正确--堆垛机不允许使用此方法
                if (dvDev[0]["F_DeviceKindIndex"].ToString() == "1")
                {
                    // Stacker cranes must use the coordinate overload, so kind "1" is rejected
                    // before anything is written.
                    _commLayerError = "OPCClient.CSendDeviceOrder.SendDeviceOrder发生错误：堆垛机不允许使用此方法!";
                    return false;
                }
                i2init = Convert.ToInt32(dvDev[0]["F_DBW1Address"]);
                ItemNames[0] = "DB1,byte" + Convert.ToString(i2init + 1);
                ItemValues[0] = Convert.ToString(Order);

                // Double-fork layout: byte +1 is Order, int +2 and int +4 carry Source_EquipType
                // and Destination_EquipType (both still 0 in this method), byte +0 is the flag and
                // int +6 is ArrowDeviceIndex. TaskIndex is not written in this branch.
                if (dev.IfCorrelDoubleFork == "1")
                {
                    ItemNames[1] = "DB1,int" + Convert.ToString(i2init + 2);
                    ItemValues[1] = Convert.ToString(Source_EquipType);

                    ItemNames[2] = "DB1,int" + Convert.ToString(i2init + 4);
                    ItemValues[2] = Convert.ToString(Destination_EquipType);


                    ItemNames[3] = "DB1,byte" + Convert.ToString(i2init);
                    ItemValues[3] = "0";

                    ItemNames[4] = "DB1,int" + Convert.ToString(i2init + 6);
                    ItemValues[4] = Convert.ToString(ArrowDeviceIndex);
                }
                else
                {
                    // Ordinary layout, for example with base 200, Order 3, TaskIndex 12 and
                    // ArrowDeviceIndex 1005: byte201=3, int202=12, int204=1005 and byte200=0. With
                    // UseCommonDB, int206 also receives this device's own index.
                    ItemNames[1] = "DB1,int" + Convert.ToString(i2init + 2);
                    ItemValues[1] = Convert.ToString(TaskIndex);
                    ItemNames[2] = "DB1,int" + Convert.ToString(i2init + 4);
                    ItemValues[2] = Convert.ToString(ArrowDeviceIndex);
                    ItemNames[3] = "DB1,byte" + Convert.ToString(i2init);
                    ItemValues[3] = "0";
                    //若要求使用共用DB，则写入本设备索引
                    if (dev.UseCommonDB == "1")
                    {
                        ItemNames[4] = "DB1,int" + Convert.ToString(i2init + 6);
                        ItemValues[4] = Convert.ToString(DeviceIndex);
                    }
                }
                #region 1、写入前准备及发送数据
                CCommonOPCClient.Hostname = AppSettings.GetValue("HostName");
                CCommonOPCClient.ProgID = AppSettings.GetValue("OPCProgID");
                if (!CCommonOPCClient.SyncWriteAllItemValue(ItemNames, ItemValues))
                {
                    return false;
                }
                // In this overload the flag sits at array index 3, not 0, so the second pass
                // changes element 3 to MessageIndex and resends every item again.
                ItemNames[3] = "DB1,byte" + Convert.ToString(i2init);
                ItemValues[3] = Convert.ToString(MessageIndex);
                if (!CCommonOPCClient.SyncWriteAllItemValue(ItemNames, ItemValues))
                {
                    return false;
                }
                #endregion
                #region 2、写数据至历史状态表NDC_STATE
                //写条码，标志位均写写至DBWStart
                string logText = "";
                // The log text ends with the MessageIndex value, because element 3 was replaced
                // before logging. For example: "**3**12**1005**1".
                for (int i = 0; !(i > lastItem); i++)
                {
                    logText = logText + "**" + ItemValues[i];
                }
                CCarryConvert.WriteDarkCasket("OPCClient", "SendDeviceOrder", DeviceIndex.ToString(), logText);
                // The barcode is sent only when MessageIndex is 1. Any other flag value skips
                // WriteBarcode and returns true.
                if (MessageIndex == 1)
                {
                    if (!WriteBarcode(DeviceIndex, TaskIndex))
                    {
                        return false;
                    }
                }
                #endregion
                return true;
            }
            catch (Exception e)
            {
                _commLayerError = "OPCClient.CSendDeviceOrder.SendDeviceOrder发生错误：" + e.Message;
                return false;
            }
            finally
            {
                dev = null;
                ItemNames = null;
                ItemValues = null;
            }
        }
        /// <summary>
        /// 把一个位置写入堆垛机PLC
        /// </summary>
        /// <param name="Order">任务类型</param>
        /// <param name="DeviceIndex">设备索引</param>
        /// <param name="GoodsLocation">位置</param>
        /// <returns></returns>
        public bool SendDeviceOrder(int MessageIndex, int TaskIndex, int Order, int DeviceIndex, string GoodsLocation)
        {
            // Same four-item layout and two-pass flag handshake as the ordinary branch of the
            // overload above. The difference is that int +4 receives GoodsLocation as text, and
            // there is no double-fork or common-DB variant.
            MDevice dev;
            string[] ItemNames = null;
            string[] ItemValues = null;
            try
            {
                int lastItem = 0;//记录日志的最后一项
                int i2init = 0;//PLC地址2偏移量
                //根据设备索引查询出设备，判断是否是堆垛机，不是堆垛机则返回错误
                DataView dvDev = DbHelperSQL.Query("SELECT F_DBW1Address,F_DBWSendLength,F_DeviceIndex,F_DeviceKindIndex," +
                    "F_OPCProgID, F_RemoteIP FROM T_Base_Device where F_DeviceIndex=" + DeviceIndex).Tables[0].DefaultView;
                if (dvDev.Count == 0)
                {
                    _commLayerError = "OPCClient.CSendDeviceOrder.SendDeviceOrder发生错误：设备索引不存在!";
                    return false;
                }
                dev = BaseDeviceService.GetDeviceInfo(DeviceIndex);//得到设备信息
                //定义发送数据项名称
                ItemNames = new string[4];
                ItemValues = new string[4];
                // Matches the array size, so all four values, including the final MessageIndex,
                // appear in the log.
                lastItem = 3;
                //1、判断参数是否正确--此类设备无需发送
                if (dvDev[0]["F_DeviceKindIndex"].ToString() == "7")
                {
                    // Kind "7" returns true before any address is read or item is written.
                    return true;
                }
                //1、判断参数是否正确--堆垛机不允许使用此方法
                if (dvDev[0]["F_DeviceKindIndex"].ToString() == "1")
                {
                    _commLayerError = "OPCClient.CSendDeviceOrder.SendDeviceOrder发生错误：堆垛机不允许使用此方法!";
                    return false;
                }
                i2init = Convert.ToInt32(dvDev[0]["F_DBW1Address"]);
                ItemNames[0] = "DB1,byte" + Convert.ToString(i2init + 1);
                ItemValues[0] = Convert.ToString(Order);

                ItemNames[1] = "DB1,int" + Convert.ToString(i2init + 2);
                ItemValues[1] = Convert.ToString(TaskIndex);
                ItemNames[2] = "DB1,int" + Convert.ToString(i2init + 4);
                // GoodsLocation is passed through exactly as given. No parsing or range check
                // happens here before the OPC write.
                ItemValues[2] = GoodsLocation;
                ItemNames[3] = "DB1,byte" + Convert.ToString(i2init);
                ItemValues[3] = "0";
                //2、发送任务
                CCommonOPCClient.Hostname = AppSettings.GetValue("HostName");
                CCommonOPCClient.ProgID = AppSettings.GetValue("OPCProgID");
                if (!CCommonOPCClient.SyncWriteAllItemValue(ItemNames, ItemValues))
                {
                    return false;
                }
                ItemNames[3] = "DB1,byte" + Convert.ToString(i2init);
                ItemValues[3] = Convert.ToString(MessageIndex);
                if (!CCommonOPCClient.SyncWriteAllItemValue(ItemNames, ItemValues))
                {
                    return false;
                }
                #region 2、写数据至历史状态表NDC_STATE
                //写条码，标志位均写写至DBWStart
                string logText = "";
                for (int i = 0; !(i > lastItem); i++)
                {
                    logText = logText + "**" + ItemValues[i];
                }
                CCarryConvert.WriteDarkCasket("OPCClient", "SendDeviceOrder", DeviceIndex.ToString(), logText);
                // As in the ArrowDeviceIndex overload, the linked barcode is written only when the
                // flag value is 1.
                if (MessageIndex == 1)
                {
                    if (!WriteBarcode(DeviceIndex, TaskIndex))
                    {
                        return false;
                    }
                }
                #endregion
                return true;
            }
            catch (Exception e)
            {
                _commLayerError = "OPCClient.CSendDeviceOrder.SendDeviceOrder发生错误：" + e.Message;
                return false;
            }
            finally
            {
                dev = null;
                ItemNames = null;
                ItemValues = null;
            }
        }

        /// <summary>
        /// 发送设备命令之一种指数发烟命令数据
        /// </summary>
        /// <param name="DeviceIndex">设备索引</param>
        /// <param name="TobaccoCode">几位烟号组成的编码(最大可为12,多余的不传送)</param>
        /// <param name="HaveFirstProjectCode">是否有首位牌号</param>
        /// <param name="IfSmallTobacco">是否为小盘</param>
        /// <param name="Count">数量</param>
        /// <returns></returns>
        public bool SendDeviceOrder(int DeviceIndex, string TobaccoCode, bool HaveFirstProjectCode, bool IfSmallTobacco, int Count)
        {
            // Sixteen consecutive bytes from F_DBW1Address: +0 is the first-brand flag, +1 is the
            // small-tray flag, +2 to +14 are the code characters and +15 is Count. The block is
            // sent in a single write, with no flag handshake, no log entry and no barcode step.
            string[] ItemNames = new string[16];
            string[] ItemValues = new string[16];
            try
            {
                int DBW1Address = 0;//地址起始偏移量
                //根据设备索引查询出设备
                DataView dvDev = DbHelperSQL.Query("SELECT F_DBW1Address,F_DBWSendLength,F_DeviceIndex,F_DeviceKindIndex," +
                    "F_OPCProgID, F_RemoteIP FROM T_Base_Device where F_DeviceIndex=" + DeviceIndex).Tables[0].DefaultView;
                // The device kind is not checked in this overload. Any existing device row is
                // accepted.
                if (dvDev.Count == 0)
                {
                    _commLayerError = "OPCClient.CSendDeviceOrder.SendDeviceOrder发生错误：设备所引不存在!";
                    return false;
                }
                //写入前准备
                DBW1Address = Convert.ToInt32(dvDev[0]["F_DBW1Address"]);
                ItemNames[0] = "DB1,byte" + DBW1Address.ToString();
                //是否有首位牌号
                if (HaveFirstProjectCode)
                    ItemValues[0] = "1";
                else
                    ItemValues[0] = "0";
                ItemNames[1] = "DB1,byte" + (DBW1Address + 1).ToString();
                //是否为小盘
                if (IfSmallTobacco)
                    ItemValues[1] = "1";
                else
                    ItemValues[1] = "0";
                // The loop reads TobaccoCode characters 0 to 12. A code shorter than 13 characters
                // (12 at most is documented) is padded with NUL, so its unused bytes are sent as 0.
                // Characters after the 13th are ignored. Strings.Asc gives each character's code,
                // so "A" is sent as 65.
                for (int i = 2; !(i > 14); i++)
                {
                    ItemNames[i] = "DB1,byte" + (DBW1Address + i).ToString();
                    // A null TobaccoCode makes PadRight throw. The catch then returns false with
                    // the exception message in CommLayerError.
                    ItemValues[i] = Strings.Asc(TobaccoCode.PadRight(13, '\0').Substring(i - 2, 1)).ToString();
                }
                ItemNames[15] = "DB1,byte" + (DBW1Address + 15).ToString();
                // Count is sent as its decimal text. Keeping it within what one PLC byte can hold
                // is left to the caller.
                ItemValues[15] = Count.ToString();
                //发送数据
                CCommonOPCClient.Hostname = AppSettings.GetValue("HostName");
                CCommonOPCClient.ProgID = AppSettings.GetValue("OPCProgID");
                if (!CCommonOPCClient.SyncWriteAllItemValue(ItemNames, ItemValues))
                {
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                _commLayerError = "OPCClient.CSendDeviceOrder.SendDeviceOrder发生错误：" + e.Message;
                return false;
            }
            finally
            {
                ItemNames = null;
                ItemValues = null;
            }
        }

        /// <summary>
        /// 写入附加条码(向其它非堆垛机类型的设备写入价格信息)
        /// </summary>
        /// <param name="deviceindex">设备索引</param>
        /// <param name="taskindex">任务索引</param>
        /// <returns></returns>
        public bool WriteBarcode(int deviceindex, int taskindex)
        {
            // Sends a task's text parameter to the barcode device linked to deviceindex. It looks
            // up F_TxtParam for the T_Monitor_Task row whose F_MonitorIndex equals taskindex. A
            // "-" or empty value means there is nothing to send and returns true; a missing row
            // returns false.
            MDevice dev;
            string[] ItemNames = new string[11];
            string[] ItemValues = new string[11];
            string txtparam = "";
            int i2init = 0;

            try
            {
                //查询条码
                DataView dv1 = DbHelperSQL.Query("SELECT F_MonitorIndex, F_TxtParam " +
                                                "FROM T_Monitor_Task " +
                                                "WHERE (F_MonitorIndex = " + taskindex + ")").Tables[0].DefaultView;

                if (dv1.Count > 0)
                {
                    txtparam = dv1[0]["F_TxtParam"].ToString();
                    if ((txtparam == "-") || (txtparam == ""))
                        return true;
                }
                else
                {
                    _commLayerError = "OPCClient.CSendDeviceOrder.SendDeviceOrder发生错误：写入附加条码时在调度任务表内没找到条码!";
                    return false;
                }
                //当前设备对应的附加条码设备
                dev = BaseDeviceService.GetDeviceInfo(deviceindex);
                // AppendBarcode names the linked device. Zero or below means the device has none,
                // and the method returns true without writing.
                if (dev.AppendBarcode > 0)
                {
                    MDevice deviceinfo = BaseDeviceService.GetDeviceInfo(dev.AppendBarcode);
                    // A DeviceIndex of 0 in the returned info means the linked device was not
                    // found, so the method fails before writing.
                    if (deviceinfo.DeviceIndex == 0)
                    {
                        _commLayerError = "OPCClient.CSendDeviceOrder.SendDeviceOrder发生错误：写入附加条码时设备索引不存在!";
                        return false;
                    }
                    i2init = Convert.ToInt32(deviceinfo.Dbw1Address);
                    // Ten characters of txtparam go to bytes +1 to +10 as character codes, so
                    // "AB12345678" puts 65 at +1 and 66 at +2. A text shorter than ten characters
                    // makes Substring throw, and the catch returns false with the WriteBarcode
                    // message.
                    for (int i = 0; !(i > 9); i++)
                    {
                        ItemNames[i] = "DB1,byte" + Convert.ToString(i2init + i + 1);
                        ItemValues[i] = Strings.Asc(txtparam.Substring(i, 1)).ToString();
                    }
                    // The flag byte at +0 is set to 1 in the same write as the characters, and it
                    // comes last in the arrays.
                    ItemNames[10] = "DB1,byte" + Convert.ToString(i2init);
                    ItemValues[10] = "1";
                    // Ten characters and the flag go out in one pass. The log entry that follows
                    // records txtparam under the requesting device's index, not the linked barcode
                    // device's.
                    CCommonOPCClient.Hostname = AppSettings.GetValue("HostName");
                    CCommonOPCClient.ProgID = AppSettings.GetValue("OPCProgID");
                    if (!CCommonOPCClient.SyncWriteAllItemValue(ItemNames, ItemValues))
                    {
                        return false;
                    }
                    //写条码，标志位均写写至DBWStart
                    CCarryConvert.WriteDarkCasket("OPCClient", "SendDeviceOrder", deviceindex.ToString(), txtparam);
                    return true;
                }
                return true;
            }
            catch (Exception e)
            {
                _commLayerError = "OPCClient.CSendDeviceOrder.WriteBarcode发生错误：" + e.Message;
                return false;
            }
            finally
            {
                dev = null;
                ItemNames = null;
                ItemValues = null;
                txtparam = null;
            }
        }
        /// <summary>
        /// 写入数据块
        /// </summary>
        /// <param name="ItemNames"></param>
        /// <param name="ItemValues"></param>
        /// <returns></returns>
        public bool WriteDBData(string[] ItemNames, string[] ItemValues)
        {
            // Hostname and ProgID are not set here, so the write goes to whatever host and ProgID
            // the static client was last given by another call. ItemNames[i] must pair with
            // ItemValues[i].
            try
            {
                if (!CCommonOPCClient.SyncWriteAllItemValue(ItemNames, ItemValues))
                {
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                _commLayerError = "OPCClient.CSendDeviceOrder.WriteDBData发生错误：" + e.Message;
                return false;
            }
            finally
            {
                ItemNames = null;
                ItemValues = null;
            }
        }
        #endregion
    }

    /// <summary>
    /// 获取设备状态
    /// </summary>
    public interface IGetDeviceState
    {
        /// <summary>
        /// 得到通讯层错误信息
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        string CommLayerError
        {
            get;
            set;
        }
        /// <summary>
        /// 返回整形数组(out:status,alarm,lastcommand,taskid,iscentrol)
        /// </summary>
        /// <param name="DeviceIndex"></param>
        /// <returns></returns>
        int[] GetDeviceState(int DeviceIndex);
        /// <summary>
        /// 获取获取字符数据
        /// </summary>
        /// <param name="DeviceIndex"></param>
        /// <returns></returns>
        string GetStringData(int DeviceIndex, int TaskIndex);
    }
    /// <summary>
    /// 发送设备命令接口
    /// </summary>
    public interface ISendDeviceOrder
    {
        /// <summary>
        /// 得到通讯层错误信息
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        string CommLayerError
        {
            get;
            set;
        }
        /// <summary>
        /// 发送堆垛机命令
        /// </summary>
        /// <param name="Order"></param>
        /// <param name="DeviceIndex"></param>
        /// <param name="StartX"></param>
        /// <param name="StartY"></param>
        /// <param name="StartZ"></param>
        /// <param name="EndX"></param>
        /// <param name="EndY"></param>
        /// <param name="EndZ"></param>
        /// <param name="DoubleFork">是否双叉赋不同值</param>
        /// <returns></returns>
        bool SendDeviceOrder(int MessageIndex, int TaskIndex, int Order, int DeviceIndex, int StartX, int StartY,
                             int StartZ, int EndX, int EndY, int EndZ, String DoubleFork);
        /// <summary>
        /// Coordinate overload without DoubleFork. In CSendDeviceOrder this is the version that
        /// validates the device kind and writes the stacker-crane block.
        /// </summary>
        bool SendDeviceOrder(int MessageIndex, int TaskIndex, int Order, int DeviceIndex, int StartX, int StartY,
                             int StartZ, int EndX, int EndY, int EndZ);

        /// <summary>
        /// 把一个位置写入堆垛机PLC
        /// </summary>
        /// <param name="Order">任务类型</param>
        /// <param name="DeviceIndex">设备索引</param>
        /// <param name="ArrowDeviceIndex">位置</param>
        /// <returns></returns>
        bool SendDeviceOrder(int MessageIndex, int TaskIndex, int Order, int DeviceIndex, int ArrowDeviceIndex);
        /// <summary>
        /// 把一个位置写入堆垛机PLC
        /// </summary>
        /// <param name="Order">任务类型</param>
        /// <param name="DeviceIndex">设备索引</param>
        /// <param name="GoodsLocation">位置</param>
        /// <returns></returns>
        bool SendDeviceOrder(int MessageIndex, int TaskIndex, int Order, int DeviceIndex, string GoodsLocation);
        /// <summary>
        /// 发送设备命令之一种指数发烟命令数据
        /// </summary>
        /// <param name="DeviceIndex">设备索引</param>
        /// <param name="TobaccoCode">几位烟号组成的编码(最大可为12,多余的不传送)</param>
        /// <param name="HaveFirstProjectCode">是否有首位牌号</param>
        /// <param name="IfSmallTobacco">是否为小盘</param>
        /// <param name="Count">数量</param>
        /// <returns></returns>
        bool SendDeviceOrder(int DeviceIndex, string TobaccoCode, bool HaveFirstProjectCode, bool IfSmallTobacco, int Count);
        /// <summary>
        /// 写入数据块
        /// </summary>
        /// <param name="ItemNames"></param>
        /// <param name="ItemValues"></param>
        /// <returns></returns>
        bool WriteDBData(string[] ItemNames, string[] ItemValues);
    }
}
