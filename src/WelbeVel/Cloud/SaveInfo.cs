using System;
using System.Collections.Generic;

namespace WelbeVel.Cloud
{
    /// <summary>
    /// One save slot: the typed values by key, the play time and the number of saves.
    /// </summary>
    [Serializable]
    public class SaveInfo
    {
        public Dictionary<string, DataInfo> Savedata = new Dictionary<string, DataInfo>();
        public TimeSpan TotalTimePlayed;
        public int Count;
        public string DeviceIdentifier;
    }
}
