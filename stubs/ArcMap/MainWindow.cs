// Stand-in for ArcMap, the host program: a plain window with no GIS. It reads Config.esriaddinx
// beside the add-in (its own folder, or the folder given as its argument), loads the add-in
// library and does the host's part: startup object, command bars, buttons, extensions, dockable
// windows, and the document's events.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Desktop.AddIns;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using AddInButton = ESRI.ArcGIS.Desktop.AddIns.Button;

namespace ArcMapStandIn
{
    public class MainWindow : Form, IApplication, IMxApplication, IDockableWindowManager, ICommandBars
    {
        private const string WINDOW_MENU = "esriArcMapUI.MxWindowMenu";
        private readonly XNamespace m_ns;
        private readonly XElement m_ArcMap;
        private readonly Assembly m_Library;
        private readonly string m_Namespace;
        private readonly AddInEntryPoint m_StartupObject;
        private readonly Map m_Map = new Map();
        private readonly Document m_Document;
        private readonly Panel m_Body = new Panel();
        private readonly Timer m_UpdateTimer = new Timer();
        private readonly Dictionary<string, CommandBar> m_Bars = new Dictionary<string, CommandBar>();
        private readonly Dictionary<string, AddInButton> m_Buttons = new Dictionary<string, AddInButton>();
        private readonly Dictionary<string, DockWindow> m_Windows = new Dictionary<string, DockWindow>();

        public MainWindow(string addInFolder)
        {
            Size = new Size(1000, 700);
            m_Body.Dock = DockStyle.Fill;
            m_Map.Dock = DockStyle.Fill;
            m_Body.Controls.Add(m_Map);
            Controls.Add(m_Body);
            m_Document = new Document(this, m_Map);

            XElement config = XElement.Load(Path.Combine(addInFolder, "Config.esriaddinx"));
            m_ns = config.Name.Namespace;
            XElement addIn = config.Element(m_ns + "AddIn");
            m_ArcMap = addIn.Element(m_ns + "ArcMap");
            m_Library = Assembly.LoadFrom(Path.Combine(addInFolder, (string)addIn.Attribute("library")));
            m_Namespace = (string)addIn.Attribute("namespace");

            StatusStrip status = new StatusStrip();
            status.ShowItemToolTips = true;
            status.Items.Add(string.Format("Add-in {0} {1} {2}, by {3}, {4}, {5}", (string)config.Element(m_ns + "AddInID"),
                (string)config.Element(m_ns + "Name"), (string)config.Element(m_ns + "Version"), (string)config.Element(m_ns + "Author"),
                (string)config.Element(m_ns + "Company"), (string)config.Element(m_ns + "Date")));
            status.Items[0].ToolTipText = (string)config.Element(m_ns + "Description");
            Controls.Add(status);

            // The bars and their items come first: a button's constructor may look up its own item.
            object missing = Type.Missing;
            foreach (XElement toolbar in m_ArcMap.Element(m_ns + "Toolbars").Elements(m_ns + "Toolbar"))
            {
                ToolStrip strip = new ToolStrip();
                strip.Items.Add(new ToolStripLabel((string)toolbar.Attribute("caption")));
                CommandBar bar = new CommandBar(this, strip.Items, false);
                foreach (XElement item in toolbar.Element(m_ns + "Items").Elements())
                    bar.Add(new UIDClass { Value = (string)item.Attribute("refID") }, ref missing);
                m_Bars.Add((string)toolbar.Attribute("id"), bar);
                Controls.Add(strip);
            }
            ToolStripMenuItem file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("New", null, delegate { NewDocument(); });
            file.DropDownItems.Add("Open...", null, mnuOpen_Click);
            ToolStripMenuItem window = new ToolStripMenuItem("Window");
            m_Bars.Add(WINDOW_MENU, new CommandBar(this, window.DropDownItems, true));
            MainMenuStrip = new MenuStrip();
            MainMenuStrip.Items.AddRange(new ToolStripItem[] { file, window });
            Controls.Add(MainMenuStrip);

            Type startup = m_Library.GetTypes().First(t => t.IsDefined(typeof(StartupObjectAttribute), false));
            m_StartupObject = (AddInEntryPoint)Activator.CreateInstance(startup);
            m_StartupObject.Initialize(this);
            foreach (XElement button in Commands.Elements(m_ns + "Button"))
                m_Buttons.Add((string)button.Attribute("id"), (AddInButton)CreateDeclared(button));
            foreach (XElement extension in m_ArcMap.Element(m_ns + "Extensions").Elements(m_ns + "Extension"))
                if ((bool)extension.Attribute("autoLoad"))
                    ((Extension)CreateDeclared(extension)).OnStartup();
            NewDocument();

            // ArcMap asks each command about twice a second whether it is enabled and checked.
            m_UpdateTimer.Interval = 500;
            m_UpdateTimer.Tick += UpdateCommands;
            m_UpdateTimer.Start();
        }

        public IDocument Document
        {
            get { return m_Document; }
        }

        /// <summary>
        /// Only the window title, taken from the name after the last slash or backslash, and the
        /// focus map's layer list change here. This stub never reads the file at the path, unlike
        /// ArcMap, which loads the map document found there.
        /// </summary>
        public void OpenDocument(string path)
        {
            ShowDocument(path.Substring(path.LastIndexOfAny(new char[] { '/', '\\' }) + 1));
            m_Document.RaiseOpenDocument();
        }

        /// <summary>
        /// Here noRecurse and noCreate are ignored, and an id that is not an exact key in m_Bars
        /// gives null. Only the toolbars and the Window menu are kept by id. In ArcMap, noRecurse
        /// set to false also searches the menus nested inside the bars.
        /// </summary>
        public object Find(object identifier, bool noRecurse, bool noCreate)
        {
            CommandBar bar;
            return m_Bars.TryGetValue((string)((UID)identifier).Value, out bar) ? bar : null;
        }

        public IDockableWindow GetDockableWindow(UID identifier)
        {
            string id = (string)identifier.Value;
            DockWindow window;
            if (!m_Windows.TryGetValue(id, out window))
            {
                XElement declared = m_ArcMap.Element(m_ns + "DockableWindows").Elements(m_ns + "DockableWindow")
                    .FirstOrDefault(w => (string)w.Attribute("id") == id);
                if (declared == null)
                    return null;
                DockableWindow impl = (DockableWindow)CreateDeclared(declared);
                window = new DockWindow((string)declared.Attribute("caption"), Control.FromHandle(impl.OnCreateChild()));
                m_Body.Controls.Add(window);
                m_Windows.Add(id, window);
            }
            return window;
        }

        internal ToolStripItem NewItem(string id, bool menu)
        {
            XElement command = Commands.Elements(m_ns + "Button").First(c => (string)c.Attribute("id") == id);
            ToolStripItem item = menu ? new ToolStripMenuItem() : (ToolStripItem)new ToolStripButton();
            item.Name = id;
            item.Text = (string)command.Attribute("caption");
            item.Click += delegate { m_Buttons[id].OnClick(); };
            return item;
        }

        private XElement Commands
        {
            get { return m_ArcMap.Element(m_ns + "Commands"); }
        }

        private object CreateDeclared(XElement declared)
        {
            return Activator.CreateInstance(m_Library.GetType(m_Namespace + "." + (string)declared.Attribute("class"), true));
        }

        private void NewDocument()
        {
            ShowDocument("Untitled");
            m_Document.RaiseNewDocument();
        }

        private void ShowDocument(string name)
        {
            Text = name + " - ArcMap";
            m_Map.Items.Clear();
        }

        private void mnuOpen_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "ArcMap Documents (*.mxd)|*.mxd";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    OpenDocument(dialog.FileName);
            }
        }

        private void UpdateCommands(object sender, EventArgs e)
        {
            foreach (AddInButton button in m_Buttons.Values)
                button.OnUpdate();
            foreach (CommandBar bar in m_Bars.Values)
                foreach (ToolStripItem item in bar.Items)
                {
                    AddInButton button;
                    if (!m_Buttons.TryGetValue(item.Name, out button))
                        continue;
                    item.Enabled = button.Enabled;
                    if (item is ToolStripButton)
                        ((ToolStripButton)item).Checked = button.Checked;
                    if (item is ToolStripMenuItem)
                        ((ToolStripMenuItem)item).Checked = button.Checked;
                }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            e.Cancel = m_Document.RaiseBeforeCloseDocument();
            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            m_UpdateTimer.Stop();
            m_StartupObject.Shutdown();
            base.OnFormClosed(e);
        }

        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new MainWindow(args.Length > 0 ? args[0] : AppDomain.CurrentDomain.BaseDirectory));
        }
    }

    /// <summary>
    /// The one document; it stays the same object across New and Open, as ArcMap's does.
    /// </summary>
    class Document : IDocument, IMxDocument, IDocumentEvents_Event
    {
        public Document(ICommandBars commandBars, IMap focusMap)
        {
            CommandBars = commandBars;
            FocusMap = focusMap;
        }

        public ICommandBars CommandBars { get; private set; }
        public IMap FocusMap { get; private set; }
        public event IDocumentEvents_NewDocumentEventHandler NewDocument;
        public event IDocumentEvents_OpenDocumentEventHandler OpenDocument;
        public event IDocumentEvents_BeforeCloseDocumentEventHandler BeforeCloseDocument;

        internal void RaiseNewDocument()
        {
            NewDocument?.Invoke();
        }

        internal void RaiseOpenDocument()
        {
            OpenDocument?.Invoke();
        }

        internal bool RaiseBeforeCloseDocument()
        {
            return BeforeCloseDocument != null && BeforeCloseDocument();
        }
    }

    /// <summary>
    /// The focus map: the names of its layers, listed in the main window.
    /// </summary>
    class Map : ListBox, IMap
    {
        /// <summary>
        /// Here autoArrange is ignored, and each layer's name is appended in the order the
        /// enumeration yields it. In ArcMap, autoArrange set to true places the added layers by
        /// their type.
        /// </summary>
        public void AddLayers(IEnumLayer layers, bool autoArrange)
        {
            layers.Reset();
            try
            {
                for (ILayer layer = layers.Next(); layer != null; layer = layers.Next())
                    Items.Add(layer.Name);
            }
            catch (COMException e) when (e.ErrorCode == 1)
            {
                // S_FALSE: COM turns it into the end of the enumeration.
            }
        }
    }

    /// <summary>
    /// A menu or a toolbar: the items whose Name is the command's id.
    /// </summary>
    class CommandBar : ICommandBar
    {
        private readonly MainWindow m_Host;
        private readonly bool m_Menu;
        public readonly ToolStripItemCollection Items;

        public CommandBar(MainWindow host, ToolStripItemCollection items, bool menu)
        {
            m_Host = host;
            Items = items;
            m_Menu = menu;
        }

        /// <summary>
        /// Here noRecurse is ignored, and only the bar's own items are searched, never the items of
        /// nested menus. In ArcMap, noRecurse set to false also searches submenus.
        /// </summary>
        public ICommandItem Find(object identifier, bool noRecurse)
        {
            ToolStripItem[] found = Items.Find((string)((UID)identifier).Value, false);
            return found.Length > 0 ? new CommandItem(found[0], Items) : null;
        }

        /// <summary>
        /// Here index is ignored, and the new item is always appended to the end of the bar. In
        /// ArcMap, index gives the position at which the item is inserted.
        /// </summary>
        public ICommandItem Add(UID identifier, ref object index)
        {
            ToolStripItem item = m_Host.NewItem((string)identifier.Value, m_Menu);
            Items.Add(item);
            return new CommandItem(item, Items);
        }
    }

    class CommandItem : ICommandItem
    {
        private readonly ToolStripItem m_Item;
        private readonly ToolStripItemCollection m_Bar;

        public CommandItem(ToolStripItem item, ToolStripItemCollection bar)
        {
            m_Item = item;
            m_Bar = bar;
        }

        public object FaceID
        {
            get { return m_Item.Image; }
            set { m_Item.Image = (Image)value; }
        }

        /// <summary>
        /// A group begins with a separator before the item.
        /// </summary>
        public bool Group
        {
            get
            {
                int i = m_Bar.IndexOf(m_Item);
                return i > 0 && m_Bar[i - 1] is ToolStripSeparator;
            }
            set
            {
                if (value && !Group)
                    m_Bar.Insert(m_Bar.IndexOf(m_Item), new ToolStripSeparator());
                else if (!value && Group)
                    m_Bar.RemoveAt(m_Bar.IndexOf(m_Item) - 1);
            }
        }
    }

    /// <summary>
    /// Docks the add-in's control on the left of the main window, hidden until shown.
    /// </summary>
    class DockWindow : GroupBox, IDockableWindow
    {
        private bool m_Shown;

        public DockWindow(string caption, Control child)
        {
            Text = caption;
            Dock = DockStyle.Left;
            Width = 340;
            Visible = false;
            child.Dock = DockStyle.Fill;
            Controls.Add(child);
        }

        public bool IsVisible()
        {
            return m_Shown;
        }

        public void Show(bool show)
        {
            m_Shown = show;
            Visible = show;
        }
    }
}
