using System;
using System.Drawing;
using System.Windows.Forms;

namespace SoftwareAssessment.VisioManager
{
	/// <summary>
	/// Status pane: the messages of the diagram generation and its Cancel button.
	/// The diagram thread calls it too, so every change is made on the form's own thread.
	/// </summary>
	public class FormStatus : Form
	{
		private readonly ListBox statusList = new ListBox();
		private readonly Button buttonCancel = new Button();

		public FormStatus()
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			ClientSize = new Size(200, 200);

			buttonCancel.Text = "Cancel";
			buttonCancel.Dock = DockStyle.Bottom;
			buttonCancel.Enabled = false;
			statusList.Dock = DockStyle.Fill;
			statusList.IntegralHeight = false;
			statusList.HorizontalScrollbar = true;
			Controls.Add(statusList);
			Controls.Add(buttonCancel);
		}

		/// <summary>
		/// Cancel button of the pane
		/// </summary>
		public Button ButtonCancel
		{
			get { return buttonCancel; }
		}

		/// <summary>
		/// Adds a line to the status
		/// </summary>
		/// <param name="status"></param>
		public void UpdateStatus(string status)
		{
			OnOwnThread(delegate
			{
				statusList.Items.Add(status ?? string.Empty);
				statusList.TopIndex = statusList.Items.Count - 1;
			});
		}

		/// <summary>
		/// Clears the status
		/// </summary>
		public void ResetStatus()
		{
			OnOwnThread(delegate { statusList.Items.Clear(); });
		}

		/// <summary>
		/// Enables or disables the Cancel button
		/// </summary>
		/// <param name="enabled"></param>
		public void CancelButtonEnabled(bool enabled)
		{
			OnOwnThread(delegate { buttonCancel.Enabled = enabled; });
		}

		private void OnOwnThread(MethodInvoker action)
		{
			if (InvokeRequired)
				Invoke(action);
			else
				action();
		}
	}
}
