/*
 * Schedules and cancels Android local notifications and keeps a saved list of pending ones with
 * their due times. The list is loaded lazily on first use. Null and past entries are pruned
 * whenever a new time is checked, and the list is written back after each change. A new
 * notification is refused when it falls within AllowedTime hours of a pending one, unless it is
 * forced. Scheduling and cancelling stop early on a device whose SDK_INT is 26.
 */
using System;
using System.Collections.Generic;
using WelbeVel.Serialize;
using SA.Common.Pattern;
using SA.Common.Util;
using UnityEngine;
using WelbeVel.Notification;

namespace WelbeVel.Notification
{
    [Serializable]
    public class SavedNotification
    {
        public int Id;
        public long Time;
    }

    public static class PushNotification
    {

        /// <summary>
        /// versionChecked makes the SDK lookup happen once per run; notificationsEnabled stays true
        /// until that lookup runs.
        /// </summary>
        private static bool versionChecked, notificationsEnabled = true;
        private static List<SavedNotification> savedNotification;

        public const int AllowedTime = 2; // In Hourse

        /// <summary>
        /// Schedules a local notification
        /// </summary>
        /// <param name="message">Notification message</param>
        /// <param name="waitTime">Time to wait.</param>
        /// <param name="iconType">Used to chose which icon inside notification image for android only, ios notification image is set by the application's icon.</param>
        public static Int32 ScheduleLocalNotification(string message, TimeSpan waitTime, IconType iconType = IconType.DefaultIcon, bool forceNotification = false)
        {
            int id = -1;

            Load();

            // CanDoPushNotification is evaluated first, so expired entries are pruned even when
            // forceNotification is set.
            if (!CanDoPushNotification(waitTime) && !forceNotification)
                return -1;

            if (!versionChecked)
                CheckVersion();

            if (!notificationsEnabled)
                return -1;

            // The delay is passed in whole seconds, and the title is the application's product
            // name.
            AndroidNotificationBuilder builder = new AndroidNotificationBuilder(IdFactory.NextId, Application.productName, message, (int)waitTime.TotalSeconds);
            // Icon names are the enum name in lower case, so DefaultIcon becomes defaulticon.
            builder.SetIconName(iconType.ToString().ToLower());
            builder.SetLargeIcon(iconType.ToString().ToLower());
            id = AndroidNotificationManager.Instance.ScheduleLocalNotification(builder);

            // The saved due time is DateTime.Now plus the wait, in ticks.
            savedNotification.Add(new SavedNotification()
            {
                Id = id,
                Time = DateTime.Now.Add(waitTime).Ticks
            });
            Save();

            return id;
        }



        /// <summary>
        /// Removes all of the attached notifications.
        /// </summary>
        public static void RemoveAllLocalNotifications()
        {
            Load();

            // The list is cleared before the SDK check, so on a disabled device it is emptied in
            // memory but not saved.
            savedNotification.Clear();

            if (!versionChecked)
                CheckVersion();

            if (!notificationsEnabled)
                return;


            UM_NotificationController.Instance.CancelAllLocalNotifications();

            Save();
        }

        /// <summary>
        /// Removes a notificaiton by ID.
        /// </summary>
        public static void RemoveLocalNotifications(int id)
        {
            Load();

            if (!versionChecked)
                CheckVersion();

            if (!notificationsEnabled)
                return;

            savedNotification.RemoveAll(a => { return a.Id == id; });

            // An ID of -1 marks a notification that was never scheduled, so there is nothing to
            // cancel.
            if (id != -1)
            {
                UM_NotificationController.Instance.CancelLocalNotification(id);
            }

            Save();
        }

        static void CheckVersion()
        {
            versionChecked = true;
            // Reads android.os.Build.VERSION.SDK_INT through JNI; the using block releases the
            // Java class reference.
            using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
            {
                notificationsEnabled = version.GetStatic<int>("SDK_INT") != 26;
            }
        }

        private static bool CanDoPushNotification(TimeSpan waitTime)
        {
            long newNotificationTime = DateTime.Now.Add(waitTime).Ticks;

            for (int i = 0; i < savedNotification.Count; i++)
            {
                if (savedNotification[i] == null)
                {
                    // Stepping i back after RemoveAt revisits the index that the next entry
                    // shifted into.
                    savedNotification.RemoveAt(i);
                    i--;
                    continue;
                }
                // Entries whose due time has passed are dropped, so only pending ones can block a
                // new time.
                if (DateTime.UtcNow.Ticks - savedNotification[i].Time > 0)
                {
                    savedNotification.RemoveAt(i);
                    i--;
                    continue;
                }

                // New times less than two hours before or after a pending one are rejected; a
                // time two or more hours away from it passes.
                if (Math.Abs(newNotificationTime - savedNotification[i].Time) < TimeSpan.FromHours(AllowedTime).Ticks)
                    return false;
            }

            return true;
        }


        private static void Load()
        {
            // Keeps the list already in memory; otherwise it deserializes the saved list and falls
            // back to an empty list when that yields null.
            savedNotification = savedNotification ?? SerializeToString.XmlDeserializeFromString<List<SavedNotification>>(SecurePlayerPrefs.GetString("SavedNotification", string.Empty)) ?? new List<SavedNotification>();
        }

        private static void Save()
        {

            SecurePlayerPrefs.SetString("SavedNotification", SerializeToString.XmlSerializeToString(savedNotification));
        }

    }
}
