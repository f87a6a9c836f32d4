/*
 * Runs the add-in's Import Data command end to end inside a live Visio session. Each test opens a
 * drawing and sets Dialogs.Answer so that the wizard returns at once with Global already filled.
 * It then queues the menu click and pumps messages until the status list reports an outcome,
 * before checking pages, shapes, shape data, recordsets and status lines. WizardFinished, Status
 * and Machine are the shared helpers: the first fills Global as the wizard's Finish would, the
 * second reads the status window's list box, and the third finds a shape by its NetworkName data.
 * Tests that change static Global state or the config file put it back in finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SoftwareAssessment.UIManager;
using SoftwareAssessment.UtilityManager;
using Xunit;
using Visio = Microsoft.Office.Interop.Visio;

namespace SoftwareAssessmentTests
{
    public class ImportTests
    {
        /// <summary>What the wizard sets on Finish for option 1 with these machines and credentials.</summary>
        internal static DialogResult WizardFinished(Form form, params string[] machines)
        {
            // Message boxes and other non-wizard forms get OK and leave Global untouched. Only the
            // wizard form sets the options. The machine names keep their given order, and calling
            // with no names gives an empty list.
            if (!(form is BaseWizardForm)) return DialogResult.OK;
            Global.IPOption = Global.InputDataOption.ExistingExcelFile;
            Global.ArrayNetworkNames = new ArrayList(machines);
            Global.DTOption = Global.DataOption.None;
            Global.WindowsAuthentication = false;
            Global.UserCredentials = true;
            Global.UserName = "admin";
            Global.Password = "secret";
            return DialogResult.OK;
        }

        internal static List<string> Status(SoftwareAssessment.Document document)
        {
            // Relies on the list box being the first control of the status form; the cast throws
            // if another control comes first.
            ListBox list = (ListBox)document.StatusWindow.FormToShow.Controls[0];
            return list.Items.Cast<string>().ToList();
        }

        internal static Visio.Shape Machine(Visio.Page page, string networkName)
        {
            // Checks that the cell exists before reading it, so shapes without NetworkName data,
            // such as connectors and titles, are skipped instead of failing. Returns null when no
            // shape matches.
            return page.Shapes.Cast<Visio.Shape>().FirstOrDefault(s => s.get_CellExistsU("Prop.NetworkName", 0) != 0
                && s.get_CellsU("Prop.NetworkName").get_ResultStrU(0) == networkName);
        }

        [Fact]
        public void ImportDataFromTheMenuDrawsServersAndClientsLinkedToTheirRows()
        {
            using (VisioSession visio = new VisioSession())
            {
                Visio.Document drawing = visio.NewDrawing();
                SoftwareAssessment.Document document = VisioSession.Attached(drawing);
                // With these five names, SRV-APP01 and SRV-DB02 are expected as Server shapes on
                // page Server1. PC-SALES01, PC-DEV02 and GHOST are expected as the three Client
                // shapes on Client1.
                visio.Dialogs.Answer = form => WizardFinished(form, "SRV-APP01", "PC-SALES01", "GHOST", "SRV-DB02", "PC-DEV02");
                List<Thread> addedOn = new List<Thread>();
                // Records the thread that raises each ShapeAdded event, so the check below can
                // compare them with the test's own thread.
                visio.App.ShapeAdded += shape => addedOn.Add(Thread.CurrentThread);

                visio.Click(drawing, "Import Data");
                // Pump gives up after its default 30 seconds without failing; a run that never
                // completes then fails on the assertions that follow.
                VisioSession.Pump(() => Status(document).Any(line => line.Contains("Completed")));
                // Visio runs the diagram thread's calls on its own thread and raises their events there.
                Assert.All(addedOn, thread => Assert.Same(Thread.CurrentThread, thread));

                // Visio pages are indexed from 1, so Pages[1] is the server page and Pages[2] the
                // client page.
                Assert.Equal(new[] { "Server1", "Client1" }, drawing.Pages.Cast<Visio.Page>().Select(p => p.NameU));
                Assert.Equal(new[] { "SRV-APP01", "SRV-DB02" }, drawing.Pages[1].Shapes.Cast<Visio.Shape>().Where(s => s.Master != null && s.Master.NameU == "Server").Select(s => s.get_CellsU("Prop.NetworkName").get_ResultStrU(0)));
                Visio.Shape server = Machine(drawing.Pages[1], "SRV-APP01");
                Assert.Equal("192.0.2.11", server.get_CellsU("Prop.IPAddress").get_ResultStrU(0));
                Assert.Equal("Microsoft Windows Server 2003 Enterprise Edition", server.get_CellsU("Prop.OperatingSystem").get_ResultStrU(0));
                Assert.Equal("100", server.get_CellsU("Prop._VisDM_Free_Disk_Spacein_GB").get_ResultStrU(0));
                Assert.Equal("Microsoft SQL Server 2005", server.get_CellsU("Prop.DatabaseServer").get_ResultStrU(0));
                Assert.Equal("Microsoft Office Professional 2007", server.get_CellsU("Prop.OfficeSuite").get_ResultStrU(0));
                // Only Microsoft's products count, whichever configured name they match.
                Assert.Equal("N.A", Machine(drawing.Pages[2], "PC-SALES01").get_CellsU("Prop.DatabaseServer").get_ResultStrU(0));
                Assert.Equal(3, drawing.Pages[2].Shapes.Cast<Visio.Shape>().Count(s => s.Master != null && s.Master.NameU == "Client"));
                // A machine that returned no data still gets a shape, and its cells hold "N.A"
                // rather than being left empty.
                Assert.Equal("N.A", Machine(drawing.Pages[2], "GHOST").get_CellsU("Prop.OperatingSystem").get_ResultStrU(0));
                Assert.Equal(2, drawing.DataRecordsets.Count);
                List<string> status = Status(document);
                // A failed health snapshot for one machine is written to the status list but does
                // not stop the run.
                Assert.Contains("Failed to create the health snapshot.", status);
                // Compared as exact text, braces included, and it must be the last status line.
                Assert.Equal("{0} diagram Completed", status.Last());
                // The flag must be cleared once the run ends.
                Assert.False(document.DiagramGenerationOn);
            }
        }

        [Fact]
        public void ImportOnADrawingThatHoldsADiagramDrawsInANewDrawing()
        {
            using (VisioSession visio = new VisioSession())
            {
                Visio.Document drawing = visio.NewDrawing();
                SoftwareAssessment.Document document = VisioSession.Attached(drawing);
                // The first import draws one client in the fresh drawing, so that drawing now
                // holds a diagram.
                visio.Dialogs.Answer = form => WizardFinished(form, "PC-SALES01");
                visio.Click(drawing, "Import Data");
                VisioSession.Pump(() => Status(document).Any(line => line.Contains("Completed")));

                visio.Dialogs.Answer = form => WizardFinished(form, "SRV-APP01", "PC-DEV02");
                visio.Click(drawing, "Import Data");
                // The documents are the stencil, opened first by VisioSession, then the first
                // drawing, then the one the second import opens. The wait therefore needs a third
                // document and watches that document's own status list.
                VisioSession.Pump(() => visio.App.Documents.Count == 3 && Status(VisioSession.Attached(visio.App.Documents[3])).Any(line => line.Contains("Completed")));

                Visio.Document second = visio.App.Documents[3];
                Assert.Equal(new[] { "Server1", "Client1" }, second.Pages.Cast<Visio.Page>().Select(p => p.NameU));
                Assert.NotNull(Machine(second.Pages[2], "PC-DEV02"));
                Assert.Equal(2, second.DataRecordsets.Count);
                Assert.Equal("{0} diagram Completed", Status(VisioSession.Attached(second)).Last());
                // The first drawing keeps only the page from its first import.
                Assert.Equal(new[] { "Client1" }, drawing.Pages.Cast<Visio.Page>().Select(p => p.NameU));
            }
        }

        [Fact]
        public void ServerTypeInTheConfigurationCountsWhateverItsCase()
        {
            // The config file is rewritten in place, so its text is kept here and written back in
            // finally even if an assertion throws.
            string config = System.IO.File.ReadAllText(Global.ConfigFile);
            try
            {
                // Only the casing of the Server type attribute changes; the rest of the
                // configuration stays as it was.
                System.IO.File.WriteAllText(Global.ConfigFile, config.Replace("Type=\"Server\"", "Type=\"server\""));
                using (VisioSession visio = new VisioSession())
                {
                    Visio.Document drawing = visio.NewDrawing();
                    SoftwareAssessment.Document document = VisioSession.Attached(drawing);
                    visio.Dialogs.Answer = form => WizardFinished(form, "SRV-APP01", "PC-DEV02");

                    visio.Click(drawing, "Import Data");
                    // DiagramGenerationOn is also false before the queued click is handled.
                    // Requiring more than one status line keeps the wait from ending before the
                    // run starts, and ending on the flag also stops it on failure.
                    VisioSession.Pump(() => !document.DiagramGenerationOn && Status(document).Count > 1);

                    Assert.Equal("{0} diagram Completed", Status(document).Last());
                    Assert.Equal(new[] { "Server1", "Client1" }, drawing.Pages.Cast<Visio.Page>().Select(p => p.NameU));
                    // Even with the lowercase type, SRV-APP01 is drawn with the Server master.
                    Assert.Equal("Server", Machine(drawing.Pages[1], "SRV-APP01").Master.NameU);
                }
            }
            finally
            {
                System.IO.File.WriteAllText(Global.ConfigFile, config);
            }
        }

        [Fact]
        public void ImportOfNoMachinesCompletesWithoutAnError()
        {
            using (VisioSession visio = new VisioSession())
            {
                Visio.Document drawing = visio.NewDrawing();
                SoftwareAssessment.Document document = VisioSession.Attached(drawing);
                // With no names, ArrayNetworkNames is an empty list.
                visio.Dialogs.Answer = form => WizardFinished(form);

                visio.Click(drawing, "Import Data");
                VisioSession.Pump(() => !document.DiagramGenerationOn && Status(document).Count > 1);

                Assert.Equal("{0} diagram Completed", Status(document).Last());
                // Dialogs.All holds the text of every dialog closed during the run, so this rules
                // out any error box.
                Assert.DoesNotContain("An unknown Software Assessment exception", visio.Dialogs.All);
                // With no machines, not even a title or network shape is dropped on the first
                // page.
                Assert.Equal(0, drawing.Pages[1].Shapes.Count);
            }
        }

        [Fact]
        public void MissingTemplateIsReportedAndLaterDrawingsStillOpenTheWizard()
        {
            // The template path is static Global state; it is restored in finally so that later
            // drawings, including NewDrawing, use the real file.
            string template = Global.SoftwareAssessmentTemplate;
            using (VisioSession visio = new VisioSession())
            {
                Visio.Document drawing = visio.NewDrawing();
                // Dropping a shape makes the drawing hold a diagram, so the import goes to a new
                // drawing built from the template path, which now points to no file.
                visio.Drop("Server", 1, 1);
                visio.Dialogs.Answer = form => WizardFinished(form, "PC-SALES01");
                try
                {
                    Global.SoftwareAssessmentTemplate = template + ".missing";
                    visio.Click(drawing, "Import Data");
                    // The wait ends as soon as a dialog with this text has been answered.
                    VisioSession.Pump(() => visio.Dialogs.All.Contains("Could not access the remote computer."));
                }
                finally
                {
                    Global.SoftwareAssessmentTemplate = template;
                }
                Assert.Contains("Could not access the remote computer.", visio.Dialogs.All);
                // Only the stencil and this drawing are open, so the failed import left no new
                // drawing behind.
                Assert.Equal(2, visio.App.Documents.Count);

                int wizards = 0;
                // Counts each wizard and cancels it, so the new drawing opens without starting an
                // import.
                visio.Dialogs.Answer = form => { if (form is BaseWizardForm) wizards++; return DialogResult.Cancel; };
                visio.NewDrawing();
                // Exactly one wizard shows that new drawings still open it after the failure.
                Assert.Equal(1, wizards);
            }
        }

        [Fact]
        public void ThirtyOneMachinesFillTwoPagesOfThirtyAndOne()
        {
            using (VisioSession visio = new VisioSession())
            {
                Visio.Document drawing = visio.NewDrawing();
                SoftwareAssessment.Document document = VisioSession.Attached(drawing);
                // 31 names, OFFLINE-1 to OFFLINE-31, all expected as clients.
                visio.Dialogs.Answer = form => WizardFinished(form, Enumerable.Range(1, 31).Select(i => "OFFLINE-" + i).ToArray());

                visio.Click(drawing, "Import Data");
                VisioSession.Pump(() => Status(document).Any(line => line.Contains("Completed")));

                // Pages hold up to thirty clients: the first 30 go on Client1 and the 31st on
                // Client2.
                Assert.Equal(new[] { "Client1", "Client2" }, drawing.Pages.Cast<Visio.Page>().Select(p => p.NameU));
                Assert.Equal(new[] { 30, 1 }, drawing.Pages.Cast<Visio.Page>().Select(p => p.Shapes.Cast<Visio.Shape>().Count(s => s.Master != null && s.Master.NameU == "Client")));
                Visio.Page first = drawing.Pages[1];
                Assert.Equal(1, first.Shapes.Cast<Visio.Shape>().Count(s => s.Master != null && s.Master.NameU == "Ethernet"));
                // Thirty connectors, one per client, plus six more on the first page.
                Assert.Equal(30 + 6, first.Shapes.Cast<Visio.Shape>().Count(s => s.Master != null && s.Master.NameU == "Dynamic connector"));
                // The title is the only shape on the page without a master.
                Assert.Equal("Software Assessment - IP Information", first.Shapes.Cast<Visio.Shape>().Single(s => s.Master == null).Text);
                // Each of the 31 machines adds one snapshot failure line.
                Assert.Equal(31, Status(document).Count(line => line == "Failed to create the health snapshot."));
            }
        }

        [Fact]
        public void CancelStopsTheGeneration()
        {
            using (VisioSession visio = new VisioSession())
            {
                Visio.Document drawing = visio.NewDrawing();
                SoftwareAssessment.Document document = VisioSession.Attached(drawing);
                // Two hundred machines keep the run going long enough for a cancel to land partway
                // through.
                visio.Dialogs.Answer = form => WizardFinished(form, Enumerable.Range(1, 200).Select(i => "OFFLINE-" + i).ToArray());
                // The button is taken from the same status form whose list Status reads, before
                // the run starts.
                Button cancel = ((SoftwareAssessment.VisioManager.FormStatus)document.StatusWindow.FormToShow).ButtonCancel;

                visio.Click(drawing, "Import Data");
                // Waits until the button is enabled and at least one health line is written, so
                // the click happens during the run.
                VisioSession.Pump(() => cancel.Enabled && Status(document).Any(line => line.StartsWith("Software Assessment Health")));
                cancel.PerformClick();
                // The condition is never met, so this pumps for a fixed half second while the
                // cancel is processed.
                VisioSession.Pump(() => false, 500);

                Assert.Contains("Generate diagram was cancelled by user.", Status(document));
                Assert.DoesNotContain("{0} diagram Completed", Status(document));
                Assert.False(document.DiagramGenerationOn);
                Assert.False(cancel.Enabled);
                // Fewer than 200 health lines means the loop stopped before the last machine.
                Assert.True(Status(document).Count(line => line.StartsWith("Software Assessment Health")) < 200);
                // A cancelled run adds no data recordset to the drawing.
                Assert.Equal(0, drawing.DataRecordsets.Count);
            }
        }

        [Fact]
        public void FailureOfTheExcelRouteEndsWithTheAbortMessage()
        {
            using (VisioSession visio = new VisioSession())
            {
                Visio.Document drawing = visio.NewDrawing();
                SoftwareAssessment.Document document = VisioSession.Attached(drawing);
                visio.Dialogs.Answer = form =>
                {
                    if (!(form is BaseWizardForm)) return DialogResult.OK;
                    // Chooses the ExistingVisioFile option with an Excel connection string; this
                    // route is expected to fail here.
                    Global.IPOption = Global.InputDataOption.ExistingVisioFile;
                    Global.ExcelConnString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=machines.xlsx";
                    return DialogResult.OK;
                };

                visio.Click(drawing, "Import Data");
                VisioSession.Pump(() => Status(document).Any(line => line.StartsWith("Failed to generate")));

                // The abort message must be the final status line, written after the failure.
                Assert.Equal("Failed to generate diagram. Some resources have been deleted.", Status(document).Last());
                Assert.Contains("Software Assessment Exception Message", visio.Dialogs.All);
                Assert.False(document.DiagramGenerationOn);
            }
        }
    }
}
