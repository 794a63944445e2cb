/*
 * Toolbar button that opens the about dialog as a modeless window on each click. Any error while
 * creating or showing it goes to GenUtil.ShowError.
 */
using System;
using ESRI.ArcGIS.Desktop.AddIns;

namespace EGISGatewayAddIn
{
    public class cmd_About : Button
    {
        public cmd_About()
        {
        }

        protected override void OnClick()
        {
            #region HelpCode
            // about box 
            try
            {
                aboutForm frmPopup = new aboutForm();
                // Show is modeless, so each click opens another copy of the dialog.
                frmPopup.Show();
            }
            catch (Exception fError)
            {
                GenUtil.ShowError(fError);
            }
            #endregion HelpCode
        }

        protected override void OnUpdate()
        {
        }
    }

}
