/*
 * Registers a DimensionMappingDialog when built, loads its configuration only if chosen in the
 * last wizard run, and after base post-processing refreshes its plugin info and posts two status
 * messages, recording any exception as a failed result.
 */
using System;
using System.Windows.Forms;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using DallaVel;
using GARRORIO.Common;

namespace DorveTix.Middle
{
    public class MiddlePlugin : CALDALIA_Plugin
    {
        public MiddlePlugin(GARRORIOPluginInfo thisPluginInfo, GARRORIOState state)
            : base(thisPluginInfo, state)
        {
            _dialogs.Add(new DimensionMappingDialog(_pluginInfo.IdentityName,_stateController));
        }


        public override bool CheckServerMajorVersion(int serverMajorVersion)
        {
            // Accepts every server major version without checking it.
            return true;
        }

        public override void LoadConfiguration()
        {
            if (_pluginInfo.ChosenInLastWizardRun)
            {
                    base.LoadConfiguration();
            }
        }

        public override GARRORIOPluginPostProcessResult PostProcess()
        {
            // The base result is kept and extended, so its contents survive and only RunSucceeded
            // and Exceptions change here.
            _postProcessResult = base.PostProcess();

            try
            {
                // Replaces the cached plugin info with the entry from the chosen set.
                _pluginInfo = (GARRORIOPluginInfo)_stateController.ChosenPluginInfos.GetSpecificPluginInfo(_pluginInfo.IdentityName);

                PluginManager_PluginMessage((int)MessageType.status, _pluginInfo.DisplayName + "::" + "Postprocess " + System.DateTime.Now.ToString());
                PluginManager_PluginMessage((int)MessageType.status, _pluginInfo.DisplayName + "::" + "Postprocess færdig " + System.DateTime.Now.ToString());

                _postProcessResult.RunSucceeded = true;
            }
            catch (Exception ex)
            {
                // Errors are logged and attached to the result instead of being rethrown.
                ExceptionLogging.Log(ex);
                _postProcessResult.Exceptions.Add(ex);
                _postProcessResult.RunSucceeded = false;
            }

            return _postProcessResult;
        }
    }
}
