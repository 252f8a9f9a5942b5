/*
 * Static store of each faction's affinity, a value from 0 to 1 saved through SecurePlayerPrefs as
 * an XML list. Every read goes through GetNationsSaveData or GetNations, and both call Load, which
 * fills the in-memory list only once. SetAffinity and AddAffinity change only that list. Save must
 * be called afterwards to persist the changes and notify OnDataChanged listeners and Account. The
 * class also maps affinity values to relation types and rank names, and builds NationsInfo by
 * combining Database relation data with settlement lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Hub;
using WelbeVel.Serialize;

namespace WelbeVel.Quests
{
    public static class NationsManager
    {
        /// <summary>
        /// One entry per faction. A faction with no entry reads as DEFAULTAFFINITY.
        /// </summary>
        [Serializable]
        public class NationsSaveData
        {
            public FactionType FactionType;
            public float Affinity = 0.5f;
        }

        /// <summary>
        /// Raised only by Save, not by SetAffinity or AddAffinity.
        /// </summary>
        public static Action OnDataChanged;

        public const float DEFAULTAFFINITY = 0.5f;

        private static List<NationsSaveData> _nationsSaveData;

        private static string[] _ranks;
        private static string _currentNamesLanguage;

        public static void Load()
        {
            // Once the list exists, further Load calls keep it and do not reread prefs. If the
            // deserializer returns null, an empty list is used.
            _nationsSaveData = _nationsSaveData ?? (SerializeToString.XmlDeserializeFromString<List<NationsSaveData>>(SecurePlayerPrefs.GetString("NationsSaveData", string.Empty)) ?? new List<NationsSaveData>());
        }

        public static void Save()
        {
            SecurePlayerPrefs.SetString("NationsSaveData", SerializeToString.XmlSerializeToString(_nationsSaveData));
            if (OnDataChanged != null)
            {
                OnDataChanged();
            }
            Account.Instance.OnSavedPropertyChanged();
        }

        public static float GetAffinity(FactionType factionType, float defaultValue = DEFAULTAFFINITY)
        {
            NationsSaveData nationsSaveData = GetNationsSaveData(factionType);
            if (nationsSaveData != null)
            {
                // Values are clamped on read as well as on write.
                return Mathf.Clamp01(nationsSaveData.Affinity);
            }
            return Mathf.Clamp01(defaultValue);
        }

        public static RelationType GetRelationshipType(float affinity)
        {
            int length = Enum.GetValues(typeof(RelationType)).Length;
            // The cast truncates toward zero. With n relation types, affinity 0.5 gives index
            // floor(n/2), affinity 1 gives n and is clamped to n−1, and negative values give 0.
            return (RelationType)Mathf.Clamp((int)(affinity*length), 0, length - 1);
        }

        public static void SetAffinity(FactionType factionType, float value)
        {
            // Calls for FactionType.None are ignored and create no entry.
            if (factionType == FactionType.None)
                return;
            NationsSaveData nationsSaveData = GetNationsSaveData(factionType);
            if (nationsSaveData != null)
            {
                nationsSaveData.Affinity = value;
            }
            else
            {
                nationsSaveData = new NationsSaveData();
                nationsSaveData.FactionType = factionType;
                // A new entry takes value directly, the same as existing entries.
                nationsSaveData.Affinity = value;
                _nationsSaveData.Add(nationsSaveData);
            }
            // SetAffinity(f, 1.7) stores 1.
            nationsSaveData.Affinity = Mathf.Clamp01(nationsSaveData.Affinity);
        }

        public static void AddAffinity(FactionReward[] factionRewards)
        {
            foreach (FactionReward reward in factionRewards)
            {
                // Each reward is applied in array order. Nothing is saved here.
                AddAffinity(reward.FactionType, reward.value);
            }
        }

        public static void AddAffinity(FactionType factionType, float value)
        {
            if (factionType == FactionType.None)
                return;
            NationsSaveData nationsSaveData = GetNationsSaveData(factionType);
            if (nationsSaveData != null)
            {
                nationsSaveData.Affinity += value;
            }
            else
            {
                nationsSaveData = new NationsSaveData();
                nationsSaveData.FactionType = factionType;
                // An unseen faction starts from the default. Adding 0.2 gives 0.7, and adding −0.8
                // gives −0.3, which is clamped to 0.
                nationsSaveData.Affinity = DEFAULTAFFINITY + value;
                _nationsSaveData.Add(nationsSaveData);
            }
            nationsSaveData.Affinity = Mathf.Clamp01(nationsSaveData.Affinity);
        }

        public static NationsInfo GetNationInfo(FactionType factionType, LocationID location)
        {
            NationsInfo nationsInfo = new NationsInfo();
            nationsInfo.Faction = factionType;
            nationsInfo.Location = location;
            NationsInfoV2 nationInfoFromData = Database.Instance.SettlementData.GetNationsInfo(factionType);
            List<FactionType> enemies = new List<FactionType>();
            List<FactionType> friends = new List<FactionType>();
            // Factions at war or hostile count as enemies, and those collaborating or friendly
            // count as friends. Any other relation type puts the faction in neither list.
            foreach (var relation in nationInfoFromData.Relations)
            {
                switch (relation.RelationType)
                {
                    case RelationType.AtWarWith:
                    case RelationType.HostileTo:
                        enemies.Add(relation.Faction);
                        break;
                    case RelationType.CollaberatingWith:
                    case RelationType.FriendsWith:
                        friends.Add(relation.Faction);
                        break;
                    default:
                        break;
                }
            }

            List<ShopData> eShops = new List<ShopData>();
            List<ShopData> fShops = new List<ShopData>();

            foreach (ShopData shop in Database.Instance.Settlements)
            {
                SettlementAddon settings = shop.GetAddon<SettlementAddon>();
                // Settlements with no SettlementAddon are skipped, along with those at the given
                // location, the Hub or None.
                if (settings == null || shop == null || settings.Location == location || settings.Location == LocationID.Hub || settings.Location == LocationID.None) continue;
                if (enemies.Contains(settings.Faction))
                {
                    eShops.Add(shop);
                }
                // This is not an else, so a settlement whose faction appears in both lists is
                // added to both arrays.
                if (friends.Contains(settings.Faction))
                {
                    fShops.Add(shop);
                }
            }
            nationsInfo.Enemies = eShops.ToArray();
            nationsInfo.Friends = fShops.ToArray();
            return nationsInfo;
        }

        public static FactionReward[] GetRelationRewards(FactionType faction, bool isPositive)
        {
          return Database.Instance.SettlementData.GetRelationRewards(faction, isPositive);
        }

        public static float GetAffinityReward()
        {
            return Database.Instance.SettlementData.GetAffinityReward();
        }

        public static int GetRank(float affinity)
        {
            // Unclamped: with n RankType names, affinity 0.5 gives floor(n/2), and affinity 1
            // gives n.
            return Mathf.FloorToInt(affinity * Enum.GetNames(typeof(RankType)).Length);
        }

        public static string GetAffinityRankName(float affinity)
        {
            // The localized rank names are cached, and rebuilt only when the I2 language changes.
            if (_ranks == null || I2.Loc.LocalizationManager.CurrentLanguage != _currentNamesLanguage)
            {
                _currentNamesLanguage = I2.Loc.LocalizationManager.CurrentLanguage;
                string[] Ranks = Database.Instance.SettlementData.AffinityRanks;
                _ranks = new string[Ranks.Length];
                for (int i = 0; i < Ranks.Length; i++)
                {
                    _ranks[i] = I2.Loc.ScriptLocalization.Get(Ranks[i]);
                }
            }
            if (_ranks.Length == 0)
                return string.Empty;
            // With 4 ranks, affinity 0.6 gives floor(2.4) = 2. Affinity 1 gives 4, which is
            // clamped to 3.
            int iRank = Mathf.Clamp(Mathf.FloorToInt(affinity * _ranks.Length), 0, _ranks.Length - 1);
            return _ranks[iRank];
        }

        public static NationsSaveData GetNationsSaveData(FactionType factionType)
        {
            Load();
            // Returns the first entry for the faction, or null if it has none.
            return _nationsSaveData.Find((a) => a.FactionType == factionType);
        }

        /// <summary>
        /// Should not edit the data in the nations manager.
        /// </summary>
        public static List<NationsSaveData> GetNations()
        {
            Load();
            // Returns the internal list itself, not a copy.
            return _nationsSaveData;
        }
    }

    /// <summary>
    /// Result of GetNationInfo. Enemies and Friends hold settlement shops, not factions.
    /// </summary>
    public class NationsInfo
    {
        public FactionType Faction;
        public LocationID Location;
        public ShopData[] Enemies;
        public ShopData[] Friends;
    }
}
