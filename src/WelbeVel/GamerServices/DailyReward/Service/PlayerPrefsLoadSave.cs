/*
 * Implements ILoadSave by passing each call straight to Unity's PlayerPrefs, so the daily reward
 * values share the store used by other PlayerPrefs callers.
 */
using UnityEngine;

namespace WelbeVel.GamerServices.DailyReward.Service
{
    /// <summary>
    /// ILoadSave over PlayerPrefs.
    /// </summary>
    public class PlayerPrefsLoadSave : ILoadSave
    {
        public int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        /// <summary>
        /// Nothing is flushed here; values reach disk when PlayerPrefs is saved.
        /// </summary>
        public void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }
    }
}
