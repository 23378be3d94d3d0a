// Stand-in for UNET's message layer (UnityEngine.Networking): NetworkWriter/NetworkReader really
// serialize to and from a byte buffer; MessageBase serializes its public fields by reflection when a
// message does not override Serialize/Deserialize; NetworkMessage, MsgType, NetworkMessageDelegate.
// Written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    /// <summary>The engine's own message ids; a game's ids start above Highest.</summary>
    public class MsgType
    {
        public const short Connect = 32;
        public const short Disconnect = 33;
        public const short Highest = 47;
    }

    /// <summary>
    /// Only these few public Write overloads exist here; UNET's NetworkWriter also writes ints,
    /// strings, bytes and many other types directly.
    /// </summary>
    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;

        public NetworkWriter() { writer = new BinaryWriter(stream, Encoding.UTF8); }

        internal byte[] ToArray() { writer.Flush(); return stream.ToArray(); }

        public void Write(float value) { writer.Write(value); }
        public void Write(bool value) { writer.Write(value); }
        public void Write(Vector2 value) { writer.Write(value.x); writer.Write(value.y); }
        public void Write(Vector3 value) { writer.Write(value.x); writer.Write(value.y); writer.Write(value.z); }

        /// <summary>Seven bits a byte, low bits first; the high bit says another byte follows.</summary>
        public void WritePackedUInt32(uint value)
        {
            // This stub packs seven bits per byte, so its bytes differ from UNET, which writes
            // values up to 240 in a single byte and marks larger ones with a leading byte above
            // 240.
            while (value >= 0x80) { writer.Write((byte)(value | 0x80)); value >>= 7; }
            writer.Write((byte)value);
        }

        /// <summary>One field of a message written by reflection: primitives, strings, vectors, arrays and lists of them.</summary>
        internal void WriteValue(Type type, object value)
        {
            // Types not listed here throw NotSupportedException, whereas UNET's generated message
            // code also handles fields such as NetworkInstanceId and GameObject references.
            if (type == typeof(int)) writer.Write((int)value);
            else if (type == typeof(uint)) writer.Write((uint)value);
            else if (type == typeof(short)) writer.Write((short)value);
            else if (type == typeof(ushort)) writer.Write((ushort)value);
            else if (type == typeof(long)) writer.Write((long)value);
            else if (type == typeof(ulong)) writer.Write((ulong)value);
            else if (type == typeof(byte)) writer.Write((byte)value);
            else if (type == typeof(float)) writer.Write((float)value);
            else if (type == typeof(double)) writer.Write((double)value);
            else if (type == typeof(bool)) writer.Write((bool)value);
            else if (type == typeof(Vector2)) Write((Vector2)value);
            else if (type == typeof(Vector3)) Write((Vector3)value);
            else if (type.IsEnum) WriteValue(Enum.GetUnderlyingType(type), Convert.ChangeType(value, Enum.GetUnderlyingType(type)));
            else if (type == typeof(string))
            {
                writer.Write(value != null);
                if (value != null) writer.Write((string)value);
            }
            else if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                IList list = (IList)value;
                Type item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                WritePackedUInt32(list == null ? 0u : (uint)list.Count + 1);
                if (list != null) foreach (object o in list) WriteValue(item, o);
            }
            else throw new NotSupportedException("NetworkWriter cannot write a field of type " + type);
        }
    }

    public class NetworkReader
    {
        readonly BinaryReader reader;

        /// <summary>
        /// The constructor is internal here, while UNET's NetworkReader has public constructors
        /// that game code can call.
        /// </summary>
        internal NetworkReader(byte[] buffer) { reader = new BinaryReader(new MemoryStream(buffer), Encoding.UTF8); }

        public float ReadSingle() { return reader.ReadSingle(); }
        public bool ReadBoolean() { return reader.ReadBoolean(); }
        public Vector2 ReadVector2() { return new Vector2(reader.ReadSingle(), reader.ReadSingle()); }
        public Vector3 ReadVector3() { return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()); }

        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; shift < 35; shift += 7)
            {
                byte b = reader.ReadByte();
                value |= (uint)(b & 0x7F) << shift;
                if (b < 0x80) return value;
            }
            throw new InvalidDataException("Bad packed uint");
        }

        internal object ReadValue(Type type)
        {
            if (type == typeof(int)) return reader.ReadInt32();
            if (type == typeof(uint)) return reader.ReadUInt32();
            if (type == typeof(short)) return reader.ReadInt16();
            if (type == typeof(ushort)) return reader.ReadUInt16();
            if (type == typeof(long)) return reader.ReadInt64();
            if (type == typeof(ulong)) return reader.ReadUInt64();
            if (type == typeof(byte)) return reader.ReadByte();
            if (type == typeof(float)) return reader.ReadSingle();
            if (type == typeof(double)) return reader.ReadDouble();
            if (type == typeof(bool)) return reader.ReadBoolean();
            if (type == typeof(Vector2)) return ReadVector2();
            if (type == typeof(Vector3)) return ReadVector3();
            if (type.IsEnum) return Enum.ToObject(type, ReadValue(Enum.GetUnderlyingType(type)));
            if (type == typeof(string)) return reader.ReadBoolean() ? reader.ReadString() : null;
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                uint count = ReadPackedUInt32();
                if (count == 0) return null;
                Type item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList list = type.IsArray ? Array.CreateInstance(item, (int)count - 1) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < count - 1; i++)
                {
                    object o = ReadValue(item);
                    if (type.IsArray) list[i] = o; else list.Add(o);
                }
                return list;
            }
            throw new NotSupportedException("NetworkReader cannot read a field of type " + type);
        }
    }

    public abstract class MessageBase
    {
        IEnumerable<FieldInfo> Fields()
        {
            return GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).OrderBy(f => f.MetadataToken);
        }

        /// <summary>Unless overridden: the public fields, in declaration order.</summary>
        public virtual void Serialize(NetworkWriter writer)
        {
            foreach (FieldInfo f in Fields()) writer.WriteValue(f.FieldType, f.GetValue(this));
        }

        public virtual void Deserialize(NetworkReader reader)
        {
            foreach (FieldInfo f in Fields()) f.SetValue(this, reader.ReadValue(f.FieldType));
        }
    }

    /// <summary>A received message: its id, the connection it came in on, and its bytes.</summary>
    public class NetworkMessage
    {
        /// <summary>
        /// UNET's NetworkMessage also carries a channelId field, which this stub lacks.
        /// </summary>
        public short msgType;
        public NetworkConnection conn;
        internal NetworkReader reader;

        public T ReadMessage<T>() where T : MessageBase, new()
        {
            T message = new T();
            message.Deserialize(reader);
            return message;
        }
    }
}
