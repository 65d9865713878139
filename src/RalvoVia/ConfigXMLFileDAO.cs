/*
 * Reads a plugin's XML script configuration, validates it against an XSD embedded in the assembly,
 * picks the SQL script entries that match a warehouse type and execution mode, and runs each
 * referenced script file against a database. ExecutePluginConfigXMLFile drives the flow.
 * ReadXMLFile returns the validated document, the two switches build an XPath filter, and
 * RunSQLScriptFile resolves each script under ScriptFolder, decoding .ldvsql files through Decode.
 * Progress and errors go out through the Message event with a numeric level, and failures are
 * raised as FatalSystemException or SQLException.
 */
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;

namespace RalvoVia
{
    public class ConfigXMLFileDAO : IConfigXMLFileDAO
    {
        /// <summary>
        /// Raised with a level and a text: 1 for main steps and errors, 2 and 3 for more detail,
        /// negative levels for failures. NewFileInfo, ValidationCallBack and the error paths raise
        /// it without a null check, so a handler must be attached before any of them run.
        /// </summary>
        public event MessageEvent Message;

        public ConfigXMLFileDAO() { }

        /// <summary>
        /// Root folder for script lookup. RunSQLScriptFile reads from its SQL subfolder, so this
        /// must be set before any script runs.
        /// </summary>
        public string ScriptFolder {get; set;}

        //--------------------------------------------------------------------------------
        private string Decode(string data)
        {
            // Turns Base64 text into ASCII text by decrypting it with a Rijndael decryptor built
            // from the key and IV buffers below. Input that is not valid Base64 throws
            // FormatException from Convert before any decryption.
            System.Text.ASCIIEncoding ae = new ASCIIEncoding();
            RijndaelManaged rm = new RijndaelManaged();
            byte[] key = new byte[32];
            byte[] iv = new byte[16];
            byte[] _strEncryptData = Convert.FromBase64String(data);
            byte[] decryptedValue;
            ICryptoTransform ict = rm.CreateDecryptor(key, iv);
            CryptoStream decryptStream = new CryptoStream(new MemoryStream(_strEncryptData), ict, CryptoStreamMode.Read);
            // The output buffer is sized to the ciphertext, which is never shorter than the
            // plaintext, so whatever the single Read does not fill stays as zero bytes.
            decryptedValue = new byte[_strEncryptData.Length];
            decryptStream.Read(decryptedValue, 0, decryptedValue.Length);
            // Walks back from the end and turns trailing zero bytes into spaces, stopping at the
            // first non-zero byte. TrimEnd then strips those spaces together with any trailing
            // whitespace of the text itself. For example, bytes 'A','B',0,0 become "AB".
            for (long i = decryptedValue.Length - 1; i > -1; i--)
            {
                if (decryptedValue[i] != 0)
                {
                    break;
                }
                decryptedValue[i] = 32;
            }
            return ae.GetString(decryptedValue).TrimEnd();
        }

        /// <summary>
        /// Reports an invalid path at level 1 and rethrows it as FatalSystemException with the
        /// original exception inside. It does not check that the file exists; RunSQLScriptFile
        /// tests Exists itself.
        /// </summary>
        private FileInfo NewFileInfo(string fileName)
        {
            try
            {
                return new FileInfo(fileName);
            }
            catch (Exception fie)
            {
                Message(1, "Kunne ikke læse filen med filnavnet '" + fileName + "'.\r\n" + fie.ToString());
                throw new FatalSystemException("Kunne ikke læse filen med filnavnet '" + fileName + "'.", fie);
            }
        }


        /// <summary>
        /// Shared by schema reading, schema compilation and document validation. It turns any event
        /// it receives, whatever its severity, into a FatalSystemException, so the first problem
        /// stops processing.
        /// </summary>
        private void ValidationCallBack(object sender, ValidationEventArgs e)
        {
            Message(1, "XML Config format fejl: " + e.Message);
            throw new FatalSystemException("XML Config format fejl: " + e.Message, e.Exception);
        }


        /// <summary>
        /// Loads a schema from the assembly's manifest resources. An unknown name yields a null
        /// stream, and the StreamReader constructor then fails inside the try, so the caller gets a
        /// FatalSystemException naming the resource.
        /// </summary>
        private XmlSchema GetEmbeddedRessource(string resourceName)
        {
            XmlSchema _xmlSchema = null;
            Stream _stream = GetType().Assembly.GetManifestResourceStream(resourceName);
            using (_stream)
            {
                try
                {
                    // The resource is read as UTF-16 text, although a byte order mark in the
                    // stream takes precedence.
                    using (StreamReader _sr = new StreamReader(_stream, System.Text.Encoding.Unicode))
                    {
                        _xmlSchema = XmlSchema.Read(_sr, ValidationCallBack);
                    }
                }
                catch (Exception _e)
                {
                    throw new FatalSystemException("Error retrieving from Resources. Tried '" + resourceName + "'\r\n" + _e.Message, _e);
                }
            }
            return _xmlSchema;
        }

        /// <summary>
        /// Validates the file in one streaming pass and only afterwards loads it into the
        /// XmlDocument, so the file is opened twice and a returned document has passed the schema.
        /// </summary>
        private XmlDocument ReadXMLFile(string fileName)
        {
            XmlDocument _xmlDocument = new XmlDocument();

            XmlSchemaSet _schemaSet = new XmlSchemaSet();
            XmlSchema _XmlSchema = GetEmbeddedRessource("RalvoVia.XMLConfigSchema.xsd");
            _schemaSet.Add(_XmlSchema);

            _schemaSet.ValidationEventHandler += ValidationCallBack;
            _schemaSet.Compile();

            XmlReaderSettings _settings = null;
            XmlReader _reader = null;
            // If the schema set is empty, the file is neither validated nor loaded. The caller
            // then gets an empty document, which selects no scripts.
            if (_schemaSet.Count > 0)
            {
                _settings = new XmlReaderSettings();
                _settings.ValidationType = ValidationType.Schema;
                _settings.Schemas.Add(_schemaSet);
                _settings.ValidationEventHandler += ValidationCallBack;

                _reader = XmlReader.Create(fileName, _settings);

                // Reading to the end is what drives validation. The callback's exception is caught
                // here and rethrown with the file name and the full exception text.
                try
                {
                    while (_reader.Read()) ;
                }
                catch (Exception _e)
                {
                    Message(1, "Fejl i formatet i xml filen:" + fileName + "'\r\n" + _e.ToString());
                    throw new FatalSystemException("Fejl i formatet i xml filen:" + fileName + "'\r\n" + _e.ToString());
                }
                _reader.Close();

                _xmlDocument.Load(fileName);
            }
            return _xmlDocument;
        }


        /// <summary>
        /// Combines ScriptFolder, "SQL" and fileName, dropping one leading backslash so
        /// Path.Combine does not treat fileName as rooted. For example, folder C:\pk with \x\a.sql
        /// gives C:\pk\SQL\x\a.sql. A missing file raises FatalSystemException, and any failure to
        /// execute is wrapped in SQLException.
        /// </summary>
        public void RunSQLScriptFile(ISQLDatabase database, string fileName)
        {
            string _fileName = Path.Combine(Path.Combine(this.ScriptFolder, "SQL"), fileName.StartsWith("\\") ? fileName.Substring(1) : fileName);
            FileInfo _fi = NewFileInfo(_fileName);

            if (_fi.Exists)
            {
                string _strSQL = _fi.ReadFileContent();
                if (Message != null)
                {
                    // The text is logged before decoding, so .ldvsql scripts appear here in their
                    // encoded form.
                    Message(3, "[SQL:] (" + _strSQL + ")");
                }
                // Because of ToLower the extension test ignores case. Any other extension runs as
                // plain SQL text.
                if (_fi.Extension.ToLower() == ".ldvsql")
                {
                    _strSQL = Decode(_strSQL);
                }
                try
                {
                    if (database != null)
                    {
                        database.ExecuteImmediate(_strSQL);
                    }
                    else
                    {
                        Message(1, "Der er ingen aktiv database");
                        // Thrown inside the try, so the catch below wraps it again in a
                        // SQLException that names the file.
                        throw new SQLException("Der er ingen aktiv database");
                    }
                }
                catch (Exception _e)
                {
                    Message(1, "Kunne ikke køre SQL scriptet i filen '" + _fi.FullName + "'.");
                    throw new SQLException("Kunne ikke køre SQL scriptet i filen : '" + _fi.FullName + "'.", _e);
                }
            }
            else
            {
                Message(1, "Kunne ikke finde SQL scriptfilen '" + _fi.FullName + "'.");
                throw new FatalSystemException("Kunne ikke finde SQL scriptfilen '" + _fi.FullName + "'.");
            }
        }

        public void ExecutePluginConfigXMLFile(string xmlFileLocation, ExecutionMode executionMode, ISQLDatabase db)
        {
            if (Message != null)
            {
                Message(1, "XMLscript (" + executionMode.ToString() + " - " + db.DataWareHouseType.ToString() + "): " + xmlFileLocation);
            }
            XmlDocument _xmlDoc = new XmlDocument();
            try
            {
                _xmlDoc = ReadXMLFile(xmlFileLocation);
            }
            catch (Exception _e)
            {
                throw _e;
            }

            String _datawarehousePath = "";
            // STADMOpsaetning and any unlisted type throw NotImplementedException before any
            // script runs.
            switch (db.DataWareHouseType)
            {
                case DataWareHouseType.STADMOpsaetning:
                    throw new NotImplementedException(); 
                case DataWareHouseType.Datamart:
                    _datawarehousePath = "[@Type='Datamart']";
                    break;
                case DataWareHouseType.EDV:
                    _datawarehousePath = "[@Type='EDV']";
                    break;
                default:
                    throw new NotImplementedException();
            }
            
            
            
            String _scriptgroupPath = "";

            switch (executionMode)
            {
                case ExecutionMode.All:
                    // All covers the Pre, Opdater and Opret groups in one filter. Any mode other
                    // than All, Pre or Update throws.
                    _scriptgroupPath = "[@Navn='Pre' or @Navn='Opdater' or @Navn='Opret']";
                    break;
                case ExecutionMode.Pre:
                    _scriptgroupPath = "[@Navn='Pre']";
                    break;
                case ExecutionMode.Update:
                    _scriptgroupPath = "[@Navn='Opdater']";
                    break;
                default:
                    throw new NotImplementedException();
            }

            //All SQLScripts are executed

            foreach (XmlNode _node in _xmlDoc.SelectNodes(@"script/Datavarehus" + _datawarehousePath + @"/GruppeNavn" + _scriptgroupPath + @"/SQLScript"))
            {
                // Each SQLScript needs Sti and Fil child elements, joined with a forward slash. If
                // either is missing, SelectSingleNode returns null and this line throws.
                String _execFile = _node.SelectSingleNode("Sti").InnerText + @"/" + _node.SelectSingleNode("Fil").InnerText;
                if (Message != null)
                {
                    Message(2, "SQLscript: (" + _execFile + ")");
                }
                // The first failing script ends the loop, and the scripts before it stay applied
                // unless a transaction wraps the call.
                RunSQLScriptFile(db, _execFile);
            }
        }

        /// <summary>
        /// Runs the same selection inside a transaction on db.Server under the given name. It
        /// commits once all scripts succeed. Otherwise it logs the error and any inner error, rolls
        /// back and rethrows, and this also happens when BeginTransaction itself fails.
        /// </summary>
        public void ExecutePluginConfigXMLFile(string xmlFileLocation, ExecutionMode executionMode, ISQLDatabase db, string transactionName)
        {
            try
            {
                Message(1, "Starting trans=" + transactionName);
                //Batch Transaction started
                db.Server.BeginTransaction(transactionName);

                this.ExecutePluginConfigXMLFile(xmlFileLocation, executionMode, db);

                //Commit
                Message(1, "Commiting trans=" + transactionName);
                db.Server.CommitTransaction(transactionName);
            }
            catch (Exception e)
            {
                ExceptionLogging.Log(e);
                Message(-1, "FEJL: " + e.Message);
                Message(1, "Rolling back trans=" + transactionName);
                if (e.InnerException != null)
                {
                    Message(-2, "FEJL: " + e.InnerException.ToString());
                }
                //RollBack
                db.Server.RollbackTransaction(transactionName);
                throw e;
            }
        } 
    }
}
