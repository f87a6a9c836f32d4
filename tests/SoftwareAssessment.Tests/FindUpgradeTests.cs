/*
 * Covers the pane behind "Check for Software Assessment Updates": its Find tree writes a criteria
 * formula into the document sheet, and its Upgrade tree scores each machine against a chosen
 * version and opens the report pane. Most tests start from Imported, which runs the import wizard
 * for two servers and one client and waits for it to finish. Tree nodes are checked directly and
 * the pane's link is clicked through reflection, so the pane's own handlers run as they would for
 * a user, and results are read back as formula text from the cells.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SoftwareAssessment.UtilityManager;
using Xunit;
using Visio = Microsoft.Office.Interop.Visio;

namespace SoftwareAssessmentTests
{
    public class FindUpgradeTests
    {
        /// <summary>
        /// Answers the wizard through ImportTests.WizardFinished with SRV-APP01, SRV-DB02 and
        /// PC-SALES01, runs Import Data, and pumps until a status line contains "Completed". It
        /// then answers OK to every later dialog, so message boxes raised by the tests below close
        /// on their own.
        /// </summary>
        private static SoftwareAssessment.Document Imported(VisioSession visio, out Visio.Document drawing)
        {
            drawing = visio.NewDrawing();
            SoftwareAssessment.Document document = VisioSession.Attached(drawing);
            visio.Dialogs.Answer = form => ImportTests.WizardFinished(form, "SRV-APP01", "SRV-DB02", "PC-SALES01");
            visio.Click(drawing, "Import Data");
            VisioSession.Pump(() => ImportTests.Status(document).Any(line => line.Contains("Completed")));
            visio.Dialogs.Answer = form => DialogResult.OK;
            return document;
        }

        /// <summary>
        /// Looks only at the form's direct children, and First throws when no control of that type
        /// has the name.
        /// </summary>
        private static T Control<T>(Form form, string name) where T : Control
        {
            return form.Controls.OfType<T>().First(c => c.Name == name);
        }

        /// <summary>
        /// OnLinkClicked is protected, so it is called by reflection with the first link, which
        /// raises LinkClicked as a user's click would.
        /// </summary>
        private static void ClickLink(Form pane)
        {
            LinkLabel link = Control<LinkLabel>(pane, "linkLabel1");
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
        }

        /// <summary>
        /// Returns the formula text, not its evaluated result.
        /// </summary>
        private static string Cell(Visio.Shape shape, string name)
        {
            return shape.get_CellsU(name).FormulaU;
        }

        [Fact]
        public void FindWritesTheCriteriaFormulaOfTheCheckedValues()
        {
            using (VisioSession visio = new VisioSession())
            {
                Visio.Document drawing;
                SoftwareAssessment.Document document = Imported(visio, out drawing);

                visio.Click(drawing, "Check for Software Assessment Updates");
                Form pane = document.UpgradeWindow.FormToShow;
                TreeView tree = Control<TreeView>(pane, "treeViewFind");
                Assert.True(document.UpgradeWindow.Visible);
                // The three categories come from the template, and the three operating systems
                // come from the imported machines.
                Assert.Equal(new[] { "Operating System", "Database Server", "Office Suite" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(3, tree.Nodes["Operating System"].Nodes.Count);

                // The criteria are stored as a quoted string with doubled inner quotes, one FIND
                // test per checked value, giving 1 or 0.
                tree.Nodes["Operating System"].Nodes["Microsoft Windows XP Professional"].Checked = true;
                Assert.Equal("\"IF(NOT(ISERROR(FIND(\"\"Microsoft Windows XP Professional\"\",Prop.OperatingSystem,1,TRUE))),1,0)\"", drawing.DocumentSheet.get_CellsU("User.FindByCriteria").FormulaU);
                // Each change of criteria also reports how many shapes matched none of the machine
                // data.
                Assert.Contains("Total Number of Unaccounted shapes found on the Visio drawing", visio.Dialogs.All);

                // A value checked in a second category is joined with the first by AND.
                tree.Nodes["Database Server"].Nodes["Microsoft SQL Server 2005"].Checked = true;
                Assert.Contains("AND(NOT(ISERROR(FIND(", drawing.DocumentSheet.get_CellsU("User.FindByCriteria").FormulaU);
                Assert.Contains("\"\"Microsoft SQL Server 2005\"\",Prop.DatabaseServer,1,TRUE)", drawing.DocumentSheet.get_CellsU("User.FindByCriteria").FormulaU);

                tree.Nodes["Operating System"].Nodes["Microsoft Windows XP Professional"].Checked = false;
                tree.Nodes["Database Server"].Nodes["Microsoft SQL Server 2005"].Checked = false;
                // Unchecking everything stores "0" as a quoted string, while a new drawing starts
                // with the bare formula 0.
                Assert.Equal("\"0\"", drawing.DocumentSheet.get_CellsU("User.FindByCriteria").FormulaU);

                document.UpgradeWindow.VisioWindow.Close();
                // Closing the anchor window directly unchecks the menu item.
                Assert.Equal(0, visio.MenuItem(drawing, "Check for Software Assessment Updates").State);
            }
        }

        [Fact]
        public void SavedDiagramOpensWithoutTheWizardAndFindListsItsMachines()
        {
            using (VisioSession visio = new VisioSession())
            {
                Visio.Document drawing;
                Imported(visio, out drawing);
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vsd");
                drawing.SaveAs(file);
                drawing.Close();
                // Dialogs are counted before reopening, so any dialog the open raises shows as a
                // difference.
                int dialogs = visio.Dialogs.Seen.Count;

                Visio.Document reopened = visio.App.Documents.OpenEx(file, 0);
                File.Delete(file);

                SoftwareAssessment.Document document = VisioSession.Attached(reopened);
                // No new dialog means the wizard was not started for a drawing that already holds
                // imported data.
                Assert.Equal(dialogs, visio.Dialogs.Seen.Count);
                // Each imported machine type gets its own page, named Server1 and Client1.
                Assert.Equal(new[] { "Server1", "Client1" }, reopened.Pages.Cast<Visio.Page>().Select(p => p.NameU));
                Assert.Equal("Server", ImportTests.Machine(reopened.Pages[1], "SRV-DB02").Master.NameU);
                // The recordsets come back with the drawing: two server rows and one client row.
                Assert.Equal(2, document.ServerDR.GetDataRowIDs("").Length);
                Assert.Single(document.ClientDR.GetDataRowIDs(""));
                visio.Click(reopened, "Check for Software Assessment Updates");
                TreeView tree = Control<TreeView>(document.UpgradeWindow.FormToShow, "treeViewFind");
                // The Find tree is rebuilt from the saved data, with the same values as after an
                // import.
                Assert.Equal(3, tree.Nodes["Operating System"].Nodes.Count);
                Assert.NotNull(tree.Nodes["Operating System"].Nodes["Microsoft Windows XP Professional"]);
            }
        }

        [Fact]
        public void UpgradeScoresEachMachineAgainstTheChosenVersionAndOpensTheReport()
        {
            using (VisioSession visio = new VisioSession())
            {
                Visio.Document drawing;
                SoftwareAssessment.Document document = Imported(visio, out drawing);
                Visio.Shape app = ImportTests.Machine(drawing.Pages[1], "SRV-APP01"), db = ImportTests.Machine(drawing.Pages[1], "SRV-DB02"), pc = ImportTests.Machine(drawing.Pages[2], "PC-SALES01");
                // No formula engine here: these shapes' operating systems are known, so Visio computes TRUE.
                foreach (Visio.Shape shape in new[] { app, db, pc }) shape.get_CellsU("User.IsSAShapeConfigured").FormulaU = "TRUE";
                visio.Click(drawing, "Check for Software Assessment Updates");
                Form pane = document.UpgradeWindow.FormToShow;
                // Switching to Upgrade is what shows the version tree and lets the link run an
                // upgrade.
                Control<RadioButton>(pane, "rbUpgrade").Checked = true;
                TreeView tree = Control<TreeView>(pane, "treeViewUpgrade");
                TreeNode sql = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Database Server");

                // Checks the first version under the 64-bit branch of Database Server, SQL Server
                // 2008 R2 according to the results asserted below.
                sql.Nodes.Cast<TreeNode>().Single(n => n.Text == "64 bit").Nodes[0].Checked = true;
                ClickLink(pane);

                // Every result ends with the same recommendations, joined by semicolons, and the
                // quote that closes the string formula.
                string recommendations = ";Use 4 GB of memory or more.;Keep the data files on a disk of their own.\"";
                // The result code leads each SA_Application1 string: 1 meets the recommended needs
                // (app), 2 meets only the minimum because of free disk space (db), 3 falls below
                // the minimum because of processor bit (pc).
                Assert.Equal("1", Cell(app, "User.MeetsRecommendedRequirements"));
                Assert.Equal("\"1;SQL Server 2008 R2;" + Global.GetResourceString("UpgradeToInstalledSuccessfully_Text") + recommendations, Cell(app, "User.SA_Application1"));
                Assert.Equal("1", Cell(db, "User.MeetsMinimumRequirements"));
                Assert.Equal("0", Cell(db, "User.MeetsRecommendedRequirements"));
                Assert.Equal("\"SQL Server\"", Cell(db, "User.MeetsMinimumRequirementsText"));
                Assert.Equal("\"2;SQL Server 2008 R2;Free Disk Space is less than the Recommended requirements." + recommendations, Cell(db, "User.SA_Application1"));
                Assert.Equal("1", Cell(pc, "User.MeetsBelowMinRequirements"));
                Assert.Equal("\"3;SQL Server 2008 R2;Processor Bit is less than the Minimum requirements." + recommendations, Cell(pc, "User.SA_Application1"));
                // A finished upgrade opens the report pane and checks its menu item.
                Assert.True(document.ReportWindow.Visible);
                Assert.Equal(-1, visio.MenuItem(drawing, "Software Assessment Report").State);

                // Selecting a shape writes its report as HTML to the temp folder, named after the
                // drawing with "_SoftwareAssessment.htm" appended.
                visio.App.ActiveWindow.Select(db, (short)Visio.VisSelectArgs.visSelect);
                string report = File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("temp"), drawing.Name + "_SoftwareAssessment.htm"));
                Assert.Contains("<h3>SRV-DB02</h3>", report);
                Assert.Contains("<td>2670</td>", report);
                Assert.Contains(">SQL Server 2008 R2</td>", report);
                Assert.Contains(">Free Disk Space is less than the Recommended requirements.</td>", report);
                // Each semicolon-separated recommendation after the first becomes a paragraph, and
                // no doubled separator is left behind.
                Assert.Contains(">Use 4 GB of memory or more.<p>Keep the data files on a disk of their own.</p><p></p></td>", report);
                Assert.DoesNotContain("||", report);
                // The unavailable label stays hidden while the selected shape has a report.
                Assert.False(Control<Label>(document.ReportWindow.FormToShow, "reportLabel").Visible);

                // Selecting SRV-APP01 instead shows the label with its fixed text.
                visio.App.ActiveWindow.Select(app, (short)Visio.VisSelectArgs.visSelect);
                Assert.True(Control<Label>(document.ReportWindow.FormToShow, "reportLabel").Visible);
                Assert.Equal("Report is unavailable.", Control<Label>(document.ReportWindow.FormToShow, "reportLabel").Text);
            }
        }

        [Fact]
        public void UpgradeWithoutConfiguredShapesSaysSo()
        {
            using (VisioSession visio = new VisioSession())
            {
                Visio.Document drawing = visio.NewDrawing();
                SoftwareAssessment.Document document = VisioSession.Attached(drawing);
                visio.Click(drawing, "Check for Software Assessment Updates");
                Form pane = document.UpgradeWindow.FormToShow;
                Control<RadioButton>(pane, "rbUpgrade").Checked = true;
                TreeNode sql = Control<TreeView>(pane, "treeViewUpgrade").Nodes.Cast<TreeNode>().Single(n => n.Text == "Database Server");
                // Checks the first version under the second bit branch.
                sql.Nodes[1].Nodes[0].Checked = true;
                // Checking the other bit type clears the version, and the upgrade has nothing to run.
                sql.Nodes[0].Checked = true;
                Assert.False(sql.Nodes[1].Nodes[0].Checked);
                ClickLink(pane);
                // With no version checked, the link only asks for a choice.
                Assert.Contains("Please select an option before proceeding.", visio.Dialogs.All);

                sql.Nodes[1].Nodes[0].Checked = true;
                ClickLink(pane);

                // A new drawing has no configured shapes, so the upgrade stops with this message
                // and the report pane stays closed.
                Assert.Contains("The Software Assessment solution has not been initialized.", visio.Dialogs.All);
                Assert.False(document.ReportWindow.Visible);
            }
        }

        [Fact]
        public void ReportMenuTogglesThePaneWhichIsUnavailableWithoutASelection()
        {
            using (VisioSession visio = new VisioSession())
            {
                Visio.Document drawing = visio.NewDrawing();
                SoftwareAssessment.Document document = VisioSession.Attached(drawing);

                // The report item toggles the pane, and with nothing selected the unavailable
                // label is shown.
                visio.Click(drawing, "Software Assessment Report");
                Assert.True(document.ReportWindow.Visible);
                Assert.True(Control<Label>(document.ReportWindow.FormToShow, "reportLabel").Visible);

                visio.Click(drawing, "Software Assessment Report");
                // The second click hides the pane again and resets the item to 0.
                Assert.False(document.ReportWindow.Visible);
                Assert.Equal(0, visio.MenuItem(drawing, "Software Assessment Report").State);
            }
        }
    }
}
