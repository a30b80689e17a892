/*
 * Plain data shapes for asking about conveyors and describing their slots. QueryConveyor carries
 * the conveyor codes to ask about, and QueryConveyorRes reuses ApplyResult as it is. QueryData
 * nests a list of conveyors, each with its code and a list of nodeStates that each name a slot. No
 * member checks or fills anything, and every list stays null until a caller assigns it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GARVOZA.HaiRouAPI.HaiRouModel;

namespace GARVOZA.FentaRen.JsonModel
{
    public class QueryConveyor
    {
        /// <summary>
        /// Null until ConveyorCodes is set, so a caller must assign a list before adding codes.
        /// </summary>
        private List<string> conveyorCodes;


        public List<string> ConveyorCodes
        {
            get { return conveyorCodes; }
            set { conveyorCodes = value; }
        }

    }

    /// <summary>
    /// Declares no members of its own, so it has exactly the shape of ApplyResult.
    /// </summary>
    public class QueryConveyorRes : ApplyResult
    {

    }

    public class QueryData
    {
        private List<conveyors> conveyors;

        public List<conveyors> Conveyors
        {
            get { return conveyors; }
            set { conveyors = value; }
        }


    }
    public class conveyors
    {
        private string code;
        private List<nodeStates> nodeStates;

        public string Code
        {
            get { return code; }
            set { code = value; }
        }
        public List<nodeStates> NodeStates
        {
            get { return nodeStates; }
            set { nodeStates = value; }
        }

    }
    public class nodeStates
    {
        private string slotCode;
        private bool hasContainer;
        /// <summary>
        /// These three timestamps default to 0. Under the rules documented on the properties below,
        /// that reads as never read, never reported, or no container.
        /// </summary>
        private long lastReadTime;
        
        private long lastReportTime;
        private long lastHasContainerTime;



        public string SlotCode
        {
            get { return slotCode; }
            set { slotCode = value; }
        }
        public bool HasContainer
        {
            get { return hasContainer; }
            set { hasContainer = value; }
        }
        /// <summary>
        /// 上次读取时间（时间戳，与系统时间相关，UTC时间毫秒值），小于等于0表示从未读到过
        /// </summary>
        public long LastReadTime
        {
            get { return lastReadTime; }
            set { lastReadTime = value; }
        }
        /// <summary>
        /// 上次业务系统上报时间（时间戳，与系统时间相关），小于等于0表示从未上报过
        /// </summary>
        public long LastReportTime
        {
            get { return lastReportTime; }
            set { lastReportTime = value; }
        }
        /// <summary>
        /// 上次有容器时间（时间戳，与系统时间相关），小于等于0表示当前无容器或者上次读到时无容器也无容器上次有时间
        /// </summary>
        public long LastHasContainerTime
        {
            get { return lastHasContainerTime; }
            set { lastHasContainerTime = value; }
        }
    }
}
