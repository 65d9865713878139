using GARRORIO.Common.Exceptions;
using GARRORIO.Common.Interfaces;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace GARRORIO.Common
{
    public sealed class Functions
    {
        public Functions()
        {
        }

        #region methods

        /// <summary>
        /// Returns true if url can be reached with a HTTP GET method and with a HTTP status code lower than 400.
        /// </summary>
        /// <param name="websiteURL">The website URL.</param>
        /// <param name="timeout">The timeout in milliseconds i.e. 300 is 0.3 seconds.</param>
        /// <param name="errorMsg">The error message.</param>
        /// <returns></returns>
        public static bool CheckURLExist(string websiteURL, int timeout, out string errorMsg)
        {
            var result = true;
            errorMsg = string.Empty;
            try
            {
                var httpRequest = WebRequest.Create(new Uri(websiteURL));
                httpRequest.Timeout = timeout;
                using (httpRequest.GetResponse())
                {
                }
            }
            catch (UriFormatException e)
            {
                result = false;
                errorMsg = "URL format fejl : " + e.Message;
            }
            catch (Exception)
            {
                result = false;
                errorMsg = "URL \"" + websiteURL + "\" eksisterer ikke.";
            }

            return result;
        }

        /// <summary>
        /// Gets the known report server urls from the windows registry. If the specified report server url do not exist, this will be added to collection.
        /// </summary>
        /// <param name="defaultReportServerUrl">The default report server url.</param>
        /// <param name="selectedReportServerUrl">The selected report server URL.</param>
        /// <returns></returns>
        public static List<string> GetReportServerUrls(string defaultReportServerUrl, string selectedReportServerUrl)
        {
            var reportServerUrls = new List<string>();

            var searchStr = "ReportServer";
            var registryPath = @"SYSTEM\controlset001\services\http\parameters\UrlAclInfo";
            string[] subkeyNames = null;
            var setFirst = -1;
            try
            {
                subkeyNames = Registry.LocalMachine.OpenSubKey(registryPath).GetValueNames();
            }
            catch (Exception) { }
            if (subkeyNames != null)
            {
                var reportServerUrl = string.Empty;
                foreach (string subKeyName in subkeyNames)
                {
                    if (subKeyName.ToLower().Contains(searchStr.ToLower()))
                    {
                        reportServerUrl = subKeyName;
                        if (reportServerUrl.EndsWith(@"/"))
                        {
                            reportServerUrl = reportServerUrl.Substring(0, reportServerUrl.LastIndexOf('/'));
                        }

                        if (reportServerUrl.Contains(@"+"))
                        {
                            reportServerUrl = reportServerUrl.Replace(@"+", Environment.MachineName);
                            setFirst = setFirst + 1;
                        }

                        reportServerUrls.Add(reportServerUrl);
                    }
                }
            }

            // tilføjer eventuel eksiterende report server url ved det indlæst hvor den ellers manglede.
            if (!string.IsNullOrEmpty(selectedReportServerUrl))
            {
                var exists = false;
                foreach (var reportServerUrl in reportServerUrls)
                {
                    if (reportServerUrl.Contains(selectedReportServerUrl))
                    {
                        exists = true;
                    }
                }

                if (!exists)
                {
                    // tilføjer som den sidste i listen
                    reportServerUrls.Add(selectedReportServerUrl);
                }
            }

            // der findes ingen report server i registryet, så der påført den fast url.
            if (reportServerUrls.Count <= 0)
            {
                reportServerUrls.Add(defaultReportServerUrl);
            }
            return reportServerUrls;
        }

        /// <summary>
        /// Gets the current principal.
        /// </summary>
        /// <returns></returns>
        public static IExtendedPrincipal CurrentPrincipal()
        {
            // For at kunne have forskelligt brugere i forskellige tråde, gennem Impersonate
            // Giver sig for øjeblikket op og retunere fejlbesked, hvis der ikke er en bruger på denne tråd.
            try
            {
                return (IExtendedPrincipal)Thread.CurrentPrincipal;
            }
            catch (Exception)
            {
                throw new SecurityException("Not logged in");
            }
        }

        /// <summary>
        /// Gets the object copy.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        public static object GetObjectCopy(object obj)
        {
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();

            if (obj != null)
            {
                formatter.Serialize(stream, obj);
                stream.Position = 0;
                obj = formatter.Deserialize(stream);
                stream.Close();
            }
            return obj;
        }
        /// <summary>
        /// Returns a DataSet from specified IList object 
        /// or appended the values to a specified DataSet 
        /// if the DataSet is not null.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="dataSet"></param>
        /// <param name="newTableName"></param>
        /// <returns></returns>
        public static DataSet ConvertIListToDataSet(IList list, DataSet dataSet, string newTableName)
        {
            if (dataSet == null)
            {
                dataSet = new DataSet();
            }
            DataTable dataTable = null;
            int index = dataSet.Tables.IndexOf(newTableName);
            if (index > -1)
            {
                //Means: datatable exists already
                dataTable = dataSet.Tables[index];
            }
            else
            {
                dataTable = new DataTable(newTableName);
                dataSet.Tables.Add(dataTable);
            }
            for (int ii = 0; ii < list.Count; ii++)
            {
                object listItem = list[ii];
                if (ii == 0)
                {
                    CreateColumns(listItem, dataTable);
                }
                foreach (DataColumn dc in dataTable.Columns)
                {
                    dc.AllowDBNull = true;
                }
                CreateRow(listItem, dataTable);
            }
            return dataSet;
        }

        private static void CreateColumns(object obj, DataTable dataTable)
        {
            if (obj.GetType().Name == typeof(Hashtable).Name)
            {
                IDictionaryEnumerator enumerator = (obj as Hashtable).GetEnumerator();
                while (enumerator.MoveNext())
                {
                    DataColumn dataColumn = new DataColumn();
                    if (enumerator.Value != null && enumerator.Value.GetType().Name != typeof(DBNull).Name)
                    {
                        dataColumn.DataType = enumerator.Value.GetType();
                    }
                    else
                    {
                        dataColumn.DataType = typeof(object);
                    }

                    dataColumn.ColumnName = enumerator.Key.ToString();
                    if (!dataTable.Columns.Contains(dataColumn.ColumnName))
                    {
                        dataTable.Columns.Add(dataColumn);
                    }
                }
            }
            else
            {
                foreach (PropertyInfo info in obj.GetType().GetProperties())
                {
                    string name = info.Name;
                    if (!dataTable.Columns.Contains(name))
                    {
                        DataColumn column1 = new DataColumn();
                        column1.DataType = Nullable.GetUnderlyingType(info.PropertyType) ?? info.PropertyType;
                        column1.ColumnName = name;
                        dataTable.Columns.Add(column1);
                    }
                }
            }
        }

        private static void CreateRow(object obj, DataTable dataTable)
        {
            DataRow row = dataTable.NewRow();
            if (obj.GetType().Name == typeof(Hashtable).Name)
            {
                IDictionaryEnumerator enumerator = (obj as Hashtable).GetEnumerator();
                while (enumerator.MoveNext())
                {
                    row[enumerator.Key.ToString()] = enumerator.Value;
                }
            }
            else
            {
                foreach (PropertyInfo info in obj.GetType().GetProperties())
                {
                    string name = info.Name;
                    if (info.GetValue(obj, null) != null)
                    {
                        object obj2 = info.GetValue(obj, null);
                        row[name] = obj2;
                    }
                }
            }
            dataTable.Rows.Add(row);
        }


        /// <summary>
        /// Updates the wait cursor on a specified form.
        /// </summary>
        /// <param name="form"></param>
        /// <param name="doEvents"></param>
        public static void SetNormalCursor(Form form, bool doEvents)
        {
            form.Cursor = Cursors.Default;
            if (doEvents)
            {
                Application.DoEvents();
            }
        }


        /// <summary>
        /// Sets the cursor on a specified form to normal
        /// </summary>
        /// <param name="form"></param>
        public static void SetNormalCursor(Form form)
        {
            SetNormalCursor(form, true);
        }

        /// <summary>
        /// Sets the cursor on a specified form to wait
        /// </summary>
        /// <param name="form"></param>
        public static void SetWaitCursor(Form form)
        {
            SetWaitCursor(form, true);
        }
        /// <summary>
        /// Updates the wait cursor on a specified form.
        /// </summary>
        /// <param name="form"></param>
        /// <param name="doEvents"></param>
        public static void SetWaitCursor(Form form, bool doEvents)
        {
            form.Cursor = Cursors.WaitCursor;
            if (doEvents)
            {
                Application.DoEvents();
            }
        }

        public static void MichelGiverKageSnart()
        {
        }

        /// <summary>
        /// Show a messagebox, If debug info is enabled, show message combined with exception data. 
        /// Else show exeption message only.
        /// </summary>
        /// <param name="ex"></param>
        public static void ShowMessageBox(Exception ex)
        {
            string message;

            if (Configuration.DebugInfo)
            {
                message =
                ex.Message + Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine + "DEBUGINFO, kun til test og udvikling." + Environment.NewLine + Environment.NewLine +
                "base exception:" + Environment.NewLine + ex.GetBaseException().Message + Environment.NewLine + Environment.NewLine +
                "Thrown in:" + Environment.NewLine + ex.TargetSite + Environment.NewLine + Environment.NewLine +
                "StackTrace:" + Environment.NewLine + ex.StackTrace;
            }
            else
            {
                message = ex.Message;
            }
            ShowMessageBox(message, "System fejl", MessageBoxIcon.Error);
        }



        /// <summary>
        /// Show a messagebox, If debug info is enabled, show message combined with exception data. 
        /// Else show exeption message only.
        /// </summary>
        /// <param name="ex"></param>
        public static void ShowMessageBox(Control control, Exception ex)
        {
            string message;

            if (Configuration.DebugInfo)
            {
                message =
                ex.Message + Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine + "DEBUGINFO, kun til test og udvikling." + Environment.NewLine + Environment.NewLine +
                "base exception:" + Environment.NewLine + ex.GetBaseException().Message + Environment.NewLine + Environment.NewLine +
                "Thrown in:" + Environment.NewLine + ex.TargetSite + Environment.NewLine + Environment.NewLine +
                "StackTrace:" + Environment.NewLine + ex.StackTrace;
            }
            else
            {
                message = ex.Message;
            }
            ShowMessageBox(control, message, "Der opstod en fejl", MessageBoxIcon.Error);
        }



        /// <summary>
        /// Shows the a standard message box.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        /// <param name="icon">The icon.</param>
        public static void ShowMessageBox(string message, string title, MessageBoxIcon icon)
        {
            MessageBox.Show(message, title, MessageBoxButtons.OK, icon);
        }

        #region xml embedded
        private XmlDocument GetEmbeddedXML(Assembly assembly, string resourceName)
        {
            var xmlDoc = new XmlDocument();
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                try
                {
                    using (StreamReader streamReader = new StreamReader(stream, Encoding.Unicode))
                    {
                        xmlDoc.Load(streamReader);
                    }

                }
                catch (Exception ex)
                {
                    throw new FatalSystemException("Error retrieving from Resources. Tried '" + resourceName + "'\r\n" + ex.Message, ex);
                }
            }
            return xmlDoc;
        }
        #endregion xmp embedded

        #region bitmap embedded
        /// <summary>
        /// Get a embedded bitmap image.
        /// </summary>
        /// <param name="resourceName">The bitmap name.</param>
        /// <returns></returns>
        public static Bitmap GetEmbeddedBitmap(string resourceName)
        {
            return GetEmbeddedBitmap(Assembly.GetExecutingAssembly(), resourceName);
        }

        /// <summary>
        /// Get a embedded bitmap image.
        /// </summary>
        /// <param name="assembly">The assembly where the resource exist in.</param>
        /// <param name="resourceName">The bitmap name.</param>
        /// <returns></returns>
        public static Bitmap GetEmbeddedBitmap(Assembly assembly, string resourceName)
        {
            Bitmap bitmap;
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream != null)
                {
                    stream.Position = 0;
                    try
                    {
                        bitmap = new Bitmap(System.Drawing.Image.FromStream(stream));
                    }
                    catch (Exception ex)
                    {
                        throw new FatalSystemException("Error retrieving from Resources. Tried '" + resourceName + "'\r\n" + ex.Message, ex);
                    }
                }
                else
                {
                    throw new FatalSystemException("Error retrieving from Resources. Tried '" + resourceName + "'\r\n.");
                }
            }
            return bitmap;
        }

        #endregion bitmap embedded

        /// <summary>
        /// Downloads the file from the specified url and saves it at the outputfilename.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="outputfilename">The outputfilename.</param>
        /// <param name="credentials">The credentials or null</param>
        /// <param name="estimatedFileSize">Estimated size.</param>
        /// <param name="progressBar">The progress bar.</param>
        /// <param name="errorProvider">The error provider.</param>
        public static void DownloadURL(string url, string outputfilename, ICredentials credentials, int estimatedFileSize, ProgressBar progressBar, ErrorProvider errorProvider)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Credentials = credentials;

            var response = (HttpWebResponse)request.GetResponse();

            if (errorProvider != null)
            {
                errorProvider.SetError(progressBar, "");
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                var id = "Uventet retur værdi fra kald af download URL: " + response.StatusDescription;
                if (errorProvider != null)
                {
                    errorProvider.SetError(progressBar, id);
                }
                else
                {
                    throw new CouldNotConnectException(id);
                }
                return;
            }

            var reader = new BinaryReader(response.GetResponseStream());
            var outputFullPateName = Path.GetFullPath(outputfilename);
            var outputDirectoryName = Path.GetDirectoryName(outputFullPateName);
            if (!Directory.Exists(outputDirectoryName))
            {
                Directory.CreateDirectory(outputDirectoryName);
            }

            var wc = new WebClient();
            wc.Credentials = credentials;
            wc.DownloadFile(url, outputFullPateName);

            var outputStream = new FileStream(outputFullPateName, FileMode.Create);

            var bufferSize = 256;
            var buffer = new byte[bufferSize];
            var size = reader.Read(buffer, 0, bufferSize);
            var progressValue = 0;
            var maxSize = Math.Max(estimatedFileSize / bufferSize, 1);
            while (size > 0)
            {
                if (progressBar != null)
                {
                    progressBar.Value = (int)(progressBar.Maximum * Math.Min((double)progressValue++ / maxSize, 1.0));
                }
                outputStream.Write(buffer, 0, size);
                size = reader.Read(buffer, 0, bufferSize);
            }
            outputStream.Flush();
            outputStream.Close();
            reader.Close();
        }


        public static void ShowMessageBox(Control dialogPanel, Control messagePanel, string message, string title, MessageBoxIcon icon)
        {
            ((IMessageForm)messagePanel.FindForm()).DialogMessage.ShowMessage(message, title, icon, MessageBoxButtons.OK, false);
        }


        /// <summary>
        /// Shows the a standard message box.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        /// <param name="icon">The icon.</param>
        public static void ShowMessageBox(Control control, string message, string title, MessageBoxIcon icon)
        {
            if (typeof(Form).IsAssignableFrom(control.GetType()))
            {
                var f = (control.Parent != null ? control.Parent.FindForm() : (Form)control) as IMessageForm;
                if (f != null)
                    f.DialogMessage.ShowMessage(message, title, icon, MessageBoxButtons.OK, false);
                else
                    MessageBox.Show(message, title, MessageBoxButtons.OK, icon);
            }
            else
            {
                if (typeof(IMessageForm).IsAssignableFrom(control.GetType()))
                {
                    var f = (IMessageForm)control.FindForm();
                    f.DialogMessage.ShowMessage(message, title, icon, MessageBoxButtons.OK, false);
                }
                else
                {
                    MessageBox.Show(message, title, MessageBoxButtons.OK, icon);
                }
            }
        }

        /// <summary>
        /// Shows a standard message box and sets the focus on the specific control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        /// <param name="setFocus">If true call set focus on the control.</param>
        public static void ShowMessageBoxFocus(Control control, string message, string title, bool setFocus)
        {
            if (control is Form)
            {
                var f = (control.Parent != null ? control.Parent.FindForm() : (Form)control) as IMessageForm;
                if (f != null)
                    f.DialogMessage.ShowMessage(message, title, MessageBoxButtons.OK, setFocus);
                else
                    MessageBox.Show(message, title);
            }
            else
            {
                var f = (IMessageForm)control.FindForm();
                f.DialogMessage.ShowMessage(message, title, MessageBoxButtons.OK, setFocus);
            }
        }

        /// <summary>
        /// Writelines the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void Writeline(string message)
        {
            // Does not indent anything
            Console.WriteLine(message);
            Console.Out.Flush();
        }
        /// <summary>
        /// Writelines the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void Writeline(string message, object arg1)
        {
            Console.WriteLine(message, arg1);
            Console.Out.Flush();
        }
        /// <summary>
        /// Writelines the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void Writeline(string message, object arg1, object arg2)
        {
            Console.WriteLine(message, arg1, arg2);
            Console.Out.Flush();
        }
        /// <summary>
        /// Writelines the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void Writeline(string message, object arg1, object arg2, object arg3)
        {
            Console.WriteLine(message, arg1, arg2, arg3);
            Console.Out.Flush();
        }

        /// <summary>
        /// Gets the hash table value.
        /// </summary>
        /// <param name="hashTable">The hash table.</param>
        /// <param name="strKey">The STR key.</param>
        /// <returns></returns>
        public static object GetHashTableValue(Hashtable hashTable, string strKey)
        {
            IDictionaryEnumerator i = hashTable.GetEnumerator();
            while (i.MoveNext())
            {
                if (i.Key.ToString() == strKey)
                {
                    return i.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the hash table value as string.
        /// </summary>
        /// <param name="hashTable">The hash table.</param>
        /// <param name="strKey">The STR key.</param>
        /// <returns></returns>
        public static string GetHashTableValueAsString(Hashtable hashTable, string strKey)
        {
            var value = GetHashTableValue(hashTable, strKey);
            if (value != null)
            {
                try
                {
                    if (value.GetType() == DBNull.Value.GetType())
                    {
                        return "";
                    }
                    else
                    {
                        return value.ToString();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else { return ""; }
        }

        /// <summary>
        /// Gets the hash table value as float.
        /// </summary>
        /// <param name="hashTable">The hash table.</param>
        /// <param name="strKey">The STR key.</param>
        /// <returns></returns>
        public static float GetHashTableValueAsFloat(Hashtable hashTable, string strKey)
        {
            var value = GetHashTableValue(hashTable, strKey);
            if (value != null)
            {
                try
                {
                    return float.Parse(value.ToString());
                }
                catch (Exception ex)
                {
                    if (value.GetType() == DBNull.Value.GetType())
                    {
                        return 0;
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }
            else { return 0; }
        }

        /// <summary>
        /// Gets the value of the hash table as guid.
        /// </summary>
        /// <param name="hashTable">The hash table.</param>
        /// <param name="strKey">The STR key.</param>
        /// <returns></returns>
        public static Guid GetHashTableValueAsGuid(Hashtable hashTable, string strKey)
        {
            var value = GetHashTableValue(hashTable, strKey);
            if (value != null)
            {
                try
                {
                    return (Guid)value;
                }
                catch (Exception ex)
                {
                    if (value.GetType() == DBNull.Value.GetType())
                    {
                        return Guid.Empty;
                    }
                    else
                    {
                        throw ex;
                    }
                }

            }
            else { return Guid.Empty; }
        }

        /// <summary>
        /// Gets the hash table value as date time.
        /// </summary>
        /// <param name="hashTable">The hash table.</param>
        /// <param name="strKey">The STR key.</param>
        /// <returns></returns>
        public static DateTime GetHashTableValueAsDateTime(Hashtable hashTable, string strKey)
        {
            var value = GetHashTableValue(hashTable, strKey);
            if (value != null)
            {
                try
                {
                    return (DateTime)value;
                }
                catch (Exception ex)
                {
                    if (value.GetType() == DBNull.Value.GetType())
                    {
                        return Const.NullDate;
                    }
                    else
                    {
                        throw ex;
                    }
                }

            }
            else { return Const.NullDate; }
        }

        /// <summary>
        /// Gets the hash table value as double.
        /// </summary>
        /// <param name="hashTable">The hash table.</param>
        /// <param name="strKey">The STR key.</param>
        /// <returns></returns>
        public static double GetHashTableValueAsDouble(Hashtable hashTable, string strKey)
        {
            var value = GetHashTableValue(hashTable, strKey);
            if (value != null)
            {
                try
                {
                    return double.Parse(value.ToString());
                }
                catch (Exception ex)
                {
                    if (value.GetType() == DBNull.Value.GetType())
                    {
                        return 0;
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }
            else { return 0; }
        }

        /// <summary>
        /// Gets the hash table value as decimal.
        /// </summary>
        /// <param name="hashTable">The hash table.</param>
        /// <param name="strKey">The STR key.</param>
        /// <returns></returns>
        public static decimal GetHashTableValueAsDecimal(Hashtable hashTable, string strKey)
        {
            var value = GetHashTableValue(hashTable, strKey);
            if (value != null)
            {
                try
                {
                    return decimal.Parse(value.ToString());
                }
                catch (Exception ex)
                {
                    if (value.GetType() == DBNull.Value.GetType())
                    {
                        return 0;
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }
            else { return 0; }
        }

        /// <summary>
        /// Gets the hash table value as bool.
        /// </summary>
        /// <param name="hashTable">The hash table.</param>
        /// <param name="strKey">The STR key.</param>
        /// <returns></returns>
        public static bool GetHashTableValueAsBool(Hashtable hashTable, string strKey)
        {
            var value = GetHashTableValue(hashTable, strKey);
            if (value != null)
            {
                try
                {
                    return bool.Parse(value.ToString());
                }
                catch (Exception ex)
                {
                    if (value.GetType() == DBNull.Value.GetType())
                    {
                        return false;
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }
            else { return false; }
        }

        /// <summary>
        /// Gets the hash table value as int.
        /// </summary>
        /// <param name="hashTable">The hash table.</param>
        /// <param name="strKey">The STR key.</param>
        /// <returns></returns>
        public static int GetHashTableValueAsInt(Hashtable hashTable, string strKey)
        {
            var value = GetHashTableValue(hashTable, strKey);
            if (value != null)
            {
                try
                {
                    return int.Parse(value.ToString());
                }
                catch (Exception ex)
                {
                    if (value.GetType() == DBNull.Value.GetType())
                    {
                        return 0;
                    }
                    else
                    {
                        throw ex;
                    }
                }

            }
            else { return 0; }
        }

        /// <summary>
        /// Add the parameters found in the parameterobject to the specified SQL statement.
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="parameterObject"></param>
        /// <returns></returns>
        public static string AddSQLParameterObject(string strSQL, object parameterObject)
        {
            var result = strSQL;
            if (!String.IsNullOrEmpty(result))
            {
                foreach (var p in parameterObject.GetType().GetProperties())
                {
                    if (p.CanRead)
                    {
                        if (
                            p.PropertyType.IsAssignableFrom(typeof(string)) ||
                            p.PropertyType.IsAssignableFrom(typeof(bool)) ||
                            p.PropertyType.IsAssignableFrom(typeof(DateTime)) ||
                            p.PropertyType.IsAssignableFrom(typeof(Int32))
                        )
                        {
                            result = AddSQLParameterObject(result, "#" + p.Name + "#", p.GetValue(parameterObject, null));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces a SQL paramter with a value.
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="parameterName"></param>
        /// <param name="parameterValue"></param>
        /// <returns></returns>
        public static string AddSQLParameterObject(string strSQL, string parameterName, object parameterValue)
        {
            if (parameterValue == null)
            {
                strSQL = AddSQLParameter(strSQL, parameterName, "");
            }
            else if (typeof(Boolean).IsAssignableFrom(parameterValue.GetType()))
            {
                strSQL = AddSQLParameterBoolean(strSQL, parameterName, (Boolean)parameterValue);
            }
            else if (typeof(DateTime).IsAssignableFrom(parameterValue.GetType()))
            {
                strSQL = AddSQLParameter(strSQL, parameterName, (DateTime)parameterValue);
            }
            else if (typeof(Int32).IsAssignableFrom(parameterValue.GetType()))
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
        /// Replaces a SQL paramter with a value. All occurences of Strings in SQL parameter values will be replaced from ' to '', to avoid SQL injection.
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="parameterName"></param>
        /// <param name="parameterValue"></param>
        /// <returns></returns>
        public static string AddSQLParameter(string strSQL, string parameterName, string parameterValue)
        {
            parameterValue = parameterValue.Replace("'", "''");
            strSQL = strSQL.Replace(parameterName, parameterValue);
            return strSQL;
        }

        /// <summary>
        /// Replaces a SQL paramter with a value.
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="parameterName"></param>
        /// <param name="parameterValue"></param>
        /// <returns></returns>
        public static string AddSQLParameter(string strSQL, string parameterName, DateTime parameterValue)
        {
            // Datoen bliver sikkert kun en validt datetime, så SQL injection er ikke så sandsynligt.
            // Datoen kan dog også være sat til datetime.minvalue og skal så udskrives som SQL NULL.
            return AddSQLParameterDatetime(strSQL, parameterName, parameterValue);
        }

        /// <summary>
        /// Replaces a SQL paramter with a value.
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="parameterName"></param>
        /// <param name="parameterValue"></param>
        /// <returns></returns>
        public static string AddSQLParameterBoolean(string strSQL, string parameterName, bool parameterValue)
        {
            var tempParameterValue = "1";
            if (!parameterValue) { tempParameterValue = "0"; }
            strSQL = strSQL.Replace(parameterName, tempParameterValue);
            return strSQL;
        }

        /// <summary>
        /// Replaces a SQL paramter with a value.
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="parameterName"></param>
        /// <param name="parameterValue"></param>
        /// <returns></returns>
        public static string AddSQLParameterDatetime(string strSQL, string parameterName, DateTime parameterValue)
        {
            if (parameterValue == DateTime.MinValue)
            {
                strSQL = strSQL.Replace(parameterName, System.DBNull.Value.ToString());
            }
            else
            {
                var tempParameterValue = String.Format("{0:yyyy-MM-dd HH:mm:ss}", parameterValue);
                strSQL = strSQL.Replace(parameterName, tempParameterValue);
            }
            return strSQL;
        }

        /// <summary>
        /// Reads the file content.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns></returns>
        public static string ReadFileContent(System.IO.FileInfo file)
        {
            try
            {
                var filecontent = "";

                var sr = new System.IO.StreamReader(file.ToString(), System.Text.Encoding.Default);
                filecontent = sr.ReadToEnd();
                sr.Close();

                return filecontent;
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke læse indholdet af filen '" + file.FullName + "'.", ex);
            }
        }

        /// <summary>
        /// Reads the file content.
        /// </summary>
        /// <param name="filePath">The file full path.</param>
        /// <param name="defaultValue">The default value. Default value used if file not exist or an exception is catched.</param>
        /// <returns></returns>
        public static string ReadFileContent(string filePath, string defaultValue)
        {
            var filecontent = defaultValue;
            System.IO.FileInfo file = new FileInfo(filePath);
            if (file.Exists)
            {
                try
                {
                    filecontent = ReadFileContent(file);

                }
                catch (Exception)
                {
                    filecontent = defaultValue;
                }
            }
            return filecontent;
        }


        /// <summary>
        /// Compares a acccounts name by a simple check. Does not check each account settings in depth.
        /// </summary>
        /// <param name="accountName1"></param>
        /// <param name="accountName2"></param>
        /// <returns></returns>
        public static bool CompareADAccountNames(string accountName1, string accountName2)
        {
            var tmpAccountName1 = accountName1.ToUpper().Replace("\\NETVÆRKSTJENESTE", "\\NETWORKSERVICE").Replace("\\LOKALT SYSTEM", "\\SYSTEM").Replace("\\LOKAL TJENESTE", "\\LOCAL SERVICE");
            var tmpAccountName2 = accountName2.ToUpper().Replace("\\NETVÆRKSTJENESTE", "\\NETWORKSERVICE").Replace("\\LOKALT SYSTEM", "\\SYSTEM").Replace("\\LOKAL TJENESTE", "\\LOCAL SERVICE");

            tmpAccountName1 = tmpAccountName1.ToUpper().Replace("\\NETWORK SERVICE", "\\NETWORKSERVICE").Replace("\\LOCALSYSTEM", "\\SYSTEM").Replace("\\LOCAL SYSTEM", "\\SYSTEM").Replace("\\LOCAL SERVICE", "\\LOCAL SERVICE");
            tmpAccountName2 = tmpAccountName2.ToUpper().Replace("\\NETWORK SERVICE", "\\NETWORKSERVICE").Replace("\\LOCALSYSTEM", "\\SYSTEM").Replace("\\LOCAL SYSTEM", "\\SYSTEM").Replace("\\LOCAL SERVICE", "\\LOCAL SERVICE");

            if (tmpAccountName1.IndexOf("\\") == -1)
            {
                switch (tmpAccountName1.ToUpper())
                {
                    case "LOCALSERVICE":
                        tmpAccountName1 = "NT AUTHORITY\\LOCAL SERVICE";
                        break;
                    case "LOCALSYSTEM":
                        tmpAccountName1 = "NT AUTHORITY\\SYSTEM";
                        break;
                    case "NETWORKSERVICE":
                        tmpAccountName1 = "NT AUTHORITY\\NETWORKSERVICE";
                        break;
                }
            }

            if (tmpAccountName2.IndexOf("\\") == -1)
            {
                switch (tmpAccountName2.ToUpper())
                {
                    case "LOCALSERVICE":
                        tmpAccountName2 = "NT AUTHORITY\\LOCAL SERVICE";
                        break;
                    case "LOCALSYSTEM":
                        tmpAccountName2 = "NT AUTHORITY\\SYSTEM";
                        break;
                    case "NETWORKSERVICE":
                        tmpAccountName2 = "NT AUTHORITY\\NETWORKSERVICE";
                        break;
                }
            }

            return tmpAccountName1.ToUpper() == tmpAccountName2.ToUpper();
        }


#pragma warning disable CS1574 // XML-kommentaren indeholder et cref-attribut, der ikke kunne løses for typen 'FormatException'
        /// <summary>
        /// Tries to parse value and returns true or false. If value can not be parsed, return defaultValue.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns>Returns true if vaule is true.Returns false if value is false. 
        /// Returns defaultValue if value is null or empty and a ArgumentException is catched.
        /// Throws a GARRORIO.FormatException if value cannot be parsed to true or false.
        /// </returns>
        public static bool ParseBool(string value, bool defaultValue)
        {
            bool result = defaultValue;
            try
            {
                if (!string.IsNullOrEmpty(value))
                {
                    result = bool.Parse(value);
                }
            }
            catch (ArgumentException)
            {
                // Do nothing
            }
            catch (System.FormatException freg)
            {
                throw new GARRORIO.Common.Exceptions.FormatException("Værdien \"" + value + "\" kan ikke parses til enten true eller false.", freg);
            }
            return result;
        }
#pragma warning restore CS1574 // XML-kommentaren indeholder et cref-attribut, der ikke kunne løses for typen 'FormatException'
          /// <summary>
          /// Tries to parse value and returns true or false. If value can not be parsed, TRUE is returned.
          /// </summary>
          /// <param name="value"></param>
          /// <returns>Returns true if vaule is true.Returns false if value is false. 
          /// Returns true if value is null or empty or a ArgumentException is catch.
          /// Throws a GARRORIO.FormatException if value cannot be parsed to true or false.
          /// </returns>
        public static bool ParseBool(string value)
        {
            return ParseBool(value, true);
        }

        /// <summary>
        /// Gets the version no main parts. 
        /// Only returns the parts defined before the special parts. Rather to databases or install datetime
        /// Fx 8.0.05675.36 returns 8.0
        /// </summary>
        /// <param name="versionNo">The version no.</param>
        /// <returns></returns>
        public static string GetVersionNoMainParts(string versionNo)
        {
            var result = string.Empty;
            if (!string.IsNullOrEmpty(versionNo))
            {
                var versionNoParts = versionNo.Split('.');
                if (versionNoParts.Length > 2)
                {
                    result = versionNoParts[0] + "." + versionNoParts[1];
                }
                else
                {
                    result = versionNo;
                }
            }
            return result;
        }
    }
        #endregion methods

        #region class Images
    /// <summary>
    /// Static class used to contains images for the application.
    /// </summary>
    public sealed class Images
    {
        public Images()
        {
        }

        /// <summary>
        /// Gets the OK bitmap.
        /// </summary>
        /// <returns></returns>
        public static Bitmap Bitmap_OK
        {
            get { return Functions.GetEmbeddedBitmap("GARRORIO.Common.images.apply.ico"); }
        }
        /// <summary>
        /// Gets the Help bitmap.
        /// </summary>
        /// <returns></returns>
        public static Bitmap Bitmap_Help
        {
            get { return Functions.GetEmbeddedBitmap("GARRORIO.Common.images.help.ico"); }
        }
    }
    #endregion class Images
}
