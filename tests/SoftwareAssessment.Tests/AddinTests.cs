/*
 * Drives the add-in through a VisioSession that each test opens in a using block, so it is
 * disposed even when an assert fails. NewDrawing creates a drawing from the add-in's template, and
 * the checks read what the add-in left behind: document and shape cells, the custom menus and
 * toolbars, the attached SoftwareAssessment.Document and the dialogs the session records. Menu
 * commands are run by caption through visio.Click, and the pane test also shows a HostForm so the
 * add-on windows get real controls and frames.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SoftwareAssessment.UtilityManager;
using Xunit;
using Visio = Microsoft.Office.Interop.Visio;

namespace SoftwareAssessmentTests
{
    public class AddinTests
    {
        [Fact]
        public void NewDrawingIsAttachedWithMenuToolbarCellsAndStatusPane()
        {
            using (VisioSession visio = new VisioSession())
            {
                Visio.Document drawing = visio.NewDrawing();

                // Attached gives the add-in's Document for a drawing it took over, and null for
                // any other document, as the next test relies on.
                SoftwareAssessment.Document attached = VisioSession.Attached(drawing);
                Assert.NotNull(attached);
                // Attaching a drawing shows the Software Assessment Manager dialog, which the
                // session records.
                Assert.Contains("Software Assessment Manager", visio.Dialogs.All);
                Assert.Equal("TRUE", drawing.DocumentSheet.get_CellsU("User.IsSoftwareAssessment").FormulaU);
                Assert.Equal("0", drawing.DocumentSheet.get_CellsU("User.FindByCriteria").FormulaU);
                // Set ID 2 is the drawing window's UI set, the same one the host reads; Single
                // also fails if the add-in added the menu twice.
                Visio.Menu menu = drawing.CustomMenus.MenuSets.get_ItemAtID(2).Menus.Cast<Visio.Menu>().Single(m => m.Caption == "Software Assessment");
                Assert.Equal(new[] { "Import Data", "Check for Software Assessment Updates", "Software Assessment Health Monitor", "Software Assessment Report", "Software Assessment Help" },
                    menu.MenuItems.Cast<Visio.MenuItem>().Select(i => i.Caption));
                // The command arguments carry the drawing's ID, so for a drawing with ID 3 they
                // read "/doc=3 /app=SoftwareAssessmentAddin /cmd=ImportData".
                Assert.Equal("/doc=" + drawing.ID + " /app=SoftwareAssessmentAddin /cmd=ImportData", menu.MenuItems[0].AddOnArgs);
                Assert.Equal(5, drawing.CustomToolbars.ToolbarSets.get_ItemAtID(2).Toolbars.Cast<Visio.Toolbar>().Single(t => t.Caption == "Software Assessment").ToolbarItems.Count);
                // The status pane's form must sit directly inside the control behind its Visio
                // anchor window's handle.
                Assert.Same(attached.StatusWindow.FormToShow.Parent, Control.FromHandle(new IntPtr(attached.StatusWindow.VisioWindow.WindowHandle32)));
            }
        }

        [Fact]
        public void StencilsAndOtherDrawingsAreNotAttachedAndClosingDetaches()
        {
            using (VisioSession visio = new VisioSession())
            {
                // The stencil is open in the session but is never attached, and neither is a
                // drawing made without the template.
                Assert.Null(VisioSession.Attached(visio.App.Documents[Global.SoftwareAssessmentStencil]));
                Visio.Document other = visio.App.Documents.Add("");
                Assert.Null(VisioSession.Attached(other));
                Assert.Null(other.CustomMenus);

                Visio.Document drawing = visio.NewDrawing();
                // The item is kept so that its arguments can be replayed once the drawing is gone.
                Visio.MenuItem import = visio.MenuItem(drawing, "Import Data");
                drawing.Close();

                Assert.Null(VisioSession.Attached(drawing));
                Assert.Null(visio.MenuItem(drawing, "Import Data"));
                // The replayed marker event names a closed drawing and must open nothing, so Seen
                // still holds only one dialog.
                visio.App.QueueMarkerEvent(import.AddOnArgs);
                Assert.Single(visio.Dialogs.Seen);
            }
        }

        [Fact]
        public void DroppedServerShapeIsConfigured()
        {
            using (VisioSession visio = new VisioSession())
            {
                visio.NewDrawing();

                Visio.Shape server = visio.Drop("Server", 2, 2);

                // The shape counts as configured only when the document is flagged and its
                // operating system is not "N.A".
                Assert.Equal("AND(TheDoc!User.IsSoftwareAssessment,NOT(STRSAME(Prop.OperatingSystem,\"N.A\",TRUE)))", server.get_CellsU("User.IsSAShapeConfigured").FormulaU);
                Assert.Equal("0", server.get_CellsU("User.FindByStatus").FormulaU);
                Assert.StartsWith("IF(User.IsSAShapeConfigured,", server.get_CellsU("User.ConvertStringToFormula").FormulaU);
                Assert.Equal("0", server.get_CellsU("User.MeetsBelowMinRequirements").FormulaU);
                Assert.Equal("\"\"", server.get_CellsU("User.MeetsRecommendedRequirementsText").FormulaU);
                Assert.Equal("\"Database Server\"", server.get_CellsU("Prop.DatabaseServer.Label").FormulaU);
                Assert.Equal("\"Office Suite\"", server.get_CellsU("Prop.OfficeSuite.Label").FormulaU);
                Assert.StartsWith("IF(AND(LOCALFORMULAEXISTS(Prop.NetworkName)", server.get_CellsU("Prop.MachineName").FormulaU);
                Assert.Equal("FindByUpgradeDG", server.DataGraphic.NameU);
                // Only the dropped server gets the add-in's cells; no other shape on the page has
                // User.FindByStatus.
                Assert.Equal(0, visio.App.ActivePage.Shapes.Cast<Visio.Shape>().Count(s => s.get_CellExistsU("User.FindByStatus", 0) != 0 && s != server));
            }
        }

        [Fact]
        public void DrawingIsGuardedWhileTheDiagramIsGenerated()
        {
            using (VisioSession visio = new VisioSession())
            {
                Visio.Document drawing = visio.NewDrawing();
                SoftwareAssessment.Document document = VisioSession.Attached(drawing);
                Visio.Shape shape = visio.Drop("Client", 1, 1);
                // While generation is on, each delete and the close ask first, and the answer No
                // refuses all three.
                document.DiagramGenerationOn = true;
                visio.Dialogs.Answer = form => DialogResult.No;

                shape.Delete();
                drawing.Pages[1].Delete(0);
                drawing.Close();

                // The client shape, the page and the attachment all survive, and each of the three
                // prompts was shown.
                Assert.Equal(1, drawing.Pages[1].Shapes.Count);
                Assert.Equal(1, drawing.Pages.Count);
                Assert.NotNull(VisioSession.Attached(drawing));
                Assert.Contains("Deleting Shape from  Software Assessment Diagram", visio.Dialogs.All);
                Assert.Contains("Deleting Software Assessment Diagram", visio.Dialogs.All);
                Assert.Contains("Discovery Diagrams will be deleted", visio.Dialogs.All);

                // With generation off, the same delete goes through.
                document.DiagramGenerationOn = false;
                shape.Delete();
                Assert.Equal(0, drawing.Pages[1].Shapes.Count);
            }
        }

        [Fact]
        public void SavedFileCarriesTheTemplateFlagFalseWhileTheDrawingKeepsTrue()
        {
            using (VisioSession visio = new VisioSession())
            {
                Visio.Document drawing = visio.NewDrawing();
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vsd");

                drawing.SaveAs(file);

                // The saved file holds the flag cell and a FALSE formula, while the open drawing
                // still reads TRUE and is not marked as changed.
                Assert.Contains("Name=\"IsSoftwareAssessment\"", File.ReadAllText(file));
                Assert.Contains("Formula=\"FALSE\"", File.ReadAllText(file));
                Assert.Equal("TRUE", drawing.DocumentSheet.get_CellsU("User.IsSoftwareAssessment").FormulaU);
                Assert.True(drawing.Saved);
                File.Delete(file);
            }
        }

        [Fact]
        public void DeletedRecordsetIsDropped()
        {
            using (VisioSession visio = new VisioSession())
            {
                Visio.Document drawing = visio.NewDrawing();
                SoftwareAssessment.Document document = VisioSession.Attached(drawing);
                // An empty DataTable gives a recordset with no rows, enough to register each
                // recordset with the document.
                document.ServerDR = drawing.DataRecordsets.AddFromXML(SoftwareAssessment.VisioManager.VisioFunctions.ConvertToAdoRecordsetXml(new System.Data.DataTable()), 0, Global.ServerDataRecordSetName);
                document.ClientDR = drawing.DataRecordsets.AddFromXML(SoftwareAssessment.VisioManager.VisioFunctions.ConvertToAdoRecordsetXml(new System.Data.DataTable()), 0, Global.ClientDataRecordSetName);

                // Deleting one recordset clears only the matching reference on the document.
                document.ServerDR.Delete();

                Assert.Null(document.ServerDR);
                Assert.NotNull(document.ClientDR);
            }
        }

        [Fact]
        public void StatusMonitorTogglesThePaneAndClosingItUnchecksTheItem()
        {
            using (VisioSession visio = new VisioSession())
            using (Form host = new VisioHost.HostForm(visio.App))
            {
                // The host must be shown before the drawing exists so that its timer can frame the
                // panes the add-in creates.
                host.Show();
                Visio.Document drawing = visio.NewDrawing();
                SoftwareAssessment.Document document = VisioSession.Attached(drawing);
                VisioSession.Pump(() => false, 1000);
                Assert.False(document.StatusWindow.Visible);

                visio.Click(drawing, "Software Assessment Health Monitor");
                Assert.True(document.StatusWindow.Visible);
                // State -1 means checked, the value the host turns into a check mark.
                Assert.Equal(-1, visio.MenuItem(drawing, "Software Assessment Health Monitor").State);
                VisioSession.Pump(() => false, 1000);
                Form pane = document.StatusWindow.FormToShow;
                // pane.Parent is the anchor window's control, and its parent is the frame the host
                // adds; the pane must lie wholly inside the frame on screen.
                Control frame = pane.Parent.Parent;
                Assert.True(frame.RectangleToScreen(frame.ClientRectangle).Contains(pane.RectangleToScreen(pane.ClientRectangle)));

                // Closing the Visio window directly, not through the menu, must still uncheck the
                // item.
                document.StatusWindow.VisioWindow.Close();
                Assert.Equal(0, visio.MenuItem(drawing, "Software Assessment Health Monitor").State);
            }
        }

        [Fact]
        public void HelpOpensTheGuideOrSaysItIsMissing()
        {
            string guide = Path.Combine(Global.AppPath(), "HelpFile", "User Guide for Software Upgrade Assessment.docx");
            using (VisioSession visio = new VisioSession())
            {
                Visio.Document drawing = visio.NewDrawing();

                // The attributes are cleared first, so a ReadOnly flag afterwards shows that this
                // click set it.
                File.SetAttributes(guide, FileAttributes.Normal);
                visio.Click(drawing, "Software Assessment Help");
                Assert.True((File.GetAttributes(guide) & FileAttributes.ReadOnly) != 0);
                Assert.DoesNotContain("The help file is invalid", visio.Dialogs.All);

                // With the guide moved away, the click reports an invalid help file instead of
                // opening it.
                File.Move(guide, guide + ".moved");
                try
                {
                    visio.Click(drawing, "Software Assessment Help");
                    Assert.Contains("The help file is invalid", visio.Dialogs.All);
                }
                finally
                {
                    // The guide is moved back and left writable, whether or not the assert passed.
                    File.Move(guide + ".moved", guide);
                    File.SetAttributes(guide, FileAttributes.Normal);
                }
            }
        }
    }
}
