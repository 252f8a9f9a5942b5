/*
 * Tracks treasures earned over time, saved under the GemMineTreasureSaveData key. One treasure is
 * credited per full maxDays period since Time, capped at MaxTreasures. The remaining and
 * normalized time are exposed for display. CheatTime adds minutes to the clock and is not
 * serialized.
 */
namespace WelbeVel.Hub {
    using System;
    using System.Xml.Serialization;
    using Serialize;
    using TimeTools;
    using UnityEngine;

    [Serializable]
    public class GemMineTreasureSaveData {
        [XmlIgnore]
        public double CheatTime { get; set; }

        public long Time;

        public int Amount;

        [XmlIgnore]
        public TimeSpan RemainingTime { get; protected set; }

        [XmlIgnore]
        public float NormalizedTime { get; protected set; }

        public void ResetTime() {
            Time = ProtectedTime.GetUTCTime().Ticks;
            Save(this);
        }

        public void UpdateTime(int maxDays, int MaxTreasures) {
            var lastAmount = Amount;
            var currentTicks = ProtectedTime.GetUTCTime().AddMinutes(CheatTime).Ticks;
            //Did someone cheat?
            if (Time > currentTicks) {
                Debug.Log("Some one cheated the time :(");
                ResetTime();
            }
            var difference = new TimeSpan(currentTicks - Time);
            // With maxDays 2 and 5 days elapsed, 2 treasures are added and Time moves forward 4
            // days, keeping the leftover day; RemainingTime then comes out as 1 day.
            var treasureToAdd = Mathf.Max((int) Math.Floor(difference.TotalDays / maxDays), 0);
            Time += TimeSpan.FromDays(treasureToAdd * maxDays).Ticks;
            Amount += treasureToAdd;
            Amount = Mathf.Clamp(Amount, 0, MaxTreasures);
            if (lastAmount != Amount) {
                Save(this);
            }

            RemainingTime = new TimeSpan(Time + TimeSpan.FromDays(maxDays).Ticks - currentTicks);
            NormalizedTime = difference.Ticks / (float) TimeSpan.FromDays(maxDays).Ticks;
        }

        public static GemMineTreasureSaveData Load() {
            return SerializeToString.XmlDeserializeFromString<GemMineTreasureSaveData>(
                       SecurePlayerPrefs.GetString("GemMineTreasureSaveData", string.Empty)) ?? new GemMineTreasureSaveData();
        }

        public void Save() {
            Save(this);
        }

        public static void Save(GemMineTreasureSaveData TreasureSaveData = null) {
            if (TreasureSaveData == null)
                TreasureSaveData = Load();
            SecurePlayerPrefs.SetString("GemMineTreasureSaveData", SerializeToString.XmlSerializeToString(TreasureSaveData));
            // Every write, including the one from ResetTime, is followed by
            // SecurePlayerPrefs.Save.
            SecurePlayerPrefs.Save();
        }
    }
}
