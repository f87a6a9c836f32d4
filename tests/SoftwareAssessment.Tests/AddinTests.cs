using System;
using System.IO;
using Microsoft.Office.Interop.Visio;
using SoftwareAssessment.UtilityManager;
using Xunit;

namespace SoftwareAssessmentTests
{
    public class AddinTests
    {
        [Fact]
        public void NewDrawingIsAttachedWithMenuToolbarCellsAndStatusPane()
        {
            using (VisioSession visio = new VisioSession())
            {
                Document drawing = visio.NewDrawing();

                SoftwareAssessment.Document attached = VisioSession.Attached(drawing);
                Assert.NotNull(attached);
                Assert.Equal("TRUE", drawing.DocumentSheet.get_CellsU("User.IsSoftwareAssessment").FormulaU);
                Assert.Equal("0", drawing.DocumentSheet.get_CellsU("User.FindByCriteria").FormulaU);

                Assert.NotNull(visio.MenuItem(drawing, "Software Assessment Help"));
                Assert.Equal(5, drawing.CustomToolbars.ToolbarSets.get_ItemAtID(2).Toolbars[0].ToolbarItems.Count);
                Assert.NotNull(attached.StatusWindow.VisioWindow);
                Assert.Contains("Software Assessment Manager", visio.Dialogs.All);
            }
        }
    }
}
