/*
 * Keeps one process-wide static list of strings, shared by all callers without locking.
 */
using System.Collections.Generic;

namespace GARVOZA.Model
{
    public class CControl_Model
    {
        public static List<string> lastBatchFids = new List<string>();
    }
}
