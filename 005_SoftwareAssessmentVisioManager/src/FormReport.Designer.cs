namespace SoftwareAssessment.VisioManager
{
	partial class FormReport
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label reportLabel;
		private System.Windows.Forms.WebBrowser reportBrowser;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.reportBrowser = new System.Windows.Forms.WebBrowser();
			this.reportLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// reportBrowser
			// 
			this.reportBrowser.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.reportBrowser.Location = new System.Drawing.Point(-1, 0);
			this.reportBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			this.reportBrowser.Name = VisioFunctions.GetResourceString("ReportBrowserName");
			this.reportBrowser.Size = new System.Drawing.Size(392, 141);
			this.reportBrowser.TabIndex = 0;
			this.reportBrowser.Visible = false;
			// 
			// reportLabel
			// 
			this.reportLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.reportLabel.AutoSize = true;
			this.reportLabel.Location = new System.Drawing.Point(0, 0);
			this.reportLabel.Name = VisioFunctions.GetResourceString("ReportLabelName");
			this.reportLabel.Padding = new System.Windows.Forms.Padding(120, 65, 120, 65);
			this.reportLabel.Size = new System.Drawing.Size(391, 143);
			this.reportLabel.TabIndex = 1;
			this.reportLabel.Text = VisioFunctions.GetResourceString("ReportLabelText");
			this.reportLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// FormReport
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(392, 142);
			this.Controls.Add(this.reportLabel);
			this.Controls.Add(this.reportBrowser);
			this.Name = VisioFunctions.GetResourceString("ReportDlgName");
			this.Text = VisioFunctions.GetResourceString("ReportDlgText");
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
