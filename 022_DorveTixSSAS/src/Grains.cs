// The namespace that SSASCubePlugin.cs and SSASDialog.cs import; they use none of its types, and an empty
// namespace is not seen from another assembly, so it is declared here, in their own assembly.
namespace GARRORIO.Framework.Grains
{
}
