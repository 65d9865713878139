using System.Windows.Forms;
using GARRORIO.Common;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Framework.Classes;


namespace GARRORIO_StandardPlugin
{
    public partial class HelpStandardPluginForm : Form
    {
        /// <summary>
        /// Standard constructor used when designing the form in design mode.
        /// </summary>
        public HelpStandardPluginForm()
        {
            // Builds the read-only rich text box that Help fills with setup text.
            this.InitializeComponent();
        }
    }
}
