using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GARRORIO.Common
{
    /// <summary>
    /// Guiden og værktøjernes SQL-sætninger, læst én gang fra Const.WizardSQLConfigFile
    /// (SQL\WizardSQLList.xml) i programmets mappe: &lt;SQL Name="NØGLE"&gt;sætning&lt;/SQL&gt;.
    /// </summary>
    public sealed class WizardSQL
    {
        private static Dictionary<string, string> _statements;

        private WizardSQL() { }

        /// <summary>
        /// Returnerer sætningen med navnet name; et ukendt navn giver KeyNotFoundException.
        /// </summary>
        public static string GetSQLStatement(string name)
        {
            if (_statements == null)
            {
                Dictionary<string, string> statements = new Dictionary<string, string>();
                XmlDocument document = new XmlDocument();
                document.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Const.WizardSQLConfigFile.Replace('\\', Path.DirectorySeparatorChar)));
                foreach (XmlElement statement in document.DocumentElement.SelectNodes("SQL"))
                {
                    statements[statement.GetAttribute("Name")] = statement.InnerText;
                }
                _statements = statements;
            }
            return _statements[name];
        }
    }
}
