/*
 * Base class whose Clone makes a deep copy by serializing the object to memory with
 * BinaryFormatter and reading it back under a Clone streaming context.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace WelbeVel.Tools
{
    /// <summary>
    /// SerializableAttribute is not inherited, so each subclass needs its own [Serializable] and
    /// serializable fields, or Clone throws.
    /// </summary>
    [Serializable]
    public abstract class CloneBaseObject : ICloneable
    {
        protected CloneBaseObject()
        {
        }

        public object Clone()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter(null, new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.Clone)); 
                bf.Serialize(ms, this); 
                ms.Seek(0, System.IO.SeekOrigin.Begin); 
                return bf.Deserialize(ms); 
            } 
        }
    }
}
