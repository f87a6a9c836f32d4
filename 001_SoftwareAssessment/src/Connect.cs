using System;
using System.Runtime.InteropServices;
using Extensibility;
using SoftwareAssessment.UIManager;
using SoftwareAssessment.VisioManager;
using SoftwareAssessment.UtilityManager;
using SoftwareAssessment.DataManager;
using Microsoft.Office.Interop.Visio;
using System.Xml.XPath;
using System.Management;


namespace SoftwareAssessment
{
    /// <summary>
    /// The object is serving as the Connect object for the add-in.
    /// </summary>
    [GuidAttribute("015F257E-362C-42F0-A222-E9E93A00B0D2")]
    [ProgId("SUA.Connect")]
    public class Connect : IDTExtensibility2
    {
        #region Automation object declarations
        /// <summary>
        /// The add-in's own Application wrapper from its own namespace, not the Visio interop type,
        /// which is named in full below.
        /// </summary>
        private Application addinVisioApp;
        private object applicationObject;
        #endregion

        /// <summary>
        /// Connect Class Constructor
        /// </summary>
        public Connect()
        {
        }

        /// <summary>
        /// Implements the OnConnection method of the IDTExtensibility2 interface.
        /// Receives notification that the Add-in is being loaded.
        /// </summary>
        /// <param name="Application">Visio Application Class Object.</param>
        /// <param name="ConnectMode">Describes how the Add-in is being loaded.</param>
        /// <param name="AddInInst">Object added to the AddIn collection as part of loading the Add-in.</param>
        /// <param name="custom">Custom data. </param>
        public void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom)
        {
            applicationObject = Application;
            try
            {
                // Exceptions are shown to the user instead of rethrown, so Visio still loads the
                // add-in. In that case addinVisioApp stays null.
                addinVisioApp = new Application((Microsoft.Office.Interop.Visio.Application)applicationObject);
            }
            catch (VisioManager.VisioException ex)
            {
                VisioManager.VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"),Global.GetResourceString("Exception_UsrMsg"),  ex.InnerException );
                
            }
            catch (Exception ex)
            {
                VisioManager.VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex);
            }
        }

        /// <summary>
        /// Implements the OnDisconnection method of the IDTExtensibility2 interface.
        /// Receives notification that the Add-in is being unloaded.
        /// </summary>
        /// <param name="RemoveMode">Describes how the Add-in is being unloaded.</param>
        /// <param name="custom">Custom data should reference an array with s zero-based element.</param>
        public void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
        {
            // Nothing to release if construction failed during OnConnection.
            if (addinVisioApp != null)
            {
                addinVisioApp.DeleteVisioEvents();
            }
        }
        /// <summary>
        /// Implements the OnAddInsUpdate method of the IDTExtensibility2 interface.
        /// </summary>
        /// <param name="custom">Custom data should reference an array with s zero-based element.</param>
        public void OnAddInsUpdate(ref Array custom)
        {
        }
        /// <summary>
        /// Implements the OnStartupComplete method of the IDTExtensibility2 interface.
        /// </summary>
        /// <param name="custom">Custom data should reference an array with s zero-based element.</param>
        public void OnStartupComplete(ref Array custom)
        {

        }
        /// <summary>
        /// Implements the OnBeginShutdown method of the IDTExtensibility2 interface.
        /// </summary>
        /// <param name="custom">Custom data should reference an array with s zero-based element.</param>
        public void OnBeginShutdown(ref Array custom)
        {

        }
    }
}
