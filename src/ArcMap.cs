using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Framework;

namespace EGISGatewayAddIn
{
    /// <summary>
    /// Exposes static variables that reference common interfaces found on ArcMap's IMxApplication interface.
    /// </summary>
    internal static class ArcMap
    {
        /// <summary>
        /// Returns a reference to the ArcGIS application (the hook).
        /// </summary>
        public static IApplication Application
        {
            get
            {
                // Only a non-null hook is cached. Before the add-in initialises this returns null
                // and tries again on the next call.
                if (s_app == null)
                    s_app = Internal.AddInStartupObject.GetHook<IMxApplication>() as IApplication;

                return s_app;
            }
        }

        /// <summary>
        /// Returns a reference to the current map document.
        /// </summary>
        public static ESRI.ArcGIS.ArcMapUI.IMxDocument Document
        {
            get 
            {
                if (Application != null)
                    return Application.Document as IMxDocument;
                else
                    return null;
            }
        }

        /// <summary>
        /// Returns the application as IMxApplication.
        /// </summary>
        public static IMxApplication ThisApplication
        {
            get 
            { 
                // Cast with "as", so this is null rather than throwing when there is no hook.
                return Application as IMxApplication; 
            }
        }

        /// <summary>
        /// Returns a reference to DockableWindowManager.
        /// </summary>
        public static IDockableWindowManager DockableWindowManager
        {
            get 
            { 
                return Application as IDockableWindowManager; 
            }
        }

        private static ESRI.ArcGIS.ArcMapUI.IDocumentEvents_Event s_docEvent;
        public static ESRI.ArcGIS.ArcMapUI.IDocumentEvents_Event Events
        {
            // Returns the events of the current document.
            get
            {
                // Read again on every call so it follows the current document. Handlers attached
                // through an earlier value stay on that earlier document.
                s_docEvent = Document as ESRI.ArcGIS.ArcMapUI.IDocumentEvents_Event;
                return s_docEvent;
            }
        }

        private static IApplication s_app = null;
    }
}
