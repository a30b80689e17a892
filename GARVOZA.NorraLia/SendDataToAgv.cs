/*
 * Sends order commands to another AGV system. Each method serializes its request object, posts it
 * through HttpServer.sendJsonToService to a path under the configured base address, and
 * deserializes the reply. Orders are created, extended by append, closed with complete, or
 * cancelled, each at its own v3 path. A failed send makes HttpServer return an empty string, so
 * these methods then return null and callers must check for it.
 */
using GARVOZA.Common;
using GARVOZA.NorraLia.DalvaVikModel;


namespace GARVOZA.NorraLia
{
    public class SendDataToAgv
    {
        /// <summary>
        /// Read once, when the class is first used; every path below starts with a slash.
        /// </summary>
        private static string agvip = AppSettings.GetValue("NorraLiaAgvUrl");
        /// <summary>
        /// 下发出库入库移库盘点任务
        /// </summary>
        /// <param name="createOrder"></param>
        /// <returns></returns>
        public static CreateOrderResponse SendOutOrInvTasksToAgv(CreateOrder createOrder)
        {
            string url = agvip + "/rcs/api/orders/create/v3";
            string jsonmodel = Newtonsoft.Json.JsonConvert.SerializeObject(createOrder);
            string result = HttpServer.sendJsonToService(url, jsonmodel, "CreateOrder");
            return Newtonsoft.Json.JsonConvert.DeserializeObject<CreateOrderResponse>(result);
        }

        /// <summary>
        /// 下发24-3.2.1	第一次叠箱任务
        /// </summary>
        /// <param name="createOrder"></param>
        /// <returns></returns>
        public static CreateOrderResponse SendFirstInTaskToAgv(CreateOrder createOrder)
        {
            // Uses the same endpoint, log label and body as SendOutOrInvTasksToAgv; the two
            // methods differ only in name.
            string url = agvip + "/rcs/api/orders/create/v3";
            string jsonmodel = Newtonsoft.Json.JsonConvert.SerializeObject(createOrder);
            string result = HttpServer.sendJsonToService(url, jsonmodel, "CreateOrder");
            return Newtonsoft.Json.JsonConvert.DeserializeObject<CreateOrderResponse>(result);
        }
        /// <summary>
        /// 下发出库入库移库盘点追加叠箱任务
        /// </summary>
        /// <param name="appendOrder"></param>
        /// <returns></returns>
        public static AppendCompleteCancelResponse SendSuperaddTaskToAgv(AppendOrder appendOrder)
        {
            // Append, complete and cancel all share the AppendCompleteCancelResponse reply type.
            string url = agvip + "/rcs/api/orders/append/v3";
            string jsonmodel = Newtonsoft.Json.JsonConvert.SerializeObject(appendOrder);
            string result = HttpServer.sendJsonToService(url, jsonmodel, "AppendOrder");
            return Newtonsoft.Json.JsonConvert.DeserializeObject<AppendCompleteCancelResponse>(result);
        }
        /// <summary>
        /// 结束追加
        /// </summary>
        /// <param name="completeOrder"></param>
        /// <returns></returns>
        public static AppendCompleteCancelResponse SendStopAppendTaskToAgv(CompleteOrder completeOrder)
        {
            string url = agvip + "/rcs/api/orders/complete/v3";
            string jsonmodel = Newtonsoft.Json.JsonConvert.SerializeObject(completeOrder);
            string result = HttpServer.sendJsonToService(url, jsonmodel, "CompleteOrder");
            return Newtonsoft.Json.JsonConvert.DeserializeObject<AppendCompleteCancelResponse>(result);
        } 

        public static AppendCompleteCancelResponse cancelAgvOrder(CancelOrder cancelOrder)
        {
            string url = agvip + "/rcs/api/orders/cancel/v3";
            string jsonmodel = Newtonsoft.Json.JsonConvert.SerializeObject(cancelOrder);
            string result = HttpServer.sendJsonToService(url, jsonmodel, "CancelOrder");
            return Newtonsoft.Json.JsonConvert.DeserializeObject<AppendCompleteCancelResponse>(result);
        }  
        
    
    }
}
