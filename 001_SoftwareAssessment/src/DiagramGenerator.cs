using System;
using System.Globalization;
using System.Windows.Forms;
using System.Threading;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Security.Principal;

using SoftwareAssessment.UtilityManager;
using Microsoft.Office.Interop.Visio;

namespace SoftwareAssessment
{
    /// <summary class="DiagramGenerator">
    /// Class Description
    /// <para>This class defines the methods &amp; properties that aid the Diagram Generation process.
    /// </para>
    /// </summary>
    internal partial class DiagramGenerator
    {
        #region Const Fields

        /// <summary>
        /// At 5 shapes per row and 6 rows per page, 30 shapes fill one page. Changing any of these
        /// three constants means changing the others and the fixed coordinates in the layout
        /// methods.
        /// </summary>
        private const int maxShapesPerPage = 30; //Maximum number of Shapes allowed per page.
        private const int maxRowsPerPage = 6;    //Maximum number of Rows per page.
        private const int maxShapesPerRow = 5;   //Maximum number of Shapes per row.

        #endregion

        #region Instance Fields

        private double spacingForX;             //Calculated value for Shape affinity along the X axis.
        private double spacingForY;              //Calculated value for Shape affinity along the Y axis.

        private Document addinDoc;              //Document associated with this instance of the Add-in.
        private VisioManager.FormStatus statusDlg;  //Staus Dialog Box.
        private System.Threading.Thread diagramThread;  //Thread running the Diagram Generation.
        #endregion

        #region Public Members

        /// <summary>
        /// Gets and Sets the associated Document of the Add-in with this Diagram Generator.
        /// </summary>
        public Document AddinDoc
        {
            get
            {
                return addinDoc;
            }
            set
            {
                addinDoc = value;
            }
        }

        /// <summary>
        /// Checks if an activeX Document is already present and returns a new document if one is not found.
        /// <para>NOTE:
        /// The below condition checks are done to make sure that the Page and the Document are
        /// not being or have already been populated with relevant Software Assessments.</para>
        /// </summary>
        public void CheckIfDocumentInUse()
        {
            Microsoft.Office.Interop.Visio.Document destDocument = AddinDoc.VisioDocument;

            //Initialize appropriately
            Microsoft.Office.Interop.Visio.Application visApp = destDocument.Application;
            Microsoft.Office.Interop.Visio.Page vsoPage = visApp.ActivePage;

            Document addinDocument = null;

            try
            {
                //DESIGN NOTE: Conditions to check if the active window is empty !!
                if (destDocument.Pages.Count > 2 || (vsoPage != null && vsoPage.Shapes.Count != 0) || addinDoc.DiagramGenerationOn)
                {
                    //Create a new document
                    try
                    {
                        // The flag is raised only around this add-in's own document creation,
                        // before AddEx runs, and lowered again if AddEx fails.
                        Global.InternalDocOpen = true;
                        destDocument = (Microsoft.Office.Interop.Visio.Document)Application.VisioApp.Documents.AddEx(SoftwareAssessment.UtilityManager.Global.SoftwareAssessmentTemplate, Microsoft.Office.Interop.Visio.VisMeasurementSystem.visMSUS, 0, 0);
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        Global.InternalDocOpen = false;
                        System.Globalization.CultureInfo currCulture = System.Globalization.CultureInfo.CurrentCulture;

                        System.Windows.Forms.MessageBox.Show(string.Format(currCulture, Global.GetResourceString("MessageFileNotFound"), Global.SoftwareAssessmentTemplate), Global.GetResourceString("MessageBoxCaption"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.ServiceNotification);
                        return;
                    }

                    // This loops until the add-in has a wrapper object for the new document. The
                    // flag is lowered as soon as a lookup has been made.
                    while (addinDocument == null)
                    {
                        addinDocument = Application.GetDocumentObject(destDocument);
                        Global.InternalDocOpen = false;
                    }
                }
                else
                {
                    //Use the existing document
                    addinDocument = addinDoc;
                }

                addinDocument.DiagramGenerationOn = true;

                // Show status window.
                addinDocument.StatusWindow.Visible = true;
                addinDocument.AddinUI.RefreshUIObject("SetStatusWindow");

                if (addinDocument.StatusWindow != null)
                {
                    statusDlg = (SoftwareAssessment.VisioManager.FormStatus)addinDocument.StatusWindow.FormToShow;
                }

                if (statusDlg != null)
                {
                    statusDlg.ResetStatus();
                    statusDlg.CancelButtonEnabled(true);
                    statusDlg.UpdateStatus(SoftwareAssessment.UtilityManager.Global.GetResourceString("StatusDiagramStart"));
                }

                // This lets the status window paint and take input before the worker thread
                // starts.
                System.Windows.Forms.Application.DoEvents();

                // The thread belongs to the target document's generator, which may belong to a
                // newly created document rather than this instance.
                addinDocument.DiagramGeneratorObj.diagramThread = null;
                addinDocument.DiagramGeneratorObj.diagramThread = new System.Threading.Thread(new ParameterizedThreadStart(addinDocument.DiagramGeneratorObj.StartDiagramThread));
                if (addinDocument.DiagramGeneratorObj.diagramThread != null)
                {
                    addinDocument.DiagramThread = addinDocument.DiagramGeneratorObj.diagramThread;
                    addinDocument.DiagramGeneratorObj.diagramThread.Name = SoftwareAssessment.UtilityManager.Global.GetResourceString("DiagramName_DiagramGenerator");
                    // The target document is passed as the thread argument. StartDiagramThread
                    // casts it back to Document.
                    addinDocument.DiagramGeneratorObj.diagramThread.Start(addinDocument);
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (SoftwareAssessment.VisioManager.VisioException ex)
            {
                SoftwareAssessment.VisioManager.VisioException.HandleExceptions(SoftwareAssessment.UtilityManager.Global.GetResourceString("Exception_MsgBox_Caption"), SoftwareAssessment.UtilityManager.Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
                addinDocument.StopDiagramGeneration(Global.ThreadStop.ThereWereExceptions);
            }
            catch (System.Exception ex)
            {
                SoftwareAssessment.VisioManager.VisioException.HandleExceptions(SoftwareAssessment.UtilityManager.Global.GetResourceString("Exception_MsgBox_Caption"), SoftwareAssessment.UtilityManager.Global.GetResourceString("Exception_UsrMsg"), ex);
                addinDocument.StopDiagramGeneration(Global.ThreadStop.ThereWereExceptions);
            }
        }

        /// <summary>
        /// This Method executes the Diagram Generation Functionalities in a separate thread.
        /// </summary>
        /// <param name="addinDoc">Document associated with the Add-in</param>
        public void StartDiagramThread(object addinDoc)
        {
            Document tempAddinDocument = (Document)addinDoc;
            Microsoft.Office.Interop.Visio.Page vsoPage = null;

            try
            {
                // Both query options go through the analyzer, which returns one DataTable per
                // master name. A missing table leaves that recordset unset.
                if (Global.IPOption == Global.InputDataOption.WmiQueryServices || Global.IPOption == Global.InputDataOption.QueryBase)
                {
                    System.Collections.Hashtable dataWorkspaces = tempAddinDocument.DocAnalyzer.Analyze();

                    if (dataWorkspaces != null)
                    {
                        DataTable serverWorkspace = (DataTable)dataWorkspaces[SoftwareAssessment.UtilityManager.Global.ServerMasterName];
                        DataTable clientWorkspace = (DataTable)dataWorkspaces[SoftwareAssessment.UtilityManager.Global.ClientMasterName];

                        if (serverWorkspace != null)
                        {
                            string adoRecordSetXML = VisioManager.VisioFunctions.ConvertToAdoRecordsetXml(serverWorkspace);
                            tempAddinDocument.ServerDR = tempAddinDocument.VisioDocument.DataRecordsets.AddFromXML(adoRecordSetXML, 0, SoftwareAssessment.UtilityManager.Global.ServerDataRecordSetName);
                        }

                        if (clientWorkspace != null)
                        {
                            string adoRecordSetXML = VisioManager.VisioFunctions.ConvertToAdoRecordsetXml(clientWorkspace);
                            tempAddinDocument.ClientDR = tempAddinDocument.VisioDocument.DataRecordsets.AddFromXML(adoRecordSetXML, 0, SoftwareAssessment.UtilityManager.Global.ClientDataRecordSetName);
                        }
                    }
                }
                else if (Global.IPOption == Global.InputDataOption.Excel)
                {
                    tempAddinDocument.ServerDR = tempAddinDocument.VisioDocument.DataRecordsets.Add(SoftwareAssessment.UtilityManager.Global.ExcelConnString, SoftwareAssessment.UtilityManager.Global.ServerSelectQuery, 0, SoftwareAssessment.UtilityManager.Global.ServerDataRecordSetNameDetails);
                    tempAddinDocument.ClientDR = tempAddinDocument.VisioDocument.DataRecordsets.Add(SoftwareAssessment.UtilityManager.Global.ExcelConnString, SoftwareAssessment.UtilityManager.Global.ClientSelectQuery, 0, SoftwareAssessment.UtilityManager.Global.ClientDataRecordSetNameDetails);
                }
                else
                {
                    // Saved data is used only when both the server and the client XML are present.
                    // Otherwise the thread returns after showing an error.
                    if (SoftwareAssessment.UtilityManager.Global.AdoClientXML != null && SoftwareAssessment.UtilityManager.Global.AdoServerXML != null)
                    {
                        tempAddinDocument.ServerDR = tempAddinDocument.VisioDocument.DataRecordsets.AddFromXML(SoftwareAssessment.UtilityManager.Global.AdoServerXML, 0, SoftwareAssessment.UtilityManager.Global.ServerDataRecordSetNameDetails);
                        tempAddinDocument.ClientDR = tempAddinDocument.VisioDocument.DataRecordsets.AddFromXML(SoftwareAssessment.UtilityManager.Global.AdoClientXML, 0, SoftwareAssessment.UtilityManager.Global.ClientDataRecordSetNameDetails);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(SoftwareAssessment.UtilityManager.Global.GetResourceString("WizardDetailsNotFound"), SoftwareAssessment.UtilityManager.Global.GetResourceString("MessageBoxCaption"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.ServiceNotification);
                        return;
                    }
                }

                VisioManager.VisioFunctions.ShowExternalDataWindow(tempAddinDocument.VisioWindow);

                System.Array machineArrServers = tempAddinDocument.ServerDR != null ? tempAddinDocument.ServerDR.GetDataRowIDs(string.Empty) : null;
                if ((machineArrServers != null) && (machineArrServers.Length > 0))
                {
                    vsoPage = tempAddinDocument.VisioDocument.Pages[1];

                    tempAddinDocument.DiagramGeneratorObj.CreateDiagram(tempAddinDocument.VisioDocument, vsoPage, SoftwareAssessment.UtilityManager.Global.ServerMasterName, machineArrServers, SoftwareAssessment.UtilityManager.Global.ServerDataRecordSetName);
                }

                System.Array machineArrClients = tempAddinDocument.ClientDR != null ? tempAddinDocument.ClientDR.GetDataRowIDs(string.Empty) : null;
                if ((machineArrClients != null) && (machineArrClients.Length > 0))
                {
                    // Clients share page 1 when there were no servers, and get a new page after
                    // the server diagram otherwise.
                    if (vsoPage == null)
                    {
                        vsoPage = tempAddinDocument.VisioDocument.Pages[1];
                    }
                    else
                    {
                        vsoPage = tempAddinDocument.VisioDocument.Pages.Add();
                    }

                    tempAddinDocument.DiagramGeneratorObj.CreateDiagram(tempAddinDocument.VisioDocument, vsoPage, SoftwareAssessment.UtilityManager.Global.ClientMasterName, machineArrClients, SoftwareAssessment.UtilityManager.Global.ClientDataRecordSetName);
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (SoftwareAssessment.VisioManager.VisioException ex)
            {
                SoftwareAssessment.VisioManager.VisioException.HandleExceptions(SoftwareAssessment.UtilityManager.Global.GetResourceString("Exception_MsgBox_Caption"), SoftwareAssessment.UtilityManager.Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
                tempAddinDocument.StopDiagramGeneration(Global.ThreadStop.ThereWereExceptions);
            }
            catch (System.Exception ex)
            {
                SoftwareAssessment.VisioManager.VisioException.HandleExceptions(SoftwareAssessment.UtilityManager.Global.GetResourceString("Exception_MsgBox_Caption"), SoftwareAssessment.UtilityManager.Global.GetResourceString("Exception_UsrMsg"), ex);
                tempAddinDocument.StopDiagramGeneration(Global.ThreadStop.ThereWereExceptions);
            }
            finally
            {
                try
                {
                    // Paths that already stopped generation with an error leave
                    // DiagramGenerationOn false, so the normal end is signalled only once.
                    if (tempAddinDocument != null && tempAddinDocument.DiagramGenerationOn)
                    {
                        tempAddinDocument.StopDiagramGeneration(Global.ThreadStop.DiagramGenerationEnded);
                    }
                }
                catch (SoftwareAssessment.VisioManager.VisioException ex)
                {
                    SoftwareAssessment.VisioManager.VisioException.HandleExceptions(SoftwareAssessment.UtilityManager.Global.GetResourceString("Exception_MsgBox_Caption"), SoftwareAssessment.UtilityManager.Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
                }
            }
        }

        /// <summary class="CreateDiagram">
        /// This method creates new shapes for the array of Server computers
        /// corresponding to the data-records.
        /// </summary>
        /// <param name="currDoc">
        /// Current document to which the diagram must be added.</param>
        /// <param name="vsoPage">
        /// Current page on which the diagram must be added.</param>
        /// <param name="masterName">
        /// Name of the master for the type of Software Assessment Diagram to be created.</param>
        /// <param name="machineArr">
        /// Array which needs to be machines to enumerate.</param>
        /// <param name="machineDR">
        /// Machine's detail dataRecord to which these shapes are linked to.</param>
        public void CreateDiagram(Microsoft.Office.Interop.Visio.Document currDoc, Microsoft.Office.Interop.Visio.Page vsoPage, string masterName, System.Array machineArr, string machineDR)
		{
            Master vsoImagesMaster = null;
            Master vsoEthernetMaster = null;
            int currAppUndoScopeID = 0;

            try
            {
                if (currDoc == null)
                {
                    return;
                }

                // Begin an undo scope for the whole diagram.
                currAppUndoScopeID = Application.VisioApp.BeginUndoScope(masterName + " Diagram");
                // Begin and end of the undo scope are paired, so all pages of one diagram undo as
                // a single step. The scope is ended in the finally block, on every way out.

                //Get the masters required for drawing the shapes.
                //NOTE: In case the stencil or the master was not found a message is shown
                //and the execution will stop at this point.

                try
                {
                    // Both masters come from the stencil document by universal name. A missing
                    // stencil or master raises a COMException, which is handled here.
                    vsoEthernetMaster = Application.VisioApp.Documents[SoftwareAssessment.UtilityManager.Global.SoftwareAssessmentStencil].Masters.get_ItemU(SoftwareAssessment.UtilityManager.Global.EthernetMasterName);
                    vsoImagesMaster = Application.VisioApp.Documents[SoftwareAssessment.UtilityManager.Global.SoftwareAssessmentStencil].Masters.get_ItemU(masterName);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    System.Globalization.CultureInfo currCulture = System.Globalization.CultureInfo.CurrentCulture;
                    System.Windows.Forms.MessageBox.Show(string.Format(currCulture, Global.GetResourceString("MessageFileNotFound"), Global.SoftwareAssessmentStencil), Global.GetResourceString("MessageBoxCaption"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.ServiceNotification);
                    return;
                }

                // Shapes are linked to a recordset by name, so a document without recordsets or a
                // blank name cannot be linked.
                if (currDoc.DataRecordsets.Count < 1 || string.IsNullOrEmpty(machineDR))
                {
                    System.Windows.Forms.MessageBox.Show(SoftwareAssessment.UtilityManager.Global.GetResourceString("MessageInsufficientData"), SoftwareAssessment.UtilityManager.Global.GetResourceString("MessageBoxCaption"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.ServiceNotification);
                    return;
                }
                else
                {
                    // An empty array gives 0 pages, so nothing is drawn but the undo scope is
                    // still closed.
                    int totalCount = machineArr.Length;                         //Total number of rows
                    // Pages are rounded up. Example: 65 machines give 65 / 30 = 2 with remainder
                    // 5, so 3 pages.
                    int pageCount = totalCount / maxShapesPerPage;              //Total number of pages 
                    int remainingShapesCount = totalCount % maxShapesPerPage;   //Remaining shapes 

                    if (remainingShapesCount != 0)
                    {
                        //Add one more page for remaining shapes
                        pageCount += 1;
                    }

                    int shapeCount = 0;

                    System.Array connectorXYArray = null;
                    System.Array ethernetConnectorsIDArray = null;

                    //'' Default X and Y for device shape
                    Double shapePosX = 0.35;
                    Double shapePosY = 4.4;
                    string inch = " in";
                    //'' Default height of Ethernet, currently this value will get adjusted after we determine how many
                    //'' device connections to have.
                    Double ethernetHeight = 7.6;
                    int totalRow = 0;
                    int shapesLastRow = 0;
                    int remainingMachines = totalCount;
                    int machineCount = 0;

                    // Both spacings must be set before any layout method runs, because every
                    // position below is derived from them.
                    CalculateSpacingX(maxShapesPerRow);

                    CalculateSpacingY(maxRowsPerPage);

                    //Start inserting shapes
                    for (int pageIndex = 0; pageIndex < pageCount; pageIndex++)
                    {
                        // The first page is the one passed in by the caller. Only later pages are
                        // created here.
                        if (pageIndex != 0)
                        {
                            //Add subsequent pages only
                            vsoPage = currDoc.Pages.Add();
                        }

                        //NameU (Universal Name) should be used to guarantee a unique name.
                        //Also, set the page dimensions
                        vsoPage.PageSheet.Cells["PageWidth"].FormulaU = "11 in";
                        // These page dimensions, 11 x 8.5 in landscape, are the ones the fixed X
                        // and Y limits in the layout methods assume.
                        vsoPage.PageSheet.Cells["PageHeight"].FormulaU = "8.5 in";
                        
                        // Pages are named from the master plus a 1-based page number, for example
                        // the master name followed by 1, then 2.
                        vsoPage.NameU = masterName + Convert.ToString((pageIndex + 1), System.Globalization.CultureInfo.CurrentCulture);
                        DropPageLabel(vsoPage);

                        //Add maxShapesPerPage shapes only if it is not the client/server machine shape else add number of remaining shapes
                        if (remainingMachines >= maxShapesPerPage)
                        {
                            machineCount = maxShapesPerPage;
                            remainingMachines -= maxShapesPerPage;
                        }
                        else
                        {
                            machineCount = remainingMachines;
                        }

                        //Calcualte no of rows and no of shapes in the last row of the page
                        totalRow = machineCount / maxShapesPerRow;
                        shapesLastRow = machineCount % maxShapesPerRow;

                        if (shapesLastRow != 0)
                        {
                            totalRow += 1;
                        }
                        //aligned in center
                        ethernetHeight = ethernetHeight - (maxRowsPerPage - totalRow) * spacingForY;
                        // Half of the unused height shifts the backbone down so it stays
                        // vertically centred. Example: 3 rows give 4.4 + 3 * 0.6 = 6.2.
                        shapePosY = shapePosY + ((maxRowsPerPage - totalRow) * (spacingForY / 2));

                        //Drop ethernet and then drop machines
                        Microsoft.Office.Interop.Visio.Shape ethernetShape = vsoPage.Drop(vsoEthernetMaster, shapePosX, shapePosY);
                        ethernetShape.CellsSRC[(int)VisSectionIndices.visSectionObject,
                            (int)VisRowIndices.visRowXFormOut,
                            (int)VisCellIndices.visXFormWidth].FormulaU =
                            Convert.ToString(ethernetHeight, System.Globalization.CultureInfo.InvariantCulture) + inch;

                        DropManyConnectors(vsoPage, ref connectorXYArray, ref ethernetConnectorsIDArray, totalRow);

                        //Get last row shapecount
                        shapesLastRow = machineCount - (maxShapesPerRow * (totalRow - 1));

                        ConfigureEthernetShapes(vsoPage, ethernetShape, ethernetConnectorsIDArray, ethernetHeight, shapesLastRow);

                        //Drop Targets and glue to connectors across 30 shapes per page, 5 shape a row
                        ConfigureMachineShapes(currDoc, vsoPage, vsoImagesMaster, machineArr, machineCount, shapeCount, machineDR);

                        // This moves the offset into machineArr forward, so the next page
                        // continues where this one stopped.
                        shapeCount = shapeCount + machineCount;
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (VisioManager.VisioException ex)
            {
                // Failures are rewrapped with the inner exception, so the catch blocks in
                // StartDiagramThread report the underlying cause.
                throw new VisioManager.VisioException("Create Diagram", ex.InnerException);
            }
            catch (System.Exception ex)
            {
                throw new VisioManager.VisioException("Create Diagram", ex);
            }
            finally
            {
                if (currAppUndoScopeID != 0)
                {
                    Application.VisioApp.EndUndoScope(currAppUndoScopeID, true);
                }
            }
        }

        #endregion

        #region Instance Methods

        /// <summary class="CalculateSpacingX">
        /// This method calculates the spacing between shapes to be dropped along the X axis.
        /// </summary>
        /// <param name="NumberOfMachinesPerRow">
        /// This is the number of Machines per Row across the Page as specified by the user.</param>
        private void CalculateSpacingX(int NumberOfMachinesPerRow)
        {
            try 
            {
                //DESIGN NOTE: 
                //These values are calculated based on the nature of the Add-in. In this case, these 
                //values are value of the total width available, colums available in that width.
                if (NumberOfMachinesPerRow == 0)
                {
                    spacingForX = 0.6;
                }
                else
                {
                    //Dimensions can be changed to genericize
                    Double widthOfPage = 11;
                    Double xStartPoint = 0.8;

                    // The usable width is the 11 in page minus the 0.8 in left start. Example: (11
                    // - 0.8) / 5 = 2.04 in between machine columns.
                    spacingForX = (widthOfPage - xStartPoint) / NumberOfMachinesPerRow;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (VisioManager.VisioException ex)
            {
                throw new VisioManager.VisioException("Create Diagram", ex.InnerException);
            }
            catch (System.Exception ex)
            {
                throw new VisioManager.VisioException("Create Diagram", ex);
            }
        }

        /// <summary class="CalculateSpacingY">
        /// This method calculates the spacing between shapes to be dropped along the Y axis.
        /// </summary>
        /// <param name="NumberOfRows">
        /// This is the number of Rows down the Page as specified by the user.</param>
        private void CalculateSpacingY(int NumberOfRows)
        {
            try
            {
                //DESIGN NOTE: 
                //These values are calculated based on the nature of the Add-in. In this case, these 
                //values are value of the total height available, rows available in that height.
                if (NumberOfRows == 0)
                {
                    spacingForY = 1.2;
                }
                else
                {
                    //Dimensions can be changed to genericize
                    Double heightOfPage = 7.2;
                    // Example: 7.2 / 6 = 1.2 in between rows. Every vertical step in the layout
                    // uses this value.
                    spacingForY = heightOfPage / NumberOfRows;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (VisioManager.VisioException ex)
            {
                throw new VisioManager.VisioException("Create Diagram", ex.InnerException);
            }
            catch (System.Exception ex)
            {
                throw new VisioManager.VisioException("Create Diagram", ex);
            }
        }

        /// Method which Fills the XY position of the Connector for a Shape
        private void FillConnectorXYPositions(ref System.Array xyArray, int shapeCount)
        {
            try
            {
                //XY positions are already determined, no need to fill again
                if (xyArray != null && xyArray.Length == shapeCount)
                {
                    return;
                }

                // Each point takes two slots, X then Y, so the array holds shapeCount * 2 values.
                xyArray = new Double[shapeCount * 2];

                Double x1 = 0.45;
                //'' Default Y position of ethernet it is aligned with first shape
                Double y1 = 7.6;

                // Default X position for connectors endpoints
                for (int i = 0; i < shapeCount; i++)
                {
                    // Points that would fall below the page bottom are left unfilled.
                    if (y1 < 0)
                    {
                        break;
                    }
                    // Calculate Default starting points of each device connector to ethernet
                    xyArray.SetValue(x1, i * 2);
                    xyArray.SetValue(y1, (i * 2) + 1);
                    y1 = y1 - spacingForY;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (VisioManager.VisioException ex)
            {
                throw new VisioManager.VisioException("Create Diagram", ex.InnerException);
            }
            catch (System.Exception ex)
            {
                throw new VisioManager.VisioException("Create Diagram", ex);
            }
        }

        /// This Method Configures the Ethernet Shape by Connecting them to the Device/Shape Connectors
        private void ConfigureEthernetShapes(Microsoft.Office.Interop.Visio.Page vsoPage, Microsoft.Office.Interop.Visio.Shape ethernetShape, System.Array idConnectorArray, double ethernetWidth, int machineCntLastRow)
        {
            double x1 = 0.45;
            double y1 = 7.6;
            double endX = 10.4;
            double endY = y1;
            // This value is passed on as the X of each new connection point along the backbone's
            // own width, one point per row, dropping by spacingForY each row. Example: width 4.0
            // gives 3.4, then 2.2, then 1.0.
            double ethernetX = ethernetWidth - 0.6;
            int cnt = 0;
            Microsoft.Office.Interop.Visio.Shape currentConnector = null;

            try
            {
                // Connector IDs are read as 16-bit values to match get_ItemFromID16.
                foreach (short currentId in idConnectorArray)
                {
                    currentConnector = vsoPage.Shapes.get_ItemFromID16(currentId);
                    if (cnt == idConnectorArray.Length - 1)
                    {
                        // Only the last row ends above its last machine. Example: 2 machines give
                        // 1 * 2.04 + 0.8 = 2.84.
                        endX = (machineCntLastRow - 1) * spacingForX + 0.8;
                    }
                    else
                    {
                        // Full rows reach the fifth shape's X. Example: 4 * 2.04 + 0.8 = 8.96, the
                        // same X ConfigureMachineShapes gives the fifth machine.
                        endX = 4 * spacingForX + 0.8;
                    }

                    //Connect the Ethernet
                    connectShapeWithDynamicGlueAndConnector(ethernetShape, currentConnector, ethernetX, x1, y1, endX, endY);

                    //Prepare for next shape column
                    y1 = y1 - spacingForY;

                    //Ethernet Cable going down 
                    ethernetX = ethernetX - spacingForY;
                    endY = y1;
                    cnt = cnt + 1;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (VisioManager.VisioException ex)
            {
                throw new VisioManager.VisioException("Create Diagram", ex.InnerException);
            }
            catch (System.Exception ex)
            {
                throw new VisioManager.VisioException("Create Diagram", ex);
            }
        }

        /// This Method Configures the Machine/Server Shapes by Setting appropriate Values
        /// into the Shape-Sheet.
        public void ConfigureMachineShapes(Microsoft.Office.Interop.Visio.Document activeDocument, Microsoft.Office.Interop.Visio.Page vsoPage, Microsoft.Office.Interop.Visio.Master shapeMaster, System.Array idServerArray, int shapeCount, int beginCount, string machineDRname)
        {
            int index = beginCount;

            double x1 = 0.8;
            double y1 = 7.1;
            Microsoft.Office.Interop.Visio.Shape currentShape = null;

            try
            {
                for (int machineCounter = 0; machineCounter < shapeCount; machineCounter++)
                {
                    //If there are more than 5 machines to drop, drop the next 5 machines in the next row
                    if (x1 > 10.4)
                    {
                        x1 = 0.8;
                        y1 = y1 - spacingForY;
                    }
                    //If there are more than 30 column per page, abort
                    if (y1 < 0)
                    {
                        break;
                    }
                    // Row IDs are narrowed to short for DropLinked. An ID above 32767 throws an
                    // OverflowException, which surfaces as a VisioException.
                    short currentId = System.Convert.ToInt16(idServerArray.GetValue(index), System.Globalization.CultureInfo.InvariantCulture);

                    // The recordset is looked up again for every machine, so a recordset deleted
                    // during generation stops the page with a message.
                    Microsoft.Office.Interop.Visio.DataRecordset objDataRecordset = VisioManager.VisioFunctions.GetDataRecordset(activeDocument.DataRecordsets, machineDRname);
                    if (objDataRecordset != null)
                    {
                        // Each drop links the new shape to one data row, using the recordset's ID
                        // and the row ID.
                        currentShape = vsoPage.DropLinked(shapeMaster, x1, y1, objDataRecordset.ID, currentId, false );
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show( SoftwareAssessment.UtilityManager.Global.GetResourceString( "Record_Set_Deleted" ) );
                        return;
                    }

                    // A short connector goes from the machine's position up 0.5 in and is glued to
                    // the machine. This row of connectors lines up with the branches drawn from
                    // the backbone.
                    connectShapeWithDynamicGlueAndConnector(currentShape, x1, y1, x1, y1 + 0.5);

                    //Prepare for next shape column
                    x1 = x1 + spacingForX;
                    index = index + 1;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (VisioManager.VisioException ex)
            {
                throw new VisioManager.VisioException("Create Diagram", ex.InnerException);
            }
            catch (System.Exception ex)
            {
                throw new VisioManager.VisioException("Create Diagram", ex);
            }
        }

        /// This method takes two InputWithConnector Shape (i.e., an Output Shape & an
        /// Input/Output Shape) as Input parameters and uses Connectors & Dynamic Gluing to
        /// Connect them. The third input parameter is the end-X value of the Connector.
        private static void connectShapeWithDynamicGlueAndConnector(Microsoft.Office.Interop.Visio.Shape shapeTo,
            Microsoft.Office.Interop.Visio.Shape connector,
            double connectorY,
            double connectorBeginX, double connectorBeginY, double connectorEndX, double connectorEndY)
        {
            try
            {
                connector.CellsSRC[(int)VisSectionIndices.visSectionObject,
                    (int)VisRowIndices.visRowShapeLayout, (int)VisCellIndices.visSLOLineRouteExt].FormulaU = "1";

                connector.CellsSRC[(int)VisSectionIndices.visSectionObject,
                    (int)VisRowIndices.visRowShapeLayout, (int)VisCellIndices.visSLORouteStyle].FormulaU = "16";

                Microsoft.Office.Interop.Visio.Cell vsoFromCell =
                    connector.CellsSRC[(int)VisSectionIndices.visSectionObject,
                        (int)VisRowIndices.visRowXForm1D,
                            (int)VisCellIndices.vis1DBeginX];
                // FormulaForceU writes the end points even when the cells are guarded.
                vsoFromCell.FormulaForceU =
                    Convert.ToString(connectorBeginX, System.Globalization.CultureInfo.InvariantCulture);

                connector.CellsSRC[(int)VisSectionIndices.visSectionObject,
                        (int)VisRowIndices.visRowXForm1D,
                            (int)VisCellIndices.vis1DBeginY].FormulaForceU =
                    Convert.ToString(connectorBeginY, System.Globalization.CultureInfo.InvariantCulture);

                Microsoft.Office.Interop.Visio.Cell vsoToCell =
                    connector.CellsSRC[(int)VisSectionIndices.visSectionObject,
                       (int)VisRowIndices.visRowXForm1D,
                          (int)VisCellIndices.vis1DEndX];
                vsoToCell.FormulaForceU =
                    Convert.ToString(connectorEndX, System.Globalization.CultureInfo.InvariantCulture);

                connector.CellsSRC[(int)VisSectionIndices.visSectionObject,
                        (int)VisRowIndices.visRowXForm1D, (int)VisCellIndices.vis1DEndY].FormulaForceU =
                    Convert.ToString(connectorEndY, System.Globalization.CultureInfo.InvariantCulture);

                // Connector's fromcell and shape's pin cell      
                if (shapeTo.Master != null && (string.Compare(shapeTo.Master.NameU,
                        SoftwareAssessment.UtilityManager.Global.ServerMasterName, true, System.Globalization.CultureInfo.InvariantCulture) == 0 || string.Compare(shapeTo.Master.NameU,
                                SoftwareAssessment.UtilityManager.Global.ClientMasterName, true, System.Globalization.CultureInfo.InvariantCulture) == 0))
                {
                    // The machine masters are glued by PinX, which glues the connector to the
                    // shape as a whole.
                    vsoFromCell.GlueTo(shapeTo.CellsSRC[(int)VisSectionIndices.visSectionObject,
                        (int)VisRowIndices.visRowXFormOut,
                            (int)VisCellIndices.visXFormPinX]);
                }

                // Connector's fromcell and shape's connection point cell
                if (shapeTo.Master != null && shapeTo.Master.NameU == SoftwareAssessment.UtilityManager.Global.EthernetMasterName)
                {
                    // Add new connection point
                    short index = AddConnectionPointToShape(shapeTo, connectorY);
                    vsoFromCell.GlueTo(shapeTo.CellsSRC[(int)VisSectionIndices.visSectionConnectionPts, index, (int)VisCellIndices.visX]);
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (VisioManager.VisioException ex)
            {
                throw new VisioManager.VisioException("Add dynamic connector", ex.InnerException);
            }
            catch (System.Exception ex)
            {
                throw new VisioManager.VisioException("Add dynamic connector", ex);
            }
        }

        /// <summary>
        /// This method drops a Dynamic Connector at the given position and glues it to a Shape.
        /// </summary>
        /// <param name="shapeTo">Shape to which the Connector is glued.</param>
        /// <param name="connectorBeginX">X value of the Connector's begin point.</param>
        /// <param name="connectorBeginY">Y value of the Connector's begin point.</param>
        /// <param name="connectorEndX">X value of the Connector's end point.</param>
        /// <param name="connectorEndY">Y value of the Connector's end point.</param>
        private static void connectShapeWithDynamicGlueAndConnector(Microsoft.Office.Interop.Visio.Shape shapeTo,
            double connectorBeginX, double connectorBeginY, double connectorEndX, double connectorEndY)
        {
            Microsoft.Office.Interop.Visio.Page page = shapeTo.ContainingPage;
            try
            {
                // A new dynamic connector is dropped for every machine using the application's
                // connector tool.
                Microsoft.Office.Interop.Visio.Shape currentConnector = page.Drop(Application.VisioApp.ConnectorToolDataObject, connectorBeginX, connectorBeginY);

                currentConnector.CellsSRC[(int)VisSectionIndices.visSectionObject,
                    (int)VisRowIndices.visRowShapeLayout, (int)VisCellIndices.visSLOLineRouteExt].FormulaU = "1";

                currentConnector.CellsSRC[(int)VisSectionIndices.visSectionObject,
                    (int)VisRowIndices.visRowShapeLayout, (int)VisCellIndices.visSLORouteStyle].FormulaU = "16";


                Microsoft.Office.Interop.Visio.Cell vsoFromCell =
                    currentConnector.CellsSRC[(int)VisSectionIndices.visSectionObject,
                        (int)VisRowIndices.visRowXForm1D,
                            (int)VisCellIndices.vis1DBeginX];
                vsoFromCell.FormulaForceU =
                    Convert.ToString(connectorBeginX, System.Globalization.CultureInfo.InvariantCulture);

                currentConnector.CellsSRC[(int)VisSectionIndices.visSectionObject,
                        (int)VisRowIndices.visRowXForm1D,
                            (int)VisCellIndices.vis1DBeginY].FormulaForceU =
                    Convert.ToString(connectorBeginY, System.Globalization.CultureInfo.InvariantCulture);

                Microsoft.Office.Interop.Visio.Cell vsoToCell =
                    currentConnector.CellsSRC[(int)VisSectionIndices.visSectionObject,
                       (int)VisRowIndices.visRowXForm1D,
                          (int)VisCellIndices.vis1DEndX];
                vsoToCell.FormulaForceU =
                    Convert.ToString(connectorEndX, System.Globalization.CultureInfo.InvariantCulture);

                currentConnector.CellsSRC[(int)VisSectionIndices.visSectionObject,
                        (int)VisRowIndices.visRowXForm1D, (int)VisCellIndices.vis1DEndY].FormulaForceU =
                    Convert.ToString(connectorEndY, System.Globalization.CultureInfo.InvariantCulture);

                // Connector's fromcell and shape's pin cell      
                vsoFromCell.GlueTo(shapeTo.CellsSRC[(int)VisSectionIndices.visSectionObject,
                (int)VisRowIndices.visRowXFormOut,
                (int)VisCellIndices.visXFormPinX]);
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (VisioManager.VisioException ex)
            {
                throw new VisioManager.VisioException("Add dynamic connector", ex.InnerException);
            }
            catch (System.Exception ex)
            {
                throw new VisioManager.VisioException("Add dynamic connector", ex);
            }
        }

        /// This method adds a Connection point to a Shape depending on its y value
        /// and returns the index of the added connection point
        private static short AddConnectionPointToShape(Microsoft.Office.Interop.Visio.Shape shape, double connectorY)
        {
            // Determine if Connection Point Section already exists
            bool sectionExists = Convert.ToBoolean(shape.get_SectionExists((short)VisSectionIndices.visSectionConnectionPts, (short)VisExistsFlags.visExistsAnywhere));

            short connectionRowIndex = -1;
            try
            {
                // The connection point section is added only when the shape has none, so repeated
                // calls append rows.
                if (sectionExists == false)
                {
                    // Add Connection Point Section
                    shape.AddSection((short)VisSectionIndices.visSectionConnectionPts);
                }
                // Appending at visRowLast returns the new row's index, and that index is the one
                // the caller glues to.
                connectionRowIndex = shape.AddRow((short)VisSectionIndices.visSectionConnectionPts, (short)VisRowIndices.visRowLast, 0);

                shape.CellsSRC[(int)VisSectionIndices.visSectionConnectionPts,
                    connectionRowIndex, (int)VisCellIndices.visX].FormulaU = Convert.ToString(connectorY, System.Globalization.CultureInfo.InvariantCulture);

                // The point sits at mid-height of the shape and moves only along X.
                shape.CellsSRC[(int)VisSectionIndices.visSectionConnectionPts,
                    connectionRowIndex, (int)VisCellIndices.visY].FormulaU = "Height*0.5";
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (VisioManager.VisioException ex)
            {
                throw new VisioManager.VisioException("Add Connection Point", ex.InnerException);
            }
            catch (System.Exception ex)
            {
                throw new VisioManager.VisioException("Add Connection Point", ex);
            }
            return connectionRowIndex;
        }

        public static void DropPageLabel(Microsoft.Office.Interop.Visio.Page currPage)
        {
            // This zero-height rectangle from 3.75 to 7.25 in at y 8.0 is centred on the 11 in
            // page width and serves as the title box.
            Microsoft.Office.Interop.Visio.Shape lb = currPage.DrawRectangle(3.75, 8.0 ,7.25, 8.0);
            lb.Text = SoftwareAssessment.UtilityManager.Global.GetResourceString("LabelPage");
            lb.LineStyle = "Text Only";
            Microsoft.Office.Interop.Visio.Characters ch = lb.Characters;
            ch.Begin = 0;
            // Only the first 28 characters of the label are set to bold.
            ch.End = 28;
            ch.set_CharProps((short)VisCellIndices.visCharacterStyle, (short)VisCellVals.visBold);
        }
        #endregion Instance Methods
    }
}
