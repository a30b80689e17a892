/*
 * Holds one device's configuration and runtime state as a plain mutable record. Every public
 * property reads or writes its private backing field directly, with no validation, conversion,
 * locking or change notification. Three fields start at -1. All the others start at the language
 * defaults of zero, null, false or the null character, so an unset string cannot be told apart
 * from one set to null. Nothing in the class ties one field to another. Any consistency, such as
 * between RunState and LastRunState or between SplitByte and its eight numbered counterparts, must
 * be kept by whoever writes them.
 */
using System;

namespace GARVOZA.Model
{
    /// <summary>
    /// Has no constructor and no Serializable attribute, unlike MError. Instances come from the
    /// default constructor and are filled one property at a time, so a half-filled device is a
    /// normal state.
    /// </summary>
    public class MDevice 
    {
        /// <summary>
        /// Starts at -1 rather than 0, so until a setter runs the getter reports -1, and 0 never
        /// stands for the unset state here.
        /// </summary>
        private int _errorCode = -1;//AGV小车错误码
        /// <summary>
        /// Any non-negative value is stored exactly as given; the class does not check it against
        /// the length of any workflow.
        /// </summary>
        private int _currentlocation = -1;//AGV小车实际位置对应的工作流中列号，初始化时为-1
        /// <summary>
        /// Shares the -1 start with the error code and location; these three are the only fields
        /// not left at language defaults.
        /// </summary>
        private int _plcaskno = -1;//AGV小车PLC交互命令号
        private string _barcode;//条码
        /// <summary>
        /// Defaults to 0, and nothing enforces uniqueness across instances, so two devices can hold
        /// the same station number.
        /// </summary>
        private int _devindex;//设备站号
        private int _deviceKind;//设备类型
        private int _dbw1address;//DB块1起始地址(用于存储通用信息）
        private int _dbw1SendLength;//DB块1长度
        private int _dbw2address;//DB块2起始地址(用于同步任务执行情况）
        /// <summary>
        /// Declared decimal while the other DB addresses and lengths are int. Assigning an int to
        /// it converts implicitly, but reading it back into an int needs an explicit cast, which
        /// truncates any fraction.
        /// </summary>
        private decimal _dbw2GetLength;//DB块2长度
        private string _devname;//设备名
        private int _runstate;//运行状态
        /// <summary>
        /// Starts at 0 like the current state, so both read equal on a freshly built instance.
        /// </summary>
        private int _lastrunstate;//上次运行状态
        /// <summary>
        /// Defaults to false until a caller sets it.
        /// </summary>
        private Boolean _havegoods;//是否有货
        private int _controlmode;//操作模式
        private int _xcoor;//X坐标
        private int _ycoor;//Y坐标
        private int _zcoor;//Z坐标
        private int _taskno;//任务号
        /// <summary>
        /// A char defaults to the null character, so an unset instance holds a value unequal to any
        /// printable flag character a caller may compare against.
        /// </summary>
        private Char _ifKeyDevice;//是否为重要设备
        /// <summary>
        /// Stored as one string; the class does not split or parse it into positions.
        /// </summary>
        private string _arrowLocation;//对走行线设备来说走行的位置序列
        private string _CommType;//对一般设备来说点位类型序列
        private string _BeDetected;//被检测的标识数据
        private string _BindingDevice;//绑定设备
        private string _BindingDeviceOut;//出库绑定设备
        /// <summary>
        /// A bare int with no range check; any value, including negatives, is stored.
        /// </summary>
        private int _DeviceVisual;//设备显示状态
        private string _ControlName;//控制名称
        private int _AppendBarcode;//追写条码
        /// <summary>
        /// Neither this count nor the interval below is range-checked, so 0 or negative values are
        /// stored as given.
        /// </summary>
        private int _MaxSendCount;//最大发送次数
        private int _SendInterval;//两次发送时间间隔
        /// <summary>
        /// Same char typing and null-character default as the key-device flag.
        /// </summary>
        private Char _NeedOptimize;//是否需要优化
        /// <summary>
        /// No format check on the address and no range check on either port; values outside 0 to
        /// 65535 are accepted.
        /// </summary>
        private string _LocalIP;//本地IP
        private int _LocalPort;//本地端口
        private string _RemoteIP;//远端IP
        private int _RemotePort;//远端端口
        private string _OPCProgID;//OPC程序名
        private int _ErrorTaskNo;//禁用的任务号
        private string _SendOutDetect;//出库检测
        /// <summary>
        /// Holds only an array reference. The getter hands out that same array, so changes made
        /// through it by one caller are seen by every other reader of this device.
        /// </summary>
        private int[] _returnMessage;//RGVMini双重叉接收的返回信息
        private string _OnlyDetectIO;//仅检测IO
        /// <summary>
        /// This flag and the double-fork fields below are strings, not bool; the class gives no
        /// meaning to any value, and each is null until set.
        /// </summary>
        private string _UseCommonDB;//是否公用DB块
        private string _IfCorrelDoubleFork;//双重叉是否关联
        private string _DoubleForkDetect;//双重叉接收的检测信息
        private string _DoubleFork;//双重叉
        private int _SerialPort;//串口
        private string _CommSettings;//通讯设置
        private string _S7Connection;//S7连接名
        /// <summary>
        /// Not linked to the eight numbered fields below. Setting it does not fill them, and
        /// setting them does not change it.
        /// </summary>
        private int _SplitByte;//拆分成字节数组

        /// <summary>
        /// Eight independent int slots, each with its own property, all starting at 0. Callers
        /// reach them by name; there is no array or index over them.
        /// </summary>
        private int _SplitByte_0;
        private int _SplitByte_1;
        private int _SplitByte_2;
        private int _SplitByte_3;
        private int _SplitByte_4;
        private int _SplitByte_5;
        private int _SplitByte_6;
        private int _SplitByte_7;
        /// <summary>
        /// 条码
        /// </summary>
        public string Barcode
        {
            get { return _barcode; }
            // Like every setter in this class, this one stores the value without trimming or null
            // checks.
            set { _barcode = value; }
        }
        /// <summary>
        /// 设备站号
        /// </summary>
        public int DeviceIndex
        {
            get { return _devindex; }
            set { _devindex = value; }
        }
        /// <summary>
        /// 设备类型
        /// </summary>
        public int DeviceKind
        {
            get { return _deviceKind; }
            set { _deviceKind = value; }
        }
        /// <summary>
        /// DB块1起始地址(用于存储通用信息）
        /// </summary>
        public int Dbw1Address
        {
            get { return _dbw1address; }
            set { _dbw1address = value; }
        }
        /// <summary>
        /// DB块1长度
        /// </summary>
        public int Dbw1SendLength
        {
            get { return _dbw1SendLength; }
            set { _dbw1SendLength = value; }
        }
        /// <summary>
        /// DB块2起始地址(用于同步任务执行情况）
        /// </summary>
        public int Dbw2Address
        {
            get { return _dbw2address; }
            set { _dbw2address = value; }
        }
         /// <summary>
        /// DB块2长度
        /// </summary>
        public decimal Dbw2Getlength
        {
            // Returns the decimal field unchanged; callers storing it in an int must cast.
            get { return _dbw2GetLength;}
        set { _dbw2GetLength = value; }
        }
        /// <summary>
        /// 设备名
        /// </summary>
        public string DeviceName
        {
            get { return _devname; }
            set { _devname = value; }
        }
        /// <summary>
        /// 运行状态
        /// </summary>
        public int RunState
        {
            get { return _runstate; }
            // Only stores the new value; it does not copy the old one into LastRunState, so a
            // caller that wants the previous state kept must write LastRunState first.
            set { _runstate = value; }
        }
        /// <summary>
        /// 上次运行状态
        /// </summary>
        public int LastRunState
        {
            get { return _lastrunstate; }
            set { _lastrunstate = value; }
        }
        /// <summary>
        /// 是否有货
        /// </summary>
        public Boolean HaveGoods
        {
            get { return _havegoods; }
            // Reads false on a new instance.
            set { _havegoods = value; }
        }
        /// <summary>
        /// 操作模式
        /// </summary>
        public int ControlMode
        {
            get { return _controlmode; }
            set { _controlmode = value; }
        }
        /// <summary>
        /// X坐标
        /// </summary>
        public int XCoor
        {
            get { return _xcoor; }
            set { _xcoor = value; }
        }
        /// <summary>
        /// Y坐标
        /// </summary>
        public int YCoor
        {
            get { return _ycoor; }
            set { _ycoor = value; }
        }
        /// <summary>
        /// Z坐标
        /// </summary>
        public int ZCoor
        {
            get { return _zcoor; }
            set { _zcoor = value; }
        }
        /// <summary>
        /// 任务号
        /// </summary>
        public int TaskNo
        {
            get { return _taskno; }
            // Independent of ErrorTaskNo; setting one never touches the other.
            set { _taskno = value; }
        }



        /// <summary>
        /// 错误码
        /// </summary>
        public int ErrorCode
        {
            // Reads -1 on a new instance until a value is assigned.
            get { return _errorCode; }
            set { _errorCode = value; }
        }

        /// <summary>
        /// 当前位置
        /// </summary>
        public int CurrentLocation
        {
            get { return _currentlocation; }
            set { _currentlocation = value; }
        }

        /// <summary>
        /// PLC交互命令号
        /// </summary>
        public int PLCAskNo
        {
            get { return _plcaskno; }
            set { _plcaskno = value; }
        }

        /// <summary>
        /// 是否为重要设备
        /// </summary>
        public Char IfKeyDevice
        {
            get { return _ifKeyDevice; }
            // Returns the null character until set.
            set { _ifKeyDevice = value; }
        }

        /// <summary>
        /// 对走行线设备来说走行的位置序列
        /// </summary>
        public string ArrowLocation
        {
            get { return _arrowLocation; }
            set { _arrowLocation = value; }
        }

        /// <summary>
        /// 对一般设备来说点位类型序列
        /// </summary>
        public string CommType
        {
            get { return _CommType; }
            set { _CommType = value; }
        }

        /// <summary>
        /// 被检测的标识数据
        /// </summary>
        public string BeDetected
        {
            get { return _BeDetected; }
            set { _BeDetected = value; }
        }

        /// <summary>
        /// 绑定设备
        /// </summary>
        public string BindingDevice
        {
            get { return _BindingDevice; }
            set { _BindingDevice = value; }
        }

        /// <summary>
        /// 出库绑定设备
        /// </summary>
        public string BindingDeviceOut
        {
            get { return _BindingDeviceOut; }
            set { _BindingDeviceOut = value; }
        }

        /// <summary>
        /// 设备显示状态
        /// </summary>
        public int DeviceVisual
        {
            get { return _DeviceVisual; }
            set { _DeviceVisual = value; }
        }

        /// <summary>
        /// 控制名称
        /// </summary>
        public string ControlName
        {
            get { return _ControlName; }
            set { _ControlName = value; }
        }

        /// <summary>
        /// 追写条码
        /// </summary>
        public int AppendBarcode
        {
            get { return _AppendBarcode; }
            set { _AppendBarcode = value; }
        }

        /// <summary>
        /// 最大发送次数
        /// </summary>
        public int MaxSendCount
        {
            get { return _MaxSendCount; }
            set { _MaxSendCount = value; }
        }

        /// <summary>
        /// 两次发送时间间隔
        /// </summary>
        public int SendInterval
        {
            get { return _SendInterval; }
            set { _SendInterval = value; }
        }

        /// <summary>
        /// 是否需要优化
        /// </summary>
        public Char NeedOptimize
        {
            get { return _NeedOptimize; }
            set { _NeedOptimize = value; }
        }

        /// <summary>
        /// 本地IP
        /// </summary>
        public string LocalIP
        {
            get { return _LocalIP; }
            set { _LocalIP = value; }
        }

        /// <summary>
        /// 本地端口
        /// </summary>
        public int LocalPort
        {
            get { return _LocalPort; }
            set { _LocalPort = value; }
        }

        /// <summary>
        /// 远端IP
        /// </summary>
        public string RemoteIP
        {
            get { return _RemoteIP; }
            set { _RemoteIP = value; }
        }

        /// <summary>
        /// 远端端口
        /// </summary>
        public int RemotePort
        {
            get { return _RemotePort; }
            set { _RemotePort = value; }
        }

        /// <summary>
        /// OPC程序名
        /// </summary>
        public string OPCProgID
        {
            get { return _OPCProgID; }
            set { _OPCProgID = value; }
        }

        /// <summary>
        /// 禁用的任务号
        /// </summary>
        public int ErrorTaskNo
        {
            get { return _ErrorTaskNo; }
            set { _ErrorTaskNo = value; }
        }

        /// <summary>
        /// 出库检测
        /// </summary>
        public string SendOutDetect
        {
            get { return _SendOutDetect; }
            set { _SendOutDetect = value; }
        }

        /// <summary>
        /// RGVMini双重叉接收的返回信息
        /// </summary>
        public int[] ReturnMessage
        {
            // Returns null until an array is assigned, so indexing the result on a fresh instance
            // throws a NullReferenceException.
            get { return _returnMessage; }
            set { _returnMessage = value; }
        }

        /// <summary>
        /// 仅检测IO
        /// </summary>
        public string OnlyDetectIO
        {
            get { return _OnlyDetectIO; }
            set { _OnlyDetectIO = value; }
        }

        /// <summary>
        /// 是否公用DB块
        /// </summary>
        public string UseCommonDB
        {
            get { return _UseCommonDB; }
            set { _UseCommonDB = value; }
        }

        /// <summary>
        /// 双重叉是否关联
        /// </summary>
        public string IfCorrelDoubleFork
        {
            get { return _IfCorrelDoubleFork; }
            set { _IfCorrelDoubleFork = value; }
        }

        /// <summary>
        /// 双重叉接收的检测信息
        /// </summary>
        public string DoubleForkDetect
        {
            get { return _DoubleForkDetect; }
            set { _DoubleForkDetect = value; }
        }

        /// <summary>
        /// 双重叉
        /// </summary>
        public string DoubleFork
        {
            get { return _DoubleFork; }
            set { _DoubleFork = value; }
        }

        /// <summary>
        /// 串口
        /// </summary>
        public int SerialPort
        {
            get { return _SerialPort; }
            set { _SerialPort = value; }
        }

        /// <summary>
        /// 通讯设置
        /// </summary>
        public string CommSettings
        {
            get { return _CommSettings; }
            set { _CommSettings = value; }
        }

        /// <summary>
        /// S7连接名
        /// </summary>
        public string S7Connection
        {
            get { return _S7Connection; }
            set { _S7Connection = value; }
        }

        /// <summary>
        /// 拆分成字节数组
        /// </summary>
        public int SplitByte
        {
            get { return _SplitByte; }
            // Writing here leaves SplitByte_0 through SplitByte_7 as they were.
            set { _SplitByte = value; }
        }

        /// <summary>
        /// Each numbered slot from here through SplitByte_7 is a separate pass-through property
        /// with no shared storage.
        /// </summary>
        public int SplitByte_0
        {
            get { return _SplitByte_0; }
            set { _SplitByte_0 = value; }
        }
        public int SplitByte_1
        {
            get { return _SplitByte_1; }
            set { _SplitByte_1 = value; }
        }public int SplitByte_2
        {
            get { return _SplitByte_2; }
            set { _SplitByte_2 = value; }
        }
        public int SplitByte_3
        {
            get { return _SplitByte_3; }
            set { _SplitByte_3 = value; }
        }
        public int SplitByte_4
        {
            get { return _SplitByte_4; }
            set { _SplitByte_4 = value; }
        }public int SplitByte_5
        {
            get { return _SplitByte_5; }
            set { _SplitByte_5 = value; }
        }
        public int SplitByte_6
        {
            get { return _SplitByte_6; }
            set { _SplitByte_6 = value; }
        }
        public int SplitByte_7
        {
            get { return _SplitByte_7; }
            // The last of the eight slots; a ninth value would need its own field and property.
            set { _SplitByte_7 = value; }
        }
    }
}
