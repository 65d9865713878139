/*
 * Runs the SQL script files named in an XML configuration file against a database.
 * ExecutePluginConfigXMLFile loads the file through ReadXMLFile, which first validates it against
 * a schema embedded in the assembly. It then picks the SQLScript entries that match the database's
 * warehouse type and the execution mode, and hands each path to RunSQLScriptFile in document
 * order. RunSQLScriptFile reads the script, runs it through Decode when its extension is .ldvsql,
 * and executes it. Progress and failures are reported through the Message event, and schema
 * problems surface as exceptions thrown from ValidationCallBack.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Reflection;

using System.Windows.Forms;

using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework.Interface;
using GARRORIO.Framework.Common;

using System.Security.Cryptography;


namespace GARRORIO.Framework.Classes
{
    /// <summary>
    /// Apart from the Message event the class keeps no state, so one instance can serve several
    /// calls in a row.
    /// </summary>
    public class ConfigXMLFileDAO : IConfigXMLFileDAO
    {
        #region Constructors
        public ConfigXMLFileDAO()
        {

        }
        #endregion

        #region Methods
        /// <summary>
        /// Turns base64 text into bytes, decrypts them with Rijndael using its default mode and
        /// padding and the key and IV below, and returns the result as ASCII text. Text that is not
        /// valid base64 throws FormatException from Convert.FromBase64String.
        /// </summary>
        private string Decode(string data)
        {
            ASCIIEncoding _encoding = new ASCIIEncoding();
            RijndaelManaged rm = new RijndaelManaged();
            // Replace with the real 32-byte key
            byte[] _key = new byte[32];
            // Replace with the real 16-byte initialization vector
            byte[] _iV = new byte[16];

            // Convert into byte array
            byte[] encrypted = Convert.FromBase64String(data);

            // Used to store decrypted data
            byte[] decrypted;

            ICryptoTransform des = rm.CreateDecryptor(_key, _iV);

            // Create a stream containing the encrypted data
            CryptoStream cs = new CryptoStream(new MemoryStream(encrypted), des, CryptoStreamMode.Read);

            // Perform decryption
            decrypted = new byte[encrypted.Length];
            cs.Read(decrypted, 0, decrypted.Length);

            // Trim whitespace from end
            for (long i = decrypted.Length - 1; i > -1; i--)
            {
                // Walks back from the end and turns each trailing zero byte into a space, stopping
                // at the first nonzero byte, so zero bytes inside the text are left alone. For the
                // bytes S, Q, L, 0, 0 this gives "SQL  ", and TrimEnd then gives "SQL".
                if (decrypted[i] != 0) break;
                decrypted[i] = 32;
            }
            // ASCII decoding turns any byte above 127 into '?'. TrimEnd also removes whitespace
            // that was already at the end of the decrypted script.
            return _encoding.GetString(decrypted).TrimEnd();

        }
        /// <summary>
        /// Only builds the FileInfo and does not check whether the file exists. Constructor
        /// failures, such as an invalid path, are rewrapped with the file name in the message.
        /// </summary>
        private FileInfo NewFileInfo(string fileName)
        {
            try
            {
                return new FileInfo(fileName);
            }
            catch (Exception e)
            {
                throw new FatalSystemException("Kunne ikke læse filen med filnavnet '" + fileName + "'.", e);
            }
        }
        /// <summary>
        /// Serves both schema compilation and file validation. Every event it receives becomes a
        /// thrown FatalSystemException, so the first reported problem stops the read.
        /// </summary>
        private static void ValidationCallBack(object sender, System.Xml.Schema.ValidationEventArgs e)
        {
            throw new FatalSystemException("XML Config format fejl: " + e.Message, e.Exception);
        }
        /// <summary>
        /// Reads the schema from a manifest resource of this assembly and decodes the stream as
        /// UTF-16. If no resource has that name, the stream is null and the StreamReader
        /// constructor throws. That failure, like any schema read error, is rewrapped with the
        /// resource name in the message.
        /// </summary>
        private System.Xml.Schema.XmlSchema GetEmbeddedRessource(string resourceName)
        {
            System.Xml.Schema.XmlSchema s;
            using (Stream resourceStream = this.GetType().Assembly.GetManifestResourceStream(resourceName))
            {
                try
                {
                    using (StreamReader namedStreamReader = new StreamReader(resourceStream, System.Text.Encoding.Unicode))
                    {
                        s = XmlSchema.Read(namedStreamReader, new ValidationEventHandler(ValidationCallBack));
                    }
                }
                catch (Exception e)
                {
                    throw new FatalSystemException("Error retrieving from Resources. Tried '" + resourceName + "'\r\n" + e.Message, e);
                }
            }
            return s;
        }
        private XmlDocument ReadXMLFile(string fileName)
        {
            XmlDocument xmlDocument = new XmlDocument();

            XmlSchemaSet schemaSet = new XmlSchemaSet();
            System.Xml.Schema.XmlSchema schemaFile = GetEmbeddedRessource("GARRORIO.Framework.Classes.XMLConfigSchema.xsd");

            schemaSet.Add(schemaFile);
            schemaSet.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);
            // Compiling reports schema errors to ValidationCallBack here, before the configuration
            // file is opened.
            schemaSet.Compile();

            XmlReaderSettings settings = null;
            XmlReader reader = null;

            // If the schema set is empty, no validation or load takes place and an empty
            // XmlDocument is returned.
            if (schemaSet.Count > 0)
            {
                settings = new XmlReaderSettings();
                settings.ValidationType = ValidationType.Schema;
                settings.Schemas.Add(schemaSet);
                settings.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);
                reader = XmlReader.Create(fileName, settings);

                // The file is read twice. The validating reader first reads it to the end so that
                // any schema error throws, and only after that is the document loaded again
                // without validation.
                try
                {
                    while (reader.Read()) ;
                }
                catch (Exception e)
                {
                    // The full exception text, including its stack trace, goes into the message
                    // instead of being attached as the inner exception.
                    throw new FatalSystemException("Fejl i formatet i xml filen:" + fileName + "'\r\n" + e.ToString());
                }
                reader.Close();

                // load the xml document
                xmlDocument.Load(fileName);
            }
            return xmlDocument;
        }
        /// <summary>
        /// fileName is appended right after \SQL under the current working directory, with no
        /// separator added. A caller passing \Tables/t.sql gets &lt;current
        /// dir&gt;\SQL\Tables/t.sql. ExecutePluginConfigXMLFile builds this value as Sti + "/" +
        /// Fil.
        /// </summary>
        public void RunSQLScriptFile(ISQLDatabase database, string fileName)
        {
            FileInfo SQLScriptFileInfo = NewFileInfo(Path.GetFullPath(".") + @"\SQL" + fileName);

            if (SQLScriptFileInfo.Exists)
            {
                string SQLScript;
                SQLScript = Functions.ReadFileContent(SQLScriptFileInfo);
                // The debug message shows the script as it was read from disk, so an .ldvsql file
                // appears here in its encoded form, before Decode runs.
                if (Message != null)
                    Message((int)MessageType.DebugMessage, "[SQL:] (" + SQLScript + ")");
                // The extension test ignores case, so .LDVSQL is decoded too. Files with any other
                // extension run as plain text.
                if (SQLScriptFileInfo.Extension.ToLower() == ".ldvsql")
                    SQLScript = Decode(SQLScript);

                try
                {
                    // A null database is caught inside the try block. It therefore also raises the
                    // info message and leaves as a SQLException that names the file.
                    if (database != null)
                    {
                        database.ExecuteImmediate(SQLScript);
                    }
                    else
                    {
                        throw new SQLException("Der er ingen aktiv database");
                    }
                }
                catch (Exception e)
                {
                    // Any execution failure is reported to listeners and rethrown as SQLException,
                    // with the original exception kept as the inner one.
                    if (Message != null)
                        Message((int)MessageType.InfoMessage, "Kunne ikke køre SQL scriptet i filen '" + SQLScriptFileInfo.FullName + "'.");
                    throw new SQLException("Kunne ikke køre SQL scriptet i filen '" + SQLScriptFileInfo.FullName + "'.", e);
                }
            }
            else
            {
                throw new FatalSystemException("Kunne ikke finde SQL scriptfilen '" + SQLScriptFileInfo.FullName + "'.");
            }
        }
        public void ExecutePluginConfigXMLFile(string xmlFileLocation, ExecutionMode executionMode, ISQLDatabase db)
        {
            // This log line reads db.DataWareHouseType, and the switch below reads it as well, so
            // db must not be null.
            if (Message != null)
                Message((int)MessageType.InfoMessage, "XMLscript (" + executionMode.ToString() + " - " + db.DataWareHouseType.ToString() + "): " + xmlFileLocation);
            XmlDocument xmlDocument = new XmlDocument();
            try
            {
                xmlDocument = ReadXMLFile(xmlFileLocation);
            }
            catch (Exception e)
            {
                throw e;
            }
            string xmlDWType = "";
            // CentralDB and any unlisted type throw NotImplementedException before any script
            // runs.
            switch (db.DataWareHouseType)
            {
                case DataWareHouseType.CentralDB:
                    throw new NotImplementedException();
                case DataWareHouseType.Datamart:
                    xmlDWType = "[@Type='Datamart']";
                    break;
                case DataWareHouseType.EDV:
                    xmlDWType = "[@Type='EDV']";
                    break;
                default:
                    throw new NotImplementedException();
            }
            string executionModeStr = "";
            switch (executionMode)
            {
                // Create selects the Pre, WizardOpdater and Opret groups together. PreUpdate and
                // PostUpdate each select a single group.
                case ExecutionMode.Create:
                    executionModeStr = "[@Navn='Pre' or @Navn='WizardOpdater' or @Navn='Opret']";
                    break;
                case ExecutionMode.PreUpdate:
                    executionModeStr = "[@Navn='Pre']";
                    break;
                case ExecutionMode.PostUpdate:
                    executionModeStr = "[@Navn='WizardOpdater']";
                    break;
                default:
                    throw new NotImplementedException();
            }
            // SelectNodes returns matches in document order, so scripts run in the order they
            // appear in the file and are not sorted by group. When nothing matches, the list is
            // empty and no script runs.
            XmlNodeList sqlEnheder = xmlDocument.SelectNodes("script/Datavarehus" + xmlDWType + "/GruppeNavn" + executionModeStr + "/SQLScript");
            foreach (XmlNode sqlEnhed in sqlEnheder)
            {
                // Each SQLScript element needs both Sti and Fil children. If either is missing,
                // SelectSingleNode returns null and reading InnerText throws
                // NullReferenceException.
                string xmlFileName = sqlEnhed.SelectSingleNode("Sti").InnerText + "/" + sqlEnhed.SelectSingleNode("Fil").InnerText;
                if (Message != null)
                    Message((int)MessageType.ExtendedInfoMessage, "SQLscript: (" + xmlFileName + ")");
                // A failing script throws out of the loop. Later scripts are skipped, while
                // earlier ones have already been executed.
                RunSQLScriptFile(db, xmlFileName);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised with an int message type and a text. Every raise in this class checks for null
        /// first, so when there are no subscribers the messages are dropped.
        /// </summary>
        public event MessageEvent Message;
        #endregion
    }
}
