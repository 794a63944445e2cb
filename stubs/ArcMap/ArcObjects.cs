// Stand-in for the ArcObjects and add-in types of ArcMap that the add-in calls: only those
// members, in the namespaces that it imports. MainWindow.cs is the host that implements them.
using System;
using System.Collections;
using System.Drawing;

namespace ESRI.ArcGIS.esriSystem
{
    public interface UID
    {
        object Value { get; set; }
    }

    public class UIDClass : UID
    {
        public object Value { get; set; }
    }

    public interface ISet
    {
        void Add(object unk);
        void Reset();
        object Next();
    }

    /// <summary>
    /// Keeps the objects in the order added; Next returns null past the last one.
    /// </summary>
    public class SetClass : ISet
    {
        private ArrayList m_Items = new ArrayList();
        private int m_Position;

        public void Add(object unk)
        {
            m_Items.Add(unk);
        }

        public void Reset()
        {
            m_Position = 0;
        }

        public object Next()
        {
            return m_Position < m_Items.Count ? m_Items[m_Position++] : null;
        }
    }
}

namespace ESRI.ArcGIS.Framework
{
    using ESRI.ArcGIS.esriSystem;

    public interface IApplication
    {
        IDocument Document { get; }
        void OpenDocument(string path);
    }

    public interface IDocument
    {
        ICommandBars CommandBars { get; }
    }

    public interface ICommandBars
    {
        /// <summary>
        /// Returns the command bar of that id, or null.
        /// </summary>
        object Find(object identifier, bool noRecurse, bool noCreate);
    }

    public interface ICommandBar
    {
        ICommandItem Find(object identifier, bool noRecurse);
        ICommandItem Add(UID identifier, ref object index);
    }

    public interface ICommandItem
    {
        object FaceID { get; set; }
        bool Group { get; set; }
    }

    public interface IDockableWindowManager
    {
        IDockableWindow GetDockableWindow(UID identifier);
    }

    public interface IDockableWindow
    {
        bool IsVisible();
        void Show(bool show);
    }
}

namespace ESRI.ArcGIS.ArcMapUI
{
    using ESRI.ArcGIS.Carto;

    public interface IMxApplication
    {
    }

    public interface IMxDocument
    {
        IMap FocusMap { get; }
    }

    public delegate void IDocumentEvents_NewDocumentEventHandler();
    public delegate void IDocumentEvents_OpenDocumentEventHandler();
    public delegate bool IDocumentEvents_BeforeCloseDocumentEventHandler();

    public interface IDocumentEvents_Event
    {
        event IDocumentEvents_NewDocumentEventHandler NewDocument;
        event IDocumentEvents_OpenDocumentEventHandler OpenDocument;
        /// <summary>
        /// A handler that returns true keeps the document open.
        /// </summary>
        event IDocumentEvents_BeforeCloseDocumentEventHandler BeforeCloseDocument;
    }
}

namespace ESRI.ArcGIS.Carto
{
    public interface ILayer
    {
        string Name { get; }
    }

    public interface IEnumLayer
    {
        void Reset();
        ILayer Next();
    }

    public interface IMap
    {
        void AddLayers(IEnumLayer layers, bool autoArrange);
    }

    public interface ILayerFile
    {
        void Open(string path);
        ILayer Layer { get; }
    }

    /// <summary>
    /// A layer file here is plain text: its text is the layer's name.
    /// </summary>
    public class LayerFileClass : ILayerFile, ILayer
    {
        public string Name { get; private set; }

        public ILayer Layer
        {
            get { return this; }
        }

        public void Open(string path)
        {
            Name = System.IO.File.ReadAllText(path).Trim();
        }
    }
}

namespace ESRI.ArcGIS.Desktop.AddIns
{
    [AttributeUsage(AttributeTargets.Class)]
    public class StartupObjectAttribute : Attribute
    {
    }

    public abstract class AddInEntryPoint
    {
        protected internal virtual bool Initialize(object hook)
        {
            return true;
        }

        protected internal virtual void Shutdown()
        {
        }
    }

    public abstract class Button
    {
        public bool Checked { get; set; }
        public bool Enabled { get; set; } = true;

        protected internal virtual void OnClick()
        {
        }

        protected internal virtual void OnUpdate()
        {
        }
    }

    public abstract class Extension
    {
        protected internal virtual void OnStartup()
        {
        }
    }

    public abstract class DockableWindow
    {
        /// <summary>
        /// Returns the window handle of the control that the host docks.
        /// </summary>
        protected internal abstract IntPtr OnCreateChild();
    }
}

namespace ESRI.ArcGIS.ADF.COMSupport
{
    public static class OLE
    {
        /// <summary>
        /// The host shows the returned picture as an item's image, so the bitmap itself serves.
        /// </summary>
        public static object GetIPictureDispFromBitmap(Bitmap bitmap)
        {
            return bitmap;
        }
    }
}
