// Stand-in for the Android plug-in's notifications: kept in memory and printed, nothing is shown.
using System;
using System.Collections.Generic;

public class LocalNotification
{
    public int id;
    public string title;
    public string message;
    public DateTime time;
}

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
    public static int launchNotificationId = -1;
    public Action<int> OnNotificationIdLoaded = delegate { };
    public List<LocalNotification> scheduled = new List<LocalNotification>();
    private int lastId;

    public void LocadAppLaunchNotificationId()
    {
        OnNotificationIdLoaded(launchNotificationId);
    }

    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        LocalNotification n = new LocalNotification();
        n.id = ++lastId;
        n.title = title;
        n.message = message;
        n.time = DateTime.Now.AddSeconds(seconds);
        scheduled.Add(n);
        Console.WriteLine("Notification " + n.id + " at " + n.time + ": " + title + " - " + message);
        return n.id;
    }

    public void CancelAllLocalNotifications()
    {
        scheduled.Clear();
    }

    public void HideAllNotifications()
    {
        Console.WriteLine("Shown notifications hidden.");
    }

    /// <summary>
    /// The duration is ignored and the text only printed, where a device shows the toast for that
    /// long.
    /// </summary>
    public void ShowToastNotification(string text, int duration)
    {
        Console.WriteLine("Toast: " + text);
    }
}
