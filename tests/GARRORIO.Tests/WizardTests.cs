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
                pluginManager.Show();
                Panel page = Dialogs.Control<Panel>(pluginManager, "pnlDialog");
                // As the Standard plug-in's data-set page does on Next with no data set.
                Functions.ShowMessageBoxFocus(page, "Du skal vælge mindst ét dataset", "Datasæt ikke valgt", true);
                Assert.True(pluginManager.MessagePanel.Visible);
                Assert.False(page.Enabled);
                Assert.Equal("Datasæt ikke valgt", pluginManager.DialogMessage.Title);

                pluginManager.DialogMessage.btnMessage1.PerformClick();
                Assert.False(pluginManager.MessagePanel.Visible);
                Assert.True(page.Enabled);
            }
        }
    }
}
