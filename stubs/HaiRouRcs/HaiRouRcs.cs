// Stand-in for the HaiRou AGV control system, which this machine lacks; not the real system.
// A small HTTP service on the loopback prefixes given as arguments, answering the endpoints that
// GARVOZA.HaiRouAPI's SendDataToAgv calls with the JSON its callers read, computed from each request: it keeps
// the containers added, where each has arrived, and the task codes created.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

class HaiRouRcs
{
    static readonly HashSet<string> containers = new HashSet<string>();
    static readonly Dictionary<string, string> arrivedAt = new Dictionary<string, string>();
    static readonly HashSet<string> tasks = new HashSet<string>();

    static void Main(string[] prefixes)
    {
        JsonService.Serve("HaiRou control system", prefixes, Answer);
    }

    static JObject Result(bool ok, string msg, JToken data = null)
    {
        return new JObject { ["code"] = ok ? "0" : "1", ["msg"] = msg, ["data"] = data };
    }

    /// <summary>Registers every task code; a code already in use refuses the whole request.</summary>
    static JObject CreateTasks(JToken list, JToken data)
    {
        foreach (JToken task in list)
            if (tasks.Contains((string)task["taskCode"])) return Result(false, "task exists: " + task["taskCode"]);
        foreach (JToken task in list) tasks.Add((string)task["taskCode"]);
        return Result(true, "success", data);
    }

    static JObject Answer(string path, JObject request)
    {
        switch (path)
        {
            case "/robot/query":
                return new JObject { ["robotCode"] = request["RobotsCodes"][0], ["state"] = "IDLE", ["trays"] = new JArray() };
            case "/task/create":
                return CreateTasks(request["tasks"], request["taskType"]);
            case "/wms/createActionTask":
                return CreateTasks(request["tasks"], request["taskGroupCode"]);
            case "/task/cancel":
                foreach (JToken taskCode in request["taskCodes"])
                    if (!tasks.Remove((string)taskCode)) return Result(false, "no task " + taskCode);
                return Result(true, "success");
            case "/container/add":
                foreach (JToken container in request["containerAdds"])
                    if (!containers.Add((string)container["containerCode"])) return Result(false, "container exists: " + container["containerCode"]);
                return Result(true, "success");
            case "/conveyor/containerArrived":
                string code = (string)request["containerCode"];
                if (!containers.Contains(code)) return Result(false, "unknown container " + code);
                if (arrivedAt.ContainsKey(code)) return Result(false, code + " already arrived at " + arrivedAt[code]);
                arrivedAt[code] = (string)request["slotCode"];
                return Result(true, "success");
            case "/station/letRobotGo":
                return Result(true, "success", request["robotCode"]);
        }
        return Result(false, "unknown path " + path);
    }
}
