// Stand-in for the publisher's newsfeed service (outside service; its news board is not rebuilt): it
// holds the news it is given (none unless a test adds some), counts unread and urgent items for real,
// and "shows" the board by logging it and marking the news read.
using System.Collections.Generic;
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

    public void AddNews(string title, bool urgent) { news.Add(new News { title = title, urgent = urgent }); }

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
