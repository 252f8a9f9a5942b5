/*
 * Converts an object to a byte array with BinaryFormatter and back, each time through a
 * MemoryStream disposed at the end of its using block. A null object gives null bytes, and null or
 * empty bytes give a null object.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace WelbeVel.Serialize
{
    /// <summary>
    /// Binary (de)serialization of [Serializable] objects, as CloneBaseObject does it. Null in gives
    /// null out.
    /// </summary>
    public static class SerializeHelper
    {
        public static byte[] ObjectToByteArray(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, obj);
                // ToArray copies the written bytes out before the using block disposes the stream.
                return ms.ToArray();
            }
        }

        public static object ByteArrayToObject(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }

            using (MemoryStream ms = new MemoryStream(bytes))
            {
                return new BinaryFormatter().Deserialize(ms);
            }
        }
    }
}
