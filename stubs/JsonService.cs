// Shared by the AGV control-system stand-ins (not part of any real system): serves JSON answers
// computed from each JSON request on the loopback prefixes given, one request at a time.
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

static class JsonService
{
    public static void Serve(string name, string[] prefixes, Func<string, JObject, JObject> answer)
    {
        var listener = new HttpListener();
        foreach (string prefix in prefixes) listener.Prefixes.Add(prefix);
        listener.Start();
        Console.WriteLine(name + " stand-in on " + string.Join(" ", prefixes));
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            byte[] reply = Encoding.UTF8.GetBytes(answer(context.Request.Url.AbsolutePath, JObject.Parse(body)).ToString());
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }
    }
}
