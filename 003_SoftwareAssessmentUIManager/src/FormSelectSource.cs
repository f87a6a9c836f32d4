/*
 * Acts as the first wizard page, where the user picks one of three data sources: an existing Excel
 * workbook, a new workbook copied from a sample, or a new workbook copied from a template whose
 * sheets and columns are then checked. OnSetActive restores the radio choice from Global.IPOption,
 * and the three CheckedChanged handlers keep the description label matched to whichever button is
 * checked. OnWizardNext does the real work. It records the choice in Global, checks that Excel is
 * installed, and shows a file dialog. It then fills shared Global fields and returns the name of
 * the next page, or this page's own name to stay put.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using SoftwareAssessment.UtilityManager;
using SoftwareAssessment.WizardDialogLib;
using SoftwareAssessment.VisioManager;
namespace SoftwareAssessment.UIManager
{
	public class FormSelectSource : SoftwareAssessment.WizardDialogLib.ExteriorWizardPage
	{
		/// <summary>
		/// Maps to InputDataOption.ExistingExcelFile in OnWizardNext, and starts checked when the
		/// page is first built.
		/// </summary>
		private System.Windows.Forms.RadioButton rbSources1;
		private System.Windows.Forms.Label lblDescHead;
		private System.Windows.Forms.Label lblDescription; 
		/// <summary>
		/// Both file dialogs are reused across attempts, so OnWizardNext resets their settings
		/// before each ShowDialog.
		/// </summary>
		private OpenFileDialog openFileDialog1;
		private GroupBox groupBox1;
		/// <summary>
		/// Maps to InputDataOption.InputData in OnWizardNext. On the page it sits between
		/// rbSources1 and rbSources2, whatever its number suggests.
		/// </summary>
		private RadioButton rbSources3;
		private SaveFileDialog saveFileDialog1;
		/// <summary>
		/// Maps to InputDataOption.ExistingVisioFile. OnWizardNext takes this branch as the
		/// fallback whenever neither rbSources1 nor rbSources3 is checked.
		/// </summary>
		private RadioButton rbSources2;
		/// <summary>
		/// lbOption1 and lbOption2 both receive the same resource text in OnSetActive.
		/// </summary>
		private Label lbOption1;
		private Label lbOption2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		

		/// <summary>
		/// The radio captions and heading are set once here. The option labels and the description
		/// are refreshed on every activation instead.
		/// </summary>
		public FormSelectSource()
		{
			
			InitializeComponent();

			//Load the various options for selecting source file.
			this.TitleLabel.Text = Global.GetResourceString("FormSelectSourceWelcome_Label");
			rbSources1.Text = Global.GetResourceString("FormSelectSourceOption1_Radio");
			rbSources2.Text = Global.GetResourceString("FormSelectSourceOption2_Radio");
			rbSources3.Text = Global.GetResourceString("FormSelectSourceOption3_Radio");
			lblDescHead.Text = Global.GetResourceString("FormSelectSourceDesc");
		}


		/// <summary>
		/// Runs each time the page is shown. If the base class declines activation, the page
		/// reports false and changes nothing.
		/// </summary>
		protected override bool OnSetActive()
		{
			if(!base.OnSetActive()) 
			{
				return false; 
			}
			Wizard.SetWizardButtons (WizardButtons.Next);

			lbOption1.Text = Global.GetResourceString("FormSelectSourceOption");
			lbOption2.Text = Global.GetResourceString("FormSelectSourceOption");
			// The description is set from the button that is checked before the restore. If the
			// restore below changes the checked button, that button's CheckedChanged handler
			// rewrites the description to match.
			if (rbSources1.Checked)
			{
				lblDescription.Text = Global.GetResourceString("FormSelectSourceExcelDesc");
			}
			else if (rbSources2.Checked)
			{
				lblDescription.Text = Global.GetResourceString("FormSelectImportExcelSourceDesc");
			}
			else
				lblDescription.Text = Global.GetResourceString("FormImportWizardDesc");

			// Restores the earlier choice, so that returning to this page shows what was picked
			// before. Any value other than the two named options, InputData included, selects
			// rbSources3.
			if(Global.IPOption == SoftwareAssessment.UtilityManager.Global.InputDataOption.ExistingExcelFile)
			{
				rbSources1.Checked = true;
			}
			else if(Global.IPOption == SoftwareAssessment.UtilityManager.Global.InputDataOption.ExistingVisioFile)
			{
				rbSources2.Checked = true;
			}
			else
			{
				rbSources3.Checked = true;
			}
    
			return true; 
		}


		/// <summary>
		/// Loads the watermark picture from a JPG embedded in this assembly's manifest resources.
		/// </summary>
		private void  FrmSelectSource_Load(System.Object sender, System.EventArgs e)
		{


			//To display image on all the pages.
			System.IO.Stream imageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SoftwareAssessment.UIManager.Images.data.JPG");

			this.WatermarkPicture.Image = Image.FromStream(imageStream);
		}


		/// <summary>
		/// All three CheckedChanged handlers share one body and inspect every button rather than
		/// the sender. One click can fire two handlers, since one button unchecks and another
		/// checks, but the label always ends up describing the checked button.
		/// </summary>
		private void rbSources1_CheckedChanged(object sender, System.EventArgs e)
		{
			//Change the label because it's not for the same radiobutton.
			if (rbSources1.Checked)
			{
				lblDescription.Text = Global.GetResourceString("FormSelectSourceExcelDesc");
			}
			else if (rbSources2.Checked)
			{
				lblDescription.Text = Global.GetResourceString("FormSelectImportExcelSourceDesc");
			}
			else
				lblDescription.Text = Global.GetResourceString("FormImportWizardDesc");
		}


		/// <summary>
		/// Returns "FormCredentials" on success, "FormSelectSource" to stay here after a cancelled
		/// dialog or failed check, and null when an exception is caught. Global.IPOption is written
		/// before the Excel check, so it reflects the choice even when the page does not advance.
		/// </summary>
		protected override string OnWizardNext()
		{

		try
		{

			if(rbSources1.Checked)
			{
				Global.IPOption = Global.InputDataOption.ExistingExcelFile;
				// Every branch stops here and keeps the user on this page when Excel is not
				// installed.
				if (!ExcelManager.ExcelInstalled())
				{
					MessageBox.Show(Global.GetResourceString("Excel_Install"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return("FormSelectSource");
				}

				// Clearing FileName drops the designer default and any path left from an earlier
				// attempt.
				openFileDialog1.FileName = "";
				openFileDialog1.InitialDirectory = Global.AppPath();
				openFileDialog1.CheckFileExists = true;
				openFileDialog1.CheckPathExists = true;
				openFileDialog1.Multiselect = false;
				openFileDialog1.Filter = Global.GetResourceString("Excel_FileDialog_Filter");
				DialogResult result =	openFileDialog1.ShowDialog();
				if(result == DialogResult.OK) //Open the existing workbook and validate sheets if true.
				{
					// A null result keeps the user here. The workbook path is stored only when the
					// import yields names.
					Global.ArrayNetworkNames = ExcelManager.ImportFromExcel(openFileDialog1.FileName);
					if(null != Global.ArrayNetworkNames)
					{
						Global.ExcelFileName = openFileDialog1.FileName;
						return("FormCredentials");
					}
					else
						return("FormSelectSource");
				}
				else
					return("FormSelectSource");
			}
			else if(rbSources3.Checked) //If the radio button c is checked the user needs to create a new A.I. Excel File.
			{
				Global.IPOption = Global.InputDataOption.InputData;
				if (!ExcelManager.ExcelInstalled())
				{
					MessageBox.Show(Global.GetResourceString("Excel_Install"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return("FormSelectSource");
				}
				saveFileDialog1.FileName = "";
				saveFileDialog1.InitialDirectory = Global.AppPath();
				saveFileDialog1.CheckFileExists = false;
				saveFileDialog1.CheckPathExists = true;
				// The dialog confirms both new and existing names, so the overwrite flag on CopyTo
				// below replaces a file only after the user has agreed.
				saveFileDialog1.CreatePrompt = true;
				saveFileDialog1.OverwritePrompt = true;
				saveFileDialog1.Filter = Global.GetResourceString("Excel_FileDialog_Filter");
				DialogResult result = saveFileDialog1.ShowDialog();
				if(result == DialogResult.OK)
				{
					//Copy  excel file to the newly created path.
					System.IO.FileInfo fileInfo = new FileInfo(Global.SampleExcel);
					fileInfo.CopyTo(saveFileDialog1.FileName, true);
					MessageBox.Show(Global.GetResourceString("ExcelTemplateInformation_Text"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Information);
					// The copied sample is opened for the user and immediately read back to fill
					// Global.ArrayNetworkNames.
					ExcelManager.OpenExcelFile(saveFileDialog1.FileName);
					Global.ArrayNetworkNames = ExcelManager.ImportFromExcel(saveFileDialog1.FileName);
					if(null != Global.ArrayNetworkNames)
					{
						return("FormCredentials");
					}
					else
						return("FormSelectSource");
				}
				else
					return("FormSelectSource");
			}
			else
			{
				Global.IPOption = Global.InputDataOption.ExistingVisioFile;
				if (!ExcelManager.ExcelInstalled())
				{
					MessageBox.Show(Global.GetResourceString("Excel_Install"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return("FormSelectSource");
				}
				saveFileDialog1.FileName = "";
				saveFileDialog1.InitialDirectory = Global.AppPath();
				saveFileDialog1.CheckFileExists = false;
				saveFileDialog1.CheckPathExists = true;
				saveFileDialog1.CreatePrompt = true;
				saveFileDialog1.OverwritePrompt = true;
				saveFileDialog1.Filter = Global.GetResourceString("Excel_FileDialog_Filter");
				DialogResult result = saveFileDialog1.ShowDialog();
				// These placeholder arrays are replaced by ExcelManager results before they are
				// read.
				string[] SheetNames ={"",""};
				string[] ColumnNames ={"","","","","","","","","","","","",""};
				string[] ColumnNames1 ={"","","","","","","","","","","","",""};
				if(result == DialogResult.OK)
				{

					//Copy Visio template excel to the newly created path.
					System.IO.FileInfo fileInfo = new FileInfo(Global.SampleExcelTemplate);
					fileInfo.CopyTo(saveFileDialog1.FileName, true);
					MessageBox.Show(Global.GetResourceString("ExcelTemplateInformation_Text"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Information);
					ExcelManager.OpenExcelFile(saveFileDialog1.FileName);
					Global.ExcelFileName = saveFileDialog1.FileName;
					// Sheet names are read twice: once into Global.ExcelSheetsName for shared use,
					// and once into the local array that the checks below use.
					Global.ExcelSheetsName = ExcelManager.GetExcelSheetNames(saveFileDialog1.FileName);
					SheetNames = ExcelManager.GetExcelSheetNames(saveFileDialog1.FileName);
					// A workbook with zero or one sheet is rejected with an information message.
					if(SheetNames.Length <= 1)
					{
						MessageBox.Show(Global.GetResourceString("ExcelSheetInformation_Text"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
						return("FormSelectSource");
					}

					string sheetQuery = "";
					string sheetQuery1 = "";
					if(Global.ExcelSheetsName != null)
					{
						// Exactly twelve sheets are required; any other count above one returns to
						// this page without a message. With twelve sheets, the first (index 0) and
						// eighth (index 7) are queried for their column names.
						if(SheetNames.Length == 12)
						{
							sheetQuery = "SELECT * FROM [" + SheetNames[0] + "]";
							sheetQuery1 = "SELECT * FROM [" + SheetNames[7] + "]";
		
							ColumnNames = ExcelManager.GetColumnNamesFromExcel(sheetQuery);
							ColumnNames1 = ExcelManager.GetColumnNamesFromExcel(sheetQuery1);
							// Both sheets must have thirteen columns or more; if either one has
							// fewer, the check stops here.
							if(ColumnNames.Length < 13 || ColumnNames1.Length < 13)
							{
								MessageBox.Show(Global.GetResourceString("ExcelColumnInformation_Text"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
								return("FormSelectSource");
							}
							// The server and client queries select the same thirteen columns,
							// named by Global fields, from different sheets. Each sheet name is
							// wrapped in brackets with a trailing $.
							Global.ServerSelectQuery = "SELECT [" + Global.NetworkName  + "],[" + Global.IPAddress + "], [" + Global.MachineType + "],[" + Global.OperatingSystem + "],[" + Global.ServicePack + "],[" + Global.Processor + "],[" + Global.ProcessorType  + "],[" + Global.ProcessorSpeed  + "],[" + Global.PhysicalMemory + "],[" + Global.FreeDisk + "],[" + Global.FreeDiskSpace + "],[" + Global.SqlServer + "],[" + Global.MicrosoftOffice + "] FROM [" + Global.ServerDataRecordSetNameDetails + "$]";
							Global.ClientSelectQuery = "SELECT [" + Global.NetworkName  + "],[" + Global.IPAddress + "], [" + Global.MachineType + "],[" + Global.OperatingSystem + "],[" + Global.ServicePack + "],[" + Global.Processor + "],[" + Global.ProcessorType  + "],[" + Global.ProcessorSpeed  + "],[" + Global.PhysicalMemory + "],[" + Global.FreeDisk + "],[" + Global.FreeDiskSpace + "],[" + Global.SqlServer + "],[" + Global.MicrosoftOffice + "] FROM [" + Global.ClientDataRecordSetNameDetails + "$]";
							// Marks that the two select queries above have been built.
							Global.RecordSetCreated = true;
							return("FormCredentials");
						}
						else
							return("FormSelectSource");
					}
					else
						return("FormSelectSource");
				}
				else
					return("FormSelectSource");
			}
		}
		catch(System.IO.IOException ioException)
		{
            // File errors, such as a failed template copy, are shown as a plain message, and the
            // method returns null instead of a page name.
            MessageBox.Show(ioException.Message, Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1); 
			return null;
		}
		catch(VisioException visioException)
		{
			// A VisioException is reported through its inner exception, and any other exception
			// directly. Both go to the same handler with the same caption and user message.
			VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), visioException.InnerException); 
			return null;
		}
		catch (Exception ex)
		{
			VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex);
			return null;
		}
	}
		private void rbSources2_CheckedChanged(object sender, System.EventArgs e)
		{
					//Change the label because it's not for the same radiobutton.
			if (rbSources1.Checked)
			{
				lblDescription.Text = Global.GetResourceString("FormSelectSourceExcelDesc");
			}
			else if (rbSources2.Checked)
			{
				lblDescription.Text = Global.GetResourceString("FormSelectImportExcelSourceDesc");
			}
			else
				lblDescription.Text = Global.GetResourceString("FormImportWizardDesc");
		}

		private void rbSources3_CheckedChanged(object sender, EventArgs e)
		{
			if (rbSources1.Checked)
			{
				lblDescription.Text = Global.GetResourceString("FormSelectSourceExcelDesc");
			}
			else if (rbSources2.Checked)
			{
				lblDescription.Text = Global.GetResourceString("FormSelectImportExcelSourceDesc");
			}
			else
				lblDescription.Text = Global.GetResourceString("FormImportWizardDesc");
		}

		private void lblDescHead_Click(object sender, EventArgs e)
		{

		}

		private void groupBox1_Enter(object sender, EventArgs e)
		{

		}

		private void lblDescription_Click(object sender, EventArgs e)
		{

		}

		private void label1_Click(object sender, EventArgs e)
		{

		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Components are disposed only on an explicit Dispose, before the base page releases
			// its own resources.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

	

		#endregion code
		
		/// <summary>
		/// Builds and places the controls and wires the event handlers. rbSources1 starts checked,
		/// so a fresh page describes the first option until OnSetActive restores the saved choice.
		/// Each SetChildIndex call moves a control to the front, leaving lbOption2 frontmost.
		/// </summary>
		private void InitializeComponent()
		{
			this.rbSources1 = new System.Windows.Forms.RadioButton();
			this.lblDescHead = new System.Windows.Forms.Label();
			this.lblDescription = new System.Windows.Forms.Label();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rbSources3 = new System.Windows.Forms.RadioButton();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.rbSources2 = new System.Windows.Forms.RadioButton();
			this.lbOption1 = new System.Windows.Forms.Label();
			this.lbOption2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// rbSources1
			// 
			this.rbSources1.AutoSize = true;
			this.rbSources1.Checked = true;
			this.rbSources1.Location = new System.Drawing.Point(157, 58);
			this.rbSources1.Name = "rbSources1";
			this.rbSources1.Size = new System.Drawing.Size(14, 13);
			this.rbSources1.TabIndex = 9;
			this.rbSources1.TabStop = true;
			this.rbSources1.UseVisualStyleBackColor = true;
			this.rbSources1.CheckedChanged += new System.EventHandler(this.rbSources1_CheckedChanged);
			// 
			// lblDescHead
			// 
			this.lblDescHead.AutoSize = true;
			this.lblDescHead.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblDescHead.ForeColor = System.Drawing.SystemColors.Highlight;
			this.lblDescHead.Location = new System.Drawing.Point(154, 193);
			this.lblDescHead.Name = "lblDescHead";
			this.lblDescHead.Size = new System.Drawing.Size(0, 15);
			this.lblDescHead.TabIndex = 22;
			this.lblDescHead.Click += new System.EventHandler(this.lblDescHead_Click);
			// 
			// lblDescription
			// 
			this.lblDescription.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblDescription.Location = new System.Drawing.Point(172, 223);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(309, 43);
			this.lblDescription.TabIndex = 15;
			this.lblDescription.Click += new System.EventHandler(this.lblDescription_Click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.FileName = "openFileDialog1";
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(222, 198);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(240, 10);
			this.groupBox1.TabIndex = 27;
			this.groupBox1.TabStop = false;
			this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
			// 
			// rbSources3
			// 
			this.rbSources3.AutoSize = true;
			this.rbSources3.Location = new System.Drawing.Point(157, 112);
			this.rbSources3.Name = "rbSources3";
			this.rbSources3.Size = new System.Drawing.Size(14, 13);
			this.rbSources3.TabIndex = 15;
			this.rbSources3.TabStop = true;
			this.rbSources3.UseVisualStyleBackColor = true;
			this.rbSources3.CheckedChanged += new System.EventHandler(this.rbSources3_CheckedChanged);
			// 
			// rbSources2
			// 
			this.rbSources2.AutoSize = true;
			this.rbSources2.Location = new System.Drawing.Point(157, 166);
			this.rbSources2.Name = "rbSources2";
			this.rbSources2.Size = new System.Drawing.Size(14, 13);
			this.rbSources2.TabIndex = 28;
			this.rbSources2.TabStop = true;
			this.rbSources2.UseVisualStyleBackColor = true;
			this.rbSources2.CheckedChanged += new System.EventHandler(this.rbSources2_CheckedChanged);
			// 
			// lbOption1
			// 
			this.lbOption1.AutoSize = true;
			this.lbOption1.Location = new System.Drawing.Point(172, 81);
			this.lbOption1.Name = "lbOption1";
			this.lbOption1.Size = new System.Drawing.Size(0, 13);
			this.lbOption1.TabIndex = 29;
			this.lbOption1.Click += new System.EventHandler(this.label1_Click);
			// 
			// lbOption2
			// 
			this.lbOption2.AutoSize = true;
			this.lbOption2.Location = new System.Drawing.Point(172, 139);
			this.lbOption2.Name = "lbOption2";
			this.lbOption2.Size = new System.Drawing.Size(0, 13);
			this.lbOption2.TabIndex = 30;
			// 
			// FormSelectSource
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lbOption2);
			this.Controls.Add(this.lbOption1);
			this.Controls.Add(this.rbSources2);
			this.Controls.Add(this.rbSources3);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.lblDescHead);
			this.Controls.Add(this.rbSources1);
			this.Name = "FormSelectSource";
			this.Size = new System.Drawing.Size(501, 390);
			this.Load += new System.EventHandler(this.FrmSelectSource_Load);
			this.Controls.SetChildIndex(this.rbSources1, 0);
			this.Controls.SetChildIndex(this.lblDescHead, 0);
			this.Controls.SetChildIndex(this.lblDescription, 0);
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.Controls.SetChildIndex(this.rbSources3, 0);
			this.Controls.SetChildIndex(this.rbSources2, 0);
			this.Controls.SetChildIndex(this.lbOption1, 0);
			this.Controls.SetChildIndex(this.lbOption2, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	
	}

}
