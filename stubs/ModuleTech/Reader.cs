// Stand-in for the ModuleTech RFID reader SDK and the reader it drives (no registry serves it, and
// this machine has no reader). Only the members the RFID station calls. The stand-in reader sees
// no tags and its sensor input 1 stays high (nothing in front of it) until TagsInField and
// GpiInput are set; while reading it reports the tags in the field every 100 ms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ModuleTech
{
    public enum Region { NA }

    public enum TagProtocol { GEN2 }

    public struct AntPower
    {
        public byte AntId;
        public ushort ReadPower;
        public ushort WritePower;
    }

    public class SimpleReadPlan
    {
        public TagProtocol Protocol;
        public int[] Antennas;

        public SimpleReadPlan(TagProtocol protocol, int[] antennas)
        {
            Protocol = protocol;
            Antennas = antennas;
        }
    }

    public class BackReadOption
    {
        public bool IsFastRead;
        public int FastReadDutyRation;
        public FastReadTagMetaData FRTMetadata;

        public class FastReadTagMetaData
        {
            public bool IsAntennaID, IsReadCnt, IsRSSI, IsTimestamp, IsFrequency, IsEmdData, IsRFU;
        }
    }

    public class TagReadData
    {
        public string EPCString;
        public int ReadCount;
    }

    public class Reader
    {
        /// <summary>EPCs the antennas of the reader at an address see (none until set).</summary>
        public static Dictionary<string, string[]> TagsInField = new Dictionary<string, string[]>();
        /// <summary>Sensor input 1 of the reader at an address; high (true) unless set.</summary>
        public static Dictionary<string, bool> GpiInput = new Dictionary<string, bool>();

        public string Address;
        public event EventHandler<TagsReadEventArgs> TagsRead;
        public event EventHandler<ReadExceptionEventArgs> ReadException;
        private readonly Dictionary<string, object> param = new Dictionary<string, object>();
        private Timer reading;

        public static Reader Create(string address, Region region, int antennaCount)
        {
            if (string.IsNullOrEmpty(address)) throw new ArgumentException("reader address is empty");
            Reader r = new Reader { Address = address };
            r.param["RfPowerMax"] = (ushort)3300;
            r.param["AntennaCount"] = antennaCount;
            return r;
        }

        public object ParamGet(string name)
        {
            return param[name];
        }

        public void ParamSet(string name, object value)
        {
            param[name] = value;
        }

        public bool GPIGet(int port)
        {
            bool high;
            return port != 1 || !GpiInput.TryGetValue(Address, out high) || high;
        }

        public void StartReading()
        {
            if (reading == null) reading = new Timer(_ => ReportField(), null, 0, 100);
        }

        public void StopReading()
        {
            if (reading != null) { reading.Dispose(); reading = null; }
        }

        public void Disconnect()
        {
            StopReading();
        }

        private void ReportField()
        {
            string[] epcs;
            if (TagsInField.TryGetValue(Address, out epcs) && epcs.Length > 0 && TagsRead != null)
                TagsRead(this, new TagsReadEventArgs { Tags = epcs.Select(e => new TagReadData { EPCString = e, ReadCount = 1 }).ToArray() });
        }

        public class TagsReadEventArgs : EventArgs
        {
            public TagReadData[] Tags;
        }

        public class ReadExceptionEventArgs : EventArgs
        {
            public Exception ReaderException;
        }
    }
}

namespace ModuleTech.Gen2
{
    public enum Session { S0, S1 }
}
