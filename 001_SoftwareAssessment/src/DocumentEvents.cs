/*
 * Connects a Document to Visio: SetupVisioEvents attaches handlers both to the shared Visio
 * application, reached through the document, and to the document itself, and DeleteVisioEvents
 * detaches the same eleven handlers and then clears the add-in UI. Application.DeleteVisioEvents
 * calls DeleteVisioEvents for each attached document when the add-in unloads. The two lists must
 * stay in step, or a handler left behind keeps firing after its document is gone.
 */
namespace SoftwareAssessment
{
    public partial class Document
    {
        /// <summary>
        /// Attaches the document's handlers to the Visio application and document events.
        /// </summary>
        private void SetupVisioEvents()
        {
            Microsoft.Office.Interop.Visio.Application visioApplication = this.visioDocument.Application;
            // These five are events of the Visio application as a whole rather than of this
            // document, so the handlers of every attached Document run for each of them.
            visioApplication.MarkerEvent += vsoApplication_MarkerEvent;
            visioApplication.SelectionChanged += Application_SelectionChanged;
            visioApplication.BeforeModal += Application_BeforeModal;
            visioApplication.AfterModal += Application_AfterModal;
            visioApplication.NoEventsPending += Application_NoEventsPending;

            this.visioDocument.BeforeDocumentClose += visioDocument_BeforeDocumentClose;
            this.visioDocument.QueryCancelSelectionDelete += visioDocument_QueryCancelSelectionDelete;
            this.visioDocument.QueryCancelPageDelete += visioDocument_QueryCancelPageDelete;
            this.visioDocument.QueryCancelDocumentClose += visioDocument_QueryCancelDocumentClose;
            this.visioDocument.BeforeDocumentSaveOrSaveAs += visioDocument_BeforeDocumentSaveOrSaveAs;
            this.visioDocument.BeforeDataRecordsetDelete += visioDocument_BeforeDataRecordsetDelete;
        }

        /// <summary>
        /// Detaches the document's handlers and removes the add-in's menu and toolbar.
        /// </summary>
        internal void DeleteVisioEvents()
        {
            Microsoft.Office.Interop.Visio.Application visioApplication = this.visioDocument.Application;
            visioApplication.MarkerEvent -= vsoApplication_MarkerEvent;
            visioApplication.SelectionChanged -= Application_SelectionChanged;
            visioApplication.BeforeModal -= Application_BeforeModal;
            visioApplication.AfterModal -= Application_AfterModal;
            visioApplication.NoEventsPending -= Application_NoEventsPending;

            this.visioDocument.BeforeDocumentClose -= visioDocument_BeforeDocumentClose;
            this.visioDocument.QueryCancelSelectionDelete -= visioDocument_QueryCancelSelectionDelete;
            this.visioDocument.QueryCancelPageDelete -= visioDocument_QueryCancelPageDelete;
            this.visioDocument.QueryCancelDocumentClose -= visioDocument_QueryCancelDocumentClose;
            this.visioDocument.BeforeDocumentSaveOrSaveAs -= visioDocument_BeforeDocumentSaveOrSaveAs;
            this.visioDocument.BeforeDataRecordsetDelete -= visioDocument_BeforeDataRecordsetDelete;

            // addinUI can be null; the UI is cleared only after all handlers are detached.
            if (this.addinUI != null)
            {
                this.addinUI.ClearUI();
            }
        }
    }
}
