/*
 * Exposes the WCS service operations as task-returning methods, each forwarding its arguments
 * unchanged to the channel that ClientBase builds from the configured endpoint. Nothing is parsed
 * here: callers receive the service's raw string or int reply. One instance shares one channel
 * across all calls.
 */
namespace RFIDReaderTC.ServiceReference1 {
    
    // The WCS service client in the style svcutil generates: the endpoint is the program's
    // config (system.serviceModel/client, contract ServiceReference1.IRGDWCSService).
    public partial class RGDWCSServiceClient : System.ServiceModel.ClientBase<RFIDReaderTC.ServiceReference1.IRGDWCSService>, RFIDReaderTC.ServiceReference1.IRGDWCSService {
        
        /// <summary>
        /// The endpoint is chosen by contract from configuration; ClientBase needs exactly one
        /// matching client endpoint, and none or several make this constructor throw.
        /// </summary>
        public RGDWCSServiceClient() {
        }
        
        /// <summary>
        /// The channel opens on first use; once it faults, this client cannot be reused and a new
        /// instance is needed.
        /// </summary>
        public System.Threading.Tasks.Task<string> getWhEquipStatusAsync(string xml) {
            return base.Channel.getWhEquipStatusAsync(xml);
        }
        
        public System.Threading.Tasks.Task<string> packTaskAsync(string xml) {
            return base.Channel.packTaskAsync(xml);
        }
        
        public System.Threading.Tasks.Task<string> startArrangeTaskAsync(string xml) {
            return base.Channel.startArrangeTaskAsync(xml);
        }
        
        public System.Threading.Tasks.Task<string> startInTaskAsync(string xml) {
            return base.Channel.startInTaskAsync(xml);
        }
        
        public System.Threading.Tasks.Task<string> startInventoryTaskAsync(string xml) {
            return base.Channel.startInventoryTaskAsync(xml);
        }
        
        public System.Threading.Tasks.Task<string> startBoxInvTaskAsync(string xml) {
            return base.Channel.startBoxInvTaskAsync(xml);
        }
        
        public System.Threading.Tasks.Task<string> startOutTaskAsync(string xml) {
            return base.Channel.startOutTaskAsync(xml);
        }
        
        public System.Threading.Tasks.Task<string> stopTaskAsync(string xml) {
            return base.Channel.stopTaskAsync(xml);
        }
        
        /// <summary>
        /// Unlike the task operations, which take an XML string, this takes only a station code.
        /// </summary>
        public System.Threading.Tasks.Task<string> RFIDReadyToReadAsync(string station_code) {
            return base.Channel.RFIDReadyToReadAsync(station_code);
        }
        
        public System.Threading.Tasks.Task<string> RFIDRequestWithReturnAsync(string RFIDRequest) {
            return base.Channel.RFIDRequestWithReturnAsync(RFIDRequest);
        }
        
        /// <summary>
        /// The reply is an int passed through as returned; its meaning is defined by the service,
        /// not here.
        /// </summary>
        public System.Threading.Tasks.Task<int> ReadyToHandleVisionAsync(string station_code) {
            return base.Channel.ReadyToHandleVisionAsync(station_code);
        }
        
        public System.Threading.Tasks.Task<string> VISIONRequestWithReturnAsync(string VISIONRequest) {
            return base.Channel.VISIONRequestWithReturnAsync(VISIONRequest);
        }
        
        /// <summary>
        /// Two arguments are sent as separate message parts, in this order.
        /// </summary>
        public System.Threading.Tasks.Task<int> Update_IO_VisionAsync(string device_code, int read_flag) {
            return base.Channel.Update_IO_VisionAsync(device_code, read_flag);
        }
    }
}
