/*
 * Plain data classes describing container unload requests, robot and tray reports, location
 * queries, task applications and task status feedback, shaped for JSON through Newtonsoft.Json.
 * Most classes keep each value in a private field behind a get/set property, and with default
 * settings the serializer works on the properties, so property names become the JSON keys. The
 * classes nest: TaskApply holds task objects, each task holds taskDescribe entries such as
 * InTaskDescribe or OutTaskDescribe, a robot holds tray objects, and locations holds location
 * objects. No class checks or fills its values, so unset strings and lists stay null and numbers
 * stay zero.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using GARVOZA.Model;
using GARVOZA.DataService;
using GARVOZA.HaiRouAPI.HaiRouModel;

namespace GARVOZA.FentaRen.JsonModel
{
    //出库申请结束
    public class UnloadContainerFinish
    {
        private string slotCode;
        private string containerCode;
        /// <summary>
        /// ContainerAttribute declares no members, so an entry in this list carries no data of its
        /// own, and the list stays null until a caller or the deserializer assigns it.
        /// </summary>
        private List<ContainerAttribute> containerAttributes;
        public string SlotCode { get => slotCode; set => slotCode = value; }
        public string ContainerCode { get => containerCode; set => containerCode = value; }
        public List<ContainerAttribute> ContainerAttributes { get => containerAttributes; set => containerAttributes = value; }
    }
    //容器属性
    public class ContainerAttribute
    {
    }
    //出库申请
    public class UnloadContainerReq
    {
        private string slotCode;
        private string containCode;

        public string SlotCode { get => slotCode; set => slotCode = value; }
        /// <summary>
        /// The JSON key follows this property's name, ContainCode, so renaming the property changes
        /// which key is read and written.
        /// </summary>
        public string ContainCode { get => containCode; set => containCode = value; }
    }
    /// <summary>
    /// Declares no members of its own, so everything it carries comes from ApplyResult.
    /// </summary>
    public class UnloadContainerReqRes:ApplyResult
    {
    }
    public class booleanBox
    {
        private bool _allow;
        /// <summary>
        /// The lower-case property name makes the JSON key allow with default settings; if the key
        /// is absent on reading, the backing field keeps its default of false.
        /// </summary>
        public bool allow
        {
            set { this._allow = value; }
            get { return this._allow; }

        }
    }

 

    /// <summary>
    /// 机器人查询
    /// </summary>
    class RobotsQuery
    {
        private List<string> robotsCodes;
        /// <summary>
        /// Several robot codes go in one query; the list is null until assigned.
        /// </summary>
        public List<string> RobotsCodes { get => robotsCodes; set => robotsCodes = value; }
    };

    /// <summary>
    /// 机器人信息
    /// </summary>
    public class robot
    {
        private string robotCode;
        private string robotTypeCode;
        private string pointCode;
        private long positionX;
        private long positionY;
        private int theta;
        private long forkHeight;
        private long forkLength;
        private int forkTheta;
        private string stationCode;
        private string locationCode;
        private string state;
        private string hardwareState;
        private List<tray> trays;

        public string RobotCode { get => robotCode; set => robotCode = value; }
        public string RobotTypeCode { get => robotTypeCode; set => robotTypeCode = value; }
        public string PointCode { get => pointCode; set => pointCode = value; }
        /// <summary>
        /// Positions and fork sizes are long while Theta and ForkTheta are int, so a JSON number
        /// above 2147483647 fits the positions but fails to deserialize into either angle.
        /// </summary>
        public long PositionX { get => positionX; set => positionX = value; }
        public long PositionY { get => positionY; set => positionY = value; }
        public int Theta { get => theta; set => theta = value; }
        public long ForkHeight { get => forkHeight; set => forkHeight = value; }
        public long ForkLength { get => forkLength; set => forkLength = value; }
        public int ForkTheta { get => forkTheta; set => forkTheta = value; }
        public string StationCode { get => stationCode; set => stationCode = value; }
        public string LocationCode { get => locationCode; set => locationCode = value; }
        public string State { get => state; set => state = value; }
        public string HardwareState { get => hardwareState; set => hardwareState = value; }
        /// <summary>
        /// A robot reports one tray entry per level, and each entry has its own container code,
        /// task codes and position code.
        /// </summary>
        public List<tray> Trays { get => trays; set => trays = value; }
    };

    /// <summary>
    /// 机器人的货台信息
    /// </summary>
    public class tray
    {
        private int trayLevel;
        private string containerCode;
        private List<string> taskCodes;
        private string positionCode;

        public int TrayLevel { get => trayLevel; set => trayLevel = value; }
        public string ContainerCode { get => containerCode; set => containerCode = value; }
        /// <summary>
        /// One tray can list several task codes, so TaskCodes is a list rather than a single
        /// string.
        /// </summary>
        public List<string> TaskCodes { get => taskCodes; set => taskCodes = value; }
        public string PositionCode { get => positionCode; set => positionCode = value; }
    };

    /// <summary>
    /// 查询站点信息
    /// </summary>
    class StationSel
    {
        private List<string> locationCodes;
        private string containerCode;
        private List<string> locationTypeCodes;

        /// <summary>
        /// LocationCodes and LocationTypeCodes each take several values, while ContainerCode is a
        /// single string.
        /// </summary>
        public List<string> LocationCodes { get => locationCodes; set => locationCodes = value; }
        public string ContainerCode { get => containerCode; set => containerCode = value; }
        public List<string> LocationTypeCodes { get => locationTypeCodes; set => locationTypeCodes = value; }
    }
    /// <summary>
    /// 站点信息集合
    /// </summary>
    class locations
    {
        private List<location> locs;
        internal List<location> Locs { get => locs; set => locs = value; }
    }
  
    /// <summary>
    /// 站点信息
    /// </summary>
    class location
    {
       private string locationCode;
        private string locationTypeCode;
        private string stationCode;
        private string stationModelCode;
        private long positionX;
        private long positionY;
        private long positionZ;
        private string loadContainerCode;
        private long updateTime;

        public string LocationCode { get => locationCode; set => locationCode = value; }
        public string LocationTypeCode { get => locationTypeCode; set => locationTypeCode = value; }
        public string StationCode { get => stationCode; set => stationCode = value; }
        public string StationModelCode { get => stationModelCode; set => stationModelCode = value; }
        public long PositionX { get => positionX; set => positionX = value; }
        public long PositionY { get => positionY; set => positionY = value; }
        public long PositionZ { get => positionZ; set => positionZ = value; }
        public string LoadContainerCode { get => loadContainerCode; set => loadContainerCode = value; }
        /// <summary>
        /// UpdateTime is a long and is stored as received, with no conversion here.
        /// </summary>
        public long UpdateTime { get => updateTime; set => updateTime = value; }
    }
    /// <summary>
    /// 任务申请类
    /// </summary>
    public class TaskApply
    {
        private string taskType;
        private string businessType;
        private string taskGroupCode;
        private int groupPriority;
        private List<task> tasks;

        public string TaskType { get => taskType; set => taskType = value; }
        public string BusinessType { get => businessType; set => businessType = value; }
        public string TaskGroupCode { get => taskGroupCode; set => taskGroupCode = value; }
        /// <summary>
        /// An absent JSON key leaves GroupPriority at 0, the int default.
        /// </summary>
        public int GroupPriority { get => groupPriority; set => groupPriority = value; }
        /// <summary>
        /// A task group carries its tasks as a list; TaskType, BusinessType and TaskGroupCode apply
        /// to the whole group.
        /// </summary>
        public List<task> Tasks { get => tasks; set => tasks = value; }
    };

    /// <summary>
    /// 任务详细信息
    /// </summary>
    public class task
    {
        private string taskCode;
        private int taskPriority;
        private List<taskDescribe> taskDescribe;

        public string TaskCode { get => taskCode; set => taskCode = value; }
        /// <summary>
        /// An absent JSON key leaves TaskPriority at 0, the same as an explicit 0.
        /// </summary>
        public int TaskPriority { get => taskPriority; set => taskPriority = value; }
        /// <summary>
        /// The list is typed by the member-less base taskDescribe. Serializing writes each
        /// element's runtime-type properties, so an InTaskDescribe entry writes ContainerCode,
        /// ContainerType, StorageTag, FromLocationCode and LocationCode. Reading back with default
        /// settings builds plain taskDescribe objects, which have no properties to fill.
        /// </summary>
        public List<taskDescribe> TaskDescribe { get => this.taskDescribe; set => this.taskDescribe = value; }
    }
    /// <summary>
    /// 任务描述类父类
    /// </summary>
    public class taskDescribe
    {
    }

    /// <summary>
    /// 入库任务描述详细信息
    /// </summary>
    public class InTaskDescribe: taskDescribe
    {
        private string containerCode;
        private string containerType;
        private string storageTag;
        private string fromLocationCode;
        private string locationCode;

        public string ContainerCode { get => containerCode; set => containerCode = value; }
        public string ContainerType { get => containerType; set => containerType = value; }
        public string StorageTag { get => storageTag; set => storageTag = value; }
        /// <summary>
        /// FromLocationCode and LocationCode are separate strings that are set independently.
        /// </summary>
        public string FromLocationCode { get => fromLocationCode; set => fromLocationCode = value; }
        public string LocationCode { get => locationCode; set => locationCode = value; }
    }

    /// <summary>
    /// 出库任务详细信息
    /// </summary>
    public class OutTaskDescribe : taskDescribe
    {
        private long deadline;
        private string containerCode;
        private string fromLocationCode;
        /// <summary>
        /// ToStationCode is a list of strings despite its singular name, so its JSON value is an
        /// array.
        /// </summary>
        private List<string> toStationCode;
        private string toLocationCode;

        /// <summary>
        /// The property is spelled DeadLine while its field is deadline, and with default settings
        /// the JSON key follows the property spelling.
        /// </summary>
        public long DeadLine { get => deadline; set => deadline = value; }
        public string ContainerCode { get => containerCode; set => containerCode = value; }
        public string FromLocationCode { get => fromLocationCode; set => fromLocationCode = value; }
        public List<string> ToStationCode { get => toStationCode; set => toStationCode = value; }
        public string ToLocationCode { get => toLocationCode; set => toLocationCode = value; }
    }
    
    /// <summary>
    /// 反馈结果类
    /// </summary>
    public class TaskStatues
    {
        private string taskCode;
        private string eventType;
        private string statues;
        private string robotCode;
        private string containerCode;
        private string locationCode;
        private string stationCode;
        private string message;

        public string TaskCode { get => taskCode; set => taskCode = value; }
        public string EventType { get => eventType; set => eventType = value; }
        /// <summary>
        /// The key is Statues, as the property is spelled, and its value is an unchecked string.
        /// </summary>
        public string Statues { get => statues; set => statues = value; }
        public string RobotCode { get => robotCode; set => robotCode = value; }
        public string ContainerCode { get => containerCode; set => containerCode = value; }
        public string LocationCode { get => locationCode; set => locationCode = value; }
        public string StationCode { get => stationCode; set => stationCode = value; }
        /// <summary>
        /// Message is a free-text string stored as received, with no checks here.
        /// </summary>
        public string Message { get => message; set => message = value; }
    }
}
