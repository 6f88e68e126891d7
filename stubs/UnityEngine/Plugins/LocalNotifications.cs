// Stand-in for the phone's local notification service: keeps each scheduled notice and prints it when it
// would be shown (checked at the end of every frame against the real time, DateTime.Now); a cancelled one never shows.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LocalNotifications
{
    public class Notice
    {
        public int id;
        public string title;
        public string text;
        public DateTime fireTime;
    }

    public static class NotificationService
    {
        private static readonly List<Notice> pending = new List<Notice>();

        // The notices still to be shown, in the order they were scheduled.
        public static IReadOnlyList<Notice> Pending => pending;

        // Schedules a notice; one with the same id is replaced.
        public static void Schedule(int id, string title, string text, DateTime fireTime)
        {
            pending.RemoveAll(n => n.id == id);
            pending.Add(new Notice { id = id, title = title, text = text, fireTime = fireTime });
            Engine.FrameEnded -= ShowDue;
            Engine.FrameEnded += ShowDue;
            Debug.Log("[notification] scheduled '" + title + "' at " + fireTime.ToString("yyyy-MM-dd HH:mm:ss") + " (id " + id + ")");
        }

        public static void Cancel(int id)
        {
            if (pending.RemoveAll(n => n.id == id) > 0)
                Debug.Log("[notification] cancelled id " + id);
        }

        private static void ShowDue()
        {
            DateTime now = DateTime.Now;
            foreach (Notice n in pending.FindAll(n => n.fireTime <= now))
            {
                pending.Remove(n);
                Debug.Log("[notification] " + n.title + ": " + n.text);
            }
        }
    }
}
