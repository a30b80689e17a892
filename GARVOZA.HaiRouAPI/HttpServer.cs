/*
 * Hosts the HTTP endpoint the AGV calls, plus the client the WCS uses to call the AGV. start binds
 * an HttpListener to the HaiRouServerUrl setting and begins an asynchronous accept loop. Each
 * Result callback first queues the next accept, then reads the POST body, routes it by RawUrl to a
 * HandleAgvRequest method and writes the reply as UTF-8 JSON. Every inbound body, reply and
 * outgoing call is appended to the AGV communication log folder. After close, the pending accept's
 * callback fails and Result swallows the exception.
 */
using GARVOZA.DataService;
using GARVOZA.HaiRouAPI.HaiRouModel;
using GARVOZA.Model;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace GARVOZA.HaiRouAPI
{
    /// <summary>
    /// 海柔AGV输送对接接口协议
    /// </summary>
    public   class HttpServer
    {
        /// <summary>
        /// One shared listener: start must run before close, and Result uses it with no null check.
        /// </summary>
        static HttpListener httpobj;//开启端口监听
        /// <summary>
        /// 开启接收http服务
        /// </summary>
        public static void start()
        {
            httpobj = new HttpListener();
            // HttpListener requires the prefix to end with '/'; Add throws on a malformed prefix.
            string prefix = Common.AppSettings.GetValue("HaiRouServerUrl");

            httpobj.Prefixes.Add(prefix);
            httpobj.Start();
          
                // Only the first accept is started here; Result queues each later one.
                httpobj.BeginGetContext(new AsyncCallback(Result), null); //BeginGetContext获取客户端的请求
        }
        /// <summary>
        /// 关闭接口流程
        /// </summary>
        public static void close()
        {

            httpobj.Close();
        }
        /// <summary>
        /// 响应用户的请求
        /// </summary>
        /// <param name="ar"></param>
        private static void Result(IAsyncResult ar)
        {

            // Any failure is swallowed, and the client then gets no written reply. If queuing the
            // next accept is what failed, no further requests are accepted.
            try
            {
                //BeginGetContext获取客户端即AGV请求执行EndGetContext完成异步操作   
                httpobj.BeginGetContext(new AsyncCallback(Result), null); //准备接受下一次请求
                // The next accept is queued before this EndGetContext, so a new AGV request can be
                // taken while this one is still being handled; handlers may therefore run at the
                // same time.
                HttpListenerContext context = httpobj.EndGetContext(ar);//准备获取上一次请求 
                HttpListenerRequest request = context.Request;//获取客户端提交的数据
                HttpListenerResponse response = context.Response;//获取返回数据
                context.Response.ContentEncoding = Encoding.UTF8;//解决乱码

                string responseStr = null; //返回的数据
                // A non-POST request gets a plain text message, still with the default status 200
                // and a JSON content type.
                if (request.HttpMethod == "POST" && request.InputStream != null) //post方式&&有数据提交
                {

                    responseStr = HandleRequest(request, response);
                }
                else
                {
                    responseStr = "不是POST请求或传入数据有误";
                }
                using (Stream output = response.OutputStream)//输出数据
                {
                    // Headers are set before the first write, because they go out with it.
                    response.AddHeader("Content-Type", "application/json");
                    byte[] buffer = Encoding.UTF8.GetBytes(responseStr);
                    output.Write(buffer, 0, buffer.Length);
                    output.Close();


                    var text = string.Format("WCS返回AGV接口时间{0}:\n{1}\n", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"), responseStr);
                    Common.LogUtil.WriteLogNoTime(@"D:\AGV通讯日志", "", text);
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// 处理请求并构建数据返回
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        private static string HandleRequest(HttpListenerRequest request, HttpListenerResponse response)
        {
            string content = null;
            try
            {
                Stream stream = request.InputStream;
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                string json = reader.ReadToEnd();
                var text = string.Format("AGV调用WCS接口时间{0}:\n{1}\n", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"), json);
                Common.LogUtil.WriteLogNoTime(@"D:\AGV通讯日志", "", text);
                // RawUrl includes any query string, so a path with parameters matches no case and
                // gets an empty body with status 200.
                switch (request.RawUrl)
                {
                   
                    case "/conveyor/taskStatusReport":
                        text = string.Format("AGV调用WCS    名称:taskStatusReport    接口时间{0}:\n,内容:{1}\n", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"), json);
                        Common.LogUtil.WriteLogNoTime(@"D:\AGV通讯日志", "", text);
                        return HandleAgvRequest.taskStatueResponse(json);

                    case "/conveyor/errorMesReport":
                        text = string.Format("AGV调用WCS    名称:errorMesReport    接口时间{0}:\n,内容:{1}\n", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"), json);
                        Common.LogUtil.WriteLogNoTime(@"D:\AGV通讯日志", "", text);
                        return HandleAgvRequest.ErrorMesResponse(json);
                    //输送线请求放货，防止还未到位放下来    
                    case "/conveyor/unloadContainerReq":
                        text = string.Format("AGV调用WCS    名称:unloadContainerReq    接口时间{0}:\n,内容:{1}\n", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"), json);
                        Common.LogUtil.WriteLogNoTime(@"D:\AGV通讯日志", "", text);
                        return HandleAgvRequest.PutBoxApply(json);

                    case "/conveyor/unloadContainerFinish":
                        text = string.Format("AGV调用WCS    名称:unloadContainerFinish    接口时间{0}:\n,内容:{1}\n", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"), json);
                        Common.LogUtil.WriteLogNoTime(@"D:\AGV通讯日志", "", text);
                        return HandleAgvRequest.PutBoxFinish(json);
                    //取箱完成
                    case "/conveyor/loadContainerFinish":
                        text = string.Format("AGV调用WCS    名称:loadContainerFinish    接口时间{0}:\n,内容:{1}\n", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"), json);
                        Common.LogUtil.WriteLogNoTime(@"D:\AGV通讯日志", "", text);
                        return HandleAgvRequest.TaskBoxFinish(json);
                }
                return "";

            }
            catch (Exception ex)
            {
                // Errors while reading or routing the body become HTTP 500 with the message as the
                // body. Exceptions that taskStatueResponse catches itself never reach this point.
                response.StatusDescription = "500";
                response.StatusCode = 500;

                Console.WriteLine("在接收数据时发生错误:" + ex);
                return "在接收数据时发生错误:" + ex.Message;

            }
        }
        /// <summary>
        /// 调用aGV接口封包
        /// </summary>
        /// <param name="url"></param>
        /// <param name="jsonmodel">返回Json数据</param>
        /// <param name="interfacename">调用名称</param>
        /// <returns></returns>
        public static string sendJsonToService(string url, string jsonmodel, string interfacename)
        {
            string text = "";
            try
            {
                // The outgoing body is logged before sending, so it is recorded even if the call
                // fails.
                text = string.Format("WCS调用AGV   名称{2}    接口时间{0}:\n{1}\n", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"), jsonmodel, interfacename);
                Common.LogUtil.WriteLogNoTime(@"D:\AGV通讯日志", "", text);

                // UploadString posts the JSON and returns the response body; a non-success HTTP
                // status throws a WebException, which ends in the catch below.
                WebClient client = new WebClient();
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                string reply = client.UploadString(url, jsonmodel);
                text = string.Format("AGV返回接口时间{0}:\n{1}\n", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"), reply);
                Common.LogUtil.WriteLogNoTime(@"D:\AGV通讯日志", "", text);

                return reply;
            }
            catch (Exception ex)
            {
                Common.LogUtil.WriteLogNoTime(@"D:\AGV通讯日志", "", string.Format("WCS调用AGV   名称{0}    失败:{1}\n", interfacename, ex.Message));
            }
            // An empty string tells the caller the call failed; the reason is recorded only in the
            // log.
            return "";
        }
    }
     
}
