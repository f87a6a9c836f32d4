/*
 * Tests the Import Data wizard forms directly on the test thread, without Visio. BaseWizardForm is
 * checked as built, while bare WizardForm hosts get SourcePage plus the real FormCredentials, so
 * that paging and the credentials check run without the Excel check. Pages move by name:
 * OnWizardNext returns the name of the page to show next. Button and Click find buttons by caption
 * one container deep and pump messages after each click.
 */
using System.Linq;
using System.Windows.Forms;
using SoftwareAssessment.UIManager;
using SoftwareAssessment.UtilityManager;
using SoftwareAssessment.WizardDialogLib;
using Xunit;

namespace SoftwareAssessmentTests
{
    public class WizardTests
    {
        /// <summary>Stands where FormSelectSource stands, for the Excel check that fails here.</summary>
        private class SourcePage : WizardPage
        {
            public SourcePage() { Name = "FormSelectSource"; }
            /// <summary>
            /// Enables only Next, so Back stays disabled on the first page.
            /// </summary>
            protected override bool OnSetActive() { Wizard.SetWizardButtons(WizardButtons.Next); return true; }
            protected override string OnWizardNext() { return "FormCredentials"; }
        }

        private static Button Button(Form form, string text)
        {
            // Looks through the children of the form's direct controls for the button. First
            // throws if no button has that caption.
            return form.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).OfType<Button>().First(b => b.Text == text);
        }

        private static void Click(Form form, string text)
        {
            Button(form, text).PerformClick();
            // Lets the page change caused by the click finish before the asserts run.
            Application.DoEvents();
        }

        [Fact]
        public void WizardOpensOnTheSourcePageAndKeepsItWhenExcelIsNotInstalled()
        {
            using (Dialogs dialogs = new Dialogs())
            using (BaseWizardForm wizard = new BaseWizardForm())
            {
                wizard.Show();
                Application.DoEvents();
                Assert.Equal("FormSelectSource", wizard.ActivePage.Name);
                Assert.False(Button(wizard, "< &Back").Enabled);

                Click(wizard, "&Next >");

                // With Excel missing, Next keeps the source page and only shows the message.
                Assert.Equal("FormSelectSource", wizard.ActivePage.Name);
                Assert.Contains("Import not supported on non Microsoft Office Excel installed machines", dialogs.All);
                Assert.DoesNotContain("An unknown Software Assessment exception", dialogs.All);
            }
        }

        [Fact]
        public void WizardWalksToCredentialsAndBackByPageName()
        {
            using (WizardForm wizard = new WizardForm())
            {
                wizard.Controls.AddRange(new Control[] { new SourcePage(), new FormCredentials() });
                wizard.Show();
                Application.DoEvents();

                // SourcePage carries the name FormSelectSource and returns FormCredentials from
                // Next, so both directions resolve by name.
                Click(wizard, "&Next >");
                Assert.Equal("FormCredentials", wizard.ActivePage.Name);
                // Finish is enabled on the credentials page.
                Assert.True(Button(wizard, "&Finish").Enabled);

                Click(wizard, "< &Back");
                Assert.Equal("FormSelectSource", wizard.ActivePage.Name);
            }
        }

        [Fact]
        public void CredentialsRefuseAnEmptyUserNameAndKeepThePage()
        {
            using (Dialogs dialogs = new Dialogs())
            using (WizardForm wizard = new WizardForm())
            {
                // Answers Yes to any question box the check raises, so it cannot let the wizard
                // close on its own.
                dialogs.Answer = form => DialogResult.Yes;
                Global.WindowsAuthentication = true;
                Global.UserName = "before";
                FormCredentials credentials = new FormCredentials();
                wizard.Controls.AddRange(new Control[] { new SourcePage(), credentials });
                wizard.Show();
                Click(wizard, "&Next >");
                // Chooses user-name authentication while the user name box is still empty.
                credentials.Controls.OfType<RadioButton>().First(r => r.Name == "rbUsername").Checked = true;

                Click(wizard, "&Finish");

                // DialogResult stays None, so the wizard did not close, and Global keeps its
                // earlier values.
                Assert.Equal(DialogResult.None, wizard.DialogResult);
                Assert.Equal("FormCredentials", wizard.ActivePage.Name);
                Assert.Equal("before", Global.UserName);
                Assert.True(Global.WindowsAuthentication);

                // The user name box sits inside a panel on the credentials page.
                credentials.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<TextBox>()).First(t => t.Name == "txtBoxUsername").Text = "admin";
                Click(wizard, "&Finish");
                Assert.Equal(DialogResult.OK, wizard.DialogResult);
                Assert.Equal("admin", Global.UserName);
                Assert.False(Global.WindowsAuthentication);
                // Puts the static default back for later tests.
                Global.WindowsAuthentication = true;
            }
        }
    }
}
