/*
 * Reads the add-in's panel controls by name through the shared Host, then drives the panel's
 * Options menu, its district choice and double-clicks on its lists. The results are checked
 * against the feeds that Host wrote. Tests that change the feeds or the district restore them in
 * finally blocks, because later tests expect the first district's three announcements. The last
 * three tests build their own RSSFeedContent: a failed channel is not read again until ClearFeeds,
 * an unknown server gives empty placeholder channels, and channels never read are reported as
 * failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Rss;
using Xunit;

namespace EGISGatewayAddIn.Tests
{
    /// <summary>
    /// The panel as the host shows it, and the rules of RSSFeedContent that it rests on.
    /// </summary>
    [Collection("host")]
    public class PanelTests
    {
        private readonly Host m_Host;

        public PanelTests(Host host)
        {
            m_Host = host;
        }

        private TabControl Tabs
        {
            get { return (TabControl)m_Host.Panel.Controls["tabChannels"]; }
        }

        private ListView List(string channel)
        {
            // Tab pages are keyed by channel name, and each page holds its ListView as its first
            // control.
            return (ListView)Tabs.TabPages[channel].Controls[0];
        }

        private ToolStripMenuItem Options
        {
            get { return (ToolStripMenuItem)((MenuStrip)m_Host.Panel.Controls["menuStrip1"]).Items["mnuOptions"]; }
        }

        private ToolStripMenuItem District(string server)
        {
            return ((ToolStripMenuItem)Options.DropDownItems["mnuDistrictServer"]).DropDownItems.OfType<ToolStripMenuItem>().Single(d => d.Text == server);
        }

        private static string[] Titles(ListView list)
        {
            return list.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
        }

        private void DoubleClickFirstItem(int tab)
        {
            Tabs.SelectedIndex = tab;
            ListView list = (ListView)Tabs.SelectedTab.Controls[0];
            list.Items[0].Selected = true;
            // OnDoubleClick is protected, so it is invoked through reflection to raise DoubleClick
            // with item 0 selected, as a real double-click would.
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void PanelListsTheChannelsWithDatesNewItemsInBoldAndTooltips()
        {
            Assert.Equal(new[] { "Announcements", "Layers", "Maps" }, Tabs.TabPages.Cast<TabPage>().Select(page => page.Text));
            ListView news = List(RSSFeedContent.ANNOUNCEMENTS);
            Assert.Equal(new[] { "Future news", "Old news", "Undated news" }, Titles(news));
            // Dates appear in the short date format. The undated item gets an empty cell, because
            // the stub gives it a PubDate of DateTime.MinValue.
            Assert.Equal(new[] { new DateTime(2099, 6, 1).ToString("d"), new DateTime(2001, 6, 1).ToString("d"), "" },
                news.Items.Cast<ListViewItem>().Select(item => item.SubItems[1].Text));
            // Only "Future news", dated 2099 and so after LastUsed in 2020, is new and bold.
            Assert.Equal(new[] { true, false, false }, news.Items.Cast<ListViewItem>().Select(item => item.Font.Bold));

            ListViewItem roads = List(RSSFeedContent.LAYERS).Items[0];
            Assert.Equal(GenUtil.AddNewLinesForTooltip(((RssItem)roads.Tag).Description), roads.ToolTipText);
            Assert.Contains(Environment.NewLine, roads.ToolTipText);
            Assert.Equal("Ready", ((StatusStrip)m_Host.Panel.Controls["statusStrip1"]).Items["lblStatus"].Text);

            // One startup box counts the new items: Future news in Announcements and Roads (2099)
            // in Layers. Overview (2001) is not new, so no Maps line follows the Layers line.
            string box = Assert.Single(m_Host.StartBoxes);
            Assert.StartsWith("EGIS Gateway: New Items Found", box);
            Assert.Contains(Environment.NewLine + "1 new Announcements" + Environment.NewLine + "1 new Layers" + Environment.NewLine + Environment.NewLine, box);
        }

        [Fact]
        public void RefreshContentReadsTheFeedsAgain()
        {
            m_Host.WriteFeed("PRIVONOR-Announcements", Host.Item("Fresh news", "Added since.", null, 2001));
            try
            {
                // The fresh item is dated 2001, before the last use, so the refresh shows no
                // new-items box.
                Assert.Empty(Boxes.Close(() => Options.DropDownItems["mnuRefreshContent"].PerformClick()));
                Assert.Equal(new[] { "Fresh news" }, Titles(List(RSSFeedContent.ANNOUNCEMENTS)));
            }
            finally
            {
                // Puts the three announcements back and reads them in again for the other tests.
                m_Host.WriteAnnouncements();
                Boxes.Close(() => Options.DropDownItems["mnuRefreshContent"].PerformClick());
            }
        }

        [Fact]
        public void ChoosingAnotherDistrictShowsItsFeedsAndIsRemembered()
        {
            try
            {
                Boxes.Close(() => District("SECOND").PerformClick());

                Assert.Equal(new[] { "Second news" }, Titles(List(RSSFeedContent.ANNOUNCEMENTS)));
                // The second server's Layers feed was written with no items.
                Assert.Empty(List(RSSFeedContent.LAYERS).Items);
                Assert.True(District("SECOND").Checked);
                Assert.False(District("PRIVONOR").Checked);
                // A new RSSFeedContent reports the chosen server, so the choice outlives the
                // panel.
                Assert.Equal("SECOND", new RSSFeedContent().CurrentDistrictServer);
            }
            finally
            {
                Boxes.Close(() => District("PRIVONOR").PerformClick());
            }
        }

        [Fact]
        public void UnreadableFeedsAreNamedInTheFailureBox()
        {
            try
            {
                List<string> boxes = Boxes.Close(() => District("OFFLINE").PerformClick());

                // OFFLINE has no feed files, so one failure box appears per channel, plus a
                // summary that names all three.
                Assert.Equal(3, boxes.Count(box => box.Contains("Failed to read the RSS feed: ")));
                Assert.Contains(boxes, box => box.Contains("could not be read: " + Environment.NewLine + Environment.NewLine + "Announcements, Layers, Maps" + Environment.NewLine));
            }
            finally
            {
                Boxes.Close(() => District("PRIVONOR").PerformClick());
            }
        }

        [Fact]
        public void DoubleClickedLayerIsAddedToTheFocusMap()
        {
            DoubleClickFirstItem(1);

            // The focus map is the stub's Map list. The layer name is the text of Roads.lyr, which
            // the stub's LayerFileClass reads in.
            Assert.Contains("Roads layer", ((ListBox)ArcMap.Document.FocusMap).Items.Cast<string>());
        }

        [Fact]
        public void DoubleClickedMapOpensAsTheDocument()
        {
            DoubleClickFirstItem(2);

            string name = m_Host.Window.Text.Replace(" - ArcMap", "");
            // The opened document is a copy in TEMP named Map followed by digits and .mxd, and its
            // text matches the Overview.mxd that Host wrote.
            Assert.Matches(@"^Map\d+\.mxd$", name);
            Assert.Equal("Overview map", File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("TEMP"), name)));
        }

        [Fact]
        public void FailedChannelIsNotReadAgainUntilClearFeeds()
        {
            RSSFeedContent content = new RSSFeedContent();
            try
            {
                content.CurrentDistrictServer = "OFFLINE";
                // The first read reports its failure in a box and gives null. The second read
                // gives null without a box, because the failure is remembered.
                Assert.Single(Boxes.Close(() => Assert.Null(content.GetChannelByName(RSSFeedContent.LAYERS))));
                Assert.Empty(Boxes.Close(() => Assert.Null(content.GetChannelByName(RSSFeedContent.LAYERS))));

                content.ClearFeeds();
                // After ClearFeeds the channel is read again, so it fails again with a box.
                Assert.Single(Boxes.Close(() => content.GetChannelByName(RSSFeedContent.LAYERS)));
            }
            finally
            {
                // The server choice is shared beyond this object, as the district test shows, so
                // it is set back.
                content.CurrentDistrictServer = RSSFeedContent.DEFAULT_SERVER;
            }
        }

        [Fact]
        public void UnknownServerGivesEmptyPlaceholderChannels()
        {
            RSSFeedContent content = new RSSFeedContent();
            try
            {
                content.CurrentDistrictServer = "NOWHERE";
                RssChannel maps = null;
                // Boxes shown during the reads are discarded; the check comes from the summary
                // below.
                Boxes.Close(() =>
                {
                    maps = content.GetChannelByName(RSSFeedContent.MAPS);
                    content.GetChannelByName(RSSFeedContent.LAYERS);
                    content.GetChannelByName(RSSFeedContent.ANNOUNCEMENTS);
                });

                Assert.Equal(RSSFeedContent.EMPTY_CHANNEL_DESCRIPTION, maps.Description);
                Assert.Empty(maps.Items);
                // The summary box names the server that had no feeds.
                string box = Assert.Single(Boxes.Close(content.ShowChannelsWithErrors));
                Assert.Contains("No feeds were found on the 'NOWHERE' server", box);
            }
            finally
            {
                content.CurrentDistrictServer = RSSFeedContent.DEFAULT_SERVER;
            }
        }

        [Fact]
        public void ChannelsNeverReadCountAsFailed()
        {
            RSSFeedContent content = new RSSFeedContent();
            // Only Announcements is read, yet the summary still lists Layers and Maps as
            // unreadable.
            Assert.NotNull(content.GetChannelByName(RSSFeedContent.ANNOUNCEMENTS));

            string box = Assert.Single(Boxes.Close(content.ShowChannelsWithErrors));
            Assert.Contains("could not be read: " + Environment.NewLine + Environment.NewLine + "Layers, Maps" + Environment.NewLine, box);
        }
    }
}
