/*
 * Lets the user choose between Windows authentication and an explicit user name and password on a
 * wizard page, and keeps that choice in static Global state. On load, the page reads Global back
 * into the radio buttons and text boxes, so a revisited page shows earlier input. The rbUsername
 * change handler enables the credentials panel only while that option is checked. Finish asks the
 * user to confirm the prerequisites, requires a non-empty user name when that option is chosen,
 * and then writes the flags and credentials. Failures go either to an error icon beside the
 * user-name box or to VisioException.HandleExceptions.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SoftwareAssessment.WizardDialogLib;
using SoftwareAssessment.VisioManager;
using SoftwareAssessment.UtilityManager;


namespace SoftwareAssessment.UIManager
{
    //*****************************************************************************************************************
    /// <summary>
    /// Class definition for FormCredentials windows form.
    /// </summary>
    //*****************************************************************************************************************
    public class FormCredentials : InteriorWizardPage
    {
        #region Private Data Members

        //-------------------------------------------------------------------------------------------------------------
        // Private Windows Forms components and controls
        //-------------------------------------------------------------------------------------------------------------
        System.Windows.Forms.Panel panelCredentials;
        System.Windows.Forms.Label lblUsername;
        System.Windows.Forms.Label lblPassword;
        System.Windows.Forms.RadioButton rbUsername;
        System.Windows.Forms.RadioButton rbWindows;
        System.Windows.Forms.Label lblCredentials;
        System.Windows.Forms.Label m_subtitleLabel;
        System.Windows.Forms.Label titleLabel;
        System.Windows.Forms.TextBox txtBoxPassword;
        System.Windows.Forms.TextBox txtBoxUsername;
        /// <summary>
        /// errorProviderUserName shows the missing-user-name message beside txtBoxUsername. Both
        /// providers are cleared on Back and at the start of Finish.
        /// </summary>
        System.Windows.Forms.ErrorProvider errorProviderUserName;
        System.Windows.Forms.ErrorProvider errorProviderPswd;
        /// <summary>
        /// Owns both error providers, because they are constructed with this.components, and is
        /// disposed in Dispose.
        /// </summary>
        System.ComponentModel.IContainer components = null;

        #endregion


        #region Constructor/Destructor

        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Default Construtor.
        /// </summary>
        //--------------------------------------------------------------------------------------------------------------
        public FormCredentials()
        {
            // winform component/control initialization
            InitializeComponent();

            // set the header and icons
            HeaderPanel.Controls.Add(titleLabel);
            // Moves the title labels into the inherited header panel. ResumeLayout(false) resumes
            // its layout without forcing an immediate layout pass.
            HeaderPanel.Controls.Add(m_subtitleLabel);
            HeaderPanel.ResumeLayout(false);

            // Set form text from resource strings
            this.titleLabel.Text = Global.GetResourceString("FrmCredentialsTitle_Text");
            // The designer leaves these labels empty with AutoSize set, so each label sizes itself
            // to the resource text assigned here.
            this.m_subtitleLabel.Text = Global.GetResourceString("FrmCredentialsSubTitle_Text");
            this.rbUsername.Text = Global.GetResourceString("FrmCredentialsUsername_Text");
            this.rbWindows.Text = Global.GetResourceString("FrmCredentialsWindows_Text");
            this.lblCredentials.Text = Global.GetResourceString("FrmCredentialslblCredentials_Text");
            this.lblPassword.Text = Global.GetResourceString("FrmCredentialsPassword_Text");
            this.lblUsername.Text = Global.GetResourceString("FrmCredentialslblUsername_Text");
        }

        #endregion


        #region InteriorWizardPage Overrides

        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Called when we become the active page in the wizard.
        /// </summary>
        /// <returns>
        /// true if the page can become active; otherwise false.
        /// </returns>
        //--------------------------------------------------------------------------------------------------------------
        protected override System.Boolean OnSetActive()
        {
            // If the base page refuses activation, this page returns false at once and leaves the
            // wizard buttons unchanged.
            if (!base.OnSetActive())
                return false;

            // Set the dialog buttons state
            Wizard.SetWizardButtons(WizardButtons.Back | WizardButtons.Finish);
            return true;
        }

        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Called when the Back button on the Wizard is clicked.
        /// </summary>
        /// <returns>
        /// The next page.
        /// </returns>
        //--------------------------------------------------------------------------------------------------------------
        protected override string OnWizardBack()
        {
            // Clears the icons so a stale user-name error is not still showing when the user comes
            // back to this page.
            this.errorProviderUserName.Clear();
            this.errorProviderPswd.Clear();
            // The returned name is the page the wizard moves back to.
            return "FormSelectSource";
        }

        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Validate and store the user name and credentials
        /// </summary>
        /// <returns>
        /// true/false.
        /// </returns>
        //--------------------------------------------------------------------------------------------------------------
        protected override System.Boolean OnWizardFinish()
        {
            // Declare a local MessageBox dialogResult object
            System.Windows.Forms.DialogResult dlgResult;
            // Tells the catch block whether a VisioException came from the empty-user-name check
            // or from somewhere else, which decides between an error icon and an error dialog.
            Boolean UserNameCatch;

            // Display a message box asking if the user has meet the prerequisites
            dlgResult = System.Windows.Forms.MessageBox.Show(Global.GetResourceString("Win03ServerPrerequisites_Text"),
                                                             Global.GetResourceString("MessageBoxCaption"),
                                                             System.Windows.Forms.MessageBoxButtons.YesNo,
                                                             System.Windows.Forms.MessageBoxIcon.Asterisk,
                                                             System.Windows.Forms.MessageBoxDefaultButton.Button1);

            // IF he does NOT meet the prerequisites, THEN return false
            if (dlgResult != System.Windows.Forms.DialogResult.Yes)
            {
                // Any answer other than Yes returns false before any error icons are cleared or
                // Global values are written.
                return false;
            }

            // Assigned before the try so the catch block can read it. Without this, the C#
            // definite-assignment rules would reject the read there.
            UserNameCatch = false;
            // Clear the InputError_User Name and Password error icons
            this.errorProviderUserName.Clear();
            // Clearing first means an error from an earlier attempt disappears once the input is
            // accepted.
            this.errorProviderPswd.Clear();

            //--------------------------------------------------------------
            // Set Global.DTOption to NONE (0) so that the Visio
            // template can be loaded from the local resource directory
            // and not the data directory.
            //--------------------------------------------------------------
            Global.DTOption = Global.DataOption.None;

            try
            {
                // Anything other than rbUsername being checked is treated as Windows
                // authentication.
                if (rbUsername.Checked == true)
                {
                    // Only null or "" fails; a user name made of spaces passes. The password is
                    // not checked, so an empty password is stored as it is.
                    if (String.IsNullOrEmpty(txtBoxUsername.Text))
                    {
                        UserNameCatch = true;
                        // The throw jumps straight to the VisioException catch. There
                        // UserNameCatch, now true, turns the error into an icon on the text box.
                        throw new VisioException(Global.GetResourceString("CredentialsForm_UserName"));
                    }

                    // The two flags are always set as opposites.
                    Global.WindowsAuthentication = false;
                    Global.UserCredentials = true;
                    
                    // Save to static data holder.
                    Global.UserName = this.txtBoxUsername.Text;
                    // Storing these in Global is what lets FrmCredentials_Load refill the boxes
                    // when the page is shown again.
                    Global.Password = this.txtBoxPassword.Text;
                    return true;
                }

                // On the Windows path, Global.UserName and Global.Password are left as they were.
                Global.WindowsAuthentication = true;
                Global.UserCredentials = false;
                return true;
            }
            catch (System.IO.IOException IOEx)
            {
                // Shows the I/O error text directly, with ServiceNotification, and returns false.
                System.Windows.Forms.MessageBox.Show(IOEx.Message, Global.GetResourceString("MessageBoxCaption"), 
                                                     System.Windows.Forms.MessageBoxButtons.OK, 
                                                     System.Windows.Forms.MessageBoxIcon.Asterisk, 
                                                     System.Windows.Forms.MessageBoxDefaultButton.Button1,
                                                     System.Windows.Forms.MessageBoxOptions.ServiceNotification);
                return false;
            }
            catch (VisioException VEx)
            {
                // For example, an empty user name sets UserNameCatch, places the message beside
                // the box and focuses it. Any other VisioException is passed to the shared handler
                // instead.
                if (UserNameCatch == true)
                {
                    errorProviderUserName.SetError(txtBoxUsername, VEx.Message);
                    txtBoxUsername.Focus();
                    return false;
                }
                else
                {
                    // Passes the wrapped InnerException rather than the VisioException itself.
                    VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), 
                                                    Global.GetResourceString("Exception_UsrMsg"), 
                                                    VEx.InnerException);
                    
                    return false;
                }
            }
            catch (Exception Ex)
            {
                // Any other exception is passed whole to the shared handler, and Finish reports
                // failure.
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), 
                                                Global.GetResourceString("Exception_UsrMsg"), 
                                                Ex);
                return false;
            }
        }

        #endregion


        #region Event Handlers

        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Enables the credentials panel only while the user name option is selected.
        /// </summary>
        /// <param name="sender">The radio button.</param>
        /// <param name="e">Event arguments.</param>
        //--------------------------------------------------------------------------------------------------------------
        private void rbUsername_CheckedChanged(object sender, EventArgs e)
        {
            // The radio buttons share a container, so checking either one raises this event on
            // rbUsername. The designer starts the panel disabled to match rbWindows being checked
            // by default.
            if (rbUsername.Checked == true)
            {
                panelCredentials.Enabled = true;
            }
            else
            {
                panelCredentials.Enabled = false;
            }
        }

        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Restores the previously chosen authentication mode and credentials.
        /// </summary>
        /// <param name="sender">The form.</param>
        /// <param name="e">Event arguments.</param>
        //--------------------------------------------------------------------------------------------------------------
        private void FrmCredentials_Load(object sender, EventArgs e)
        {
            try
            {
                // Checking rbUsername here raises rbUsername_CheckedChanged, which enables the
                // panel before the stored credentials are written into it.
                if (Global.WindowsAuthentication)
                {
                    this.rbWindows.Checked = true;
                }
                else
                {
                    this.rbUsername.Checked = true;
                    this.txtBoxUsername.Text = Global.UserName;
                    this.txtBoxPassword.Text = Global.Password;
                }
            }
            catch (VisioException VEx)
            {
                // Uses the same error reporting as OnWizardFinish. The page still loads, with
                // whatever state was set before the failure.
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), 
                                                Global.GetResourceString("Exception_UsrMsg"), 
                                                VEx.InnerException);
            }
            catch (Exception Ex)
            {
                VisioException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), 
                                                Global.GetResourceString("Exception_UsrMsg"), 
                                                Ex);
            }
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // Releases only what components owns when disposing is true; the base class handles
            // the rest.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Always called, even when components is null, so the base page's resources are
            // released as well.
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Forms Component Designer Code

        //*************************************************************************************************************
        /// <summary>
        /// Method to initialize the windows forms component and controls.
        /// </summary>
        //*************************************************************************************************************
        // Windows Form Designer generated code
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.panelCredentials = new System.Windows.Forms.Panel();
            this.txtBoxPassword = new System.Windows.Forms.TextBox();
            this.lblUsername = new System.Windows.Forms.Label();
            this.txtBoxUsername = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.rbUsername = new System.Windows.Forms.RadioButton();
            this.rbWindows = new System.Windows.Forms.RadioButton();
            this.lblCredentials = new System.Windows.Forms.Label();
            this.m_subtitleLabel = new System.Windows.Forms.Label();
            this.titleLabel = new System.Windows.Forms.Label();
            this.errorProviderUserName = new System.Windows.Forms.ErrorProvider(this.components);
            this.errorProviderPswd = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).BeginInit();
            this.panelCredentials.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderUserName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderPswd)).BeginInit();
            this.SuspendLayout();
            // 
            // panelCredentials
            // 
            this.panelCredentials.Controls.Add(this.txtBoxPassword);
            this.panelCredentials.Controls.Add(this.lblUsername);
            this.panelCredentials.Controls.Add(this.txtBoxUsername);
            this.panelCredentials.Controls.Add(this.lblPassword);
            this.panelCredentials.Enabled = false;
            this.panelCredentials.Location = new System.Drawing.Point(40, 165);
            this.panelCredentials.Name = "panelCredentials";
            this.panelCredentials.Size = new System.Drawing.Size(299, 57);
            this.panelCredentials.TabIndex = 3;
            // 
            // txtBoxPassword
            // 
            this.txtBoxPassword.Location = new System.Drawing.Point(91, 33);
            this.txtBoxPassword.Name = "txtBoxPassword";
            this.txtBoxPassword.Size = new System.Drawing.Size(187, 20);
            this.txtBoxPassword.TabIndex = 4;
            this.txtBoxPassword.UseSystemPasswordChar = true;
            // 
            // lblUsername
            // 
            this.lblUsername.AutoSize = true;
            this.lblUsername.Location = new System.Drawing.Point(10, 9);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Size = new System.Drawing.Size(0, 13);
            this.lblUsername.TabIndex = 1;
            // 
            // txtBoxUsername
            // 
            this.txtBoxUsername.Location = new System.Drawing.Point(91, 3);
            this.txtBoxUsername.Name = "txtBoxUsername";
            this.txtBoxUsername.Size = new System.Drawing.Size(187, 20);
            this.txtBoxUsername.TabIndex = 2;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(10, 36);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(0, 13);
            this.lblPassword.TabIndex = 3;
            // 
            // rbUsername
            // 
            this.rbUsername.AutoSize = true;
            this.rbUsername.Location = new System.Drawing.Point(20, 142);
            this.rbUsername.Name = "rbUsername";
            this.rbUsername.Size = new System.Drawing.Size(14, 13);
            this.rbUsername.TabIndex = 2;
            this.rbUsername.UseVisualStyleBackColor = true;
            this.rbUsername.CheckedChanged += new System.EventHandler(this.rbUsername_CheckedChanged);
            // 
            // rbWindows
            // 
            this.rbWindows.AutoSize = true;
            this.rbWindows.Checked = true;
            this.rbWindows.Location = new System.Drawing.Point(20, 117);
            this.rbWindows.Name = "rbWindows";
            this.rbWindows.Size = new System.Drawing.Size(14, 13);
            this.rbWindows.TabIndex = 1;
            this.rbWindows.TabStop = true;
            this.rbWindows.UseVisualStyleBackColor = true;
            // 
            // lblCredentials
            // 
            this.lblCredentials.AutoSize = true;
            this.lblCredentials.Location = new System.Drawing.Point(17, 89);
            this.lblCredentials.Name = "lblCredentials";
            this.lblCredentials.Size = new System.Drawing.Size(0, 13);
            this.lblCredentials.TabIndex = 16;
            // 
            // m_subtitleLabel
            // 
            this.m_subtitleLabel.AutoSize = true;
            this.m_subtitleLabel.Location = new System.Drawing.Point(44, 36);
            this.m_subtitleLabel.Name = "m_subtitleLabel";
            this.m_subtitleLabel.Size = new System.Drawing.Size(0, 13);
            this.m_subtitleLabel.TabIndex = 1;
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new System.Drawing.Point(34, 9);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(0, 13);
            this.titleLabel.TabIndex = 0;
            // 
            // errorProviderUserName
            // 
            this.errorProviderUserName.ContainerControl = this;
            // 
            // errorProviderPswd
            // 
            this.errorProviderPswd.ContainerControl = this;
            // 
            // FormCredentials
            // 
            this.Controls.Add(this.lblCredentials);
            this.Controls.Add(this.panelCredentials);
            this.Controls.Add(this.rbUsername);
            this.Controls.Add(this.rbWindows);
            this.Name = "FormCredentials";
            this.Load += new System.EventHandler(this.FrmCredentials_Load);
            this.Controls.SetChildIndex(this.rbWindows, 0);
            this.Controls.SetChildIndex(this.rbUsername, 0);
            this.Controls.SetChildIndex(this.panelCredentials, 0);
            this.Controls.SetChildIndex(this.lblCredentials, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).EndInit();
            this.panelCredentials.ResumeLayout(false);
            this.panelCredentials.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderUserName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderPswd)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
