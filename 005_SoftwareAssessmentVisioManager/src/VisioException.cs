using System;
using System.Drawing;
using System.Windows.Forms;

namespace SoftwareAssessment.VisioManager
{
	/// <summary>
	/// Exception raised by the add-in's modules, and the dialog that reports an exception to the user
	/// </summary>
	[Serializable]
	public class VisioException : Exception
	{
		public VisioException(string message) : base(message)
		{
		}

		public VisioException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Shows the exception with the default caption and user message
		/// </summary>
		/// <param name="ex"></param>
		public static void HandleExceptions(Exception ex)
		{
			HandleExceptions(VisioResource.ExceptionForm_Text, VisioResource.Exception_UsrMsg, ex);
		}

		/// <summary>
		/// Shows the user message with the exception details behind Show &gt;&gt;
		/// </summary>
		/// <param name="caption"></param>
		/// <param name="userMessage"></param>
		/// <param name="ex"></param>
		public static void HandleExceptions(string caption, string userMessage, Exception ex)
		{
			string details = ex == null ? string.Empty : ex.ToString();
			using (ExceptionForm form = new ExceptionForm(caption, string.Format(System.Globalization.CultureInfo.CurrentCulture, userMessage ?? string.Empty, ex == null ? string.Empty : ex.Message), details))
			{
				form.ShowDialog();
			}
		}

		/// <summary>
		/// Exception dialog: user message, Show >> / Hide << details, OK
		/// </summary>
		private class ExceptionForm : Form
		{
			private readonly TextBox detailsBox = new TextBox();
			private readonly Button detailsButton = new Button();

			public ExceptionForm(string caption, string userMessage, string details)
			{
				Text = caption;
				FormBorderStyle = FormBorderStyle.FixedDialog;
				StartPosition = FormStartPosition.CenterScreen;
				MaximizeBox = false;
				MinimizeBox = false;
				ClientSize = new Size(420, 130);

				Label message = new Label { Text = userMessage, Location = new Point(12, 12), Size = new Size(396, 60) };
				Label detailsLabel = new Label { Text = VisioResource.Exception_Details, Location = new Point(12, 135), AutoSize = true };
				detailsBox.Text = details;
				detailsBox.Multiline = true;
				detailsBox.ReadOnly = true;
				detailsBox.ScrollBars = ScrollBars.Both;
				detailsBox.Location = new Point(12, 155);
				detailsBox.Size = new Size(396, 150);

				detailsButton.Text = VisioResource.Exception_Show;
				detailsButton.Location = new Point(12, 90);
				detailsButton.Enabled = details.Length > 0;
				detailsButton.Click += delegate
				{
					bool show = ClientSize.Height < 300;
					ClientSize = new Size(420, show ? 320 : 130);
					detailsButton.Text = show ? VisioResource.Exception_Hide : VisioResource.Exception_Show;
				};

				Button ok = new Button { Text = VisioResource.OKButton_Text, Location = new Point(333, 90), DialogResult = DialogResult.OK };
				AcceptButton = ok;
				Controls.AddRange(new Control[] { message, detailsButton, ok, detailsLabel, detailsBox });
			}
		}
	}
}
