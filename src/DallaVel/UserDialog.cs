/*
 * Base dialog for wizard plugins. StartDisplay loads the chosen plugin infos from the state
 * controller, picks this plugin's entry and calls BindData. EndDisplay calls GetBoundData and then
 * writes the infos back, so subclasses fill those two hooks. Messages go through the hosting
 * form's DialogMessage, which is fetched lazily. Static helpers switch the cursor, format
 * exceptions and convert lists of objects or Hashtables into DataSet tables by reflection.
 */
using System;
using System.Windows.Forms;
using GARRORIO.Common.Exceptions;
using GARRORIO.Common.Interfaces;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Common;
using System.Data;
using System.Reflection;

namespace DallaVel
{
	public class UserDialog : GARRORIOBaseDialog, ILDVDialog
	{
		#region Variables

		protected ErrorProvider errProvider;
		/// <summary>
		/// Stays null until it is read while the dialog sits on a form; see InitializeMessageBox.
		/// </summary>
		private DialogMessage _dialogMessage = null;
		protected StateController _stateController;
		/// <summary>
		/// Set by StartDisplay and written back to the state controller by EndDisplay.
		/// </summary>
		protected IChosenPluginInfos _chosenPluginInfos;
		protected string _PluginIdentityName;
		protected DialogResult _dialogResult;
		#endregion Variables

		#region Properties
		/// <summary>
		/// Text returned inside GARRORIODialogInfo; empty unless a subclass sets it.
		/// </summary>
		protected string _dialogInfo = "";

		protected string StartupPath
		{
			get { return Application.StartupPath; }
		}

		protected DialogMessage DialogMessage
		{
			get
			{
				//get the dialogmessage from the main form as lazy as possible
				InitializeMessageBox();

				return _dialogMessage;
			}
		}
		#endregion Properties

		// constructor
		public UserDialog() : base()
		{
			// This constructor leaves _stateController null, so StartDisplay and EndDisplay need
			// the two-argument constructor.
			InitializeComponent();
		}

		public UserDialog(string PluginIdentityName, StateController stateController) : base()
		{
			InitializeComponent();
			_stateController = stateController;
			_PluginIdentityName = PluginIdentityName;
			this.DoubleClick += new System.EventHandler(this.UserDialog_DoubleClick);
		}

		#region Methods

		protected void InitializeMessageBox()
		{
			//only if not already fetched and a parent form is present
			if (_dialogMessage == null && FindForm() != null)
			{
				// The hosting form must implement IMessageForm, or the cast throws. If no form is
				// found, the lookup is retried on the next access.
				_dialogMessage = ((IMessageForm)FindForm()).DialogMessage;
			}
		}

		private void InitializeComponent()
		{
			this.errProvider = new ErrorProvider();
			this.errProvider.ContainerControl = this;

			//
			//	UserDialog
			//
			this.Name = "UserDialog";
			this.Size = new System.Drawing.Size(792, 454);
		}

		// The following methods is implementations of the ILDVDialog interface.
		public virtual void PreEndDisplay(GARRORIODialogDirection direction)
		{

		}

		public virtual void EndDisplay(GARRORIODialogDirection direction)
		{
			// Bound control values are read first so the infos saved below include the user's
			// edits.
			GetBoundData();

			// Save the plugin info
            _stateController.ChosenPluginInfos = _chosenPluginInfos;
		}

		public virtual void StartDisplay(GARRORIODialogDirection direction)
		{
			_chosenPluginInfos = _stateController.ChosenPluginInfos;
            // Selects this dialog's plugin by identity name before BindData runs, so bindings see
            // the current entry.
            base.PluginInfo = _chosenPluginInfos.GetSpecificPluginInfo(_PluginIdentityName);

			BindData();
		}

		public virtual bool ValidateTermination(GARRORIODialogDirection direction)
		{
			return true;
		}

		public virtual GARRORIODialogInfo GARRORIODialogInfo
		{
			get
			{
				// A new info object is built on every read from the current _dialogInfo text.
				return new GARRORIODialogInfo(this._dialogInfo);
			}
		}

		protected virtual void BindData()
		{			
		}

		protected virtual void GetBoundData()
		{
		}
        #endregion Methods

        #region Static methods, used all over the GARRORIO modules

        /// <summary>
        /// Set the cursor to NORMAL - within current scope only.
        /// Call immediately after waiting op operation.
        /// </summary>
        /// <param name="form"></param>
        public static void SetNormalCursor(Form form)
        {
            // Defaults to pumping messages, so the cursor change is drawn at once.
            SetNormalCursor(form, true);
        }

        /// <summary>
        /// Set the cursor to NORMAL - w/wo DoEvents
        /// </summary>
        /// <param name="form"></param>
        /// <param name="doEvents"></param>
        public static void SetNormalCursor(Form form, bool doEvents)
        {
            form.Cursor = Cursors.Default;
            if (doEvents)
            {
                // DoEvents processes pending window messages so the cursor change is shown before
                // the caller continues.
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Set the cursor to WAIT - within current scope only.
        /// Call immediately before having lenghty operation.
        /// </summary>
        /// <param name="form"></param>
        public static void SetWaitCursor(Form form)
        {
            SetWaitCursor(form, true);
        }

        /// <summary>
        /// Set the cursor to WAIT - w/wo DoEvents
        /// </summary>
        /// <param name="form"></param>
        public static void SetWaitCursor(Form form, bool doEvents)
        {
            form.Cursor = Cursors.WaitCursor;
            if (doEvents)
            {
                Application.DoEvents();
            }
        }

        public static string FormatExMessage(Exception ex)
        {
            // TargetSite can be null, hence the null-conditional. With no inner exception,
            // GetBaseException returns ex itself, so its message appears twice.
            return ex.Message + System.Environment.NewLine + "base exception:" + System.Environment.NewLine +
                ex.GetBaseException().Message + System.Environment.NewLine + "Thrown in:" + System.Environment.NewLine +
                ex.TargetSite?.ToString() + System.Environment.NewLine + "StackTrace:" + System.Environment.NewLine + ex.StackTrace;
        }

        /// <summary>
        /// Reuses a table with the given name if one exists, otherwise adds a new one. A null
        /// dataSet is replaced by a new one, and an empty list still leaves an empty table.
        /// </summary>
        public static DataSet ConvertIListToDataSet(System.Collections.IList list, DataSet dataSet, string newTableName)
        {
            if (dataSet == null)
            {
                dataSet = new System.Data.DataSet();
            }

            DataTable dataTable;
            int indexOfTable = dataSet.Tables.IndexOf(newTableName);

            if (indexOfTable > -1)
            {
                dataTable = dataSet.Tables[indexOfTable];
            }
            else
            {
                dataTable = new System.Data.DataTable(newTableName);
                dataSet.Tables.Add(dataTable);
            }			

            for (int i = 0; i < list.Count; i++)
            {
                object tempEmp = list[i];
                if (i == 0)
                {
                    // Columns come only from the first item. Later items must share its keys or
                    // properties, since CreateRow writes cells by column name.
                    CreateColumns(tempEmp, dataTable);
                }
                foreach (DataColumn column in dataTable.Columns)
                {
                    // Reapplied for every item on all columns, including ones that existed before,
                    // so missing values can stay DBNull.
                    column.AllowDBNull = true;
                }
                CreateRow(tempEmp, dataTable);
            }

            return dataSet;
        }

        private static void CreateColumns(System.Object obj, DataTable dataTable)
        {
            // Hashtable keys become column names. Each column's type comes from the first value,
            // with null or DBNull values giving Object.
            if (obj.GetType().Name == typeof(System.Collections.Hashtable).Name)
            {
                System.Collections.IDictionaryEnumerator enumerator = (obj as System.Collections.Hashtable).GetEnumerator();
                while (enumerator.MoveNext())
                {
                    System.Data.DataColumn column = new System.Data.DataColumn();
                    if (enumerator.Value != null && enumerator.Value.GetType().Name != typeof(DBNull).Name)
                    {
                        column.DataType = enumerator.Value.GetType();
                    }
                    else
                    {
                        column.DataType = typeof(System.Object);
                    }

                    column.ColumnName = enumerator.Key.ToString();

                    // An existing column of the same name is kept and its type is not changed.
                    if (!dataTable.Columns.Contains(column.ColumnName))
                    {
                        dataTable.Columns.Add(column);
                    }
                }
            }
            else
            {
                PropertyInfo[] propInfo = obj.GetType().GetProperties();

                foreach (PropertyInfo tempInfo in propInfo)
                {
                    string ColumnName = tempInfo.Name;
                    if (!dataTable.Columns.Contains(ColumnName))
                    {
                        System.Data.DataColumn dc = new System.Data.DataColumn();
                        // A DataColumn cannot use a Nullable type, so int? becomes Int32 and plain
                        // types pass through.
                        dc.DataType = Nullable.GetUnderlyingType(tempInfo.PropertyType) ?? tempInfo.PropertyType;
                        dc.ColumnName = ColumnName;
                        dataTable.Columns.Add(dc);
                    }
                }
            }
        }

        private static void CreateRow(System.Object obj, DataTable dataTable)
        {
            DataRow row = dataTable.NewRow();

            if (obj.GetType().Name == typeof(System.Collections.Hashtable).Name)
            {
                System.Collections.IDictionaryEnumerator enumerator = (obj as System.Collections.Hashtable).GetEnumerator();
                while (enumerator.MoveNext())
                {
                    // Each key must already be a column of the table.
                    row[enumerator.Key.ToString()] = enumerator.Value;
                }
            }
            else
            {
                PropertyInfo[] propInfo = obj.GetType().GetProperties();

                foreach (PropertyInfo tempInfo in propInfo)
                {
                    string ColumnName = tempInfo.Name;
                    // Null property values are skipped, so their cells keep the new row's DBNull
                    // default.
                    if (tempInfo.GetValue(obj, null) != null)
                    {
                        object TempValue = tempInfo.GetValue(obj, null);
                        row[ColumnName] = TempValue;
                    }
                }
            }

            dataTable.Rows.Add(row);
        }

        /// <summary>
        /// Builds an indented text tree of control names. A panel holding one button yields
        /// "panel", "{", "    button;" and "}" on separate lines.
        /// </summary>
        private string ListControlNames(Control.ControlCollection CC, string indent)
        {
            string res = "";
            foreach (Control C in CC)
            {
                res += indent + C.Name;
                if (C.Controls != null && C.Controls.Count > 0)
                {
                    res += indent + "\r\n" + indent + "{\r\n";
                    res += ListControlNames(C.Controls, "    " + indent);
                    res += indent + "}\r\n";
                }
                else
                    res += ";\r\n";
            }
            return res;
        }

        private void UserDialog_DoubleClick(object sender, EventArgs e)
        {
        }

        #endregion

        #region Helper messages

        protected void ShowMessage(string message, string headLine)
        {
            ShowMessage(message, headLine, MessageBoxIcon.Information, MessageBoxButtons.OK);
        }

        protected void ShowMessage(string message, string headLine, MessageBoxIcon icon)
        {
            ShowMessage(message, headLine, icon, MessageBoxButtons.OK);
        }

        protected void ShowMessage(string message, string headLine, MessageBoxIcon icon, MessageBoxButtons buttons)
        {
            // When no host form provides a DialogMessage, the message is dropped without being
            // shown.
            if (DialogMessage != null)
            {
                DialogMessage.ShowMessage(message, headLine, icon, buttons, false);
            }
        }
        #endregion
    }
}
