/*
 * Supplies the contents of three fixed RSS channels (announcements, layers, maps) from one of
 * several district servers. The per-server feed URLs come from config/config.csv beside the
 * assembly and are loaded once by the constructor. The chosen server is kept in the current user's
 * registry so it survives restarts. GetChannelByName reads a channel the first time it is asked
 * for and caches the result, a failure or an empty placeholder, in the channel's record;
 * ClearFeeds wipes that cache so the next request reads again. ShowChannelsWithErrors and
 * ShowNewItemCounts only report on what is cached, so they are meant to run after the channels
 * have been requested.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.IO;
using Rss;
using System.Windows.Forms;
using Microsoft.Win32;

namespace EGISGatewayAddIn
{
    class RSSFeedContent
    {
        /// <summary>
        /// The channel records must exist before anything asks for a channel. The server chosen
        /// from the registry is not checked against the servers loaded from the CSV, so an unknown
        /// name only shows up later, when a URL is looked up.
        /// </summary>
        public RSSFeedContent()
        {
            try
            {                
                m_Channels = new ArrayList(NUM_CHANNELS);

                EGISGatewayChannel channelRec1 = new EGISGatewayChannel(RSSFeedContent.ANNOUNCEMENTS,          RSSFeedContent.ANNOUNCEMENTS_DISPLAY);
                EGISGatewayChannel channelRec2 = new EGISGatewayChannel(RSSFeedContent.LAYERS,                 RSSFeedContent.LAYERS_DISPLAY);
                EGISGatewayChannel channelRec3 = new EGISGatewayChannel(RSSFeedContent.MAPS,                   RSSFeedContent.MAPS_DISPLAY);
                
                m_Channels.Add(channelRec1);
                m_Channels.Add(channelRec2);
                m_Channels.Add(channelRec3);

                LoadFeedInformation();
                m_currentDistrictServer = GetInitialDistrict();
            }
            catch (Exception fError)
            {
                GenUtil.ShowError(fError);
            }
        }

        /// <summary>
        /// Reset all Channel variables.  This indicates to the
        /// ReadChannel function that the feeds have either not yet been
        /// read or have been refreshed by clicking the Refresh option
        /// in the Options menu.
        /// </summary>
        public void ClearFeeds()
        {
            try
            {
                //Reset all Channel objects and all Channel Failed flags.
                for (int i = 0; i < m_Channels.Count; i++)
                {
                    EGISGatewayChannel r = (EGISGatewayChannel)m_Channels[i];
                    r.Channel = null;
                    // Clearing Failed as well lets a channel that failed before be read again;
                    // without it GetChannelByName would keep returning null for that channel.
                    r.Failed = false;
                    r.Empty = false;
                }
            }
            catch (Exception fError)
            {
                GenUtil.ShowError(fError);
            }
        }

        /// <summary>
        /// After first reading the channel, check all channels to see if any
        /// of them failed to read.  For any problem channels, show an error
        /// msg box with the channel name.
        /// </summary>
        public void ShowChannelsWithErrors()
        {
            try
            {
                bool FoundAValidChannel = false;
                ArrayList FailedFeedChannelNames = new ArrayList(NUM_CHANNELS);
                for (int i = 0; i < m_Channels.Count; i++)
                {
                    EGISGatewayChannel r = (EGISGatewayChannel)m_Channels[i];
                    // A channel that was never requested still has a null Channel, so it is listed
                    // as failed too.
                    if (r.Failed || r.Channel == null)
                    {
                        FailedFeedChannelNames.Add(r.ChannelTitle);
                    }
                    // Empty is only set when a placeholder channel was read, so a failed or unread
                    // channel still counts as found here. The warning below appears only when
                    // every channel is a placeholder.
                    if (!r.Empty)
                    {
                        FoundAValidChannel = true;
                    }
                }
                if (FailedFeedChannelNames.Count > 0)
                {
                    System.Text.StringBuilder ErrMsg= new System.Text.StringBuilder();
                    // With Layers and Maps failing, the list line reads "Layers, Maps" and sits
                    // between the two warning sentences and the retry hint.
                    ErrMsg.Append(ERR_MSG_PART1 + ERR_MSG_PART2 + System.Environment.NewLine + System.Environment.NewLine);
                    bool NotFirstChannel = false;
                    foreach (string NextFailedChannel in FailedFeedChannelNames)
                    {
                        if (NotFirstChannel)
                            ErrMsg.Append(", ");
                        ErrMsg.Append(NextFailedChannel);
                        NotFirstChannel = true;
                    }
                    ErrMsg.Append(System.Environment.NewLine + ERR_MSG_PART3);
                    MessageBox.Show(ErrMsg.ToString());
                }
                if (!FoundAValidChannel)
                {
                    MessageBox.Show("Warning: No feeds were found on the '" + this.CurrentDistrictServer + "' server.  Please contact your system administrator.");
                }
            }
            catch (Exception fError)
            {
                GenUtil.ShowError(fError);
            }
        }

        /// <summary>
        /// Builds one message listing how many new items each channel has, using NewItems on the
        /// cached channel. It shows the message only when at least one count is above zero and
        /// shows nothing otherwise.
        /// </summary>
        public void ShowNewItemCounts()
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append(MSG_FOUND_NEW_ITEMS1 + System.Environment.NewLine);
                bool FoundNewItems = false;
                for (int i = 0; i < m_Channels.Count; i++)
                {
                    EGISGatewayChannel r = (EGISGatewayChannel)m_Channels[i];
                    ArrayList theNewitems = NewItems.GetNewItemsFromChannel(r.Channel);
                    int howManyFound = theNewitems.Count;
                    if (howManyFound > 0)
                    {
                        FoundNewItems = true;
                        // For example, a count of 2 in the layers channel adds the line "2 new
                        // Layers".
                        sb.Append(System.Environment.NewLine + howManyFound.ToString() + " new " + r.ChannelDisplayTitle);
                    }
                }
                sb.Append(System.Environment.NewLine + System.Environment.NewLine + MSG_FOUND_NEW_ITEMS2);
                if( FoundNewItems )
                System.Windows.Forms.MessageBox.Show(sb.ToString(), MSG_FOUND_NEW_CAPTION);
            }
            catch (Exception fError)
            {
                GenUtil.ShowError(fError);
            }
        }

        /// <summary>
        /// Finds the record whose ChannelTitle equals the name, reads the feed on first use and
        /// returns the cached channel. An unknown name returns null without reading anything.
        /// </summary>
        public RssChannel GetChannelByName(string ChannelName)
        {
            try
            {
                RssChannel theChannel = null;
                foreach (EGISGatewayChannel r in m_Channels)
                {
                    if (r.ChannelTitle == ChannelName)
                    {
                        // A read happens only while nothing is cached and no earlier read failed,
                        // so each channel is fetched at most once until ClearFeeds.
                        if (r.Channel == null && !r.Failed)
                        {
                            r.Channel = this.ReadChannel(ChannelName);
                            if (r.Channel == null)
                            {
                                r.Failed = true;
                            }
                            else
                            {
                                // A channel carrying the placeholder description from ReadChannel
                                // is marked Empty instead of failed.
                                if (r.Channel.Description == RSSFeedContent.EMPTY_CHANNEL_DESCRIPTION)
                                {
                                    r.Empty = true;
                                }
                            }
                        }
                        theChannel = r.Channel;
                        break;
                    }
                }
                return theChannel;
            }
            catch (Exception fError)
            {
                GenUtil.ShowError(fError);
                return null;
            }
        }

        /// <summary>
        /// Only stored here; nothing in this class reads it.
        /// </summary>
        public string CurrentChannelName
        {
            get { return m_currentChannelName; }
            set { m_currentChannelName = value; }
        }

        /// <summary>
        /// Returns the same list the CSV loader filled, in file row order, not a copy.
        /// </summary>
        public List<string> DistrictServerNames()
        {
            return m_DistrictServerNames;
        }

        public string CurrentDistrictServer
        {
            get
            {
                return m_currentDistrictServer;
            }
            set
            {
                try
                {
                    // The field is set before the registry write, so the new server is used for
                    // this session even if saving it fails.
                    m_currentDistrictServer = value;
                    // CreateSubKey opens the key, or creates it on first save. GetInitialDistrict
                    // reads this value on the next start.
                    RegistryKey keyRSS = Registry.CurrentUser.CreateSubKey(REG_KEY_RSS);
                    keyRSS.SetValue(REG_KEY_VALUE_NAME_DEFAULT_SERVER, value);
                    keyRSS.Close();
                }
                catch (Exception fError)
                {
                    GenUtil.ShowError(fError);
                }
            }
        }


        /// <summary>
        /// Gives GetChannelByName one of three outcomes. It returns null for an invalid name or a
        /// feed that can't be read, a placeholder channel when the URL lookup itself failed, or
        /// else the feed's first channel.
        /// </summary>
        private RssChannel ReadChannel(string ChannelName)
        {
            try
            {
                RssChannel theChannel;

                string strRSSFeedURL = GetRSSFeedURL(ChannelName);

                // An empty URL only comes from an unknown channel name, since empty config cells
                // are replaced by the defaults.
                if (strRSSFeedURL == "") return null;

                // A null URL means GetRSSFeedURL threw, for instance because the current server is
                // not in the CSV. The channel is then treated as empty rather than failed.
                if (strRSSFeedURL == null)
                {
                    theChannel = new RssChannel();
                    theChannel.Description = RSSFeedContent.EMPTY_CHANNEL_DESCRIPTION;
                    return theChannel;
                }
                RssFeed theFeed;
                try
                {
                    theFeed = RssFeed.Read(strRSSFeedURL);
                }
                catch
                {
                    MessageBox.Show("Failed to read the RSS feed: " + strRSSFeedURL);
                    return null;
                }
                // A feed with no channels yields null here, which GetChannelByName records as
                // failed.
                theChannel = this.ExtractChannelFromFeed(theFeed);
                return theChannel;
            }
            catch (Exception fError)
            {
                GenUtil.ShowError(fError);
                return null;
            }
        }


        /// <summary>
        /// Maps the channel name to its position in the server's URL list and to its built-in
        /// fallback URL. The positions are announcements 0, layers 1 and maps 2, matching CSV
        /// columns two to four.
        /// </summary>
        private string GetRSSFeedURL(string ChannelName)
        {
            try
            {
                string strURL = "";

                string defaultURL = "";
                int myindex = -1;
                switch (ChannelName)
                {
                    case RSSFeedContent.ANNOUNCEMENTS:
                        defaultURL = DEFAULT_ANNOUNCEMENTS_URL;
                        myindex = 0;
                        break;
                    case RSSFeedContent.LAYERS:
                        defaultURL = DEFAULT_LAYERS_URL;
                        myindex = 1;
                        break;
                    case RSSFeedContent.MAPS:
                        defaultURL = DEFAULT_MAPS_URL;
                        myindex = 2;
                        break;
                    default:
                        MessageBox.Show("Warning, invalid channel name: " + ChannelName);
                        return "";
                }

                // Throws if the current server has no CSV row; the catch below then returns null.
                List<string> myList = m_URLs_Dict[m_currentDistrictServer];
                strURL = myList[myindex];

                // An empty URL falls back to the built-in default.
                if (strURL == "")
                {
                    strURL = defaultURL;
                    MessageBox.Show("Warning, the '" + ChannelName + "' RSS URL lookup failed.  I will use the default RSS feed: " + strURL);
                }
                return strURL;
            }
            catch (Exception fError)
            {
                GenUtil.ShowError(fError);
                return null;
            }
        }

        /// <summary>
        /// Falls back to DEFAULT_SERVER when the key or value is missing or the value is empty.
        /// </summary>
        private string GetInitialDistrict()
        {
            try
            {
                string strDistrict = "";
                RegistryKey keyRSS = Registry.CurrentUser.OpenSubKey(REG_KEY_RSS, false);
                if (keyRSS != null)
                {
                    try
                    {
                        // The inner catch stops a value that isn't a string, which makes the cast
                        // throw, from aborting the method; the default is then used.
                        strDistrict = (string)keyRSS.GetValue(REG_KEY_VALUE_NAME_DEFAULT_SERVER);
                    }
                    catch
                    {
                    }
                    keyRSS.Close();
                }
                if (strDistrict == "" || strDistrict == null)
                {
                    strDistrict = DEFAULT_SERVER;
                }
                return strDistrict;
            }
            catch (Exception fError)
            {
                GenUtil.ShowError(fError);
                return null;
            }
        }

        /// <summary>
        /// Returns the first channel in the feed, or null when the feed has none.
        /// </summary>
        private RssChannel ExtractChannelFromFeed(RssFeed myFeed)
        {
            try
            {
                RssChannel theChannel = null;
                foreach (RssChannel aChannel in myFeed.Channels)
                {
                    theChannel = aChannel;
                    break;
                }
                return theChannel;
            }
            catch (Exception fError)
            {
                GenUtil.ShowError(fError);
                return null;
            }
        }


        /// <summary>
        /// Rebuilds both the URL dictionary and the server name list from scratch. The first line
        /// is a header and is never parsed.
        /// </summary>
        private void LoadFeedInformation()
        {
            TextReader tr = null;
            try
            {
                m_URLs_Dict = new Dictionary<string, List<string>>();
                m_DistrictServerNames = new List<string>();

                string sLine;
                string CSV_Config_FullPath = GenUtil.AssemblyDirectory + "/config/config.csv";
                tr = new StreamReader(CSV_Config_FullPath);
                bool FirstLine = true;
                while ((sLine = tr.ReadLine()) != null)
                {
                    if (FirstLine)
                    {
                        FirstLine = false;
                    }
                    else
                    {
                        // Each row needs four double-quoted, comma-separated fields, with spaces
                        // allowed around the quotes and commas. For example, "North","a","b","c"
                        // maps North to [a, b, c].
                        System.Text.RegularExpressions.Regex theReg = new System.Text.RegularExpressions.Regex("^\\s*\"\\s*(.+)\\s*\"\\s*,\\s*\"\\s*(.+)\\s*\"\\s*,\\s*\"\\s*(.+)\\s*\"\\s*,\\s*\"\\s*(.+)\\s*\"\\s*$");
                        System.Text.RegularExpressions.Match myMatch = theReg.Match(sLine);
                        // A blank or malformed line is skipped.
                        if (!myMatch.Success) continue;
                        string ServerName = myMatch.Groups[1].Value;
                        string ColVal1 = myMatch.Groups[2].Value;
                        string ColVal2 = myMatch.Groups[3].Value;
                        string ColVal3 = myMatch.Groups[4].Value;

                        List<string> myURLsList = new List<string>();
                        myURLsList.Add(ColVal1);
                        myURLsList.Add(ColVal2);
                        myURLsList.Add(ColVal3);
                        // Add throws on a duplicate server name. The catch then stops loading, so
                        // only the rows before it are kept.
                        m_URLs_Dict.Add(ServerName, myURLsList);
                        // Names are added in file order, and only after the dictionary insert
                        // succeeds.
                        m_DistrictServerNames.Add(ServerName);
                    }
                }
            }
            catch (Exception fError)
            {
                GenUtil.ShowError(fError);
            }
            finally
            {
                // Closes the reader even when reading a line or an insert throws.
                if (tr != null) tr.Close();
            }
        }

        /// <summary>
        /// Holds one EGISGatewayChannel per channel, created by the constructor in announcements,
        /// layers, maps order.
        /// </summary>
        private ArrayList m_Channels;

        /// <summary>
        /// These names are matched against ChannelTitle in GetChannelByName and in the switch of
        /// GetRSSFeedURL, so the two must stay equal.
        /// </summary>
        public const string ANNOUNCEMENTS = "Announcements";
        public const string LAYERS = "Layers";
        public const string MAPS = "Maps";
        /// <summary>
        /// Display titles used in the new-items message.
        /// </summary>
        public const string ANNOUNCEMENTS_DISPLAY = "Announcements";
        public const string LAYERS_DISPLAY = "Layers";
        public const string MAPS_DISPLAY = "Maps";
        /// <summary>
        /// Description written into placeholder channels and compared in GetChannelByName to set
        /// Empty.
        /// </summary>
        public const string EMPTY_CHANNEL_DESCRIPTION = "Empty Channel";

        private string m_currentChannelName;
        private List<string> m_DistrictServerNames;

        private string m_currentDistrictServer;
        /// <summary>
        /// The key is the server name from the first CSV column; the value is its three feed URLs
        /// in channel order.
        /// </summary>
        private Dictionary<string, List<string>> m_URLs_Dict;
        private const string REG_KEY_RSS = @"Software\\PRIVONOR\SELLANO EGIS Gateway\RSS";
        private const string REG_KEY_VALUE_NAME_DEFAULT_SERVER = "DEFAULT_SERVER";

        /// <summary>
        /// Initial capacity for the channel lists.
        /// </summary>
        private const int NUM_CHANNELS = 3;
        /// <summary>
        /// Fallback URLs used when a server's CSV cell for that channel is empty.
        /// </summary>
        private const string DEFAULT_ANNOUNCEMENTS_URL = @"http://gis.district.example:7777/pls/apex/f?p=124:1:0:APPLICATION_PROCESS=rss:::G_CHANNEL:announcement";
        private const string DEFAULT_LAYERS_URL = @"http://gis.district.example:7777/pls/apex/f?p=124:1:0:APPLICATION_PROCESS=rss:::G_CHANNEL:layer";
        private const string DEFAULT_MAPS_URL = @"http://gis.district.example:7777/pls/apex/f?p=124:1:0:APPLICATION_PROCESS=rss:::G_CHANNEL:map";
        /// <summary>
        /// Server used when the registry holds no choice.
        /// </summary>
        public const string DEFAULT_SERVER = "PRIVONOR";
        private const string ERR_MSG_PART1 = "Warning: EGIS Gateway was unable to read some content from the EGIS Gateway Server.";
        private const string ERR_MSG_PART2 = "  The following channels could not be read: ";
        private const string ERR_MSG_PART3 = "Please try again later by clicking 'Refresh Content' on the Options menu.";
        private const string MSG_FOUND_NEW_ITEMS1 = "Several new items have been added since your last visit to EGIS Gateway:";
        private const string MSG_FOUND_NEW_ITEMS2 = "(New Items Appear in Bold.)";
        private const string MSG_FOUND_NEW_CAPTION = "EGIS Gateway: New Items Found";
        private const string MSG_DID_NOT_FIND = "No new items have been added since your last visit to EGIS Gateway.";

    }
}
