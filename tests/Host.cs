using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ArcMapStandIn;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using Microsoft.Win32;
using Xunit;

namespace EGISGatewayAddIn.Tests
{
    /// <summary>
    /// One ArcMap stand-in for all tests, loading the add-in through its real Config.esriaddinx,
    /// on feeds that the tests write and a config/config.csv that points at them.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// Stored in the registry as the last-use date. Feed items dated 2099 fall after it and
        /// items dated 2001 before it, which is how the panel tests tell new items (shown bold)
        /// from old ones.
        /// </summary>
        public static readonly DateTime LastUsed = new DateTime(2020, 1, 1, 12, 0, 0);
        public readonly string FeedFolder = Path.Combine(Path.GetTempPath(), "egis-feeds-" + Guid.NewGuid().ToString("N"));
        public readonly MainWindow Window;
        public readonly List<string> StartBoxes;

        public Host()
        {
            Directory.CreateDirectory(FeedFolder);
            WriteAnnouncements();
            // "Road centerlines." repeated 12 times makes a 24-word description, long enough for
            // the tooltip to get line breaks. The link is the file URI of Roads.lyr, whose text
            // "Roads layer" becomes the layer name.
            WriteFeed("PRIVONOR-Layers", Item("Roads", string.Join(" ", Enumerable.Repeat("Road centerlines.", 12)), WriteData("Roads.lyr", "Roads layer"), 2099));
            WriteFeed("PRIVONOR-Maps", Item("Overview", "The district.", WriteData("Overview.mxd", "Overview map"), 2001));
            WriteFeed("SECOND-Announcements", Item("Second news", "Of the second district.", null, 2001));
            // The second server's Layers and Maps feeds have no items. OFFLINE gets no files at
            // all, so all three of its feeds fail to read.
            WriteFeed("SECOND-Layers");
            WriteFeed("SECOND-Maps");
            // Writes a header row followed by one row per server, so three rows of four quoted
            // fields.
            File.WriteAllText(Path.Combine(GenUtil.AssemblyDirectory, "config", "config.csv"),
                "\"Server\",\"Announcements\",\"Layers\",\"Maps\"\n" + Row("PRIVONOR") + Row("SECOND") + Row("OFFLINE"));
            // These values are set before the window is built, so they are already in place when
            // the add-in starts.
            Registry.CurrentUser.CreateSubKey(@"Software\\PRIVONOR\SELLANO EGIS Gateway\RSS").SetValue("DEFAULT_SERVER", RSSFeedContent.DEFAULT_SERVER);
            Registry.CurrentUser.CreateSubKey(@"Software\\PRIVONOR\SELLANO EGIS Gateway\Used").SetValue("LastUsedDate", LastUsed.ToString());
            MainWindow window = null;
            // The window is captured through the lambda, because Close returns only the list of
            // boxes.
            StartBoxes = Boxes.Close(() => window = new MainWindow(GenUtil.AssemblyDirectory));
            Window = window;
        }

        public IDockableWindow DockWindow
        {
            // The host creates the dockable window on the first call and caches it by id, so every
            // call returns the same object.
            get { return Window.GetDockableWindow(new UIDClass { Value = ThisAddIn.IDs.wndEGISGateway }); }
        }

        public wndEGISGateway Panel
        {
            // The DockWindow holds the add-in's control as its only child, so Controls[0] is the
            // panel.
            get { return (wndEGISGateway)((Control)DockWindow).Controls[0]; }
        }

        public ToolStripMenuItem Menu(string text)
        {
            return Window.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == text);
        }

        public ToolStripItem ToolbarItem(string id)
        {
            // Single throws if the id is on no toolbar or on more than one.
            return Window.Controls.OfType<ToolStrip>().SelectMany(s => s.Items.Find(id, false)).Single();
        }

        /// <summary>
        /// Lets the host's timer ask the commands for their state.
        /// </summary>
        public void Update()
        {
            // Sleeping 600 ms, longer than the host's 500 ms timer interval, means a Tick is due;
            // DoEvents then runs that Tick on this thread.
            Thread.Sleep(600);
            Application.DoEvents();
        }

        /// <summary>
        /// The first district's announcements: one dated after the last use, one before, one undated.
        /// </summary>
        public void WriteAnnouncements()
        {
            WriteFeed("PRIVONOR-Announcements", Item("Future news", "Dated after the last use.", null, 2099),
                Item("Old news", "Dated before it.", null, 2001), Item("Undated news", "Not dated.", null, 0));
        }

        public void WriteFeed(string name, params string[] items)
        {
            File.WriteAllText(Path.Combine(FeedFolder, name + ".xml"), "<rss version=\"2.0\"><channel><title>" + name
                + "</title><link>http://localhost/</link><description>" + name + "</description>" + string.Concat(items) + "</channel></rss>");
        }

        /// <summary>
        /// An item dated 1 June of the year, or with no date for year 0.
        /// </summary>
        public static string Item(string title, string description, string link, int year)
        {
            // Local midnight is converted to UTC before formatting, because the "r" (RFC 1123)
            // format always writes GMT.
            return "<item><title>" + title + "</title><description>" + description + "</description>"
                + (link == null ? "" : "<link>" + link + "</link>")
                + (year == 0 ? "" : "<pubDate>" + new DateTime(year, 6, 1).ToUniversalTime().ToString("r") + "</pubDate>") + "</item>";
        }

        private string WriteData(string name, string text)
        {
            string path = Path.Combine(FeedFolder, name);
            File.WriteAllText(path, text);
            return new Uri(path).AbsoluteUri;
        }

        private string Row(string server)
        {
            // For example, Row("SECOND") gives "SECOND" followed by three quoted paths, each of
            // the form FeedFolder/SECOND-<channel>.xml, ending in a newline.
            return "\"" + server + "\"," + string.Join(",", new[] { "Announcements", "Layers", "Maps" }
                .Select(channel => "\"" + Path.Combine(FeedFolder, server + "-" + channel + ".xml") + "\"")) + "\n";
        }
    }

    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<Host>
    {
    }

    static class Boxes
    {
        /// <summary>
        /// Finds the message box's form class and its text field through private WinForms members,
        /// which is how the closer recognises the boxes and reads what they say.
        /// </summary>
        private static readonly FieldInfo s_Text = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
            .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly List<string> s_Shown = new List<string>();
        private static readonly System.Windows.Forms.Timer s_Closer = new System.Windows.Forms.Timer();

        static Boxes()
        {
            // Every message box is closed, also one that no test expects, so that none blocks the run.
            s_Closer.Interval = 50;
            s_Closer.Tick += delegate
            {
                // The list is copied first because closing a form changes Application.OpenForms
                // during the loop.
                foreach (Form box in Application.OpenForms.OfType<Form>().Where(f => f.GetType() == s_Text.DeclaringType).ToList())
                {
                    s_Shown.Add(box.Text + ": " + s_Text.GetValue(box));
                    box.Close();
                }
            };
            s_Closer.Start();
        }

        /// <summary>
        /// Runs the action; returns "caption: text" of each message box that it showed.
        /// </summary>
        public static List<string> Close(Action action)
        {
            // A box's modal loop still runs this thread's timer ticks, so each box is closed and
            // recorded while the action runs. The copy returned is not affected by later calls
            // that clear the shared list.
            s_Shown.Clear();
            action();
            return new List<string>(s_Shown);
        }
    }
}
