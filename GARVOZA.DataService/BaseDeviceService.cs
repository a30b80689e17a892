/*
 * Keeps two process-wide caches loaded from the database: device error definitions keyed by a
 * combined kind-and-error number, and device records keyed by device index. AddDeviceErrors and
 * AddDeviceInfo each build a new dictionary and replace the old one, so they must run before any
 * lookup or setter; until then the fields are null and every member reading them fails. The
 * setters copy chosen runtime fields from a passed MDevice onto the cached record with the same
 * DeviceIndex. GetDeviceInfo hands out that cached object itself, so all callers share one
 * instance per device. The public properties can read or swap either whole dictionary.
 */
using System.Collections.Generic;
using GARVOZA.Model;
using System.Data;
using GARVOZA.DBUtility;

namespace GARVOZA.DataService
{
    /// <summary>
    /// 设备管理服务
    /// </summary>
    public static class BaseDeviceService
    {
        /// <summary>
        /// Filled by AddDeviceErrors. Each key is the device kind digits followed by the device
        /// error digits, parsed back into one int.
        /// </summary>
        private static Dictionary<int, MError> _DeviceErrors;
        /// <summary>
        /// 设备状态信息
        /// </summary>
        public static Dictionary<int, MError> DeviceErrors
        {
            // Returns the field itself, so changes made through it alter the shared cache.
            get { return BaseDeviceService._DeviceErrors; }
            set { BaseDeviceService._DeviceErrors = value; }
        }
        /// <summary>
        /// 设置设备消息
        /// </summary>
        /// <param name="deviceinfo"></param>
        public static void SetDeviceMessage(MDevice deviceinfo)
        {
            // Only ReturnMessage is copied and the other cached fields stay as they were. The
            // indexer throws KeyNotFoundException when DeviceIndex is not in the cache, and the
            // call fails before AddDeviceInfo has run.
            _DeviceInfo[deviceinfo.DeviceIndex].ReturnMessage = deviceinfo.ReturnMessage;
        }
        /// <summary>
        /// 将设备的错误代码添加到缓冲区的方法：
        /// </summary>
        public static void AddDeviceErrors()
        {
            // Each call discards the previous cache and builds a new one. The query loads only
            // rows whose device error index is 30 or more, so GetErrorInfo finds nothing for lower
            // codes.
            _DeviceErrors = new Dictionary<int, MError>();
            //定义一个DataView对象来暂时存放数据
            DataView dv = DbHelperSQL.Query("SELECT F_ErrorIndex, F_DeviceKindIndex, F_DeviceErrorIndex, F_ErrorName, F_ErrorLevel, F_ManageStatus FROM T_Base_Device_State where F_DeviceErrorIndex>=30").Tables[0].DefaultView;
            //如果有数据
            for (int i = 0; i < dv.Count; i++)
            {
                MError derr = new MError();
                // Convert.ToInt32 throws on DBNull, so a null in any numeric column below stops
                // the load with the dictionary only partly filled.
                derr.ErrorIndex = System.Convert.ToInt32(dv[i]["F_ErrorIndex"]);
                derr.DeviceErrorIndex = System.Convert.ToInt32(dv[i]["F_DeviceErrorIndex"]);
                derr.DeviceKindIndex = System.Convert.ToInt32(dv[i]["F_DeviceKindIndex"]);
                // ToString on a DBNull name gives an empty string rather than failing.
                derr.ErrorName = dv[i]["F_ErrorName"].ToString();
                derr.ErrorLevel = System.Convert.ToInt32(dv[i]["F_ErrorLevel"]);
                derr.ManageStatus = System.Convert.ToInt32(dv[i]["F_ManageStatus"]);
                // The key joins the two numbers as text: kind 2 with error 35 gives "235", stored
                // as 235. A key already present makes Add throw and ends the loop.
                _DeviceErrors.Add(System.Convert.ToInt32(derr.DeviceKindIndex.ToString() + derr.DeviceErrorIndex.ToString()), derr);
            }
        }
        /// <summary>
        /// 获取错误信息的方法
        /// </summary>
        /// <param name="errID"></param>
        /// <returns></returns>
        public static MError GetErrorInfo(int errID)
        {
            // The key must be built the same way as in AddDeviceErrors, for example 235 for kind 2
            // and error 35.
            MError me;
            // TryGetValue leaves me at the default value of MError when the key is absent, and
            // that default is what gets returned. Before AddDeviceErrors has run, _DeviceErrors is
            // null and this line throws.
            if (!_DeviceErrors.TryGetValue(errID, out me))
            {
            }
            return me;
        }

        /// <summary>
        /// Filled by AddDeviceInfo and keyed by DeviceIndex. GetDeviceInfo, SetDeviceInfo,
        /// SetDeviceMessage and SetDeviceLastRunState all work on the records held here.
        /// </summary>
        private static Dictionary<int, MDevice> _DeviceInfo;

        /// <summary>
        /// 将设备信息存储到缓冲区的方法
        /// </summary>
        public static Dictionary<int, MDevice> DeviceInfo
        {
            // Returns the field itself, so changes made through it alter the shared cache.
            get { return BaseDeviceService._DeviceInfo; }
            set { BaseDeviceService._DeviceInfo = value; }
        }
        /// <summary>
        /// 添加设备信息缓冲区
        /// </summary>
        public static void AddDeviceInfo()
        {
            // A new dictionary replaces the old one on every load, so devices removed from the
            // table leave the cache.
            _DeviceInfo = new Dictionary<int, MDevice>();
            DataView dv = DbHelperSQL.Query("select * from T_Base_Device ").Tables[0].DefaultView;
            for (int i = 0; i < dv.Count; i++)
            {
                MDevice devinfo = new MDevice();
                // Each column below is checked for DBNull and given a default. The direct (int)
                // casts unbox, so the column must hold exactly an int; another numeric type throws
                // InvalidCastException.
                if (dv[i]["F_AppendBarcode"] == System.DBNull.Value)
                {
                    devinfo.AppendBarcode = 0;
                }
                else
                {
                    devinfo.AppendBarcode = (int)dv[i]["F_AppendBarcode"];
                }
                if (dv[i]["F_BeDetected"] == System.DBNull.Value)
                {
                    // Text settings without a value become null here, but some later columns
                    // default to "" or "0" instead.
                    devinfo.BeDetected = null;
                }
                else
                {
                    devinfo.BeDetected = dv[i]["F_BeDetected"].ToString();
                }
                if (dv[i]["F_BindingDevice"] == System.DBNull.Value)
                {
                    devinfo.BindingDevice = null;
                }
                else
                {
                    devinfo.BindingDevice = dv[i]["F_BindingDevice"].ToString();
                }
                if (dv[i]["F_BindingDeviceOut"] == System.DBNull.Value)
                {
                    devinfo.BindingDeviceOut = null;
                }
                else
                {
                    devinfo.BindingDeviceOut = dv[i]["F_BindingDeviceOut"].ToString();
                }
                if (dv[i]["F_CommType"] == System.DBNull.Value)
                {
                    devinfo.CommType = null;
                }
                else
                {
                    devinfo.CommType = dv[i]["F_CommType"].ToString();
                }
                if (dv[i]["F_DBW1Address"] == System.DBNull.Value)
                {
                    // A missing address becomes -1, which keeps it apart from a real address 0.
                    // Dbw2Address below does the same.
                    devinfo.Dbw1Address = -1;
                }
                else
                {
                    devinfo.Dbw1Address = (int)dv[i]["F_DBW1Address"];
                }
                if (dv[i]["F_DBWSendLength"] == System.DBNull.Value)
                {
                    devinfo.Dbw1SendLength = 0;
                }
                else
                {
                    devinfo.Dbw1SendLength = (int)dv[i]["F_DBWSendLength"];
                }
                if (dv[i]["F_DBW2Address"] == System.DBNull.Value)
                {
                    devinfo.Dbw2Address = -1;
                }
                else
                {
                    devinfo.Dbw2Address = (int)dv[i]["F_DBW2Address"];
                }
                if (dv[i]["F_DBWGetLength"] == System.DBNull.Value)
                {
                    devinfo.Dbw2Getlength = 0;
                }
                else
                {
                    // This column is unboxed as decimal, not int, so it must hold a decimal value.
                    devinfo.Dbw2Getlength = (decimal)dv[i]["F_DBWGetLength"];
                }
                if (dv[i]["F_DeviceIndex"] == System.DBNull.Value)
                {
                    // A row without an index gets key 0 at the Add below. A second such row, or
                    // any repeated index, makes Add throw.
                    devinfo.DeviceIndex = 0;
                }
                else
                {
                    devinfo.DeviceIndex = (int)dv[i]["F_DeviceIndex"];
                }
                if (dv[i]["F_DeviceKindIndex"] == System.DBNull.Value)
                {
                    devinfo.DeviceKind = 0;
                }
                else
                {
                    devinfo.DeviceKind = (int)dv[i]["F_DeviceKindIndex"];
                }
                if (dv[i]["F_DeviceName"] == System.DBNull.Value)
                {
                    devinfo.DeviceName = null;
                }
                else
                {
                    devinfo.DeviceName = (string)dv[i]["F_DeviceName"];
                }
                if (dv[i]["F_DeviceVisual"] == System.DBNull.Value)
                {
                    devinfo.DeviceVisual = 0;
                }
                else
                {
                    devinfo.DeviceVisual = (int)dv[i]["F_DeviceVisual"];
                }
                if (dv[i]["F_KeyDevice"] == System.DBNull.Value)
                {
                    // Flag columns read as char default to the character '0'. Convert.ToChar needs
                    // a value that converts to one character.
                    devinfo.IfKeyDevice = '0';
                }
                else
                {
                    devinfo.IfKeyDevice = System.Convert.ToChar(dv[i]["F_KeyDevice"]);
                }
                if (dv[i]["F_MaxSendCount"] == System.DBNull.Value)
                {
                    devinfo.MaxSendCount = 0;
                }
                else
                {
                    devinfo.MaxSendCount = (int)dv[i]["F_MaxSendCount"];
                }
                if (dv[i]["F_NeedOptimize"] == System.DBNull.Value)
                {
                    devinfo.NeedOptimize = '0';
                }
                else
                {
                    devinfo.NeedOptimize = System.Convert.ToChar(dv[i]["F_NeedOptimize"]);
                }
                if (dv[i]["F_SendInterval"] == System.DBNull.Value)
                {
                    devinfo.SendInterval = 0;
                }
                else
                {
                    devinfo.SendInterval = (int)dv[i]["F_SendInterval"];
                }
                if (dv[i]["F_LocalIP"] == System.DBNull.Value)
                {
                    // Network endpoints default to an empty IP and port 0.
                    devinfo.LocalIP = "";
                }
                else
                {
                    devinfo.LocalIP = (string)dv[i]["F_LocalIP"];
                }
                if (dv[i]["F_LocalPort"] == System.DBNull.Value)
                {
                    devinfo.LocalPort = 0;
                }
                else
                {
                    devinfo.LocalPort = (int)dv[i]["F_LocalPort"];
                }
                if (dv[i]["F_RemoteIP"] == System.DBNull.Value)
                {
                    devinfo.RemoteIP = "";
                }
                else
                {
                    devinfo.RemoteIP = (string)dv[i]["F_RemoteIP"];
                }
                if (dv[i]["F_RemotePort"] == System.DBNull.Value)
                {
                    devinfo.RemotePort = 0;
                }
                else
                {
                    devinfo.RemotePort = (int)dv[i]["F_RemotePort"];
                }
                if (dv[i]["F_OPCProgID"] == System.DBNull.Value)
                {
                    devinfo.OPCProgID = "";
                }
                else
                {
                    devinfo.OPCProgID = (string)dv[i]["F_OPCProgID"];
                }
                if (dv[i]["F_ErrorTaskNo"] == System.DBNull.Value)
                {
                    devinfo.ErrorTaskNo = 0;
                }
                else
                {
                    devinfo.ErrorTaskNo = (int)dv[i]["F_ErrorTaskNo"];
                }
                if (dv[i]["F_SendOutDetect"] == System.DBNull.Value)
                {
                    // These flag columns are kept as text and default to "0". GetSendOutDetect and
                    // CommonService.GetIfCorrelDoubleFork read two of them.
                    devinfo.SendOutDetect = "0";
                }
                else
                {
                    devinfo.SendOutDetect = dv[i]["F_SendOutDetect"].ToString();
                }
                if (dv[i]["F_OnlyDetectIO"] == System.DBNull.Value)
                {
                    devinfo.OnlyDetectIO = "0";
                }
                else
                {
                    devinfo.OnlyDetectIO = dv[i]["F_OnlyDetectIO"].ToString();
                }
                if (dv[i]["F_UseCommonDB"] == System.DBNull.Value)
                {
                    devinfo.UseCommonDB = "0";
                }
                else
                {
                    devinfo.UseCommonDB = dv[i]["F_UseCommonDB"].ToString();
                }
                if (dv[i]["F_IfCorrelDoubleFork"] == System.DBNull.Value)
                {
                    devinfo.IfCorrelDoubleFork = "0";
                }
                else
                {
                    devinfo.IfCorrelDoubleFork = dv[i]["F_IfCorrelDoubleFork"].ToString();
                }
                if (dv[i]["F_DoubleForkDetect"] == System.DBNull.Value)
                {
                    devinfo.DoubleForkDetect = "0";
                }
                else
                {
                    devinfo.DoubleForkDetect = dv[i]["F_DoubleForkDetect"].ToString();
                }
                if (dv[i]["F_DoubleFork"] == System.DBNull.Value)
                {
                    devinfo.DoubleFork = "0";
                }
                else
                {
                    devinfo.DoubleFork = dv[i]["F_DoubleFork"].ToString();
                }
                if (dv[i]["F_SerialPort"] == System.DBNull.Value)
                {
                    devinfo.SerialPort = 0;
                }
                else
                {
                    // Convert.ToInt32 accepts any numeric type or numeric text here, unlike the
                    // direct casts above.
                    devinfo.SerialPort = System.Convert.ToInt32(dv[i]["F_SerialPort"]);
                }
                if (dv[i]["F_CommSettings"] == System.DBNull.Value)
                {
                    devinfo.CommSettings = "0";
                }
                else
                {
                    devinfo.CommSettings = dv[i]["F_CommSettings"].ToString();
                }
                if (dv[i]["F_S7Connection"] == System.DBNull.Value)
                {
                    // A device without its own connection gets this fixed connection text.
                    devinfo.S7Connection = "S7:[S7 connection_1]";
                }
                else
                {
                    devinfo.S7Connection = dv[i]["F_S7Connection"].ToString();
                }
                if (dv[i]["F_SplitByte"] == System.DBNull.Value)
                {
                    // A missing value becomes -1, so it is kept apart from byte 0.
                    devinfo.SplitByte = -1;
                }
                else
                {
                    devinfo.SplitByte = System.Convert.ToInt32(dv[i]["F_SplitByte"]);
                }
                // The record becomes the shared instance that GetDeviceInfo returns for this
                // index.
                _DeviceInfo.Add(devinfo.DeviceIndex, devinfo);
            }

        }
        /// <summary>
        /// 设置设备信息，更新设备状态
        /// </summary>
        /// <param name="deviceinfo"></param>
        public static void SetDeviceInfo(MDevice deviceinfo)
        {
            // Only these eight runtime fields are copied onto the cached record, and everything
            // loaded from the table stays as it was. The call throws KeyNotFoundException for an
            // index that is not cached.
            _DeviceInfo[deviceinfo.DeviceIndex].ErrorCode = deviceinfo.ErrorCode;
            _DeviceInfo[deviceinfo.DeviceIndex].HaveGoods = deviceinfo.HaveGoods;
            _DeviceInfo[deviceinfo.DeviceIndex].RunState = deviceinfo.RunState;
            _DeviceInfo[deviceinfo.DeviceIndex].TaskNo = deviceinfo.TaskNo;
            _DeviceInfo[deviceinfo.DeviceIndex].XCoor = deviceinfo.XCoor;
            _DeviceInfo[deviceinfo.DeviceIndex].YCoor = deviceinfo.YCoor;
            _DeviceInfo[deviceinfo.DeviceIndex].ControlMode = deviceinfo.ControlMode;
            _DeviceInfo[deviceinfo.DeviceIndex].Barcode = deviceinfo.Barcode;
        }
        /// <summary>
        /// 根据设备索引查询设备信息以键值对反馈
        /// </summary>
        /// <param name="DeviceIndex"></param>
        /// <returns></returns>
        public static MDevice GetDeviceInfo(int DeviceIndex)
        {
            // Returns the cached object itself, not a copy, or null for an unknown index. The call
            // fails if AddDeviceInfo has not run.
            if (_DeviceInfo.ContainsKey(DeviceIndex))
                return _DeviceInfo[DeviceIndex];
            else
                return null;
        }

        /// <summary>
        /// 根据设备索引获取设备类型索引
        /// </summary>
        /// <returns></returns>
        public static int GetDeviceKindIdx(int devIdx)
        {
            try
            {
                // For an unknown devIdx, GetDeviceInfo returns null, so reading DeviceKind raises
                // NullReferenceException, which the catch throws again.
                return GetDeviceInfo(devIdx).DeviceKind;
            }
            catch (System.Exception ex)
            {

                throw ex;
            }
        }
        /// <summary>
        /// 根据设备索引获取设备SendOutDetect
        /// </summary>
        /// <param name="devinx"></param>
        /// <returns></returns>
        public static string GetSendOutDetect(int devinx)
        {
            // An unknown index (no device) returns "" like a device without the setting.
            MDevice dev = BaseDeviceService.GetDeviceInfo(devinx);
            // A device loaded without a value holds "0" from AddDeviceInfo. So "" here means an
            // unknown index, or a null written onto the cached object.
            if (dev == null || dev.SendOutDetect == null)
                return "";
            else
                return dev.SendOutDetect;
        }

        /// <summary>
        /// 设置设备LastRunState
        /// </summary>
        public static void SetDeviceLastRunState(MDevice deviceinfo)
        {
            // Only LastRunState is copied. The call throws for an index that is not in the cache.
            _DeviceInfo[deviceinfo.DeviceIndex].LastRunState = deviceinfo.LastRunState;
        }
    }
}
