/*
 * Toolbar button that shows or hides the EGIS Gateway dockable window and swaps its own icon
 * between a colour image for open and a grey image for closed. Static state is shared by all
 * instances: the toolbar command item found by InitCommandButton, the two preloaded bitmaps, and
 * the last visibility the icon was drawn for. ToggleIcon compares that cached visibility with the
 * window's actual one and only redraws on a change. It is called from clicks, from ArcMap's
 * OnUpdate polling and from ForceRefresh.
 */
using System;
using System.Drawing;
using ESRI.ArcGIS.Desktop.AddIns;
using System.Windows.Forms;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.ADF.COMSupport;

namespace EGISGatewayAddIn
{
    public class cmd_Show_EGIS_Gateway : ESRI.ArcGIS.Desktop.AddIns.Button
    {
        /// <summary>
        /// Occurs when this command is clicked
        /// </summary>
        protected override void OnClick()
        {
            #region HelpCode
            try
            {
                // Checked is set from the visibility before toggling, and OnUpdate later sets it
                // to the new state.
                IDockableWindow EGISGatewayWindow = GetDockableWindow();
                bool b = EGISGatewayWindow.IsVisible();
                this.Checked = b;
                EGISGatewayWindow.Show(!b);

                ToggleIcon();
            }
            catch (Exception fError)
            {
                GenUtil.ShowError(fError);
            }
            #endregion
        }

        private static cmd_Show_EGIS_Gateway m_singleton = null;
        private static bool m_Dockable_Window_Visible = false;
        /// <summary>
        /// Both images load from the Images folder when the class is first used, so a missing file
        /// makes the type initializer throw.
        /// </summary>
        private static Bitmap m_OpenImage = new Bitmap(GenUtil.GetProgramPath() + "/Images/" + "cmd_Show_EGIS_Gateway_color.png"); //16x16
        private static Bitmap m_ClosedImage = new Bitmap(GenUtil.GetProgramPath() + "/Images/" + "cmd_Show_EGIS_Gateway_grey.png");
        private static ICommandItem m_HideShowButton;

        /// <summary>
        /// Setting the cache to false means a visible window gets its open icon redrawn, while a
        /// hidden window leaves the face as it is.
        /// </summary>
        public static void ForceRefresh()
        {
            cmd_Show_EGIS_Gateway.m_Dockable_Window_Visible = false;
            InitCommandButton();
            ToggleIcon();
        }
        /// <summary>
        /// Looks up the add-in toolbar by ID, then this button on it, and stores the command item
        /// for ToggleIcon to change.
        /// </summary>
        private static void InitCommandButton()
        {
            UID ToolbarId = new UIDClass();
            ToolbarId.Value = "SELLANO_EGISGatewayAddIn_Toolbar";
            IDocument doc = ArcMap.Application.Document;
            ICommandBars bars = doc.CommandBars;
            ICommandBar aToolbar = bars.Find(ToolbarId, false, false) as ICommandBar;
            UID HideShowButtonUID = new UIDClass();
            HideShowButtonUID.Value = "SELLANO_EGISGatewayAddIn_cmd_Show_EGIS_Gateway";
            cmd_Show_EGIS_Gateway.m_HideShowButton = aToolbar.Find(HideShowButtonUID, false);
        }
        public static void ToggleIcon()
        {
            IDockableWindow EGISGatewayWindow = GetDockableWindow();
            bool b = EGISGatewayWindow.IsVisible();
            if (cmd_Show_EGIS_Gateway.m_Dockable_Window_Visible != b)
            {
                // Without a command item the cache is left unchanged, so the next call tries
                // again.
                if (cmd_Show_EGIS_Gateway.m_HideShowButton == null)
                    return;
                Bitmap img;
                if (b)
                    img = m_OpenImage;
                else
                    img = m_ClosedImage;

                // ArcMap command items take an OLE picture, so the bitmap is converted before
                // being set as FaceID.
                object pic = OLE.GetIPictureDispFromBitmap(img);

                cmd_Show_EGIS_Gateway.m_HideShowButton.FaceID = pic;
                cmd_Show_EGIS_Gateway.m_Dockable_Window_Visible = b;
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Returns the dockable window.  If it doesn't currently exist, then it creates the window.
        /// </summary>
        /// <returns></returns>
        public static IDockableWindow GetDockableWindow()
        {
            UID dockWinID = new UIDClass();
            dockWinID.Value = ThisAddIn.IDs.wndEGISGateway;
            return ArcMap.DockableWindowManager.GetDockableWindow(dockWinID);
        }

       

        /// <summary>
        /// Sets the open (colour) image on this command's entry in ArcMap's Window menu, found the
        /// same way as on the toolbar. It doesn't touch the cached visibility.
        /// </summary>
        public static void ChangeIconOnWindowMenu()
        {
            UID MyUID = new UIDClass();
            MyUID.Value = "esriArcMapUI.MxWindowMenu";
            IDocument doc = ArcMap.Application.Document;
            ICommandBars bars = doc.CommandBars;
            ICommandBar aToolbar = bars.Find(MyUID, false, false) as ICommandBar;
            UID HideShowButtonUID = new UIDClass();
            HideShowButtonUID.Value = "SELLANO_EGISGatewayAddIn_cmd_Show_EGIS_Gateway";
            ICommandItem HideShowButton = aToolbar.Find(HideShowButtonUID, false);
            Bitmap img = m_OpenImage;
            HideShowButton.FaceID = OLE.GetIPictureDispFromBitmap(img);
        }
        public cmd_Show_EGIS_Gateway()
        {
            // ArcMap can produce a second instance of this class.  Only the first
            // instance is kept as the singleton.
            if (m_singleton == null)
                m_singleton = this;

            InitCommandButton();
        }
        /// <summary>
        /// Occurs when this command is updated
        /// </summary>
        protected override void OnUpdate()
        {
            // Any exception during polling is swallowed, so a missing window or button raises no
            // error on each update.
            try
            {
                Enabled = ArcMap.Application != null;
                IDockableWindow EGISGatewayWindow = GetDockableWindow();
                bool b = EGISGatewayWindow.IsVisible();
                this.Checked = b;
                cmd_Show_EGIS_Gateway.ToggleIcon();
            }
            catch
            {
            }
        }
    }

}
