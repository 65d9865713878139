using System;
using System.IO;
using System.Xml.Serialization;

namespace GARRORIO.Common
{
    /// <summary>
    /// Base of the XML configuration helpers: reads and writes a configuration object with
    /// XmlSerializer from the file filePath\rootPath\fileName.
    /// </summary>
    public class ConfigXMLHelper
    {
        protected string _fileName;
        protected string _filePath;
        protected string _rootPath;

        public ConfigXMLHelper(string fileName, string filePath, string rootPath)
        {
            _fileName = fileName;
            _filePath = filePath;
            _rootPath = rootPath;
        }

        /// <summary>
        /// Læser konfigurationsfilen og returnerer objektet af typen configType.
        /// </summary>
        protected object ReadConfig(Type configType, string fileName, string filePath, string rootPath)
        {
            using (FileStream stream = new FileStream(Path.Combine(filePath, rootPath, fileName), FileMode.Open, FileAccess.Read))
            {
                return new XmlSerializer(configType).Deserialize(stream);
            }
        }

        /// <summary>
        /// Skriver konfigurationsobjektet til filen; mappen oprettes, hvis den mangler.
        /// </summary>
        protected void CreateConfig(object config, string fileName, string filePath, string rootPath)
        {
            string fullName = Path.Combine(filePath, rootPath, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(fullName));
            using (FileStream stream = new FileStream(fullName, FileMode.Create, FileAccess.Write))
            {
                new XmlSerializer(config.GetType()).Serialize(stream, config);
            }
        }
    }
}
