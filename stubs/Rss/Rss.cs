// Replacement for RSS.NET (namespace Rss), which the registry does not serve: only the members
// that the add-in calls. Parsing is handed on to System.ServiceModel.Syndication.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Xml;

namespace Rss
{
    public class RssFeed
    {
        public List<RssChannel> Channels { get; } = new List<RssChannel>();

        /// <summary>
        /// Reads the feed at an http URL or a file path. A feed that can't be read throws.
        /// </summary>
        public static RssFeed Read(string url)
        {
            SyndicationFeed feed;
            using (XmlReader reader = XmlReader.Create(url))
                feed = SyndicationFeed.Load(reader);
            RssChannel channel = new RssChannel();
            channel.Description = feed.Description == null ? "" : feed.Description.Text;
            channel.Items.AddRange(feed.Items.Select(item => new RssItem(item)));
            RssFeed result = new RssFeed();
            result.Channels.Add(channel);
            return result;
        }
    }

    public class RssChannel
    {
        public string Description { get; set; }
        public List<RssItem> Items { get; } = new List<RssItem>();
    }

    public class RssItem
    {
        internal RssItem(SyndicationItem item)
        {
            Title = item.Title == null ? "" : item.Title.Text;
            Description = item.Summary == null ? "" : item.Summary.Text;
            Link = item.Links.Count == 0 ? "" : item.Links[0].Uri.ToString();
            PubDate = item.PublishDate == DateTimeOffset.MinValue ? DateTime.MinValue : item.PublishDate.LocalDateTime;
        }

        public string Title { get; private set; }
        public string Description { get; private set; }
        public string Link { get; private set; }

        /// <summary>
        /// DateTime.MinValue where the item has no date.
        /// </summary>
        public DateTime PubDate { get; private set; }
    }
}
