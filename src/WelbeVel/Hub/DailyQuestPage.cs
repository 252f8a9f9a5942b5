/*
 * Runs the daily quest board, where each slot either offers a quest or counts down to the next
 * one. Remaining wait times are saved in SecurePlayerPrefs as a '%'-joined string of whole
 * seconds. A seconds-of-year stamp is saved alongside them, and both keys include the current
 * year. On each menu update, CheckQuestTimers gives every slot the seconds elapsed since the last
 * save and its stored remaining time. Accepting or abandoning a quest starts a 24-hour timer on
 * that slot and saves immediately, and disabling the page saves again.
 */
using UnityEngine;
using WelbeVel.TimeTools;
using System;

namespace WelbeVel.Hub
{
    public class DailyQuestPage : QuestGiver
    {
        public static DailyQuestPage DailyQuestPageInstance;
        private int lastSaveTime;

        override protected bool isDaily { get { return true; } }


        protected void Start()
        {
            for (int i = 0; i < QuestSlots.Length; i++)
            {
                // Only the first six slots are set up, which matches the six timers that
                // SaveCurrentTime writes.
                if (QuestSlots[i] != null && i < 6)
                {
                    QuestSlots[i].SetReceivableQuest(LocationID != LocationID.Hub, true);
                    QuestSlots[i].OnAccept += AcceptQuest;
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            DailyQuestPageInstance = this;
            // With no saved stamp this is 0, so the next elapsed-time calculation equals the full
            // seconds-of-year.
            lastSaveTime = SecurePlayerPrefs.GetInt("TotalSecondsSinceLastSave" + DateTime.Now.Year, 0);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            int MaxSlots = QuestSlots.Length;
            for (int i = 0; i < MaxSlots; i++)
            {
                if (QuestSlots[i].OnTimerGoing != null)
                {
                    QuestSlots[i].OnTimerGoing -= UpdateTimers;
                }
            }
            SaveCurrentTime();
        }

        override protected void MenuUpdate()
        {
            base.MenuUpdate();
            CheckQuestTimers();

            int MaxSlots = QuestSlots.Length;
            for (int i = 0; i < MaxSlots; i++)
            {
                // These handlers detach themselves for a slot once OnQuestAbandoned runs for it.
                QuestSlots[i].OnAbandoned += OnQuestAbandoned;
                QuestSlots[i].OnAccept += OnQuestAbandoned;
                CheckQuest(i, QuestSlots[i]);
                QuestSlots[i].gameObject.SetActive(true);
            }
        }

        private void CheckQuest(int i, QuestObjectiveUI quest)
        {
            if (quest.SetQuestTimers(i))
            {
                // The null check keeps UpdateTimers from being attached to the same slot more than
                // once.
                if (QuestSlots[i].OnTimerGoing == null)
                {
                    QuestSlots[i].OnTimerGoing += UpdateTimers;
                }
            }
            else
            {
                quest.SetQuest(true);
            }
        }

        private void OnQuestAbandoned(QuestObjectiveUI quest)
        {
            quest.OnAbandoned -= OnQuestAbandoned;
            quest.OnAccept -= OnQuestAbandoned;

            if (quest.OnTimerGoing == null)
            {
                quest.OnTimerGoing += UpdateTimers;
            }
            // 86400 seconds is 24 hours until that slot's next quest.
            quest.SetTimerActive(86400f);
            quest.gameObject.SetActive(true);
            SaveCurrentTime();
        }

        private void CheckQuestTimers()
        {
            int MaxSlots = QuestSlots.Length;
            // Seconds since the start of the year, minus the saved stamp. Example: day 2 at
            // 01:00:30 gives 30 + 0 + 3600 + 172800 = 176430. DayOfYear starts at 1.
            int SaveDifference = DateTime.Now.Second + (DateTime.Now.Minute * 60) + (DateTime.Now.Hour * 3600) + (DateTime.Now.DayOfYear * 86400) - lastSaveTime;

            string Times = SecurePlayerPrefs.GetString("AllDailyQuestTimers" + DateTime.Now.Year, string.Empty);
            string[] AquestTimeLeft = Times.Split('%');

            for (int i = 0; i < MaxSlots; i++)
            {
                int timeLeft = 0;
                // A missing entry (index out of range) or a non-numeric one (parse failure) leaves
                // timeLeft at 0 for that slot.
                try
                {
                    timeLeft = int.Parse(AquestTimeLeft[i]);
                }
                catch { }
                QuestSlots[i].CheckDailyTimers(SaveDifference, timeLeft);
            }
        }

        private void UpdateTimers(QuestObjectiveUI quest)
        {
            // Counts the slot's timer down by the frame time whenever its OnTimerGoing event is
            // raised.
            quest.UpdateTimer(Time.deltaTime);
        }

        public void StopTimer(QuestObjectiveUI quest)
        {
            quest.OnTimerGoing -= UpdateTimers;
        }

        public void SaveCurrentTime()
        {
            // Always writes exactly six slots. The cast to int drops fractional seconds.
            string Times = "" + (int)QuestSlots[0].waitTimeForNextQuest + "%" +
                          (int)QuestSlots[1].waitTimeForNextQuest + "%" +
                          (int)QuestSlots[2].waitTimeForNextQuest + "%" +
                          (int)QuestSlots[3].waitTimeForNextQuest + "%" +
                          (int)QuestSlots[4].waitTimeForNextQuest + "%" +
                          (int)QuestSlots[5].waitTimeForNextQuest;

            int Timenow = DateTime.Now.Second + (DateTime.Now.Minute * 60) + (DateTime.Now.Hour * 3600) + (DateTime.Now.DayOfYear * 86400);
            // The year is part of the key, so the first save of a new year starts fresh keys
            // instead of comparing against last year's stamp.
            SecurePlayerPrefs.SetInt("TotalSecondsSinceLastSave" + DateTime.Now.Year, Timenow);
            lastSaveTime = Timenow;

            SecurePlayerPrefs.SetString("AllDailyQuestTimers" + DateTime.Now.Year, Times);
        }
        override protected void AcceptQuest(QuestObjectiveUI quest)
        {
            OnQuestAbandoned(quest);
        }
    }
}
