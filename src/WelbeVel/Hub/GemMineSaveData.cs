/*
 * Persists the gem mine's state under the GemMineData key: the completion time as UTC ticks, an
 * active flag, a gem type per slot, and the id of the pending completion notification.
 */
namespace WelbeVel.Hub {
    using System;
    using Notification;
    using Serialize;
    using TimeTools;

    [Serializable]
    public class GemMineSaveData {
        public long Time;

        public bool Active;

        public int[] Gems;

        public int PushNotificationId = -1;

        /// <summary>
        /// Each generated value is a gem type from 0 to maxGemsTypes - 1. A null array or reset
        /// rebuilds all amount slots; a length change resizes and rerolls from the old last index
        /// onward, keeping earlier entries.
        /// </summary>
        public virtual void GenerateGems(int maxGemsTypes, int amount, bool reset = false) {
            if (Gems == null || reset) {
                Gems = new int[amount];
                for (var i = 0; i < amount; i++) {
                    Gems[i] = UnityEngine.Mathf.Min(UnityEngine.Random.Range(0, maxGemsTypes), maxGemsTypes - 1);
                }
            }
            else if (Gems.Length != amount) {
                var lastLength = Gems.Length;
                Array.Resize(ref Gems, amount);
                for (var i = UnityEngine.Mathf.Max(lastLength - 1, 0); i < amount; i++) {
                    Gems[i] = UnityEngine.Mathf.Min(UnityEngine.Random.Range(0, maxGemsTypes), maxGemsTypes - 1);
                }
            }
        }

        public void SetActive(double MaxHours) {
            Active = true;
            // Completion is stored as now plus MaxHours. The previous notification is removed
            // before the new one is scheduled.
            Time = ProtectedTime.GetUTCTime().AddHours(MaxHours).Ticks;
            PushNotification.RemoveLocalNotifications(PushNotificationId);
            PushNotificationId = PushNotification.ScheduleLocalNotification("The gem mine completed the mining process.", TimeSpan.FromHours(MaxHours),
                IconType.MineIcon, false);
        }

        public static GemMineSaveData Load() {
            return SerializeToString.XmlDeserializeFromString<GemMineSaveData>(
                       SecurePlayerPrefs.GetString("GemMineData", string.Empty)) ?? new GemMineSaveData();
        }

        public static void Save(GemMineSaveData gemMineSaveData = null) {
            if (gemMineSaveData == null)
                gemMineSaveData = Load();
            SecurePlayerPrefs.SetString("GemMineData", SerializeToString.XmlSerializeToString(gemMineSaveData));
        }
    }
}
