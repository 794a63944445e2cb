/*
 * Fixed identity strings for the add-in and for the command, extension and dockable window ids it
 * declares, each exposed as a read-only static property. The id strings must match the ids in
 * config.xml, and ids written as literals elsewhere must be changed together with them.
 */
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Desktop.AddIns;
using ESRI.ArcGIS.Framework;

namespace EGISGatewayAddIn
{
    /// <summary>
    /// A class for looking up Add-in id strings by their associated class.
    /// </summary>
    internal class ThisAddIn
    {
        /// <summary>
        /// Same text as Constants.PRODUCT_NAME; keep the two in step.
        /// </summary>
        internal static string Name
        {
            get
            {
                return "SELLANO EGIS Gateway";
            }
        }

        /// <summary>
        /// A GUID in braced form identifying this add-in.
        /// </summary>
        internal static string AddInID
        {
            get
            {
                return "{ed577182-b585-49c7-82cc-a793a82423f2}";
            }
        }

        internal static string Company
        {
            get
            {
                return "Example Public Works";
            }
        }

        /// <summary>
        /// Version string returned as a literal, not read from the assembly.
        /// </summary>
        internal static string Version
        {
            get
            {
                return "4.0.0.3";
            }
        }

        /// <summary>
        /// Description text returned verbatim, including its embedded revision keyword.
        /// </summary>
        internal static string Description
        {
            get
            {
                return "EGIS Gateway is an ArcMap Add-In which advertises available GIS data layers and maps.  The purpose of the tool is to inform users of new developments in the enterprise GIS database and other available advertised databases. $Revision: 10056 $";
            }
        }

        internal static string Author
        {
            get
            {
                return "devuser01";
            }
        }

        internal static string Date
        {
            get
            {
                return "2/18/2014";
            }
        }

        /// <summary>
        /// A class for looking up Add-In id strings declared in the config.xml file.
        /// </summary>
        internal class IDs
        {
            // Define internal constants for the command, tool, menu, and button ids found in the config.xml file.
            //
            internal static string cmd_Show_EGIS_Gateway
            {
                // extEGISGateway.CustomizeTOC passes this same id as a literal when adding the
                // command to ArcMap's Window menu.
                get
                {
                    return "SELLANO_EGISGatewayAddIn_cmd_Show_EGIS_Gateway";
                }
            }

            internal static string cmd_About
            {
                get
                {
                    return "US_Army_Corps_EGISGatewayAddIn_cmd_About";
                }
            }

            internal static string cmd_User_Guide
            {
                get
                {
                    return "US_Army_Corps_EGISGatewayAddIn_cmd_User_Guide";
                }
            }

            /// <summary>
            /// Id of the extension class whose startup subscribes to the document events.
            /// </summary>
            internal static string extEGISGateway
            {
                get
                {
                    return "SELLANO_EGISGatewayAddIn_extEGISGateway";
                }
            }

            /// <summary>
            /// Id declared for the dockable window; wndEGISGateway.AddinImpl is the dockable window
            /// class in this add-in.
            /// </summary>
            internal static string wndEGISGateway
            {
                get
                {
                    return "SELLANO_EGISGatewayAddIn_wndEGISGateway";
                }
            }
        }
    }
}
