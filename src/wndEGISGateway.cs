/*
 * Dockable panel that lists the items of three feed channels (announcements, layers, maps), each
 * in a list view on its own tab, for the district server chosen in the Options menu. The panel
 * loads the feeds when first loaded, marks items newer than the last use in bold, and on a
 * double-click downloads a layer or map to a temporary file and adds it to the focus map or opens
 * it. Each tab's Name is the channel key the feed content uses for lookups, and CurrentChannelName
 * follows the selected tab.
 */
using Rss;
using System;
using System.Collections;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;

namespace EGISGatewayAddIn
{
    /// <summary>
    /// The dockable panel: a tab for each channel of the current district server, the Options
    /// menu and the status line.
    /// </summary>
    public class wndEGISGateway : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mnuOptions;
        private System.Windows.Forms.ToolStripMenuItem mnuRefreshContent;
        private System.Windows.Forms.ToolStripMenuItem mnuDistrictServer;
        private System.Windows.Forms.TabControl tabChannels;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel lblStatus;

        /// <summary>
        /// Feed source shared by every handler: the server list, the current server and channel,
        /// and the loaded channels.
        /// </summary>
        private RSSFeedContent m_FeedContent;
        private ComplexStatus m_Status = new ComplexStatus();
        private TempFileCollection m_TempFiles = new TempFileCollection();

        public wndEGISGateway()
        {
            // Must run first: it creates tabChannels and mnuDistrictServer, which the following
            // lines fill.
            InitializeComponent();
            m_FeedContent = new RSSFeedContent();
            AddChannelTab(RSSFeedContent.ANNOUNCEMENTS, RSSFeedContent.ANNOUNCEMENTS_DISPLAY);
            AddChannelTab(RSSFeedContent.LAYERS, RSSFeedContent.LAYERS_DISPLAY);
            AddChannelTab(RSSFeedContent.MAPS, RSSFeedContent.MAPS_DISPLAY);
            // Each server becomes a menu item whose text mnuDistrict_Click reads back as the
            // server name.
            foreach (string ServerName in m_FeedContent.DistrictServerNames())
                mnuDistrictServer.DropDownItems.Add(ServerName, null, new EventHandler(this.mnuDistrict_Click));
            MarkCurrentDistrict();
            // Syncs the current channel with the selected tab before any double-click can read it.
            m_FeedContent.CurrentChannelName = tabChannels.SelectedTab.Name;
        }

        private void wndEGISGateway_Load(object sender, EventArgs e)
        {
            try
            {
                // Before the first read, so that items dated after the last use are new.
                NewItems.SetUsedOnDates();
                // Loads every channel into its list; the bold new-item marks depend on the dates
                // set just above.
                ReadChannels();
                m_FeedContent.ShowChannelsWithErrors();
                m_FeedContent.ShowNewItemCounts();
            }
            catch (Exception fError)
            {
                GenUtil.ShowError(fError);
            }
        }

        private void mnuRefreshContent_Click(object sender, EventArgs e)
        {
            try
            {
                RefreshContent();
            }
            catch (Exception fError)
            {
                GenUtil.ShowError(fError);
            }
        }

        private void mnuDistrict_Click(object sender, EventArgs e)
        {
            try
            {
                // The clicked menu item's text is the server name; the check mark is then moved
                // and the content reloaded from that server.
                m_FeedContent.CurrentDistrictServer = ((ToolStripItem)sender).Text;
                MarkCurrentDistrict();
                RefreshContent();
            }
            catch (Exception fError)
            {
                GenUtil.ShowError(fError);
            }
        }

        private void tabChannels_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Keeps the current channel in step with the visible tab, which decides what a
            // double-click does.
            m_FeedContent.CurrentChannelName = tabChannels.SelectedTab.Name;
        }

        /// <summary>
        /// A layer is added to the focus map; a map is opened as the document.
        /// </summary>
        private void lstItems_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                ListView ItemList = (ListView)sender;
                // With no row selected nothing happens; otherwise only the first selected row is
                // used.
                if (ItemList.SelectedItems.Count == 0) return;
                // Tag holds the RssItem set by ReadChannels.
                RssItem item = (RssItem)ItemList.SelectedItems[0].Tag;
                // Announcement rows fall through both branches and do nothing.
                if (m_FeedContent.CurrentChannelName == RSSFeedContent.LAYERS)
                {
                    ILayerFile LayerFile = new LayerFileClass();
                    LayerFile.Open(DownloadToTempFile(item.Link, "Layer", "lyr"));
                    // AddLayers takes a layer enumeration, so the single layer is wrapped in one.
                    MyEnumLayer Layers = new MyEnumLayer();
                    Layers.Add(LayerFile.Layer);
                    ArcMap.Document.FocusMap.AddLayers(Layers, true);
                }
                else if (m_FeedContent.CurrentChannelName == RSSFeedContent.MAPS)
                {
                    ArcMap.Application.OpenDocument(DownloadToTempFile(item.Link, "Map", "mxd"));
                }
            }
            catch (Exception fError)
            {
                GenUtil.ShowError(fError);
            }
        }

        private string DownloadToTempFile(string URL, string BaseName, string Extension)
        {
            string FilePath = m_TempFiles.CreateTempFile(BaseName, Extension);
            // The download is synchronous on the UI thread; any network or file error propagates
            // to the caller's catch, which shows it.
            using (WebClient Client = new WebClient())
            {
                Client.DownloadFile(URL, FilePath);
            }
            return FilePath;
        }

        /// <summary>
        /// Checks only the menu item whose text equals the current server and clears the rest.
        /// </summary>
        private void MarkCurrentDistrict()
        {
            foreach (ToolStripMenuItem ServerItem in mnuDistrictServer.DropDownItems)
                ServerItem.Checked = ServerItem.Text == m_FeedContent.CurrentDistrictServer;
        }

        private void RefreshContent()
        {
            // Unlike the load path, this neither resets the last-use dates nor shows new-item
            // counts, so bold marks still compare with the time read at load.
            m_FeedContent.ClearFeeds();
            ReadChannels();
            m_FeedContent.ShowChannelsWithErrors();
        }

        /// <summary>
        /// Lists each channel's items with their dates, new items in bold and each description as
        /// the item's tooltip.
        /// </summary>
        private void ReadChannels()
        {
            foreach (TabPage ChannelPage in tabChannels.TabPages)
            {
                lblStatus.Text = m_Status.StartAction(ChannelPage.Text);
                // Repaints the status line at once, as the loop runs on the UI thread without
                // letting queued paints through.
                statusStrip1.Refresh();
                // The list view is the tab's only control, added by AddChannelTab.
                ListView ItemList = (ListView)ChannelPage.Controls[0];
                ItemList.Items.Clear();
                // A null channel leaves the tab's list empty.
                RssChannel Channel = m_FeedContent.GetChannelByName(ChannelPage.Name);
                if (Channel != null)
                {
                    foreach (RssItem item in Channel.Items)
                    {
                        ListViewItem Row = new ListViewItem(new string[] { item.Title, NewItems.GetPubDateStringDateOnly(item) });
                        Row.Tag = item;
                        // Descriptions of 100 characters or more may be split at whitespace into
                        // extra lines; shorter ones are left as they are.
                        Row.ToolTipText = GenUtil.AddNewLinesForTooltip(item.Description);
                        if (NewItems.IsNewItem(item))
                            Row.Font = new Font(ItemList.Font, FontStyle.Bold);
                        ItemList.Items.Add(Row);
                    }
                }
                lblStatus.Text = m_Status.EndAction(ChannelPage.Text);
            }
        }

        private void AddChannelTab(string ChannelName, string DisplayTitle)
        {
            ListView ItemList = new ListView();
            ItemList.Dock = DockStyle.Fill;
            ItemList.View = View.Details;
            ItemList.FullRowSelect = true;
            ItemList.ShowItemToolTips = true;
            ItemList.Columns.Add("Title", 220);
            ItemList.Columns.Add("Date", 80);
            ItemList.DoubleClick += new EventHandler(this.lstItems_DoubleClick);
            TabPage ChannelPage = new TabPage(DisplayTitle);
            // Name is the channel key used for lookups; the tab shows DisplayTitle.
            ChannelPage.Name = ChannelName;
            ChannelPage.Controls.Add(ItemList);
            tabChannels.TabPages.Add(ChannelPage);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.mnuOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuRefreshContent = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDistrictServer = new System.Windows.Forms.ToolStripMenuItem();
            this.tabChannels = new System.Windows.Forms.TabControl();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuOptions});
            this.menuStrip1.Name = "menuStrip1";
            // 
            // mnuOptions
            // 
            this.mnuOptions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuRefreshContent,
            this.mnuDistrictServer});
            this.mnuOptions.Name = "mnuOptions";
            this.mnuOptions.Text = "Options";
            // 
            // mnuRefreshContent
            // 
            this.mnuRefreshContent.Name = "mnuRefreshContent";
            this.mnuRefreshContent.Text = "Refresh Content";
            this.mnuRefreshContent.Click += new System.EventHandler(this.mnuRefreshContent_Click);
            // 
            // mnuDistrictServer
            // 
            this.mnuDistrictServer.Name = "mnuDistrictServer";
            this.mnuDistrictServer.Text = "District Server";
            // 
            // tabChannels
            // 
            this.tabChannels.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabChannels.Name = "tabChannels";
            this.tabChannels.SelectedIndexChanged += new System.EventHandler(this.tabChannels_SelectedIndexChanged);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatus});
            this.statusStrip1.Name = "statusStrip1";
            // 
            // lblStatus
            // 
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Text = ComplexStatus.READY_STATUS;
            // 
            // wndEGISGateway
            // 
            this.Controls.Add(this.tabChannels);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Name = "wndEGISGateway";
            this.Size = new System.Drawing.Size(320, 480);
            this.Load += new System.EventHandler(this.wndEGISGateway_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// The dockable window add-in that ArcMap creates: it creates the panel and hands its
        /// window to ArcMap.
        /// </summary>
        public class AddinImpl : ESRI.ArcGIS.Desktop.AddIns.DockableWindow
        {
            private wndEGISGateway m_windowUI;

            public AddinImpl()
            {
            }

            protected override IntPtr OnCreateChild()
            {
                m_windowUI = new wndEGISGateway();
                // Reading Handle creates the control's window if needed, and ArcMap hosts it as
                // the dockable window's child.
                return m_windowUI.Handle;
            }
        }
    }

    public class TempFileCollection
    {

        /// <summary>
        /// Holds every TempFile this collection creates; entries are never removed here.
        /// </summary>
        private ArrayList TempFiles = new ArrayList();

        public string CreateTempFile(string BaseName, string Extension)
        {
            TempFile temp = new TempFile(BaseName, Extension);
            TempFiles.Add(temp);
            // The caller receives only the file name; the TempFile object stays in the list.
            return temp.TempFileName();
        }
    }

    public class EGISGatewayChannel
    {
        public RssChannel Channel;
        public string ChannelTitle;
        public string ChannelDisplayTitle;
        public bool Failed;
        public bool Empty;

        public EGISGatewayChannel(string Title, string DisplayTitle)
        {
            Channel = null;
            ChannelTitle = Title;
            ChannelDisplayTitle = DisplayTitle;
            Failed = false;
            Empty = false;
        }
    }

}
