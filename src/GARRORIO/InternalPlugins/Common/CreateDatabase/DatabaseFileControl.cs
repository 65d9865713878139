/*
 * Hosts a DataGrid for editing the data files or the log files of a database being created, backed
 * by a DataTable whose column ordinals follow DatabaseFileColumns. Callers set DatabaseFileType,
 * DefaultDatabaseFileInfo, DatabaseFiles, FileGroups and SQlServerInfo, then call BindData.
 * BindData builds the columns, loads the given files, computes defaults for the grid's new row and
 * only then attaches the change handlers. Edits pass through ValidateColumn, which marks row and
 * column errors and keeps focus in the control while any remain. uniqueFileNameIDCounter numbers
 * the generated file names. The DatabaseFiles getter turns error-free rows back into
 * DatabaseFileInfo objects, and the DatabaseName setter renames error-free rows from a new
 * database name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Configuration;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.InternalPlugins.Common;

namespace GARRORIO.InternalPlugins.Common.CreateDatabase
{
    public class DatabaseFileControl : System.Windows.Forms.UserControl
    {
        private string _tableStyleMappingName;
        /// <summary>
        /// Bound as the file group combo box's DataSource; BindFileGroups adds PRIMARY and the
        /// combo box's Leave handler appends newly typed names.
        /// </summary>
        private IList _lstFileGroups;
        private ISQLServerInfo _sQLServerInfo;
        private IDatabaseFileInfo _defaultDatabaseFileInfo;
        /// <summary>
        /// Values double as DataTable column indexes; FileType gets no column, and log tables also
        /// have no FileGroup column.
        /// </summary>
        private enum DatabaseFileColumns {LogicalName = 0, Location=1, InitialSize=2 ,FileGroup=3,FileType=4 }
        private DataTable _dTable;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;
        /// <summary>
        /// Decides which columns are built, which app setting gives the growth, and whether file
        /// groups are read or written; set it before BindData.
        /// </summary>
        private DatabaseFileType _databaseFileType;
        private DataGrid dgDatabaseFiles;
        /// <summary>
        /// Input list for BindData and, once the table has rows, the list rebuilt by the
        /// DatabaseFiles getter.
        /// </summary>
        private IList _lstDatabaseFiles;
        public IDatabaseFileInfo DefaultDatabaseFileInfo
        {
            get { return _defaultDatabaseFileInfo; }
            set { _defaultDatabaseFileInfo = value; }
        }

        public IList DatabaseFiles
        {
            get 
            {
                // Rebuilds the list from the table on each read when it has rows, skipping rows
                // with errors; with no rows it returns whatever list was last assigned, which may
                // be null.
                if (_dTable.Rows.Count > 0)
                {
                    _lstDatabaseFiles = new ArrayList();
                    foreach (DataRow dr in _dTable.Rows)
                    {
                        if (!dr.HasErrors)
                        {
                            DatabaseFileInfo dInfo = new DatabaseFileInfo(_databaseFileType);
                            dInfo.LogicalName = dr.ItemArray[0].ToString();
                            dInfo.FullLocation = dr.ItemArray[1].ToString();
                            dInfo.InitialSize = (int)dr.ItemArray[2];
                            if (_databaseFileType == DatabaseFileType.LogFile)
                            {
                                // Int32.Parse throws when the setting for the current file type is
                                // missing or not an integer.
                                dInfo.FileGrowth = System.Int32.Parse(ConfigurationManager.AppSettings.Get("DBLogFileGrowth"));
                            }
                            else
                            {
                                dInfo.FileGrowth = System.Int32.Parse(ConfigurationManager.AppSettings.Get("DBDataFileGrowth"));
                            }

                            // Growth outside 5 to 100 falls back to 10: a setting of 200 or 3
                            // yields 10, while 50 is kept.
                            if (dInfo.FileGrowth < 5 || dInfo.FileGrowth > 100)
                                dInfo.FileGrowth = 10;

                            if (_databaseFileType == DatabaseFileType.DataFile)
                            {
                                // Only data-file tables have the FileGroup column at index 3.
                                dInfo.FileGroupName = dr.ItemArray[3].ToString();
                            }
                            _lstDatabaseFiles.Add(dInfo);
                        }
                    }
                }
                return _lstDatabaseFiles;
            }
            set { _lstDatabaseFiles = value; }
        }

        /// <summary>
        /// Numbers generated file names. BindData resets it to the number of loaded rows and each
        /// row added after BindData raises it by one, while new-row defaults use one less than the
        /// current row count. Deleted rows do not lower it. The starting value only feeds the
        /// column defaults built in CreateDataTableColumns, which BindData overwrites.
        /// </summary>
        private int uniqueFileNameIDCounter = 77;

        public string DatabaseName
        {
            set
            {

                // Runs once per row, so an empty table leaves both the rows and the default file
                // info unchanged. From the second iteration on, the old and new default logical
                // names match and the path Replace changes nothing.
                for (int i = 0; i < _dTable.Rows.Count; i++)
                {
                    if (_databaseFileType == DatabaseFileType.DataFile)
                    {
                        string oldLogicalName = _defaultDatabaseFileInfo.LogicalName;

                        _defaultDatabaseFileInfo.LogicalName = value + "_Data";
                        _defaultDatabaseFileInfo.FullLocation = _defaultDatabaseFileInfo.FullLocation.Replace(oldLogicalName, _defaultDatabaseFileInfo.LogicalName);
                    }
                    else
                    {
                        string oldLogicalName = _defaultDatabaseFileInfo.LogicalName;

                        _defaultDatabaseFileInfo.LogicalName = value + "_Log";
                        _defaultDatabaseFileInfo.FullLocation = _defaultDatabaseFileInfo.FullLocation.Replace(oldLogicalName, _defaultDatabaseFileInfo.LogicalName);
                    }

                    // Recomputes the new-row defaults from the renamed default info with the
                    // counter minus one, the same number BindData uses, then restores the counter.
                    uniqueFileNameIDCounter--;
                    ApplyDefaultValuesToNewLine();
                    uniqueFileNameIDCounter++;



                    // Rows with errors keep their current name and location.
                    if (!_dTable.Rows[i].HasErrors)
                    {

                        if (_databaseFileType == DatabaseFileType.DataFile)
                        {
                            // Row 0 gets no number and later rows get i-1, matching the numbers
                            // the new-row defaults use: for value Sales, rows 0, 1 and 2 become
                            // Sales_Data, Sales_0_Data and Sales_1_Data.
                            _dTable.Rows[i][0] = value + (i > 0 ? "_" + (i - 1).ToString() : "") + "_Data";
                            string filePath = _dTable.Rows[i][1].ToString();
                            string fileExtension = string.Empty;
                            // The extension is everything from the last dot in the whole path;
                            // with no dot after position 0 the new file name has no extension.
                            int sepPos = filePath.LastIndexOf(".");
                            if (sepPos > 0)
                            {
                                fileExtension = filePath.Substring(sepPos);
                            }
                            string filename = _dTable.Rows[i][0].ToString() + fileExtension;
                            // The pattern matches the text after the last backslash, so only the
                            // file name part is replaced: D:\SQL\Old_0_Data.ndf with row name
                            // Sales_0_Data becomes D:\SQL\Sales_0_Data.ndf. These assignments run
                            // through ColumnChanging validation once BindData has attached it.
                            _dTable.Rows[i][1] = System.Text.RegularExpressions.Regex.Replace(filePath, @"[^\\]{1,}$", filename);
                        }
                        else
                        {
                            // Same scheme with the _Log suffix: Sales_Log, Sales_0_Log,
                            // Sales_1_Log.
                            _dTable.Rows[i][0] = value + (i > 0 ? "_" + (i - 1).ToString() : "") + "_Log";
                            string filePath = _dTable.Rows[i][1].ToString();
                            string fileExtension = string.Empty;
                            int sepPos = filePath.LastIndexOf(".");
                            if (sepPos > 0)
                            {
                                fileExtension = filePath.Substring(sepPos);
                            }
                            string filename = _dTable.Rows[i][0].ToString() + fileExtension;
                            _dTable.Rows[i][1] = System.Text.RegularExpressions.Regex.Replace(filePath, @"[^\\]{1,}$", filename);

                        }
                    }
                }
            }
        }

        public DatabaseFileType DatabaseFileType
        {
            get { return _databaseFileType; }
            set { _databaseFileType = value; }
        }

        public IList FileGroups
        {
            get { return _lstFileGroups; }
            set { _lstFileGroups = value; }
        }

        public DatabaseFileControl()
        {
            InitializeComponent();
            // The table name must equal the table style's MappingName so that the grid applies the
            // style built in GetDataTableStyles.
            _tableStyleMappingName = "ucDataTable";
            _dTable = new DataTable(_tableStyleMappingName);

            //We do not want any scrolling!
            VScroll = false;
            HScroll = false;
        }

        private void _dTable_RowChanging(object sender, DataRowChangeEventArgs e)
        {

        }

        private void FileGroupsComboBox_Leave(object sender, EventArgs e)
        {
            // Text typed into the file group combo box that is not yet in the list is appended
            // when the box loses focus, so the new group name is offered afterwards. Nothing is
            // added while FileGroups is null.
            ComboBox cb = sender as ComboBox;
            if (_lstFileGroups != null)
            {
                if (!_lstFileGroups.Contains(cb.Text))
                {
                    _lstFileGroups.Add(cb.Text);
                }
            }

        }

        private void _dTable_ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            // Checks the proposed value before it is stored. An invalid value is still stored,
            // with the error recorded on the row.
            ValidateColumn(e);
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            // Keeps focus inside the control while any row carries an error, so the user must
            // correct it first.
            e.Cancel = _dTable.HasErrors;
        }

        private void _dTable_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Re-checks every column of the committed row with its stored values, which also
            // covers cells ColumnChanging never saw, such as defaults filled into a new row.
            for (int i = 0; i < e.Row.ItemArray.GetLength(0); i++)
            {
                object objValue = e.Row.ItemArray[i];
                DataColumnChangeEventArgs dataColumnChangeEventArgs = new DataColumnChangeEventArgs(e.Row, _dTable.Columns[i], objValue);
                ValidateColumn(dataColumnChangeEventArgs);
            }
            // After an add, the next new row gets defaults numbered with the current counter,
            // which then rises: with one loaded row the added row was Sales_0_Data, and the next
            // default becomes Sales_1_Data.
            if (e.Action == DataRowAction.Add)
            {
                ApplyDefaultValuesToNewLine();
                uniqueFileNameIDCounter++;
            }
        }


        private void dataGridColumnStyle_WidthChanged(object sender, EventArgs e)
        {
            // Keeps the hosted control as wide as its grid column when the column is resized.
            if (sender is ControlDataGridColumn)
            {
                Size controlSize = (sender as ControlDataGridColumn).Control.Size;
                (sender as ControlDataGridColumn).Control.Width = (sender as ControlDataGridColumn).Width;
                int width = (sender as ControlDataGridColumn).Width;

            }
        }

        private void Button_FileFolderOpen_Click(object sender, EventArgs e)
        {
            int rowNumber = dgDatabaseFiles.CurrentRowIndex;
        }

        public ISQLServerInfo SQlServerInfo
        {
            get { return _sQLServerInfo; }
            set { _sQLServerInfo = value; }
        }

        public void BindData()
        {
            // Order matters. Columns must exist before rows are loaded. Rows are loaded before the
            // handlers are attached, so they are neither validated nor counted as additions. The
            // counter is set from the row count before the defaults are computed.
            // DefaultDatabaseFileInfo must already be set, because column creation reads it.
            CreateDataTableColumns();

            BindDatabaseFiles();
            // With N loaded rows the defaults use N-1 and the counter ends at N: for a default
            // logical name Sales_Data and one loaded row, the new-row default is Sales_0_Data.
            uniqueFileNameIDCounter = _dTable.Rows.Count;
            uniqueFileNameIDCounter--;
            ApplyDefaultValuesToNewLine();
            uniqueFileNameIDCounter++;


            DataGridTableStyle myTableStyle = GetDataTableStyles();

            dgDatabaseFiles.TableStyles.Clear();
            dgDatabaseFiles.TableStyles.Add(myTableStyle);
            _dTable.ColumnChanging += new DataColumnChangeEventHandler(_dTable_ColumnChanging);
            _dTable.RowChanged += new DataRowChangeEventHandler(_dTable_RowChanged);
            _dTable.RowChanging +=new DataRowChangeEventHandler(_dTable_RowChanging);
            dgDatabaseFiles.DataSource = _dTable;
        }

        /// <summary>
        /// Builds one column style per DataTable column in ordinal order, choosing the cell editor
        /// by the DatabaseFileColumns value of the index.
        /// </summary>
        private DataGridTableStyle GetDataTableStyles()
        {
            DataGridTableStyle myTableStyle = new DataGridTableStyle();
            myTableStyle.MappingName = _tableStyleMappingName;
            DataGridColumnStyle myColumn = null;
            
            for (int i = 0; i < _dTable.Columns.Count; i++)
            {
                
                if (i == (int)DatabaseFileControl.DatabaseFileColumns.Location)
                {
                    // The location cell is edited through a TextBoxFileFolderOpen placed in the
                    // grid cell, starting at the default file's path; the sizes and the borderless
                    // text box fit it into one row.
                    TextBoxFileFolderOpen textbox_FileFolderOpen = new TextBoxFileFolderOpen();
                    textbox_FileFolderOpen.ChosenPath = _defaultDatabaseFileInfo.FullLocation;
                    textbox_FileFolderOpen.BackColor = System.Drawing.SystemColors.Window;
                    textbox_FileFolderOpen.button_FileFolderOpen.Size = new Size(20, 16);
                    textbox_FileFolderOpen.button_FileFolderOpen.Location = new Point(178, 0);
                    textbox_FileFolderOpen.textBox.Location = new Point(2, 2);
                    textbox_FileFolderOpen.textBox.Size = new Size(172, 20);
                    textbox_FileFolderOpen.textBox.BorderStyle = BorderStyle.None;

                    // Browsing uses FileOnSQLServer mode with SQlServerInfo, so that property
                    // should be set before BindData.
                    textbox_FileFolderOpen.TextBoxFileFolderOpenType = TextBoxFileFolderOpenType.FileOnSQLServer;
                    textbox_FileFolderOpen.SetSQLServerInfo(_sQLServerInfo);
                    textbox_FileFolderOpen.Button_FileFolderOpen_Click += new EventHandler(Button_FileFolderOpen_Click);
                    myColumn = new ControlDataGridColumn(textbox_FileFolderOpen);
                    myColumn.WidthChanged += new EventHandler(dataGridColumnStyle_WidthChanged);
                    // Log tables have no file group column, so their location column gets 275
                    // pixels instead of 175.
                    if (_databaseFileType == DatabaseFileType.DataFile)
                    {
                        (myColumn as ControlDataGridColumn).Control.Width = 175;
                    }
                    else
                    {
                        (myColumn as ControlDataGridColumn).Control.Width = 275;
                    }

                    (myColumn as ControlDataGridColumn).Control.Height = 10;
                    myColumn.Width = (myColumn as ControlDataGridColumn).Control.Width;
                    // The hosted control's height becomes the preferred row height of the whole
                    // table style.
                    myTableStyle.PreferredRowHeight = (myColumn as ControlDataGridColumn).Control.Height;
                }
                else if (i == (int)DatabaseFileColumns.FileGroup)
                {
                    ComboBox fileGroupComboBox = new ComboBox();
                    BindFileGroups(fileGroupComboBox);
                    fileGroupComboBox.Leave += new EventHandler(FileGroupsComboBox_Leave);
                    myColumn = new ControlDataGridColumn(fileGroupComboBox);
                    myColumn.WidthChanged += new EventHandler(dataGridColumnStyle_WidthChanged);
                    (myColumn as ControlDataGridColumn).Control.Width = 100;
                    myColumn.Width = (myColumn as ControlDataGridColumn).Control.Width;

                }
                else if (i == (int)DatabaseFileColumns.InitialSize)
                {
                    myColumn = new DataGridTextBoxColumn();
                    myColumn.Width = 80;
                }
                else
                {
                    myColumn = new DataGridTextBoxColumn();
                    myColumn.Width = 135;
                }
                // MappingName must equal the DataColumn name for the grid to bind the column; the
                // header shows the same text.
                myColumn.HeaderText = _dTable.Columns[i].ColumnName;
                myColumn.MappingName = _dTable.Columns[i].ColumnName;
                myTableStyle.GridColumnStyles.Add(myColumn);
            }
            // Copies the grid's sorting setting, which InitializeComponent turns off.
            myTableStyle.AllowSorting = dgDatabaseFiles.AllowSorting;
            return myTableStyle;
        }

        /// <summary>
        /// Copies each item into a new row. Items are cast to DatabaseFileInfo, so the list must
        /// hold that class. Name and location are copied only for items whose FileType is DataFile
        /// or LogFile. The file group is copied only when this control shows data files, since log
        /// tables lack that column.
        /// </summary>
        private void BindDatabaseFiles()
        {
            if (_lstDatabaseFiles != null)
            {
                foreach (DatabaseFileInfo dInfo in _lstDatabaseFiles)
                {
    
                    DataRow newRow = _dTable.NewRow();
                    if (dInfo.FileType == DatabaseFileType.DataFile)
                    {
                        newRow[(int)DatabaseFileColumns.LogicalName] = dInfo.LogicalName;
                        newRow[(int)DatabaseFileColumns.Location] = dInfo.FullLocation;
                    }
                    else if (dInfo.FileType == DatabaseFileType.LogFile)
                    {
                        newRow[(int)DatabaseFileColumns.LogicalName] = dInfo.LogicalName;
                        newRow[(int)DatabaseFileColumns.Location] = dInfo.FullLocation;
                    }
                    newRow[(int)DatabaseFileColumns.InitialSize] = dInfo.InitialSize;
                    if (_databaseFileType == DatabaseFileType.DataFile)
                    {
                        newRow[(int)DatabaseFileColumns.FileGroup] = dInfo.FileGroupName;
                    }
                    _dTable.Rows.Add(newRow);
                }
            }
        }

        /// <summary>
        /// Builds the column set for the current DatabaseFileType; for any other type no columns
        /// are created.
        /// </summary>
        private void CreateDataTableColumns()
        {
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            if (_databaseFileType == DatabaseFileType.DataFile) CreateDatabaseColumnsForDataFiles();
            if (_databaseFileType == DatabaseFileType.LogFile) CreateDataTableColumnsForLogFiles();
            // BindData later resets the counter from the row count.
            uniqueFileNameIDCounter++;
        }

        private void CreateDataTableColumnsForLogFiles()
        {
            // Looping over the enum count and testing each index adds columns in
            // DatabaseFileColumns order, so ordinals equal the enum values that ValidateColumn and
            // the indexers use. This gives three columns: FileType and FileGroup get none.
            int numberOfColumns = Enum.GetValues(typeof(DatabaseFileControl.DatabaseFileColumns)).GetLength(0);
            for (int i = 0; i < numberOfColumns; i++)
            {
                DataColumn column;
                if (i == (int)DatabaseFileControl.DatabaseFileColumns.LogicalName)
                {
                    column = new DataColumn();
                    column.ColumnName = "Logisk navn";
                    column.DataType = System.Type.GetType("System.String");
                    // Generated defaults give the grid's new row a numbered logical name and path.
                    column.DefaultValue = RenameFileNames(DatabaseFileType.LogFile);
                    _dTable.Columns.Add(column);
                }
                if (i == (int)DatabaseFileColumns.Location)
                {
                    column = new DataColumn();
                    column.ColumnName = "Placering";
                    column.DataType = System.Type.GetType("System.String");
                    column.DefaultValue = RenameFilePath(DatabaseFileType.LogFile);
                    _dTable.Columns.Add(column);
                }
                if (i == (int)DatabaseFileColumns.InitialSize)
                {
                    column = new DataColumn();
                    column.ColumnName = "Initial størrelse";
                    column.DataType = System.Type.GetType("System.Int32");
                    column.DefaultValue = _defaultDatabaseFileInfo.InitialSize;
                    _dTable.Columns.Add(column);
                }
              
              
            }
        }

        private void CreateDatabaseColumnsForDataFiles()
        {
            // Same scheme as for log files plus FileGroup at ordinal 3, giving four columns;
            // FileType gets none.
            int numberOfColumns = Enum.GetValues(typeof(DatabaseFileControl.DatabaseFileColumns)).GetLength(0);
            
            for (int i = 0; i < numberOfColumns; i++)
            {
                DataColumn column;
                if (i == (int)DatabaseFileControl.DatabaseFileColumns.LogicalName)
                {
                    column = new DataColumn();
                    column.ColumnName = "Logisk navn";
                    column.DataType = System.Type.GetType("System.String");
                    column.DefaultValue = RenameFileNames(DatabaseFileType.DataFile);
                    _dTable.Columns.Add(column);
                }
                if (i == (int)DatabaseFileColumns.Location)
                {
                    column = new DataColumn();
                    column.ColumnName = "Placering";
                    column.DataType = System.Type.GetType("System.String");
                    column.DefaultValue = RenameFilePath(DatabaseFileType.DataFile);
                    _dTable.Columns.Add(column);
                }
                if (i == (int)DatabaseFileColumns.InitialSize)
                {
                    column = new DataColumn();
                    column.ColumnName = "Initial størrelse";
                    column.DataType = System.Type.GetType("System.Int32");
                    column.DefaultValue = _defaultDatabaseFileInfo.InitialSize;
                    _dTable.Columns.Add(column);                    
                }
                if (i == (int)DatabaseFileColumns.FileGroup)
                {
                    column = new DataColumn();
                    column.ColumnName = "Filgruppe";
                    column.DataType = System.Type.GetType("System.String");
                    column.DefaultValue = _defaultDatabaseFileInfo.FileGroupName;
                    _dTable.Columns.Add(column);
                }
            }

        }

        /// <summary>
        /// Adds PRIMARY to the list before binding, so the combo box offers it. With a null list
        /// the combo box stays empty.
        /// </summary>
        private void BindFileGroups(ComboBox combobox)
        {
            if (_lstFileGroups != null)
            {
                if (!_lstFileGroups.Contains("PRIMARY"))
                    _lstFileGroups.Add("PRIMARY");
                combobox.DataSource = _lstFileGroups;
            }
        }

        /// <summary>
        /// An invalid value sets a column error with the messages and a generic RowError. A valid
        /// one clears that column's error and, once no column is in error, all of the row's errors.
        /// </summary>
        private void ValidateColumn(DataColumnChangeEventArgs e)
        {
            string fejlBesked = "";
            object objValueToCheck = e.ProposedValue;
            if (ValidateColumn(e.Column, objValueToCheck, ref fejlBesked))
            {
                // The message box appears only for the first error in a row. Further errors are
                // recorded silently until the row is clean again.
                if (!ColumnAlreadyHasError(e.Row, e.Column) && (e.Row.GetColumnsInError().Length == 0))
                    Functions.ShowMessageBox(this, fejlBesked, "Fejl i kolonne", MessageBoxIcon.Exclamation);

                e.Row.RowError = "Fejl";
                e.Row.SetColumnError(e.Column, fejlBesked);
            }
            else
            {
                e.Row.SetColumnError(e.Column, null);
                if (e.Row.GetColumnsInError().GetLength(0) == 0)
                    e.Row.ClearErrors();
            }
        }

        private bool ColumnAlreadyHasError(DataRow row, DataColumn column)
        {
            DataColumn[] dataColumnArray = row.GetColumnsInError();

            foreach (DataColumn col in dataColumnArray)
            {
                if (col.Ordinal == column.Ordinal)
                    return true;
            }

            return false;
        }
        
        /// <summary>
        /// Returns true when the value is invalid, appending messages to fejlBesked. Columns
        /// without a case, such as FileGroup, are never reported.
        /// </summary>
        private bool ValidateColumn(DataColumn dataColumn, object objValueToCheck, ref string fejlBesked)
        {

            bool isError = false;

            switch ((DatabaseFileColumns)dataColumn.Ordinal)
            {
                case DatabaseFileColumns.LogicalName:
                    // DBNull becomes null here and is reported as an invalid file name.
                    string logicalName = objValueToCheck as string;
                    try
                    {
                        // CheckFileName first builds a FileInfo from the same text and reports any
                        // failure, including null or empty text, as FileNameException, so those
                        // inputs land in that branch. The bare catch below swallows any other
                        // exception and accepts the value.
                        CheckFileName(logicalName);
                        FileInfo fi = new FileInfo(logicalName);
                    }
                    catch (ArgumentNullException)
                    {
                        fejlBesked += "Indtast et filnavn! \r\n";
                        isError = true;
                    }
                    catch (ArgumentException)
                    {
                        fejlBesked += "Indtast et gyldigt filnavn! \r\n";
                        isError = true;
                    }
                    catch (PathTooLongException)
                    {
                        fejlBesked += "Det indtastede filnavn er for langt! \r\n";
                        isError = true;
                    }
                    catch (System.NotSupportedException)
                    {
                        fejlBesked += "Indtast et gyldigt filnavn! \r\n";
                        isError = true;
                    }
                    catch (FileNameException)
                    {
                        fejlBesked += "Det indtastede filnavn indeholder ugyldige tegn! \r\n";
                        isError = true;
                    }
                    catch
                    {

                    }
                    break;
                case DatabaseFileColumns.Location:
                    // Checked like the logical name, with DirectoryInfo as the second check.
                    string location = objValueToCheck as string;
                    try
                    {
                        CheckFileName(location);
                        DirectoryInfo di = new DirectoryInfo(location);
                    }
                    catch (ArgumentNullException)
                    {
                        fejlBesked += "Angiv en placering! \r\n";
                        isError = true;
                    }
                    catch (ArgumentException)
                    {
                        fejlBesked += "Angiv en gyldig placering! \r\n";
                        isError = true;
                    }
                    catch (PathTooLongException)
                    {
                        fejlBesked += "Den angivne placering er for lang! \r\n";
                        isError = true;
                    }
                    catch (FileNameException)
                    {
                        fejlBesked += "Det indtastede filnavn indeholder ugyldige tegn! \r\n";
                        isError = true;
                    }
                    catch
                    {

                    }
                    break;
                    
                case DatabaseFileColumns.InitialSize:
                    try
                    {
                        // Unboxing cast: DBNull or a value that is not Int32 throws
                        // InvalidCastException and is reported as not an integer. A size of 0 or
                        // less fails the positive check, while 1 passes.
                        int initialFileSize = (int)objValueToCheck;
                        if (initialFileSize < 1)
                        {
                            fejlBesked += "Initial størrelse skal være positiv! \r\n";
                            isError = true;
                        }
                    }
                    catch (System.InvalidCastException)
                    {
                        fejlBesked += "Initial størrelse skal være et heltal!";
                        isError = true;
                    }
                    break;
            }

            return isError;
        }

        /// <summary>
        /// Refreshes the column DefaultValues shown in the grid's new row from
        /// DefaultDatabaseFileInfo and the current counter. Callers adjust the counter around the
        /// call to choose the number.
        /// </summary>
        public void ApplyDefaultValuesToNewLine()
        {
            if (_databaseFileType == DatabaseFileType.DataFile)
            {
                _dTable.Columns[(int)DatabaseFileColumns.LogicalName].DefaultValue = RenameFileNames(DatabaseFileType.DataFile);
                _dTable.Columns[(int)DatabaseFileColumns.Location].DefaultValue = RenameFilePath(DatabaseFileType.DataFile);
                _dTable.Columns[(int)DatabaseFileColumns.InitialSize].DefaultValue = _defaultDatabaseFileInfo.InitialSize;
                _dTable.Columns[(int)DatabaseFileColumns.FileGroup].DefaultValue = _defaultDatabaseFileInfo.FileGroupName;
            }
            else
            {
                _dTable.Columns[(int)DatabaseFileColumns.LogicalName].DefaultValue = RenameFileNames(DatabaseFileType.LogFile);
                _dTable.Columns[(int)DatabaseFileColumns.Location].DefaultValue = RenameFilePath(DatabaseFileType.LogFile);
                _dTable.Columns[(int)DatabaseFileColumns.InitialSize].DefaultValue = _defaultDatabaseFileInfo.InitialSize;
            }

        }

        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// The grid fills the control, anchored on all sides, with navigation and sorting turned
        /// off.
        /// </summary>
        private void InitializeComponent()
        {
            this.dgDatabaseFiles = new System.Windows.Forms.DataGrid();
            ((System.ComponentModel.ISupportInitialize)(this.dgDatabaseFiles)).BeginInit();
            this.SuspendLayout();
            // 
            // dgDatabaseFiles
            // 
            this.dgDatabaseFiles.AllowNavigation = false;
            this.dgDatabaseFiles.AllowSorting = false;
            this.dgDatabaseFiles.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgDatabaseFiles.DataMember = "";
            this.dgDatabaseFiles.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgDatabaseFiles.Location = new System.Drawing.Point(0, 0);
            this.dgDatabaseFiles.Name = "dgDatabaseFiles";
            this.dgDatabaseFiles.Size = new System.Drawing.Size(550, 250);
            this.dgDatabaseFiles.TabIndex = 8;
            // 
            // DatabaseFileControl
            // 
            this.Controls.Add(this.dgDatabaseFiles);
            this.Name = "DatabaseFileControl";
            this.Size = new System.Drawing.Size(550, 250);
            ((System.ComponentModel.ISupportInitialize)(this.dgDatabaseFiles)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Inserts the counter before the _Data or _Log suffix of the default logical name:
        /// Sales_Data with counter 2 gives Sales_2_Data. A name without the suffix comes back
        /// unchanged, and every occurrence of the suffix is replaced.
        /// </summary>
        private string RenameFileNames(DatabaseFileType fileType)
        {
            string newFileName = "";
            if (fileType == DatabaseFileType.DataFile)
            {
                newFileName = _defaultDatabaseFileInfo.LogicalName.Replace("_Data", "_" + uniqueFileNameIDCounter.ToString() + "_Data");
            }
            else
            {
                newFileName = _defaultDatabaseFileInfo.LogicalName.Replace("_Log", "_" + uniqueFileNameIDCounter.ToString() + "_Log");
            }
            return newFileName;
        }

        /// <summary>
        /// Does the same to the default path and also turns .mdf into .ndf for data files.
        /// D:\SQL\Sales_Data.mdf with counter 0 gives D:\SQL\Sales_0_Data.ndf, and
        /// D:\SQL\Sales_Log.ldf gives D:\SQL\Sales_0_Log.ldf. A path lacking these substrings comes
        /// back unchanged.
        /// </summary>
        private string RenameFilePath(DatabaseFileType fileType)
        {
            string newFilePath = "";
            if (fileType == DatabaseFileType.DataFile)
            {
                newFilePath = _defaultDatabaseFileInfo.FullLocation.Replace("_Data.mdf", "_" + uniqueFileNameIDCounter.ToString() + "_Data.ndf");
            }
            else
            {
                newFilePath = _defaultDatabaseFileInfo.FullLocation.Replace("_Log.ldf", "_" + uniqueFileNameIDCounter.ToString() + "_Log.ldf");
            }
            return newFilePath;
        }

        /// <summary>
        /// Turns a failed character check into FileNameException, which ValidateColumn reports as
        /// invalid characters.
        /// </summary>
        private void CheckFileName(string fullFileName)
        {
            if (!CheckForInvalidChars(fullFileName))
            {
                throw new FileNameException();
            }
        }

        /// <summary>
        /// Returns true when valid, the opposite sense of ValidateColumn's result. The directory
        /// part is checked against invalid path characters and the name part against invalid file
        /// name characters.
        /// </summary>
        private bool CheckForInvalidChars(string textStr)
        {
            bool isValid = true;

            try
            {
                // Relative text such as a bare logical name is resolved against the current
                // directory, so DirectoryName is that directory and mainly the name itself is
                // tested.
                FileInfo fullFileName = new FileInfo(textStr);
                char[] invalidPathChars = System.IO.Path.GetInvalidPathChars();

                string fileName = fullFileName.DirectoryName;
                for (int j = 0; j < fileName.Length; j++)
                {
                    char actChar = fileName[j];
                    foreach (char invChar in invalidPathChars)
                    {
                        if (actChar == invChar)
                        {
                            isValid = false;
                            // The break leaves only the inner loop; the isValid check after it
                            // ends the outer one.
                            break;
                        }
                    }
                    if (!isValid)
                        break;
                }

                if (isValid)
                {
                    invalidPathChars = System.IO.Path.GetInvalidFileNameChars();
                    fileName = fullFileName.Name;

                    for (int j = 0; j < fileName.Length; j++)
                    {
                        char actChar = fileName[j];
                        foreach (char invChar in invalidPathChars)
                        {
                            if (actChar == invChar)
                            {
                                isValid = false;
                                break;
                            }
                        }
                        if (!isValid)
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, such as from null or empty text or a null DirectoryName for a
                // root path, counts as invalid.
                isValid = false;
            }

            return isValid;
        }
    }
}
