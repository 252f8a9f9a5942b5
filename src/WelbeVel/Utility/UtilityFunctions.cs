using System;
using System.Globalization;
using UnityEngine;

namespace WelbeVel.Utility
{
    public static class UtilityFunctions
    {
        /// <summary>
        /// Loads an asset from Resources. With a sub-asset name, the asset of that name (or of the
        /// last part of that path) inside the resource is returned, e.g. a sprite in a sheet.
        /// </summary>
        public static T GetAsset<T>(string path, string subAsset = null) where T : UnityEngine.Object
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            if (!string.IsNullOrEmpty(subAsset))
            {
                string shortName = subAsset.Substring(subAsset.LastIndexOf('/') + 1);
                foreach (T asset in Resources.LoadAll<T>(path))
                {
                    if (asset != null && (asset.name == subAsset || asset.name == shortName))
                    {
                        return asset;
                    }
                }
            }

            T result = Resources.Load<T>(path);
            if (result == null)
            {
                Debug.LogWarning("GetAsset: no " + typeof(T).Name + " at Resources/" + path);
            }
            return result;
        }

        /// <summary>
        /// Sets the layer of the object and all its children; objects on ignoreLayer keep theirs.
        /// </summary>
        public static void SetLayerRecursively(this GameObject go, int layer, int ignoreLayer = -1)
        {
            if (go == null)
            {
                return;
            }

            if (go.layer != ignoreLayer)
            {
                go.layer = layer;
            }

            foreach (Transform child in go.transform)
            {
                SetLayerRecursively(child.gameObject, layer, ignoreLayer);
            }
        }

        public static void ResetLocalTransform(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        public static void ResetLocalRectTransform(this RectTransform rectTransform)
        {
            ResetLocalTransform(rectTransform);
        }

        public static void ResetTransform(this Transform transform)
        {
            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Seconds as text in the given format, e.g. 3725.5 as HHMMSS gives "01:02:05" and 65.25 as
        /// MMSSMs gives "01:05.2". The leading unit holds the whole amount (90 minutes as MMSS give
        /// "90:00").
        /// </summary>
        public static string FormatToTime(float seconds, TimeFormat format)
        {
            string name = format.ToString();
            TimeSpan time = TimeSpan.FromSeconds(Math.Max(0f, seconds));
            if (format == TimeFormat.None)
            {
                return Mathf.FloorToInt((float)time.TotalSeconds).ToString();
            }

            string text;
            if (name.StartsWith("HH"))
            {
                text = ((int)time.TotalHours).ToString("00") + ":" + time.Minutes.ToString("00");
                if (name.StartsWith("HHMMSS"))
                {
                    text += ":" + time.Seconds.ToString("00");
                }
            }
            else if (name.StartsWith("MM"))
            {
                text = ((int)time.TotalMinutes).ToString("00") + ":" + time.Seconds.ToString("00");
            }
            else
            {
                text = ((int)time.TotalSeconds).ToString("00");
            }

            // Each "Ms" in the format name adds one digit of the fraction of a second.
            int digits = (name.Length - name.Replace("Ms", string.Empty).Length) / 2;
            if (digits > 0)
            {
                text += "." + time.Milliseconds.ToString("000").Substring(0, digits);
            }
            return text;
        }

        /// <summary>
        /// 1249 gives "1,249".
        /// </summary>
        public static string ConvertToMoney(int amount)
        {
            return amount.ToString("N0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Powers of two counted from 1: 1 gives 1, 2 gives 2, 3 gives 4. QuestGenerator.GetEnemies prices
        /// its cheapest ship at TwoToThePowerOf(1) and a level 0 or 1 budget of 1 must buy it.
        /// </summary>
        public static int TwoToThePowerOf(int power)
        {
            return 1 << (power - 1);
        }

        /// <summary>
        /// Returns a new array with the item appended.
        /// </summary>
        public static T[] Add<T>(this T[] array, T item)
        {
            T[] result = new T[array == null ? 1 : array.Length + 1];
            if (array != null)
            {
                array.CopyTo(result, 0);
            }
            result[result.Length - 1] = item;
            return result;
        }
    }
}
