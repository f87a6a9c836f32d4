using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SoftwareAssessment.WizardDialogLib
{
	/// <summary>
	/// Buttons of the wizard that a page enables
	/// </summary>
	[Flags]
	public enum WizardButtons
	{
		None = 0,
		Back = 1,
		Next = 2,
		Finish = 4
	}

	/// <summary>
	/// Wizard dialog: its pages are the WizardPage controls added to it, shown one at a time.
	/// Next and Back show the page whose name the current page returns; a page that returns its
	/// own name or null stays. Finish closes with OK when the page allows it, Cancel with Cancel.
	/// </summary>
	public class WizardForm : Form
	{
		private readonly FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
		private readonly Button backButton = new Button();
		private readonly Button nextButton = new Button();
		private readonly Button finishButton = new Button();
		private readonly Button cancelButton = new Button();
		private WizardPage activePage;

		public WizardForm()
		{
			buttonPanel.Dock = DockStyle.Bottom;
			buttonPanel.Height = 44;
			buttonPanel.FlowDirection = FlowDirection.RightToLeft;
			buttonPanel.Padding = new Padding(0, 8, 8, 0);
			backButton.Text = "< &Back";
			nextButton.Text = "&Next >";
			finishButton.Text = "&Finish";
			cancelButton.Text = "Cancel";
			Button[] buttons = { cancelButton, finishButton, nextButton, backButton };
			foreach (Button button in buttons)
			{
				button.Size = new Size(75, 23);
			}
			cancelButton.Margin = new Padding(11, 3, 3, 3);
			buttonPanel.Controls.AddRange(buttons);
			Controls.Add(buttonPanel);
			backButton.Click += delegate { Navigate(activePage.RunWizardBack()); };
			nextButton.Click += delegate { Navigate(activePage.RunWizardNext()); };
			finishButton.Click += delegate
			{
				if (activePage.RunWizardFinish())
					DialogResult = DialogResult.OK;
			};
			cancelButton.Click += delegate { DialogResult = DialogResult.Cancel; };
			CancelButton = cancelButton;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
		}

		/// <summary>
		/// The page shown
		/// </summary>
		public WizardPage ActivePage
		{
			get { return activePage; }
		}

		/// <summary>
		/// Enables the given buttons and disables the others
		/// </summary>
		public void SetWizardButtons(WizardButtons buttons)
		{
			backButton.Enabled = (buttons & WizardButtons.Back) != 0;
			nextButton.Enabled = (buttons & WizardButtons.Next) != 0;
			finishButton.Enabled = (buttons & WizardButtons.Finish) != 0;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			List<WizardPage> pages = Pages();
			foreach (WizardPage page in pages)
			{
				page.Location = new Point(0, 0);
				page.Size = new Size(ClientSize.Width, ClientSize.Height - buttonPanel.Height);
				page.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				page.Visible = false;
			}
			if (pages.Count > 0)
				Activate(pages[0]);
		}

		private List<WizardPage> Pages()
		{
			List<WizardPage> pages = new List<WizardPage>();
			foreach (Control control in Controls)
			{
				if (control is WizardPage)
					pages.Add((WizardPage)control);
			}
			return pages;
		}

		private void Navigate(string pageName)
		{
			if (pageName == null || activePage == null || pageName == activePage.Name)
				return;
			WizardPage target = Pages().Find(p => p.Name == pageName);
			if (target != null)
				Activate(target);
		}

		private void Activate(WizardPage page)
		{
			WizardPage previous = activePage;
			activePage = page;
			if (!page.RunSetActive())
			{
				activePage = previous;
				return;
			}
			if (previous != null)
				previous.Visible = false;
			page.Visible = true;
			page.BringToFront();
		}
	}

	/// <summary>
	/// A page of a WizardForm
	/// </summary>
	public class WizardPage : UserControl
	{
		/// <summary>
		/// The wizard holding the page
		/// </summary>
		public WizardForm Wizard
		{
			get { return Parent as WizardForm; }
		}

		/// <summary>
		/// Called when the page is about to be shown; false keeps the page that was shown
		/// </summary>
		protected virtual bool OnSetActive()
		{
			return Wizard != null;
		}

		/// <summary>
		/// Name of the page that Next shows
		/// </summary>
		protected virtual string OnWizardNext()
		{
			return null;
		}

		/// <summary>
		/// Name of the page that Back shows
		/// </summary>
		protected virtual string OnWizardBack()
		{
			return null;
		}

		/// <summary>
		/// true when the wizard may close with OK
		/// </summary>
		protected virtual bool OnWizardFinish()
		{
			return true;
		}

		internal bool RunSetActive() { return OnSetActive(); }
		internal string RunWizardNext() { return OnWizardNext(); }
		internal string RunWizardBack() { return OnWizardBack(); }
		internal bool RunWizardFinish() { return OnWizardFinish(); }
	}

	/// <summary>
	/// First or last page of a wizard: a watermark picture on the left and a title
	/// </summary>
	public class ExteriorWizardPage : WizardPage
	{
		protected Label TitleLabel;
		protected PictureBox WatermarkPicture;

		public ExteriorWizardPage()
		{
			WatermarkPicture = new PictureBox { Dock = DockStyle.Left, Width = 145, SizeMode = PictureBoxSizeMode.StretchImage, BackColor = Color.White };
			TitleLabel = new Label
			{
				Location = new Point(154, 13),
				Size = new Size(330, 52),
				Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
				Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold)
			};
			Controls.Add(TitleLabel);
			Controls.Add(WatermarkPicture);
		}
	}

	/// <summary>
	/// Inner page of a wizard: a header panel with a title, a subtitle and an icon
	/// </summary>
	public class InteriorWizardPage : WizardPage
	{
		protected Panel HeaderPanel;
		protected PictureBox pictureBoxIcon;

		public InteriorWizardPage()
		{
			HeaderPanel = new Panel { Dock = DockStyle.Top, Height = 64, BackColor = Color.White };
			pictureBoxIcon = new PictureBox { Size = new Size(48, 48), Location = new Point(440, 8), Anchor = AnchorStyles.Top | AnchorStyles.Right };
			HeaderPanel.SuspendLayout();
			HeaderPanel.Controls.Add(pictureBoxIcon);
			Controls.Add(HeaderPanel);
		}
	}
}
