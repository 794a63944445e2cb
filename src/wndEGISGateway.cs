using Rss;
using System.Collections;

namespace EGISGatewayAddIn
{
    /// <summary>
    /// Keeps each TempFile in the list, so every one lives as long as the collection.
    /// </summary>
    public class TempFileCollection
    {

        private ArrayList TempFiles = new ArrayList();

        public string CreateTempFile(string BaseName, string Extension)
        {
            TempFile temp = new TempFile(BaseName, Extension);
            TempFiles.Add(temp);
            return temp.TempFileName();
        }
    }

    /// <summary>
    /// Channel stays null and both flags false until a load sets them.
    /// </summary>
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
