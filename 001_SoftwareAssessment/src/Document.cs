/*
 * Binds one Visio drawing to the add-in and reacts to its events. The constructor checks the
 * config file, then takes the active window and runs SetupVisioEvents. It builds the UI, marks the
 * document's user properties and creates the generator, analyzer and upgrade helpers. It also
 * looks up two data recordsets by name. Marker events from the UI start an import, toggle one of
 * three anchored windows, or open help; each window is built lazily and its wrapper is dropped
 * when it closes. ImportData starts a background thread running the diagram generator, and
 * StopDiagramGeneration ends it. The _diagramGenerationOn flag makes the delete and close handlers
 * refuse or confirm while generation runs.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Office.Interop.Visio;
using SoftwareAssessment.DataManager;
using SoftwareAssessment.UIManager;
using SoftwareAssessment.UtilityManager;
using SoftwareAssessment.VisioManager;
using DataRecordset = Microsoft.Office.Interop.Visio.DataRecordset;

namespace SoftwareAssessment
{
    public partial class Document
    {
        /// <summary>
        /// Unique ID for the Document Instance
        /// </summary>
        internal string UniqueID;

        /// <summary>
        /// Visio Document Object
        /// </summary>
        Microsoft.Office.Interop.Visio.Document visioDocument;

        /// <summary>
        /// Visio GUI Object
        /// </summary>
        Microsoft.Office.Interop.Visio.Window visioWindow;

        /// <summary>
        /// Configured
        /// </summary>
        bool docConfigured;

        /// <summary>
        /// Document Saved State
        /// </summary>
        bool documentSaved;

        /// <summary>
        /// Holds the thread whose entry point is the generator's CheckIfDocumentInUse. ImportData
        /// replaces it, the modal handlers suspend and resume it, and StopDiagramGeneration aborts
        /// it and sets it to null on a manual abort.
        /// </summary>
        private Thread _diagramThread;

        /// <summary>
        /// Update Diagram Generation
        /// </summary>
        private bool _diagramGenerationOn;

        /// <summary>
        /// Built in the constructor; RefreshUIObject is called on it with toggle keys when a window
        /// is toggled and with reset keys when a window is closed.
        /// </summary>
        UIBuilder addinUI;
        /// <summary>
        /// Gets a back-reference to this instance through AddinDoc, so the generator thread can
        /// reach the document, status window and flags.
        /// </summary>
        private DiagramGenerator diagramGeneratorObj;
        /// <summary>
        /// The Find By Criteria form is created once and reused: closing the window drops only the
        /// wrapper, so the form keeps its state across reopenings.
        /// </summary>
        private FormFindBy upgradeDlg;
        /// <summary>
        /// Null until UpgradeWindow is first read, and set back to null by UpgradeWindowClosed so
        /// the next read re-anchors a fresh wrapper around the same form.
        /// </summary>
        private AddonWindowWrapper m_UpgradeWindow;
        /// <summary>
        /// The Cancel click handler is attached only when this form is created. Reusing the form
        /// after its window closes therefore never attaches the handler twice.
        /// StopDiagramGeneration may overwrite it with the form held by StatusWindow.
        /// </summary>
        private FormStatus statusDlg;
        /// <summary>
        /// Null until StatusWindow is first read, which the constructor does; StatusWindowClosed
        /// clears it so the next read rebuilds the anchored window.
        /// </summary>
        private AddonWindowWrapper m_statusWindow;
        /// <summary>
        /// Report form whose DisplayReport receives the HTML file path, or an empty string, from
        /// Application_SelectionChanged.
        /// </summary>
        private FormReport m_reportDlg;
        /// <summary>
        /// Null until ReportWindow is first read; Application_SelectionChanged returns early while
        /// it is null, so selection changes alone never create the report window.
        /// </summary>
        private AddonWindowWrapper m_reportWindow;
        private Analyzer docAnalyzer;
        private UpgradeTo docUpgrade;

        /// <summary>
        /// Exposes the same field that ImportData, StopDiagramGeneration and the modal handlers
        /// use, so assigning here changes which thread they suspend, resume or abort.
        /// </summary>
        public Thread DiagramThread
        {
            get
            {
                return _diagramThread;
            }
            set
            {
                _diagramThread = value;
            }
        }

        /// <summary>
        /// Visio Window
        /// </summary>
        public Microsoft.Office.Interop.Visio.Window VisioWindow
        {
            get
            {
                return this.visioWindow;
            }
        }

        internal UpgradeTo DocUpgrade
        {
            get
            {
                return this.docUpgrade;
            }
        }

        internal UIBuilder AddinUI
        {
            get
            {
                return this.addinUI;
            }
        }

        /// <summary>
        /// Is Diagram Generation On
        /// </summary>
        internal bool DiagramGenerationOn
        {
            // The flag read by the delete and close guards, ButtonCancel_Click and
            // GenerateHtmlReport; StopDiagramGeneration clears it in its finally block whatever
            // path it takes.
            get
            {
                return _diagramGenerationOn;
            }
            set
            {
                _diagramGenerationOn = value;
            }
        }
        
        internal DiagramGenerator DiagramGeneratorObj
        {
            get
            {
                return this.diagramGeneratorObj;
            }
        }
        
        /// <summary>
        /// Visio Document
        /// </summary>
        public Microsoft.Office.Interop.Visio.Document VisioDocument
        {
            get
            {
                return this.visioDocument;
            }
        }

        /// <summary>
        /// Server Data Recordset
        /// </summary>
        public DataRecordset ServerDR { get; set; }

        /// <summary>
        /// Local Machine Data Recordset
        /// </summary>
        public DataRecordset ClientDR { get; set; }

        /// <summary>
        /// Upgrade Window (Find By Criteria Form)
        /// </summary>
        internal AddonWindowWrapper UpgradeWindow
        {
            // Lazily creates the form, then the wrapper, anchoring it to the first drawing window
            // that belongs to this document. If no such window exists, the wrapper is still stored
            // and returned, but ShowWindow is not called on it.
            get
            {
                try
                {
                    // The window state and window type are boxed into objects because ShowWindow
                    // takes them by reference.
                    object paramWindowState = (VisWindowStates)201326604;
                    object paramWinType = VisWinTypes.visAnchorBarAddon;

                    if (upgradeDlg == null)
                    {
                        this.upgradeDlg = new FormFindBy();
                        this.upgradeDlg.SoftwareAssessmentDocument = this;
                        this.upgradeDlg.VisioDoc = visioDocument;
                    }

                    if (this.m_UpgradeWindow == null)
                    {
                        this.m_UpgradeWindow = new AddonWindowWrapper(false);
                        this.m_UpgradeWindow.FormToShow = this.upgradeDlg;

                        // Walks every window of the Visio application and stops at the first
                        // drawing window whose document is this one; windows of other documents
                        // are skipped.
                        foreach (Microsoft.Office.Interop.Visio.Window visWindow in Application.VisioApp.Windows)
                        {
                            //Only top-level windows (or pages) are valid
                            if (visWindow.Type == (short)(VisWindowTypes.visDrawing))
                            {
                                if (visWindow.Document == this.visioDocument)
                                {
                                    // The string and last argument differ from those given for the
                                    // status and report windows, which share theirs.
                                    this.m_UpgradeWindow.ShowWindow(visWindow, ref paramWindowState, ref paramWinType,
                                        8, 10, 400, 450, "0", 0);

                                    this.m_UpgradeWindow.WindowCaption = Global.GetResourceString("FindUpdateWindow_Caption");
                                    // Hidden right after anchoring, so the window only appears
                                    // when the marker-event toggle shows it.
                                    this.m_UpgradeWindow.Visible = false;
                                    // When the user closes the anchored window,
                                    // UpgradeWindowClosed nulls the wrapper, so the next read of
                                    // this property re-creates it.
                                    this.m_UpgradeWindow.Terminate += new AddonWindowWrapper.TerminateEventHandler(UpgradeWindowClosed);
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (VisioException visioEx)
                {
                    throw new VisioException("UpgradeWindow", visioEx.InnerException);
                }
                catch (Exception ex)
                {
                    throw new VisioException("UpgradeWindow", ex);
                }

                return this.m_UpgradeWindow;
            }
        }

        /// <summary>
        /// Status Window
        /// </summary>
        internal AddonWindowWrapper StatusWindow
        {
            // Same lazy pattern as UpgradeWindow: the form persists, the wrapper is rebuilt after
            // a close, and the anchor goes to this document's first drawing window.
            get
            {
                try
                {
                    object paramWindowState = (VisWindowStates)1032;
                    object paramWinType = VisWinTypes.visAnchorBarAddon;

                    if (statusDlg == null)
                    {
                        this.statusDlg = new FormStatus();
                        // Attached only when the form is new; the handler stops a running
                        // generation with Abort.
                        this.statusDlg.ButtonCancel.Click += new EventHandler(ButtonCancel_Click);
                    }

                    if (this.m_statusWindow == null)
                    {
                        this.m_statusWindow = new AddonWindowWrapper(false);
                        this.m_statusWindow.FormToShow = this.statusDlg;

                        foreach (Microsoft.Office.Interop.Visio.Window visWindow in Application.VisioApp.Windows)
                        {
                            //Only top-level windows (or pages) are valid
                            if (visWindow.Type == (short)(VisWindowTypes.visDrawing))
                            {
                                if (visWindow.Document == this.visioDocument)
                                {
                                    // The same identifier string and final argument are used for
                                    // the report window.
                                    this.m_statusWindow.ShowWindow(visWindow, ref paramWindowState, ref paramWinType,
                                        0, 0, 200, 200, "{B4393601-1234-4707-B159-D8DFA82D409F}", 1);

                                    this.m_statusWindow.WindowCaption = Global.GetResourceString("StatusWindow_Caption");
                                    this.m_statusWindow.Visible = false;
                                    // StatusWindowClosed clears the wrapper so the Cancel button's
                                    // form is re-anchored on the next read.
                                    this.m_statusWindow.Terminate += new AddonWindowWrapper.TerminateEventHandler(StatusWindowClosed);
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (VisioException visioEx)
                {
                    throw new VisioException("StatusWindow", visioEx.InnerException);
                }
                catch (Exception ex)
                {
                    throw new VisioException("StatusWindow", ex);
                }

                return this.m_statusWindow;
            }
        }

        /// <summary>
        /// Report Window
        /// </summary>
        internal AddonWindowWrapper ReportWindow
        {
            // Same lazy pattern as the other two windows; the report form needs no event wiring
            // here because it is driven by Application_SelectionChanged.
            get
            {
                try
                {
                    object paramWindowState = (VisWindowStates)1032;
                    object paramWinType = VisWinTypes.visAnchorBarAddon;

                    if (m_reportDlg == null)
                    {
                        this.m_reportDlg = new FormReport();
                    }

                    if (this.m_reportWindow == null)
                    {
                        this.m_reportWindow = new AddonWindowWrapper(false);
                        this.m_reportWindow.FormToShow = this.m_reportDlg;

                        foreach (Microsoft.Office.Interop.Visio.Window visWindow in Application.VisioApp.Windows)
                        {
                            //Only top-level windows (or pages) are valid
                            if (visWindow.Type == (short)(VisWindowTypes.visDrawing))
                            {
                                if (visWindow.Document == this.visioDocument)
                                {
                                    // Uses the same position, size and trailing arguments as the
                                    // status window.
                                    this.m_reportWindow.ShowWindow(visWindow, ref paramWindowState, ref paramWinType,
                                        0, 0, 200, 200, "{B4393601-1234-4707-B159-D8DFA82D409F}", 1);

                                    this.m_reportWindow.WindowCaption = Global.GetResourceString("ReportWindow_Caption");
                                    this.m_reportWindow.Visible = false;
                                    // ReportWindowClosed nulls the wrapper, which again makes
                                    // Application_SelectionChanged ignore selection changes until
                                    // the window is reopened.
                                    this.m_reportWindow.Terminate += new AddonWindowWrapper.TerminateEventHandler(ReportWindowClosed);
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (VisioException visioEx)
                {
                    throw new VisioException("ReportWindow", visioEx.InnerException);
                }
                catch (Exception ex)
                {
                    throw new VisioException("ReportWindow", ex);
                }

                return this.m_reportWindow;
            }
        }

        /// <summary>
        /// Document Analyzer
        /// </summary>
        internal Analyzer DocAnalyzer
        {
            get
            {
                return this.docAnalyzer;
            }
        }

        /// <summary>
        /// Initializes a new instance of the Document class
        /// Called from ThisAddin class- StartUp
        /// This method should not be used anywhere else
        /// </summary>
        /// <param name="visioDocument">Visio Document</param>
        public Document(Microsoft.Office.Interop.Visio.Document visioDocument)
        {
            // Nothing to do without a Visio Document
            if (visioDocument == null)
            { return; }
            
            // The config check only warns: a missing file or one that fails ValidateXml shows an
            // error box, and loading continues. Malformed XML that makes Load throw aborts
            // construction through the VisioException wrapping below.
            try
            {
                // Check if Config File exists (defines Milestones and Credentials)
                if (File.Exists(Global.ConfigFile))
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(Global.ConfigFile);
                    if (!Global.ValidateXml(xmlDocument))
                    {
                        MessageBox.Show(String.Format(CultureInfo.InstalledUICulture, Global.GetResourceString("Invalid_ConfigFile"), Global.ConfigFile), Global.GetResourceString("MessageBoxCaption"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    }
                }
                else
                {
                    MessageBox.Show(String.Format(CultureInfo.InstalledUICulture, Global.GetResourceString("Invalid_ConfigFile"), Global.ConfigFile), Global.GetResourceString("MessageBoxCaption"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }

                // A new GUID string per instance; if the constructor returns early for a null
                // document, UniqueID stays null.
                UniqueID = Guid.NewGuid().ToString();
                this.visioDocument = visioDocument;

                // The window recorded is whichever window is active at construction, not one
                // looked up for this document.
                this.visioWindow = visioDocument.Application.ActiveWindow;
                // Runs before the UI and properties are set up, so the document's event handlers
                // are in place before ConfigureForAddin writes user cells.
                this.SetupVisioEvents();
                this.addinUI = new UIBuilder();

                // The UI must exist before any marker event or window close, since those paths
                // call RefreshUIObject on addinUI.
                this.addinUI.BuildUI(this.visioDocument);
                
                // Updating document profiles and properties
                this.ConfigureForAddin();

                // Initialize Diagram Generator Class
                this.diagramGeneratorObj = new DiagramGenerator();
                // The generator needs this back-reference before ImportData can start its thread.
                this.diagramGeneratorObj.AddinDoc = this;

                // Initialize Analyzer Class
                this.docAnalyzer = new Analyzer();
                this.docAnalyzer.SoftwareAssessmentDocument = this;

                // Reading StatusWindow here builds and anchors the status window, so it exists
                // before any generation writes to it.
                StatusWindow.Activate();

                this.docUpgrade = new UpgradeTo();
                this.docUpgrade.SoftwareAssessmentDocument = this;
                this.docUpgrade.VisioDocument = visioDocument;

                // Both recordsets are found by name; either may be null if absent, and
                // BeforeDataRecordsetDelete clears them if the user deletes them later.
                this.ServerDR = VisioFunctions.GetDataRecordset(visioDocument.DataRecordsets, Global.ServerDataRecordSetName);
                this.ClientDR = VisioFunctions.GetDataRecordset(visioDocument.DataRecordsets, Global.ClientDataRecordSetName);
            }
            catch (VisioException visioEx)
            {
                throw new VisioException("Document load", visioEx.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioException("Document load", ex);
            }
        }

        /// <summary>
        /// Operations performed for Application AfterModal event
        /// The data generation thread will be resumed
        /// </summary>
        /// <param name="app">Visio Application</param>
        private void Application_AfterModal(Microsoft.Office.Interop.Visio.Application app)
        {
            // Resumes the thread that Application_BeforeModal suspended. The IsAlive check skips
            // threads that finished while the dialog was open.
            if (this._diagramThread != null && this._diagramThread.IsAlive)
            {
                this._diagramThread.Resume();
            }
        }

        /// <summary>
        /// Operations performed for Application BeforeModal event
        /// The data generation thread will be suspended until Dialog is closed
        /// </summary>
        /// <param name="app">Visio Application</param>
        private void Application_BeforeModal(Microsoft.Office.Interop.Visio.Application app)
        {
            // Suspends generation while a modal dialog is up; Application_AfterModal resumes it
            // when the dialog closes.
            if (this._diagramThread != null && this._diagramThread.IsAlive)
            {
                this._diagramThread.Suspend();
            }
        }

        /// <summary>
        /// Operations performed for Document BeforeDocumentClose event
        /// Nothing performed if it is anyother Visio Document (new or Other Addin)
        /// Document Events are removed if it is a valid document
        /// </summary>
        /// <param name="visioDocument">Visio Document</param>
        private void visioDocument_BeforeDocumentClose(Microsoft.Office.Interop.Visio.Document visioDocument)
        {
            try
            {
                //Only valid for Visio Documents
                string visioDocumentFileName = visioDocument.FullName.ToLower(CultureInfo.CurrentCulture);
                // The name is lowercased before the ordinal suffix test, so "C:\Shapes\Net.VSS"
                // becomes "...net.vss" and returns early. Documents typed as stencils are skipped
                // whatever their extension.
                if (visioDocumentFileName.EndsWith(".vss", StringComparison.Ordinal) ||
                    visioDocumentFileName.EndsWith(".vsx", StringComparison.Ordinal) ||
                    visioDocument.Type == VisDocumentTypes.visTypeStencil)
                {
                    return;
                }

                // Several Document instances may receive this event; only the one owning the
                // closing document runs DeleteVisioEvents.
                if (this.visioDocument == visioDocument)
                {
                    //Release Document UI Component and Event Handlers on Apllication and Document Events
                    this.DeleteVisioEvents();
                }
            }
            catch (VisioException visioEx)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"),
                    visioEx.InnerException);
            }
            catch (Exception ex)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"),
                    ex);
            }
        }

        /// <summary>
        /// On user attemtep to delete Shape, Validations and safeguards are performed
        /// </summary>
        /// <param name="Selection">Visio Selection</param>
        /// <returns>true/false</returns>
        private bool visioDocument_QueryCancelSelectionDelete(Microsoft.Office.Interop.Visio.Selection Selection)
        {
            try
            {
                // In a Visio QueryCancel handler, returning true cancels the pending deletion. Any
                // caught exception falls through to false, so the deletion is allowed.
                if (this._diagramGenerationOn)
                {
                    MessageBox.Show(Global.GetResourceString("DocumentShapeDeleteDiagram"), Global.GetResourceString("MessageBoxCaption"),
                                                    MessageBoxButtons.OK, MessageBoxIcon.Information,
                                                    MessageBoxDefaultButton.Button1);
                    return true;
                }
            }
            catch (VisioException visioEx)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"),
                    visioEx.InnerException);
            }
            catch (Exception ex)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"),
                    ex);
            }

            return false;
        }

        /// <summary>
        /// On user attemtep to close document, Validations and safeguards are performed
        /// </summary>
        /// <param name="doc">Visio Document</param>
        /// <returns>true/false</returns>
        private bool visioDocument_QueryCancelDocumentClose(Microsoft.Office.Interop.Visio.Document doc)
        {
            try
            {
                //In progress diagram generation thread state
                if (this._diagramGenerationOn)
                {
                    // Yes stops generation with Abort and lets the close go ahead by returning
                    // false; No returns true, which cancels the close.
                    DialogResult responseResult = MessageBox.Show(Global.GetResourceString("DocumentDiaGenCloseText"), Global.GetResourceString("MessageBoxCaption"),
                                                    MessageBoxButtons.YesNo, MessageBoxIcon.Information,
                                                    MessageBoxDefaultButton.Button1);
                    if (responseResult == DialogResult.No)
                        return true;

                    //Cancel in progress Diagram Generation thread
                    this.StopDiagramGeneration(Global.ThreadStop.Abort);
                }
            }
            catch (VisioException visioEx)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"),
                    visioEx.InnerException);
            }
            catch (Exception ex)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"),
                    ex);
            }

            return false;
        }

        /// <summary>
        /// On user attemtep to delete page, Validations and safeguards are performed
        /// </summary>
        /// <param name="Page">Visio Page</param>
        /// <returns>true/false</returns>
        private bool visioDocument_QueryCancelPageDelete(Microsoft.Office.Interop.Visio.Page Page)
        {
            try
            {
                // Page deletion is refused outright while generating; no prompt offers to stop the
                // generation.
                if (this._diagramGenerationOn)
                {
                    MessageBox.Show(Global.GetResourceString("DocumentPageDeleteDiagram"), Global.GetResourceString("MessageBoxCaption"),
                                                    MessageBoxButtons.OK, MessageBoxIcon.Information,
                                                    MessageBoxDefaultButton.Button1);
                    return true; // Prevent Delete operation
                }
            }
            catch (VisioException visioEx)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"),
                    visioEx.InnerException);
            }
            catch (Exception ex)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"),
                    ex);
            }

            return false;
        }

        /// <summary>
        /// Operations performed for Application NoEventsPending event
        /// Performs Validations to check addin configuration
        /// </summary>
        /// <param name="app">Visio Applciation</param>
        private void Application_NoEventsPending(Microsoft.Office.Interop.Visio.Application app)
        {
            try
            {
                // Second half of the save pairing. After the save has run and Visio is idle, the
                // template cell is set back to "TRUE". Saved is forced true so that rewrite does
                // not mark the document dirty. The flag is cleared so this runs once per save:
                // Save writes FALSE, the idle pass restores TRUE, and the next idle pass does
                // nothing.
                if (this.docConfigured && this.documentSaved)
                {
                    VisioFunctions.UpdateDocumentProperty(this.visioDocument, (short)(VisSectionIndices.visSectionUser), Global.DocTemplateProp, "TRUE");
                    this.visioDocument.Saved = true;
                    this.documentSaved = false;
                }
            }
            catch (VisioException visioEx)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"),
                    visioEx.InnerException);
            }
            catch (Exception ex)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"),
                    ex);
            }
        }

        /// <summary>
        /// Operations performed for document BeforeDocumentSaveOrSaveAs event 
        /// Validations to check any user attempt to modify the Template Property
        /// Stencil Added to Document on initial Import
        /// File - Save should be performed
        /// </summary>
        /// <param name="doc">Visio Document</param>
        private void visioDocument_BeforeDocumentSaveOrSaveAs(Microsoft.Office.Interop.Visio.Document doc)
        {
            try
            {
                if (this.docConfigured)
                {
                    // Reads the formula of the cell named by DocTemplateUserProp and compares it
                    // with "TRUE" by exact, case-sensitive string equality.
                    string configured = this.VisioDocument.DocumentSheet.CellsU[Global.DocTemplateUserProp].FormulaU;
                    if (configured == "TRUE")
                    {
                        // The file is written with the template property set to "FALSE", while the
                        // open document gets "TRUE" back in Application_NoEventsPending.
                        VisioFunctions.UpdateDocumentProperty(this.visioDocument, (short)(VisSectionIndices.visSectionUser), Global.DocTemplateProp, "FALSE");

                        // The property is set back once no events are pending
                        this.documentSaved = true;
                    }
                }
            }
            catch (VisioException visioEx)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"),
                    visioEx.InnerException);
            }
            catch (Exception ex)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"),
                    ex);
            }
        }

        /// <summary>
        /// Release Data Recordsets on Application BeforeDataRecordsetDelete event
        /// </summary>
        /// <param name="DataRecordset">Visio DataRecordset</param>
        private void visioDocument_BeforeDataRecordsetDelete(Microsoft.Office.Interop.Visio.DataRecordset DataRecordset)
        {
            try
            {
                // Case-insensitive, current-culture name match. Both checks run independently, so
                // a recordset matching both names clears both properties.
                if (String.Compare(Global.ServerDataRecordSetName, DataRecordset.Name, true, CultureInfo.CurrentCulture) == 0)
                    this.ServerDR = null;

                if (String.Compare(Global.ClientDataRecordSetName, DataRecordset.Name, true, CultureInfo.CurrentCulture) == 0)
                    this.ClientDR = null;
            }
            catch (VisioException visioEx)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"),
                    visioEx.InnerException);
            }
            catch (Exception ex)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"),
                    ex);
            }
        }

        /// <summary>
        /// Operations performed for Cancel button click
        /// Stops data generation In-Progress Diagram Generation Thread
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Only VisioException is caught here. StopDiagramGeneration wraps its other
                // failures as VisioException and returns on a thread abort, so those are covered
                // too.
                if (this.DiagramGenerationOn)
                {
                    this.StopDiagramGeneration(Global.ThreadStop.Abort);
                }
            }
            catch (VisioException visioEx)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"),
                    visioEx.InnerException);
            }
        }

        /// <summary>
        /// Addin Status Window Closed
        /// </summary>
        private void StatusWindowClosed()
        {
            // Resets the status toggle in the UI, hides the window and drops the wrapper. The
            // form, and its Cancel handler, stay for reuse.
            if (this.m_statusWindow != null)
            {
                this.addinUI.RefreshUIObject("ResetStatusWindow");
                this.m_statusWindow.Visible = false;
                this.m_statusWindow = null;
            }
        }

        /// <summary>
        /// Addin Upgrade Window Closed
        /// </summary>
        private void UpgradeWindowClosed()
        {
            // Same teardown as the status window, using the Find window's reset key.
            if (this.m_UpgradeWindow != null)
            {
                this.addinUI.RefreshUIObject("ResetFindWindow");
                this.m_UpgradeWindow.Visible = false;
                this.m_UpgradeWindow = null;
            }
        }

        /// <summary>
        /// Addin Report Window Closed
        /// </summary>
        private void ReportWindowClosed()
        {
            // Same teardown, using the report window's reset key; afterwards selection changes are
            // ignored until the window is rebuilt.
            if (this.m_reportWindow != null)
            {
                this.addinUI.RefreshUIObject("ResetReportWindow");
                this.m_reportWindow.Visible = false;
                this.m_reportWindow = null;
            }
        }

        /// <summary>
        /// Application Selection Changed
        /// </summary>
        /// <param name="visioWindow"></param>
        internal void Application_SelectionChanged(Microsoft.Office.Interop.Visio.Window visioWindow)
        {
            try
            {
                // The window in question must be valid, a Page (Drawing) Window,
                // and be for my document
                if (visioWindow == null || visioWindow.Type != (short)VisWindowTypes.visDrawing)
                    return;

                if (visioWindow.Document == null || visioWindow.Document != this.VisioDocument)
                    return;

                // Exit if no Report window
                if (this.m_reportWindow == null)
                    return;

                // The wrapper already exists at this point, so the getter just returns it.
                FormReport reportForm = (FormReport)this.ReportWindow.FormToShow;

                // An empty selection, or more than one selected shape, clears the report by
                // passing an empty string.
                if (visioWindow.Selection.Count == 0)
                {
                    if (this.ReportWindow != null)
                    {
                        reportForm.DisplayReport(String.Empty);
                    }
                }
                else if (visioWindow.Selection != null &&
                    visioWindow.Selection.Count == 1)
                {
                    // For one selected shape, the report is written to a file and its path is
                    // shown. GenerateHtmlReport returns an empty string during generation, for
                    // shapes that are not valid network shapes, or for malformed application data,
                    // which leaves the report blank.
                    string htmlFile = GenerateHtmlReport(visioWindow.Selection[1]);
                    reportForm.DisplayReport(htmlFile);
                }
                else
                {
                    reportForm.DisplayReport(String.Empty);
                }
            }
            catch (VisioException visioEx)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"),
                    visioEx.InnerException);
            }
            catch (Exception ex)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"),
                    ex);
            }
        }

        /// <summary>
        /// Operations performed for Application MarkerEvent event
        /// </summary>
        /// <param name="visioApplication">Visio Application</param>
        /// <param name="SequenceNum">Long value to differentiate in case of mult MarkerEvent Trigger</param>
        /// <param name="ContextString">Context string associated with UI Object</param>
        internal void vsoApplication_MarkerEvent(Microsoft.Office.Interop.Visio.Application visioApplication,
                    int SequenceNum, string ContextString)
        {
            // local variables
            Microsoft.Office.Interop.Visio.Document doc = null;
            Microsoft.Office.Interop.Visio.Page page = null;
            Microsoft.Office.Interop.Visio.Shape shape = null;

            string addonName = null;
            string toolBarAction = null;

            try
            {
                // Check if Context String has any information passed from UI
                if (ContextString == null || ContextString.Length <= 0)
                    return;

                // Parses the context string set on the UI control into its document, page, shape,
                // add-on name and action, all returned through the ref parameters.
                VisioFunctions.GetVisioObjects(ContextString, visioApplication, ref doc, ref page, ref shape,
                    ref addonName, ref toolBarAction);

                // Need to check AddonName because it can be invoked from any Visio Document. The Marker Event
                // should be triggered only from Visio Documents of SoftwareAssessmentAddin. It should not be used for 
                // Other Visio Addons
                if (String.Compare(addonName, "SoftwareAssessmentAddin", true, CultureInfo.CurrentCulture) != 0)
                    return;

                // Nothing to do if it's any other document also
                if (doc != this.visioDocument)
                    return;

                switch (toolBarAction)
                {
                    // Opens the modal import wizard and, on OK, starts the generation thread.
                    case "ImportData":
                        {
                            // Called to initalize Import Software Data Dialog
                            this.ImportData();
                            
                            break;
                        }
                    // The UI toggle state is refreshed first; the property read then creates and
                    // anchors the window on first use before its visibility is toggled.
                    case "FindUpgradeWindow":
                        {
                            // Called to initalize Find By Criteria Dialog
                            this.addinUI.RefreshUIObject("ToggleFind");

                            if (this.UpgradeWindow != null)
                            {
                                VisioFunctions.ToggleWindowState(this.UpgradeWindow);
                            }
                            break;
                        }
                    case "ReportWindow":
                        {
                            this.addinUI.RefreshUIObject("ToggleReport");
                            if (this.ReportWindow != null)
                            {
                                VisioFunctions.ToggleWindowState(this.ReportWindow);
                            }

                            // Passes the report window's parent drawing window to the selection
                            // handler, so the report shows the current selection as soon as it is
                            // toggled, without waiting for a selection change.
                            this.Application_SelectionChanged(this.m_reportWindow.VisioWindow.ParentWindow);

                            break;
                        }
                    case "StatusWindow":
                        {
                            // Reading StatusWindow re-creates the window if the user had closed
                            // it, before toggling its visibility.
                            this.addinUI.RefreshUIObject("ToggleStatus");
                            if (this.StatusWindow != null)
                            {
                                VisioFunctions.ToggleWindowState(this.StatusWindow);
                            }
                            
                            break;
                        }
                    case "Help":
                        {
                            // Check if Help File Exists
                            if (File.Exists(Global.AppPath() + "HelpFile\\User Guide for Software Upgrade Assessment.docx"))
                            {
                                // SetAttributes replaces the whole attribute set, so the file ends
                                // up with only ReadOnly. The path is then handed to Process.Start
                                // to open it.
                                FileAttributes attributes = FileAttributes.ReadOnly;
                                File.SetAttributes(Global.AppPath() + "HelpFile\\User Guide for Software Upgrade Assessment.docx", attributes);

                                FileInfo fileInfo = new FileInfo(Global.AppPath() + "HelpFile\\User Guide for Software Upgrade Assessment.docx");
                                Process process = new Process();
                                process.StartInfo.FileName = fileInfo.FullName;
                                process.Start();
                            }
                            else
                            {
                                MessageBox.Show(Global.GetResourceString("Invalid_HelpFIle"),
                                Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                            }
                            break;
                        }
                    // Unknown actions from this add-in on this document are ignored.
                    default:
                        // Nothing to do here
                        break;
                }
            }
            catch (VisioException visioEx)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"),
                    visioEx.InnerException);
            }
            catch (Exception ex)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"),
                    ex);
            }
        }

        /// <summary>
        /// Addin Import Software Data
        /// </summary>
        public void ImportData()
        {
            // Starts as Cancel, so an exception thrown while showing the wizard never reaches the
            // thread start.
            DialogResult wizardResult = DialogResult.Cancel;

            try
            {
                // Initialize Addin Dialog
                using (BaseWizardForm wizard = new BaseWizardForm())
                    wizardResult = wizard.ShowDialog();

                // Any wizard result other than OK, including closing the dialog, returns without
                // creating a thread.
                if (wizardResult != DialogResult.OK)
                    return;

                // Replaces any earlier thread reference; the earlier thread itself is not joined
                // or stopped here.
                this._diagramThread = null;

                // Initialize Diagram Generating Thread
                this._diagramThread = new Thread(new ThreadStart(diagramGeneratorObj.CheckIfDocumentInUse));
                if (this._diagramThread != null)
                {
                    // Named so the generator thread can be told apart from the others.
                    this._diagramThread.Name = "DiagramGenerator";
                    this._diagramThread.Start();
                }
            }
            catch (VisioException visioEx)
            {
                throw new VisioException("Import Data", visioEx.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioException("Import Data", ex);
            }
        }

        /// <summary>
        /// Stops data generation Diagram Generation Thread
        /// </summary>
        /// <param name="threadStatus">Thread Abort/Complete</param>
        public void StopDiagramGeneration(Global.ThreadStop threadStatus)
        {
            try
            {
                // When no generation is running, the body is skipped, but the finally block still
                // clears the flag and disables Cancel on any existing status form.
                if (this._diagramGenerationOn)
                {
                    // Reading StatusWindow may rebuild the window if it was closed; the displayed
                    // form is then cached in statusDlg for the status messages below.
                    if (this.StatusWindow != null && this.StatusWindow.Visible)
                    {
                        this.statusDlg = (FormStatus)StatusWindow.FormToShow;
                    }

                    // Diagram generation thread manually aborted
                    if (threadStatus == Global.ThreadStop.Abort)
                    {
                        // A null thread skips the abort, but the cancel message is still written.
                        if (this._diagramThread != null)
                        {
                            // Cleared before the abort, so that the aborted thread's own end does
                            // not report the generation as completed.
                            this._diagramGenerationOn = false;
                            this._diagramThread.Abort();
                            this._diagramThread = null;
                        }

                        // Each branch first passes an empty string, then the outcome message, to
                        // UpdateStatus.
                        if (this.statusDlg != null)
                        {
                            this.statusDlg.UpdateStatus(String.Empty);
                            this.statusDlg.UpdateStatus(Global.GetResourceString("StatusDiagramCancel"));
                        }
                    }

                    // Diagram generation thread completed task successfully
                    else if (threadStatus == Global.ThreadStop.Complete)
                    {
                        // Complete leaves the thread reference in place; only Abort clears it.
                        if (this.statusDlg != null)
                        {
                            this.statusDlg.UpdateStatus(String.Empty);
                            this.statusDlg.UpdateStatus(Global.GetResourceString("StatusDiagramComplete"));
                        }
                    }

                    else
                    {
                        // Any ThreadStop value other than Abort or Complete takes this branch and
                        // reports the abort message.
                        if (this.statusDlg != null)
                        {
                            this.statusDlg.UpdateStatus(String.Empty);
                            this.statusDlg.UpdateStatus(Global.GetResourceString("StatusDiagramAbort"));
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // No need to notify user
                return;
            }
            catch (VisioException visioEx)
            {
                throw new VisioException("Stop Diagram Generation", visioEx.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioException("Stop Diagram Generation", ex);
            }
            finally
            {
                // Runs on every exit, including early return and rethrow, so the guard handlers
                // always see generation as stopped afterwards.
                this._diagramGenerationOn = false;
                if (this.statusDlg != null)
                {
                    this.statusDlg.CancelButtonEnabled(false);
                    // Resets the form's DialogResult so a previous Cancel click does not carry
                    // over to the next run.
                    this.statusDlg.DialogResult = DialogResult.None;
                }
            }
        }

        /// <summary>
        /// Update Document Profile/Template Property
        /// </summary>
        private void ConfigureForAddin()
        {
            try
            {
                // Create a new Document Property for FindByCriteria
                VisioFunctions.UpdateDocumentProperty(this.visioDocument, (short)(VisSectionIndices.visSectionUser), "FindByCriteria", "0");

                // Setting a property on Document to Configure as Software Assessment Document
                VisioFunctions.UpdateDocumentProperty(this.visioDocument, (short)(VisSectionIndices.visSectionUser), Global.DocTemplateProp, "TRUE");
                
                // Set only after both writes succeed; it enables the save and idle handlers that
                // toggle the template property around each save.
                this.docConfigured = true;
            }
            catch (VisioException visioEx)
            {
                throw new VisioException("Configure For Addin", visioEx.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioException("Configure For Addin", ex);
            }
        }

        /// <summary>
        /// Generates Html Report for selected Network Shape
        /// </summary>
        /// <param name="shape">Visio Shape</param>
        /// <returns>string</returns>
        private string GenerateHtmlReport(Microsoft.Office.Interop.Visio.Shape shape)
        {
            string fileName = string.Empty;
            // Placeholders for one application row; each is replaced within the row most recently
            // inserted from newBody.
            string labelScore = "||Details_Score||";
            string labelApplications = "||Details_Application||";
            string labelComment = "||Details_Comment||";
            string labelRecommendation = "||Details_Recommendation||";
            string labelImage = "||Details_Image||";
            // The insertion marker is an HTML comment, so if it is left in the template it does
            // not render.
            string addData = "<!--||Details_ShapeData||-->";

            try
            {
                // No report is built while generation is running; an empty string makes the report
                // form show nothing.
                if (this.DiagramGenerationOn)
                    return string.Empty;

                if (!AddinShape.ValidNetworkShape(shape))
                    return string.Empty;

                // Each value comes from the shape's custom property cells; any null or empty value
                // is replaced with Global.NA below.
                string networkName = VisioFunctions.GetShapeProperty(shape, "Prop.NetworkName");
                string iPAddress = VisioFunctions.GetShapeProperty(shape, "Prop.IPAddress");
                string operatingSystem = VisioFunctions.GetShapeProperty(shape, "Prop.OperatingSystem");
                string processor = VisioFunctions.GetShapeProperty(shape, "Prop._VisDM_Processor");
                string processorType = VisioFunctions.GetShapeProperty(shape, "Prop._VisDM_Processor_Typein_bit");
                string processorSpeed = VisioFunctions.GetShapeProperty(shape, "Prop._VisDM_Processor_Speedin_MHz");
                string physicalMemory = VisioFunctions.GetShapeProperty(shape, "Prop._VisDM_Physical_Memoryin_MB");
                string freeDiskSpaceMB = VisioFunctions.GetShapeProperty(shape, "Prop._VisDM_Free_Disk_Spacein_GB");

                if (String.IsNullOrEmpty(networkName))
                    networkName = Global.NA;
                if (String.IsNullOrEmpty(iPAddress))
                    iPAddress = Global.NA;
                if (String.IsNullOrEmpty(operatingSystem))
                    operatingSystem = Global.NA;

                if (String.IsNullOrEmpty(processor))
                    processor = Global.NA;
                if (String.IsNullOrEmpty(processorType))
                    processorType = Global.NA;
                if (String.IsNullOrEmpty(processorSpeed))
                    processorSpeed = Global.NA;
                if (String.IsNullOrEmpty(physicalMemory))
                    physicalMemory = Global.NA;
                if (String.IsNullOrEmpty(freeDiskSpaceMB))
                    freeDiskSpaceMB = Global.NA;

                // A one-row table whose column names match the token suffixes: column "IPAddress"
                // fills "||Details_IPAddress||" in the template.
                DataTable dataTable = new DataTable();
                dataTable.Locale = CultureInfo.CurrentCulture;

                dataTable.Columns.Add("NetworkName", typeof(string));
                dataTable.Columns.Add("IPAddress", typeof(string));
                dataTable.Columns.Add("OperatingSystem", typeof(string));
                dataTable.Columns.Add("Processor", typeof(string));
                dataTable.Columns.Add("ProcessorType", typeof(string));
                dataTable.Columns.Add("ProcessorSpeed", typeof(string));
                dataTable.Columns.Add("PhysicalMemory", typeof(string));
                dataTable.Columns.Add("FreeSpace", typeof(string));

                DataRowCollection dataRowCollection = dataTable.Rows;

                // Prepare Row to populate across report files
                dataRowCollection.Add(networkName, iPAddress, operatingSystem, processor, processorType,
                    processorSpeed, physicalMemory, freeDiskSpaceMB);

                // One table row for one application. It ends with the addData marker again, so
                // each inserted row leaves the marker in place for the next.
                string newBody = "<tr><td><img src=\"" + labelScore + "\"></td><td style=\"width: 177px; color: black\">" +
                labelApplications + "</td><td style=\"width: 177px; color: black\">" + labelComment + "</td>" +
                "<td style=\"width: 177px; color: black\">" + labelRecommendation + "<p></p></td></tr>" + addData;

                // Check Html Report Template Exists
                if (!File.Exists(Global.HtmlReportTemplate))
                {
                    // Without the template, a message is shown and an empty path is returned, so
                    // the report form shows nothing.
                    MessageBox.Show(Global.GetResourceString("HtmlReportNotFound"));
                    return string.Empty;
                }

                // Reads the whole template; the reader is closed explicitly, not by a using block.
                StreamReader streamReader = new StreamReader(Global.HtmlReportTemplate);
                StringBuilder report = new StringBuilder(streamReader.ReadToEnd());
                streamReader.Close();

                // Replace all the tokens with shape property values
                for (int i = 0; i < dataTable.Columns.Count; i++)
                {
                    // Each cell value is HTML-encoded before substitution. For example, a network
                    // name "A&B" is inserted as "A&amp;B".
                    report = report.Replace("||Details_" + dataTable.Columns[i].ToString() + "||", WebUtility.HtmlEncode(dataTable.Rows[0].ItemArray[i].ToString()));
                }

                // The header image value is inserted as is, without HTML encoding.
                report = report.Replace(labelImage, Global.ImageOnReportHeader);

                // Check if any Applications exists
                int index = 1;
                // Reads the application properties in order from index 1 up, and stops at the
                // first missing index. For example, with properties 1 and 2 present and 3 absent,
                // two rows are produced.
                while (VisioFunctions.ShapePropertyExist(shape, Global.UserSoftwareAssessmentApplication + index.ToString(CultureInfo.InvariantCulture)))
                {
                    // Check if there are any comments are recommendations
                    string shapePropertyValue = VisioFunctions.GetShapeProperty(shape, Global.UserSoftwareAssessmentApplication + index.ToString(CultureInfo.CurrentCulture));
                    // Expected format: score;applications;comment;recommendation[;more
                    // recommendations]. For example, "<score>;Office;Needs patch;Install
                    // SP1;Reboot" yields four fields.
                    string[] stringTokens = shapePropertyValue.Split(';');

                    // Any application value with fewer than four fields abandons the whole report:
                    // an empty string is returned and no file is written.
                    if (stringTokens.Length < 4)
                        return string.Empty;

                    StringBuilder recommendations = new StringBuilder();

                    // Replaces the single marker with a new row, so its tokens are the only
                    // unfilled ones and the Replace calls below touch only this row.
                    report = report.Replace(addData, newBody);

                    // A non-numeric score makes ToInt32 throw, which is rewrapped as
                    // VisioException by the catch below.
                    switch (Convert.ToInt32(stringTokens[0], CultureInfo.InvariantCulture))
                    {
                        case (int)Global.Score.MeetsRecommended:
                            if (File.Exists(Global.ImageMeetsRecommended))
                            {
                                report = report.Replace(labelScore, Global.ImageMeetsRecommended);
                            }
                            break;
                        case (int)Global.Score.MeetsMinimum:
                            if (File.Exists(Global.ImageMeetsMinimum))
                            {
                                report = report.Replace(labelScore, Global.ImageMeetsMinimum);
                            }

                            break;
                        case (int)Global.Score.MeetsBelowMinimum:
                            if (File.Exists(Global.ImageMeetsBelowMinimum))
                            {
                                report = report.Replace(labelScore, Global.ImageMeetsBelowMinimum);
                            }

                            break;
                        // Scores outside the three known values, like a missing image, leave
                        // the score image blank.
                        default:
                            // Blank if not applicable
                            break;
                    }
                    // Runs after the switch in every case; if an image was substituted, no score
                    // token remains and this changes nothing.
                    report.Replace(labelScore, string.Empty);

                    // Set Applications for each row
                    report.Replace(labelApplications, WebUtility.HtmlEncode(stringTokens[1]));

                    // Set Comments for each row
                    report.Replace(labelComment, WebUtility.HtmlEncode(stringTokens[2]));

                    // Set Recommendations for each row
                    for (int i = 3; i < stringTokens.Length; i++)
                    {
                        if (recommendations.Length == 0)
                        {
                            recommendations.Append(WebUtility.HtmlEncode(stringTokens[i]));
                        }
                        else
                        {
                            recommendations.Append("<p>" + WebUtility.HtmlEncode(stringTokens[i]) + "</p>");
                        }
                    }

                    report.Replace(labelRecommendation, recommendations.ToString());

                    index = index + 1;
                }

                // Replace place holder for next row with empty
                report = report.Replace(addData, string.Empty);

                // Save file in temporary location
                fileName = Environment.GetEnvironmentVariable("temp") + "\\" +
                    shape.Document.Name + "_SoftwareAssessment.htm";
                // Written with StreamWriter's default encoding and closed explicitly.
                StreamWriter streamWriter = new StreamWriter(fileName);
                streamWriter.Write(report.ToString());
                streamWriter.Flush();
                streamWriter.Close();
            }
            catch (VisioException visioEx)
            {
                throw new VisioException("Html Report for Addin", visioEx.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioException("Html Report for Addin", ex);
            }

            // Returns the written file path, or an empty string if the method exited before
            // writing.
            return fileName;
        }
    }
}
