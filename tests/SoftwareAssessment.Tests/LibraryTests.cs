/*
 * Checks the add-in's helper classes directly, mostly outside the Import Data flow.
 * VisioFunctionsTests covers marker argument parsing, reading and writing shape, page and document
 * cells, and turning a DataTable into ADO rowset XML that a Visio data recordset can load and
 * change. DataManagerTests builds WMI query text, opens scopes with and without credentials and
 * reads host data, including from two threads at once; it expects the named hosts to answer as
 * asserted. UtilityTests covers the Global helpers for the application table, schema validation,
 * connection strings and the Excel import guard. Tests that change static Global authentication
 * set WindowsAuthentication back to true.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using System.Xml;
using SoftwareAssessment.DataManager;
using SoftwareAssessment.UtilityManager;
using SoftwareAssessment.VisioManager;
using Xunit;
using Visio = Microsoft.Office.Interop.Visio;

namespace SoftwareAssessmentTests
{
    public class VisioFunctionsTests
    {
        [Fact]
        public void MarkerContextResolvesDocumentPageShapeAndCommand()
        {
            using (VisioSession visio = new VisioSession())
            {
                Visio.Document drawing = visio.NewDrawing();
                Visio.Shape shape = visio.Drop("Server", 1, 1);
                Visio.Document doc = null; Visio.Page page = null; Visio.Shape found = null;
                string app = null, cmd = "unchanged";

                // A marker string without a /doc token leaves cmd at its earlier value.
                VisioFunctions.GetVisioObjects("/cmd=Go", visio.App, ref doc, ref page, ref found, ref app, ref cmd);
                Assert.Equal("unchanged", cmd);

                // Arguments are space-separated /key=value tokens: the document is matched by its
                // ID, the page by index and the shape by its NameU.
                VisioFunctions.GetVisioObjects("/doc=" + drawing.ID + " /app=Addin /page=1 /shape=" + shape.NameU + " /cmd=Go", visio.App, ref doc, ref page, ref found, ref app, ref cmd);
                Assert.Same(drawing, doc);
                Assert.Same(shape, found);
                Assert.Equal("Addin", app);
                Assert.Equal("Go", cmd);

                doc = null;
                // When /appIndex is given, /doc=2 is read as an index into Documents. Index 2 is
                // the drawing because the stencil was opened first.
                VisioFunctions.GetVisioObjects("/appIndex=Addin /doc=2 /cmd=Index", visio.App, ref doc, ref page, ref found, ref app, ref cmd);
                Assert.Same(drawing, doc);
            }
        }

        [Fact]
        public void ShapePageAndDocumentCellsAreWrittenAndReadBack()
        {
            using (VisioSession visio = new VisioSession())
            {
                Visio.Document drawing = visio.NewDrawing();
                Visio.Shape shape = visio.Drop("Client", 1, 1);

                VisioFunctions.UpdateShapeProperty(shape, (short)Visio.VisSectionIndices.visSectionUser, "Level", "\"High\"");
                // The second write replaces the first value. The value passed is a formula, so a
                // string needs its own quotes, while both getters return the result without them.
                VisioFunctions.UpdateShapeProperty(shape, (short)Visio.VisSectionIndices.visSectionUser, "Level", "\"Low\"");
                Assert.Equal("Low", VisioFunctions.GetShapeProperty(shape, "User.Level"));
                Assert.Equal("Low", VisioFunctions.GetShapePropertyResult(shape, "User.Level"));
                // A missing cell reads as an empty string, not an exception.
                Assert.Equal(string.Empty, VisioFunctions.GetShapeProperty(shape, "User.Missing"));

                VisioFunctions.AddPageProperty(drawing.Pages[1], "Title", "Network");
                // AddPageProperty takes a plain value and adds the quotes to the formula itself.
                Assert.Equal("\"Network\"", drawing.Pages[1].PageSheet.get_CellsU("User.Title").FormulaU);

                VisioFunctions.UpdateDocumentProperty(drawing, (short)Visio.VisSectionIndices.visSectionProp, "Owner", "\"IT\"");
                Assert.Equal("IT", VisioFunctions.GetDocumentProperty(drawing, "Prop.Owner"));
            }
        }

        [Fact]
        public void TableBecomesAdoXmlWhoseRowsAreUpdatedAndAdded()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Network Name", typeof(string));
            table.Rows.Add(1, "SRV-A");
            table.Rows.Add(2, "");

            // Columns become AttributeType entries named c0, c1 and so on, with the original
            // column name in rs:name. Each row becomes a z:row element, including the row with an
            // empty name.
            string xml = VisioFunctions.ConvertToAdoRecordsetXml(table);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            // These prefixes map to the namespaces of the ADO rowset XML format, so the queries
            // below can reach schema and data nodes.
            ns.AddNamespace("s", "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882");
            ns.AddNamespace("rs", "urn:schemas-microsoft-com:rowset");
            ns.AddNamespace("z", "#RowsetSchema");
            Assert.Equal("Network Name", doc.SelectSingleNode("//s:AttributeType[@name='c1']/@rs:name", ns).Value);
            Assert.Equal(2, doc.SelectNodes("//rs:data/z:row", ns).Count);

            Visio.Application app = new Visio.Application();
            Visio.DataRecordset recordset = app.Documents.Add("").DataRecordsets.AddFromXML(xml, 0, "Machines");
            // Updates the row whose ID is "2", setting its Network Name to PC-B.
            VisioFunctions.UpdateDataSetUsingXml(recordset, "2", new Hashtable { { "Network Name", "PC-B" } });
            VisioFunctions.AddDataSetUsingXml(recordset);

            doc.LoadXml(recordset.DataAsXML);
            // After these calls the rows are 1:SRV-A, 2:PC-B and an appended row with id 3 that
            // holds SRV-A.
            Assert.Equal(new[] { "1:SRV-A", "2:PC-B", "3:SRV-A" }, doc.SelectNodes("//rs:data/z:row", ns).Cast<XmlElement>().Select(r => r.GetAttribute("c0") + ":" + r.GetAttribute("c1")));
            Assert.Equal(3, recordset.GetDataRowIDs("").Length);
        }
    }

    public class DataManagerTests
    {
        [Fact]
        public void WmiQueryTextHasItsColumnsAndCondition()
        {
            // Columns are joined with " , ", a double space comes before "from", and the condition
            // follows "where".
            Assert.Equal("Select Name , Size  from Win32_LogicalDisk where DriveType = 3", WmiManager.CreateWmiQuery("Win32_LogicalDisk", "DriveType = 3", "Name", "Size"));
            // A null condition drops the where clause entirely.
            Assert.Equal("Select Caption  from Win32_OperatingSystem", WmiManager.CreateWmiQuery("Win32_OperatingSystem", null, "Caption"));
        }

        [Fact]
        public void HostDataJoinsTheValuesOfSeveralInstances()
        {
            string reason = string.Empty;
            ManagementScope scope = WmiManager.GetWmiScope("SRV-APP01", ref reason);

            Hashtable data = WmiManager.GetHostData(scope, new ArrayList { WmiManager.CreateWmiQuery("Win32_LogicalDisk", null, "DeviceID", "FreeSpace"), WmiManager.CreateWmiQuery("Win32_OperatingSystem", null, "Caption") });

            // The values of each instance are joined with ";". The third disk has no FreeSpace
            // value, so its slot is empty: "21474836480;107374182400;" ends with a separator.
            Assert.Equal("C:;D:;E:", data["DeviceID"]);
            Assert.Equal("21474836480;107374182400;", data["FreeSpace"]);
            Assert.Equal("Microsoft(R) Windows(R) Server 2003, Enterprise Edition", data["Caption"]);
            // A null query list gives an empty result rather than an error.
            Assert.Empty(WmiManager.GetHostData(scope, null));
        }

        [Fact]
        public void HostDataOfTwoHostsAskedAtOnceStaysApart()
        {
            string reason = string.Empty;
            ArrayList query = new ArrayList { WmiManager.CreateWmiQuery("Win32_OperatingSystem", null, "Caption") };
            // One scope is opened with explicit credentials and one without, so both overloads are
            // used.
            ManagementScope[] scopes = { WmiManager.GetWmiScope("SRV-APP01", "admin", "secret", ref reason), WmiManager.GetWmiScope("PC-DEV02", ref reason) };
            // Each host's caption is read once, one after the other, to serve as the expected
            // value.
            object[] expected = scopes.Select(scope => WmiManager.GetHostData(scope, query)["Caption"]).ToArray();
            int wrong = 0;
            // Two threads each query their own host 50 times. Any caption that differs from that
            // host's own, such as the other host's, is counted, which would show state shared
            // between concurrent calls.
            Thread[] threads = scopes.Select((scope, i) => new Thread(() =>
            {
                for (int n = 0; n < 50; n++)
                    if (!Equals(WmiManager.GetHostData(scope, query)["Caption"], expected[i])) Interlocked.Increment(ref wrong);
            })).ToArray();
            foreach (Thread thread in threads) thread.Start();
            foreach (Thread thread in threads) thread.Join();

            Assert.Equal(0, wrong);
        }

        [Fact]
        public void UnknownHostOrWrongCredentialsGiveNoScopeAndTheReason()
        {
            string reason = string.Empty;
            // On failure the scope is null and reason carries the error text.
            Assert.Null(WmiManager.GetWmiScope("NO-SUCH-HOST", ref reason));
            Assert.StartsWith("The RPC server is unavailable.", reason);

            Assert.Null(WmiManager.GetWmiScope("SRV-DB02", "admin", "wrong", ref reason));
            Assert.StartsWith("Access is denied.", reason);
            Assert.NotNull(WmiManager.GetWmiScope("SRV-DB02", "admin", "secret", ref reason));
            // A successful call resets reason to empty.
            Assert.Equal(string.Empty, reason);
        }

        [Fact]
        public void DatabaseManagerWithoutServerFailsAsUnauthorizedAndIgnoresNoScript()
        {
            // A server that cannot be reached on port 1 within the two-second timeout must surface
            // as UnauthorizedAccessException from the constructor.
            Assert.Throws<UnauthorizedAccessException>(() => new DBManager("Data Source=localhost,1;Initial Catalog=OperationsManager;User Id=sa;Password=x;Connect Timeout=2"));
            // Null arguments must return without throwing.
            DBManager.CreateStoredProc(null, null);
        }
    }

    public class UtilityTests
    {
        [Fact]
        public void ApplicationTableFlattensBitTypesAndLeavesOutTheOperatingSystem()
        {
            DataTable table = Global.GetApplicationsSet();

            // Database servers come before office suites, and no operating system rows appear.
            Assert.Equal(new[] { "Database Server:SQL Server 2005", "Database Server:SQL Server 2008 R2", "Office Suite:Office Standard 2003", "Office Suite:Office Professional 2007", "Office Suite:Office Professional Plus 2010" },
                table.Rows.Cast<DataRow>().Select(r => r[0] + ":" + r[1]));
        }

        [Fact]
        public void ConfigurationThatBreaksTheSchemaIsRejected()
        {
            XmlDocument config = new XmlDocument();
            config.Load(Global.ConfigFile);
            Assert.True(Global.ValidateXml(config));

            ((XmlElement)config.SelectSingleNode("//Minimum")).SetAttribute("Memory", "lots");
            Assert.False(Global.ValidateXml(config));
        }

        [Fact]
        public void ConnectionStringsFollowTheAuthentication()
        {
            Global.ServerName = "OPS"; Global.OpsDBName = "OperationsManager";
            Global.ReportServerName = ""; Global.OpsReportingDBName = "Reporting";
            Global.WindowsAuthentication = true;
            Assert.Equal("Data Source=OPS;Initial Catalog=OperationsManager;Integrated Security=SSPI", Global.GetOpsDBConnectionString());
            // An empty ReportServerName gives an empty reporting connection string.
            Assert.Equal(string.Empty, Global.GetReportingDBConnectionString());

            Global.WindowsAuthentication = false; Global.UserName = "ops"; Global.Password = "pw"; Global.ReportServerName = "REP";
            // With SQL authentication, User Id and Password are added and Integrated Security is
            // set to false.
            Assert.Equal("Data Source=REP;Initial Catalog=Reporting;User Id=ops;Password=pw;Integrated Security=false", Global.GetReportingDBConnectionString());
            // Puts the static default back for the tests that follow.
            Global.WindowsAuthentication = true;
        }

        [Fact]
        public void ExcelImportWithoutAFileSaysSo()
        {
            // Dialogs answers the message box and records its text.
            using (Dialogs dialogs = new Dialogs())
            {
                // Without a file the import returns null and only shows a message.
                Assert.Null(ExcelManager.ImportFromExcel(null));
                Assert.Contains("Provide a Excel file.", dialogs.All);
            }
        }
    }
}
