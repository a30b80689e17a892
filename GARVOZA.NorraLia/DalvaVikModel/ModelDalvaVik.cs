/*
 * Defines plain data holders exchanged between the warehouse side and the AGV scheduler: order
 * requests, box pickup and drop notices, status messages and their replies. Each class only wraps
 * private fields in get/set properties with no checks, so every value is whatever the caller or
 * deserializer assigns, and strings and lists stay null until set. BaseResponse supplies the
 * shared success, message and code fields, and AppendCompleteCancelResponse and
 * CreateOrderResponse each add a typed result object on top. CreateOrder and AppendOrder both
 * carry a list of BoxList entries, while AppendOrder, CancelOrder and CompleteOrder name their
 * target task only by an integer taskid.
 */
using System.Collections.Generic;

namespace GARVOZA.NorraLia.DalvaVikModel
{
    /// <summary>
    /// Inherits success, message and code from BaseResponse. result stays null unless the sender
    /// fills it, so reading result.taskid on a reply without a result throws
    /// NullReferenceException.
    /// </summary>
    public class AppendCompleteCancelResponse : BaseResponse
    {
        private ACCResult _accResult;

        public ACCResult result {
            get { return _accResult; }
            set { _accResult = value; }
        }
    }

    public class ACCResult
    { 
            /// <summary>
            /// The only payload of AppendCompleteCancelResponse; when never assigned it reads as 0,
            /// the int default, which looks the same as a real id of 0.
            /// </summary>
            private int _taskid;
            public int taskid {
                get { return _taskid; }
                set { _taskid = value; }
            }
    }

    /// <summary>
    /// Pairs a task id with a list of BoxList entries; unlike CreateOrder it has no zone, pool,
    /// order number or append flag, so taskid alone picks the task.
    /// </summary>
    public class AppendOrder {



        private int _taskid;
        private List<BoxList> _boxList;

        public int taskid {
            get { return _taskid; }
            set { _taskid = value; }
        }

        /// <summary>
        /// Assigning a list stores the reference, not a copy, so later changes to the caller's list
        /// show through boxlist; it is null until assigned.
        /// </summary>
        public List<BoxList> boxlist {
            get { return _boxList; }
            set { _boxList = value; }
        }
    }

    /// <summary>
    /// /通用响应
    /// </summary>
    public class BaseResponse
    {
        /// <summary>
        /// A newly built response reads as unsuccessful, with null message and code, until these
        /// fields are filled.
        /// </summary>
        private bool _success;
        private string _message;
        private string _code;
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool success {
            get { return _success; }
            set { _success = value; }
        }
        /// <summary>
        /// auth.noPerm-no permission.val-data is error.enum-data format is error code.repeat-重复请求.not_activate-该状态下不可以发送请求
        /// </summary>
        public string message {
            get { return _message; }
            set { _message = value; }
        }
        /// <summary>
        /// 错误码
        /// 0---success.1-failedpick upor releasebox out of agvreceived upallowedgoupastask isdoingrequestthe same task again
        /// </summary>
        public string code {
            get { return _code; }
            set { _code = value; }
        }
    }

    /// <summary>
    /// AGV放箱成功WCS返回给AGV
    /// </summary>
    public class BoxReleased
    { 
        /// <summary>
        /// Same four fields as BoxTaken. The id property is spelled taskId here, while the order
        /// classes use taskid, so property names differ in case between types.
        /// </summary>
        private string _containerCode;
        private string _locationCode;
        private string _caller;
        private int _taskid;

        public string containerCode {
            get { return _containerCode; }
            set { _containerCode = value; }
        }
        public string locationCode {
            get { return _locationCode; }
            set { _locationCode = value; }
        }

        public string caller {
            get { return _caller; }
            set { _caller = value; }
        }


        public int taskId {
            get { return _taskid; }
            set { _taskid = value; }
        }

    }
    /// <summary>
    /// WCS获取AGV状态消息结构体
    /// </summary>
    public class BoxStatus
    {
        /// <summary>
        /// Every field has a plain default (null strings, 0 taskId) until set, so an empty message
        /// is indistinguishable from one that was never populated.
        /// </summary>
        private string _caller;
        private int _taskid;
        private string _status;
        private string _message;
        /// <summary>
        /// 调用方
        /// </summary>
        public string caller {
            get { return _caller; }
            set { _caller = value; }
        }
        /// <summary>
        /// 任务id
        /// </summary>
        public int taskId {
            get { return _taskid; }
            set { _taskid = value; }
        }
        /// <summary>
        /// 任务状态（0：信格空，1：有，2：有载荷丢失，3：有载荷额外叠放，4：有载荷盒子新旧不满足要求，5：有载荷盒子位置偏离震动
        /// </summary>
        public string status {
            get { return _status; }
            set { _status = value; }
        }
        /// <summary>
        /// 任务状态描述
        /// </summary>
        public string message {
            get { return _message; }
            set { _message = value; }
        }
    }


    /// <summary>
    /// AGV取箱成功通知WCS
    /// </summary>
    public class BoxTaken {
        /// <summary>
        /// Field for field the same shape as BoxReleased, so the two can only be told apart by
        /// their type, not by any value they carry.
        /// </summary>
        private string _containerCode;
        private string _locationCode;
        private string _caller;
        private int _taskid;

        public string containerCode {
            get { return _containerCode; }
            set { _containerCode = value; }
        }
        public string locationCode {
            get { return _locationCode; }
            set { _locationCode = value; }
        }

        public string caller {
            get { return _caller; }
            set { _caller = value; }
        }


        public int taskId {
            get { return _taskid; }
            set { _taskid = value; }
        }

    }

    public class CancelOrder {

        /// <summary>
        /// 任务id，供调度系统唯一标识一个任务
        /// </summary>
        private int _taskid;

        /// <summary>
        /// Unset, this reads as 0, the same as an explicit id of 0.
        /// </summary>
        public int taskid {
            get { return _taskid; }
            set { _taskid = value; }
        }
    }

    public class CompleteOrder {



        /// <summary>
        /// 任务id，供调度系统唯一标识一个任务
        /// </summary>
        private int _taskid;

        /// <summary>
        /// Same single-field shape as CancelOrder; which action is meant is carried by the type
        /// alone.
        /// </summary>
        public int taskid {
            get { return _taskid; }
            set { _taskid = value; }
        }
    }

   

    /// <summary>
    /// 取维保箱回复
    /// </summary>
    public class ConfirmDilivery {
        private string _cell;
        private string _box;

        /// <summary>
        /// 提货地址
        /// </summary>
        public string cell {
            get { return _cell; }
            set { _cell = value; }
        }

        /// <summary>
        /// Declared between the properties but backs wmsTaskId like any other field; this family
        /// uses wmsTaskId instead of taskid.
        /// </summary>
        private int _wmsTaskId;
        /// <summary>
        /// 取货料箱号（对方工装条码）
        /// </summary>
        public string box {
            get { return _box; }
            set { _box = value; }
        }

        /// <summary>
        /// 任务id
        /// </summary>
        public int wmsTaskId {
            get { return _wmsTaskId; }
            set { _wmsTaskId = value; }
        }
    }
    /// <summary>
    /// 放维保箱回复
    /// </summary>
    public class ConfirmStore {

        /// <summary>
        /// 送货地址
        /// </summary>
        private string _cell;
        /// <summary>
        /// cell, box and wmsTaskId match ConfirmDilivery, RequestDilivery and RequestStore exactly,
        /// so these four types share one shape.
        /// </summary>
        public string cell {
            get { return _cell; }
            set { _cell = value; }
        }
        /// <summary>
        /// 取放货料箱号（对方工装条码）
        /// </summary>

        private string _box;
        public string box {
            get { return _box; }
            set { _box = value; }
        }

        /// <summary>
        /// 任务id
        /// </summary>
        private int _wmsTaskId;

        public int wmsTaskId {
            get { return _wmsTaskId; }
            set { _wmsTaskId = value; }
        }
    }

    /// <summary>
    /// WMS下发给agv 入库 出库托盘信息
    /// </summary>
    public class CreateOrder {
        /// <summary>
        /// zoneid, poolid and orderno are sent as given; no check ties them to each other or to the
        /// box list.
        /// </summary>
        private int _zoneid;
        private int _poolid;
        private string _orderno;
        private bool _appendflag;
        private List<BoxList> _boxLists;

        public int zoneid {
            get { return _zoneid; }
            set { _zoneid = value; }
        }

        public int poolid {
            get { return _poolid; }
            set { _poolid = value; }
        }

        public string orderno {
            get { return _orderno; }
            set { _orderno = value; }
        }

        /// <summary>
        /// Defaults to false when the sender leaves it out.
        /// </summary>
        public bool appendflag {
            get { return _appendflag; }
            set { _appendflag = value; }
        }

        /// <summary>
        /// Stores the given list reference; null until assigned, and an empty list is kept as
        /// empty, not replaced.
        /// </summary>
        public List<BoxList> boxlist {
            get { return _boxLists; }
            set { _boxLists = value; }
        }



    }

    /// <summary>
    /// 箱子信息
    /// </summary>
    public class BoxList {

        /// <summary>
        /// src, dst and box are free-form strings; nothing here checks that they are set or differ
        /// from each other.
        /// </summary>
        private string _src;
        private string _dst;
        private string _box;
        private int _scansrc;
        private int _scandst;
        private int _rgsTaskId;

        public string src {
            get { return _src; }
            set { _src = value; }
        }

        public string dst {
            get { return _dst; }
            set { _dst = value; }
        }

        public string box {
            get { return _box; }
            set { _box = value; }
        }

        public int scansrc {
            get { return _scansrc; }
            set { _scansrc = 0; }
        }

        public int scandst {
            get { return _scandst; }
            set { _scandst = 0; }
        }




        /// <summary>
        /// 任务id唯一
        /// </summary>
        public int rgsTaskId {
            // A per-box id kept on each entry, separate from any order-level taskid; it defaults
            // to 0.
            get { return _rgsTaskId; }
            set { _rgsTaskId = value; }
        }
    }

    /// <summary>
    /// Adds a CreateOrderResponseResult on top of BaseResponse's fields; result stays null until
    /// set, so code reading result.taskid must handle that case.
    /// </summary>
    public class CreateOrderResponse : BaseResponse {
        private CreateOrderResponseResult _createOrderResponseResult;

        public CreateOrderResponseResult result {
            get { return _createOrderResponseResult; }
            set { _createOrderResponseResult = value; }
        }
    }

    public class CreateOrderResponseResult {
        /// <summary>
        /// Mirrors CreateOrder's zoneid, poolid, orderno and appendflag and adds taskid, but has no
        /// box list.
        /// </summary>
        private int _zoneid;
        private int _poolid;
        private string _orderno;
        private bool _appendflag;
        private int _taskid;
        /// <summary>
        /// 区域id
        /// </summary>
        public int zoneid {
            get { return _zoneid; }
            set { _zoneid = value; }
        }

        /// <summary>
        /// 载具池ID
        /// </summary>
        public int poolid
        {
            get { return _poolid; }
            set { _poolid = value; }
        }
    
        /// <summary>
        /// 订单号 由WMS生成
        /// </summary>
        public string orderno
        {
            get { return _orderno; }
            set { _orderno = value; }
        }
        /// <summary>
        /// 是否支持任务追加。true：支持，false：不支持；
        /// </summary>
        public bool appendflag
        {
            get { return _appendflag; }
            set { _appendflag = value; }
        }
        /// <summary>
        /// 任务编号 由调度系统生成 任务编号将作为后续追加任务的任务ID
        /// </summary>
        public int taskid
        {
            // The id a later AppendOrder, CompleteOrder or CancelOrder puts in its own taskid
            // field to address this task.
            get { return _taskid; }
            set { _taskid = value; }
        }
    }


    /// <summary>
    /// AGV请求取盒子
    /// </summary>
    public class RequestDilivery
    {
        /// <summary>
        /// Same three fields as ConfirmDilivery; unset cell and box stay null and wmsTaskId stays
        /// 0.
        /// </summary>
        private string _cell;
        private string _box;
        private int _wmsTaskId;
        /// <summary>
        /// 送料地址
        /// </summary>
        public string cell {
            get { return _cell; }
            set { _cell = value; }
        }
        /// <summary>
        /// 取放料箱号（对方工装条码）
        /// </summary>
        public string box {
            get { return _box; }
            set { _box = value; }
        }
        /// <summary>
        /// 任务id
        /// </summary> 
        public int wmsTaskId {
            get { return _wmsTaskId; }
            set { _wmsTaskId = value; }
        }
    }
    /// <summary>
    /// AGV请求放盒子
    /// </summary>
    public class RequestStore {
        /// <summary>
        /// Same fields and defaults as RequestDilivery; the two differ only in type.
        /// </summary>
        private string _cell;
        private string _box;
        private int _wmsTaskId;

        /// <summary>
        /// 送货地址
        /// </summary>
        public string cell { 
           get{ return _cell; } 
           set { _cell = value; } 
        }
        /// <summary>
        /// 取放货料箱号（对方工装条码）
        /// </summary>
        public string box {  
            get { return _box;} 
            set { _box =value; }
        }

        /// <summary>
        /// 任务id
        /// </summary>
        public int wmsTaskId {
            get { return _wmsTaskId; }
            set { _wmsTaskId = value; } 
        }
    }
}
