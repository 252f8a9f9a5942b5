// Stand-in for Android Native Plugin (SA.Common.Util.IdFactory): ids unique for this install, counted in PlayerPrefs.
using UnityEngine;

namespace SA.Common.Util
{
    public static class IdFactory
    {
        private const string Key = "SA.Common.Util.IdFactory.LastId";

        public static int NextId
        {
            get
            {
                int id = PlayerPrefs.GetInt(Key, 0) + 1;
                PlayerPrefs.SetInt(Key, id);
                return id;
            }
        }
    }
}
