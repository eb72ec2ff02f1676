// Stand-in for the publisher's newsfeed service (outside service; its news board is not rebuilt): where
// the service fetches its news, this reads them from the text file that the environment variable
// NEWSFEED_PATH names (none when unset or missing), one item a line: its title, urgent when the line
// starts with "!". It counts unread and urgent items for real, and "shows" the board by logging it and
// marking the news read.
using System;
using System.Collections.Generic;
using System.IO;
using Stubs;
using UnityEngine;

public class TopSkaterNewsfeed
{
    class News
    {
        public string title;
        public bool urgent, read;
    }

    static TopSkaterNewsfeed instance;

    static TopSkaterNewsfeed() { Engine.OnReset += () => instance = null; }

    public static TopSkaterNewsfeed Instance { get { return instance ?? (instance = new TopSkaterNewsfeed()); } }

    readonly List<News> news = new List<News>();

    TopSkaterNewsfeed()
    {
        string path = Environment.GetEnvironmentVariable("NEWSFEED_PATH");
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
            return;
        foreach (string line in File.ReadAllLines(path))
        {
            string title = line.Trim();
            bool urgent = title.StartsWith("!");
            if (urgent)
                title = title.Substring(1).Trim();
            if (title.Length > 0)
                news.Add(new News { title = title, urgent = urgent });
        }
    }

    public bool AreThereShowableUrgents() { return news.Exists(n => n.urgent && !n.read); }

    public int GetUnreadMessagesCount() { return news.FindAll(n => !n.read).Count; }

    /// <summary>Shows the unread urgent news and marks them read.</summary>
    public void ShowUrgentBoard() { Show(news.FindAll(n => n.urgent && !n.read)); }

    /// <summary>Shows all the news and marks them read.</summary>
    public void ShowBoard() { Show(news); }

    void Show(List<News> items)
    {
        Debug.Log("Newsfeed board: " + items.Count + " news");
        foreach (News n in items)
        {
            Debug.Log("  " + (n.urgent ? "[urgent] " : "") + n.title);
            n.read = true;
        }
    }
}
