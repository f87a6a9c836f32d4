// Stand-in for Microsoft.Office.Interop.Visio: a plain object model of Visio (documents, pages,
// shapes and their ShapeSheet cells, windows, menus and toolbars, data recordsets) with no formula
// engine and no drawing. Formulas are stored as written; ResultStrU gives a formula without its
// outer quotes. Events are raised synchronously where Visio raises them. As in Visio, a call from
// another thread (the add-in's diagram thread) runs on Visio's own thread, the one that made the
// Application, one call at a time, and raises its events there. Documents are read and
// written in this stand-in's own small XML format (document sheet, masters, pages with their shapes,
// and data recordsets with the XML they were made from), not in Visio's.
// Only the members that the add-in and the stand-in host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

namespace Microsoft.Office.Interop.Visio
{
    public enum VisSectionIndices : short { visSectionObject = 1, visSectionConnectionPts = 7, visSectionUser = 242, visSectionProp = 243 }
    public enum VisRowIndices : short { visRowLast = -2, visRowXFormOut = 1, visRowXForm1D = 4, visRowShapeLayout = 23 }
    public enum VisCellIndices : short
    {
        visXFormPinX = 0, visXFormPinY = 1, visXFormWidth = 2, visXFormHeight = 3, vis1DBeginX = 0, vis1DBeginY = 1,
        vis1DEndX = 2, vis1DEndY = 3, visX = 0, visY = 1, visSLORouteStyle = 9, visSLOLineRouteExt = 16, visCharacterStyle = 2
    }
    public enum VisCellVals : short { visBold = 1 }
    public enum VisUnitCodes : short { visNoCast = 252 }
    public enum VisWindowStates { visWSVisible = 1, visWSDockedRight = 8 }
    public enum VisWinTypes { visDrawing = 1, visAnchorBarAddon = 10, visWinIDExternalData = 1658 }
    public enum VisWindowTypes : short { visDrawing = 1, visAnchorBarAddon = 10 }
    public enum VisDocumentTypes { visTypeDrawing = 1, visTypeStencil = 2, visTypeTemplate = 3 }
    public enum VisUIObjSets { visUIObjSetDrawing = 2 }
    public enum VisMeasurementSystem { visMSDefault = 0, visMSMetric = 1, visMSUS = 2 }
    public enum VisExistsFlags : short { visExistsAnywhere = 0, visExistsLocally = 1 }
    public enum VisSelectArgs : short { visSelect = 2, visDeselectAll = 256 }

    public delegate void EApplication_DocumentCreatedEventHandler(Document Doc);
    public delegate void EApplication_DocumentOpenedEventHandler(Document Doc);
    public delegate void EApplication_BeforeDocumentCloseEventHandler(Document Doc);
    public delegate void EApplication_ShapeAddedEventHandler(Shape Shape);
    public delegate void EApplication_MarkerEventEventHandler(Application app, int SequenceNum, string ContextString);
    public delegate void EApplication_SelectionChangedEventHandler(Window Window);
    public delegate void EApplication_BeforeModalEventHandler(Application app);
    public delegate void EApplication_AfterModalEventHandler(Application app);
    public delegate void EApplication_NoEventsPendingEventHandler(Application app);
    public delegate void EDocument_BeforeDocumentCloseEventHandler(Document Doc);
    public delegate bool EDocument_QueryCancelSelectionDeleteEventHandler(Selection Selection);
    public delegate bool EDocument_QueryCancelPageDeleteEventHandler(Page Page);
    public delegate bool EDocument_QueryCancelDocumentCloseEventHandler(Document Doc);
    public delegate void EDocument_BeforeDocumentSaveOrSaveAsEventHandler(Document Doc);
    public delegate void EDocument_BeforeDataRecordsetDeleteEventHandler(DataRecordset DataRecordset);
    public delegate void EWindow_BeforeWindowClosedEventHandler(Window Window);

    public class Application
    {
        private int nextDocumentId = 1, nextDrawing = 1, nextUndoScope = 1, nextMarker = 1;
        private string customToolbarsFile = string.Empty;
        private readonly Master connectorTool = new Master("Dynamic connector");
        private readonly Control visioThread = new Control();

        public Application()
        {
            Documents = new Documents(this);
            Windows = new Windows(this, null);
            IntPtr handle = visioThread.Handle;
        }

        public event EApplication_DocumentCreatedEventHandler DocumentCreated;
        public event EApplication_DocumentOpenedEventHandler DocumentOpened;
        public event EApplication_BeforeDocumentCloseEventHandler BeforeDocumentClose;
        public event EApplication_ShapeAddedEventHandler ShapeAdded;
        public event EApplication_MarkerEventEventHandler MarkerEvent;
        public event EApplication_SelectionChangedEventHandler SelectionChanged;
        /// <summary>
        /// Nothing here raises BeforeModal or AfterModal, so their handlers never run; Visio raises
        /// them when a modal dialog opens and closes.
        /// </summary>
        public event EApplication_BeforeModalEventHandler BeforeModal;
        public event EApplication_AfterModalEventHandler AfterModal;
        public event EApplication_NoEventsPendingEventHandler NoEventsPending;

        public Documents Documents { get; private set; }
        public Windows Windows { get; private set; }
        public Window ActiveWindow { get; internal set; }
        public Page ActivePage { get { return ActiveWindow == null ? null : ActiveWindow.Page; } }
        public UIObject CustomMenus { get { return null; } }
        /// <summary>
        /// Each read builds a new UIObject whose drawing set has only File, Edit and Help menus,
        /// unlike Visio's full built-in menu bar.
        /// </summary>
        public UIObject BuiltInMenus { get { return UIObject.BuiltIn(false); } }
        /// <summary>
        /// The file named by CustomToolbarsFile is only checked for existence, never read. When it
        /// exists, the result holds a single Standard toolbar, whereas Visio loads the toolbars
        /// saved in that file.
        /// </summary>
        public UIObject CustomToolbars { get { return File.Exists(customToolbarsFile) ? UIObject.BuiltIn(true) : null; } }
        public string CustomToolbarsFile { get { return customToolbarsFile; } set { customToolbarsFile = value ?? string.Empty; } }
        public object ConnectorToolDataObject { get { return connectorTool; } }

        public int BeginUndoScope(string bstrUndoScopeName) { return nextUndoScope++; }
        /// <summary>
        /// Does nothing, so a scope ended with bCommit false keeps its changes here; Visio rolls
        /// them back.
        /// </summary>
        public void EndUndoScope(int nScopeID, bool bCommit) { }

        /// <summary>What Visio does for a menu or toolbar item whose AddOnName is QueueMarkerEvent.</summary>
        public void QueueMarkerEvent(string ContextString)
        {
            // Handlers run before QueueMarkerEvent returns, whereas Visio queues the marker event
            // and fires it only after the current operation ends.
            Call(this, () => { if (MarkerEvent != null) MarkerEvent(this, nextMarker++, ContextString); });
        }

        /// <summary>Runs a call on Visio's own thread, waiting for it there when it comes from another thread.</summary>
        internal static T Call<T>(Application app, Func<T> call)
        {
            if (app == null || !app.visioThread.InvokeRequired) return call();
            T result = default(T);
            Exception error = null;
            app.visioThread.Invoke(new MethodInvoker(delegate { try { result = call(); } catch (Exception e) { error = e; } }));
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        internal static void Call(Application app, Action call) { Call(app, () => { call(); return 0; }); }

        internal int NewDocumentId() { return nextDocumentId++; }
        internal string NewDrawingName() { return "Drawing" + (nextDrawing++).ToString(CultureInfo.InvariantCulture); }
        internal void RaiseCreated(Document d, bool opened)
        {
            if (opened) { if (DocumentOpened != null) DocumentOpened(d); }
            else if (DocumentCreated != null) DocumentCreated(d);
        }
        internal void RaiseBeforeClose(Document d) { if (BeforeDocumentClose != null) BeforeDocumentClose(d); }
        internal void RaiseShapeAdded(Shape s) { if (ShapeAdded != null) ShapeAdded(s); }
        internal void RaiseSelectionChanged(Window w) { if (SelectionChanged != null) SelectionChanged(w); }
        internal void RaiseNoEventsPending() { if (NoEventsPending != null) NoEventsPending(this); }
    }

    public class Documents : IEnumerable
    {
        private readonly Application app;
        private readonly List<Document> items = new List<Document>();

        internal Documents(Application app) { this.app = app; }

        public int Count { get { return Application.Call(app, () => items.Count); } }

        public Document this[object NameOrIndex]
        {
            get
            {
                if (!(NameOrIndex is string))
                    return Application.Call(app, () => items[Convert.ToInt32(NameOrIndex, CultureInfo.InvariantCulture) - 1]);
                Document found = Application.Call(app, () => items.Find(d => string.Compare(d.Name, (string)NameOrIndex, StringComparison.OrdinalIgnoreCase) == 0));
                if (found == null) throw new COMException("Invalid document identifier.");
                return found;
            }
        }

        public Document get_ItemFromID(int nID)
        {
            Document found = Application.Call(app, () => items.Find(d => d.ID == nID));
            if (found == null) throw new COMException("Invalid document identifier.");
            return found;
        }

        public IEnumerator GetEnumerator() { return Application.Call(app, () => new List<Document>(items)).GetEnumerator(); }

        public Document Add(string FileName) { return Application.Call(app, () => Create(FileName)); }

        /// <summary>
        /// MeasurementSystem, Flags and LangID are ignored here; Visio uses them for the new
        /// document's units, open options and language.
        /// </summary>
        public Document AddEx(string FileName, VisMeasurementSystem MeasurementSystem, int Flags, int LangID) { return Application.Call(app, () => Create(FileName)); }

        /// <summary>
        /// Flags are ignored, so a file asked for read-only, hidden or as a copy opens here as a
        /// plain document, unlike in Visio.
        /// </summary>
        public Document OpenEx(string FileName, short Flags) { return Application.Call(app, () => Open(FileName)); }

        private Document Open(string FileName)
        {
            if (!File.Exists(FileName)) throw new COMException("File not found.");
            string ext = Path.GetExtension(FileName).ToLowerInvariant();
            VisDocumentTypes type = ext == ".vss" || ext == ".vsx" ? VisDocumentTypes.visTypeStencil : VisDocumentTypes.visTypeDrawing;
            Document doc = new Document(app, type, Path.GetFileName(FileName), Path.GetFullPath(FileName));
            doc.Load(FileName);
            return Register(doc, true);
        }

        private Document Create(string template)
        {
            Document doc = new Document(app, VisDocumentTypes.visTypeDrawing, app.NewDrawingName(), null);
            if (!string.IsNullOrEmpty(template))
            {
                if (!File.Exists(template)) throw new COMException("File not found.");
                doc.Load(template);
            }
            return Register(doc, false);
        }

        private Document Register(Document doc, bool opened)
        {
            items.Add(doc);
            if (doc.Type == VisDocumentTypes.visTypeDrawing)
            {
                if (doc.Pages.Items.Count == 0) doc.Pages.Add();
                Window window = new Window(app, doc, (short)VisWindowTypes.visDrawing, doc.Name, null);
                window.Page = doc.Pages[1];
                app.Windows.Items.Add(window);
                app.ActiveWindow = window;
            }
            app.RaiseCreated(doc, opened);
            return doc;
        }

        internal void Remove(Document doc)
        {
            items.Remove(doc);
            foreach (Window w in new List<Window>(app.Windows.Items))
                if (w.Document == doc) w.Close();
        }
    }

    public class Document
    {
        private UIObject customMenus, customToolbars;

        internal Document(Application app, VisDocumentTypes type, string name, string fullName)
        {
            Application = app;
            Type = type;
            Name = name;
            FullName = fullName ?? name;
            ID = app.NewDocumentId();
            DocumentSheet = new Shape(this, null, 0);
            Pages = new Pages(this);
            Masters = new Masters();
            DataRecordsets = new DataRecordsets(this);
            Saved = true;
        }

        public event EDocument_BeforeDocumentCloseEventHandler BeforeDocumentClose;
        public event EDocument_QueryCancelSelectionDeleteEventHandler QueryCancelSelectionDelete;
        public event EDocument_QueryCancelPageDeleteEventHandler QueryCancelPageDelete;
        public event EDocument_QueryCancelDocumentCloseEventHandler QueryCancelDocumentClose;
        public event EDocument_BeforeDocumentSaveOrSaveAsEventHandler BeforeDocumentSaveOrSaveAs;
        public event EDocument_BeforeDataRecordsetDeleteEventHandler BeforeDataRecordsetDelete;

        public Application Application { get; private set; }
        public int ID { get; private set; }
        public string Name { get; private set; }
        public string FullName { get; private set; }
        public VisDocumentTypes Type { get; private set; }
        public bool Saved { get; set; }
        public Shape DocumentSheet { get; private set; }
        public Pages Pages { get; private set; }
        public Masters Masters { get; private set; }
        public DataRecordsets DataRecordsets { get; private set; }
        public UIObject CustomMenus { get { return customMenus; } }
        public UIObject CustomToolbars { get { return customToolbars; } }

        public void SetCustomMenus(UIObject MenusObject) { customMenus = MenusObject; }
        public void SetCustomToolbars(UIObject ToolbarsObject) { customToolbars = ToolbarsObject; }

        public void Save() { Application.Call(Application, Write); }

        private void Write()
        {
            if (BeforeDocumentSaveOrSaveAs != null) BeforeDocumentSaveOrSaveAs(this);
            using (XmlWriter w = XmlWriter.Create(FullName, new XmlWriterSettings { Indent = true }))
            {
                w.WriteStartElement("VisioDocument");
                DocumentSheet.WriteSheet(w);
                foreach (Master m in Masters)
                {
                    w.WriteStartElement("Master");
                    w.WriteAttributeString("Name", m.NameU);
                    m.Sheet.WriteSheet(w);
                    w.WriteEndElement();
                }
                foreach (Page page in Pages.Items)
                {
                    w.WriteStartElement("Page");
                    w.WriteAttributeString("Name", page.NameU);
                    page.PageSheet.WriteSheet(w);
                    foreach (Shape shape in page.Shapes.Items) shape.Write(w);
                    w.WriteEndElement();
                }
                foreach (DataRecordset r in DataRecordsets)
                {
                    w.WriteStartElement("DataRecordset");
                    w.WriteAttributeString("Name", r.Name);
                    w.WriteString(r.DataAsXML);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            Saved = true;
            // NoEventsPending fires here only at the end of a save; Visio fires it each time its
            // event queue empties.
            Application.RaiseNoEventsPending();
        }

        public void SaveAs(string FileName)
        {
            FullName = Path.GetFullPath(FileName);
            Name = Path.GetFileName(FileName);
            Save();
        }

        public void Close() { Application.Call(Application, CloseNow); }

        private void CloseNow()
        {
            if (QueryCancelDocumentClose != null)
                foreach (EDocument_QueryCancelDocumentCloseEventHandler h in QueryCancelDocumentClose.GetInvocationList())
                    if (h(this)) return;
            if (BeforeDocumentClose != null) BeforeDocumentClose(this);
            Application.RaiseBeforeClose(this);
            Application.Documents.Remove(this);
        }

        internal void Load(string file)
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(file);
            DocumentSheet.ReadSheet(xml.DocumentElement);
            foreach (XmlElement m in xml.DocumentElement.SelectNodes("Master"))
                MasterNamed(m.GetAttribute("Name")).Sheet.ReadSheet(m);
            foreach (XmlElement p in xml.DocumentElement.SelectNodes("Page"))
            {
                Page page = new Page(this, p.GetAttribute("Name"));
                page.PageSheet.ReadSheet(p);
                foreach (XmlElement shape in p.SelectNodes("Shape")) page.Read(shape);
                Pages.Items.Add(page);
            }
            foreach (XmlElement r in xml.DocumentElement.SelectNodes("DataRecordset"))
                DataRecordsets.AddFromXML(r.InnerText, 0, r.GetAttribute("Name"));
        }

        /// <summary>The master of this name in the document's stencil, added there when it is not yet.</summary>
        internal Master MasterNamed(string name)
        {
            if (name.Length == 0) return null;
            Master master = Masters.Items.Find(m => m.NameU == name);
            if (master == null) Masters.Items.Add(master = new Master(name));
            return master;
        }

        internal bool QueryCancel(Selection selection, Page page)
        {
            if (selection != null && QueryCancelSelectionDelete != null)
                foreach (EDocument_QueryCancelSelectionDeleteEventHandler h in QueryCancelSelectionDelete.GetInvocationList())
                    if (h(selection)) return true;
            if (page != null && QueryCancelPageDelete != null)
                foreach (EDocument_QueryCancelPageDeleteEventHandler h in QueryCancelPageDelete.GetInvocationList())
                    if (h(page)) return true;
            return false;
        }

        internal void RaiseRecordsetDelete(DataRecordset r) { if (BeforeDataRecordsetDelete != null) BeforeDataRecordsetDelete(r); }
    }

    public class Masters : IEnumerable
    {
        internal readonly List<Master> Items = new List<Master>();

        public int Count { get { return Items.Count; } }
        public Master this[object NameOrIndex]
        {
            get { return NameOrIndex is string ? get_ItemU((string)NameOrIndex) : Items[Convert.ToInt32(NameOrIndex, CultureInfo.InvariantCulture) - 1]; }
        }
        public Master get_ItemU(object NameUIndex)
        {
            Master found = Items.Find(m => string.Compare(m.NameU, Convert.ToString(NameUIndex, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase) == 0);
            if (found == null) throw new COMException("Object name not found.");
            return found;
        }
        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public class Master
    {
        internal readonly Shape Sheet;

        internal Master(string name)
        {
            Name = NameU = name;
            Sheet = new Shape(null, null, 0);
        }

        public string Name { get; set; }
        public string NameU { get; set; }
    }

    public class Pages : IEnumerable
    {
        private readonly Document doc;
        internal readonly List<Page> Items = new List<Page>();

        internal Pages(Document doc) { this.doc = doc; }

        public int Count { get { return Application.Call(doc.Application, () => Items.Count); } }
        public Page this[object Index] { get { return Application.Call(doc.Application, () => Items[Convert.ToInt32(Index, CultureInfo.InvariantCulture) - 1]); } }
        public IEnumerator GetEnumerator() { return Application.Call(doc.Application, () => new List<Page>(Items)).GetEnumerator(); }

        public Page Add() { return Application.Call(doc.Application, AddPage); }

        private Page AddPage()
        {
            Page page = new Page(doc, "Page-" + (Items.Count + 1).ToString(CultureInfo.InvariantCulture));
            Items.Add(page);
            return page;
        }
    }

    public class Page
    {
        private int nextShapeId = 1;

        internal Page(Document doc, string name)
        {
            Document = doc;
            Name = NameU = name;
            PageSheet = new Shape(doc, this, 0);
            Shapes = new Shapes(doc.Application);
        }

        public Document Document { get; private set; }
        public Application Application { get { return Document.Application; } }
        public string Name { get; set; }
        public string NameU { get; set; }
        public Shape PageSheet { get; private set; }
        public Shapes Shapes { get; private set; }

        public Shape Drop(object ObjectToDrop, double xPos, double yPos)
        {
            return Application.Call(Application, () =>
            {
                Shape shape = Place(ObjectToDrop, xPos, yPos);
                Document.Application.RaiseShapeAdded(shape);
                return shape;
            });
        }

        /// <summary>
        /// Drops the master and writes each column of the data row into the Shape Data row whose
        /// Label is the column name; a column with no such row gets a new row named _VisDM_ and the
        /// label (spaces to '_', other non-alphanumerics dropped).
        /// </summary>
        public Shape DropLinked(object ObjectToDrop, double x, double y, int DataRecordsetID, int DataRowID, bool ApplyDataGraphicAfterLink)
        {
            // ApplyDataGraphicAfterLink is ignored and DataGraphic stays unset, while Visio
            // applies the recordset's data graphic when the flag is true.
            return Application.Call(Application, () => Link(ObjectToDrop, x, y, DataRecordsetID, DataRowID));
        }

        private Shape Link(object ObjectToDrop, double x, double y, int DataRecordsetID, int DataRowID)
        {
            Shape shape = Place(ObjectToDrop, x, y);
            DataRecordset recordset = null;
            foreach (DataRecordset r in Document.DataRecordsets)
                if (r.ID == DataRecordsetID) recordset = r;
            if (recordset == null) throw new COMException("Invalid data recordset.");
            Dictionary<string, string> row = recordset.Row(DataRowID);
            foreach (string column in recordset.Columns)
            {
                string rowName = shape.PropRowLabelled(column);
                if (rowName == null)
                {
                    rowName = "_VisDM_" + Regex.Replace(column.Replace(' ', '_'), @"[^A-Za-z0-9_]", string.Empty);
                    shape.AddNamedRow((short)VisSectionIndices.visSectionProp, rowName, 0);
                    shape.get_CellsU("Prop." + rowName + ".Label").FormulaU = "\"" + column + "\"";
                }
                string value;
                row.TryGetValue(column, out value);
                shape.get_CellsU("Prop." + rowName).FormulaU = "\"" + (value ?? string.Empty).Replace("\"", "\"\"") + "\"";
            }
            Document.Application.RaiseShapeAdded(shape);
            return shape;
        }

        public short DropMany(ref Array ObjectsToInstance, ref Array xyArray, out Array IDArray)
        {
            Array objects = ObjectsToInstance, xy = xyArray;
            short[] ids = new short[objects.Length];
            Application.Call(Application, () =>
            {
                for (int i = 0; i < ids.Length; i++)
                    ids[i] = (short)Drop(objects.GetValue(i), Convert.ToDouble(xy.GetValue(2 * i), CultureInfo.InvariantCulture),
                        Convert.ToDouble(xy.GetValue(2 * i + 1), CultureInfo.InvariantCulture)).ID;
            });
            IDArray = ids;
            return (short)ids.Length;
        }

        public Shape DrawRectangle(double x1, double y1, double x2, double y2)
        {
            return Application.Call(Application, () =>
            {
                Shape shape = Place(null, (x1 + x2) / 2, (y1 + y2) / 2);
                shape.get_CellsU("Width").FormulaU = Num(Math.Abs(x2 - x1));
                shape.get_CellsU("Height").FormulaU = Num(Math.Abs(y2 - y1));
                Document.Application.RaiseShapeAdded(shape);
                return shape;
            });
        }

        /// <summary>
        /// fRenumberPages is ignored; when it is nonzero, Visio renames the remaining pages that
        /// still carry default names.
        /// </summary>
        public void Delete(short fRenumberPages)
        {
            Application.Call(Application, () => { if (!Document.QueryCancel(null, this)) Document.Pages.Items.Remove(this); });
        }

        private Shape Place(object objectToDrop, double x, double y)
        {
            Master master = objectToDrop as Master;
            if (objectToDrop != null && master == null) throw new COMException("Invalid object to drop.");
            Shape shape = new Shape(Document, this, nextShapeId++);
            if (master != null) shape.CopyFrom(master);
            shape.get_CellsU("PinX").FormulaU = Num(x);
            shape.get_CellsU("PinY").FormulaU = Num(y);
            Shapes.Items.Add(shape);
            return shape;
        }

        /// <summary>Adds a shape as Shape.Write wrote it.</summary>
        internal void Read(XmlElement e)
        {
            Shape shape = new Shape(Document, this, int.Parse(e.GetAttribute("ID"), CultureInfo.InvariantCulture));
            shape.NameU = e.GetAttribute("NameU");
            shape.Master = Document.MasterNamed(e.GetAttribute("Master"));
            shape.DataGraphic = Document.MasterNamed(e.GetAttribute("DataGraphic"));
            shape.Text = e.GetAttribute("Text");
            shape.ReadSheet(e);
            Shapes.Items.Add(shape);
            nextShapeId = Math.Max(nextShapeId, shape.ID + 1);
        }

        internal static string Num(double value) { return value.ToString(CultureInfo.InvariantCulture); }
    }

    public class Shapes : IEnumerable
    {
        private readonly Application app;
        internal readonly List<Shape> Items = new List<Shape>();

        internal Shapes(Application app) { this.app = app; }

        public int Count { get { return Application.Call(app, () => Items.Count); } }
        public IEnumerator GetEnumerator() { return Application.Call(app, () => new List<Shape>(Items)).GetEnumerator(); }

        public Shape get_ItemU(object NameUIndex)
        {
            Shape found = Application.Call(app, () => Items.Find(s => s.NameU == Convert.ToString(NameUIndex, CultureInfo.InvariantCulture)));
            if (found == null) throw new COMException("Object name not found.");
            return found;
        }

        public Shape get_ItemFromID16(short nID)
        {
            Shape found = Application.Call(app, () => Items.Find(s => s.ID == nID));
            if (found == null) throw new COMException("Invalid sheet identifier.");
            return found;
        }
    }

    /// <summary>A shape, or the sheet of a page, a document or a master, with its ShapeSheet cells.</summary>
    public class Shape
    {
        internal static readonly Dictionary<string, short[]> CellAddress = new Dictionary<string, short[]>
        {
            { "PinX", new short[] { 1, 1, 0 } }, { "PinY", new short[] { 1, 1, 1 } }, { "Width", new short[] { 1, 1, 2 } },
            { "Height", new short[] { 1, 1, 3 } }, { "BeginX", new short[] { 1, 4, 0 } }, { "BeginY", new short[] { 1, 4, 1 } },
            { "EndX", new short[] { 1, 4, 2 } }, { "EndY", new short[] { 1, 4, 3 } },
        };
        internal readonly List<SheetRow> Rows = new List<SheetRow>();
        private readonly Dictionary<string, Cell> cells = new Dictionary<string, Cell>();
        private readonly List<short> sections = new List<short>();

        internal Shape(Document doc, Page page, int id)
        {
            Document = doc;
            ContainingPage = page;
            ID = id;
            Characters = new Characters();
            Text = string.Empty;
        }

        public int ID { get; private set; }
        public string NameU { get; set; }
        public Document Document { get; private set; }
        public Page ContainingPage { get; private set; }
        public Master Master { get; internal set; }
        public Master DataGraphic { get; set; }
        public string Text { get; set; }
        public string LineStyle { get; set; }
        public Characters Characters { get; private set; }

        public CellIndexer Cells { get { return new CellIndexer(this); } }
        public CellIndexer CellsU { get { return new CellIndexer(this); } }
        public SrcIndexer CellsSRC { get { return new SrcIndexer(this); } }

        internal Application App { get { return Document == null ? null : Document.Application; } }

        public Cell get_CellsU(string localeIndependentCellName) { return Application.Call(App, () => Find(localeIndependentCellName, true)); }
        /// <summary>
        /// fExistsLocally is ignored. Find creates any cell name outside User and Prop on demand,
        /// so such names always count as existing here, while Visio returns 0 for a cell the shape
        /// lacks.
        /// </summary>
        public short get_CellExistsU(string localeIndependentCellName, short fExistsLocally) { return (short)(Application.Call(App, () => Find(localeIndependentCellName, false)) != null ? -1 : 0); }
        public short get_CellExists(string localeSpecificCellName, short fExistsLocally) { return get_CellExistsU(localeSpecificCellName, fExistsLocally); }

        public short get_SectionExists(short Section, short fExistsLocally)
        {
            return Application.Call(App, () => (short)(sections.Contains(Section) || Rows.Exists(r => r.Section == Section) ? -1 : 0));
        }

        public short AddSection(short Section)
        {
            Application.Call(App, () => { if (!sections.Contains(Section)) sections.Add(Section); });
            return Section;
        }

        public short AddNamedRow(short Section, string RowName, short RowTag)
        {
            return Application.Call(App, () =>
            {
                if (Rows.Exists(r => r.Section == Section && r.Name == RowName)) throw new COMException("Row name already exists.");
                AddSection(Section);
                Rows.Add(new SheetRow(Section, RowName));
                return (short)(Rows.FindAll(r => r.Section == Section).Count - 1);
            });
        }

        /// <summary>
        /// Row and RowTag are ignored: the new row is always appended to the section, whereas Visio
        /// inserts it at the given row index and appends only for visRowLast.
        /// </summary>
        public short AddRow(short Section, short Row, short RowTag)
        {
            return Application.Call(App, () =>
            {
                AddSection(Section);
                Rows.Add(new SheetRow(Section, null));
                return (short)(Rows.FindAll(r => r.Section == Section).Count - 1);
            });
        }

        public void DeleteRow(short Section, short Row)
        {
            Application.Call(App, () => Rows.Remove(Rows.FindAll(r => r.Section == Section)[Row]));
        }

        /// <summary>Deletes the shape, unless a QueryCancelSelectionDelete handler cancels it.</summary>
        public void Delete()
        {
            new Selection(new List<Shape> { this }).Delete();
        }

        internal Cell Find(string name, bool required)
        {
            Match m = Regex.Match(name, @"^(User|Prop)\.([^.]+)(?:\.(\w+))?$");
            if (m.Success)
            {
                short section = (short)(m.Groups[1].Value == "User" ? VisSectionIndices.visSectionUser : VisSectionIndices.visSectionProp);
                SheetRow row = Rows.Find(r => r.Section == section && r.Name == m.Groups[2].Value);
                if (row == null)
                {
                    if (required) throw new COMException("Unexpected end of file.");
                    return null;
                }
                return row.Cell(this, m.Groups[3].Success ? m.Groups[3].Value : "Value");
            }
            short[] address;
            if (CellAddress.TryGetValue(name, out address)) return CellsSRC[address[0], address[1], address[2]];
            Cell cell;
            // An unknown name yields a new empty cell here instead of the error Visio raises for a
            // name that is no cell.
            if (!cells.TryGetValue(name, out cell)) cells[name] = cell = new Cell(this, null, name);
            return cell;
        }

        internal Cell Src(short section, short row, short column)
        {
            if (section == (short)VisSectionIndices.visSectionObject)
                return Find(string.Format(CultureInfo.InvariantCulture, "SRC.{0}.{1}", row, column), true);
            return Rows.FindAll(r => r.Section == section)[row].Cell(this, column.ToString(CultureInfo.InvariantCulture));
        }

        internal void CopyFrom(Master master)
        {
            Master = master;
            NameU = master.NameU + "." + ID.ToString(CultureInfo.InvariantCulture);
            // Only the master's rows are copied; its cells outside rows, such as Width and Height,
            // are not, while a Visio instance inherits every cell of its master.
            foreach (SheetRow row in master.Sheet.Rows)
            {
                SheetRow copy = new SheetRow(row.Section, row.Name);
                foreach (KeyValuePair<string, Cell> c in row.Cells) copy.Cell(this, c.Key).FormulaU = c.Value.FormulaU;
                Rows.Add(copy);
            }
        }

        internal string PropRowLabelled(string label)
        {
            foreach (SheetRow row in Rows)
            {
                Cell cell;
                if (row.Section == (short)VisSectionIndices.visSectionProp && row.Cells.TryGetValue("Label", out cell) && cell.get_ResultStrU(0) == label)
                    return row.Name;
            }
            return null;
        }

        /// <summary>Writes the shape: its master, data graphic, text and cells.</summary>
        internal void Write(XmlWriter w)
        {
            w.WriteStartElement("Shape");
            w.WriteAttributeString("ID", ID.ToString(CultureInfo.InvariantCulture));
            w.WriteAttributeString("NameU", NameU);
            w.WriteAttributeString("Master", Master == null ? string.Empty : Master.NameU);
            w.WriteAttributeString("DataGraphic", DataGraphic == null ? string.Empty : DataGraphic.NameU);
            w.WriteAttributeString("Text", Text);
            WriteSheet(w);
            w.WriteEndElement();
        }

        /// <summary>Writes the rows with their cells, then the cells outside rows.</summary>
        internal void WriteSheet(XmlWriter w)
        {
            foreach (SheetRow row in Rows)
            {
                w.WriteStartElement("Row");
                w.WriteAttributeString("Section", row.Section.ToString(CultureInfo.InvariantCulture));
                w.WriteAttributeString("Name", row.Name);
                WriteCells(w, row.Cells);
                w.WriteEndElement();
            }
            WriteCells(w, cells);
        }

        private static void WriteCells(XmlWriter w, Dictionary<string, Cell> cells)
        {
            foreach (KeyValuePair<string, Cell> c in cells)
            {
                w.WriteStartElement("Cell");
                w.WriteAttributeString("Name", c.Key);
                w.WriteAttributeString("Formula", c.Value.FormulaU);
                w.WriteEndElement();
            }
        }

        internal void ReadSheet(XmlElement parent)
        {
            foreach (XmlElement r in parent.SelectNodes("Row"))
            {
                SheetRow row = new SheetRow(short.Parse(r.GetAttribute("Section"), CultureInfo.InvariantCulture), r.GetAttribute("Name"));
                foreach (XmlElement c in r.SelectNodes("Cell")) row.Cell(this, c.GetAttribute("Name")).FormulaU = c.GetAttribute("Formula");
                Rows.Add(row);
            }
            foreach (XmlElement c in parent.SelectNodes("Cell")) Find(c.GetAttribute("Name"), true).FormulaU = c.GetAttribute("Formula");
        }
    }

    internal class SheetRow
    {
        public readonly short Section;
        public string Name;
        public readonly Dictionary<string, Cell> Cells = new Dictionary<string, Cell>();

        public SheetRow(short section, string name) { Section = section; Name = name; }

        public Cell Cell(Shape owner, string cellName)
        {
            Cell cell;
            if (!Cells.TryGetValue(cellName, out cell)) Cells[cellName] = cell = new Cell(owner, this, cellName);
            return cell;
        }
    }

    public class CellIndexer
    {
        private readonly Shape shape;
        internal CellIndexer(Shape shape) { this.shape = shape; }
        public Cell this[string name] { get { return Application.Call(shape.App, () => shape.Find(name, true)); } }
    }

    public class SrcIndexer
    {
        private readonly Shape shape;
        internal SrcIndexer(Shape shape) { this.shape = shape; }
        public Cell this[int Section, int Row, int Column] { get { return Application.Call(shape.App, () => shape.Src((short)Section, (short)Row, (short)Column)); } }
    }

    public class Cell
    {
        private readonly SheetRow row;
        private readonly string key;
        private string formula = string.Empty;

        internal Cell(Shape shape, SheetRow row, string key) { Shape = shape; this.row = row; this.key = key; }

        internal string LocalName
        {
            get
            {
                if (row == null)
                {
                    foreach (KeyValuePair<string, short[]> p in Shape.CellAddress)
                        if (key == string.Format(CultureInfo.InvariantCulture, "SRC.{0}.{1}", p.Value[1], p.Value[2])) return p.Key;
                    return key;
                }
                if (row.Section == (short)VisSectionIndices.visSectionConnectionPts)
                    return "Connections." + (key == "0" ? "X" : "Y") + (Row + 1).ToString(CultureInfo.InvariantCulture);
                return (row.Section == (short)VisSectionIndices.visSectionUser ? "User." : "Prop.") + row.Name + (key == "Value" ? string.Empty : "." + key);
            }
        }

        public Shape Shape { get; private set; }
        /// <summary>
        /// Any text is stored as given; Visio rejects a formula it cannot parse.
        /// </summary>
        public string FormulaU { get { return formula; } set { Application.Call(Shape.App, () => formula = value ?? string.Empty); } }
        public string Formula { get { return FormulaU; } set { FormulaU = value; } }
        public string FormulaForceU { get { return FormulaU; } set { FormulaU = value; } }

        public string RowNameU
        {
            get { return row == null ? null : row.Name; }
            set { Application.Call(Shape.App, () => row.Name = value); }
        }

        public short Row
        {
            get { return row == null ? (short)0 : Application.Call(Shape.App, () => (short)Shape.Rows.FindAll(r => r.Section == row.Section).IndexOf(row)); }
        }

        /// <summary>No formula engine: the stored formula, without its outer quotes.</summary>
        public string get_ResultStrU(object UnitsNameOrCode)
        {
            return formula.Length >= 2 && formula.StartsWith("\"") && formula.EndsWith("\"")
                ? formula.Substring(1, formula.Length - 2).Replace("\"\"", "\"") : formula;
        }

        /// <summary>Glues this cell to a cell of another shape: the formula then refers to it.</summary>
        public void GlueTo(Cell CellObject)
        {
            // Only this cell is changed, whereas Visio, when it glues a begin or end point, writes
            // both its X and Y cells.
            FormulaU = "PAR(PNT(Sheet." + CellObject.Shape.ID.ToString(CultureInfo.InvariantCulture) + "!" + Application.Call(Shape.App, () => CellObject.LocalName) + "))";
        }
    }

    public class Characters
    {
        private readonly Dictionary<short, short> props = new Dictionary<short, short>();
        public int Begin { get; set; }
        public int End { get; set; }
        public void set_CharProps(short CellIndex, short NewValue) { props[CellIndex] = NewValue; }
    }

    public class Selection : IEnumerable
    {
        private readonly List<Shape> shapes;
        internal Selection(List<Shape> shapes) { this.shapes = shapes; }
        public int Count { get { return shapes.Count; } }
        public Shape this[int Index] { get { return shapes[Index - 1]; } }
        public IEnumerator GetEnumerator() { return shapes.GetEnumerator(); }

        /// <summary>Deletes the selected shapes, unless a QueryCancelSelectionDelete handler cancels it.</summary>
        public void Delete()
        {
            if (shapes.Count == 0) return;
            Application.Call(shapes[0].App, () =>
            {
                if (!shapes[0].Document.QueryCancel(this, null))
                    foreach (Shape s in shapes) s.ContainingPage.Shapes.Items.Remove(s);
            });
        }
    }

    public class Windows : IEnumerable
    {
        private readonly Application app;
        private readonly Window parent;
        internal readonly List<Window> Items = new List<Window>();

        internal Windows(Application app, Window parent) { this.app = app; this.parent = parent; }

        public int Count { get { return Application.Call(app, () => Items.Count); } }
        public IEnumerator GetEnumerator() { return Application.Call(app, () => new List<Window>(Items)).GetEnumerator(); }

        public Window get_ItemFromID(int nID)
        {
            Window found = Application.Call(app, () =>
            {
                Window window = Items.Find(w => w.ID == nID);
                if (window == null && parent != null && nID == (int)VisWinTypes.visWinIDExternalData)
                {
                    window = new Window(app, parent.Document, (short)VisWindowTypes.visAnchorBarAddon, "External Data", parent);
                    window.ID = nID;
                    Items.Add(window);
                }
                return window;
            });
            if (found == null) throw new COMException("Invalid window identifier.");
            return found;
        }

        /// <summary>Adds an anchored add-on window to a drawing window.</summary>
        public Window Add(object bstrCaption, object nFlags, object nType, object nLeft, object nTop, object nWidth, object nHeight,
            object bstrMergeID, object bstrMergeClass, object nMergePosition)
        {
            Window window = new Window(app, parent == null ? null : parent.Document, Convert.ToInt16(nType, CultureInfo.InvariantCulture),
                Convert.ToString(bstrCaption, CultureInfo.InvariantCulture), parent);
            Application.Call(app, () => Items.Add(window));
            return window;
        }
    }

    public class Window
    {
        private static int nextId = 1;
        private readonly Application app;
        private readonly List<Shape> selected = new List<Shape>();
        private Panel panel;
        private bool visible = true;

        internal Window(Application app, Document doc, short type, string caption, Window parent)
        {
            this.app = app;
            Document = doc;
            Type = type;
            Caption = caption;
            ParentWindow = parent;
            ID = nextId++;
            Windows = new Windows(app, this);
        }

        public event EWindow_BeforeWindowClosedEventHandler BeforeWindowClosed;

        public int ID { get; internal set; }
        public short Type { get; private set; }
        public Document Document { get; private set; }
        public Page Page { get; set; }
        public Window ParentWindow { get; private set; }
        public Windows Windows { get; private set; }
        public string Caption { get; set; }
        public Selection Selection { get { return Application.Call(app, () => new Selection(new List<Shape>(selected))); } }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (panel != null) Application.Call(app, () => panel.Visible = value);
            }
        }

        /// <summary>Handle of the panel that holds this window's contents; the host shows it.</summary>
        public int WindowHandle32
        {
            get
            {
                return Application.Call(app, () =>
                {
                    if (panel == null) panel = new Panel { Visible = visible, Dock = DockStyle.Fill };
                    return panel.Handle.ToInt32();
                });
            }
        }

        public void Activate()
        {
            if (ParentWindow == null) app.ActiveWindow = this;
        }

        public void Select(Shape SheetObject, short SelectAction)
        {
            Application.Call(app, () =>
            {
                // Every action but visDeselectAll adds the shape, so visDeselect does not remove
                // it here as it does in Visio.
                if (SelectAction == (short)VisSelectArgs.visDeselectAll) selected.Clear();
                else if (!selected.Contains(SheetObject)) selected.Add(SheetObject);
                app.RaiseSelectionChanged(this);
            });
        }

        public void DeselectAll()
        {
            Application.Call(app, () => { selected.Clear(); app.RaiseSelectionChanged(this); });
        }

        public void Close() { Application.Call(app, CloseNow); }

        private void CloseNow()
        {
            foreach (Window child in new List<Window>(Windows.Items)) child.CloseNow();
            if (BeforeWindowClosed != null) BeforeWindowClosed(this);
            (ParentWindow == null ? app.Windows : ParentWindow.Windows).Items.Remove(this);
            if (app.ActiveWindow == this)
                app.ActiveWindow = app.Windows.Items.Count > 0 ? app.Windows.Items[app.Windows.Items.Count - 1] : null;
        }
    }

    public class DataRecordsets : IEnumerable
    {
        private readonly Document doc;
        private readonly List<DataRecordset> items = new List<DataRecordset>();
        private int nextId = 1;

        internal DataRecordsets(Document doc) { this.doc = doc; }

        public int Count { get { return Application.Call(doc.Application, () => items.Count); } }
        public IEnumerator GetEnumerator() { return Application.Call(doc.Application, () => new List<DataRecordset>(items)).GetEnumerator(); }

        /// <summary>Adds a recordset from ADO XML persist format (s:AttributeType/rs:name columns, z:row rows).</summary>
        public DataRecordset AddFromXML(string XMLString, int AddOptions, object Name)
        {
            return Application.Call(doc.Application, () =>
            {
                DataRecordset r = new DataRecordset(doc, nextId++, Convert.ToString(Name, CultureInfo.InvariantCulture));
                r.RefreshUsingXML(XMLString);
                items.Add(r);
                return r;
            });
        }

        /// <summary>Adds a recordset from an OLE DB connection string and query.</summary>
        public DataRecordset Add(object ConnectionIDOrString, string CommandString, int AddOptions, object Name)
        {
            // ConnectionIDOrString is always read as an OLE DB connection string and AddOptions is
            // ignored; Visio also accepts the ID of an existing data connection.
            System.Data.DataTable table = new System.Data.DataTable();
            table.Locale = CultureInfo.InvariantCulture;
            using (System.Data.OleDb.OleDbDataAdapter adapter = new System.Data.OleDb.OleDbDataAdapter(CommandString, Convert.ToString(ConnectionIDOrString, CultureInfo.InvariantCulture)))
                adapter.Fill(table);
            DataRecordset r = new DataRecordset(doc, Application.Call(doc.Application, () => nextId++), Convert.ToString(Name, CultureInfo.InvariantCulture));
            foreach (System.Data.DataColumn c in table.Columns) r.Columns.Add(c.ColumnName);
            foreach (System.Data.DataRow dr in table.Rows)
            {
                Dictionary<string, string> row = new Dictionary<string, string>();
                foreach (System.Data.DataColumn c in table.Columns) row[c.ColumnName] = Convert.ToString(dr[c], CultureInfo.InvariantCulture);
                r.Data.Add(row);
            }
            Application.Call(doc.Application, () => items.Add(r));
            return r;
        }

        internal void Remove(DataRecordset r) { items.Remove(r); }
    }

    public class DataRecordset
    {
        private readonly Document doc;
        internal readonly List<string> Columns = new List<string>();
        internal readonly List<Dictionary<string, string>> Data = new List<Dictionary<string, string>>();

        internal DataRecordset(Document doc, int id, string name) { this.doc = doc; ID = id; Name = name; }

        public int ID { get; private set; }
        public string Name { get; set; }
        public string DataAsXML { get; private set; }

        public void RefreshUsingXML(string NewDataAsXML) { Application.Call(doc.Application, () => Refresh(NewDataAsXML)); }

        private void Refresh(string NewDataAsXML)
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(NewDataAsXML);
            XmlNamespaceManager ns = new XmlNamespaceManager(xml.NameTable);
            ns.AddNamespace("s", "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882");
            ns.AddNamespace("rs", "urn:schemas-microsoft-com:rowset");
            ns.AddNamespace("z", "#RowsetSchema");
            Dictionary<string, string> names = new Dictionary<string, string>();
            Columns.Clear();
            Data.Clear();
            foreach (XmlElement a in xml.SelectNodes("//s:Schema/s:ElementType/s:AttributeType", ns))
            {
                string label = a.GetAttribute("name", "urn:schemas-microsoft-com:rowset");
                if (label.Length == 0) label = a.GetAttribute("name");
                names[a.GetAttribute("name")] = label;
                Columns.Add(label);
            }
            foreach (XmlElement z in xml.SelectNodes("//rs:data/z:row", ns))
            {
                Dictionary<string, string> row = new Dictionary<string, string>();
                foreach (XmlAttribute attribute in z.Attributes)
                    if (names.ContainsKey(attribute.Name)) row[names[attribute.Name]] = attribute.Value;
                Data.Add(row);
            }
            DataAsXML = NewDataAsXML;
        }

        /// <summary>Row IDs run from 1 in the order of the data; the criteria are not evaluated.</summary>
        public Array GetDataRowIDs(string CriteriaString)
        {
            int[] ids = new int[Application.Call(doc.Application, () => Data.Count)];
            for (int i = 0; i < ids.Length; i++) ids[i] = i + 1;
            return ids;
        }

        public void Delete()
        {
            Application.Call(doc.Application, () => { doc.RaiseRecordsetDelete(this); doc.DataRecordsets.Remove(this); });
        }

        internal Dictionary<string, string> Row(int id)
        {
            if (id < 1 || id > Data.Count) throw new COMException("Invalid data row.");
            return Data[id - 1];
        }
    }

    /// <summary>A set of menus and toolbars; the built-in one has a drawing-window set with one entry.</summary>
    public class UIObject
    {
        internal readonly MenuSets menuSets = new MenuSets();
        internal readonly ToolbarSets toolbarSets = new ToolbarSets();

        internal static UIObject BuiltIn(bool toolbars)
        {
            UIObject ui = new UIObject();
            if (toolbars) ui.toolbarSets.Set(2).Toolbars.AddAt(0).Caption = "Standard";
            else foreach (string caption in new[] { "&File", "&Edit", "&Help" })
                ui.menuSets.Set(2).Menus.AddAt(ui.menuSets.Set(2).Menus.Count).Caption = caption;
            return ui;
        }

        public MenuSets MenuSets { get { return menuSets; } }
        public ToolbarSets ToolbarSets { get { return toolbarSets; } }

        public UIObject Clone
        {
            get
            {
                UIObject copy = new UIObject();
                foreach (MenuSet set in menuSets.Items)
                    foreach (Menu menu in set.Menus.Items)
                    {
                        Menu m = copy.menuSets.Set(set.SetID).Menus.AddAt(copy.menuSets.Set(set.SetID).Menus.Count);
                        m.Caption = menu.Caption;
                        foreach (MenuItem item in menu.MenuItems.Items) item.CopyTo(m.MenuItems.Add());
                    }
                foreach (ToolbarSet set in toolbarSets.Items)
                    foreach (Toolbar bar in set.Toolbars.Items)
                    {
                        Toolbar t = copy.toolbarSets.Set(set.SetID).Toolbars.AddAt(copy.toolbarSets.Set(set.SetID).Toolbars.Count);
                        t.Caption = bar.Caption;
                        foreach (ToolbarItem item in bar.ToolbarItems.Items) item.CopyTo(t.ToolbarItems.Add());
                    }
                return copy;
            }
        }

        /// <summary>
        /// Does nothing here; Visio redraws its menus and toolbars from this object.
        /// </summary>
        public void UpdateUI() { }
    }

    /// <summary>The menu sets or toolbar sets of a UIObject, found by set ID.</summary>
    public class UISets<TSet> where TSet : UISet
    {
        internal readonly List<TSet> Items = new List<TSet>();
        private readonly Func<int, TSet> create;

        internal UISets(Func<int, TSet> create) { this.create = create; }

        internal TSet Set(int id)
        {
            TSet set = Items.Find(s => s.SetID == id);
            if (set == null) Items.Add(set = create(id));
            return set;
        }

        public TSet get_ItemAtID(int lID)
        {
            TSet set = Items.Find(s => s.SetID == lID);
            if (set == null) throw new COMException("Invalid UI set.");
            return set;
        }
    }

    public class UISet
    {
        internal UISet(int id) { SetID = id; }
        public int SetID { get; private set; }
    }

    /// <summary>An ordered collection of menus, toolbars or their items.</summary>
    public class UIList<T> : IEnumerable
    {
        internal readonly List<T> Items = new List<T>();
        private readonly Func<UIList<T>, T> create;

        internal UIList(Func<UIList<T>, T> create) { this.create = create; }

        public int Count { get { return Items.Count; } }
        public T this[int Index] { get { return Items[Index]; } }
        public IEnumerator GetEnumerator() { return new List<T>(Items).GetEnumerator(); }

        internal T Insert(int index)
        {
            T item = create(this);
            Items.Insert(Math.Max(0, Math.Min(index, Items.Count)), item);
            return item;
        }
    }

    /// <summary>What a menu item and a toolbar item have in common.</summary>
    public class UIItem
    {
        internal UIItem() { Enabled = true; }
        public string Caption { get; set; }
        public string AddOnName { get; set; }
        public string AddOnArgs { get; set; }
        public short State { get; set; }
        public bool Enabled { get; set; }
        public bool BeginGroup { get; set; }
        public short FaceID { get; set; }

        internal void CopyPropertiesTo(UIItem to)
        {
            to.Caption = Caption; to.AddOnName = AddOnName; to.AddOnArgs = AddOnArgs; to.State = State;
            to.Enabled = Enabled; to.BeginGroup = BeginGroup; to.FaceID = FaceID;
        }
    }

    public class MenuSets : UISets<MenuSet>
    {
        internal MenuSets() : base(id => new MenuSet(id)) { }
    }

    public class MenuSet : UISet
    {
        internal MenuSet(int id) : base(id) { Menus = new Menus(); }
        public Menus Menus { get; private set; }
    }

    public class Menus : UIList<Menu>
    {
        internal Menus() : base(list => new Menu((Menus)list)) { }
        public Menu AddAt(int lIndex) { return Insert(lIndex); }
    }

    public class Menu
    {
        private readonly Menus owner;
        internal Menu(Menus owner) { this.owner = owner; MenuItems = new MenuItems(); }
        public string Caption { get; set; }
        public MenuItems MenuItems { get; private set; }
        public void Delete() { owner.Items.Remove(this); }
    }

    public class MenuItems : UIList<MenuItem>
    {
        internal MenuItems() : base(list => new MenuItem()) { }
        public MenuItem Add() { return Insert(Count); }
    }

    public class MenuItem : UIItem
    {
        internal MenuItem() { MenuItems = new MenuItems(); }
        public MenuItems MenuItems { get; private set; }

        internal void CopyTo(MenuItem to)
        {
            CopyPropertiesTo(to);
            foreach (MenuItem child in MenuItems.Items) child.CopyTo(to.MenuItems.Add());
        }
    }

    public class ToolbarSets : UISets<ToolbarSet>
    {
        internal ToolbarSets() : base(id => new ToolbarSet(id)) { }
    }

    public class ToolbarSet : UISet
    {
        internal ToolbarSet(int id) : base(id) { Toolbars = new Toolbars(); }
        public Toolbars Toolbars { get; private set; }
    }

    public class Toolbars : UIList<Toolbar>
    {
        internal Toolbars() : base(list => new Toolbar((Toolbars)list)) { }
        public Toolbar AddAt(int lIndex) { return Insert(lIndex); }
    }

    public class Toolbar
    {
        private readonly Toolbars owner;
        internal Toolbar(Toolbars owner) { this.owner = owner; ToolbarItems = new ToolbarItems(); }
        public string Caption { get; set; }
        public ToolbarItems ToolbarItems { get; private set; }
        public void Delete() { owner.Items.Remove(this); }
    }

    public class ToolbarItems : UIList<ToolbarItem>
    {
        internal ToolbarItems() : base(list => new ToolbarItem()) { }
        public ToolbarItem Add() { return Insert(Count); }
    }

    public class ToolbarItem : UIItem
    {
        internal ToolbarItem() { ToolbarItems = new ToolbarItems(); }
        public ToolbarItems ToolbarItems { get; private set; }

        internal void CopyTo(ToolbarItem to)
        {
            CopyPropertiesTo(to);
            foreach (ToolbarItem child in ToolbarItems.Items) child.CopyTo(to.ToolbarItems.Add());
        }
    }
}
