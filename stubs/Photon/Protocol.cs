// Replacement for the Photon client library: the serialization of Photon's parameter values
// (null, bool, byte, short, int, long, float, double, string, arrays of those, object[],
// Dictionary<byte, object>, Hashtable and the custom types registered) and the framing of
// messages on the stream.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ExitGames.Client.Photon
{
    public static class Protocol
    {
        const byte Null = 0, Bool = 1, Byte = 2, Short = 3, Int = 4, Long = 5, Float = 6, Double = 7, String = 8,
            ByteArray = 9, IntArray = 10, StringArray = 11, ObjectArray = 12, ByteDictionary = 13, Table = 14, Custom = 15;

        static readonly Dictionary<Type, byte> s_customCodes = new Dictionary<Type, byte>();
        static readonly Dictionary<byte, SerializeMethod> s_serializers = new Dictionary<byte, SerializeMethod>();
        static readonly Dictionary<byte, DeserializeMethod> s_deserializers = new Dictionary<byte, DeserializeMethod>();

        /// <summary>PhotonPeer.RegisterType: false if the type or its code is registered already.</summary>
        internal static bool RegisterType(Type type, byte code, SerializeMethod serialize, DeserializeMethod deserialize)
        {
            lock (s_customCodes)
            {
                if (s_customCodes.ContainsKey(type) || s_serializers.ContainsKey(code))
                    return false;
                s_customCodes[type] = code;
                s_serializers[code] = serialize;
                s_deserializers[code] = deserialize;
                return true;
            }
        }

        /// <summary>
        /// The bytes use this stub's own type codes and BinaryWriter's little-endian layout, so
        /// they do not match Photon's binary protocol and cannot be exchanged with a real Photon
        /// server.
        /// </summary>
        public static byte[] Serialize(object value)
        {
            MemoryStream ms = new MemoryStream();
            using (BinaryWriter w = new BinaryWriter(ms, Encoding.UTF8, true))
                Write(w, value);
            return ms.ToArray();
        }

        public static object Deserialize(byte[] data)
        {
            using (BinaryReader r = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
                return Read(r);
        }

        static void Write(BinaryWriter w, object v)
        {
            if (v == null) { w.Write(Null); return; }
            if (v is bool) { w.Write(Bool); w.Write((bool)v); return; }
            if (v is byte) { w.Write(Byte); w.Write((byte)v); return; }
            if (v is short) { w.Write(Short); w.Write((short)v); return; }
            if (v is int) { w.Write(Int); w.Write((int)v); return; }
            if (v is long) { w.Write(Long); w.Write((long)v); return; }
            if (v is float) { w.Write(Float); w.Write((float)v); return; }
            if (v is double) { w.Write(Double); w.Write((double)v); return; }
            if (v is string) { w.Write(String); w.Write((string)v); return; }
            if (v is byte[]) { byte[] b = (byte[])v; w.Write(ByteArray); w.Write(b.Length); w.Write(b); return; }
            // Typed arrays are limited here to byte[], int[] and string[]; other arrays Photon can
            // send, such as float[], fall through to the custom-type lookup and throw unless
            // registered.
            if (v is int[]) { int[] a = (int[])v; w.Write(IntArray); w.Write(a.Length); foreach (int i in a) w.Write(i); return; }
            if (v is string[]) { string[] a = (string[])v; w.Write(StringArray); w.Write(a.Length); foreach (string s in a) w.Write(s ?? ""); return; }
            if (v is object[]) { object[] a = (object[])v; w.Write(ObjectArray); w.Write(a.Length); foreach (object o in a) Write(w, o); return; }
            if (v is Dictionary<byte, object>)
            {
                Dictionary<byte, object> d = (Dictionary<byte, object>)v;
                w.Write(ByteDictionary); w.Write(d.Count);
                foreach (KeyValuePair<byte, object> kv in d) { w.Write(kv.Key); Write(w, kv.Value); }
                return;
            }
            if (v is Hashtable)
            {
                Hashtable h = (Hashtable)v;
                w.Write(Table); w.Write(h.Count);
                foreach (DictionaryEntry e in h) { Write(w, e.Key); Write(w, e.Value); }
                return;
            }
            byte code;
            lock (s_customCodes)
            {
                if (s_customCodes.TryGetValue(v.GetType(), out code))
                {
                    byte[] b = s_serializers[code](v);
                    w.Write(Custom); w.Write(code); w.Write(b.Length); w.Write(b);
                    return;
                }
            }
            throw new ArgumentException("Photon cannot serialize a value of type " + v.GetType());
        }

        static object Read(BinaryReader r)
        {
            byte t = r.ReadByte();
            switch (t)
            {
                case Null: return null;
                case Bool: return r.ReadBoolean();
                case Byte: return r.ReadByte();
                case Short: return r.ReadInt16();
                case Int: return r.ReadInt32();
                case Long: return r.ReadInt64();
                case Float: return r.ReadSingle();
                case Double: return r.ReadDouble();
                case String: return r.ReadString();
                case ByteArray: return r.ReadBytes(r.ReadInt32());
                case IntArray:
                    {
                        int[] a = new int[r.ReadInt32()];
                        for (int i = 0; i < a.Length; i++) a[i] = r.ReadInt32();
                        return a;
                    }
                case StringArray:
                    {
                        string[] a = new string[r.ReadInt32()];
                        for (int i = 0; i < a.Length; i++) a[i] = r.ReadString();
                        return a;
                    }
                case ObjectArray:
                    {
                        object[] a = new object[r.ReadInt32()];
                        for (int i = 0; i < a.Length; i++) a[i] = Read(r);
                        return a;
                    }
                case ByteDictionary:
                    {
                        int n = r.ReadInt32();
                        Dictionary<byte, object> d = new Dictionary<byte, object>();
                        for (int i = 0; i < n; i++) { byte k = r.ReadByte(); d[k] = Read(r); }
                        return d;
                    }
                case Table:
                    {
                        int n = r.ReadInt32();
                        Hashtable h = new Hashtable();
                        for (int i = 0; i < n; i++) { object k = Read(r); h[k] = Read(r); }
                        return h;
                    }
                case Custom:
                    {
                        byte code = r.ReadByte();
                        byte[] b = r.ReadBytes(r.ReadInt32());
                        lock (s_customCodes)
                            return s_deserializers[code](b);
                    }
            }
            throw new InvalidDataException("Unknown Photon type code " + t);
        }

        // ---- framing: [int32 length][byte kind][body] ----

        internal const byte KindInit = 1, KindRequest = 2, KindResponse = 3, KindEvent = 4;

        internal static void WriteFrame(Stream s, byte kind, object body)
        {
            byte[] data = Serialize(body);
            byte[] frame = new byte[5 + data.Length];
            BitConverter.GetBytes(data.Length + 1).CopyTo(frame, 0);
            frame[4] = kind;
            data.CopyTo(frame, 5);
            lock (s) s.Write(frame, 0, frame.Length);
        }

        /// <summary>
        /// Reads one frame; false at the end of the stream, or at what is no frame (such as the
        /// HTTP request of a ping), which ends the connection.
        /// </summary>
        internal static bool ReadFrame(Stream s, out byte kind, out object body)
        {
            kind = 0;
            body = null;
            byte[] head = ReadExactly(s, 4);
            if (head == null) return false;
            int length = BitConverter.ToInt32(head, 0);
            if (length < 1 || length > 1 << 24) return false;
            byte[] data = ReadExactly(s, length);
            if (data == null) return false;
            kind = data[0];
            byte[] rest = new byte[data.Length - 1];
            Array.Copy(data, 1, rest, 0, rest.Length);
            body = Deserialize(rest);
            return true;
        }

        static byte[] ReadExactly(Stream s, int count)
        {
            byte[] b = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = s.Read(b, read, count - read);
                if (n <= 0) return null;
                read += n;
            }
            return b;
        }

        internal static object[] Pack(OperationRequest r) { return new object[] { r.OperationCode, r.Parameters }; }
        internal static OperationRequest UnpackRequest(object body)
        {
            object[] a = (object[])body;
            return new OperationRequest { OperationCode = (byte)a[0], Parameters = (Dictionary<byte, object>)a[1] };
        }
        internal static object[] Pack(OperationResponse r) { return new object[] { r.OperationCode, r.ReturnCode, r.DebugMessage, r.Parameters }; }
        internal static OperationResponse UnpackResponse(object body)
        {
            object[] a = (object[])body;
            return new OperationResponse { OperationCode = (byte)a[0], ReturnCode = (short)a[1], DebugMessage = (string)a[2], Parameters = (Dictionary<byte, object>)a[3] };
        }
        internal static object[] Pack(EventData e) { return new object[] { e.Code, e.Parameters }; }
        internal static EventData UnpackEvent(object body)
        {
            object[] a = (object[])body;
            return new EventData { Code = (byte)a[0], Parameters = (Dictionary<byte, object>)a[1] };
        }
    }
}
