/*
 * Schedules and cancels the game's local notifications through NotificationService, with one fixed
 * ID for the CMD reminder and one for the next quest, and texts from Loca. EventHandler schedules
 * the quest notification each time the quest event recurs.
 */
using System;
using UnityEngine;
using LocalNotifications;

public class NotificationHandler : MonoBehaviour
{
    private const int cmdNotificationID = 1;
    private const int questNotificationID = 2;

    void Awake()
    {
        GlobalVars.nh = this;
    }

    // the CMD points reach the number set with the settings' slider (PlayerPrefs "notification") in secondsLeft
    public void SendCMDNotification(int secondsLeft)
    {
        NotificationService.Schedule(cmdNotificationID, Loca.GetString("notification.cmd.title"),
            Loca.GetString("notification.cmd.text", PlayerPrefs.GetInt("notification").ToString()),
            DateTime.Now.AddSeconds(secondsLeft));
    }

    public void ClearCMDNotification()
    {
        NotificationService.Cancel(cmdNotificationID);
    }

    public void ScheduleQuestNotification(long ticks)
    {
        // ticks are DateTime ticks as kept in the event list, so the notification fires when the
        // next quest falls due.
        NotificationService.Schedule(questNotificationID, Loca.GetString("notification.quest.title"),
            Loca.GetString("notification.quest.text"), new DateTime(ticks));
    }
}
