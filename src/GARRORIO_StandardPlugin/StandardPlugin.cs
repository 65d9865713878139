using System;
using System.ComponentModel;
using System.Data.SqlClient;
using GARRORIO.Common;
using GARRORIO.Common.Logging;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Framework.Classes;

using DallaVel;

namespace GARRORIO_StandardPlugin
{
    public class StandardPlugin : DallaVel.ChooseDataSetSourcePlugin.ChooseDataSetSourcePlugin
    {
        private HelpStandardPluginForm helpForm;

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="thisPluginInfo">Information about the plugin</param>
        /// <param name="state">The GARRORIOState.</param>
        public StandardPlugin(GARRORIOPluginInfo thisPluginInfo, GARRORIOState state)
            : base(thisPluginInfo, state)
        {
            // The only dialog; it gets the identity name so it can find its own plugin info and
            // setup file.
            this._dialogs.Add(new StandardDialog(this._pluginInfo.IdentityName, this._stateController));
        }

        /// <summary>
        /// If ChosenDataSetSourcesInfos is null it will be initialized with a new instance.
        /// </summary>
        public void SetDefaultValues(IWizardPluginManager pluginManager, ILDVPluginInfo plugininfo)
        {
            if (plugininfo.ChosenDataSetSourcesInfos == null)
            {
                plugininfo.ChosenDataSetSourcesInfos = new ChosenDataSetSourcesInfos();
            }
        }

        /// <summary>
        /// Loads configurations that has been used last time this plugin was used. If no previously configurations can be found the default ones are loaded.
        /// </summary>
        public override void LoadConfiguration()
        {
            // Earlier choices are only restored when the plugin was chosen in the last run;
            // defaults are applied afterwards either way.
            if (this._pluginInfo.ChosenInLastWizardRun)
            {
                base.LoadConfiguration();
            }
            this.SetDefaultValues(_pluginManager, _pluginInfo);
        }

        /// <summary>
        /// Performs the postprocessing of the plugin. 
        /// </summary>
        public override GARRORIOPluginPostProcessResult PostProcess()
        {
            try
            {
                base.PluginManager_PluginMessage(1, _pluginInfo.DisplayName + "::Postprocess");

                // Re-read from the state controller so the data sets chosen in the dialog are the
                // ones linked.
                this._pluginInfo = (GARRORIOPluginInfo)(_stateController.ChosenPluginInfos.GetSpecificPluginInfo(_pluginInfo.IdentityName));

                if (_pluginInfo.ChosenDataSetSourcesInfos != null)
                {
                    SQLServer.LinkServerSetup(_pluginInfo.ChosenDataSetSourcesInfos.DataSetSources, PluginInfo);
                }

                base.PluginManager_PluginMessage(1, "Plugin " + this._pluginInfo.DisplayName + " kørt med succes");
                this._postProcessResult.RunSucceeded = true;
            }
            catch (Exception exception)
            {
                ExceptionLogging.Log(exception);
                this._postProcessResult.Exceptions.Add(exception);
                this._postProcessResult.RunSucceeded = false;
            }

            // Base postprocessing runs only after linking succeeded, and its result replaces this
            // one. On failure the collected exceptions are returned.
            if (this._postProcessResult.RunSucceeded)
                this._postProcessResult = base.PostProcess();

            return this._postProcessResult;
        }

        /// <summary>
        /// Indicates if the plugin contains help/manual
        /// </summary>
        public override bool ContainsHelp
        {
            get
            {
                StandardPluginSetup standardPluginSetup = new StandardPluginSetup();
                // The setup file is read on every access, and a missing or malformed file throws
                // ApplicationException.
                standardPluginSetup = standardPluginSetup.GetStandardPluginSetup(this._pluginInfo.IdentityName, this._pluginInfo.PluginFolderName);

                return standardPluginSetup.ShowHelpWindow;
            }
        }

        /// <summary>
        /// Gives the plugins help/manual that can be shown in client
        /// </summary>
        public override void Help()
        {
            // One help window is kept; a new one is made only when none exists or it was closed.
            if (helpForm == null || helpForm.IsDisposed)
            {
                helpForm = new HelpStandardPluginForm();
                helpForm.Show();
            }
            else
            {
                helpForm.Focus();
            }

            // The text is read again on every call, so an already open window also shows the
            // current setup text.
            StandardPluginSetup standardPluginSetup = new StandardPluginSetup();
            standardPluginSetup = standardPluginSetup.GetStandardPluginSetup(this._pluginInfo.IdentityName, this._pluginInfo.PluginFolderName);

            helpForm.rtbHelpMessage.Text = standardPluginSetup.HelpWindowText;
        }

    }
}
