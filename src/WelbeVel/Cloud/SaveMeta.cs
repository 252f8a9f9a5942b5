using System;

namespace WelbeVel.Cloud
{
    /// <summary>
    /// What the platform cloud lists about a save without loading it.
    /// </summary>
    [Serializable]
    public class SaveMeta
    {
        public string Name;
        public TimeSpan TotalPlayedTime;
    }
}
