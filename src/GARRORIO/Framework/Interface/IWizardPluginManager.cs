/*
 * Drives the wizard's plugins: it initializes, renders and post-processes them, moves between
 * dialogs on next, previous and cancel clicks, sends messages, saves and returns a persist object,
 * and loads the configuration from the last wizard run. Its events report plugin messages, each
 * post-processed plugin and the end of post-processing.
 */
using System.Windows.Forms;
using GARRORIO.Common.Automation;

namespace GARRORIO.Framework.Interface
{
	public interface IWizardPluginManager
	{
		event PluginMessageEvent PluginMessage;
		event PluginPostProcessedEvent PluginPostProcessed;
		event PostProcessedPluginsFinishedEvent PostProcessedPluginsFinished;
		bool PluginModeVisible { get; set; }
        PluginMode PluginMode { get; set; }
        ILDVPlugin CurrentWizardPlugin { get; }
        GARRORIO.Common.DialogMessage DialogMessage { get; }
		Control MessagePanel { get; }
        ILDVDialog CurrentWizardDialog { get; }
        /// <summary>
        /// Plugins and ChosenPlugins are untyped ArrayLists, so their elements must be cast before
        /// use.
        /// </summary>
        System.Collections.ArrayList Plugins { get; }

		AutomationConfig AutomationConfig { get; set; }

        void InitializePlugins();
        void Renderplugins();
        void PostprocessPlugins();
        void SavePersistObject(object persistObject);
		void SendMessage(int level, string message);
		object GetPersistObject();

        void NextButtonClick();
        void PreviousButtonClick();

        void CancelButtonClick();

        void InitializeThirdPartyPlugins(ILDVPluginInfo extraPluginInfo);

        void CheckUpdateTransaction(ISQLServerInfo sqlServerInfo, IDataWarehouseInfo dataWarehouseInfo, GARRORIO.Common.TransactionAction transactionAction);

        bool CanProceedHasNoOnGoingUpdateProcess(IDataWarehouseInfo dataWarehouseInfo);

        System.Collections.ArrayList ChosenPlugins { get; }

        void LoadConfigurationFromLastWizardRun();
    }
}
