// Stand-in for the WCS service (RGDWCSService) that the RFID station (RFIDReaderTC) calls; not the real system.
// A WCF service over BasicHttpBinding (SOAP 1.1, namespace http://tempuri.org/) at the address given
// as argument, with only the two operations the station calls, each answer computed from the request.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

[ServiceContract]
public interface IRGDWCSService
{
    [OperationContract]
    string RFIDReadyToRead(string station_code);

    [OperationContract]
    string RFIDRequestWithReturn(string RFIDRequest);
}

public class RGDWCSService : IRGDWCSService
{
    public string RFIDReadyToRead(string station_code)
    {
        return string.IsNullOrEmpty(station_code) ? "error: no station code" : "station " + station_code + " ready to read";
    }

    /// <summary>Reads the BindingDeviceID, BoxCode and GoodsCode elements of an RFIDRequest XML.</summary>
    public string RFIDRequestWithReturn(string RFIDRequest)
    {
        XElement request;
        try { request = XElement.Parse(RFIDRequest ?? ""); }
        catch (XmlException) { request = null; }
        if (request == null || request.Name != "RFIDRequest") return "error: not an RFIDRequest XML";
        string[] boxes = request.Descendants("BoxCode").Select(e => e.Value).ToArray();
        string[] goods = request.Descendants("GoodsCode").Select(e => e.Value).ToArray();
        return string.Format("device {0}: {1} box code(s) [{2}], {3} goods code(s) [{4}]", (string)request.Element("BindingDeviceID"),
            boxes.Length, string.Join(",", boxes), goods.Length, string.Join(",", goods));
    }

    static void Main(string[] args)
    {
        var host = new ServiceHost(typeof(RGDWCSService), new Uri(args[0]));
        host.AddServiceEndpoint(typeof(IRGDWCSService), new BasicHttpBinding(), "");
        host.Open();
        Console.WriteLine("WCS service stand-in at " + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }
}
