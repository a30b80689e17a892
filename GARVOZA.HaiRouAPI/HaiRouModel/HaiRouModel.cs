/*
 * Plain data classes shaped after the JSON bodies exchanged with the AGV system; Newtonsoft.Json
 * maps each property by its name, which is why most names are lower camel case like the JSON keys.
 * HandleAgvRequest deserializes incoming reports (TaskStatues, UnloadContainerReq,
 * UnloadContainerFinish, LoadContainerFinish, and ApplyResult for error reports). Replies are
 * built from ApplyResult or its subclasses, with data set to whatever object should appear under
 * that key. Request bodies such as TaskApply, CreateActionTask, TaskCancel and ContainerAdds nest
 * lists of child objects. The Inv namespace holds a second class named task, so which one a caller
 * gets depends on its namespace.
 */
using System.Collections.Generic;

namespace GARVOZA.HaiRouAPI.HaiRouModel
{
    /// <summary>
    /// 海柔接口通用返回
    /// </summary>
    public class ApplyResult
    {
        private string _code;
        private string _msg;
        private object _data;
        /// <summary>
        /// code, msg and data are the keys of every reply. The handlers use code "0" with msg
        /// "success" for acceptance and code "1" with msg "false" for refusal.
        /// </summary>
        public string code { get { return _code; } set { _code = value; } }
        public string msg { get { return _msg; } set { _msg = value; } }
        /// <summary>
        /// Typed as object so any payload can be serialized under data: an empty string in most
        /// replies, a ucrrData instance in the reply to an unload request.
        /// </summary>
        public object data { get { return _data; } set { _data = value; } }
    }

    /// <summary>
    /// 任务状态上报
    /// </summary>
    public class TaskStatues
    {
        private string _eventType;
        private string _containerCode;
        private string _locationCode;
        /// <summary>
        /// eventType chooses the handling path: the handlers act on "tote_load" and "tote_unload"
        /// and answer success for any other value.
        /// </summary>
        public string eventType { get { return _eventType; } set { _eventType = value; } }
        public string containerCode { get { return _containerCode; } set { _containerCode = value; } }
        /// <summary>
        /// In the put-down handling, locationCode picks the st_cell row (FCELLCODE) that is
        /// updated.
        /// </summary>
        public string locationCode { get { return _locationCode; } set { _locationCode = value; } }
    }

    /// <summary>
    /// 请求放箱至输送线
    /// </summary>
    public class UnloadContainerReq
    {
    }

    /// <summary>
    /// Adds no members; the unload-request reply uses it with data set to a ucrrData.
    /// </summary>
    public class UnloadContainerReqRes : ApplyResult
    {
    }

    /// <summary>
    /// Payload under data in the unload-request reply. allow is true only when both conveyor
    /// devices checked in PutBoxApply report zero.
    /// </summary>
    public class ucrrData
    {
        private bool _allow;
        public bool allow { get { return _allow; } set { _allow = value; } }
    }

    /// <summary>
    /// 放箱完成
    /// </summary>
    public class UnloadContainerFinish
    {
    }

    /// <summary>
    /// 取箱完成
    /// </summary>
    public class LoadContainerFinish
    {
    }

    /// <summary>
    /// 机器人状态查询
    /// </summary>
    public class RobotStatue
    {
        private List<string> _robotsCodes;
        /// <summary>
        /// Unlike the other models this property starts with a capital letter, so it is serialized
        /// under the key RobotsCodes.
        /// </summary>
        public List<string> RobotsCodes { get { return _robotsCodes; } set { _robotsCodes = value; } }
    }

    /// <summary>
    /// 机器人信息
    /// </summary>
    public class robot
    {
        private string _robotCode;
        private string _robotTypeCode;
        private string _pointCode;
        /// <summary>
        /// Positions, fork sizes and angles are held as whole numbers in whatever units the sender
        /// uses; nothing here converts them.
        /// </summary>
        private long _positionX;
        private long _positionY;
        private int _theta;
        private long _forkHeight;
        private long _forkLength;
        private int _forkTheta;
        private string _stationCode;
        private string _locationCode;
        private string _state;
        private string _hardwareState;
        /// <summary>
        /// Each robot carries a list of tray entries, one per trayLevel.
        /// </summary>
        private List<tray> _trays;
        public string robotCode { get { return _robotCode; } set { _robotCode = value; } }
        public string robotTypeCode { get { return _robotTypeCode; } set { _robotTypeCode = value; } }
        public string pointCode { get { return _pointCode; } set { _pointCode = value; } }
        public long positionX { get { return _positionX; } set { _positionX = value; } }
        public long positionY { get { return _positionY; } set { _positionY = value; } }
        public int theta { get { return _theta; } set { _theta = value; } }
        public long forkHeight { get { return _forkHeight; } set { _forkHeight = value; } }
        public long forkLength { get { return _forkLength; } set { _forkLength = value; } }
        public int forkTheta { get { return _forkTheta; } set { _forkTheta = value; } }
        public string stationCode { get { return _stationCode; } set { _stationCode = value; } }
        public string locationCode { get { return _locationCode; } set { _locationCode = value; } }
        public string state { get { return _state; } set { _state = value; } }
        public string hardwareState { get { return _hardwareState; } set { _hardwareState = value; } }
        public List<tray> trays { get { return _trays; } set { _trays = value; } }
    }

    /// <summary>
    /// 机器人的货台信息
    /// </summary>
    public class tray
    {
        /// <summary>
        /// trayLevel identifies the tray; containerCode, taskCodes and positionCode describe what
        /// it holds, which task codes are attached, and where it is.
        /// </summary>
        private int _trayLevel;
        private string _containerCode;
        private List<string> _taskCodes;
        private string _positionCode;
        public int trayLevel { get { return _trayLevel; } set { _trayLevel = value; } }
        public string containerCode { get { return _containerCode; } set { _containerCode = value; } }
        public List<string> taskCodes { get { return _taskCodes; } set { _taskCodes = value; } }
        public string positionCode { get { return _positionCode; } set { _positionCode = value; } }
    }

    /// <summary>
    /// 任务下达
    /// </summary>
    public class TaskApply
    {
        /// <summary>
        /// taskType sits on the request, not on each task, so one request carries tasks of a single
        /// type.
        /// </summary>
        private string _taskType;
        private List<task> _tasks;
        public string taskType { get { return _taskType; } set { _taskType = value; } }
        public List<task> tasks { get { return _tasks; } set { _tasks = value; } }
    }

    public class task
    {
        private string _taskCode;
        /// <summary>
        /// Declared as the empty base type. When serialized, the runtime subclass (InTaskDescribe
        /// or OutTaskDescribe) supplies the properties. Deserializing without type information
        /// would produce only the empty base.
        /// </summary>
        private taskDescribe _taskDescribe;
        public string taskCode { get { return _taskCode; } set { _taskCode = value; } }
        public taskDescribe taskDescribe { get { return _taskDescribe; } set { _taskDescribe = value; } }
    }

    /// <summary>
    /// 任务描述父类
    /// </summary>
    public class taskDescribe
    {
    }

    /// <summary>
    /// 入库任务描述
    /// </summary>
    public class InTaskDescribe : taskDescribe
    {
        /// <summary>
        /// Inbound description: the box, its containerType, the location it comes from and the
        /// target locationCode.
        /// </summary>
        private string _containerCode;
        private string _containerType;
        private string _fromLocationCode;
        private string _locationCode;
        public string containerCode { get { return _containerCode; } set { _containerCode = value; } }
        public string containerType { get { return _containerType; } set { _containerType = value; } }
        public string fromLocationCode { get { return _fromLocationCode; } set { _fromLocationCode = value; } }
        public string locationCode { get { return _locationCode; } set { _locationCode = value; } }
    }

    /// <summary>
    /// 出库任务描述
    /// </summary>
    public class OutTaskDescribe : taskDescribe
    {
        /// <summary>
        /// Outbound description: the box moves from fromLocationCode to toLocationCode.
        /// </summary>
        private string _containerCode;
        private string _fromLocationCode;
        private string _toLocationCode;
        public string containerCode { get { return _containerCode; } set { _containerCode = value; } }
        public string fromLocationCode { get { return _fromLocationCode; } set { _fromLocationCode = value; } }
        public string toLocationCode { get { return _toLocationCode; } set { _toLocationCode = value; } }
    }

    /// <summary>
    /// 取消任务
    /// </summary>
    public class TaskCancel
    {
        /// <summary>
        /// Codes of every task to cancel in one request.
        /// </summary>
        private List<string> _taskCodes;
        public List<string> taskCodes { get { return _taskCodes; } set { _taskCodes = value; } }
    }

    /// <summary>
    /// 料箱到达
    /// </summary>
    public class ContainerArrived
    {
        /// <summary>
        /// Pairs the slot a box reached with that box's code.
        /// </summary>
        private string _slotCode;
        private string _containerCode;
        public string slotCode { get { return _slotCode; } set { _slotCode = value; } }
        public string containerCode { get { return _containerCode; } set { _containerCode = value; } }
    }

    /// <summary>
    /// No members of its own; the reply uses ApplyResult's code, msg and data.
    /// </summary>
    public class ContainerArrivedRes : ApplyResult
    {
    }

    /// <summary>
    /// 让机器人出发
    /// </summary>
    public class LetRobotGo
    {
        /// <summary>
        /// The only field sent is the code of the robot to release.
        /// </summary>
        private string _robotCode;
        public string robotCode { get { return _robotCode; } set { _robotCode = value; } }
    }

    /// <summary>
    /// 新增容器
    /// </summary>
    public class ContainerAdds
    {
        /// <summary>
        /// The property name becomes the JSON key containerAdds; the element class has the same
        /// name.
        /// </summary>
        private List<containerAdds> _containerAdds;
        public List<containerAdds> containerAdds { get { return _containerAdds; } set { _containerAdds = value; } }
    }

    public class containerAdds
    {
        /// <summary>
        /// containerTypeCode is passed through as given; no set of allowed values is checked here.
        /// </summary>
        private string _containerCode;
        private string _containerTypeCode;
        public string containerCode { get { return _containerCode; } set { _containerCode = value; } }
        public string containerTypeCode { get { return _containerTypeCode; } set { _containerTypeCode = value; } }
    }

    namespace Inv
    {
        /// <summary>
        /// 动作任务下达（取箱 load / 放箱 unload）
        /// </summary>
        public class CreateActionTask
        {
            /// <summary>
            /// Groups several action steps for one robot under a single taskGroupCode.
            /// </summary>
            private string _robotCode;
            private string _taskGroupCode;
            private List<task> _tasks;
            public string robotCode { get { return _robotCode; } set { _robotCode = value; } }
            public string taskGroupCode { get { return _taskGroupCode; } set { _taskGroupCode = value; } }
            public List<task> tasks { get { return _tasks; } set { _tasks = value; } }
        }

        /// <summary>
        /// Has the same name as the outer task class. Code inside GARVOZA.HaiRouAPI.HaiRouModel.Inv
        /// resolves task to this class; code outside it gets the outer one.
        /// </summary>
        public class task
        {
            /// <summary>
            /// taskAction holds the action word, load or unload according to the class summary.
            /// </summary>
            private string _taskAction;
            private string _taskCode;
            /// <summary>
            /// An int rather than a bool, so it serializes as a number.
            /// </summary>
            private int _isFinallyPaused;
            private string _containerCode;
            private string _locationCode;
            public string taskAction { get { return _taskAction; } set { _taskAction = value; } }
            public string taskCode { get { return _taskCode; } set { _taskCode = value; } }
            public int isFinallyPaused { get { return _isFinallyPaused; } set { _isFinallyPaused = value; } }
            public string containerCode { get { return _containerCode; } set { _containerCode = value; } }
            public string locationCode { get { return _locationCode; } set { _locationCode = value; } }
        }
    }
}
