/*
 * Hosts the assessment wizard in a fixed-size, screen-centred window whose title comes from a
 * resource string, adding the source-selection page followed by the credentials page as its child
 * controls.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SoftwareAssessment.UtilityManager;
using SoftwareAssessment.WizardDialogLib;
namespace SoftwareAssessment.UIManager
{
	public class BaseWizardForm : SoftwareAssessment.WizardDialogLib.WizardForm 
	{

		public BaseWizardForm()
		{	
			InitializeComponent();
			this.Controls.AddRange(new System.Windows.Forms.Control[]{
	
																		  new SoftwareAssessment.UIManager.FormSelectSource(),
																															
																		  new SoftwareAssessment.UIManager.FormCredentials()}

				);


		}
		#region Windows Form Designer generated code
		
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// WizardForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);	
			this.ClientSize = new System.Drawing.Size(499, 362);
			this.Name = "WizardForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = Global.GetResourceString("FormSoftwareAssessmentManagerTitle");
			this.ResumeLayout(false);

		}
		#endregion
	}

}
