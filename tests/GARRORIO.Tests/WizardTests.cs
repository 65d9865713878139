/*
 * Runs the wizard's main window, PluginManager, directly. One test shows a page's message inside
 * the window through Functions.ShowMessageBoxFocus and answers it. The other copies how
 * WizardEngine joins its window to its private Closed handler, then presses Annuller from timers
 * on the window's own thread. That second test captures Console output to check that the closing
 * lines are printed only after the user confirms.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GARRORIO.Common;
using GARRORIO.Wizard;
using Xunit;

namespace GARRORIO.Tests
{
    public class WizardTests
    {
        [Fact]
        public void APageMessageShowsInTheWizardWindowAndHidesWhenAnswered()
        {
            using (PluginManager pluginManager = new PluginManager())
            {
                // The window is shown so that its controls exist; pnlDialog holds the current
                // page.
                pluginManager.Show();
                Panel page = Dialogs.Control<Panel>(pluginManager, "pnlDialog");
                // As the Standard plug-in's data-set page does on Next with no data set.
                Functions.ShowMessageBoxFocus(page, "Du skal vælge mindst ét dataset", "Datasæt ikke valgt", true);
                // While the message shows, it sits in the window's MessagePanel and the page panel
                // is disabled.
                Assert.True(pluginManager.MessagePanel.Visible);
                Assert.False(page.Enabled);
                Assert.Equal("Datasæt ikke valgt", pluginManager.DialogMessage.Title);

                // Clicking the message's first button hides the panel and enables the page again.
                pluginManager.DialogMessage.btnMessage1.PerformClick();
                Assert.False(pluginManager.MessagePanel.Visible);
                Assert.True(page.Enabled);
            }
        }

        [Fact]
        public void AnnullerAsksFirstAndOnceConfirmedEndsTheWizardWindowWithItsClosingLines()
        {
            // The wizard's window with the engine's Closed handler, as RunWizard joins them (RunWizard also makes
            // the SSAS cube plug-in, which reads its modules beside the program: here the test host), shown on a
            // thread of its own so a window that never ends fails the test.
            StringWriter console = new StringWriter();
            // Console.Out is swapped for a StringWriter around the wizard thread and restored in
            // finally, so later output goes to the real console again.
            TextWriter consoleBefore = Console.Out;
            string outputBeforeConfirm = null;
            DialogResult result = DialogResult.None;
            Thread wizard = new Thread(() =>
            {
                PluginManager pluginManager = new PluginManager();
                typeof(WizardEngine).GetField("_pluginManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, pluginManager);
                pluginManager.Closed += (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), typeof(WizardEngine).GetMethod("PluginManager_Closed", BindingFlags.NonPublic | BindingFlags.Static));
                int clicks = 0, answers = 0;
                using (System.Windows.Forms.Timer click = new System.Windows.Forms.Timer { Interval = 1000 })
                using (System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 300 })
                {
                    // Annuller twice: the question is declined the first time and confirmed the second.
                    click.Tick += (sender, e) =>
                    {
                        // A new click is allowed only once the previous question has been answered
                        // (clicks equals answers), and clicks below 2 stops after the second.
                        if (clicks < 2 && clicks == answers)
                        {
                            clicks++;
                            pluginManager.btnCancel.PerformClick();
                        }
                    };
                    answer.Tick += (sender, e) =>
                    {
                        // The confirmation is found among the open modal forms by its title,
                        // Afbryd installation.
                        Form question = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Text == "Afbryd installation");
                        if (question != null)
                        {
                            answers++;
                            // The console is read at the first answer, before anything is
                            // confirmed, so it must not yet contain afbrudt.
                            if (answers == 1)
                                outputBeforeConfirm = console.ToString();
                            // Cancel declines the first question and OK confirms the second.
                            question.DialogResult = answers == 1 ? DialogResult.Cancel : DialogResult.OK;
                        }
                    };
                    click.Start();
                    answer.Start();
                    // ShowDialog runs the message loop on this thread, so both timers tick here;
                    // it returns once the confirmed cancel closes the window.
                    result = pluginManager.ShowDialog();
                }
            });
            // As a background thread, a window that never closes does not keep the test process
            // alive.
            wizard.IsBackground = true;
            Console.SetOut(console);
            try
            {
                wizard.Start();
                Assert.True(wizard.Join(TimeSpan.FromSeconds(30)), "The wizard's window did not end.");
            }
            finally
            {
                Console.SetOut(consoleBefore);
            }
            // The window ends with Cancel, and the captured output is exactly the two closing
            // lines, each ended by Environment.NewLine.
            Assert.Equal(DialogResult.Cancel, result);
            Assert.DoesNotContain("afbrudt", outputBeforeConfirm);
            Assert.Equal("Installation afbrudt af bruger" + Environment.NewLine +
                "Wizarden er blevet afbrudt af brugeren. Ingen installation er blevet foretaget." + Environment.NewLine, console.ToString());
        }
    }
}
