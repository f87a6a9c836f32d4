/*
 * Runs the add-in inside a real Visio instance for the tests and closes every modal dialog so that
 * nothing waits for a user. VisioSession connects the add-in as if at startup and opens the
 * stencil. It offers helpers to create drawings, fire menu commands as queued marker events, drop
 * masters and pump the message loop. Dialogs polls open forms on a timer thread and closes each
 * modal form once, on the form's own thread, recording its text. Both classes and the add-in's
 * Global settings are process-wide state, so the assembly attribute makes tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Extensibility;
using SoftwareAssessment.UtilityManager;
using Xunit;
using Visio = Microsoft.Office.Interop.Visio;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SoftwareAssessmentTests
{
    /// <summary>
    /// Closes the modal forms that open on the test's thread or the diagram thread, as a user
    /// would, and records their text. Answer picks the button; by default Cancel (OK for a
    /// message box with one button).
    /// </summary>
    internal sealed class Dialogs : IDisposable
    {
        public readonly List<string> Seen = new List<string>();
        /// <summary>
        /// Called on the form's thread for each dialog, so a test can swap it between steps.
        /// </summary>
        public Func<Form, DialogResult> Answer = form => DialogResult.Cancel;
        /// <summary>
        /// Marks forms already queued, so a dialog still waiting for its BeginInvoke is not
        /// answered twice.
        /// </summary>
        private readonly HashSet<Form> handled = new HashSet<Form>();
        private readonly System.Threading.Timer timer;

        public Dialogs()
        {
            // First tick after 50 ms, then every 50 ms, on a thread-pool thread.
            timer = new System.Threading.Timer(Tick, null, 50, 50);
        }

        private void Tick(object state)
        {
            Form[] forms;
            // OpenForms is read from the timer thread while forms open and close. A failed
            // enumeration is skipped, and the next tick tries again.
            try { forms = System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray(); }
            catch (InvalidOperationException) { return; }
            foreach (Form form in forms)
            {
                lock (handled)
                {
                    // BeginInvoke needs a window handle, and only visible modal forms are waiting
                    // for an answer.
                    if (!form.Visible || !form.Modal || !form.IsHandleCreated || handled.Contains(form)) continue;
                    handled.Add(form);
                }
                // Runs on the thread that owns the form, whether that is the test thread or the
                // diagram thread, because controls must only be touched there.
                form.BeginInvoke(new MethodInvoker(delegate
                {
                    lock (Seen) Seen.Add(TextOf(form));
                    // Setting DialogResult on a modal form closes it.
                    form.DialogResult = Answer(form);
                }));
            }
        }

        public string All
        {
            get { lock (Seen) return string.Join("\n", Seen); }
        }

        private static string TextOf(Control control)
        {
            string text = control.Text;
            // A form with a private msgbox_text field also contributes that text. Child controls
            // are then added depth first, each after a space.
            FieldInfo message = control.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (message != null) text += " " + message.GetValue(control);
            foreach (Control child in control.Controls) text += " " + TextOf(child);
            return text;
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }

    /// <summary>
    /// Visio as the stand-in host does it: the add-in loaded through Connect, the stencil open.
    /// </summary>
    internal sealed class VisioSession : IDisposable
    {
        public readonly Visio.Application App = new Visio.Application();
        public readonly SoftwareAssessment.Connect Addin = new SoftwareAssessment.Connect();
        public readonly Dialogs Dialogs = new Dialogs();
        /// <summary>
        /// The stencil is loaded from the test output folder.
        /// </summary>
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        public VisioSession()
        {
            Array custom = new object[0];
            Addin.OnConnection(App, ext_ConnectMode.ext_cm_Startup, null, ref custom);
            // The stencil opens before any drawing, so it is always document 1 in this session.
            App.Documents.OpenEx(Path.Combine(Folder, "Software Assessment.vss"), 4);
        }

        /// <summary>A new drawing from the template; the Import Data wizard it opens is cancelled.</summary>
        public Visio.Document NewDrawing()
        {
            return App.Documents.Add(Global.SoftwareAssessmentTemplate);
        }

        public static SoftwareAssessment.Document Attached(Visio.Document drawing)
        {
            return SoftwareAssessment.Application.GetDocumentObject(drawing);
        }

        public Visio.MenuItem MenuItem(Visio.Document drawing, string caption)
        {
            // Searches the drawing's custom menu set with ID 2 and returns null when no caption
            // matches, which makes Click throw.
            foreach (Visio.Menu menu in drawing.CustomMenus.MenuSets.get_ItemAtID(2).Menus)
                foreach (Visio.MenuItem item in menu.MenuItems)
                    if (item.Caption == caption) return item;
            return null;
        }

        /// <summary>Clicks the add-in's menu item: Visio queues the marker event with its arguments.</summary>
        public void Click(Visio.Document drawing, string caption)
        {
            // The marker event is raised later through the message loop, so callers Pump after
            // clicking.
            App.QueueMarkerEvent(MenuItem(drawing, caption).AddOnArgs);
        }

        public Visio.Shape Drop(string master, double x, double y)
        {
            // Drops onto the active page, which is in the drawing created most recently.
            return App.ActivePage.Drop(App.Documents[Global.SoftwareAssessmentStencil].Masters.get_ItemU(master), x, y);
        }

        public static void Pump(Func<bool> done, int milliseconds = 30000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            // Returns on success or on timeout without failing. DoEvents lets queued marker events
            // and BeginInvoke calls from Dialogs run on this thread.
            while (!done() && DateTime.Now < end)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            Array custom = new object[0];
            // The add-in is disconnected while the dialog timer still runs, so any dialog raised
            // during shutdown is still answered.
            Addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            Dialogs.Dispose();
        }
    }
}
