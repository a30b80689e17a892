/*
 * Groups the numeric codes for result flags, directions, equipment kinds, task kinds and control
 * actions as nested enums.
 */
using System;

namespace GARVOZA.MdsAPI
{
    public class Enum
    {
        public enum RESULT_FLAG
        {
            Success = 1,
            Fail = 0
        }
        public enum IO_FLAG
        {
            In = 1,
            Out = 2
        }
        public enum EQUIP_TYPE
        {
            danxiang = 1,
            sanxiang = 2,
            huganqi = 3,
            caijizhongduan = 4,
            zhouzhuanxiang = 5,
            tongxinmokuai = 6
        }
        public enum TASK_TYPE
        {
            In = 0,
            Out = 1,
            Inventory = 2,
            Arrange = 3
        }
        /// <summary>
        /// HouseBase writes these values as digit strings via ToString("d"), so Down becomes "2"
        /// and Check becomes "5" in FCONTROLTASKTYPE.
        /// </summary>
        public enum CONTROL_TYPE
        {
            Up = 1,
            Down = 2,
            Move = 3,
            MoveStation = 4,
            Check = 5,
            PickUp = 6,
            Paste = 7
        }
    }
}
