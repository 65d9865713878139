/*
 * Starts and drives a Windows Forms plugin wizard from the command line. Main parses the arguments
 * into a static field, prints help, and may redirect console output to a file before it calls
 * RunWizard. RunWizard creates the PluginManager form, hooks its events to the static handlers
 * below, initializes and renders the plugins, then shows the form modally until it has a
 * DialogResult. The handlers write progress and outcome through Functions.Writeline and route
 * navigation and post-processing requests back to the same manager. The Closed handler reports the
 * final result, closes the console writer and ends the message loop.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Security.Principal;

using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Domain;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Framework.Security;

namespace GARRORIO.Wizard
{
    /// <summary>
    /// All state lives in static fields, so every instance sees the one manager created by
    /// RunWizard.
    /// </summary>
    public class WizardEngine
    {
        #region Fields

        /// <summary>
        /// Set by RunWizard; every handler dereferences it, so they rely on RunWizard having run
        /// first.
        /// </summary>
        static private PluginManager _pluginManager = null;

        /// <summary>
        /// Filled by Main before RunWizard hands it to the manager; it stays null if RunWizard runs
        /// without Main.
        /// </summary>
        private static Arguments arguments;

        #endregion Fields

        #region Constructors

        public WizardEngine()
        {
            // Processes pending window messages before the instance is used.
            Application.DoEvents();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Exposes the shared static manager through its interface; it is null until RunWizard has
        /// run.
        /// </summary>
        public IWizardPluginManager PluginManager
        {
            get { return _pluginManager; }
        }
        #endregion Properties
        #region Methods
        #region Static Methods

        static public void RunWizard()
        {
            Functions.Writeline("GARRORIO Startet " + DateTime.Now);
            
            // Create the PluginManager
            _pluginManager = new PluginManager();
            // The arguments are handed over before initialization so that plugins set up
            // afterwards can read them.
            _pluginManager.Arguments = arguments;
            // Make sure we listen to these events
            _pluginManager.PluginMessage += new PluginMessageEvent(PluginManager_PluginMessage);
            _pluginManager.PluginPostProcessed += new PluginPostProcessedEvent(PluginManager_PluginPostProcessed);
            _pluginManager.PostProcessedPluginsFinished += new PostProcessedPluginsFinishedEvent(PluginManager_PostProcessedPluginsFinished);
            _pluginManager.PostProcessNext += new PostProcessNextEvent(PluginManager_PostProcessNextEvent);
            // Navigation requests from the form come back here and are passed to RenderPlugin.
            _pluginManager.ChangePlugin += new PluginManager.ChangePluginEvent(PluginManager_ChangePlugin);
            _pluginManager.Closed += new EventHandler(PluginManager_Closed);
            _pluginManager.ShowPluginManager += new EventHandler(PluginManager_ShowPluginManager);
            // Check if the plugin manager extends Form
            if (typeof(Form).IsAssignableFrom(_pluginManager.GetType()))
            {
                // Plugins are initialized first, then put in Initial mode, and only then rendered.
                _pluginManager.InitializePlugins();
                // Render the plugin in the Plugin-manager. Set mode to initial
                _pluginManager.PluginMode = PluginMode.Initial;

                // A render failure is written to the output and rethrown, and Main then catches
                // it.
                try
                {
                    _pluginManager.Renderplugins();
                }
                catch (Exception exc)
                {
                    Functions.Writeline(exc.Message);
                    throw exc;
                }

                // Wait for the dialog to close
                DialogResult dialogResult = _pluginManager.DialogResult;
                // ShowDialog blocks until the form closes, and a form that is already visible
                // cannot be shown modally, so Visible is cleared first. While the result stays
                // None, the form is shown again after a one-second pause.
                while (dialogResult == DialogResult.None)
                {
                    _pluginManager.WindowState = FormWindowState.Normal;
                    _pluginManager.Visible = false;
                    _pluginManager.ShowInTaskbar = true;
                    _pluginManager.ShowDialog();
                    dialogResult = _pluginManager.DialogResult;
                    Thread.Sleep(1000);
                }
            }
            else
            {
                // A manager that is not a Form cannot be shown as a dialog, so the wizard stops
                // here.
                throw new GARRORIO.Common.Exceptions.FormatException("PluginManager does not inherit Form.");
            }
        }

        /// <summary>
        /// Lists the argument count and each parsed key and value, then prints the usage text for
        /// -?, -s, -DM, -auto, -mode and -o.
        /// </summary>
        static public void DisplayHelp(Arguments arguments)
        {
            Functions.Writeline("Antal af parametre = {0}", arguments.Keys.Count);
            foreach (string key in arguments.Keys)
            {
                Functions.Writeline("Arg[{0}] = [{1}]", key, arguments[key]);
            }
            Functions.Writeline(
@"PluginWizard {-?}
{-s GARRORIOServer} servernavnet kan angives, eller kan angives i automatiseringsscriptet.
{-DM} Datamartnavnet kan angives, eller kan angives i automatiseringsscriptet.
{-auto} XML filnavn. Vælges auto køres under Full mode, med de 
{-mode (Full | SSRS | SSAS)} .
{-o outputfil.txt} kan benyttes til pipe wizardens output ned i en navngiven tekstfil.
");
        }
        #endregion Static Methods

        #region Non-static Methods

        /// <summary>
        /// Checks to see if the current user has administrator rights
        /// and writes the result to the console and to a log file.
        /// </summary>
        public static bool IsAdministratorRole()
        {

            // Information to make troubleshooting easier. 
            try
            {
            // Writes a start marker to the log. Only UnauthorizedAccessException is swallowed, so
            // other I/O errors still propagate.
            File.AppendAllText(@"c:\principalTest.txt", System.Environment.NewLine);
            File.AppendAllText(@"c:\principalTest.txt", " * * * * * * * *  * * * * * * * *  Start  * * * * * * * *  * * * * * * * * "); 
            File.AppendAllText(@"c:\principalTest.txt", System.Environment.NewLine);
            }
            catch (UnauthorizedAccessException)
            {
            }

            // Used only by the later writes; the marker lines above repeat the literal path.
            string path =  @"c:\principalTest.txt";

            // Create and initialize WindowsPrincipal and WindowsIdentity objects. 
            AppDomain myDomain = Thread.GetDomain();
            // With the WindowsPrincipal policy, Thread.CurrentPrincipal becomes a
            // WindowsPrincipal, which the cast on the next line needs; under the default policy it
            // would be a GenericPrincipal and the cast would throw.
            myDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);
            WindowsPrincipal principal = (WindowsPrincipal)Thread.CurrentPrincipal;
            // Checks membership by group name, by built-in role and, below, by well-known SID.
            // These console lines only help diagnosis; the return value uses the built-in role
            // check alone.
            Console.WriteLine("{0}? {1}.", "Administrators", principal.IsInRole(@"BUILTIN\Administrators"));
            Console.WriteLine("{0}? {1}.", "Users", principal.IsInRole(@"BUILTIN\Users"));
            Console.WriteLine("{0}? {1}.", WindowsBuiltInRole.Administrator, principal.IsInRole(WindowsBuiltInRole.Administrator));

            // Determine the roles using SIDs that correspond
            SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            Console.WriteLine("WellKnownSidType BuiltinAdministratorsSid  {0}? {1}.", sid.Value, principal.IsInRole(sid));

            // Write log of permissions and roles
            try
            {
            // Logs the identity name and the administrator result, again ignoring denied access.
            File.AppendAllText(path, string.Format("{0} belongs to: ",
                                    principal.Identity.Name));
            File.AppendAllText(path, System.Environment.NewLine);
            File.AppendAllText(path, string.Format("*** {0}? {1}. ", 
                                                   "IsInRole(('Administrator')", principal.IsInRole(WindowsBuiltInRole.Administrator) ));
            File.AppendAllText(path, System.Environment.NewLine);
            }
            catch (UnauthorizedAccessException)
            {
            }

            // Return verdict
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        // We need STAThread for the .Net GUI loop
        [STAThread]
        static void Main(string[] args)
        {
            // Check if we are running with ADMIN rights
            if (!UacHelper.IsProcessElevated)
            {
                // Only a warning: execution goes on even when the process is not elevated.
                MessageBox.Show("Programmet skal startes med 'kør som administrator'. Kør venlig som 'kør som administrator'", "GARRORIO.Wizard - Advarsel!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Stored in the static field so that RunWizard can pass it to the manager.
            arguments = new Arguments(args);

            // Help is printed when -o is absent or -? is present; with no -o and with -?, both
            // tests hold and it prints twice.
            if (arguments["o"] == null)
                DisplayHelp(arguments);

            if (arguments["?"] != null)
                DisplayHelp(arguments);

            // Output is redirected only with -o and without -?. A missing directory is created
            // first, because the StreamWriter cannot open a file in one; for example, "-o
            // logs\run.txt" creates "logs" under the current directory.
            if (arguments["o"] != null && arguments["?"] == null)
            {

                FileInfo fi = new FileInfo(arguments["o"].ToString());
                if (!Directory.Exists(fi.DirectoryName))
                    Directory.CreateDirectory(fi.DirectoryName);
                // This writer holds output until it is flushed or closed; the Closed handler
                // closes it.
                Console.SetOut(new StreamWriter(arguments["o"]));
            }
            // Pushes out whatever has been written so far.
            Console.Out.Flush();

            // Every exception from RunWizard ends here, including a rethrown render failure.
            try
            {
                RunWizard();
            }
            catch (Exception ex)
            {
                // Exceptions deriving from GARRORIOBaseException are not logged here; anything
                // else is logged, and every exception is swallowed so the process ends without a
                // crash dialog.
                if (!(typeof(GARRORIOBaseException)).IsAssignableFrom(ex.GetType()))
                    ExceptionLogging.Log(ex);
            }
        }
     
        /// <summary>
        /// Writes an installing line with the plugin's display name each time a plugin is
        /// post-processed.
        /// </summary>
        static private void PluginManager_PluginPostProcessed(ILDVPlugin plugin)
        {
            Functions.Writeline("Installerer '" + plugin.PluginInfo.DisplayName + "'.");
        }


        /// <summary>
        /// Level -1 shows an error box, writes the message and exits the application; level 1
        /// writes it plainly; level 2 prefixes it with "-&gt;". Any other level, and a null
        /// message, is ignored.
        /// </summary>
        static private void PluginManager_PluginMessage(int level, string message)
        {
            if (message == null)
                return;

            if (level == -1)
            {
                Functions.ShowMessageBox(message, "Fejl", MessageBoxIcon.Error);
                Functions.Writeline(message);
                Application.Exit();
            }
            else if (level == 1)
            {
                Functions.Writeline(message);
            }
            else if (level == 2)
            {
                Functions.Writeline("->" + message);
            }
        }

        /// <summary>
        /// Passes the requested direction to the shared manager, which renders the matching plugin.
        /// </summary>
        private static void PluginManager_ChangePlugin(GARRORIODialogDirection direction)
        {
            _pluginManager.RenderPlugin(direction);
        }

        /// <summary>
        /// A hidden form with no result yet is restored, shown modelessly and focused; a visible
        /// one is only restored and focused; a hidden form that already has a result is left alone.
        /// </summary>
        static private void PluginManager_ShowPluginManager(object sender, EventArgs args)
        {
            if (!_pluginManager.Visible && _pluginManager.DialogResult == DialogResult.None)
            {
                _pluginManager.WindowState = FormWindowState.Normal;
                _pluginManager.ShowInTaskbar = true;
                _pluginManager.Show();
                _pluginManager.Focus();
            }
            else if (_pluginManager.Visible)
            {
                _pluginManager.WindowState = FormWindowState.Normal;
                _pluginManager.Focus();
            }
        }

        /// <summary>
        /// Reports the outcome by DialogResult. None returns early, leaving the output open and the
        /// application running, so the loop in RunWizard can show the form again.
        /// </summary>
        static void PluginManager_Closed(object sender, EventArgs e)
        {
            DialogResult dialogResult = _pluginManager.DialogResult;

            if (dialogResult == DialogResult.OK)
            {
                Functions.Writeline("Wizarden er blevet afviklet med succes.");
            }
            else if (dialogResult == DialogResult.Cancel)
            {
                Functions.Writeline("Installation afbrudt af bruger");
                Functions.Writeline("Wizarden er blevet afbrudt af brugeren. Ingen installation er blevet foretaget.");
            }
            else if (dialogResult == DialogResult.Abort)
            {
                Functions.Writeline("Installation afbrudt af systemet");
                Functions.Writeline("Wizarden er blevet afbrudt af systemet. Ingen installation er blevet foretaget.");
            }
            else if (dialogResult == DialogResult.None)
            {
                // Don't close
                return;
            }

            // Pending messages are handled before the console writer is closed, which ends output
            // to the redirected file.
            Application.DoEvents();
            Console.Out.Close();
            // Mono raises Closed while the click that set the result is still handled, and the
            // DoEvents after it takes the quit message that Exit posts to the disposed form, so
            // ShowDialog never returns; under Mono the dialog's own loop ends once it is closed.
            if (Type.GetType("Mono.Runtime") == null)
                Application.Exit();
        }


        /// <summary>
        /// A null plugin means all post-processing finished; otherwise it names the plugin whose
        /// post-processing failed.
        /// </summary>
        static private void PluginManager_PostProcessedPluginsFinished(ILDVPlugin plugin)
        {
            if (plugin == null)
            {
                Functions.Writeline("Afvikling er fuldført med succes.");
            }
            else
            {
                Functions.Writeline("Der opstod en fejl i postprocesseringen af pluginet '" + plugin.PluginInfo.DisplayName + "'.");
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Uses the manager passed with the event, not the static field, to start the next
        /// post-processing step.
        /// </summary>
        static private void PluginManager_PostProcessNextEvent(PluginManager pluginManager)
        {
            pluginManager.PostprocessNext();
        }
        #endregion Non-static Methods
        #endregion Methods
    }
}
