/*
 * Reads values one after another from a byte array, moving an offset cursor forward by each
 * value's size. Every read first calls Require, which throws EndOfStreamException rather than read
 * past the end of the data. Numbers are decoded with BitConverter and so use the platform's byte
 * order. ReadArray reads an int count followed by values that are each tagged with one of the type
 * constants.
 */
using System;
using System.IO;
using UnityEngine;

namespace DaldeRio.Networking
{
    public class NetworkReader
    {
        /// <summary>
        /// Type tags that ReadArray expects in front of each element; ReadType turns each tag into
        /// the matching read.
        /// </summary>
        public const byte StringType = 1;
        public const byte FloatType = 2;
        public const byte IntType = 3;
        public const byte LongType = 4;
        public const byte ByteType = 5;
        public const byte Vector3Type = 6;

        /// <summary>
        /// Position of the next byte to read; every Read method advances it by the number of bytes
        /// it consumed.
        /// </summary>
        int offset;
        MemoryStream stream;
        BinaryReader reader;
        byte[] data;

        public NetworkReader() { 
        }

        /// <summary>
        /// A nonzero offset starts reading partway in, for example after a header byte that was
        /// already handled.
        /// </summary>
        public NetworkReader(byte[] data, int offset = 0) {
            this.data = data;
            this.offset = offset;
        }

        public byte[] Data { get { return data; } set { data = value; } }

        /// <summary>
        /// Replaces the buffer and resets the cursor, then returns this so a single reader can be
        /// reused and chained.
        /// </summary>
        public NetworkReader SetData(byte[] newData, int newOffset = 0) {
            this.data = newData;
            this.offset = newOffset;
            return this;
        }

        #region Read Functions

        private void Require(int count) {
            // Written as offset > Length - count so that offset + count cannot overflow. Example:
            // Length 10, offset 8, count 4 gives 8 > 6, which throws.
            if (data == null || count < 0 || offset < 0 || offset > data.Length - count)
                throw new EndOfStreamException();
        }

        public bool ReadBoolean() {
            Require(1);
            bool value = BitConverter.ToBoolean(data, offset);
            offset += 1;
            return value;
        }

        public byte ReadByte() {            
            Require(1);
            byte value = data[offset];
            offset++;
            return value;
        }

        public char ReadChar() {
            // Needs two bytes and moves the offset by two.
            Require(2);
            char value = BitConverter.ToChar(data, offset);
            offset += 2;
            return value;
        }

        /// <summary>
        /// Layout is a 4-byte length, one byte that is skipped, then that many UTF-8 bytes. A
        /// length of 3 therefore consumes 8 bytes. A negative length fails in Require.
        /// </summary>
        public string ReadString() {
            var len = ReadInt();
            offset += 1;
            Require(len);
            var value = System.Text.Encoding.UTF8.GetString(data, offset, len);
            offset += len;
            return value;
        }

        public short ReadShort() {
            Require(2);
            short value = BitConverter.ToInt16(data, offset);
            offset += 2;
            return value;
        }

        public ushort ReadUShort() {
            Require(2);
            ushort value = BitConverter.ToUInt16(data, offset);
            offset += 2;
            return value;
        }

        public int ReadInt() {
            Require(4);
            int value = BitConverter.ToInt32(data, offset);
            offset += 4;
            return value;
        }

        public float ReadFloat() {
            Require(4);
            float value = BitConverter.ToSingle(data, offset);
            offset += 4;
            return value;
        }

        public uint ReadUInt() {
            Require(4);
            uint value = BitConverter.ToUInt32(data, offset);
            offset += 4;
            return value;
        }

        public double ReadDouble() {
            Require(8);
            double value = BitConverter.ToDouble(data, offset);
            offset += 8;
            return value;
        }

        public long ReadLong() {
            Require(8);
            long value = BitConverter.ToInt64(data, offset);
            offset += 8;
            return value;
        }

        public ulong ReadULong() {
            Require(8);
            ulong value = BitConverter.ToUInt64(data, offset);
            offset += 8;
            return value;
        }

        public object[] ReadArray() {
            // A count outside 1..256 returns an empty array after consuming only the 4 count
            // bytes, and none of the elements.
            int length = ReadInt();
            if (length > 256 || length < 1)
                return new object[0];

            object[] result = new object[length];
            for (int i = 0;i < length;i++) {
                byte type = ReadByte();
                result[i] = ReadType(type);
            }

            return result;
        }

        /// <summary>
        /// An unknown tag returns null and reads nothing more, so the cursor stays right after the
        /// tag.
        /// </summary>
        private object ReadType(byte type) {
            switch (type) {
                case StringType:
                    return ReadString();
                case FloatType:
                    return ReadFloat();
                case IntType:
                    return ReadInt();
                case LongType:
                    return ReadLong();
                case ByteType:
                    return ReadByte();
                case Vector3Type:
                    float vx = ReadFloat();
                    float vy = ReadFloat();
                    float vz = ReadFloat();
                    // Twelve bytes are read in x, y, z order, the same layout that ReadVector3
                    // uses.
                    return new Vector3(vx, vy, vz);
                default:
                    return null;
            }
        }

        public Vector3 ReadVector3() {
            // C# evaluates arguments left to right, so the three floats are read in x, y, z order.
            return new Vector3(
                ReadFloat(),
                ReadFloat(),
                ReadFloat()
            );
        }

        #endregion
    }
}
