/*
 * Singleton that keeps a rolling set of local notifications, each showing a random quote, due
 * every second day. Each run of GenerateQuotes cancels the IDs saved by the previous run, then
 * schedules and saves a new set. It runs at Ini, once more about a day later, and whenever all
 * save data is deleted.
 */
using DG.Tweening;
using WelbeVel.Serialize;
using System;
using UnityEngine;
using WelbeVel.Notification;

namespace WelbeVel.Notification
{
    public class DailyPushNotification:Singleton<DailyPushNotification>
    {
        public string[] Quotes;
        public int MaxNotification = 10;
        protected int[] _pushNotificationIds;
        protected const string saveId = "DailyPushNotification";


        protected override void Ini()
        {
            GenerateQuotes();
            // Runs once, after 86,400 seconds; it does not repeat.
            DOVirtual.DelayedCall((float)TimeSpan.FromDays(1).TotalSeconds, () => GenerateQuotes());
            SecurePlayerPrefs.OnDeleteAllSaveData += GenerateQuotes;

        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            SecurePlayerPrefs.OnDeleteAllSaveData -= GenerateQuotes;
        }

        public void GenerateQuotes()
        {
            _pushNotificationIds = SerializeToString.XmlDeserializeFromString<int[]>(SecurePlayerPrefs.GetString(saveId,string.Empty));

            if (_pushNotificationIds != null)
                for (int i = 0; i < _pushNotificationIds.Length; i++)
                {
                    PushNotification.RemoveLocalNotifications(_pushNotificationIds[i]);
                }

            _pushNotificationIds = new int[MaxNotification];
            int oldIndex = -1;
            for (int i = 0; i < MaxNotification; i++)
            {
                int index = UnityEngine.Random.Range(0, Quotes.Length);

                if (oldIndex == index)
                {
                    // If the quote matches the previous one, the next quote is used instead,
                    // wrapping round: with 5 quotes, a repeated 4 becomes 0.
                    index = (int)Mathf.Repeat(++index, Quotes.Length);
                }
                index = Mathf.Min(index, Quotes.Length-1);
                // Notifications fall on days 2, 4, 6 and so on; with MaxNotification at 10 the
                // last is on day 20.
                int day = i * 2 + 2;
                // A rejected schedule returns -1, which is saved like any other ID and skipped
                // when cancellation runs later.
                _pushNotificationIds[i] = PushNotification.ScheduleLocalNotification(Quotes[index], TimeSpan.FromDays(day));
                oldIndex = index;
            }


            SecurePlayerPrefs.SetString(saveId,SerializeToString.XmlSerializeToString(_pushNotificationIds));
        }

    }
}
