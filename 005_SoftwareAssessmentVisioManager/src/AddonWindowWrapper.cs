using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;

namespace SoftwareAssessment.VisioManager
{
	/// <summary>
	/// Docks a form in a Visio anchored add-on window
	/// </summary>
	public class AddonWindowWrapper
	{
		public delegate void TerminateEventHandler();

		/// <summary>
		/// Raised when the Visio window is closed
		/// </summary>
		public event TerminateEventHandler Terminate;

		private readonly bool initiallyVisible;
		private Window visioWindow;
		private Form formToShow;

		public AddonWindowWrapper(bool initiallyVisible)
		{
			this.initiallyVisible = initiallyVisible;
		}

		/// <summary>
		/// Form shown in the window
		/// </summary>
		public Form FormToShow
		{
			get { return formToShow; }
			set { formToShow = value; }
		}

		/// <summary>
		/// The anchored Visio window, once shown
		/// </summary>
		public Window VisioWindow
		{
			get { return visioWindow; }
		}

		public string WindowCaption
		{
			set
			{
				if (visioWindow != null)
					visioWindow.Caption = value;
			}
		}

		public bool Visible
		{
			get { return visioWindow != null && visioWindow.Visible; }
			set
			{
				if (visioWindow != null)
					visioWindow.Visible = value;
			}
		}

		public void Activate()
		{
			if (visioWindow != null)
				visioWindow.Activate();
		}

		/// <summary>
		/// Adds an anchored window to the drawing window and docks the form in it
		/// </summary>
		public void ShowWindow(Window parentWindow, ref object windowState, ref object windowType, int left, int top, int width, int height, string mergeId, int mergePosition)
		{
			visioWindow = parentWindow.Windows.Add(formToShow == null ? string.Empty : formToShow.Text, windowState, windowType, left, top, width, height, mergeId, string.Empty, mergePosition);
			visioWindow.BeforeWindowClosed += VisioWindow_BeforeWindowClosed;

			if (formToShow != null)
			{
				IntPtr handle = new IntPtr(visioWindow.WindowHandle32);
				formToShow.TopLevel = false;
				formToShow.FormBorderStyle = FormBorderStyle.None;
				formToShow.Dock = DockStyle.Fill;
				Control host = Control.FromHandle(handle);
				if (host != null)
					host.Controls.Add(formToShow);
				else
					SetParent(formToShow.Handle, handle);
				formToShow.Show();
			}
			visioWindow.Visible = initiallyVisible;
		}

		private void VisioWindow_BeforeWindowClosed(Window window)
		{
			if (Terminate != null)
				Terminate();
		}

		[DllImport("user32.dll")]
		private static extern IntPtr SetParent(IntPtr child, IntPtr newParent);
	}
}
