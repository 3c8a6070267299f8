// Stand-in for the device's local notifications: a plain stand-in; records what is scheduled and cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Notifications
{
    public class ScheduledNotification
    {
        public int Id;
        public string Title;
        public string Text;
        public TimeSpan Delay;
    }

    public static class LocalNotifications
    {
        /// <summary>The pending notifications, in scheduling order.</summary>
        public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

        /// <summary>The ids cancelled so far, in order.</summary>
        public static readonly List<int> Cancelled = new List<int>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Host.OnReset(() =>
        {
            Scheduled.Clear();
            Cancelled.Clear();
        });

        /// <summary>Shows the notification after the delay; replaces a pending one with the same id.</summary>
        public static void Schedule(int id, string title, string text, TimeSpan delay)
        {
            Scheduled.RemoveAll(n => n.Id == id);
            Scheduled.Add(new ScheduledNotification { Id = id, Title = title, Text = text, Delay = delay });
        }

        public static void CancelAll()
        {
            foreach (var notification in Scheduled)
            {
                Cancelled.Add(notification.Id);
            }
            Scheduled.Clear();
        }
    }
}
