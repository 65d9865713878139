/*
 * Contract for a wizard plugin: it holds its plugin info and a SQL server, has start, end and
 * cancel render calls, post-processes and validates, and hands out its dialogs for paging forward
 * and backward, with help and cancel flags.
 */
using GARRORIO.Framework.Classes;

namespace GARRORIO.Framework.Interface
{
    public interface ILDVPlugin
    {
        GARRORIOPluginInfo PluginInfo{ get; set; }

        GARRORIOPluginInfo PluginInfoCopyFromState { get; }

        ISQLServer SQLServer { get; set; }

        void StartRender();

        GARRORIOPluginRenderResult EndRender();

		GARRORIOPluginRenderResult CancelRender();

        GARRORIOPluginPostProcessResult PostProcess();

        bool Validate();

		bool CheckServerMajorVersion(int serverMajorVersion);

		ILDVDialog GetFirstDialog();
        ILDVDialog GetNextDialog();
        ILDVDialog GetPreviousDialog();
        ILDVDialog GetLastDialog();

		bool ContainsHelp{get;}
		bool CanCancel { get; }

		void Help();

        bool MoreNextDialogs();
        bool MorePreviousDialogs();
    }
}
