namespace SoftwareAssessment
{
    public partial class Application
    {
        /// <summary>
        /// Attaches the add-in's handlers to the Visio application events.
        /// </summary>
        private void SetupVisioEvents()
        {
            VisioApp.DocumentCreated += VisioApp_DocumentCreatedOpened;
            VisioApp.DocumentOpened += VisioApp_DocumentCreatedOpened;
            VisioApp.BeforeDocumentClose += VisioApp_BeforeDocumentClose;
            VisioApp.ShapeAdded += AddinShape.VisioApp_ShapeAdded;
        }

        /// <summary>
        /// Detaches the application events and the attached documents when the add-in is unloaded.
        /// </summary>
        public void DeleteVisioEvents()
        {
            VisioApp.DocumentCreated -= VisioApp_DocumentCreatedOpened;
            VisioApp.DocumentOpened -= VisioApp_DocumentCreatedOpened;
            VisioApp.BeforeDocumentClose -= VisioApp_BeforeDocumentClose;
            VisioApp.ShapeAdded -= AddinShape.VisioApp_ShapeAdded;

            foreach (Document document in addinDocuments.Values)
            {
                document.DeleteVisioEvents();
            }
            addinDocuments.Clear();
        }
    }
}
