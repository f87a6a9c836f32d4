/*
 * Drops a batch of Visio dynamic connectors onto a page with a single DropMany call. It uses the
 * positions FillConnectorXYPositions writes into xyArray and passes back, through
 * idConnectorArray, the shape IDs Visio assigns. Errors other than a thread abort reach the caller
 * as a VisioException with the message Create Diagram.
 */
namespace SoftwareAssessment
{
    internal partial class DiagramGenerator
    {
        /// This Method Drops one Dynamic Connector per row at the positions FillConnectorXYPositions
        /// gives and returns the IDs of the dropped Connectors.
        private void DropManyConnectors(Microsoft.Office.Interop.Visio.Page vsoPage, ref System.Array xyArray, ref System.Array idConnectorArray, int connectorCount)
        {
            try
            {
                FillConnectorXYPositions(ref xyArray, connectorCount);

                System.Array connectors = new object[connectorCount];
                for (int i = 0; i < connectorCount; i++)
                {
                    // DropMany pairs each object in this array with one x,y pair, so the connector
                    // tool object is repeated once per connector.
                    connectors.SetValue(Application.VisioApp.ConnectorToolDataObject, i);
                }

                vsoPage.DropMany(ref connectors, ref xyArray, out idConnectorArray);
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
    }
}
