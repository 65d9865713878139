/*
 * Plugin module info: the common fields plus a settable role list and a read-only default role
 * list.
 */
using System.Collections.Generic;
using GARRORIO.Common;

namespace GARRORIO.Framework.Interface
{
    public interface ILDVPluginModuleInfo : ILDVCommonInfo
    {
        System.Collections.IList Roles { get; set; }
        System.Collections.IList DefaultRoles { get; }
    }
}
