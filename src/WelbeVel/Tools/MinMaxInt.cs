using System;

namespace WelbeVel.Tools
{
    /// <summary>
    /// An int range set in the inspector.
    /// </summary>
    [Serializable]
    public class MinMaxInt
    {
        public int Min;
        public int Max;
    }
}
