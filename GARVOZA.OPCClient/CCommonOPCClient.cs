/*
 * Wraps an OPC DA 2.0 client for one PLC connection in static state: it finds servers on a host,
 * connects to the one whose name matches a ProgID, and keeps one server object and its groups
 * shared by every caller. A successful connect builds three fixed groups: a read group subscribed
 * to one byte block of data block 2, and write and temp groups that start empty. Each read or
 * write method first reconnects if the connected flag is false, fills a group, performs a
 * synchronous call, and empties or disposes the group. Failures never throw to the caller: they
 * store a message in OpcError, clear the connected flag so the next call reconnects, and return
 * null or false.
 */
using Opc;
using Opc.Da;
using GARVOZA.Common;
using GARVOZA.DataService;
using GARVOZA.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace GARVOZA.OPCClient
{
    public static class CCommonOPCClient
    {

        /// <summary>
        /// Callback signature for pushing the PLC state block to a form; each element holds one
        /// byte of the block widened to an int, so values range from 0 to 255.
        /// </summary>
        public delegate void WimFrmNotify(Int32[] states);
        /// <summary>
        /// Invoked from OnDataChange on the OPC callback path whenever the read group reports a
        /// value whose first entry is not Bad quality; leaving it null only skips the push, while
        /// _plcStates is still updated.
        /// </summary>
        public static WimFrmNotify _notifyer;
        /// <summary>
        /// Counts reads of the state block that came back with Bad quality; SyncReadAllItems()
        /// increments it and nothing else in this class does, so only an external assignment of 0
        /// clears it.
        /// </summary>
        private static int _connectCount = 0;
        /// <summary>
        /// Device record loaded in CreateItemGroup(); its Dbw2Address and Dbw2Getlength decide the
        /// read item name and the length of every state array, so it must be loaded before
        /// OnDataChange or SyncReadAllItems() run.
        /// </summary>
        private static MDevice devinfo28;
        /// <summary>
        /// Sized to Dbw2Getlength when the fixed groups are built, and null before the first
        /// successful connect.
        /// </summary>
        private static int[] _plcStates;
        public static int ConnectCount
        {
            get { return _connectCount; }
            // Assigning 0 also clears the stored error text, so resetting the counter after a line
            // problem starts with no stale message. Trace: four Bad reads take the count
            // 0→1→2→3→4; writes are refused once it passes 1, reads once it passes 3.
            set
            {
                if (value == 0) _opcError = "";
                _connectCount = value;
            }
        }
        /// <summary>
        /// Returns the field itself, not a copy, so a caller holding it sees each later change
        /// written by OnDataChange.
        /// </summary>
        public static int[] PlcStates
        {
            get { return _plcStates; }
        }
        /// <summary>
        /// Handles change notifications from the read group: it logs each good value as a
        /// comma-joined list and then pushes the first value to _notifyer as an int array. Any
        /// exception ends here and only sets the error text; the connected flag is left as it is.
        /// </summary>
        public static void OnDataChange(object subscriptionHandle, object requestHandle, Opc.Da.ItemValueResult[] values) // 数据变化通知方法
        {
            try
            {
                foreach (var item in values)
                {
                    if (item.ClientHandle != null && item.Quality != Quality.Bad)
                    {
                        // Every value is copied over the same _plcStates array, so with several
                        // items the last one wins; a Bad-quality value is skipped. Each value must
                        // hold at least Dbw2Getlength elements, or Array.Copy throws.
                        Array.Copy((Array)item.Value, _plcStates, _plcStates.GetLength(0));
                        // The log line lists the whole shared array after the copy, e.g. a block
                        // of 1, 0, 3 logs as "1,0,3,".
                        StringBuilder message = new StringBuilder();
                        foreach (var s in _plcStates)
                        {
                            message.Append(s.ToString() + ",");
                        }
                        LogUtil.WriteLog("", "OnDataChange回调:" + message.ToString());
                    }
                }
                if (_notifyer != null)
                {
                    // Only the first value's quality decides the push; an empty batch or a Bad
                    // first value ends the call without notifying.
                    if (values.Length == 0 || values[0].Quality == Quality.Bad)
                    {
                        Trace.WriteLine(String.Format("OnDataChange values.Length <= 0 || values[0].Quality == Quality.Bad"));
                        return;
                    }
                    // The value is first copied into a byte array and then into Int32s, so each
                    // byte becomes one int. With Dbw2Getlength 3 and bytes {1, 0, 3}, the notifier
                    // gets {1, 0, 3}.
                    byte[] stateBytes = new byte[(int)devinfo28.Dbw2Getlength];
                    Array.Copy((Array)values[0].Value, stateBytes, (int)devinfo28.Dbw2Getlength);
                    Int32[] machine_state = new Int32[(int)devinfo28.Dbw2Getlength];
                    Array.Copy(stateBytes, machine_state, (int)devinfo28.Dbw2Getlength);
                    _notifyer(machine_state);
                }
            }
            catch (Exception ex)
            {
                _opcError = "获取OPC服务器时：" + ex.Message;
            }
        }
        /// <summary>
        /// Attached to no group in the shown code, and it does nothing.
        /// </summary>
        public static void OnWriteComplete(object requestHandle, IdentifiedResult[] values)
        {
        }
        public static string PlcConnectionID
        {
            get { return _PLCconnectionID; }
            set { _PLCconnectionID = value; }
        }
        public static string Hostname
        {
            get { return _hostname; }
            set { _hostname = value; }
        }
        public static string ProgID
        {
            get { return _progID; }
            set { _progID = value; }
        }
        public static string OpcError
        {
            get { return _opcError; }
            set { _opcError = value; }
        }
        /// <summary>
        /// Prefix put before every item name in the prefixing overloads, so item names passed by
        /// callers are relative to this S7 connection.
        /// </summary>
        private static string _PLCconnectionID = "S7:[S7 connection_1]";
        private static string _hostname;
        private static string _progID;
        private static string _opcError;
        /// <summary>
        /// Gate checked at the start of every read and write; any caught exception sets it false,
        /// so the next call runs ConnectOPCServer with Hostname and ProgID again.
        /// </summary>
        private static bool _IfConnectOPCServer = false;
        /// <summary>
        /// Holds the server chosen by ConnectOPCServer; every group is created on it.
        /// </summary>
        private static Opc.Da.Server m_server = null;
        private static IDiscovery m_discovery = new OpcCom.ServerEnumerator();
        /// <summary>
        /// Filled by GetOpcServers and searched by ConnectOPCServer, so a connect always sees the
        /// list from its own discovery call.
        /// </summary>
        private static Opc.Server[] servers;
        //订阅的监控项
        private static Opc.Da.Subscription subscription = null;
        static Opc.Da.Subscription _readSubscription = null;
        static Opc.Da.Subscription _writeSubscription = null;
        static Opc.Da.Subscription _tempSubscription = null;
        /// <summary>
        /// Asks the discovery service for COM DA 2.0 servers on the host and returns their names in
        /// discovery order. It returns null when the service returns null or throws, and in that
        /// case the error text holds the exception message.
        /// </summary>
        public static List<string> GetOpcServers(string hostname)
        {
            try
            {
                servers = m_discovery.GetAvailableServers(Opc.Specification.COM_DA_20, hostname, null);
                if (servers != null)
                {
                    List<string> serversname = new List<string>();
                    // Each discovered entry is cast to Opc.Da.Server, which the connect code
                    // relies on when it stores one in m_server.
                    foreach (Opc.Da.Server server in servers)
                    {
                        serversname.Add(server.Name);
                    }
                    return serversname;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                _opcError = "获取OPC服务器时：" + ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Discovers servers again, picks the first whose name equals ProgID ignoring case,
        /// connects, and builds the fixed groups. The arguments are not stored in Hostname or
        /// ProgID, so automatic reconnects made by the other methods use those properties, which
        /// must be set before such a reconnect.
        /// </summary>
        public static bool ConnectOPCServer(string hostname, string ProgID)
        {
            try
            {
                // A reconnect first releases the old connection with its groups and their change
                // handlers, so no earlier group keeps reporting.
                if (m_server != null && m_server.IsConnected) m_server.Disconnect();
                GetOpcServers(hostname);
                // If discovery has just failed and left the list null, this loop throws, and the
                // catch below reports the connect as failed.
                foreach (Opc.Da.Server server in servers)
                {

                    // A case-insensitive match, so "a.b.1" and "A.B.1" pick the same server.
                    if (String.Compare(server.Name, ProgID, true) == 0)
                    {
                        m_server = server;
                        break;
                    }
                }
                if (m_server != null)
                {
                    m_server.Connect();
                    _IfConnectOPCServer = true;
                    // The fixed read, write and temp groups are made on every successful connect,
                    // so a reconnect builds them again. If they cannot be made, the connect fails.
                    CreateItemGroup();
                    return _IfConnectOPCServer;
                }
                else
                {
                    _IfConnectOPCServer = false;
                    return false;
                }
            }
            catch (Exception ex)
            {
                _opcError = "连接OPC数据存取服务器时：" + ex.Message;
                _IfConnectOPCServer = false;
                return false;
            }
        }
        static Opc.Da.SubscriptionState state = null;
        static Opc.Da.SubscriptionState _readstate = null;
        static Opc.Da.SubscriptionState _writestate = null;
        static Opc.Da.SubscriptionState _tempstate = null;
        /// <summary>
        /// Makes a 100 ms active group with the given name and adds the item names exactly as
        /// given, without the connection prefix. Returns null when the connect or any OPC call
        /// fails.
        /// </summary>
        public static Opc.Da.Subscription CreateItemGroup(string groupname, string[] itemnames)
        {
            try
            {
                if (!_IfConnectOPCServer)
                {
                    if (!ConnectOPCServer(_hostname, _progID)) return null;
                }
                //实例化一个描述订阅属性的类
                state = new Opc.Da.SubscriptionState();
                state.Name = groupname;//必须字段，组名
                state.ServerHandle = null; //保留字段，还未设置
                state.ClientHandle = Guid.NewGuid().ToString(); //必须字段，客户端句柄
                state.Active = true;//必须字段，是否激活订阅
                state.UpdateRate = 100;//订阅组的更新频率（在本项目中，因为要让数据及时反映设备通讯状态，所以我最后设定为100毫秒，用户可根据自己情况设定。）
                state.Deadband = 0.0f;//指定认为是值更改的最小百分比（0.0f - 100.0f），在该示例中百分比依据EngineeringUnits属性。对不是Analog类型的数据点可忽略
                state.Locale = null; //字段用于指定对Opc服务器做数据访问操作时返回给服务器的信息的语言类型
                // Shared state and subscription fields are overwritten here, so two callers making
                // groups at once would race on them.
                subscription = (Opc.Da.Subscription)m_server.CreateSubscription(state);//创建订阅，并返回自身                
                Opc.Da.Item[] items = new Opc.Da.Item[itemnames.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = new Opc.Da.Item();
                    // Each item gets a fresh GUID as its client handle, so handles never repeat
                    // across groups or calls.
                    items[i].ClientHandle = Guid.NewGuid().ToString();//为该Item指定元素优化
                    items[i].ItemPath = null;
                    items[i].ItemName = itemnames[i].ToString();//为该Item指定名字
                }
                subscription.AddItems(items);//向组内添加标记
                return subscription;
            }
            catch (Exception ex)
            {
                _IfConnectOPCServer = false;
                _opcError = "创建OPC组时：" + ex.Message;
                return null;
            }
        }
        //创建只有组名，没有数据项的组，以便在组中添加项
        public static Opc.Da.Subscription CreateItemGroup(string groupname)
        {
            // Same setup as the named overload but adds no items, for callers that add their own
            // items to the returned group.
            try
            {
                if (!_IfConnectOPCServer)
                {
                    if (!ConnectOPCServer(_hostname, _progID)) return null;
                }
                //实例化一个描述订阅属性的类
                state = new Opc.Da.SubscriptionState();
                state.Name = groupname;//必须字段，组名
                state.ServerHandle = null; //保留字段，还未设置
                state.ClientHandle = Guid.NewGuid().ToString(); //必须字段，客户端句柄
                state.Active = true;//必须字段，是否激活订阅
                state.UpdateRate = 100;//订阅组的更新频率（在本项目中，因为要让数据及时反映设备通讯状态，所以我最后设定为100毫秒，用户可根据自己情况设定。）
                state.Deadband = 0.0f;//指定认为是值更改的最小百分比（0.0f - 100.0f），在该示例中百分比依据EngineeringUnits属性。对不是Analog类型的数据点可忽略
                state.Locale = null; //字段用于指定对Opc服务器做数据访问操作时返回给服务器的信息的语言类型
                subscription = (Opc.Da.Subscription)m_server.CreateSubscription(state);//创建订阅，并返回自身
                return subscription;
            }
            catch (Exception ex)
            {
                _IfConnectOPCServer = false;
                _opcError = "创建OPC组时：" + ex.Message;
                return null;
            }
        }
        //在PLC启动之前本方法无法创建成功
        public static void CreateItemGroup()
        {
            // Builds the read group for the state block, then the empty write and temp groups; it
            // is called from ConnectOPCServer, which reports the connect as failed if this catch
            // clears the flag.
            try
            {
                //读通讯状态DeviceIndex为65534 
                devinfo28 = BaseDeviceService.GetDeviceInfo(65534);
                //实例化一个描述订阅属性的类
                _readstate = new Opc.Da.SubscriptionState();
                _readstate.Name = "readopc";//必须字段，组名
                _readstate.ServerHandle = null; //保留字段，还未设置
                _readstate.ClientHandle = Guid.NewGuid().ToString(); //必须字段，客户端句柄
                _readstate.Active = true;//必须字段，是否激活订阅
                // The read group refreshes every 5000 ms, much slower than the 100 ms of the other
                // groups.
                _readstate.UpdateRate = 5000;//订阅组的更新频率
                _readstate.Deadband = 0.0f;//指定认为是值更改的最小百分比（0.0f - 100.0f），在该示例中百分比依据EngineeringUnits属性。对不是Analog类型的数据点可忽略
                _readstate.Locale = null; //字段用于指定对Opc服务器做数据访问操作时返回给服务器的信息的语言类型
                _readSubscription = (Opc.Da.Subscription)m_server.CreateSubscription(_readstate);//创建订阅，并返回自身                
                // The single item reads Dbw2Getlength bytes of DB2 starting at Dbw2Address; with
                // address 0 and length 10 the name is "S7:[S7 connection_1]DB2,byte0,10".
                string[] itemNames = new string[] { _PLCconnectionID + "DB2,byte" + devinfo28.Dbw2Address.ToString() + ","+ Convert.ToInt32(devinfo28.Dbw2Getlength) }; //设备相关的232报文
                Opc.Da.Item[] items = new Opc.Da.Item[itemNames.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = new Opc.Da.Item();
                    items[i].ClientHandle = Guid.NewGuid().ToString();//为该Item指定元素优化
                    items[i].ItemPath = null;
                    items[i].ItemName = itemNames[i];//为该Item指定名字
                }
                _readSubscription.AddItems(items);//向组内添加标记
                // The state array is sized only here, so its length matches the item length read
                // in this same call.
                _plcStates = new Int32[Convert.ToInt32(devinfo28.Dbw2Getlength)]; 
                //读通讯状态OPC组一旦发现变化马上发送数据到通讯层处理
                _readSubscription.DataChanged += (OnDataChange);
                //实例化一个描述订阅属性的类
                _writestate = new Opc.Da.SubscriptionState();
                _writestate.Name = "writeopc";//必须字段，组名
                _writestate.ServerHandle = null; //保留字段，还未设置
                _writestate.ClientHandle = Guid.NewGuid().ToString(); //必须字段，客户端句柄
                _writestate.Active = true;//必须字段，是否激活订阅
                _writestate.UpdateRate = 100;//订阅组的更新频率（在本项目中，因为要让数据及时反映设备通讯状态，所以我最后设定为100毫秒，用户可根据自己情况设定。）
                _writestate.Deadband = 0.0f;//指定认为是值更改的最小百分比（0.0f - 100.0f），在该示例中百分比依据EngineeringUnits属性。对不是Analog类型的数据点可忽略
                _writestate.Locale = null; //字段用于指定对Opc服务器做数据访问操作时返回给服务器的信息的语言类型
                // Left empty; the write methods add items, write, and remove them again.
                _writeSubscription = (Opc.Da.Subscription)m_server.CreateSubscription(_writestate);//创建订阅，并返回自身 
                //实例化一个描述订阅属性的类
                _tempstate = new Opc.Da.SubscriptionState();
                _tempstate.Name = "opctemp";//必须字段，组名
                _tempstate.ServerHandle = null; //保留字段，还未设置
                _tempstate.ClientHandle = Guid.NewGuid().ToString(); //必须字段，客户端句柄
                _tempstate.Active = true;//必须字段，是否激活订阅
                _tempstate.UpdateRate = 100;//订阅组的更新频率（在本项目中，因为要让数据及时反映设备通讯状态，所以我最后设定为100毫秒，用户可根据自己情况设定。）
                _tempstate.Deadband = 0.0f;//指定认为是值更改的最小百分比（0.0f - 100.0f），在该示例中百分比依据EngineeringUnits属性。对不是Analog类型的数据点可忽略
                _tempstate.Locale = null; //字段用于指定对Opc服务器做数据访问操作时返回给服务器的信息的语言类型
                // Also left empty; SyncReadItemValues fills it for one read and then removes the
                // items.
                _tempSubscription = (Opc.Da.Subscription)m_server.CreateSubscription(_tempstate);//创建订阅，并返回自身                
            }
            catch (Exception ex)
            {
                _IfConnectOPCServer = false;
                _opcError = "创建OPC组时：" + ex.Message;
            }
        }
        /// <summary>
        /// Like the two-argument item overload, except that each item name becomes plcConnectionID
        /// followed by the given name, e.g. the prefix plus "DB1,INT0".
        /// </summary>
        public static Opc.Da.Subscription CreateItemGroup(string plcConnectionID, string groupname, string[] itemnames)
        {
            try
            {
                if (!_IfConnectOPCServer)
                {
                    if (!ConnectOPCServer(_hostname, _progID)) return null;
                }
                //实例化一个描述订阅属性的类
                state = new Opc.Da.SubscriptionState();
                state.Name = groupname;//必须字段，组名
                state.ServerHandle = null; //保留字段，还未设置
                state.ClientHandle = Guid.NewGuid().ToString(); //必须字段，客户端句柄
                state.Active = true;//必须字段，是否激活订阅
                state.UpdateRate = 100;//订阅组的更新频率（在本项目中，因为要让数据及时反映设备通讯状态，所以我最后设定为100毫秒，用户可根据自己情况设定。）
                state.Deadband = 0.0f;//指定认为是值更改的最小百分比（0.0f - 100.0f），在该示例中百分比依据EngineeringUnits属性。对不是Analog类型的数据点可忽略
                state.Locale = null; //字段用于指定对Opc服务器做数据访问操作时返回给服务器的信息的语言类型
                subscription = (Opc.Da.Subscription)m_server.CreateSubscription(state);//创建订阅，并返回自身                
                Opc.Da.Item[] items = new Opc.Da.Item[itemnames.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = new Opc.Da.Item();
                    items[i].ClientHandle = Guid.NewGuid().ToString();//为该Item指定元素优化
                    items[i].ItemPath = null;
                    items[i].ItemName = plcConnectionID + itemnames[i].ToString();//为该Item指定名字
                }
                subscription.AddItems(items);//向组内添加标记
                return subscription;
            }
            catch (Exception ex)
            {
                _IfConnectOPCServer = false;
                _opcError = "创建OPC组时：" + ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Synchronously reads every item of a caller's group and returns one "name:value" string
        /// per result.
        /// </summary>
        public static List<string> SyncReadAllItems(Opc.Da.Subscription subscription)
        {
            try
            {
                if (!_IfConnectOPCServer)
                {
                    if (!ConnectOPCServer(_hostname, _progID)) return null;
                }
                List<string> result_list = new List<string>();
                Opc.Da.ItemValueResult[] itemvalueresult = subscription.Read(subscription.Items);
                foreach (Opc.Da.ItemValueResult item in itemvalueresult)
                {
                    // A null value gives "name:" because the null-conditional yields null and
                    // concatenation treats it as empty.
                    result_list.Add(item.ItemName + ":" + item.Value?.ToString());
                }
                return result_list;
            }
            catch (Exception ex)
            {
                _IfConnectOPCServer = false;
                _opcError = "同步读数据时：" + ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Returns only the values, in result order, of names taken relative to PlcConnectionID.
        /// </summary>
        public static List<string> SyncReadAllItems(string[] itemnames)
        {
            Opc.Da.Subscription _subscription = null;
            try
            {
                if (!_IfConnectOPCServer)
                {
                    if (!ConnectOPCServer(_hostname, _progID)) return null;
                }
                // Makes a throwaway group with a GUID name for a single read, and disposes it
                // after the read, or when the read fails.
                _subscription = CreateItemGroup(_PLCconnectionID, Guid.NewGuid().ToString(), itemnames);
                List<string> result_list = new List<string>();
                Opc.Da.ItemValueResult[] itemvalueresult = _subscription.Read(_subscription.Items);
                foreach (Opc.Da.ItemValueResult item in itemvalueresult)
                {
                    // Convert.ToString turns a null value into an empty string, so the list has
                    // one entry per result.
                    result_list.Add(Convert.ToString(item.Value));
                }
                _subscription.Dispose();
                return result_list;
            }
            catch (Exception ex)
            {
                _subscription?.Dispose();
                _IfConnectOPCServer = false;
                _opcError = "同步读数据时：" + ex.Message;
                return null;
            }
        }
        /// <summary>
        /// The group is made outside the try; an exception thrown by Read is caught below, which
        /// disposes the group and returns null.
        /// </summary>
        public static string SyncReadItemValue(string itemname)
        {
            // A one-item group with a GUID name is made for this read alone; when it cannot be
            // made, the method returns null before reading.
            string[] itemnames = new string[] { itemname };
            Opc.Da.Subscription _subscription = CreateItemGroup(_PLCconnectionID, Guid.NewGuid().ToString(), itemnames);
            // Stays empty when the server returns no result or a null value, so "" means no value
            // while null means failure.
            string result = "";
            if (_subscription == null) return null;
            try
            {
                Opc.Da.ItemValueResult[] itemvalueresult = _subscription.Read(_subscription.Items);
                if (!_IfConnectOPCServer)
                {
                    if (!ConnectOPCServer(_hostname, _progID)) return null;
                }
                // Only the first result is used, which matches the single item added.
                if (itemvalueresult.Length != 0)
                    if (itemvalueresult[0].Value != null)
                    {
                        result = itemvalueresult[0].Value.ToString();
                    }
                // Items are removed before disposal, leaving nothing of this read on the server.
                _subscription.RemoveItems(_subscription.Items);
                _subscription.Dispose();
                return result;
            }
            catch (Exception ex)
            {
                _subscription.Dispose();
                _IfConnectOPCServer = false;
                _opcError = "同步读数据时：" + ex.Message;
                return null;
            }
        }
        //读PLC通讯状态
        public static byte[] SyncReadAllItems()
        {
            // Synchronously reads the state block from the fixed read group and returns a copy of
            // Dbw2Getlength bytes, or null on refusal or failure.
            try
            {
                if (!_IfConnectOPCServer)
                {
                    if (!ConnectOPCServer(_hostname, _progID)) return null;
                }
                // Refuses once four Bad reads have been counted; a caller must reset ConnectCount
                // to 0 before reads resume.
                if (ConnectCount > 3)
                {
                    _opcError = "同步数据时：OPC Server没连接到PLC，并且超过重复连接次数!请先关闭命令开关，检查通讯线路，确认后重新打开命令开关！";
                    return null;
                }
                // Reads all items of the read group, which holds only the state block item, so the
                // first result is that block.
                Opc.Da.ItemValueResult[] itemvalueresult = _readSubscription.Read(_readSubscription.Items);
                if (itemvalueresult.Length == 0)
                {
                    _opcError = "同步读数据时：OPC Server没连接到PLC!";
                    return null;
                }
                // Only a Bad result raises the count; empty results and exceptions leave it
                // unchanged.
                if (itemvalueresult[0].Quality == Opc.Da.Quality.Bad)
                {
                    ConnectCount++;
                    _opcError = "同步读数据时：OPC Server没连接到PLC!";
                    return null;
                }
                else
                {
                    // The copy length is Dbw2Getlength; a returned value shorter than that makes
                    // Array.Copy throw and the catch returns null.
                    byte[] stateBytes = new byte[(int)devinfo28.Dbw2Getlength];
                    Array.Copy((Array)itemvalueresult[0].Value, stateBytes, (int)devinfo28.Dbw2Getlength);
                    return stateBytes;
                }
            }
            catch (Exception ex)
            {
                _IfConnectOPCServer = false;
                _opcError = "同步读数据时：" + ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Writes string values by index to names taken relative to PlcConnectionID, using the
        /// shared write group. It returns true once Write returns, and false on refusal or any
        /// exception.
        /// </summary>
        public static bool SyncWriteAllItemValue(string[] itemnames, string[] itemvalue)
        {
            try
            {
                if (!_IfConnectOPCServer)
                {
                    if (!ConnectOPCServer(_hostname, _progID)) return false;
                }
                // Refuses writes after two Bad reads, earlier than the read limit, so writes stop
                // before reads do.
                if (ConnectCount > 1)
                {
                    _opcError = "同步数据时：OPC Server没连接到PLC，并且超过重复连接次数!请先关闭命令开关，检查通讯线路，确认后重新打开命令开关！";
                    return false;
                }
                // Each call builds new items; the group is expected to be empty on entry, since
                // values below are paired with every item it holds.
                Opc.Da.Item[] items = new Opc.Da.Item[itemnames.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = new Opc.Da.Item();
                    items[i].ClientHandle = Guid.NewGuid().ToString();//为该Item指定元素优化
                    items[i].ItemPath = null;
                    items[i].ItemName = _PLCconnectionID + itemnames[i];//为该Item指定名字
                }
                _writeSubscription.AddItems(items);//向组内添加标记
                Opc.Da.ItemValue[] itemvalues = new Opc.Da.ItemValue[_writeSubscription.Items.Length];
                for (int i = 0; i < _writeSubscription.Items.Length; i++)
                {
                    itemvalues[i] = new Opc.Da.ItemValue(_writeSubscription.Items[i]);
                    // Value i goes to item i, so itemvalue must be at least as long as itemnames
                    // or the index throws and the write is reported as failed.
                    itemvalues[i].Value = itemvalue[i];
                }
                _writeSubscription.Write(itemvalues);
                // Removing all items afterwards leaves the group empty for the next write.
                _writeSubscription.RemoveItems(_writeSubscription.Items);
                return true;
            }
            catch (Exception ex)
            {
                _IfConnectOPCServer = false;
                _opcError = "同步写数据时：" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Writes the same byte array to every named item, with names taken relative to
        /// PlcConnectionID; unlike the other write overloads it does not check ConnectCount.
        /// </summary>
        public static bool SyncWriteAllItemValue(string[] itemnames, byte[] itemvalue)
        {
            try
            {
                if (!_IfConnectOPCServer)
                {
                    if (!ConnectOPCServer(_hostname, _progID)) return false;
                }

                Opc.Da.Item[] items = new Opc.Da.Item[itemnames.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = new Opc.Da.Item();
                    items[i].ClientHandle = Guid.NewGuid().ToString();//为该Item指定元素优化
                    items[i].ItemPath = null;
                    items[i].ItemName = _PLCconnectionID + itemnames[i];//为该Item指定名字
                }
                _writeSubscription.AddItems(items);//向组内添加标记

                // Sized from itemnames and indexed into the group's items, so it pairs with the
                // items just added when the group started empty.
                Opc.Da.ItemValue[] itemvalues = new Opc.Da.ItemValue[itemnames.Length];
                for (int i = 0; i < itemnames.Length; i++)
                {
                    itemvalues[i] = new Opc.Da.ItemValue(_writeSubscription.Items[i]);
                    // Every item receives the whole array, not one byte each.
                    itemvalues[i].Value = itemvalue;
                }
                _writeSubscription.Write(itemvalues);
                _writeSubscription.RemoveItems(_writeSubscription.Items);
                // A full garbage collection is forced after every call of this overload, which
                // adds a pause per write.
                GC.Collect();
                return true;
            }
            catch (Exception ex)
            {
                _IfConnectOPCServer = false;
                _opcError = "同步写数据时：" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Same flow as the string overload, but names are used as given, without the connection
        /// prefix, so callers pass full item names.
        /// </summary>
        public static bool SyncWriteAllItemValue(StringBuilder[] itemnames, StringBuilder[] itemvalue)
        {
            try
            {
                if (!_IfConnectOPCServer)
                {
                    if (!ConnectOPCServer(_hostname, _progID)) return false;
                }
                //连接次数大于1，就不再写数据
                if (ConnectCount > 1)
                {
                    _opcError = "同步数据时：OPC Server没连接到PLC，并且超过重复连接次数!请先关闭命令开关，检查通讯线路，确认后重新打开命令开关！";
                    return false;
                }
                Opc.Da.Item[] items = new Opc.Da.Item[itemnames.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = new Opc.Da.Item();
                    items[i].ClientHandle = Guid.NewGuid().ToString();//为该Item指定元素优化
                    items[i].ItemPath = null;
                    items[i].ItemName = itemnames[i].ToString();//为该Item指定名字
                }
                _writeSubscription.AddItems(items);//向组内添加标记
                //首先赋值
                Opc.Da.ItemValue[] itemvalues = new Opc.Da.ItemValue[_writeSubscription.Items.Length];
                // Items and values are paired by index over everything in the write group.
                for (int i = 0; i < _writeSubscription.Items.Length; i++)
                {
                    itemvalues[i] = new Opc.Da.ItemValue(_writeSubscription.Items[i]);
                    itemvalues[i].Value = itemvalue[i];
                }
                _writeSubscription.Write(itemvalues);
                _writeSubscription.RemoveItems(_writeSubscription.Items);
                return true;
            }
            catch (Exception ex)
            {
                _IfConnectOPCServer = false;
                _opcError = "同步写数据时：" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Reads raw values of names taken relative to PlcConnectionID through the shared temp
        /// group and returns them in result order, keeping their OPC types.
        /// </summary>
        public static object[] SyncReadItemValues(string[] itemnames)
        {
            try
            {
                if (!_IfConnectOPCServer)
                {
                    if (!ConnectOPCServer(_hostname, _progID)) return null;
                }
                Opc.Da.Item[] items = new Opc.Da.Item[itemnames.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = new Opc.Da.Item();
                    items[i].ClientHandle = Guid.NewGuid().ToString();//为该Item指定元素优化
                    items[i].ItemPath = null;
                    items[i].ItemName = _PLCconnectionID + itemnames[i];//为该Item指定名字
                }
                // Items are added to the temp group for this call and removed on both return paths
                // below.
                _tempSubscription.AddItems(items);//向组内添加标记
                Opc.Da.ItemValueResult[] itemvalueresult = _tempSubscription.Read(_tempSubscription.Items);
                // Only the first result's quality is checked; a good first item returns every
                // value, Bad ones included, while a Bad first item returns null. Unlike
                // SyncReadAllItems(), it leaves ConnectCount unchanged.
                if (itemvalueresult[0].Quality == Opc.Da.Quality.Bad)
                {
                    _tempSubscription.RemoveItems(_tempSubscription.Items);
                    _opcError = "同步读数据时：OPC Server没连接到PLC!";
                    return null;
                }
                // One slot per result, filled in order, so results[i] belongs to itemnames[i] when
                // the server keeps request order.
                object[] results = new object[itemvalueresult.Length];
                int k = 0;
                foreach (Opc.Da.ItemValueResult item in itemvalueresult)
                {
                    results[k] = item.Value;
                    k++;
                }
                _tempSubscription.RemoveItems(_tempSubscription.Items);
                return results;
            }
            catch (Exception ex)
            {
                _IfConnectOPCServer = false;
                _opcError = "同步读数据时：" + ex.Message;
                return null;
            }
        }
    }
}
