/*
 * Pairs a string status code with an integer ID and a free-text remark, in plain properties with
 * no checks.
 */
namespace GARVOZA.Model
{
    public class MIOControlStatus
    {
        private string _statusCode;
        /// <summary>
        /// Defaults to 0, and nothing enforces uniqueness.
        /// </summary>
        private int _statusID;
        private string _remark;
        public string StatusCode
        {
            get { return _statusCode; }
            set { _statusCode = value; }
        }
        
        public int StatusID
        {
            get { return _statusID; }
            set { _statusID = value; }
        }
        
        public string Remark
        {
            get { return _remark; }
            set { _remark = value; }
        }
    }
}
