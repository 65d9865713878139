/*
 * Modes for TextBoxFileFolderOpen; DatabaseFileControl uses FileOnSQLServer.
 */
namespace GARRORIO.InternalPlugins.Common
{
    public enum TextBoxFileFolderOpenType { File, Folder, FileOnSQLServer }
}
