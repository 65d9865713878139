/*
 * Common data inherited by ILDVPluginInfo and ILDVPluginModuleInfo: identity, display, file,
 * class, namespace and plugin folder names, a version, and three selection flags.
 */
using System;

namespace GARRORIO.Framework.Interface
{
    public interface ILDVCommonInfo
    {
        string IdentityName { get; set; }
        string DisplayName { get; set; }
        string Manufactor { get; set; }
        string Version { get; set; }
        string Filename { get; set; }
        string ClassName { get; set; }
        string Namespace { get; set; }
        string PluginFolderName { get; set; }
        bool DefaultChosen { get; set; }
        bool AlwaysChosen { get; set; }
        bool ChosenInLastWizardRun { get; set; }
    }
}
