// Stand-in for the WMS platform web service (WmsService.asmx) that GARVOZA.MdsAPI.PlatformBase
// calls through WebServiceHelper: its WSDL and SOAP calls served on loopback with HttpListener.
// It keeps a small in-memory store of 6 lanes of 84 locations (numbers 0001..0504, lane = (n-1)/84+1)
// and answers each call with the DATA XML its caller parses, computed from the request's PARA XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Services;
using System.Web.Services.Description;
using System.Xml;
using System.Xml.Linq;

namespace WmsStandIn
{
    public class WmsService
    {
        const int Lanes = 6, LocsPerLane = 84;
        // locations holding goods or allocated to an inbound pallet
        static readonly HashSet<int> used = new HashSet<int>();

        [WebMethod]
        public string getFreeLocNum(string sXmlIn)
        {
            return Answer(sXmlIn, (para, data) =>
            {
                var list = new XElement("LANE_LIST");
                for (int lane = 1; lane <= Lanes; lane++)
                    list.Add(new XElement("LANE_LIST", new XElement("LANE_NO", lane),
                        new XElement("FREE_LOC_NUM", LocsPerLane - used.Count(n => (n - 1) / LocsPerLane + 1 == lane))));
                data.Add(list);
                return null;
            });
        }

        [WebMethod]
        public string getInStackLocation(string sXmlIn)
        {
            return Answer(sXmlIn, (para, data) =>
            {
                if (string.IsNullOrEmpty((string)para.Element("PALLET_CODE"))) return "托盘编号为空";
                int loc = Enumerable.Range(1, Lanes * LocsPerLane).FirstOrDefault(n => !used.Contains(n));
                if (loc == 0) return "没有空货位";
                used.Add(loc);
                data.Add(new XElement("LOC_NO", loc.ToString().PadLeft(4, '0')));
                return null;
            });
        }

        /// <summary>IO_FLAG 1 stores at LOC_NO, 2 takes out of it (GARVOZA.MdsAPI Enum.IO_FLAG).</summary>
        [WebMethod]
        public string uploadStackIODet(string sXmlIn)
        {
            return Answer(sXmlIn, (para, data) =>
            {
                int loc, io;
                int.TryParse((string)para.Element("LOC_NO"), out loc);
                int.TryParse((string)para.Element("IO_FLAG"), out io);
                if (loc < 1 || loc > Lanes * LocsPerLane) return "货位号无效";
                if (io == 1) used.Add(loc);
                else if (io == 2) used.Remove(loc);
                else return "出入库标识无效";
                return null;
            });
        }

        /// <summary>Box type 1 (carton) when box barcodes are given; barcodes read twice are to be picked again.</summary>
        [WebMethod]
        public string getInOutCheckInfo(string sXmlIn)
        {
            return Answer(sXmlIn, (para, data) =>
            {
                string[] boxes = Split(para, "BOX_BAR_CODES");
                string[] repick = Split(para, "BAR_CODES").GroupBy(c => c).Where(g => g.Count() > 1).Select(g => g.Key).ToArray();
                data.Add(new XElement("BOX_TYPE", boxes.Length > 0 ? "1" : "0"), new XElement("IS_DET", repick.Length > 0 ? "0" : "1"),
                    new XElement("REPICK_NUM", repick.Length), new XElement("REPICK_ARRAY", string.Join("|", repick)),
                    new XElement("BOX_NUM", boxes.Length));
                return null;
            });
        }

        [WebMethod]
        public string uploadWhExceptionInfo(string sXmlIn)
        {
            return Answer(sXmlIn, (para, data) =>
            {
                if (string.IsNullOrEmpty((string)para.Element("DEVICE_NO")) || string.IsNullOrEmpty((string)para.Element("EXCEPTION_MSG")))
                    return "设备编号或异常消息为空";
                Console.WriteLine("exception {0} {1}: {2}", para.Element("DEVICE_NO").Value, para.Element("EXCEPTION_TIME")?.Value, para.Element("EXCEPTION_MSG").Value);
                return null;
            });
        }

        [WebMethod] public string getUserBind(string sXmlIn) { return Answer(sXmlIn, null); }
        [WebMethod] public string getEquipBoxBind(string sXmlIn) { return Answer(sXmlIn, null); }
        [WebMethod] public string getEmptyBoxPos(string sXmlIn) { return Answer(sXmlIn, null); }
        [WebMethod] public string getBoxBarCode(string sXmlIn) { return Answer(sXmlIn, null); }
        [WebMethod] public string taskStart(string sXmlIn) { return Answer(sXmlIn, null); }

        static string[] Split(XElement para, string name)
        {
            return ((string)para.Element(name) ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>DATA with RESULT_FLAG 1, or 0 and ERROR_INFO when the PARA is unreadable, lacks WH_ID or work refuses it.</summary>
        static string Answer(string xml, Func<XElement, XElement, string> work)
        {
            var data = new XElement("DATA");
            string error;
            try
            {
                XElement para = XElement.Parse(xml);
                error = string.IsNullOrEmpty((string)para.Element("WH_ID")) ? "仓库编号为空" : null;
                lock (used)
                    if (error == null && work != null) error = work(para, data);
            }
            catch (XmlException ex)
            {
                error = ex.Message;
            }
            data.AddFirst(new XElement("RESULT_FLAG", error == null ? 1 : 0), new XElement("ERROR_INFO", error));
            return data.ToString();
        }

        static void Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://127.0.0.1:8090/WmsService.asmx";
            var reflector = new ServiceDescriptionReflector();
            reflector.Reflect(typeof(WmsService), url);
            var wsdl = new MemoryStream();
            using (var writer = new XmlTextWriter(wsdl, new UTF8Encoding(false)))
                reflector.ServiceDescriptions[0].Write(writer);

            var listener = new HttpListener();
            listener.Prefixes.Add(url.Substring(0, url.IndexOf('/', "http://".Length) + 1));
            listener.Start();
            Console.WriteLine("WMS stand-in at " + url);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try
                {
                    byte[] body = ctx.Request.HttpMethod == "GET" ? wsdl.ToArray() : Call(ctx.Request.InputStream);
                    ctx.Response.ContentType = "text/xml; charset=utf-8";
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    ctx.Response.StatusCode = 500;
                }
                ctx.Response.Close();
            }
        }

        /// <summary>One SOAP call: the method named by the Body's element, its one string argument, the wrapped result.</summary>
        static byte[] Call(Stream request)
        {
            XElement envelope = XElement.Load(request);
            XElement call = envelope.Elements(envelope.Name.Namespace + "Body").Single().Elements().Single();
            string name = call.Name.LocalName;
            var method = typeof(WmsService).GetMethod(name);
            if (method == null || !method.IsDefined(typeof(WebMethodAttribute), false))
                throw new InvalidOperationException("no such method: " + name);
            string result = (string)method.Invoke(new WmsService(), new object[] { (string)call.Elements().FirstOrDefault() });
            XNamespace ns = call.Name.Namespace;
            var answer = new XElement(envelope.Name, new XElement(envelope.Name.Namespace + "Body",
                new XElement(ns + (name + "Response"), new XElement(ns + (name + "Result"), result))));
            return Encoding.UTF8.GetBytes(answer.ToString(SaveOptions.DisableFormatting));
        }
    }
}
