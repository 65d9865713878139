/*
 * Extends IPrincipal with access checks against an AccessControlTask or a BusinessFunction.
 */
using System.Security.Principal;
using System.Resources;

namespace GARRORIO.Common.Interfaces
{
    public interface IExtendedPrincipal : IPrincipal
    {
        bool CheckAccess(AccessControlTask Task);
        bool CheckAccess(BusinessFunction Task);
    }
}
