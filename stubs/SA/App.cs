// Stand-in for the Android native plugin's app, content and utility parts (SA.Android.App,
// SA.Android.Content, SA.Android.Utilities, SA.Android.Util; outside code, not rebuilt): an activity
// started for an intent logs the page it shows and returns, and local notifications are recorded in
// Scheduled and logged, not posted.
using System;
using System.Collections.Generic;
using SA.Android.Content;
using SA.Foundation.Templates;
using Stubs;
using UnityEngine;

namespace SA.Android.Content
{
    public class AN_Intent
    {
        internal AN_Intent(string page) { Page = page; }

        /// <summary>The page the activity shows.</summary>
        internal string Page { get; private set; }
    }
}

namespace SA.Android.App
{
    public class AN_ProxyActivity
    {
        /// <summary>Shows the intent's page (logged); the callback gets its result when it returns.</summary>
        public void StartActivityForResult(AN_Intent intent, Action<SA_Result> callback)
        {
            Debug.Log("Android: page shown: " + intent.Page);
            ServiceCallbacks.Later(() => callback(new SA_Result()));
        }

        public void Finish() { }
    }

    public static class AN_LocalNotifications
    {
        public class Notification
        {
            public Notification(int id, string title, string message, DateTime fireAtUtc)
            {
                Id = id;
                Title = title;
                Message = message;
                FireAtUtc = fireAtUtc;
            }

            public int Id { get; private set; }
            public string Title { get; private set; }
            public string Message { get; private set; }
            public DateTime FireAtUtc { get; private set; }
        }

        static readonly List<Notification> scheduled = new List<Notification>();

        static AN_LocalNotifications() { Engine.OnReset += () => scheduled.Clear(); }

        /// <summary>The notifications pending, in the order they were scheduled.</summary>
        public static List<Notification> Scheduled { get { return scheduled; } }

        /// <summary>Schedules a notification, replacing a pending one with the same id.</summary>
        public static void Schedule(int id, string title, string message, DateTime fireAtUtc)
        {
            scheduled.RemoveAll(n => n.Id == id);
            scheduled.Add(new Notification(id, title, message, fireAtUtc));
            Debug.Log("Notification " + id + " scheduled for " + fireAtUtc.ToString("u") + ": " + title + " - " + message);
        }
    }
}

namespace SA.Android.Utilities
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace SA.Android.Util
{
    internal static class NamespacePlaceholder
    {
    }
}
