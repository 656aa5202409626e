// Stand-in for the mobile plugin's local notifications (UM_NotificationController): it keeps the
// scheduled notifications in a list and reports them; none is ever shown.
using System.Collections.Generic;
using StandIns;

public class UM_NotificationController
{
    public List<UM_LocalNotification> notifications = new List<UM_LocalNotification>();
    private int lastId;

    public void CancelAllLocalNotifications()
    {
        notifications.Clear();
        Report.Say("notifications: cancelled all");
    }

    public int ScheduleLocalNotification(string title, string text, int seconds)
    {
        lastId++;
        UM_LocalNotification notification = new UM_LocalNotification();
        notification.id = lastId;
        notification.title = title;
        notification.text = text;
        notification.seconds = seconds;
        notifications.Add(notification);
        Report.Say(string.Format("notification: {0} | {1} | in {2} s", title, text, seconds));
        return lastId;
    }
}

// One scheduled notification: its delay is in seconds from when it was scheduled.
public class UM_LocalNotification
{
    public int id;
    public string title;
    public string text;
    public int seconds;
}
