/*
 * Checks the machine shapes of a Visio drawing against hardware requirements read from an XML
 * config file and writes the results back into each shape's user cells. UpgradationScenarios is
 * the entry point: it picks the shapes to check, and UpgradeMachineShape processes each one. For
 * every application node, GetRequirements reads the Recommended and then the Minimum thresholds,
 * and CompareReqAgainstShapeData measures the shape's discovered hardware against them. Both
 * setters must be called before UpgradationScenarios. The whole-document scan reads the Visio
 * document, and the report refresh uses the add-in document.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using SoftwareAssessment;
using SoftwareAssessment.VisioManager;
using SoftwareAssessment.UtilityManager;
using Microsoft.Office.Interop.Visio;

namespace SoftwareAssessment
{
    /// <summary>
    /// Holds no results of its own; every outcome is written into shape cells, so running it again
    /// on the same shape replaces the earlier outcome.
    /// </summary>
    internal class UpgradeTo
    {
        #region Private Data Members
        /// <summary>
        /// Add-in document whose report window is refreshed and shown after at least one shape has
        /// been processed.
        /// </summary>
        Document _softwareAssessmentDocument;
        /// <summary>
        /// Document whose pages are all scanned when the drawing window has no selection.
        /// </summary>
        Microsoft.Office.Interop.Visio.Document visioDocument;
        /// <summary>
        /// Set when a requirement value in the config doesn't parse as a number; it is reset to
        /// false at the start of each UpgradationScenarios run.
        /// </summary>
        bool inValidXML;

        #endregion Private Data Members

        #region Public Methods
        /// <summary>
        /// Write-only; it has to be assigned before UpgradationScenarios reaches its success path.
        /// </summary>
        internal Document SoftwareAssessmentDocument
        {
            set
            {
                this._softwareAssessmentDocument = value;
            }
        }

        /// <summary>
        /// Write-only; it has to be assigned before UpgradationScenarios scans the whole document.
        /// </summary>
        public Microsoft.Office.Interop.Visio.Document VisioDocument
        {
            set
            {
                this.visioDocument = value;
            }
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// This function checks if the machine has all the software installed and if it follows all
        /// the requirement
        /// </summary>
        private void UpgradeMachineShape(Shape shape, System.Collections.Hashtable appKeys)
        {
            try
            {
                // One-based counter that numbers the per-application result rows in the order the
                // hashtable enumerates its values; that order is not guaranteed to match insertion
                // order.
                int appColumnNumber = 0;
                // These three builders collect application names across every node for this shape.
                // One shape can therefore have several verdict flags set to 1 at once, for example
                // recommended for one application and below minimum for another.
                StringBuilder sbMeetingRecommendedRequirements = new StringBuilder();
                StringBuilder sbMeetingMinimumRequirements = new StringBuilder();
                StringBuilder sbMeetingBelowMinimumRequirements = new StringBuilder();

                // Validate the parameters
                if (shape == null)
                {
                    return;
                }

                //If the object already contains any row values then remove them prior to run upgrade process
                ClearLastUpgradeResult(shape);

                //Check the software application and verify if it's available in the machine shape's data property
                //if available, then check the shape configuration with the available requirement in (i.e. configuration file)

                foreach (TreeNode list in appKeys.Values)
                {
                    // The node path is split on backslashes: "Type\App" yields two parts and
                    // "Type\64bit\App" yields three, and GetRequirements expects one of these two
                    // shapes.
                    string[] splitedFullNode = list.FullPath.Split('\\');

                    string strAppBitType = string.Empty;
                    string strAppName = string.Empty;

                    if (splitedFullNode.Length > 0)
                    {
                        // Display name for the first path segment; it is empty if the config has
                        // no matching ApplicationType.
                        strAppName = GetAppType(splitedFullNode[0]);
                        // Takes the last path segment whatever the depth, so for
                        // "TypeA\64bit\AppB" the value is "AppB".
                        strAppBitType = splitedFullNode[splitedFullNode.Length - 1];
                    }
                    appColumnNumber = appColumnNumber + 1;
                    string strAppInstalled = Global.GetResourceString("UpgradeToInstalledSuccessfully_Text");
                    // Filled by GetRequirements with the ';'-joined recommendation texts; it
                    // starts empty for each node because GetRequirements appends to it rather than
                    // replacing it.
                    string strAppReqComments = string.Empty;

                    StringBuilder sbAppReqRecommendedComments = null;
                    StringBuilder sbAppReqMinimumComments = null;

                    // An empty requirement table makes the comparison return true, so a missing
                    // config file or an unmatched path counts as meeting Recommended.
                    Hashtable htAppReqRecommended = GetRequirements(list.FullPath, "Recommended", ref strAppReqComments);
                    
                    // Check recommended
                    if (this.CompareReqAgainstShapeData(shape, htAppReqRecommended, "Recommended", ref sbAppReqRecommendedComments))
                    {
                        // Once any application meets Recommended, this flag stays 1 for the shape,
                        // because later applications never reset it.
                        VisioFunctions.UpdateShapeProperty(shape, (short)VisSectionIndices.visSectionUser, Global.MeetsRecommendedRequirements, "1");
                        if (sbMeetingRecommendedRequirements.Length == 0)
                        {
                            sbMeetingRecommendedRequirements.Append(strAppName);
                        }
                        else
                        {
                            sbMeetingRecommendedRequirements.Append(", " + strAppName);
                        }
                        VisioFunctions.UpdateShapeProperty(shape, (short)VisSectionIndices.visSectionUser, Global.MeetsRecommendedRequirementsText, "\"" + sbMeetingRecommendedRequirements + "\"");
                        // Per-application row holding status;field;text;recommendations. Status 1
                        // means recommended, 2 means minimum only and 3 means below minimum. The
                        // field values are quoted the same way the clear step writes its empty
                        // quoted strings.
                        VisioFunctions.UpdateShapeProperty(shape, (short)VisSectionIndices.visSectionUser, Global.SoftwareAssessmentApplication + appColumnNumber.ToString(CultureInfo.InvariantCulture), "\"" + "1" + ";" + strAppBitType + ";" + strAppInstalled + ";" + strAppReqComments + "\"");
                    }
                    else
                    {
                        //Check minimum if recommended fails
                        strAppReqComments = string.Empty;
                        // The comments are cleared first so that the recommendations fetched for
                        // Minimum don't add onto those collected for Recommended.
                        Hashtable htAppReqMinimum = GetRequirements(list.FullPath, "Minimum", ref strAppReqComments);
                        if (this.CompareReqAgainstShapeData(shape, htAppReqMinimum, "Minimum", ref sbAppReqMinimumComments))
                        {
                            VisioFunctions.UpdateShapeProperty(shape, (short)VisSectionIndices.visSectionUser, Global.MeetsMinimumRequirements, "1");
                            if (sbMeetingMinimumRequirements.Length == 0)
                            {
                                sbMeetingMinimumRequirements.Append(strAppName);
                            }
                            else
                            {
                                sbMeetingMinimumRequirements.Append(", " + strAppName);
                            }
                            VisioFunctions.UpdateShapeProperty(shape, (short)VisSectionIndices.visSectionUser, Global.MeetsMinimumRequirementsText, "\"" + sbMeetingMinimumRequirements + "\"");
                            // Status 2 records why Recommended failed. The Recommended comparison
                            // always runs before this line, and it replaces the builder through
                            // the ref parameter, so the builder is not null here.
                            VisioFunctions.UpdateShapeProperty(shape, (short)VisSectionIndices.visSectionUser, Global.SoftwareAssessmentApplication + appColumnNumber.ToString(CultureInfo.InvariantCulture), "\"" + "2" + ";" + strAppBitType + ";" + sbAppReqRecommendedComments.ToString() + ";" + strAppReqComments + "\"");
                        }
                        else
                        {
                            //If even the minimum fails, then below/does not meet minimum
                            VisioFunctions.UpdateShapeProperty(shape, (short)VisSectionIndices.visSectionUser, Global.MeetsBelowMinRequirements, "1");
                            if (sbMeetingBelowMinimumRequirements.Length == 0)
                            {
                                sbMeetingBelowMinimumRequirements.Append(strAppName);
                            }
                            else
                            {
                                sbMeetingBelowMinimumRequirements.Append(", " + strAppName);
                            }
                            VisioFunctions.UpdateShapeProperty(shape, (short)VisSectionIndices.visSectionUser, Global.MeetsBelowMinRequirementsText, "\"" + sbMeetingBelowMinimumRequirements + "\"");
                            // Status 3 records why Minimum failed, which is the shortfall text
                            // from the second comparison.
                            VisioFunctions.UpdateShapeProperty(shape, (short)VisSectionIndices.visSectionUser, Global.SoftwareAssessmentApplication + appColumnNumber.ToString(CultureInfo.InvariantCulture), "\"" + "3" + ";" + strAppBitType + ";" + sbAppReqMinimumComments.ToString() + ";" + strAppReqComments + "\"");
                        }
                    }                   
                }
            }
            catch (VisioException ex)
            {
                // Every failure is rethrown as a VisioException labelled with this step. When the
                // failure was already a VisioException, only its inner exception is kept.
                throw new VisioException("Upgrade Machine", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioException("Upgrade Machine", ex);
            }
        }

        /// <summary>
        /// This function performs various upgradation scenarios so that user can select various upgradation
        /// options and customize his / her upgradation scenario
        /// </summary>
        public void UpgradationScenarios(Hashtable upgradeCriteria)
        {
            // Tracks whether any shape qualified, so that the user is told when nothing was
            // processed.
            bool shapeFound = false;
            try
            {
                // Returns silently when no window is active; no message is shown in this case.
                if (Application.VisioApp.ActiveWindow == null) return;

                inValidXML = false;
                string shapeConfigured;
                Window visioWindow = Application.VisioApp.ActiveWindow;
                Selection selection = null;
                // The selection is read only from drawing windows, so any other window type falls
                // through to the whole-document scan.
                if (visioWindow != null && visioWindow.Type == (short)Microsoft.Office.Interop.Visio.VisWinTypes.visDrawing)
                {
                    selection = visioWindow.Selection;
                }
                // A selection limits the run to the selected shapes and ignores the document's
                // find-by filter. Without a selection, every shape on every page is considered.
                if (selection != null && selection.Count != 0)
                {
                    // Loop through the shapes of the selection
                    foreach (Shape machineShape in selection)
                    {
                        // A shape qualifies only if User.IsSAShapeConfigured equals "TRUE",
                        // compared case-insensitively, and Prop.NetworkName is not empty.
                        shapeConfigured = VisioFunctions.GetShapePropertyResult(machineShape, "User.IsSAShapeConfigured");
                        // Check and Proceed only if the machine is valid and has been discovered
                        if (machineShape != null && !string.IsNullOrEmpty(VisioFunctions.GetShapePropertyResult(machineShape, "Prop.NetworkName")) && string.Compare(shapeConfigured, "TRUE", true, CultureInfo.InvariantCulture) == 0)
                        {
                            shapeFound = true;
                            UpgradeMachineShape(machineShape, upgradeCriteria);
                        }
                    }
                }
                else
                {
                    // Document-level filter. When it is "0", every qualifying shape is processed;
                    // any other value limits the run to shapes whose User.FindByStatus is exactly
                    // "1.0000".
                    string strFindBy = VisioFunctions.GetDocumentProperty(visioDocument, "User.FindByCriteria");
                    string strUpgradeUsingPercentage;
                    foreach (Page visioPage in visioDocument.Pages)
                    {
                        foreach (Shape machineShape in visioPage.Shapes)
                        {
                            shapeConfigured = VisioFunctions.GetShapePropertyResult(machineShape, "User.IsSAShapeConfigured");
                            if (machineShape != null && !string.IsNullOrEmpty(VisioFunctions.GetShapePropertyResult(machineShape, "Prop.NetworkName")) && string.Compare(shapeConfigured, "TRUE", true, CultureInfo.InvariantCulture) == 0)
                            {
                                strUpgradeUsingPercentage = VisioFunctions.GetShapePropertyResult(machineShape, "User.FindByStatus");
                                // For example, with FindByCriteria "2", a shape with FindByStatus
                                // "0.0000" is skipped and one with "1.0000" is upgraded.
                                if (string.Compare(strFindBy, "0", true, CultureInfo.InvariantCulture) != 0 && string.Compare(strUpgradeUsingPercentage, "1.0000", true, CultureInfo.InvariantCulture) == 0)
                                {
                                    shapeFound = true;
                                    UpgradeMachineShape(machineShape, upgradeCriteria);
                                }
                                else if (string.Compare(strFindBy, "0", true, CultureInfo.InvariantCulture) == 0)
                                {
                                    shapeFound = true;
                                    UpgradeMachineShape(machineShape, upgradeCriteria);
                                }
                            }
                        }
                    }
                }
                // No qualifying shape was found in the selection or the document, so only an
                // information box is shown and no report is refreshed.
                if (!shapeFound)
                {
                    System.Windows.Forms.MessageBox.Show(Global.GetResourceString("NoValidShapes"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    //Refresh UI objects so can refresh report pane
                    _softwareAssessmentDocument.AddinUI.RefreshUIObject("SetReportWindow");
                    // Making the report window visible again reopens the report if the user had
                    // closed it.
                    if (_softwareAssessmentDocument.ReportWindow != null)
                    {
                        _softwareAssessmentDocument.ReportWindow.Visible = true;//if user has closed report then this will open up
                    }
                    // Fires the selection-changed handler by hand so that the report pane shows
                    // the results that were just written.
                    _softwareAssessmentDocument.Application_SelectionChanged(_softwareAssessmentDocument.ReportWindow.VisioWindow.ParentWindow);
                }
            }
            catch (VisioException ex)
            {
                throw new VisioException("Upgrade Machine", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioException("Upgrade Machine", ex);
            }
        }

        /// <summary>
        /// Get the application bit information
        /// </summary>
        private static string GetAppType(string appName)
        {
            // Returns an empty string when the config file is missing, fails validation, or has no
            // matching ApplicationType.
            string strAppType = string.Empty;
            //Load the config file
            XmlDocument xmlDoc = new System.Xml.XmlDocument();
            System.Xml.XmlNodeList applicationList = null;

            try
            {
                // The config file is loaded from disk and validated on every call, so nothing is
                // cached between shapes or applications.
                if (File.Exists(Global.ConfigFile))
                {
                    xmlDoc.Load(Global.ConfigFile);
                    if (Global.ValidateXml(xmlDoc))
                    {
                        // The name is placed inside double quotes in the XPath, and only the
                        // DisplayName of the first matching node is used.
                        string xpathAppType = "//SoftwareAssessment//Applications//ApplicationType[@Name=\"{0}\"]";
                        applicationList = Global.ReadXmlNodes(xmlDoc, string.Format(CultureInfo.CurrentCulture, xpathAppType, appName));

                        foreach (XmlNode node in applicationList)
                        {
                            strAppType = Global.ReadXmlAttributeValue(node, "DisplayName");
                            break;
                        }
                    }
                }
            }
            catch (VisioException ex)
            {
                throw new VisioException("GetAppType", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioException("GetAppType", ex);
            }
            return strAppType;
        }

        /// <summary>
        /// Gets the values of the requirement for the passed treenode path.
        /// </summary>
        private static Hashtable GetRequirements(string nodeFullPath, string reqType, ref string recommendation)
        {
            // Keys are ProcessorSpeed, Memory, FreeSpace and, for three-part paths, BitType. The
            // values are the raw attribute strings, which the comparison parses later.
            Hashtable htRequirements = new Hashtable();
            XmlDocument xmlDoc = new System.Xml.XmlDocument();
            System.Xml.XmlNodeList applicationList = null;
            System.Xml.XmlNodeList applicationRecommendations = null;
            try
            {
                if (File.Exists(Global.ConfigFile))
                {
                    xmlDoc.Load(Global.ConfigFile);
                    if (Global.ValidateXml(xmlDoc))
                    {
                        // Both expressions end at HardwareRequirement with a descendant step, and
                        // the caller appends the level name ("Recommended", "Minimum") or
                        // "Recommendation" to select the child element.
                        string xpath = "//SoftwareAssessment//Applications//ApplicationType[@Name=\"{0}\"]//BitType[@Name=\"{1}\"]//Application[@Name=\"{2}\"]//HardwareRequirement//";
                        string xpathWithoutBitType = "//SoftwareAssessment//Applications//ApplicationType[@Name=\"{0}\"]//Application[@Name=\"{1}\"]//HardwareRequirement//";
                        string bitType = string.Empty;
                        string[] splitedFullNode = nodeFullPath.Split('\\');
                        // Three parts means Type\BitType\App and two parts means Type\App. Any
                        // other depth leaves the node list null, so the method returns an empty
                        // table and leaves the recommendation untouched.
                        if (splitedFullNode.Length == 3)
                        {
                            bitType = splitedFullNode[1];
                            applicationList = Global.ReadXmlNodes(xmlDoc, string.Format(CultureInfo.CurrentCulture, xpath + reqType, splitedFullNode[0], bitType, splitedFullNode[2]));
                            applicationRecommendations = Global.ReadXmlNodes(xmlDoc, string.Format(CultureInfo.CurrentCulture, xpath + "Recommendation", splitedFullNode[0], bitType, splitedFullNode[2]));
                        }
                        else if (splitedFullNode.Length == 2)
                        {
                            applicationList = Global.ReadXmlNodes(xmlDoc, string.Format(CultureInfo.CurrentCulture, xpathWithoutBitType + reqType, splitedFullNode[0], splitedFullNode[1]));
                            applicationRecommendations = Global.ReadXmlNodes(xmlDoc, string.Format(CultureInfo.CurrentCulture, xpathWithoutBitType + "Recommendation", splitedFullNode[0], splitedFullNode[1]));
                        }

                        if (applicationList == null)
                        {
                            return htRequirements;
                        }
                        // Only the first requirement node is read; the break stops after it, so
                        // duplicate entries in the config are ignored.
                        foreach (XmlNode node in applicationList)
                        {
                            htRequirements.Add("ProcessorSpeed", Global.ReadXmlAttributeValue(node, "ProcessorSpeed"));
                            htRequirements.Add("Memory", Global.ReadXmlAttributeValue(node, "Memory"));
                            htRequirements.Add("FreeSpace", Global.ReadXmlAttributeValue(node, "FreeSpace"));
                            if (!string.IsNullOrEmpty(bitType))
                            {
                                // Drops the word "bit" so that the value compares as a number:
                                // "64bit" and "64 bit" both become "64".
                                htRequirements.Add("BitType", bitType.Replace("bit", string.Empty).Trim());
                            }
                            break;
                        }
                        // Every Recommendation node is joined with ';'. With texts "A" and "B" and
                        // an empty starting value, the result is "A;B".
                        foreach (XmlNode node in applicationRecommendations)
                        {
                            recommendation = recommendation + ((string.IsNullOrEmpty(recommendation)) ? Global.ReadXmlAttributeValue(node, "Text") : ";" + Global.ReadXmlAttributeValue(node, "Text"));
                        }
                    }
                }
            }
            catch (VisioException ex)
            {
                throw new VisioException("Get Requirements", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioException("Get Requirements", ex);
            }
            return htRequirements;
        }

        /// <summary>
        /// Validates user machine / environment against the requirement
        /// </summary>
        private bool CompareReqAgainstShapeData(Shape machineShape, Hashtable requirements, string regType, ref StringBuilder comment)
        {
            // Starts as passing and is turned false by any single shortfall, so an empty
            // requirement table always passes.
            bool result = true;
            comment = new StringBuilder();
            try
            {
                double reqDouble, realWorld;
                foreach (string key in requirements.Keys)
                {
                    // If a requirement doesn't parse, reqDouble is 0 and the flag is set. Because
                    // nothing is below 0, that requirement can never fail.
                    if (!double.TryParse(requirements[key].ToString(), out reqDouble))
                    {
                        inValidXML = true;
                    }
                    // Keys other than the four known ones are ignored. Hashtable key order is not
                    // fixed, so the order of the names in the comment can change between runs.
                    switch (key)
                    {
                        case "BitType":
                            // A shape value that doesn't parse (current culture, no explicit
                            // format) becomes 0, which fails any positive requirement. For
                            // example, an empty bit value against a requirement of 64 fails.
                            double.TryParse(VisioFunctions.GetShapePropertyResult(machineShape, "Prop._VisDM_Processor_Typein_bit"), out realWorld);
                            if (realWorld < reqDouble)
                            {
                                result = false;
                                comment.Append("Processor Bit, ");
                            }
                            break;
                        case "ProcessorSpeed":
                            double.TryParse(VisioFunctions.GetShapePropertyResult(machineShape, "Prop._VisDM_Processor_Speedin_MHz"), out realWorld);

                            if (realWorld < reqDouble)
                            {
                                result = false;
                                comment.Append("Processor Speed, ");
                            }
                            break;
                        case "Memory":
                            double.TryParse(VisioFunctions.GetShapePropertyResult(machineShape, "Prop._VisDM_Physical_Memoryin_MB"), out realWorld);
                            if (realWorld < reqDouble)
                            {
                                result = false;
                                comment.Append("Physical Memory, ");
                            }
                            break;
                        case "FreeSpace":
                            double.TryParse(VisioFunctions.GetShapePropertyResult(machineShape, "Prop._VisDM_Free_Disk_Spacein_GB"), out realWorld);
                            if (realWorld < reqDouble)
                            {
                                result = false;
                                comment.Append("Free Disk Space, ");
                            }
                            break;
                    }
                }
                // The trailing ", " is trimmed and a sentence is built. For example, Memory 1024
                // against 2048 at Minimum gives "Physical Memory is less than the Minimum
                // requirements."
                if (comment.Length > 2)
                {
                    comment.Remove(comment.Length - 2, 2);
                    comment.Append(" is less than the ");
                    comment.Append(regType);
                    comment.Append(" requirements.");
                }
            }
            catch (VisioException ex)
            {
                throw new VisioException("Get Requirements", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioException("Get Requirements", ex);
            }
            return result;
        }

        /// <summary>
        /// Clears the last upgrade result
        /// </summary>
        private static void ClearLastUpgradeResult(Shape shape)
        {
            try
            {
                //In case this shape has already scanned

                //Reset all the results
                VisioFunctions.UpdateShapeProperty(shape, (short)VisSectionIndices.visSectionUser, Global.MeetsRecommendedRequirements, "0");
                // The flags go back to "0" and the texts to empty quoted strings, so a shape that
                // passed before doesn't keep a stale verdict.
                VisioFunctions.UpdateShapeProperty(shape, (short)VisSectionIndices.visSectionUser, Global.MeetsMinimumRequirements, "0");
                VisioFunctions.UpdateShapeProperty(shape, (short)VisSectionIndices.visSectionUser, Global.MeetsBelowMinRequirements, "0");
                VisioFunctions.UpdateShapeProperty(shape, (short)VisSectionIndices.visSectionUser, Global.MeetsRecommendedRequirementsText, "\"\"");
                VisioFunctions.UpdateShapeProperty(shape, (short)VisSectionIndices.visSectionUser, Global.MeetsMinimumRequirementsText, "\"\"");
                VisioFunctions.UpdateShapeProperty(shape, (short)VisSectionIndices.visSectionUser, Global.MeetsBelowMinRequirementsText, "\"\"");

                // Rows are numbered from 1 and deleted until the first missing number, so a gap in
                // the numbering stops the cleanup there.
                int rowCount = 1;

                // Each row is found by name before it is deleted, so the index shift caused by
                // earlier deletions doesn't send the loop to the wrong row.
                while (VisioFunctions.ShapePropertyExist(shape, Global.UserSoftwareAssessmentApplication + rowCount.ToString(CultureInfo.InvariantCulture)))
                {
                    //Delete machine associated property
                    short rowIndex = shape.get_CellsU(Global.UserSoftwareAssessmentApplication + rowCount.ToString(CultureInfo.CurrentCulture)).Row;
                    shape.DeleteRow((short)VisSectionIndices.visSectionUser, rowIndex);
                    rowCount++;
                }
            }
            catch (VisioException ex)
            {
                // Rethrown with an empty label, unlike the other methods, so this step is not
                // named in the wrapped exception.
                throw new VisioException("", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioException("", ex);
            }
        }
        #endregion Private Methods
    }
}
