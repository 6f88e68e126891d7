using System;
using System.Collections.Generic;
using UnityEngine;

// The HQ panel: the server's news and its sale period (received by CommunicationManager.GetUpdates).
public class HQ : MonoBehaviour
{
    [Serializable]
    public class News
    {
        public long date; // unix seconds
        public string title;
        public string content;
        public string link;
    }

    [Serializable]
    public class Updates
    {
        public News[] news;
        public long saleEnd; // unix seconds, 0 = no sale running
    }

    public GameObject newsParent;
    public GameObject newsPrefab;

    // date of the newest news, kept by MainMenu as lastNewsDate once HQ is opened
    public long saveCurrentNewsDate;

    private List<GameObject> newsItems = new List<GameObject>();

    // end of the sale period in ticks of DateTime.Now, 0 = no sale
    public long paymentTimestamp
    {
        get
        {
            Updates updates = GlobalVars.com.updates;
            return (updates == null || updates.saleEnd == 0) ? 0 : DateTimeOffset.FromUnixTimeSeconds(updates.saleEnd).LocalDateTime.Ticks;
        }
    }

    void Awake()
    {
        GlobalVars.hq = this;
    }

    public void RefreshAll()
    {
        Updates updates = GlobalVars.com.updates;
        if (updates == null)
            return;

        foreach (GameObject item in newsItems)
        {
            Destroy(item);
        }
        newsItems.Clear();

        foreach (News news in updates.news)
        {
            GameObject item = Instantiate(newsPrefab);
            item.transform.SetParent(newsParent.transform, false);
            string date = DateTimeOffset.FromUnixTimeSeconds(news.date).LocalDateTime.ToShortDateString();
            item.GetComponent<FillNewsItem>().Init(news.title, news.content, date, news.link);
            newsItems.Add(item);
            saveCurrentNewsDate = Math.Max(saveCurrentNewsDate, news.date);
        }

        if (saveCurrentNewsDate > GlobalVars.dm.data.playerD.lastNewsDate)
            GlobalVars.mm.ShowNotification(0);
    }
}
