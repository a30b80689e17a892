/*
 * Provides the common base for the API classes: empty input and output parameter shells with a
 * result flag and error text, pass-through XML serialization, a warehouse index lookup through
 * WarehouseService, and a static two-way conversion between a sequential location number and a
 * three-part code, which HouseBase's location classes apply whenever a location is assigned.
 */
using System;
using CommonClassLib;
using GARVOZA.Common;
using GARVOZA.DataService;

namespace GARVOZA.MdsAPI {
    public class Base
	{
        static int MAX_X = 12;
        static int MAX_Y = 7;
        public Base()
		{
		}

		public class InPara
		{
		    public InPara()
		    {

		    }
		}

		public class OutPara
		{
			string _result_flag;
			string _error_info; 
		    public OutPara()
		    {
		    }

			public string RESULT_FLAG
			{
				set{ _result_flag=value;}
				get{return _result_flag;}
			}
			public string ERROR_INFO
			{
				set{ _error_info=value;}
				get{return _error_info;}
			}
		}
        public T DeSerialize<T>(string xml)
        {
            return XmlSerialization.DeSerialize<T>(xml);
        }

        public string Serializer<T>(T t) 
        {
            return XmlSerialization.Serializer<T>(t);
        }

        /// <summary>
        /// 获取当前仓库ID
        /// </summary>
        /// <returns></returns>
        public static string GetWarehouseIndex()
        {
            WarehouseService ws = new WarehouseService();
            return ws.GetWarehouseIndex();
        }

        /// <summary>
        /// Splits the number into blocks of MAX_X*MAX_Y = 84, rounding up, then into rows of 7. For
        /// example, "0100" gives rank 2, remainder 16, layer 3 and col 2, so the result is
        /// "05-03-02", because the first field is 7 minus rank.
        /// </summary>
        public static string getWCS_LOC_NO(string WMS_LOC_NO)
        {
            if (WMS_LOC_NO == "")
                return "";
            int layer, col, rank;
            int intWMS_LOC_NO = int.Parse(WMS_LOC_NO);
            rank = intWMS_LOC_NO / (MAX_X * MAX_Y) + (intWMS_LOC_NO % (MAX_X * MAX_Y) > 0 ? 1 : 0);
            int tempInt = intWMS_LOC_NO - (rank-1) * MAX_X * MAX_Y;
            layer = tempInt / MAX_Y + (tempInt % MAX_Y > 0 ? 1 : 0);
            col = intWMS_LOC_NO - (rank-1) * MAX_X * MAX_Y - (layer-1) * MAX_Y;
            return (7-rank).ToString().PadLeft(2, '0') + "-" + layer.ToString().PadLeft(2, '0') + "-" + col.ToString().PadLeft(2, '0');
        }

        public static string getWMS_LOC_NO(string WCS_LOC_NO)
        {
            if (WCS_LOC_NO == "")
                return "";
            int layer, col;
            int rank = int.Parse(WCS_LOC_NO.Split('-')[0]);
            layer = int.Parse(WCS_LOC_NO.Split('-')[1]);
            col = int.Parse(WCS_LOC_NO.Split('-')[2]);
            // Reverses getWCS_LOC_NO: "05-03-02" gives (7-5-1)*84 + (3-1)*7 + 2 = 100, returned as
            // "0100". The input needs three numeric parts separated by dashes.
            return ((7-rank-1) * MAX_X * MAX_Y + (layer-1) * MAX_Y + (col)).ToString().PadLeft(4, '0');
        }
    }
}
