/*
 * A plugin that can be given the wizard plugin manager and load its configuration.
 */
using GARRORIO.Common;

namespace GARRORIO.Framework.Interface
{
	public interface ILDVStatePlugin: ILDVPlugin
	{
		void SetPluginManager(IWizardPluginManager pluginManager);

		void LoadConfiguration();
	}
}
