/*
 * Describes one error entry as a serializable record of three integer indexes, a name, a level and
 * a management status, with pass-through properties and no validation.
 */
using System;

namespace GARVOZA.Model
{
    /// <summary>
    /// Marks the type so .NET serializers that honour this attribute copy all six private fields.
    /// </summary>
    [Serializable]
    public class MError
    {
        private int _ErrorIndex;
        private int _DeviceKindIndex;
        private int _DeviceErrorIndex;
        private string _ErrorName;
        /// <summary>
        /// The level and the status below are bare ints with no range check, and both default to 0.
        /// </summary>
        private int _ErrorLevel;
        private int _ManageStatus;

        public int ErrorIndex
        {
            get { return _ErrorIndex; }
            set { _ErrorIndex = value; }
        }

        public int DeviceKindIndex
        {
            get { return _DeviceKindIndex; }
            set { _DeviceKindIndex = value; }
        }


        public int DeviceErrorIndex
        {
            get { return _DeviceErrorIndex; }
            set { _DeviceErrorIndex = value; }
        }


        
        public string ErrorName
        {
            get { return _ErrorName; }
            set { _ErrorName = value; }
        }


        public int ErrorLevel
        {
            get { return _ErrorLevel; }
            set { _ErrorLevel = value; }
        }


        public int ManageStatus
        {
            get { return _ManageStatus; }
            set { _ManageStatus = value; }
        }
    }
}
