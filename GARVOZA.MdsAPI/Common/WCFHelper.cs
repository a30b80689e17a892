/*
 * Builds WCF client channel proxies from an endpoint URL and a binding name. Create gets a
 * preconfigured binding from CreateBinding by case-insensitive name, pairs it with the address in
 * a ChannelFactory and returns the channel. Any failure on the way is shown to the user in a
 * message box and yields default(T) instead of an exception.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Windows.Forms;
namespace GARVOZA.MdsAPI.Common
{
    public class WCFHelper
    {
        /// <summary>
        /// Passes "WSHttpBinding", which CreateBinding maps to its unsecured BasicHttpBinding
        /// branch.
        /// </summary>
        public static T Create<T>(string url)
        {
            return Create<T>(url, "WSHttpBinding");
        }

        public static T Create<T>(string url, string bindingName)
        {
            if (string.IsNullOrEmpty(url))
                MessageBox.Show("连接服务失败！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);

            try
            {
                EndpointAddress endpoint = new EndpointAddress(url);
                System.ServiceModel.Channels.Binding binding = CreateBinding(bindingName);

                ChannelFactory<T> channelFactory = new ChannelFactory<T>(
                    binding, endpoint);
                return channelFactory.CreateChannel();
            }
            catch (Exception err)
            {

                MessageBox.Show("连接服务失败！\n" + err.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // For interface types default(T) is null, so callers must check the result before
                // use.
                return default(T);
            }
            

            
        }

        /// <summary>
        /// Names match case-insensitively through ToLower. A null name throws
        /// NullReferenceException, and an unrecognized name returns null.
        /// </summary>
        public static System.ServiceModel.Channels.Binding CreateBinding(string binding)
        {
            System.ServiceModel.Channels.Binding bindingObj = null;
            if (binding.ToLower() == "basichttpbinding")
            {
                BasicHttpBinding ht = new BasicHttpBinding();
                // 65535000 bytes, far above the framework default of 65536, so larger replies are
                // accepted.
                ht.MaxReceivedMessageSize = 65535000;
                // new TimeSpan(0, 5, 1) is 5 minutes and 1 second.
                ht.SendTimeout = new TimeSpan(0, 5, 1);
                ht.ReceiveTimeout = new TimeSpan(0, 5, 1);
               
                bindingObj = ht;
            }
            else if (binding.ToLower() == "netnamedpipebinding")
            {
                NetNamedPipeBinding nnp = new NetNamedPipeBinding();
                bindingObj = nnp;
            }
            else if (binding.ToLower() == "nettcpbinding")
            {
                NetTcpBinding nt = new NetTcpBinding();
                nt.MaxReceivedMessageSize = 65535000;
                nt.Security.Mode = SecurityMode.None;
                bindingObj = nt;
            }
            else if (binding.ToLower() == "wsdualhttpbinding")
            {
                WSDualHttpBinding wh = new WSDualHttpBinding();
                wh.MaxReceivedMessageSize = 65535000;
              
                bindingObj = wh;
            }
            else if (binding.ToLower() == "wsfederationhttpbinding")
            {
                WSFederationHttpBinding wf = new WSFederationHttpBinding();
                wf.MaxReceivedMessageSize = 65535000;

                bindingObj = wf;
            }
            else if (binding.ToLower() == "wshttpbinding")
            {
                // Returns a BasicHttpBinding with security mode None, set up like the
                // basichttpbinding case, rather than a WSHttpBinding.
                BasicHttpBinding ws = new BasicHttpBinding(BasicHttpSecurityMode.None);
                ws.MaxReceivedMessageSize = 65535000;
                ws.SendTimeout = new TimeSpan(0, 5, 1);
                ws.ReceiveTimeout = new TimeSpan(0, 5, 1);
                bindingObj = ws;
            }
            return bindingObj;
        }
    }
}
