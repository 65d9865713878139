/*
 * Distinguishes an interactive user principal from a batch principal.
 */
namespace GARRORIO.Common
{
    public enum ExtPrincipalTypes
    {
        User = 0,
        Batch = 1,
    }
}
