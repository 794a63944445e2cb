/*
 * ArcMap extension that, on startup, subscribes to the document's new, open and before-close
 * events. Opening or creating a document makes sure the show-gateway command sits on the Window
 * menu and refreshes that command; a new document also shows the gateway's dockable window. Every
 * handler reports exceptions through GenUtil.ShowError instead of letting them reach ArcMap.
 */
using System;
using ESRI.ArcGIS.Desktop.AddIns;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;


namespace EGISGatewayAddIn
{
    public class extEGISGateway : ESRI.ArcGIS.Desktop.AddIns.Extension
    {
        public extEGISGateway()
        {
        }

        protected override void OnStartup()
        {
            // Each ArcMap.Events access casts the document current at that moment, so these
            // handlers are attached to the document present when the extension starts.
            ArcMap.Events.NewDocument += ArcMap_NewDocument;
            ArcMap.Events.OpenDocument += ArcMap_OpenDocument;
            ArcMap.Events.BeforeCloseDocument += ArcMap_BeforeCloseDocument;
        }

        void ArcMap_OpenDocument()
        {
            try
            {
                CustomizeTOC();

                cmd_Show_EGIS_Gateway.ForceRefresh();
            }
            catch (Exception ex)
            {
                GenUtil.ShowError(ex);
            }
        }

        void ArcMap_NewDocument()
        {
            try
            {
                CustomizeTOC();

                ShowDockableWindow();

                cmd_Show_EGIS_Gateway.ForceRefresh();
            }
            catch (Exception ex)
            {
                GenUtil.ShowError(ex);
            }
        }

        bool ArcMap_BeforeCloseDocument()
        {
            //Proceed normal closing behavior
            try
            {
                return false;
            }
            catch (Exception ex)
            {
                GenUtil.ShowError(ex);
                return false;
            }

        }

        private void ShowDockableWindow()
        {
            // checking if already shown
            IDockableWindow win_EGISGateway = cmd_Show_EGIS_Gateway.GetDockableWindow();
            bool isVisible = win_EGISGateway.IsVisible();
            if (!isVisible)
            {
                // not visible it should be now
                win_EGISGateway.Show(true);
            }
        }

        private void CustomizeTOC()
        {
            // The item id is the same text as ThisAddIn.IDs.cmd_Show_EGIS_Gateway; false means no
            // new group starts before the item.
            AddItemToCommandBar("esriArcMapUI.MxWindowMenu", "SELLANO_EGISGatewayAddIn_cmd_Show_EGIS_Gateway", false);

            cmd_Show_EGIS_Gateway.ChangeIconOnWindowMenu();
        }

        private void AddItemToCommandBar(string CommandBar_ProgID, string Item_ProgID, bool BeginNewGroup)
        {
            UID pUIDCommandItem = new UIDClass();
            pUIDCommandItem.Value = Item_ProgID;

            UID pUIDCommandBar = new UIDClass();
            pUIDCommandBar.Value = CommandBar_ProgID;

            IDocument doc = ArcMap.Application.Document;
            ICommandBars pCommandBars = doc.CommandBars;
            ICommandBar pCommandBar = pCommandBars.Find(pUIDCommandBar, false, false) as ICommandBar;

            ICommandItem pCommandItem = pCommandBar.Find(pUIDCommandItem, false);
            // Adding only when the item is not found keeps the menu free of duplicates, since this
            // runs on every new or opened document.
            if (pCommandItem == null)
            {
                object missing = System.Type.Missing;

                // Type.Missing leaves the position to ArcMap's default.
                pCommandBar.Add(pUIDCommandItem, ref missing);

                // The item is looked up again so its Group flag can be set.
                pCommandItem = pCommandBar.Find(pUIDCommandItem, false);
                pCommandItem.Group = BeginNewGroup;
            }
        }
    }
}
