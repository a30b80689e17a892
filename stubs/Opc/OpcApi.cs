// Stand-in for the OPC DA .NET API (namespaces Opc, Opc.Da, OpcCom) that GARVOZA.OPCClient
// calls: server discovery, connection, subscriptions with synchronous reads and writes and the
// DataChanged event. Only the members GARVOZA.OPCClient uses; the server behind it is the in-memory S7 PLC in
// S7Plc.cs, listed by discovery on this machine under the ProgID OPC.SimaticNET.
using System;
using System.Collections.Generic;
using System.Net;

namespace Opc
{
    /// <summary>An OPC specification a server implements.</summary>
    public class Specification
    {
        public static readonly Specification COM_DA_20 = new Specification();
    }

    /// <summary>Lists the OPC servers installed on a host.</summary>
    public interface IDiscovery
    {
        Server[] GetAvailableServers(Specification specification, string host, object connectData);
    }

    /// <summary>A server found by discovery; Connect must be called before it is used.</summary>
    public class Server
    {
        private string _name;
        protected bool _connected;
        public Server(string name) { _name = name; }
        public string Name { get { return _name; } }
        public bool IsConnected { get { return _connected; } }
        public void Connect() { _connected = true; }
        public virtual void Disconnect() { _connected = false; }
    }

    /// <summary>The outcome for one item of a write or a removal.</summary>
    public class IdentifiedResult
    {
    }
}

namespace Opc.Da
{
    /// <summary>OPC quality codes: 0x00 bad, 0xC0 good.</summary>
    public enum Quality { Bad = 0x00, Good = 0xC0 }

    public delegate void DataChangedEventHandler(object subscriptionHandle, object requestHandle, ItemValueResult[] values);

    public class Item
    {
        public object ClientHandle;
        public string ItemPath;
        public string ItemName;
    }

    public class ItemResult : Item
    {
    }

    public class ItemValue
    {
        public string ItemName;
        public object ClientHandle;
        public object Value;
        public ItemValue(Item item)
        {
            ItemName = item.ItemName;
            ClientHandle = item.ClientHandle;
        }
    }

    public class ItemValueResult : ItemValue
    {
        public Quality Quality;
        public ItemValueResult(Item item) : base(item) { }
    }

    public class SubscriptionState
    {
        public string Name;
        public object ServerHandle;
        public object ClientHandle;
        public bool Active;
        public int UpdateRate;
        public float Deadband;
        public string Locale;
    }

    /// <summary>An OPC DA server on the simulated PLC; disconnecting releases the subscriptions it made.</summary>
    public class Server : Opc.Server
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();
        public Server(string name) : base(name) { }

        public Subscription CreateSubscription(SubscriptionState state)
        {
            if (!_connected) throw new InvalidOperationException("Server " + Name + " is not connected.");
            var subscription = new Subscription(state);
            _subscriptions.Add(subscription);
            return subscription;
        }

        public override void Disconnect()
        {
            foreach (Subscription subscription in _subscriptions) subscription.Dispose();
            _subscriptions.Clear();
            base.Disconnect();
        }
    }

    /// <summary>
    /// A group of items. While it is active, a write to the PLC that changes bytes covered by its
    /// items raises DataChanged with those items' new values, on the writing thread.
    /// </summary>
    public class Subscription : IDisposable
    {
        private readonly SubscriptionState _state;
        private readonly List<Item> _items = new List<Item>();
        public event DataChangedEventHandler DataChanged;

        internal Subscription(SubscriptionState state)
        {
            _state = state;
            OpcCom.S7Plc.Changed += OnPlcChanged;
        }

        public Item[] Items
        {
            get { lock (_items) return _items.ToArray(); }
        }

        public ItemResult[] AddItems(Item[] items)
        {
            var results = new ItemResult[items.Length];
            lock (_items)
                for (int i = 0; i < items.Length; i++)
                {
                    var added = new ItemResult { ClientHandle = items[i].ClientHandle, ItemPath = items[i].ItemPath, ItemName = items[i].ItemName };
                    _items.Add(added);
                    results[i] = added;
                }
            return results;
        }

        public IdentifiedResult[] RemoveItems(Item[] items)
        {
            var results = new IdentifiedResult[items.Length];
            lock (_items)
                for (int i = 0; i < items.Length; i++)
                {
                    _items.Remove(items[i]);
                    results[i] = new IdentifiedResult();
                }
            return results;
        }

        public ItemValueResult[] Read(Item[] items)
        {
            var results = new ItemValueResult[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                results[i] = new ItemValueResult(items[i]);
                results[i].Value = OpcCom.S7Plc.Read(items[i].ItemName);
                results[i].Quality = results[i].Value == null ? Quality.Bad : Quality.Good;
            }
            return results;
        }

        public IdentifiedResult[] Write(ItemValue[] values)
        {
            var names = new string[values.Length];
            var data = new object[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                names[i] = values[i].ItemName;
                data[i] = values[i].Value;
            }
            OpcCom.S7Plc.Write(names, data);
            var results = new IdentifiedResult[values.Length];
            for (int i = 0; i < values.Length; i++) results[i] = new IdentifiedResult();
            return results;
        }

        private void OnPlcChanged(List<int[]> ranges)
        {
            DataChangedEventHandler handler = DataChanged;
            if (!_state.Active || handler == null) return;
            var changed = new List<Item>();
            foreach (Item item in Items)
                if (OpcCom.S7Plc.Covers(item.ItemName, ranges)) changed.Add(item);
            if (changed.Count > 0) handler(_state.ClientHandle, null, Read(changed.ToArray()));
        }

        public void Dispose()
        {
            OpcCom.S7Plc.Changed -= OnPlcChanged;
        }
    }
}

namespace OpcCom
{
    /// <summary>Discovery through COM: lists the OPC DA 2.0 server of this machine.</summary>
    public class ServerEnumerator : Opc.IDiscovery
    {
        public const string ProgID = "OPC.SimaticNET";

        public Opc.Server[] GetAvailableServers(Opc.Specification specification, string host, object connectData)
        {
            if (!IsThisMachine(host))
                throw new InvalidOperationException("The RPC server is unavailable on host " + host + ".");
            if (specification != Opc.Specification.COM_DA_20) return new Opc.Server[0];
            return new Opc.Server[] { new Opc.Da.Server(ProgID) };
        }

        private static bool IsThisMachine(string host)
        {
            if (String.IsNullOrEmpty(host) || String.Compare(host, "localhost", true) == 0
                || String.Compare(host, Environment.MachineName, true) == 0) return true;
            IPAddress address;
            return IPAddress.TryParse(host, out address) && IPAddress.IsLoopback(address);
        }
    }
}
