using System;
using System.Buffers.Binary;
using System.Text;
using UnityEngine;

namespace DaldeRio.Networking
{
    /// <summary>
    /// Writes values in sequence into a growing byte buffer, in the layout NetworkReader reads:
    /// little-endian numbers; a string as its int32 UTF-8 length, one filler byte, then the
    /// bytes; a Vector3 as three floats; an array as an int32 count, then a type tag and the
    /// value for each element.
    /// </summary>
    public class NetworkWriter
    {
        /// <summary>NetworkReader.ReadArray reads counts of 1 to 256 only.</summary>
        public const int MaxArrayLength = 256;

        byte[] buffer;
        int position;

        public NetworkWriter(int capacity)
        {
            buffer = new byte[Math.Max(capacity, 16)];
        }

        /// <summary>Starts over, keeping the buffer, so the writer can be reused for a new message.</summary>
        public void Reset()
        {
            position = 0;
        }

        /// <summary>A copy of the bytes written since the last Reset.</summary>
        public byte[] ToArray()
        {
            byte[] result = new byte[position];
            Buffer.BlockCopy(buffer, 0, result, 0, position);
            return result;
        }

        public void Write(byte value)
        {
            Reserve(1)[0] = value;
        }

        public void Write(int value)
        {
            BinaryPrimitives.WriteInt32LittleEndian(Reserve(4), value);
        }

        public void Write(float value)
        {
            BinaryPrimitives.WriteSingleLittleEndian(Reserve(4), value);
        }

        /// <summary>A null string is written as an empty one.</summary>
        public void Write(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            Write(bytes.Length);
            Write((byte)0);
            bytes.CopyTo(Reserve(bytes.Length));
        }

        public void Write(Vector3 value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
        }

        /// <summary>
        /// Elements may be string, float, int, long, byte or Vector3, the types NetworkReader
        /// tags; a null or empty array is written as count 0, which reads back empty. Anything
        /// else throws before a byte is written.
        /// </summary>
        public void WriteArray(object[] values)
        {
            int count = values == null ? 0 : values.Length;
            if (count > MaxArrayLength)
                throw new ArgumentException("NetworkWriter: at most " + MaxArrayLength + " elements, not " + count);
            for (int i = 0; i < count; i++)
            {
                if (Tag(values[i]) == 0)
                    throw new ArgumentException("NetworkWriter: element " + i + " has a type the reader cannot read: " + (values[i] == null ? "null" : values[i].GetType().Name));
            }
            Write(count);
            for (int i = 0; i < count; i++)
            {
                object v = values[i];
                Write(Tag(v));
                if (v is string) Write((string)v);
                else if (v is float) Write((float)v);
                else if (v is int) Write((int)v);
                else if (v is long) BinaryPrimitives.WriteInt64LittleEndian(Reserve(8), (long)v);
                else if (v is byte) Write((byte)v);
                else Write((Vector3)v);
            }
        }

        static byte Tag(object v)
        {
            if (v is string) return NetworkReader.StringType;
            if (v is float) return NetworkReader.FloatType;
            if (v is int) return NetworkReader.IntType;
            if (v is long) return NetworkReader.LongType;
            if (v is byte) return NetworkReader.ByteType;
            if (v is Vector3) return NetworkReader.Vector3Type;
            return 0;
        }

        /// <summary>Grows the buffer if needed and returns the next count bytes, moving past them.</summary>
        Span<byte> Reserve(int count)
        {
            if (position + count > buffer.Length)
                Array.Resize(ref buffer, Math.Max(buffer.Length * 2, position + count));
            Span<byte> span = new Span<byte>(buffer, position, count);
            position += count;
            return span;
        }
    }
}
