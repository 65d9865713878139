/*
 * Gives the base XML config helper a typed Config object: LoadConfig reads it from the location
 * passed to the constructor, while SaveConfig writes it to any location given.
 */
namespace GARRORIO.Common
{
    using System.Windows.Forms;

    #region ConfigXMLHelper

    public class GenConfigXMLHelper<T> : ConfigXMLHelper
    {
        public T Config { get; set; }

        public GenConfigXMLHelper(string fileName, string filePath, string rootPath) : base(fileName, filePath, rootPath)
        {
        }

        public void LoadConfig()
        {
            this.Config = (T)base.ReadConfig(typeof(T), _fileName, _filePath, _rootPath);
        }

        public void SaveConfig(string fileName, string filePath, string rootPath)
        {
            // Saves the current Config, which stays default(T) until LoadConfig runs or it is set.
            base.CreateConfig(this.Config, fileName, filePath, rootPath);
        }
    }

    #endregion
}
