// Stand-in for Visio as the program that loads the add-in: it creates the Visio stand-in's
// Application, loads the add-in through IDTExtensibility2, opens the stencil, creates a drawing from
// the add-in's template and shows the drawing window: the add-in's menu and toolbar (a click queues
// the marker event), the pages and their shapes (a click selects the shape), the page drawn plainly,
// the docked add-on panes, and buttons to drop a Server or Client shape, open a saved drawing, save
// and close.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Extensibility;
using Visio = Microsoft.Office.Interop.Visio;

namespace VisioHost
{
    /// <summary>
    /// Main connects the add-in before any document opens, so its handlers see the stencil and then
    /// the first drawing, which is added only once the form is shown; OnDisconnection runs after
    /// Application.Run returns, when the form has closed. HostForm keeps no copy of Visio's state:
    /// a 400 ms timer rereads menus, toolbars, pages and add-on windows, rebuilds the menu strip,
    /// toolbar and tree only when a text summary of them has changed, and repaints the page on
    /// every tick.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Visio.Application visio = new Visio.Application();
            SoftwareAssessment.Connect addin = new SoftwareAssessment.Connect();
            Array custom = new object[0];
            addin.OnConnection(visio, ext_ConnectMode.ext_cm_Startup, null, ref custom);
            visio.Documents.OpenEx(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Software Assessment.vss"), 4);
            HostForm form = new HostForm(visio);
            form.Shown += delegate { visio.Documents.Add(SoftwareAssessment.UtilityManager.Global.SoftwareAssessmentTemplate); };
            Application.Run(form);
            addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }
    }

    public class HostForm : Form
    {
        private readonly Visio.Application visio;
        private readonly MenuStrip menu = new MenuStrip();
        private readonly ToolStrip toolbar = new ToolStrip();
        private readonly TreeView shapesTree = new TreeView { Dock = DockStyle.Left, Width = 220 };
        private readonly Panel canvas = new Panel { Dock = DockStyle.Fill, BackColor = Color.White };
        private readonly FlowLayoutPanel panes = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 410, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
        private readonly Dictionary<Visio.Window, Control> shownPanes = new Dictionary<Visio.Window, Control>();
        private string uiState, treeState;

        public HostForm(Visio.Application visio)
        {
            this.visio = visio;
            Text = "Visio (stand-in)";
            ClientSize = new Size(1280, 860);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            AddButton(buttons, "Drop Server", delegate { Drop(SoftwareAssessment.UtilityManager.Global.ServerMasterName); });
            AddButton(buttons, "Drop Client", delegate { Drop(SoftwareAssessment.UtilityManager.Global.ClientMasterName); });
            AddButton(buttons, "Open drawing", delegate
            {
                using (OpenFileDialog dialog = new OpenFileDialog { InitialDirectory = Path.GetTempPath(), Filter = "Drawings (*.vsd)|*.vsd" })
                    if (dialog.ShowDialog(this) == DialogResult.OK) visio.Documents.OpenEx(dialog.FileName, 0);
            });
            AddButton(buttons, "Save", delegate
            {
                Visio.Document doc = Drawing();
                if (doc == null) return;
                if (Path.IsPathRooted(doc.FullName)) doc.Save();
                else doc.SaveAs(Path.Combine(Path.GetTempPath(), doc.Name + ".vsd"));
            });
            AddButton(buttons, "Close drawing", delegate { if (Drawing() != null) Drawing().Close(); });
            canvas.Paint += PaintPage;
            shapesTree.AfterSelect += delegate (object sender, TreeViewEventArgs e)
            {
                Visio.Shape shape = e.Node.Tag as Visio.Shape;
                if (visio.ActiveWindow == null) return;
                if (shape != null && shape.ContainingPage != visio.ActiveWindow.Page) visio.ActiveWindow.Page = shape.ContainingPage;
                visio.ActiveWindow.DeselectAll();
                if (shape != null) visio.ActiveWindow.Select(shape, (short)Visio.VisSelectArgs.visSelect);
            };
            Controls.Add(canvas);
            Controls.Add(shapesTree);
            Controls.Add(panes);
            Controls.Add(buttons);
            Controls.Add(toolbar);
            Controls.Add(menu);
            MainMenuStrip = menu;
            Timer timer = new Timer { Interval = 400 };
            timer.Tick += delegate { RefreshView(); };
            timer.Start();
        }

        private static void AddButton(Control parent, string text, EventHandler click)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += click;
            parent.Controls.Add(button);
        }

        private Visio.Document Drawing()
        {
            return visio.ActiveWindow == null ? null : visio.ActiveWindow.Document;
        }

        private void Drop(string masterName)
        {
            if (visio.ActivePage == null) return;
            Visio.Master master = visio.Documents[SoftwareAssessment.UtilityManager.Global.SoftwareAssessmentStencil].Masters.get_ItemU(masterName);
            visio.ActivePage.Drop(master, 1 + visio.ActivePage.Shapes.Count % 9, 1);
        }

        private void RefreshView()
        {
            Visio.Document doc = Drawing();
            Text = "Visio (stand-in) - " + (doc == null ? "no drawing" : doc.Name);
            StringBuilder state = new StringBuilder();
            Visio.UIObject menus = doc == null ? null : doc.CustomMenus;
            Visio.UIObject toolbars = doc == null ? null : doc.CustomToolbars;
            if (menus != null)
                foreach (Visio.Menu m in menus.MenuSets.get_ItemAtID(2).Menus)
                {
                    state.Append(m.Caption).Append('|');
                    foreach (Visio.MenuItem i in m.MenuItems) state.Append(i.Caption).Append(i.State).Append(i.Enabled).Append('|');
                }
            if (toolbars != null)
                foreach (Visio.Toolbar t in toolbars.ToolbarSets.get_ItemAtID(2).Toolbars)
                    foreach (Visio.ToolbarItem i in t.ToolbarItems) state.Append(i.Caption).Append(i.State).Append(i.Enabled).Append('|');
            if (state.ToString() != uiState)
            {
                uiState = state.ToString();
                menu.Items.Clear();
                toolbar.Items.Clear();
                if (menus != null)
                    foreach (Visio.Menu m in menus.MenuSets.get_ItemAtID(2).Menus)
                    {
                        ToolStripMenuItem top = new ToolStripMenuItem(m.Caption);
                        foreach (Visio.MenuItem i in m.MenuItems)
                        {
                            if (i.BeginGroup && top.DropDownItems.Count > 0) top.DropDownItems.Add(new ToolStripSeparator());
                            top.DropDownItems.Add(Item(new ToolStripMenuItem(i.Caption), i.State, i.Enabled, i.AddOnName, i.AddOnArgs));
                        }
                        menu.Items.Add(top);
                    }
                if (toolbars != null)
                    foreach (Visio.Toolbar t in toolbars.ToolbarSets.get_ItemAtID(2).Toolbars)
                        foreach (Visio.ToolbarItem i in t.ToolbarItems)
                        {
                            if (i.BeginGroup) toolbar.Items.Add(new ToolStripSeparator());
                            toolbar.Items.Add(Item(new ToolStripButton(i.Caption), i.State, i.Enabled, i.AddOnName, i.AddOnArgs));
                        }
            }
            RefreshTree(doc);
            RefreshPanes();
            canvas.Invalidate();
        }

        private ToolStripItem Item(ToolStripItem item, short state, bool enabled, string addOnName, string addOnArgs)
        {
            item.Enabled = enabled;
            if (item is ToolStripMenuItem) ((ToolStripMenuItem)item).Checked = state == -1;
            if (item is ToolStripButton) ((ToolStripButton)item).Checked = state == -1;
            // A click does something only when the item's AddOnName is QueueMarkerEvent; Visio
            // also runs any other add-on or macro an item names, and this host ignores those
            // names.
            item.Click += delegate { if (addOnName == "QueueMarkerEvent") visio.QueueMarkerEvent(addOnArgs); };
            return item;
        }

        private void RefreshTree(Visio.Document doc)
        {
            StringBuilder state = new StringBuilder(doc == null ? string.Empty : doc.Name);
            if (doc != null)
                foreach (Visio.Page p in doc.Pages)
                {
                    state.Append('|').Append(p.NameU);
                    foreach (Visio.Shape s in p.Shapes) state.Append(',').Append(s.ID).Append(Label(s));
                }
            if (state.ToString() == treeState) return;
            treeState = state.ToString();
            shapesTree.Nodes.Clear();
            if (doc == null) return;
            foreach (Visio.Page p in doc.Pages)
            {
                TreeNode pageNode = shapesTree.Nodes.Add(p.NameU);
                foreach (Visio.Shape s in p.Shapes)
                    if (s.Master != null && s.Master.NameU != "Dynamic connector")
                        pageNode.Nodes.Add(new TreeNode(Label(s)) { Tag = s });
                pageNode.Expand();
            }
        }

        private void RefreshPanes()
        {
            List<Visio.Window> windows = new List<Visio.Window>();
            foreach (Visio.Window w in visio.Windows)
                foreach (Visio.Window child in w.Windows)
                {
                    Control content = Control.FromHandle(new IntPtr(child.WindowHandle32));
                    if (content != null && content.Controls.Count > 0) windows.Add(child);
                }
            foreach (Visio.Window w in new List<Visio.Window>(shownPanes.Keys))
                if (!windows.Contains(w)) { panes.Controls.Remove(shownPanes[w]); shownPanes.Remove(w); }
            foreach (Visio.Window w in windows)
            {
                if (!shownPanes.ContainsKey(w))
                {
                    Form form = (Form)Control.FromHandle(new IntPtr(w.WindowHandle32)).Controls[0];
                    GroupBox box = new GroupBox { Width = 390, Height = form is SoftwareAssessment.VisioManager.FormStatus ? 140 : form is SoftwareAssessment.FormFindBy ? 470 : 210 };
                    // The frame goes in first: a hidden pane put into a frame that has no window yet stays
                    // outside it under Mono, where nothing of it shows.
                    panes.Controls.Add(box);
                    box.Controls.Add(Control.FromHandle(new IntPtr(w.WindowHandle32)));
                    shownPanes[w] = box;
                }
                shownPanes[w].Text = w.Caption;
                shownPanes[w].Visible = w.Visible;
            }
        }

        private static string Label(Visio.Shape s)
        {
            string name = s.get_CellExistsU("Prop.NetworkName", 0) != 0 ? s.get_CellsU("Prop.NetworkName").get_ResultStrU(0) : string.Empty;
            return (s.Master == null ? "Shape" : s.Master.NameU) + " " + s.ID.ToString(CultureInfo.InvariantCulture) + (name.Length > 0 ? ": " + name : s.Text.Length > 0 ? ": " + s.Text : string.Empty);
        }

        private void PaintPage(object sender, PaintEventArgs e)
        {
            Visio.Page page = visio.ActivePage;
            if (page == null) return;
            // The page is always laid out as 11 by 8.5 inches, whatever the page's own size cells
            // hold, and below each shape becomes a fixed box, bar, line or text, not the geometry
            // Visio would draw.
            float scale = Math.Min(canvas.Width / 11f, canvas.Height / 8.5f);
            Func<double, double, PointF> at = (x, y) => new PointF((float)x * scale, canvas.Height - (float)y * scale);
            e.Graphics.DrawString(page.NameU, Font, Brushes.Gray, 4, 4);
            foreach (Visio.Shape s in page.Shapes)
            {
                PointF pin = at(Num(s, "PinX"), Num(s, "PinY"));
                if (s.Master != null && s.Master.NameU == "Dynamic connector")
                {
                    e.Graphics.DrawLine(Pens.DimGray, End(page, s, "Begin", at), End(page, s, "End", at));
                }
                else if (s.Master != null && s.Master.NameU == SoftwareAssessment.UtilityManager.Global.EthernetMasterName)
                {
                    float length = (float)Num(s, "Width") * scale;
                    e.Graphics.FillRectangle(Brushes.SteelBlue, pin.X - 3, pin.Y - length / 2, 6, length);
                }
                else if (s.Master != null)
                {
                    e.Graphics.FillRectangle(s.Master.NameU == SoftwareAssessment.UtilityManager.Global.ServerMasterName ? Brushes.LightSteelBlue : Brushes.Khaki, pin.X - 30, pin.Y - 18, 60, 36);
                    e.Graphics.DrawRectangle(Pens.Black, pin.X - 30, pin.Y - 18, 60, 36);
                    e.Graphics.DrawString(Label(s).Substring(Label(s).IndexOf(':') + 1).Trim(), Font, Brushes.Black, pin.X - 30, pin.Y + 20);
                }
                else
                {
                    e.Graphics.DrawString(s.Text, new Font(Font, FontStyle.Bold), Brushes.Black, pin.X - 100, pin.Y);
                }
            }
        }

        private static PointF End(Visio.Page page, Visio.Shape connector, string end, Func<double, double, PointF> at)
        {
            Match glued = Regex.Match(connector.get_CellsU(end + "X").FormulaU, @"Sheet\.(\d+)!(\w+)");
            if (!glued.Success) return at(Num(connector, end + "X"), Num(connector, end + "Y"));
            Visio.Shape target = page.Shapes.get_ItemFromID16(short.Parse(glued.Groups[1].Value, CultureInfo.InvariantCulture));
            return glued.Groups[2].Value == "Connections" ? at(Num(target, "PinX"), Num(connector, "EndY")) : at(Num(target, "PinX"), Num(target, "PinY"));
        }

        private static double Num(Visio.Shape s, string cell)
        {
            double value;
            // Only the leading number of the formula text is read, so "2 in" gives 2, while a
            // formula that starts with a function or a reference gives 0, where Visio would
            // evaluate it.
            Match m = Regex.Match(s.get_CellsU(cell).FormulaU, @"^-?[\d.]+");
            return m.Success && double.TryParse(m.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
