// Stand-in for Android Native Plugin / Ultimate Mobile (AndroidNotificationBuilder, AndroidNotificationManager, UM_NotificationController): a device service that keeps the scheduled local notifications and cancels them by id; nothing is shown.
using System.Collections.Generic;
using UnityEngine;

public class AndroidNotificationBuilder
{
    public int Id { get; private set; }
    public string Title { get; private set; }
    public string Message { get; private set; }
    public int Time { get; private set; }
    public string IconName { get; private set; }
    public string LargeIcon { get; private set; }

    public AndroidNotificationBuilder(int id, string title, string message, int time)
    {
        Id = id;
        Title = title;
        Message = message;
        Time = time;
    }

    public void SetIconName(string iconName)
    {
        IconName = iconName;
    }

    public void SetLargeIcon(string largeIcon)
    {
        LargeIcon = largeIcon;
    }
}

public class AndroidNotificationManager : SA.Common.Pattern.Singleton<AndroidNotificationManager>
{
    private readonly List<AndroidNotificationBuilder> scheduled = new List<AndroidNotificationBuilder>();

    // The notifications waiting on the device (not part of the plugin's API: for inspection).
    public IReadOnlyList<AndroidNotificationBuilder> Scheduled
    {
        get { return scheduled; }
    }

    public int ScheduleLocalNotification(AndroidNotificationBuilder builder)
    {
        // A new notification with the id of a waiting one replaces it, as on the device.
        scheduled.RemoveAll(n => n.Id == builder.Id);
        scheduled.Add(builder);
        Debug.Log("AndroidNotificationManager: scheduled #" + builder.Id + " in " + builder.Time + " s: " + builder.Message);
        return builder.Id;
    }

    public void CancelLocalNotification(int id)
    {
        scheduled.RemoveAll(n => n.Id == id);
    }

    public void CancelAllLocalNotifications()
    {
        scheduled.Clear();
    }
}

public class UM_NotificationController : SA.Common.Pattern.Singleton<UM_NotificationController>
{
    public void CancelLocalNotification(int id)
    {
        AndroidNotificationManager.Instance.CancelLocalNotification(id);
    }

    public void CancelAllLocalNotifications()
    {
        AndroidNotificationManager.Instance.CancelAllLocalNotifications();
    }
}
