// Stand-in for the Simple Android Notifications plug-in (OS notifications): keeps and prints the
// pending ones.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon
    {
        Bell
    }

    public static class NotificationManager
    {
        public sealed record Pending(TimeSpan Delay, string Message);

        private static readonly List<Pending> _pending = new List<Pending>();
        private static int _lastId;

        // Test hook: notifications scheduled and not cancelled.
        public static IReadOnlyList<Pending> PendingNotifications => _pending;

        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor,
            NotificationIcon smallIcon = NotificationIcon.Bell)
        {
            _pending.Add(new Pending(delay, message));
            Debug.Log("Notification in " + delay + ": " + title + ": " + message);
            return ++_lastId;
        }

        public static void CancelAll()
        {
            _pending.Clear();
            Debug.Log("Notifications: all cancelled");
        }
    }
}
