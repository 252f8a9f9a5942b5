/*
 * Tracks settlement quest progress per level as a list of level and counter pairs. The list is
 * lazily loaded from secure player prefs as XML and written back by Save, which also tells the
 * account that a saved property changed. UnlockQuest and GetCurrentQuest both call Load first.
 * UnlockQuest changes only the list in memory, so Save must follow for the change to be kept.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using WelbeVel.Utility;
using WelbeVel.Quests;
using WelbeVel.Serialize;

namespace WelbeVel.Hub
{
    [Serializable]
    public class ResourceSettlementQuest : ResourceProperty<SettlementQuestData>
    {

    }

    public class SettlementQuestsTab : MenuTab
    {
        [Serializable]
        public class QuestSaveData
        {
            public int Lvl;
            public int Quest;
        }

        public ResourceSettlementQuest[] SettlementQuestData;

        protected List<QuestSaveData> _questSaveData;

        /// <summary>
        /// The key adds "_Quest_" and the runtime class name, which keeps it apart from market keys
        /// under the same menu data.
        /// </summary>
        public virtual string SaveId
        {
            get { return MenuBaseData.SaveId + "_Quest_" + GetType().Name; }
        }
        /// <summary>
        /// Increments the counter for the level, creating an entry at 0 first if needed. The first
        /// call for level 2 therefore leaves Quest at 1.
        /// </summary>
        public void UnlockQuest(int lvl)
        {
            Load();
            var item = _questSaveData.Find(a => a.Lvl == lvl);
            if (item == null)
            {
                item = new QuestSaveData();
                item.Lvl = lvl;
                _questSaveData.Add(item);
            }
            item.Quest++;
        }
        /// <summary>
        /// Returns 0 for a level that has no entry.
        /// </summary>
        public int GetCurrentQuest(int lvl)
        {
            Load();
            var item = _questSaveData.Find(a => a.Lvl == lvl);
            if (item != null)
            {
                return item.Quest;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Reads only once unless forceLoad is set. A null deserialization result becomes an empty
        /// list.
        /// </summary>
        public virtual void Load(bool forceLoad = false)
        {
            if (_questSaveData == null || forceLoad)
            {
                _questSaveData = SerializeToString.XmlDeserializeFromString<List<QuestSaveData>>(SecurePlayerPrefs.GetString(SaveId, string.Empty))
                                        ?? new List<QuestSaveData>();
            }
        }
        public virtual void Save()
        {
            SecurePlayerPrefs.SetString(SaveId, SerializeToString.XmlSerializeToString(_questSaveData));
            Singleton<Account>.Instance.OnSavedPropertyChanged();
        }
    }
}
