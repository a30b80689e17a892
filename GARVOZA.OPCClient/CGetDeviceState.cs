/*
 * Reads device data from a PLC through the static CCommonOPCClient. Each call looks the device up
 * with BaseDeviceService and sets the OPC host and ProgID from settings. It then builds DB2 item
 * names from the device's Dbw2Address, according to its DeviceKind, and reads them. GetDeviceState
 * packs the readings into an int array. GetStringData reads a flag plus text bytes and
 * acknowledges the flag by writing 2 back. Read failures return null and leave a message in
 * CommLayerError. Because the OPC client is static, calls from several threads share its host and
 * ProgID.
 */
using GARVOZA.Common;
using GARVOZA.DataService;
using GARVOZA.Model;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARVOZA.OPCClient
{
    /// <summary>
    /// Turns device table entries into OPC item names and reads the state or text data of each kind
    /// of device.
    /// </summary>
    public class CGetDeviceState : IGetDeviceState
    {
        /// <summary>
        /// Holds the last error text. This class sets it on failures and never clears it, so after
        /// a success it may still show an older failure.
        /// </summary>
        private string _commLayerError;
        public string CommLayerError
        {
            get { return _commLayerError; }
            set { _commLayerError = value; }
        }
        public CGetDeviceState()
        {
        }
        /// <summary>
        /// Returns 20 ints, with the state values first and the device index at position 5. Returns
        /// null when the read fails or when a kind-13 device is not running. Unknown kinds return
        /// all zeros apart from nothing set.
        /// </summary>
        public int[] GetDeviceState(int DeviceIndex)
        {
            string[] itemnames;
            int[] itemvalue = new int[20];
            List<string> getvalue = new List<string>();
            // The lookup sits outside the try, so an exception thrown by it reaches the caller
            // instead of becoming a null result.
            MDevice devinfo = BaseDeviceService.GetDeviceInfo(DeviceIndex);
            try
            {
                // A DeviceIndex of 0 is the sign that the lookup did not find the device.
                if (devinfo.DeviceIndex == 0)
                {
                    _commLayerError = "OPCClient.CGetDeviceState.GetDeviceState发生错误：在设备表中没找到设备所引！";
                    return null;
                }
                //配置文件服务器
                CCommonOPCClient.Hostname = AppSettings.GetValue("HostName");
                CCommonOPCClient.ProgID = AppSettings.GetValue("OPCProgID");
                // The kind is compared as text. A kind with no case falls to default and returns
                // the 20-element array with every slot 0, the device index slot included.
                switch (devinfo.DeviceKind.ToString())
                {
                    //28 卡槽设备
                    case "28":
                        // Kind 28 uses the shared "readopc" block, so it returns state for device
                        // 65534 whatever DeviceIndex is, cut or padded to this device's
                        // Dbw2Getlength.
                        int[] machine_state = new Int32[(int)devinfo.Dbw2Getlength];
                        // Unlike every other kind, this read takes no item names.
                        byte[] stateBytes = CCommonOPCClient.SyncReadAllItems();
                        if (stateBytes == null)
                        {
                            _commLayerError = "OPCClient.CGetDeviceState.GetDeviceState：" + CCommonOPCClient.OpcError;
                            return null;
                        }
                        else
                        {
                            // Array.Copy widens each byte to an int. If fewer bytes come back than
                            // Dbw2Getlength, it throws and the catch returns null.
                            Array.Copy(stateBytes, machine_state, (int)devinfo.Dbw2Getlength);
                        }
                        return machine_state;
                    //1 圆盘冲床设备 从DB2中读取状态
                    case "1":
                        // The offsets follow the size of each item: 2 bytes, then an int at +2,
                        // then DWORDs at +4 and +8, so the block takes 12 bytes.
                        itemnames = new string[5];
                        // Example: Dbw2Address 100 gives byte100, byte101, int102, DWORD104 and
                        // DWORD108.
                        itemnames[0] = "DB2,byte" + Convert.ToString(devinfo.Dbw2Address);
                        itemnames[1] = "DB2,byte" + Convert.ToString(devinfo.Dbw2Address + 1);
                        itemnames[2] = "DB2,int" + Convert.ToString(devinfo.Dbw2Address + 2);
                        itemnames[3] = "DB2,DWORD" + Convert.ToString(devinfo.Dbw2Address + 4);
                        itemnames[4] = "DB2,DWORD" + Convert.ToString(devinfo.Dbw2Address + 8);
                        getvalue = CCommonOPCClient.SyncReadAllItems(itemnames);
                        // Only a null or empty list is rejected here. A shorter list throws when
                        // indexed below and ends in the catch.
                        if (getvalue == null || getvalue.Count == 0)
                        {
                            _commLayerError = "OPCClient.CGetDeviceState.GetDeviceState：" + CCommonOPCClient.OpcError;
                            return null;
                        }
                        //光滑管状态信息用4个字节表示：低位开始运行标志，加工，加工完成, 碎管，设备故障代名
                        itemvalue[0] = System.Convert.ToInt32(getvalue[0]);       //开始运行标志
                        itemvalue[1] = System.Convert.ToInt32(getvalue[1]);       //加工标志
                        itemvalue[2] = System.Convert.ToInt32(getvalue[2]);       //加工完成标志
                        itemvalue[3] = System.Convert.ToInt32(getvalue[3]);       //碎管标志
                        itemvalue[4] = System.Convert.ToInt32(getvalue[4]);       //设备故障代码
                        // Slots 6 to 19 stay 0, and the device index sits at slot 5 for every
                        // handled kind.
                        itemvalue[5] = DeviceIndex;
                        break;
                    //2 矩形冲床设备  未使用
                    case "2":
                        itemnames = new string[3];
                        itemnames[0] = "DB2,byte" + Convert.ToString(devinfo.Dbw2Address);
                        itemnames[1] = "DB2,byte" + Convert.ToString(devinfo.Dbw2Address + 1);
                        itemnames[2] = "DB2,int" + Convert.ToString(devinfo.Dbw2Address + 2);
                        getvalue = CCommonOPCClient.SyncReadAllItems(itemnames);
                        if (getvalue == null || getvalue.Count == 0)
                        {
                            _commLayerError = "OPCClient.CGetDeviceState.GetDeviceState：" + CCommonOPCClient.OpcError;
                            return null;
                        }
                        //矩形机状态信息用3个字节表示：开始运行标志，调整标志
                        itemvalue[0] = System.Convert.ToInt32(getvalue[0]);       //开始运行标志
                        itemvalue[1] = System.Convert.ToInt32(getvalue[1]);       //调整标志
                        itemvalue[2] = System.Convert.ToInt32(getvalue[2]);       //设备故障代码
                        // Kind 2 has only three values, so slots 3 and 4 are set to 0 explicitly.
                        itemvalue[3] = 0;       //每班计划数
                        itemvalue[4] = 0;       //已完成数
                        itemvalue[5] = DeviceIndex;
                        break;
                    //4 涨管机
                    case "4":
                        itemnames = new string[4];
                        itemnames[0] = "DB2,byte" + Convert.ToString(devinfo.Dbw2Address);
                        itemnames[1] = "DB2,byte" + Convert.ToString(devinfo.Dbw2Address + 1);
                        itemnames[2] = "DB2,int" + Convert.ToString(devinfo.Dbw2Address + 2);
                        // Kind 4 adds a DWORD at +4 but no second one, so slot 4 stays 0.
                        itemnames[3] = "DB2,DWORD" + Convert.ToString(devinfo.Dbw2Address + 4);
                        getvalue = CCommonOPCClient.SyncReadAllItems(itemnames);
                        if (getvalue == null || getvalue.Count == 0)
                        {
                            _commLayerError = "OPCClient.CGetDeviceState.GetDeviceState：" + CCommonOPCClient.OpcError;
                            return null;
                        }
                        itemvalue[0] = System.Convert.ToInt32(getvalue[0]);       //开始运行标志
                        itemvalue[1] = System.Convert.ToInt32(getvalue[1]);       //调整标志
                        itemvalue[2] = System.Convert.ToInt32(getvalue[2]);       //设备故障代码
                        itemvalue[3] = System.Convert.ToInt32(getvalue[3]);       //加工完成的数量
                        itemvalue[4] = 0;       //已完成数
                        itemvalue[5] = DeviceIndex;
                        break;
                    //13 流量控制箱
                    case "13":
                        itemnames = new string[4];
                        // Kind 13 reads four consecutive bytes: byte 0 is the start flag and bytes
                        // 1 to 3 are the values.
                        itemnames[0] = "DB2,byte" + Convert.ToString(devinfo.Dbw2Address);
                        itemnames[1] = "DB2,byte" + Convert.ToString(devinfo.Dbw2Address + 1);
                        itemnames[2] = "DB2,byte" + Convert.ToString(devinfo.Dbw2Address + 2);
                        itemnames[3] = "DB2,byte" + Convert.ToString(devinfo.Dbw2Address + 3);
                        getvalue = CCommonOPCClient.SyncReadAllItems(itemnames);
                        if (getvalue == null || getvalue.Count == 0)
                        {
                            _commLayerError = "OPCClient.CGetDeviceState.GetDeviceState：" + CCommonOPCClient.OpcError;
                            return null;
                        }
                        //检查保压开始
                        if (getvalue[0] != "1")
                        {
                            // A flag other than 1 returns null without setting CommLayerError, so
                            // a null here does not mean a read error.
                            return null;
                        }
                        //流量控制箱状态信息用3个字节表示：开始运行标志和，保压时间(PLC10毫秒   保压时间/100=保压秒)
                        itemvalue[0] = System.Convert.ToInt32(getvalue[1]);       //保压时间
                        itemvalue[1] = System.Convert.ToInt32(getvalue[2]);       //超压值
                        itemvalue[2] = System.Convert.ToInt32(getvalue[3]);       //超压计时
                        itemvalue[3] = 0;       //每班计划数
                        itemvalue[4] = 0;       //已完成数
                        itemvalue[5] = DeviceIndex;
                        break;
                    default:
                        break;

                }
                return itemvalue;
            }
            catch (Exception ex)
            {
                // Conversion failures, short reads and a null device record all end here,
                // returning null with the message saved.
                _commLayerError = "OPCClient.CGetDeviceState.GetDeviceState发生错误：" + ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Reads a flag byte and then the text bytes. When the flag is 1, it writes 2 back to the
        /// flag and returns the text. Otherwise it returns null.
        /// </summary>
        public string GetStringData(int DeviceIndex, int TaskIndex)
        {
            // itemvalue holds the flag as text. It stays empty for kinds with no case, so the
            // method returns null with no write and no error text.
            string itemvalue = "";
            string[] itemnames;
            string sdata = "";
            MDevice devinfo = BaseDeviceService.GetDeviceInfo(DeviceIndex);
            try
            {
                if (devinfo.DeviceIndex == 0)
                {
                    _commLayerError = "OPCClient.CGetDeviceState.GetStringData发生错误：在设备表中没找到设备所引！";
                    return null;
                }
                CCommonOPCClient.Hostname = AppSettings.GetValue("HostName");
                CCommonOPCClient.ProgID = AppSettings.GetValue("OPCProgID");
                // The acknowledgement always goes to the first byte of the device block.
                string[] flagItemNames = new string[] { "DB2,byte" + Convert.ToString(devinfo.Dbw2Address) };
                switch (devinfo.DeviceKind.ToString())
                {
                    //7 定长切管机
                    case "7":
                        // Byte 0 is the flag and bytes 1 to 10 are the text characters, so 11
                        // addresses follow one another from Dbw2Address.
                        itemnames = new string[11];
                        itemnames[0] = "DB2,byte" + Convert.ToString(devinfo.Dbw2Address);
                        for (int i = 1; i < 11; i++)
                        {
                            itemnames[i] = "DB2,byte" + Convert.ToString(devinfo.Dbw2Address + i);
                        }
                        // All 11 bytes are read in one call; the flag is checked from this same
                        // read, not read again.
                        var presult = CCommonOPCClient.SyncReadItemValues(itemnames);
                        if (presult == null)
                        {
                            _commLayerError = "OPCClient.CGetDeviceState.GetDeviceState：" + CCommonOPCClient.OpcError;
                            return null;
                        }
                        //检查开始运行标志
                        if (presult[0].ToString() != "1")
                        {
                            // When the flag is not 1, the method returns null without writing the
                            // acknowledgement or setting an error.
                            return null;
                        }
                        //定长切管机数据区用11个字节表示：开始运行标志，管件管径长度 运行速度 
                        byte[] machine_state = new byte[presult.Length]; ;
                        // This only works when every read value is already a byte; any other type
                        // throws, and the catch reports it.
                        Array.Copy(presult, machine_state, presult.Length);
                        // The flag is 1 at this point, so itemvalue becomes "1" and the
                        // acknowledgement write below always runs for this kind.
                        itemvalue = machine_state[0].ToString();
                        // Example: bytes 72 and 73 in slots 1 and 2 start the text as HI. Zero
                        // bytes become NUL characters and are kept, so the text is always 10
                        // characters long.
                        for (int i = 1; i <= 10; i++)
                        {
                            // Each byte becomes one character by its code.
                            sdata = sdata + System.Convert.ToChar(machine_state[i]);
                        }
                        break;
                    //21 涨接机
                    case "21":
                        // Same layout as kind 7, but with 32 text bytes after the flag.
                        itemnames = new string[33];
                        itemnames[0] = "DB2,byte" + Convert.ToString(devinfo.Dbw2Address);
                        for (int i = 1; i < 33; i++)
                        {
                            itemnames[i] = "DB2,byte" + Convert.ToString(devinfo.Dbw2Address + i);
                        }
                        // Reads all 33 bytes in one call; as with kind 7, the flag comes from this
                        // same read.
                        var pr = CCommonOPCClient.SyncReadItemValues(itemnames);
                        if (pr == null)
                        {
                            _commLayerError = "OPCClient.CGetDeviceState.GetDeviceState：" + CCommonOPCClient.OpcError;
                            return null;
                        }
                        //检查开始运行标志
                        if (pr[0].ToString() != "1")
                        {
                            return null;
                        }
                        byte[] machine_st = new byte[pr.Length]; ;
                        Array.Copy(pr, machine_st, pr.Length);
                        itemvalue = machine_st[0].ToString();
                        // The text is always 32 characters long, NUL characters included.
                        for (int i = 1; i <= 32; i++)
                        {
                            sdata = sdata + System.Convert.ToChar(machine_st[i]);
                        }
                        break;
                    default:
                        break;
                }
                // Writing 2 acknowledges the data; the text is only returned when that write
                // succeeds.
                if (itemvalue == "1")
                {
                    //处理第一个字节
                    string[] thedata = new string[] { "2" };
                    // If the write fails, the text already read is discarded, null is returned and
                    // the flag is not acknowledged.
                    if (!CCommonOPCClient.SyncWriteAllItemValue(flagItemNames, thedata))
                    {
                        _commLayerError = "OPCClient.CGetDeviceState.GetDeviceState：" + CCommonOPCClient.OpcError;
                        return null;
                    }
                    return sdata;
                }
                return null;
            }
            catch(Exception ex)
            {
                _commLayerError = "OPCClient.CGetDeviceState.GetStringData发生错误：" + ex.Message;
                return null;
            }
        }
    }
}
