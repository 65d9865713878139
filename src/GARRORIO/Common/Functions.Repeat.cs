using GARRORIO.Common.Exceptions;
using GARRORIO.Common.Logging;

namespace GARRORIO.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Stateless helpers. Every member except the private GetEmbeddedXML is static.
    /// </summary>
    public sealed class Functions
    {
        public Functions()
        {
        }

        /// <summary>
        /// Gets the object copy.
        /// Denne metode lavet, for at have en form for clone af klasserne i dette bibliotek.
        /// Disse klasser er alle markeret med [Serializable()], da man ikke ønsker at operationer
        /// sker ved direkte reference til disse klasser
        /// </summary>
        /// <param name="objectToBeCloned">The object to be cloned.</param>
        public static object GetObjectCopy(object objectToBeCloned)
        {
            // Deep copy through a BinaryFormatter round trip. Every object in the graph must be
            // [Serializable] or Serialize throws SerializationException; the copy shares no
            // references with the original.
            IFormatter binaryFormatter = new BinaryFormatter();
            MemoryStream memoryStream = new MemoryStream();

            // Null is returned as null without using the formatter.
            if (objectToBeCloned != null)
            {
                binaryFormatter.Serialize(memoryStream, objectToBeCloned);
                // Rewind first, otherwise Deserialize would start reading at the end of what was
                // just written.
                memoryStream.Position = 0;
                objectToBeCloned = binaryFormatter.Deserialize(memoryStream);
                memoryStream.Close();
            }

            return objectToBeCloned;
        }

        /// <summary>
        /// Converts the I list to data set.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="dataSet">The data set.</param>
        /// <param name="newTableName">Name of the new table.</param>
        public static DataSet ConvertIListToDataSet(IList list, DataSet dataSet, string newTableName)
        {
            // A null dataSet gets a new DataSet. An existing table named newTableName is reused
            // and rows are appended to it; a missing one is created and added.
            if (dataSet == null)
            {
                dataSet = new DataSet();
            }

            DataTable dataTable;
            int i = dataSet.Tables.IndexOf(newTableName);
            if (i > -1)
            {
                dataTable = dataSet.Tables[i];
            }
            else
            {
                dataTable = new DataTable(newTableName);
                dataSet.Tables.Add(dataTable);
            }

            // Columns come from the first item only. Later items must have no Hashtable keys or
            // properties beyond the table's columns, or CreateRow throws ArgumentException. An
            // empty list adds no columns and no rows.
            for (int j = 0; j < list.Count; j++)
            {
                var tempKat = list[j];
                if (j == 0)
                {
                    CreateColumns(tempKat, dataTable);
                }

                // Vi tillader DBNull på datakolonnerne
                foreach (DataColumn column in dataTable.Columns)
                {
                    // This also covers columns a reused table already had. It repeats for every
                    // item, although the columns only change on the first.
                    column.AllowDBNull = true;
                }
                CreateRow(tempKat, dataTable);
            }
            return dataSet;
        }

        /// <summary>
        /// Creates the columns.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="dataTable">The data table.</param>
        private static void CreateColumns(object obj, DataTable dataTable)
        {
            // Matches on the simple type name, so a class derived from Hashtable takes the
            // property branch below.
            if (obj.GetType().Name == typeof(Hashtable).Name)
            {
                var propertyInfos = (obj as Hashtable).GetEnumerator();
                while (propertyInfos.MoveNext())
                {
                    //oprettelse af en datakolonne og tilføje den kolonne til datatabellen
                    DataColumn column = new DataColumn();
                    // Hashtable values must be non-null, since GetType on a null value throws
                    // NullReferenceException. DBNull marks an unknown value.
                    if (propertyInfos.Value.GetType().Name != typeof(DBNull).Name)
                    {
                        // The type of the first item's value fixes the column type. Later values
                        // must be convertible to it, or the row assignment throws
                        // ArgumentException.
                        column.DataType = propertyInfos.Value.GetType();
                    }
                    else
                    {
                        // vi kender ikke typen, da vi endnu ikke har værdier, opretter som object, og disse kontrolleres senere i CreateRow
                        column.DataType = typeof(object);
                    }
                    column.ColumnName = propertyInfos.Key.ToString();
                    // If a column with this name already exists, it is kept with its original
                    // type.
                    if (!dataTable.Columns.Contains(column.ColumnName))
                    {
                        dataTable.Columns.Add(column);
                    }
                }
            }
            else
            {
                // Public properties only, each becoming a column of the property's type.
                // DataColumn rejects a Nullable<T> type with NotSupportedException.
                PropertyInfo[] tempInfo = obj.GetType().GetProperties();
                foreach (var t in tempInfo)
                {
                    //oprettelse af en datakolonne og tilføje den kolonne til datatabellen
                    string columnName = t.Name;
                    if (!dataTable.Columns.Contains(columnName))
                    {
                        DataColumn column = new DataColumn();
                        column.DataType = t.PropertyType;
                        column.ColumnName = columnName;
                        dataTable.Columns.Add(column);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the row.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="dataTable">The data table.</param>
        private static void CreateRow(object obj, DataTable dataTable)
        {
            // The row gets the table's schema but only becomes part of the table through Rows.Add
            // at the end.
            DataRow row = dataTable.NewRow();
            if (obj.GetType().Name == typeof(Hashtable).Name)
            {
                var propertyInfos = (obj as Hashtable).GetEnumerator();
                while (propertyInfos.MoveNext())
                {
                    // Every key must already be a column name, otherwise the indexer throws
                    // ArgumentException.
                    row[propertyInfos.Key.ToString()] = propertyInfos.Value;
                }
            }
            else
            {
                PropertyInfo[] tempInfo = obj.GetType().GetProperties(); ;
                // for hver propertyInfo: sæt den i en datarow
                foreach (var propertyInfo in tempInfo)
                {
                    string propertName = propertyInfo.Name;
                    // Null properties are left out, so their cells keep the column default (DBNull
                    // unless a default is set). For non-null values the getter runs twice.
                    if (propertyInfo.GetValue(obj, null) != null)
                    {
                        var tempValue = propertyInfo.GetValue(obj, null);
                        if (tempValue.ToString() != "Windows")
                        {
                            tempValue.ToString();
                        }
                        row[propertName] = tempValue;
                    }
                }
            }

            // når alle propertyInfo's er indsat i datarow, da indsæt denne i datatabellen
            dataTable.Rows.Add(row);
        }

        /// <summary>
        /// Set normal cursor on form
        /// </summary>
        /// <param name="form">Formen</param>
        /// <param name="doEvents">Do DoEvents - only in GUI mode</param>
        public static void SetNormalCursor( Form form, bool doEvents )
        {
            // DoEvents pumps pending window messages so the cursor change shows before a blocking
            // operation. It also lets queued user input run re-entrantly.
            form.Cursor = Cursors.Default;
            if ( doEvents )
            {
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Set normal cursor on form
        /// </summary>
        /// <param name="form">Formen</param>
        public static void SetNormalCursor( Form form )
        {
            // The short overloads always pump messages.
            SetNormalCursor( form, true );
        }

        /// <summary>
        /// Set wait cursor on form
        /// </summary>
        /// <param name="form">Formen</param>
        public static void SetWaitCursor( Form form )
        {
            SetWaitCursor( form, true );
        }

        /// <summary>
        /// Set wait cursor on form
        /// </summary>
        /// <param name="form">Formen</param>
        /// <param name="doEvents">Do DoEvents - only in GUI mode</param>
        public static void SetWaitCursor( Form form, bool doEvents )
        {
            form.Cursor = Cursors.WaitCursor;
            if ( doEvents )
            {
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Gets the embedded XML.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <param name="resourceName">Name of the resource.</param>
        private XmlDocument GetEmbeddedXML(Assembly assembly, string resourceName)
        {
            // Reads the resource as UTF-16 (Encoding.Unicode) unless a byte order mark says
            // otherwise. A missing resource gives a null stream; StreamReader's
            // ArgumentNullException is then wrapped in FatalSystemException like any other load
            // error.
            var xmlDocument = new XmlDocument();
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                try
                {
                    using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.Unicode))
                    {
                        xmlDocument.Load(reader);
                    }
                }
                catch ( Exception exception )
                {
                    throw new FatalSystemException( "Error retrieving from Resources. Tried '" + resourceName + "'\r\n" + exception.Message, exception );
                }
            }

            return xmlDocument;
        }

        /// <summary>
        /// Gets the embedded bitmap.
        /// </summary>
        /// <param name="resourceName">Name of the resource.</param>
        public static Bitmap GetEmbeddedBitmap( string resourceName )
        {
            // GetExecutingAssembly is the assembly holding Functions, not the caller's. Resources
            // of other assemblies need the two-argument overload.
            return GetEmbeddedBitmap( Assembly.GetExecutingAssembly(), resourceName );
        }

        /// <summary>
        /// Gets the embedded bitmap.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <param name="resourceName">Name of the resource.</param>
        public static Bitmap GetEmbeddedBitmap( Assembly assembly, string resourceName )
        {
            // Returns null when no resource has exactly this case-sensitive manifest name. That
            // case ends in the FatalSystemException after the block.
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream != null)
                {
                    stream.Position = 0;
                    {
                        try
                        {
                            // Copying into a new Bitmap detaches the image from the stream.
                            // Image.FromStream otherwise needs the stream open for the image's
                            // lifetime, and the using disposes it on return.
                            return new Bitmap(Image.FromStream(stream));
                        }
                        catch ( Exception exception )
                        {
                            throw new FatalSystemException( "Error retrieving from Resources. Tried '" + resourceName + "'\r\n" + exception.Message, exception );
                        }
                    }
                }

                throw new FatalSystemException( "Error retrieving from Resources. Tried '" + resourceName + "'\r\n" );
            }
        }

        /// <summary>
        /// Gets the embedded ressource.
        /// </summary>
        /// <param name="resourceName">Name of the resource.</param>
        public static string GetEmbeddedRessource( string resourceName )
        {
            // The resource is looked up in this assembly and decoded as UTF-8 unless a byte order
            // mark says otherwise. A missing resource surfaces as a wrapped ArgumentNullException
            // from StreamReader.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                var retVal = string.Empty;
                try
                {
                    using (var sr = new StreamReader( stream ))
                    {
                        retVal = sr.ReadToEnd();
                    }
                }
                catch ( Exception exception )
                {
                    throw new Exception( "Error retrieving from Resources. Tried '" + resourceName + "'\r\n" + exception.Message, exception );
                }

                return retVal;
            }
        }

        /// <summary>
        /// Downloads the URL.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="outputfilename">The outputfilename.</param>
        /// <param name="credentials">The credentials.</param>
        /// <param name="estimatedFileSize">Estimated size of the file.</param>
        /// <param name="progressBar">The progress bar.</param>
        /// <param name="errorProvider">The error provider.</param>
        public static void DownloadURL(string url, string outputfilename, ICredentials credentials, int estimatedFileSize, ProgressBar progressBar, ErrorProvider errorProvider)
        {
            // GetResponse throws WebException for error status codes, so the non-OK branch only
            // sees other non-200 responses.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Credentials = credentials;
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            // Clears any earlier error before the new result is shown.
            errorProvider?.SetError(progressBar, "");
            if ( response.StatusCode != HttpStatusCode.OK )
            {
                // With an ErrorProvider, the failure is only shown on the progress bar and the
                // method returns. Without one, it throws CouldNotConnectException.
                if ( errorProvider != null )
                {
                    errorProvider.SetError( progressBar, "Uventet retur værdi fra kald af download URL: " + response.StatusDescription );
                }
                else
                {
                    throw new CouldNotConnectException("Uventet retur værdi fra kald af download URL: " + response.StatusDescription);
                }
            }
            else
            {
                var responseStream = response.GetResponseStream();
                var reader = new BinaryReader( responseStream );
                // A relative outputfilename is resolved against the current working directory.
                string filename = Path.GetFullPath( outputfilename );
                string outputDirectory = Path.GetDirectoryName( filename );
                if ( !Directory.Exists( outputDirectory ) )
                {
                    Directory.CreateDirectory( outputDirectory );
                }
                WebClient webClient = new WebClient()
                {
                    Credentials = credentials
                };

                webClient.DownloadFile( url, filename );
                // FileMode.Create truncates the file, so its final content is what is copied from
                // the response stream below.
                var writer = new FileStream( filename, FileMode.Create );
                int bufferSize = 256;
                byte[] buffer = new byte[ bufferSize ];
                int iBytesRead = reader.Read( buffer, 0, bufferSize );
                int index = 0;
                // estimatedFileSize is in bytes, and maxIndex is the expected number of 256-byte
                // reads. Example: 10000 bytes gives maxIndex 39, and the 21st chunk sets the bar
                // to Maximum * 20 / 39, about 51 %. The ratio is capped at 1; an estimate under
                // 256 gives maxIndex 0, and the bar goes straight to Maximum.
                int maxIndex = estimatedFileSize / bufferSize;
                while ( iBytesRead > 0 )
                {
                    if ( progressBar != null )
                    {
                        // index is read before it is incremented, so the first chunk shows 0. The
                        // cast truncates toward zero.
                        progressBar.Value = (int)( progressBar.Maximum * ( maxIndex > 0 ? Math.Min( (double)index++ / maxIndex, 1 ) : 1 ) );
                    }
                    writer.Write( buffer, 0, iBytesRead );
                    // Read may return fewer than bufferSize bytes. Only iBytesRead bytes are
                    // written, and a result of 0 ends the loop.
                    iBytesRead = reader.Read( buffer, 0, bufferSize );
                }
                writer.Flush();
                writer.Close();

                reader.Close();
                responseStream.Close();
            }
        }

        /// <summary>
        /// Writes the message to the console.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void Writeline(string message)
        {
            // Flushes after every line so output appears at once, even when redirected.
            Console.WriteLine(message);
            Console.Out.Flush();
        }

        /// <summary>
        /// Here message is a composite format string ({0}, {1}, ...), so literal braces must be
        /// doubled. The single-argument overload prints message as is.
        /// </summary>
        public static void Writeline(string message, object arg1)
        {
            Console.WriteLine(message, arg1);
            Console.Out.Flush();
        }

        public static void Writeline(string message, object arg1, object arg2)
        {
            Console.WriteLine(message, arg1, arg2);
            Console.Out.Flush();
        }

        public static void Writeline(string message, object arg1, object arg2, object arg3)
        {
            Console.WriteLine(message, arg1, arg2, arg3);
            Console.Out.Flush();
        }

        /// <summary>
        /// Gets the value of a key from a hashtable
        /// </summary>
        /// <param name="hashTable">The hash table.</param>
        /// <param name="strKey">The STR key.</param>
        public static object GetHashTableValue(Hashtable hashTable, string strKey)
        {
            // Linear scan matching Key.ToString() ordinally and case-sensitively, so a non-string
            // key matches its text form (an int key 5 matches "5"). If several keys share the same
            // text, enumeration order decides which is found. A missing key and a key holding null
            // both give null.
            var hashTableEnumerator = hashTable.GetEnumerator();
            while ( hashTableEnumerator.MoveNext() )
            {
                if ( hashTableEnumerator.Key.ToString() == strKey )
                {
                    return hashTableEnumerator.Value;
                }
            }
            return null;
        }
        /// <summary>
        /// Gets the value of a key from a hashtable
        /// if incorrect or null value, then return a empty string
        /// </summary>
        /// <param name="hashTable">The hash table.</param>
        /// <param name="strKey">The STR key.</param>
        public static string GetHashTableValueAsString(Hashtable hashTable, string strKey)
        {
            var value = GetHashTableValue(hashTable, strKey);
            if (value != null)
            {
                try
                {
                    // DBNull becomes "", just like a missing key.
                    if (value.GetType() == DBNull.Value.GetType())
                    {
                        return "";
                    }

                    return value.ToString();
                }
                catch ( Exception exception )
                {
                    throw exception;
                }
            }
            
            return "";
        }

        /// <summary>
        /// Gets the value of a key from a hashtable
        /// if incorrect or null value, then return 0
        /// </summary>
        /// <param name="hashTable">The hash table.</param>
        /// <param name="strKey">The STR key.</param>
        public static float GetHashTableValueAsFloat(Hashtable hashTable, string strKey)
        {
            var value = GetHashTableValue(hashTable, strKey);
            if (value != null)
            {
                try
                {
                    // Parses the text with the current culture. Only DBNull falls back to 0; any
                    // other unparsable value is rethrown.
                    return float.Parse(value.ToString());
                }
                catch ( Exception exception )
                {
                    if ( value.GetType() == DBNull.Value.GetType() )
                    {
                        return 0;
                    }
                    throw exception;
                }
            }
            return 0;
        }

        /// <summary>
        /// Gets the value of a key from a hashtable
        /// if incorrect or null value, then return a emtpy guid
        /// </summary>
        /// <param name="hashTable">The hash table.</param>
        /// <param name="strKey">The STR key.</param>
        public static Guid GetHashTableValueAsGuid(Hashtable hashTable, string strKey)
        {
            var value = GetHashTableValue(hashTable, strKey);
            if (value != null)
            {
                try
                {
                    // This is an unboxing cast, so the stored value must itself be a Guid. A Guid
                    // string or byte array throws InvalidCastException, which is rethrown; DBNull
                    // gives Guid.Empty.
                    return (Guid) value;
                }
                catch ( Exception exception )
                {
                    if ( value.GetType() == DBNull.Value.GetType() )
                    {
                        return Guid.Empty;
                    }
                    throw exception;
                }
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Gets the value of a key from a hashtable
        /// if incorrect or null value, then return the null date
        /// </summary>
        /// <param name="hashTable">The hash table.</param>
        /// <param name="strKey">The STR key.</param>
        public static DateTime GetHashTableValueAsDateTime(Hashtable hashTable, string strKey)
        {
            var value = GetHashTableValue(hashTable, strKey);
            if (value != null)
            {
                try
                {
                    // Same unboxing rule: only a stored DateTime works, and a date string is
                    // rethrown as InvalidCastException.
                    return (DateTime)value;
                }
                catch ( Exception exception )
                {
                    if ( value.GetType() == DBNull.Value.GetType() )
                    {
                        return Const.NullDate;
                    }
                    throw exception;
                }
            }

            return Const.NullDate;
        }

        /// <summary>
        /// Gets the value of a key from a hashtable
        /// if incorrect or null value, then return a 0 double
        /// </summary>
        /// <param name="hashTable">The hash table.</param>
        /// <param name="strKey">The STR key.</param>
        public static double GetHashTableValueAsDouble(Hashtable hashTable, string strKey)
        {
            var value = GetHashTableValue(hashTable, strKey);
            if (value != null)
            {
                try
                {
                    // Parses with the current culture. Example: under da-DK, "1,5" gives 1.5,
                    // while "1.5" gives 15 because "." is the group separator there.
                    return double.Parse(value.ToString());
                }
                catch ( Exception exception )
                {
                    if ( value.GetType() == DBNull.Value.GetType() )
                    {
                        return 0;
                    }

                    throw exception;
                }
            }

            return 0;
        }

        /// <summary>
        /// Gets the value of a key from a hashtable
        /// if incorrect or null value, then return a 0 decimal
        /// </summary>
        /// <param name="hashTable">The hash table.</param>
        /// <param name="strKey">The STR key.</param>
        public static decimal GetHashTableValueAsDecimal(Hashtable hashTable, string strKey)
        {
            var value = GetHashTableValue(hashTable, strKey);
            if (value != null)
            {
                try
                {
                    // Same culture rule as the double variant.
                    return decimal.Parse( value.ToString() );
                }
                catch ( Exception exception )
                {
                    if ( value.GetType() == DBNull.Value.GetType() )
                    {
                        return 0;
                    }

                    throw exception;
                }
            }

            return 0;
        }

        /// <summary>
        /// Gets the value of a key from a hashtable
        /// if incorrect or null value, then return false
        /// </summary>
        /// <param name="hashTable">The hash table.</param>
        /// <param name="strKey">The STR key.</param>
        public static bool GetHashTableValueAsBool(Hashtable hashTable, string strKey)
        {
            var value = GetHashTableValue(hashTable, strKey);
            if (value != null)
            {
                try
                {
                    // bool.Parse accepts only "True" or "False", in any case and with surrounding
                    // whitespace. "1" or "0" throws FormatException, which is rethrown.
                    return bool.Parse(value.ToString());
                }
                catch ( Exception exception )
                {
                    if ( value.GetType() == DBNull.Value.GetType() )
                    {
                        return false;
                    }

                    throw exception;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the value of a key from a hashtable
        /// if incorrect or null value, then return a 0
        /// </summary>
        /// <param name="hashTable">The hash table.</param>
        /// <param name="strKey">The STR key.</param>
        public static int GetHashTableValueAsInt(Hashtable hashTable, string strKey)
        {
            var value = GetHashTableValue(hashTable, strKey);
            if (value != null)
            {
                try
                {
                    // A value with a decimal part or outside the int range throws and is rethrown;
                    // only DBNull gives 0.
                    return int.Parse(value.ToString());
                }
                catch ( Exception exception )
                {
                    if ( value.GetType() == DBNull.Value.GetType() )
                    {
                        return 0;
                    }

                    throw exception;
                }
            }

            return 0;
        }

        /// <summary>
        /// Replaces each #PropertyName# in the SQL with the value of the object's readable property
        /// </summary>
        /// <param name="strSQL">The STR SQL.</param>
        /// <param name="parameterObject">The parameter object.</param>
        public static string AddSQLParameterObject(string strSQL, object parameterObject)
        {
            // Null or empty SQL is returned unchanged; otherwise parameterObject must be non-null.
            string retStr = strSQL;
            if (!string.IsNullOrEmpty(retStr))
            {
                var propertyInfos = parameterObject.GetType().GetProperties();

                foreach (var propertyInfo in propertyInfos)
                {
                    if (propertyInfo.CanRead)
                    {
                        // The test runs from the property type's side, so properties typed object,
                        // IComparable or a Nullable of these types also pass. The runtime value
                        // then picks the conversion, and a value of any other type leaves its
                        // placeholder untouched.
                        if (propertyInfo.PropertyType.IsAssignableFrom(typeof(string))
                            || propertyInfo.PropertyType.IsAssignableFrom(typeof(bool))
                            || propertyInfo.PropertyType.IsAssignableFrom(typeof(DateTime))
                            || propertyInfo.PropertyType.IsAssignableFrom(typeof(int)))
                        {
                            // Replacements run in property order on the text built so far. A value
                            // containing another "#Name#" is therefore itself replaced if that
                            // property comes later.
                            retStr = AddSQLParameterObject(retStr, "#" + propertyInfo.Name + "#", propertyInfo.GetValue(parameterObject, null)); 
                        }
                        
                    }
                }
            }
            return retStr;
        }

        /// <summary>
        /// Replaces a string with a null assumption
        /// </summary>
        /// <param name="strSQL">The STR SQL.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="parameterValue">The parameter value.</param>
        public static string AddSQLParameterObject(string strSQL, string parameterName, object parameterValue)
        {
            if (parameterValue == null)
            {
                // A null value becomes the empty string.
                strSQL = AddSQLParameter(strSQL, parameterName, "");
            }
            else if (typeof (bool).IsAssignableFrom(parameterValue.GetType()))
            {
                strSQL = AddSQLParameterBoolean(strSQL, parameterName, (bool) parameterValue);
            }
            else if (typeof(DateTime).IsAssignableFrom(parameterValue.GetType()))
            {
                strSQL = AddSQLParameter(strSQL, parameterName, (DateTime)parameterValue);
            }
            else if (typeof(int).IsAssignableFrom(parameterValue.GetType()))
            {
                strSQL = AddSQLParameter(strSQL, parameterName, parameterValue.ToString());
            }
            else if (typeof(string).IsAssignableFrom(parameterValue.GetType()))
            {
                strSQL = AddSQLParameter(strSQL, parameterName, parameterValue.ToString());
            }
            return strSQL;
        }

        /// <summary>
        /// Replaces a string with a replacement string
        /// </summary>
        /// <param name="strSQL">The STR SQL.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="parameterValue">The parameter value.</param>
        public static string AddSQLParameter(string strSQL, string parameterName, string parameterValue)
        {
            // Only single quotes are doubled; any surrounding quotes must already be in the SQL
            // text around the placeholder. A null parameterValue throws NullReferenceException.
            parameterValue = parameterValue.Replace("'", "''");
            // string.Replace is ordinal and case-sensitive, and replaces every occurrence.
            strSQL = strSQL.Replace(parameterName, parameterValue);
            return strSQL;
        }
        
        /// <summary>
        /// Replaces a boolean string with a replacement string
        /// </summary>
        /// <param name="strSQL">The STR SQL.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="parameterValue">if set to <c>true</c> [parameter value].</param>
        public static string AddSQLParameter( string strSQL, string parameterName, bool parameterValue )
        {
            return AddSQLParameterBoolean( strSQL, parameterName, parameterValue );
        }
        
        /// <summary>
        /// Replaces a datetime string with a replacement string
        /// </summary>
        /// <param name="strSQL">The STR SQL.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="parameterValue">The parameter value.</param>
        public static string AddSQLParameter( string strSQL, string parameterName, DateTime parameterValue )
        {
            return AddSQLParameterDatetime( strSQL, parameterName, parameterValue );
        }
        
        /// <summary>
        /// Replaces a int string with a replacement string
        /// </summary>
        /// <param name="strSQL">The STR SQL.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="parameterValue">The parameter value.</param>
        public static string AddSQLParameter( string strSQL, string parameterName, int parameterValue )
        {
            return AddSQLParameter( strSQL, parameterName, parameterValue.ToString() );
        }
        
        /// <summary>
        /// Replaces a boolean value with a sql valid value
        /// </summary>
        /// <param name="strSQL">The STR SQL.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="parameterValue">if set to <c>true</c> [parameter value].</param>
        public static string AddSQLParameterBoolean( string strSQL, string parameterName, bool parameterValue )
        {
            // true gives "1" and false gives "0", both written without quotes.
            string result = "1";
            if (!parameterValue)
            {
                result = "0";
            }
            strSQL = strSQL.Replace(parameterName, result);
            return strSQL;
        }

        /// <summary>
        /// Replaces a datetime value with a sql valid value
        /// </summary>
        /// <param name="strSQL">The STR SQL.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="parameterValue">The parameter value.</param>
        public static string AddSQLParameterDatetime( string strSQL, string parameterName, DateTime parameterValue )
        {
            if ( parameterValue == DateTime.MinValue )
            {
                // DBNull.Value.ToString() is the empty string, so DateTime.MinValue just removes
                // the placeholder.
                strSQL = strSQL.Replace( parameterName, DBNull.Value.ToString() );
            }
            else
            {
                // 24-hour clock, no fractional seconds, no quotes added. In a custom format, ':'
                // is the current culture's time separator, not a literal colon.
                string result = string.Format("{0:yyyy-MM-dd HH:mm:ss}", parameterValue);
                strSQL = strSQL.Replace( parameterName, result );
            }
            return strSQL;
        }


        /// <summary>
        /// Reads the file content.
        /// </summary>
        /// <param name="file">The file.</param>
        public static string ReadFileContent(FileInfo file)
        {
            try
            {
                string retVal = "";
                // FileInfo.ToString gives the path as originally passed, so a relative path is
                // taken against the current directory. Text is decoded with Encoding.Default
                // unless a byte order mark says otherwise.
                var sr = new StreamReader(file.ToString(), Encoding.Default);
                retVal = sr.ReadToEnd();
                sr.Close();
                return retVal;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as FatalSystemException with the full path.
                throw new FatalSystemException("Kunne ikke læse indholdet af filen '" + file.FullName + "'.", ex);
            }
        }

        /// <summary>
        /// Compares Windows account names case-insensitively after mapping Danish names of the
        /// built-in accounts to English and unifying spelling variants. Example: "NT
        /// AUTHORITY\Netværkstjeneste" and "nt authority\Network Service" both become "NT
        /// AUTHORITY\NETWORKSERVICE" and compare equal. Null arguments throw
        /// NullReferenceException.
        /// </summary>
        public static bool CompareADAccountNames(string accountName1, string accountName2)
        {
            string temp1 = accountName1.ToUpper().Replace("\\NETVÆRKSTJENESTE", "\\NETWORKSERVICE").Replace("\\LOKALT SYSTEM", "\\SYSTEM").Replace("\\LOKAL TJENESTE", "\\LOCAL SERVICE");
            string temp2 = accountName2.ToUpper().Replace("\\NETVÆRKSTJENESTE", "\\NETWORKSERVICE").Replace("\\LOKALT SYSTEM", "\\SYSTEM").Replace("\\LOKAL TJENESTE", "\\LOCAL SERVICE");
            // This runs after the Danish mapping, so both languages end up in the same spelling.
            temp1 = temp1.ToUpper().Replace("\\NETWORK SERVICE", "\\NETWORKSERVICE").Replace("\\LOCALSYSTEM", "\\SYSTEM").Replace("\\LOCAL SYSTEM", "\\SYSTEM").Replace("\\LOCAL SERVICE", "\\LOCAL SERVICE");
            temp2 = temp2.ToUpper().Replace("\\NETWORK SERVICE", "\\NETWORKSERVICE").Replace("\\LOCALSYSTEM", "\\SYSTEM").Replace("\\LOCAL SYSTEM", "\\SYSTEM").Replace("\\LOCAL SERVICE", "\\LOCAL SERVICE");

            // Bare names without a domain, e.g. "LocalSystem", are expanded to the NT AUTHORITY
            // form so they equal the qualified name.
            if (temp1.IndexOf("/") == -1)
            {
                switch (temp1.ToUpper())
                {
                    case "LOCALSERVICE":
                        temp1 = "NT AUTHORITY\\LOCAL SERVICE";
                        break;
                    case "LOCALSYSTEM":
                        temp1 = "NT AUTHORITY\\SYSTEM";
                        break;
                    case "NETWORKSERVICE":
                        temp1 = "NT AUTHORITY\\NETWORKSERVICE";
                        break;
                }
            }

            if (temp2.IndexOf("/") == -1)
            {
                switch (temp2.ToUpper())
                {
                    case "LOCALSERVICE":
                        temp2 = "NT AUTHORITY\\LOCAL SERVICE";
                        break;
                    case "LOCALSYSTEM":
                        temp2 = "NT AUTHORITY\\SYSTEM";
                        break;
                    case "NETWORKSERVICE":
                        temp2 = "NT AUTHORITY\\NETWORKSERVICE";
                        break;
                }
            }

            return temp1.ToUpper() == temp2.ToUpper();
        }

        /// <summary>
        /// Parses the bool.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="defaultValue">defaultValue</param>
        public static bool ParseBool(string value, bool defaultValue)
        {
            // Null or empty returns defaultValue. Otherwise only "true" or "false" (any case,
            // trimmed) is accepted, and anything else throws the GARRORIO FormatException.
            var retVal = defaultValue;
            try
            {
                if (!string.IsNullOrEmpty(value))
                {
                    retVal = bool.Parse(value);
                }
            }
            catch (ArgumentException)
            {
            }
            catch (FormatException fe)
            {
                throw new GARRORIO.Common.Exceptions.FormatException("Værdien \"" + value + "\" kan ikke parses til enten true eller false.", fe);
            }
            return retVal;
        }

        /// <summary>
        /// Parses the bool.
        /// </summary>
        /// <param name="value">The value.</param>
        public static bool ParseBool(string value)
        {
            // An empty or null value counts as true here.
            return ParseBool(value, true);
        }

        /// <summary>
        /// Gets the version number main parts.
        /// </summary>
        /// <param name="versionNo">The version no.</param>
        public static string GetVersionNoMainParts(string versionNo)
        {
            string retVal = string.Empty;

            if (!string.IsNullOrEmpty(versionNo))
            {
                string[] versionNoParts = versionNo.Split(new char[] { '.' });
                if (versionNoParts.Length > 2)
                {
                    retVal = versionNoParts[0] + "." + versionNoParts[1];
                }
                else
                {
                    retVal = versionNo;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Appends some data content to a given data content file
        /// </summary>
        /// <param name="dataContent">The data content.</param>
        /// <param name="fileFullName">Full name of the file.</param>
        public static void AppendDataToFile(string dataContent, string fileFullName)
        {
            // A null or empty file name does nothing.
            if (string.IsNullOrEmpty(fileFullName))
            {
                return;
            }
            
            try
            {
                var activeAppDir = AppDomain.CurrentDomain.BaseDirectory;
                // Relative names resolve against the application base directory, not the current
                // working directory as in ReadFileContent.
                if (!Path.IsPathRooted(fileFullName))

                {
                    fileFullName = Path.Combine(activeAppDir, fileFullName);
                }
                fileFullName = Path.GetFullPath(fileFullName);
                string outputDirectory = Path.GetDirectoryName( fileFullName );
                if ( !Directory.Exists( outputDirectory ) )
                {
                    Directory.CreateDirectory(outputDirectory);
                }
                // AppendText creates the file if needed and writes UTF-8; WriteLine adds a line
                // break after each entry.
                using (var sw = System.IO.File.AppendText(fileFullName))
                {
                    sw.WriteLine(dataContent);
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                // Errors only go to the console, so callers never see a failed write.
                Console.WriteLine("FEJL ifm udskrivning til fil: \"" + fileFullName + "\"; " + e.Message);
            }

        }
    }
}
