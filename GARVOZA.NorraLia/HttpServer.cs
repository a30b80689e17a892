/*
 * Runs an HttpListener that receives AGV callbacks, and also posts outgoing JSON to AGV services.
 * start opens the listener on the configured prefix and begins an asynchronous accept. Each
 * completed accept re-arms the next one, reads POST bodies, routes them by exact path to
 * HandleAgvRequest and writes the returned text as the response. Every incoming body, outgoing
 * request and reply is appended to a log under a fixed folder. The listener is held in one static
 * field, so start must run before close, and a second start replaces the field without closing the
 * first listener.
 */
using GARVOZA.Common;
using System;
using System.Net;
using System.Text;
using GARVOZA.NorraLia.DalvaVikModel;
using GARVOZA.DBUtility;
using System.IO;
using GARVOZA.MdsAPI.WMS;

namespace GARVOZA.NorraLia
{
    public class HttpServer
    {
        private static HttpListener httpobj;
        public static void start()
        {
            httpobj = new HttpListener();
            //监听的网址
            string url = AppSettings.GetValue("NorraLiaServerUrl");
            // The setting must be a valid HttpListener prefix ending in a slash, or Add throws
            // before Start is reached.
            httpobj.Prefixes.Add(url);
            try
            {
                //开启监听
                httpobj.Start();
            }
            catch (Exception e)
            {
                Console.WriteLine("监听启动失败:" + e.Message);
                // The failure is printed and then rethrown, so the caller sees it and no accept is
                // begun.
                throw;
            }
            // Only one accept is pending at a time; Result starts the next one.
            httpobj.BeginGetContext(Result, null);
        }

        public static void close() { 
            httpobj.Close();
        }
        private static void Result(IAsyncResult ar)
        {
          try
          {
            // The next accept is begun before this one is ended, so a new request can be taken
            // while this one is handled. After close, these calls throw and the catch below ends
            // the callback.
            httpobj.BeginGetContext(Result, null);
            HttpListenerContext context = httpobj.EndGetContext(ar);
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            context.Response.ContentEncoding = Encoding.UTF8;
            // 拆分请求
                string responseString = null;
                // Only POST is routed; any other method gets a fixed text message with status 200.
                if (request.HttpMethod == "POST" && request.InputStream != null)
                {
                    // 处理 POST 请求
                    responseString = HandleRequest(request, response);
                }
                else
                {
                    responseString = "不是POST请求或传入数据有误";
                }


                using (Stream outputStream = response.OutputStream)
                {
                    // Status and headers must be set before the first write, which is why
                    // HandleRequest sets any 500 status before this block runs.
                    response.AddHeader("Content-Type", "application/json");

                    byte[] buffer = Encoding.UTF8.GetBytes(responseString);
                    outputStream.Write(buffer, 0, buffer.Length);
                    outputStream.Close();
                    string ReadStringLOG = string.Format("WCS返回AGV接口时间{0}:\n{1}\n", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"), responseString);
                    LogUtil.WriteLogNoTime("D:\\AGV通讯日志", "", ReadStringLOG);
                }
              }catch (Exception e)
              {
                     // Any error here is dropped without writing a response or a log line.
                     return;
              }
        }

        private static string HandleRequest(HttpListenerRequest request, HttpListenerResponse response)
        {
             try
               {
                Stream stream = request.InputStream;
                                     // 使用 StreamReader 读取请求主体内容
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                                     // 获取请求的原始数据
                string requestData = reader.ReadToEnd();
                

            string ReadStringLOG = string.Format("AGV调用WCS接口时间{0}:\n{1}\n", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"), requestData);
            LogUtil.WriteLogNoTime("D:\\AGV通讯日志", "", ReadStringLOG);
            // RawUrl includes any query string and is compared case-sensitively, so only the exact
            // paths below are routed.
            switch (request.RawUrl)
            {
                case "/agv/requestDilivery":
                    ReadStringLOG = string.Format("AGV调用WCS    名称:requestDilivery    接口时间{0}:\n,内容:{1}\n", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"), requestData);
                    LogUtil.WriteLogNoTime("D:\\AGV通讯日志", "", ReadStringLOG);
                    return HandleAgvRequest.takeDiliveryRequest(requestData);
                case "/agv/confirmDilivery":
                    ReadStringLOG = string.Format("AGV调用WCS    名称:confirmDilivery    接口时间{0}:\n,内容:{1}\n", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"), requestData);
                    LogUtil.WriteLogNoTime("D:\\AGV通讯日志", "", ReadStringLOG);
                    return HandleAgvRequest.takeDiliveryComplete(requestData);
                case "/agv/requestStore":
                    ReadStringLOG = string.Format("AGV调用WCS    名称:requestStore    接口时间{0}:\n,内容:{1}\n", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"), requestData);
                    LogUtil.WriteLogNoTime("D:\\AGV通讯日志", "", ReadStringLOG);
                    return HandleAgvRequest.putDiliveryRequest(requestData);
                case "/agv/confirmStore":
                    ReadStringLOG = string.Format("AGV调用WCS    名称:confirmStore    接口时间{0}:\n,内容:{1}\n", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"), requestData);
                    LogUtil.WriteLogNoTime("D:\\AGV通讯日志", "", ReadStringLOG);
                    return HandleAgvRequest.putDiliveryComplete(requestData);
                case "/agv/BoxStatusNotify":
                    ReadStringLOG = string.Format("AGV调用WCS    名称:BoxStatusNotify    接口时间{0}:\n,内容:{1}\n", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"), requestData);
                    LogUtil.WriteLogNoTime("D:\\AGV通讯日志", "", ReadStringLOG);
                    return HandleAgvRequest.taskStatusHandle(requestData);
                case "/agv/BoxReleasedNotify":
                    ReadStringLOG = string.Format("AGV调用WCS    名称:BoxReleasedNotify    接口时间{0}:\n,内容:{1}\n", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"), requestData);
                    LogUtil.WriteLogNoTime("D:\\AGV通讯日志", "", ReadStringLOG);
                    return HandleAgvRequest.putComplete(requestData);
                case "/agv/BoxTakenNotify":
                    ReadStringLOG = string.Format("AGV调用WCS    名称:BoxTakenNotify    接口时间{0}:\n,内容:{1}\n", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"), requestData);
                    LogUtil.WriteLogNoTime("D:\\AGV通讯日志", "", ReadStringLOG);
                    return HandleAgvRequest.takeComplete(requestData);
                default:
                    // Unknown paths get an empty body with status 200.
                    return "";
                   }
            }
            catch (Exception ex)
            {
                // A failure while reading the body or inside a handler becomes status 500, with
                // the exception message as the body.
                response.StatusDescription = "500";
                response.StatusCode = 500;
                Console.WriteLine("在接收数据时发生错误:" + ex.ToString());
                return "在接收数据时发生错误:" + ex.Message;
            } 
       }
        public static string sendJsonToService(string url, string jsonmodel,string interfacename)
        {
             // The outgoing body and interface name are logged before sending, so a failed call
             // still leaves a record.
             string ReadStringLOG = string.Format("WCS调用AGV   名称{2}    接口时间{0}:\n{1}\n",DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"),jsonmodel, interfacename);
            LogUtil.WriteLogNoTime("D:\\AGV通讯日志", "", ReadStringLOG);
            try
            {
                WebClient wb = new WebClient();
                wb.Encoding = Encoding.UTF8;
                wb.Headers[HttpRequestHeader.ContentType] = "application/json";
                wb.Headers.Add("appcode", "YOUR_APPCODE");
                // UploadString sends a POST with the JSON body and returns the response body as
                // text. A non-success HTTP status throws a WebException, which the catch below
                // handles.
                string result_Server = wb.UploadString(url, jsonmodel);
                ReadStringLOG = string.Format("AGV返回接口时间{0}:\n{1}\n", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss:fff"), result_Server);
                LogUtil.WriteLogNoTime("D:\\AGV通讯日志", "", ReadStringLOG);
                return result_Server;
            }
            catch (Exception e)
            {
                ReadStringLOG = string.Format("发送数据异常,异常信息为:{0}", e.Message);
                LogUtil.WriteLogNoTime("D:\\AGV通讯日志", "", ReadStringLOG);
            }
            // Any failure returns an empty string; callers that deserialize it with JsonConvert
            // then get null.
            return "";
        }

    }
}
