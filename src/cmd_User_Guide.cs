/*
 * Toolbar button that opens the PDF user guide in the doc folder next to the add-in assembly by
 * passing its path to Process.Start. A failure to start it goes to GenUtil.ShowError.
 */
using System;
using ESRI.ArcGIS.Desktop.AddIns;

namespace EGISGatewayAddIn
{
    public class cmd_User_Guide : Button
    {
        public cmd_User_Guide()
        {
        }

        protected override void OnClick()
        {
            #region HelpCode
            try
            {
                System.Diagnostics.Process.Start(GenUtil.AssemblyDirectory + "/doc/EGIS Gateway User Guide.pdf");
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
