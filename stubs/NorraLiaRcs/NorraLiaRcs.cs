// Stand-in for the NorraLia AGV control system, which this machine lacks; not the real system.
// A small HTTP service on the loopback prefixes given as arguments, answering the order endpoints
// that GARVOZA.NorraLia's SendDataToAgv calls: a created order gets the next task id; append, complete and
// cancel act on an open order by its task id.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

class NorraLiaRcs
{
    static readonly Dictionary<int, JObject> openOrders = new Dictionary<int, JObject>();
    static int lastTaskId;

    static void Main(string[] prefixes)
    {
        JsonService.Serve("NorraLia control system", prefixes, Answer);
    }

    static JObject Response(string failure, JObject result)
    {
        return new JObject { ["success"] = failure == null, ["code"] = failure == null ? "0" : "1", ["message"] = failure, ["result"] = result };
    }

    static JObject Answer(string path, JObject request)
    {
        if (path == "/rcs/api/orders/create/v3")
        {
            if (!(request["boxlist"] is JArray boxes) || boxes.Count == 0) return Response("val", null);
            JObject order = (JObject)request.DeepClone();
            order["taskid"] = ++lastTaskId;
            order.Remove("boxlist");
            openOrders[lastTaskId] = order;
            return Response(null, order);
        }
        int taskid = (int)request["taskid"];
        JObject open;
        if (!openOrders.TryGetValue(taskid, out open)) return Response("no open order " + taskid, null);
        var result = new JObject { ["taskid"] = taskid };
        switch (path)
        {
            case "/rcs/api/orders/append/v3":
                return (bool)open["appendflag"] ? Response(null, result) : Response("order " + taskid + " takes no more boxes", null);
            case "/rcs/api/orders/complete/v3":
                open["appendflag"] = false;
                return Response(null, result);
            case "/rcs/api/orders/cancel/v3":
                openOrders.Remove(taskid);
                return Response(null, result);
        }
        return Response("unknown path " + path, null);
    }
}
