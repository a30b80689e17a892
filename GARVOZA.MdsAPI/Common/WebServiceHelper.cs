/*
 * Calls a SOAP web service method without a prebuilt proxy. Invoke reads the service's WSDL from
 * the URL and generates proxy classes as CodeDOM through ServiceDescriptionImporter. It compiles
 * them in memory and calls the named method by reflection. GetClassName supplies the class name
 * from the URL when none is given. Success and failure come back through the bool and the out
 * string.
 */
using System;
using System.Net;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace GARVOZA.MdsAPI.Common
{
    /// <summary>
    /// 调用WebService帮助类
    /// </summary>
    public static class WebServiceHelper
    {

        /// <summary>
        /// 调用WebService
        /// </summary>
        /// <param name="sUrl">WebService地址</param>
        /// <param name="sClassName">WebService类名</param>
        /// <param name="sMethodName">WebService方法名</param>
        /// <param name="args">参数值</param>
        /// <param name="sResult">返回结果</param>
        /// <returns></returns>
        public static bool Invoke(string sUrl, string sClassName, string sMethodName,
            object[] args, out string sResult)
        {
            bool result = true;
            sResult = string.Empty;
            // This runs before the try, so an exception here, such as from a null sUrl, reaches
            // the caller instead of becoming a false result.
            if (string.IsNullOrEmpty(sClassName))
            {
                sClassName = GetClassName(sUrl);
            }
            try
            {
                WebClient wc = new WebClient();

                Stream stream = wc.OpenRead(sUrl);
                // The URL must return a WSDL document, since the stream is parsed as one.
                ServiceDescription sd = ServiceDescription.Read(stream);
                stream.Close();
                wc.Dispose();
                ServiceDescriptionImporter sdi = new ServiceDescriptionImporter();
                sdi.AddServiceDescription(sd, "", "");
                // The namespace has no name, so proxy types are top-level and sClassName needs no
                // prefix.
                CodeNamespace cn = new CodeNamespace();

                //生成客户端代理类代码  
                CodeCompileUnit ccu = new CodeCompileUnit();
                ccu.Namespaces.Add(cn);
                sdi.Import(cn, ccu);

                CompilerParameters cplist = new CompilerParameters();
                //生成内存Dll  
                cplist.GenerateExecutable = false;
                cplist.GenerateInMemory = true;
                //设置引用  
                cplist.ReferencedAssemblies.Add("System.dll");
                cplist.ReferencedAssemblies.Add("System.Xml.dll");
                cplist.ReferencedAssemblies.Add("System.Web.Services.dll");
                cplist.ReferencedAssemblies.Add("System.Data.dll");

                //设置语言类型  
                CodeDomProvider cpd = CodeDomProvider.CreateProvider("CSharp");
                // 编译代理类  

                CompilerResults cr = cpd.CompileAssemblyFromDom(cplist, ccu);
                // All compiler errors are joined, one per line, into one exception, which the
                // catch turns into a false result.
                if (cr.Errors.HasErrors)
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    foreach (CompilerError err in cr.Errors)
                    {
                        sb.Append(err.ToString());
                        sb.Append(System.Environment.NewLine);
                    }
                    throw new Exception(sb.ToString());
                }

                // 生成代理实例，并调用方法  
                System.Reflection.Assembly assembly = cr.CompiledAssembly;
                // The type lookup ignores case and throws if the type is missing.
                Type t = assembly.GetType(sClassName, true, true);
                object obj = Activator.CreateInstance(t);
                ((WebClientProtocol)obj).Timeout =60*1000*2;
                System.Reflection.MethodInfo mi = t.GetMethod(sMethodName);

                // The as cast yields null for a non-string return value, so sResult can be null
                // while true is returned.
                sResult = mi.Invoke(obj, args) as string;

            }
            catch (Exception ex)
            {
                result = false;
                sResult = ex.ToString();
            }
            return result;
        }

        /// <summary>
        /// 获取类名
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private static string GetClassName(string url)
        {
            string[] parts = url.Split('/');
            // Example: .../Svc/Order.asmx?wsdl gives Order.asmx?wsdl, then Order.asmx, then Order
            // after cutting at the first dot. A segment without .asmx is kept whole.
            string[] pps = parts[parts.Length - 1].Split('?');

            if (pps[0].Contains(".asmx"))
            {
                pps[0] = pps[0].Substring(0, pps[0].IndexOf('.'));
            }
            return pps[0];
        }
    }
}
