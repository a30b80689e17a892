/*
 * Builds request objects for an AGV system, serializes them with Newtonsoft.Json, passes the JSON
 * with a log label to HttpServer.sendJsonToService and deserializes the reply string into a result
 * type. Two base addresses read from app settings split the calls. Robot query, task create and
 * cancel, and container-arrived go to agvip. Action tasks, letting a robot go and adding
 * containers go to rcsip. The class keeps no state beyond those two addresses. TestSingleLoadTask
 * chains ContainerCreate, then TestBoxArrive, then an action task, and sends the task only when
 * the arrival reply has code 0.
 */
using Newtonsoft.Json;
using GARVOZA.HaiRouAPI.HaiRouModel;
using System;
using System.Collections.Generic;

namespace GARVOZA.HaiRouAPI
{
    /// <summary>
    /// 海柔AGV输送对接接口协议
    /// </summary>
    public class SendDataToAgv
    {
      /// <summary>
      /// Both addresses are read once, when the class is first used, so a settings change needs a
      /// restart. Every path appended below begins with a slash, so a setting that ends in one
      /// gives a double slash.
      /// </summary>
      static string agvip = Common.AppSettings.GetValue("HaiRouAgvUrl");//AGV循环程序ip
      static string rcsip = Common.AppSettings.GetValue("HaiRouRcsUrl");
        /// <summary>
        /// 机器人状态查询
        /// </summary>
        /// <returns></returns>
        public static robot getRobotStatue(string robotCode)
        {
            string url = agvip + "/robot/query";

            // The query body holds a one-element list with the requested code, so one call asks
            // for the status of one robot.
            List<string> lists = new List<string>();
            lists.Add(robotCode);
            RobotStatue robotStatue = new RobotStatue();
            robotStatue.RobotsCodes = lists;

            string json = Newtonsoft.Json.JsonConvert.SerializeObject(robotStatue);
            string reply = HttpServer.sendJsonToService(url, json, "getRobotStatue");

            // The reply is deserialized as it comes back with no check first; an empty reply
            // yields null, which callers must handle.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<robot>(reply);
        }
        /// <summary>
        /// GV任务下达
        /// </summary>
        /// 1入库任务 2出库任务
        /// source node
        /// target node
        /// taskIndex
        /// 传输的容器
        public static ApplyResult SendTaskToAgv(string taskType, string startPos, string EndPos, string TaskIndex, string containerCode)
        {
            string url = agvip + "/task/create";
            TaskApply taskApply = new TaskApply();

            // One task with code TaskIndex is wrapped in a list. taskType picks both the request's
            // taskType text and the describe class that fills task.taskDescribe.
            List<task> tasks = new List<task>();
            task task = new task();
            List<taskDescribe> taskDescribes = new List<taskDescribe>();
            task.taskCode = TaskIndex;
            string json;
            // 1 穿梭车到输送线，2四向车到输送线
            if (taskType == "1")//取货至固定点位
            {
                // Type 1 uses the inbound describe, which carries a fixed container type, takes
                // fromLocationCode from startPos and locationCode from EndPos.
                taskApply.taskType = "tote_inbound";

                InTaskDescribe p = new InTaskDescribe();
                // An empty containerCode is replaced with the fixed code. A null code is not equal
                // to "" and passes through as null.
                p.containerCode = containerCode != "" ? containerCode : "999999999";
                p.containerType = "CT_KUBOT_STANDARD";
                p.fromLocationCode = startPos;
                p.locationCode = EndPos;
                task.taskDescribe = p;
                tasks.Add(task);
                taskApply.tasks = tasks;
            }
            //2 输送线到穿梭车 
            else if (taskType == "2")
            {
                taskApply.taskType = "tote_outbound";

                // The outbound describe has no container type and names the target toLocationCode
                // instead of locationCode.
                OutTaskDescribe p = new OutTaskDescribe();
                p.containerCode = containerCode != "" ? containerCode : "999999999";
                p.fromLocationCode = startPos;
                p.toLocationCode = EndPos;
                task.taskDescribe = p;
                tasks.Add(task);
                taskApply.tasks = tasks;
            }
            // Any taskType other than "1" or "2" leaves taskType and tasks unassigned on
            // taskApply, and that object is still serialized and sent.
            json = Newtonsoft.Json.JsonConvert.SerializeObject(taskApply);
            string reply = HttpServer.sendJsonToService(url, json, "SendTaskToAgv");
             return  Newtonsoft.Json.JsonConvert.DeserializeObject<ApplyResult>(reply);
        }


        /// <summary>
        /// GV任务下达
        /// </summary>
        /// 1入库任务 2出库任务
        /// source node
        /// target node
        /// taskIndex
        /// 传输的容器
        public static ApplyResult SendTasksToAgv(List<task> tasks)
        {
            string url = agvip + "/task/create";
            TaskApply taskApply = new TaskApply();

            // This overload always sends tote_outbound, whatever the tasks describe, and logs
            // under the same label as the single-task method.
            taskApply.taskType = "tote_outbound";
            taskApply.tasks = tasks;
        

            string json = Newtonsoft.Json.JsonConvert.SerializeObject(taskApply);
            string reply = HttpServer.sendJsonToService(url, json, "SendTaskToAgv");


            return Newtonsoft.Json.JsonConvert.DeserializeObject<ApplyResult>(reply);
        }

        /// <summary>
        /// GV任务下达
        /// </summary>
        /// 1入库任务 2出库任务
        /// source node
        /// target node
        /// taskIndex
        /// 传输的容器
        public static ApplyResult SendTasksToAgv(HaiRouModel.Inv.CreateActionTask tasks)
        {

            // This overload goes to rcsip and sends the CreateActionTask object exactly as given;
            // no field is filled in here.
            string url = rcsip + "/wms/createActionTask";

            string json = Newtonsoft.Json.JsonConvert.SerializeObject(tasks);
            string reply = HttpServer.sendJsonToService(url, json, "SendTaskToAgv4Inv");


            return Newtonsoft.Json.JsonConvert.DeserializeObject<ApplyResult>(reply);
        }

        /// <summary>
        /// 取消任务
        /// </summary>
        /// <param name="taskIndex"></param>
        /// <returns></returns>
        public static ApplyResult SendCancelToAgv(string taskIndex)
        {
            string url = agvip + "/task/cancel";
            TaskCancel taskCancel = new TaskCancel();

            // The cancel body takes a list, but each call wraps only one task code into it.
            List<string> tasks = new List<string>();
            tasks.Add(taskIndex);
            taskCancel.taskCodes = tasks;
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(taskCancel);

            string reply = HttpServer.sendJsonToService(url, json, "SendCancelToAgv");
         
            return   Newtonsoft.Json.JsonConvert.DeserializeObject<ApplyResult>(reply);
        }

        //单独测试料箱到达接口
        public static ContainerArrivedRes TestBoxArrive(string fromcode,string containercode)
        {
            // Sends a containerArrived notice for the given slot and container. TestSingleLoadTask
            // needs this step to succeed before it creates the load task.
            string url = agvip + "/conveyor/containerArrived";
            ContainerArrived containerArrived = new ContainerArrived();
            containerArrived.slotCode = fromcode;
            containerArrived.containerCode = containercode;
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(containerArrived);

            string reply = HttpServer.sendJsonToService(url, json, "boxArrive");

           return Newtonsoft.Json.JsonConvert.DeserializeObject<ContainerArrivedRes>(reply);
        }
        /// <summary>
        /// 测试让机器人出发
        /// </summary>
        /// <returns></returns>
        public static ApplyResult LetGo()
        {
            string url = rcsip + "/station/letRobotGo";
            LetRobotGo letRobotGo = new LetRobotGo();
            // The robot code is fixed in the body, so this always targets the same robot.
            letRobotGo.robotCode = "kubot-1";
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(letRobotGo);

            string reply = HttpServer.sendJsonToService(url, json, "letGo");
            
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ApplyResult>(reply);
        }

        public static ApplyResult TestSingleLoadTask()
        {
            // The container is registered first and the result of that call is not checked, so the
            // flow goes on to the arrival notice either way.
            ContainerCreate("343810010264");
            ApplyResult arrived = TestBoxArrive("1-1", "343810010264");//到达位置
            // Code 0 from the arrival call is taken as success. Any other code skips the task and
            // returns a locally built result.
            if (arrived.code.ToString() == "0")
            {
                string url = rcsip + "/wms/createActionTask";
                HaiRouModel.Inv.CreateActionTask tasks = new HaiRouModel.Inv.CreateActionTask();
                tasks.robotCode = "kubot-1";
                // Group and task codes are the current time formatted down to milliseconds, 17
                // digits. Two calls in the same millisecond produce the same codes.
                tasks.taskGroupCode =System.DateTime.Now.ToString("yyyyMMddHHmmssfff");

                List<GARVOZA.HaiRouAPI.HaiRouModel.Inv.task> task = new List<HaiRouModel.Inv.task>();
                GARVOZA.HaiRouAPI.HaiRouModel.Inv.task t = new HaiRouModel.Inv.task();
                t.taskAction = "load";//操作方式：抓起
                t.taskCode =System.DateTime.Now.ToString("yyyyMMddHHmmssfff");
                t.isFinallyPaused = 0;
                t.containerCode = "343810010264";
                t.locationCode = "12004";
                task.Add(t);
                tasks.tasks = task;
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(tasks);
                string reply = HttpServer.sendJsonToService(url, json, "test");
                return Newtonsoft.Json.JsonConvert.DeserializeObject<ApplyResult>(reply);
            }
            else
            {
                ApplyResult result = new ApplyResult();
                // This locally built failure carries code 200 and a message, unlike the 0 that the
                // arrival check treats as success.
                result.code = "200";
                result.msg ="容器到达接口失败";
                return result;
            }
        }

        public static ApplyResult TestSingleUnloadTask()
        { 
                    // Unlike the load test, unload sends at once, with no registration or arrival
                    // step, using a fixed container and location.
                    string url = rcsip + "/wms/createActionTask";
                    HaiRouModel.Inv.CreateActionTask tasks = new HaiRouModel.Inv.CreateActionTask();
                    tasks.robotCode = "kubot-1";
                    tasks.taskGroupCode =System.DateTime.Now.ToString("yyyyMMddHHmmssfff");

                    List<GARVOZA.HaiRouAPI.HaiRouModel.Inv.task> task = new List<HaiRouModel.Inv.task>();
                    GARVOZA.HaiRouAPI.HaiRouModel.Inv.task t = new HaiRouModel.Inv.task();
                    t.taskAction = "unload";//操作方式：放下
                    t.taskCode =System.DateTime.Now.ToString("yyyyMMddHHmmssfff");
                    t.isFinallyPaused = 0;
                    t.containerCode = "343810010264";
                    t.locationCode = "04-08-01";
                    task.Add(t);
                    tasks.tasks = task;
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(tasks);
                    string reply = HttpServer.sendJsonToService(url, json, "test");
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<ApplyResult>(reply);
        }

        public static ApplyResult ContainerCreate(string containercode)
        {
            string url = rcsip + "/container/add";
            ContainerAdds tasks = new ContainerAdds();
           List<containerAdds> c=new List<containerAdds>();
            containerAdds r= new containerAdds();
            r.containerCode = containercode;
            // Containers are registered with the same fixed type code that inbound tasks use.
            r.containerTypeCode = "CT_KUBOT_STANDARD";
            c.Add(r);
            tasks.containerAdds = c;
           
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(tasks);
            string reply = HttpServer.sendJsonToService(url, json, "test");
         
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ApplyResult>(reply);
        }
    }
}
