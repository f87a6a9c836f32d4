using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;
using SoftwareAssessment.UtilityManager;
using SoftwareAssessment.VisioManager;

namespace SoftwareAssessment
{
    /// <summary>
    /// Manages related visio documents and assigns instances of Document
    /// </summary>
    public partial class Application
    {
        #region Data Members

        private static Hashtable addinDocuments;
        private static Microsoft.Office.Interop.Visio.Application _visioApp;

        public static Microsoft.Office.Interop.Visio.Application VisioApp
        {
            get
            {
                return Application._visioApp;
            }
            set
            {
                _visioApp = value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiate with empty params.
        /// </summary>
        public Application() { }

        /// <summary>
        /// Called when the add-in is instantiated with the Visio application.
        /// </summary>
        public Application(Microsoft.Office.Interop.Visio.Application visioApplication)
        {
            // With no Visio application the constructor returns early and leaves the document
            // table null, so the event handlers and the lookup must not run in that state.
            if (visioApplication == null)
            {
                return;
            }
            try
            {
                // The table is created before the events are wired, so an event raised during
                // setup already has a table to use.
                addinDocuments = new Hashtable();
                Application.VisioApp = visioApplication;
                // Setup the call-back for the Visio events.
                SetupVisioEvents();
            }
            catch (VisioException ex)
            {
                // A VisioException is rewrapped with its inner exception, so the outer wrapper is
                // dropped and the original cause is kept.
                throw new VisioException("Application Constructor", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new VisioException("Application Constructor", ex);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Event fired before document is closed.
        /// </summary>
        void VisioApp_BeforeDocumentClose(Microsoft.Office.Interop.Visio.Document visioDocument)
        {
            try
            {
                //Code added to return in case of stencil or template
                string name = visioDocument.FullName.ToLower(CultureInfo.CurrentCulture);
                // Stencil files are skipped before the document sheet is read, so closing a
                // stencil never touches the add-in's document table.
                if (name.EndsWith(".vss", false, CultureInfo.CurrentCulture) || name.EndsWith(".vsx", false, CultureInfo.CurrentCulture) || visioDocument.Type == VisDocumentTypes.visTypeStencil)
                {
                    return;
                }

                //If the document is not a software assessment doc then it returns
                if (!(Convert.ToBoolean(visioDocument.DocumentSheet.get_CellExistsU(Global.DocTemplateUserProp, 0))))
                {
                    return;
                }
                
                // The lookup matches on the Visio document's full name, which tells apart two open
                // documents with the same file name in different folders.
                Document document = GetDocumentObject(visioDocument);
                if (document != null)
                {
                    // Removal is by the unique ID the entry was added under, which keeps the table
                    // in step with the documents that are still open.
                    addinDocuments.Remove(document.UniqueID);
                }
            }
            catch (VisioException ex)
            {
                VisioException.HandleExceptions(ex);
            }
            catch (Exception ex)
            {
                VisioException.HandleExceptions(ex);
            }
        }

        /// <summary>
        /// Event fired when document is created / opened
        /// </summary>
        void VisioApp_DocumentCreatedOpened(Microsoft.Office.Interop.Visio.Document visioDocument)
        {
            try
            {
                //Code added to return in case of stencil or template
                string name = visioDocument.FullName.ToLower(CultureInfo.CurrentCulture);
                // Same stencil filter as on close, so a stencil is never registered as an
                // assessment document.
                if (name.EndsWith(".vss", false, CultureInfo.CurrentCulture) || name.EndsWith(".vsx", false, CultureInfo.CurrentCulture) || visioDocument.Type == VisDocumentTypes.visTypeStencil)
                {
                    return;
                }

                //If the document is not a software assessment doc then it returns
                if (!string.IsNullOrEmpty(Global.DocTemplateUserProp))
                {
                    if (!(Convert.ToBoolean(visioDocument.DocumentSheet.get_CellExistsU(Global.DocTemplateUserProp, 0))))
                    {
                        return;
                    }
                }

                // The saved flag is captured before the wrapper is built and any data is imported,
                // and it is put back at the end, so registering a document does not by itself mark
                // it as changed.
                bool previousSavedState = visioDocument.Saved;

                Document currentDocument = new Document(visioDocument);
                if (currentDocument != null)
                {
                    // A document whose unique ID is null is never added, so it is also never found
                    // or removed later by ID.
                    if (currentDocument.UniqueID != null)
                    {
                        // Add it to the dictionary
                        addinDocuments.Add(currentDocument.UniqueID, currentDocument);

                        #region Merge/Import Project Process
                        // Data is imported only when the document was not opened by the add-in
                        // itself, has at most two pages, and the active page is empty; an existing
                        // diagram is never overwritten by an import.
                        if (!Global.InternalDocOpen)
                        {
                            Page visioPage = visioDocument.Application.ActivePage;
                            if (visioDocument.Pages.Count <= 2)
                            {
                                if (visioPage != null && visioPage.Shapes.Count == 0)
                                {
                                    currentDocument.ImportData();
                                }
                            }
                        }
                        #endregion
                    }
                }

                visioDocument.Saved = previousSavedState;
            }
            catch (VisioException ex)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
            }
            catch (Exception ex)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex);
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Get Document object associated to visio document
        /// </summary>
        internal static Document GetDocumentObject(Microsoft.Office.Interop.Visio.Document visioDocument)
        {
            try
            {
                // Any exception raised during the search is reported rather than thrown, and the
                // method then returns null; callers must handle null.
                foreach (Document document in addinDocuments.Values)
                {
                    if (string.Compare(visioDocument.FullName, document.VisioDocument.FullName) == 0)
                    {
                        return document;
                    }
                }
            }
            catch (NullReferenceException nullException)
            {
                VisioException.HandleExceptions(nullException);
            }
            catch (Exception ex)
            {
                VisioException.HandleExceptions(ex);
            }
            return null;
        }
        #endregion

    }
}
