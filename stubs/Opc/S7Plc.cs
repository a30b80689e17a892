// Stand-in for the S7 PLC behind the site's OPC DA server: its DB blocks are bytes in memory,
// addressed by item names "S7:[S7 connection_1]DBn,byteX", "…DBn,intX" (16-bit INT, big-endian as
// S7 stores it), "…DBn,DWORDX" (32-bit) and "…DBn,byteX,len" (an array of len bytes).
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace OpcCom
{
    public static class S7Plc
    {
        /// <summary>The S7 connection through which the OPC server reaches the PLC.</summary>
        public const string Connection = "S7 connection_1";
        private const int DbSize = 65536;
        /// <summary>False while the PLC is unreachable: reads give Bad quality, writes are not stored.</summary>
        public static bool Connected = true;
        /// <summary>Raised after a write with the changed ranges {db, first byte, byte after the last}.</summary>
        internal static event Action<List<int[]>> Changed;
        private static readonly Dictionary<int, byte[]> _blocks = new Dictionary<int, byte[]>();
        private static readonly Regex Address = new Regex(
            @"^S7:\[(?<conn>[^\]]*)\]DB(?<db>\d{1,5}),(?:byte(?<at>\d{1,5})(?:,(?<len>\d{1,5}))?|(?<type>int|dword)(?<at>\d{1,5}))$",
            RegexOptions.IgnoreCase);

        private class Span { public int Db, At, Len; public string Type; }

        /// <summary>The bytes an item name addresses, or null for a name the PLC does not have.</summary>
        private static Span Parse(string itemName)
        {
            Match m = Address.Match(itemName ?? "");
            if (!m.Success || m.Groups["conn"].Value != Connection) return null;
            var s = new Span { Db = int.Parse(m.Groups["db"].Value), At = int.Parse(m.Groups["at"].Value) };
            s.Type = m.Groups["type"].Success ? m.Groups["type"].Value.ToLower() : m.Groups["len"].Success ? "array" : "byte";
            s.Len = s.Type == "int" ? 2 : s.Type == "dword" ? 4 : s.Type == "array" ? int.Parse(m.Groups["len"].Value) : 1;
            if (s.Db < 1 || s.Len < 1 || s.At + s.Len > DbSize) return null;
            return s;
        }

        private static byte[] Block(int db)
        {
            byte[] block;
            if (!_blocks.TryGetValue(db, out block)) _blocks[db] = block = new byte[DbSize];
            return block;
        }

        /// <summary>The item's typed value (byte, short, uint or byte[]), or null when it cannot be read.</summary>
        public static object Read(string itemName)
        {
            Span s = Parse(itemName);
            if (s == null || !Connected) return null;
            lock (_blocks)
            {
                byte[] b = Block(s.Db);
                switch (s.Type)
                {
                    case "byte": return b[s.At];
                    case "int": return (short)(b[s.At] << 8 | b[s.At + 1]);
                    case "dword": return (uint)(b[s.At] << 24 | b[s.At + 1] << 16 | b[s.At + 2] << 8 | b[s.At + 3]);
                    default:
                        var a = new byte[s.Len];
                        Array.Copy(b, s.At, a, 0, s.Len);
                        return a;
                }
            }
        }

        private static byte[] Encode(Span s, object value)
        {
            if (value is StringBuilder) value = value.ToString();
            switch (s.Type)
            {
                case "byte": return new[] { Convert.ToByte(value) };
                case "int": short i = Convert.ToInt16(value); return new[] { (byte)(i >> 8), (byte)i };
                case "dword": uint d = Convert.ToUInt32(value); return new[] { (byte)(d >> 24), (byte)(d >> 16), (byte)(d >> 8), (byte)d };
                default:
                    var a = (Array)value;
                    if (a.Length != s.Len) throw new ArgumentException("array length");
                    var bytes = new byte[s.Len];
                    for (int k = 0; k < s.Len; k++) bytes[k] = Convert.ToByte(a.GetValue(k));
                    return bytes;
            }
        }

        /// <summary>
        /// Stores each value at its item's bytes; an item that is unknown, or a value that does not
        /// fit its type, is not stored. Then reports the bytes that changed.
        /// </summary>
        public static void Write(string[] itemNames, object[] values)
        {
            var changed = new List<int[]>();
            lock (_blocks)
                for (int i = 0; i < itemNames.Length; i++)
                {
                    Span s = Parse(itemNames[i]);
                    if (s == null || !Connected) continue;
                    byte[] bytes;
                    try { bytes = Encode(s, values[i]); }
                    catch (Exception) { continue; }
                    byte[] b = Block(s.Db);
                    for (int k = 0; k < s.Len; k++)
                        if (b[s.At + k] != bytes[k])
                        {
                            Array.Copy(bytes, 0, b, s.At, s.Len);
                            changed.Add(new[] { s.Db, s.At, s.At + s.Len });
                            break;
                        }
                }
            Action<List<int[]>> handler = Changed;
            if (changed.Count > 0 && handler != null) handler(changed);
        }

        /// <summary>Whether the item's bytes overlap one of the ranges.</summary>
        internal static bool Covers(string itemName, List<int[]> ranges)
        {
            Span s = Parse(itemName);
            return s != null && ranges.Exists(r => r[0] == s.Db && r[1] < s.At + s.Len && s.At < r[2]);
        }
    }
}
