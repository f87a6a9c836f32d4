using System;
using System.IO;
using System.Windows.Forms;

namespace SoftwareAssessment.VisioManager
{
	/// <summary>
	/// Form to Display a Report as Html
	/// </summary>
	public partial class FormReport : Form
	{
		public FormReport()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Display Report on WebBrowser
		/// </summary>
		/// <param name="reportName"></param>
		public void DisplayReport(string reportName)
		{
			if (String.IsNullOrEmpty(reportName) || !File.Exists(reportName))
			{
				reportLabel.Visible = true;
				reportBrowser.Visible = false;
				return;
			}
			
			reportLabel.Visible = false;
			// new Uri needs an absolute path here; a relative path would throw UriFormatException.
			reportBrowser.Url = new Uri(reportName);
			reportBrowser.Visible = true;
		}
	}
}
