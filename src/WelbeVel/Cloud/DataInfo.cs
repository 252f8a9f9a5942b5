using System;

namespace WelbeVel.Cloud
{
    /// <summary>
    /// One stored value: its bytes and the type they encode. A class, so CloudDatabase can change
    /// an entry in place.
    /// </summary>
    [Serializable]
    public class DataInfo
    {
        public DataType DataType;
        public byte[] value;
    }
}
