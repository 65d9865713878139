/*
 * Drives a wizard form from a configured script. For each dialog shown, PerformDialogAction
 * fetches the script for the plugin and control name and runs its actions in order through
 * PerformAction, which dispatches on the runtime type of each action object. Control actions find
 * a child control by name with MatchControl and wait until it is enabled. They then go to a
 * ListView, TreeView or DataGrid overload, or to PerformStandardAction, which invokes methods,
 * sets properties by reflection, waits or asserts values. Text values pass through valueLookup,
 * which replaces [!...!] tokens with a per-instance timestamp, five per-instance GUIDs and session
 * variables written by SetVariable actions. Detected errors go through HandleError, which switches
 * automation off and throws, so later dialogs are shown for manual use.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Data;
using System.Text.RegularExpressions;

using System.Collections;
using GARRORIO.Common;

namespace GARRORIO.Wizard
{
	/// <summary>
	/// Holds the state of one automation run: the wizard form, its message panel, the script
	/// configuration, the session variables and the token values fixed at construction.
	/// </summary>
	public class Automation
	{
		private PluginManager _form;
		private Control _mainControl;
		/// <summary>
		/// Message panel found by name in the constructor; AssertMessage hides it after checking
		/// the title.
		/// </summary>
		private Control _messageControl;
        /// <summary>
        /// Source of the title that AssertMessage compares against.
        /// </summary>
        private GARRORIO.Common.DialogMessage _dialogMessage;
        /// <summary>
        /// Cleared by HandleError; while false, PerformDialogAction only shows dialogs and runs no
        /// actions.
        /// </summary>
        private bool _enabled;
        private GARRORIO.Common.Automation.AutomationConfig _automationConfig;
        /// <summary>
        /// Reset at the start of each PerformDialogAction and set only when a Display action runs,
        /// so callers can tell whether the last automated dialog was shown.
        /// </summary>
        private bool _isLastDialogDisplayed;
        private PluginManager form
        {
            get { return _form; }
        }
        private Control mainControl
        {
            get { return _mainControl; }
        }

        public GARRORIO.Common.Automation.AutomationConfig AutomationConfig
        {
            set { _automationConfig = value; }
            get { return _automationConfig; }
        }
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>
        /// Replacing this table swaps the whole set of session variables that valueLookup and
        /// ModeCond read and SetVariable writes.
        /// </summary>
        public Hashtable GlobalValue
        {
            get { return _globalValue; }
            set { _globalValue = value; }
        }

        public bool IsLastDialogDisplayed
        {
            get { return _isLastDialogDisplayed; }
        }

        // Variabler til [!Date!], [!Datetime!], [!GUID1!] osv.
        private DateTime _now = DateTime.Now;
        /// <summary>
        /// The timestamp above and these five GUIDs are created once per Automation instance, so
        /// every [!Date!], [!Datetime!] or [!GUIDn!] token in one run resolves to the same text.
        /// </summary>
        private Guid _guid1 = Guid.NewGuid();
        private Guid _guid2 = Guid.NewGuid();
        private Guid _guid3 = Guid.NewGuid();
        private Guid _guid4 = Guid.NewGuid();
        private Guid _guid5 = Guid.NewGuid();

        // Session variable
        private Hashtable _globalValue = new Hashtable();

        /// <summary>
        /// Looks for the message panel only among the form's direct children; if none is named
        /// pnlMessage the field stays null. Automation starts enabled.
        /// </summary>
        public Automation(PluginManager form, Control mainControl, GARRORIO.Common.Automation.AutomationConfig config)
        {
            _automationConfig = config;
            _form = form;
            _mainControl = mainControl;
            foreach (Control control in _form.Controls)
            {
                if (control.Name == "pnlMessage")
                {
                    _messageControl = control;
                    break;
                }
            }
            _dialogMessage = _form.DialogMessage;
            Enabled = true;
        }

		/// <summary>
		/// Runs the standard actions first without raising an error on unknown types, then handles
		/// selection by index or by item text. A case here returns at once; an error is raised only
		/// when neither this switch nor PerformStandardAction knew the action type.
		/// </summary>
		private void PerformControlAction(ListView control, GARRORIO.Common.Automation.ControlAction action)
		{
			int result=PerformStandardAction(control, action, false);
			int index = -1;
			switch (action.action)
			{
				case GARRORIO.Common.Automation.ControlActionType.addSelection:
						// The value is looked up for tokens and parsed as a zero-based item index,
						// e.g. "2" selects the third item; int.Parse throws on non-numeric text.
						index= int.Parse(valueLookup(action.propertyValue));
						control.Items[index].Selected=true;
					return;
				case GARRORIO.Common.Automation.ControlActionType.addTextSelection:
						index=-1;
						// Selects only the first item whose text equals the looked-up value; with
						// no match nothing changes.
						foreach (ListViewItem item in control.Items)
						{						
							if( item.Text==valueLookup(action.propertyValue) ) {
								index=control.Items.IndexOf(item);
								item.Selected=true;
								break;
							}
						}
					return;
				case GARRORIO.Common.Automation.ControlActionType.removeSelection:
						index= int.Parse(valueLookup(action.propertyValue));
						control.Items[index].Selected=false;
					return;
				case GARRORIO.Common.Automation.ControlActionType.removeItemTextSelection:
						index=-1;
						foreach (ListViewItem item in control.Items)
						{						
							if( item.Text==valueLookup(action.propertyValue) ) {
								index=control.Items.IndexOf(item);
								item.Selected=false;
								break;
							}
						}
					return;
			}
			if (result==-1) {
                HandleError("Ukendt action type:"+action.action.ToString());
            }
		}

        /// <summary>
        /// Kald af event på datagrid
        /// </summary>
        /// <param name="control"></param>
        /// <param name="action"></param>
        private void PerformControlAction(System.Windows.Forms.DataGrid control, GARRORIO.Common.Automation.ControlAction action)
        {
            // Standard actions run first. For setProperty, PerformStandardAction does nothing on a
            // DataGrid, so the cell write below is the only effect.
            int result = PerformStandardAction(control, action, false);
            int index = -1;
            switch (action.action)
            {
                case GARRORIO.Common.Automation.ControlActionType.setProperty:
                    ((DataTable)control.DataSource).Rows[control.CurrentRowIndex][action.property] = action.propertyValue;
                    return;
                case GARRORIO.Common.Automation.ControlActionType.addTextSelection:
                case GARRORIO.Common.Automation.ControlActionType.addTextSelectionOnly:
                    // Both text-selection types behave the same here and work with a DataTable or
                    // the first table of a DataSet. There is no break, so with several matching
                    // rows the last one becomes current; index starts at -1 and is raised before
                    // each compare, so the first row is 0.
                    foreach (DataRow dataRow in (control.DataSource as DataTable ?? ((DataSet)control.DataSource).Tables[0]).Rows)
                    {
                        index++;
                        if (dataRow[action.property].ToString() == valueLookup(action.propertyValue))
                        {
                            control.CurrentRowIndex = index;
                        }
                    }
                    return;
                case GARRORIO.Common.Automation.ControlActionType.addSelection:
                    // Without a property value the current row is set to -1.
                    if (action.propertyValueSpecified)
                    {
                       index = int.Parse(valueLookup(action.propertyValue));
                    }
                   else
                    {
                        index = -1;
                    }
                    control.CurrentRowIndex = index;
                    return;
            }
            if (result == -1)
            {
                HandleError("Ukendt action type:" + action.action.ToString());
            }
        }

		/// <summary>
		/// Only top-level nodes are searched, and selection is expressed by checking or unchecking
		/// nodes.
		/// </summary>
		private void PerformControlAction(TreeView control, GARRORIO.Common.Automation.ControlAction action)
		{
			int result=PerformStandardAction(control, action, false);
			int index = -1;
			switch (action.action)
			{
				case GARRORIO.Common.Automation.ControlActionType.addSelection:
						index	= int.Parse(valueLookup(action.propertyValue));
						control.Nodes[index].Checked=true;
					return;
				case GARRORIO.Common.Automation.ControlActionType.addTextSelection:
						index=-1;
						foreach (TreeNode treeNode in control.Nodes)
						{						
							if( treeNode.Text==valueLookup(action.propertyValue) ) {
								index=control.Nodes.IndexOf(treeNode);
								treeNode.Checked=true;
								break;
							}
						}
					return;
                // Unlike addTextSelection, every top-level node is visited: matching nodes are
                // checked and all others unchecked, so duplicate texts are all checked.
                case GARRORIO.Common.Automation.ControlActionType.addTextSelectionOnly:
                    index = -1;
                    foreach (TreeNode treeNode in control.Nodes)
                    {
                        if (treeNode.Text == valueLookup(action.propertyValue))
                        {
                            index = control.Nodes.IndexOf(treeNode);
                            treeNode.Checked = true;
                        }
                        else
                        {
                            treeNode.Checked = false;
                        }
                    }
                    return;
                case GARRORIO.Common.Automation.ControlActionType.removeTextSelection:
						index=-1;
						foreach (TreeNode treeNode in control.Nodes)
						{						
							if( treeNode.Text==valueLookup(action.propertyValue) ) {
								index=control.Nodes.IndexOf(treeNode);
								treeNode.Checked=false;
								break;
							}
						}
					return;
			}
			if (result==-1) {
                HandleError("Ukendt action type:" + action.action.ToString());
            }
		}

		/// <summary>
		/// Polls once a second and pumps the message loop so the form can update and re-enable the
		/// control. After more than 360 polls HandleError throws, which ends the wait.
		/// </summary>
		private void WaitControlEnabled(Control control)
		{
			Int32 count = 0;
			while (!control.Enabled) 
			{
				GARRORIO.Common.Functions.Writeline("Automation:: Control låst, sover i 1 sek.");
				System.Threading.Thread.Sleep(1000);
                System.Windows.Forms.Application.DoEvents();
                count++;
                if (count > 360)
                {
                    HandleError("Forventet tilgængelig kontrol " + control.Name + " var låst i over et minut.");
                }
			}
		}

		/// <summary>
		/// Token replacement is skipped entirely when the text has no "[!". Built-in tokens are
		/// replaced first. Then each session variable whose key starts with v_ replaces the token
		/// made from the rest of the key: key v_user with value bob turns "id_[!user!]" into
		/// "id_bob". Unknown tokens stay as written.
		/// </summary>
		private string valueLookup(string xmlValue)
		{
			string value=xmlValue;
			// Ændre værdien ved hjælp af specielle værdier (dato, guid,variabler)
			if (value.IndexOf("[!")>-1) 
			{
				// Specielle indbyggede variable.
				value = value.Replace("[!Date!]",_now.ToString("yyyyMMdd"));
				value = value.Replace("[!Datetime!]",_now.ToString("yyyyMMdd_HHmmss"));
				value = value.Replace("[!GUID1!]",_guid1.ToString());
				value = value.Replace("[!GUID2!]",_guid2.ToString());
				value = value.Replace("[!GUID3!]",_guid3.ToString());
				value = value.Replace("[!GUID4!]",_guid4.ToString());
				value = value.Replace("[!GUID5!]",_guid5.ToString());
				
				// Bytter variable efter globale variable som start med v_
				if (value.IndexOf("[!")>-1) 
				{
					// Keys are read as strings, and the value's ToString text is inserted.
					foreach(string key in GlobalValue.Keys) {
						if (key.StartsWith("v_") && value.IndexOf("[!"+key.Substring(2)+"!]")>-1)
						  value = value.Replace("[!"+key.Substring(2)+"!]",GlobalValue[key].ToString());
					}
				}
			}
			return value;
		}

		/// <summary>
		/// Chooses the conversion from the property's type: string, int or bool. Any other type, or
		/// a read-only property, raises an error.
		/// </summary>
		private void SetControlProperty(Control control, GARRORIO.Common.Automation.ControlAction action)
		{
			Type type=control.GetType();
			PropertyInfo propertyInfo=type.GetProperty(action.property);

			if( typeof(string).IsAssignableFrom(propertyInfo.PropertyType) && propertyInfo.CanWrite) {
				string value = action.propertyValue;
				value=valueLookup(value);
        // A value starting with the marker is a list of choices: "¤a¤b¤c" splits into an empty
        // first element and a, b, c, and Next(1, 4) picks index 1 to 3, so the empty element is
        // never chosen.
        if (value.StartsWith("¤")) {
          string[] tempValue = value.Split('¤');
          Random rnd=new Random();
          value = tempValue[rnd.Next(1, tempValue.GetLength(0))];
        }
				propertyInfo.SetValue(control, value, null);
			} else if ( typeof(int).IsAssignableFrom(propertyInfo.PropertyType)  && propertyInfo.CanWrite) {
				// The int path does not run valueLookup, so tokens are not replaced here.
				string value = action.propertyValue;
        // Tilfældig værdi fra og til
				if (value.IndexOf("¤")>-1) {
          // "5¤10" picks a random number from 5 to 9, since the upper bound of Random.Next is
          // exclusive; both parts must parse as integers.
          string[] tempValue = value.Split('¤');
          Random rnd=new Random();
          int startValue = int.Parse(tempValue[0]);
          int stopValue = int.Parse(tempValue[1]);
          value = rnd.Next(startValue, stopValue).ToString();
        } else if (!Regex.IsMatch(value, "^\\d+$")) {
          HandleError("Fejl i kald af setproperty på "+type.Name+": "+control.Name);
        }
        // The value is written only if it consists of digits alone.
        if (Regex.IsMatch(value, "^\\d+$")) {
            propertyInfo.SetValue(control, int.Parse(value), null);
        }
			}
			else if ( typeof(bool).IsAssignableFrom(propertyInfo.PropertyType)  && propertyInfo.CanWrite) {
				// Any text other than "true", in any letter case, sets false.
				propertyInfo.SetValue(control, (action.propertyValue.ToLower()=="true"), null);
			}
			else 
			{
				HandleError("Fejl i kald af setproperty på "+type.Name+": "+control.Name);
			}
		}

		/// <summary>
		/// Looks up a public method by the configured name and calls it with no arguments; the
		/// return value is discarded.
		/// </summary>
		private void InvokeMethod(Control control, GARRORIO.Common.Automation.ControlAction action)
		{
			Type type=control.GetType();
			MethodInfo methodInfo=type.GetMethod(action.method);
			methodInfo.Invoke(control, null);
		}

        /// <summary>
        /// Overload used for ordinary controls: an unknown action type raises an error at once.
        /// </summary>
        private int PerformStandardAction(Control control, GARRORIO.Common.Automation.ControlAction action)
        {
            return PerformStandardAction(control, action, true);
        }

        /// <summary>
        /// Returns 0 when the action was handled or no action type is set, and -1 for a type it
        /// does not know. The typed overloads pass EnableDefault false so they can try their own
        /// action types before deciding on the error.
        /// </summary>
        private int PerformStandardAction(Control control, GARRORIO.Common.Automation.ControlAction action, Boolean EnableDefault)
        {
            int result = 0;
            GARRORIO.Common.Functions.Writeline("Automation:: " + action.ToString());
            PropertyInfo propertyInfo;
            if (action.actionSpecified)
            {
                switch (action.action)
                {
                    case GARRORIO.Common.Automation.ControlActionType.invoke:
                        InvokeMethod(control, action);
                        break;
                    // DataGrid property writes are left to the DataGrid overload of
                    // PerformControlAction, which runs after this method returns.
                    case GARRORIO.Common.Automation.ControlActionType.setProperty:
                        // Hvis DataGrid her skulle der laves noget specielt.
                        if (typeof(DataGrid).IsAssignableFrom(control.GetType()))
                        {

                        }
                        else
                        {

                            SetControlProperty(control, action);
                        }
                        break;
                    case GARRORIO.Common.Automation.ControlActionType.waitEnabled:
                        WaitControlEnabled(control);
                        break;
                    case GARRORIO.Common.Automation.ControlActionType.assertValue:
                        // Compares the property's ToString text with the looked-up expected value.
                        // A missing property or a different value builds an error message naming
                        // the cause and raises it.
                        propertyInfo = control.GetType().GetProperty(action.property);
                        if ((propertyInfo != null) && (propertyInfo.GetValue(control, null).ToString() == valueLookup(action.propertyValue)))
                        {
                        }
                        else
                        {
                            string error = "Fejl i værdi antagelse om " + action.type + ":" + control.Name + " = " + valueLookup(action.propertyValue) + "\n";
                            if (propertyInfo == null)
                            {
                                error = error + "Fejlen skyldes property " + action.property + " ikke findes på " + action.type + "\n";
                            }
                            else
                            {
                                error = error + "Fejlen skyldes " + valueLookup(action.property) + " værdien var " + propertyInfo.GetValue(control, null);
                            }
                            HandleError(error);
                        }
                        break;
                    default:
                        result = -1;
                        if (EnableDefault)
                        {
                            HandleError("Fejl på metode kald på " + control.GetType().ToString() + ":" + control.Name);
                        }
                        break;
                }

            }
            return result;
        }

        /// <summary>
        /// Entry point for one control action. The stack check throws if the immediate caller is
        /// any method named PerformControlAction, which keeps a typed overload from falling back
        /// into this object overload. The control must be enabled before the action runs; ListView,
        /// TreeView and DataGrid go to their own overloads, and anything else goes to the standard
        /// actions.
        /// </summary>
        private void PerformControlAction(object control, GARRORIO.Common.Automation.ControlAction controlAction)
		{
			System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
			Type type=control.GetType();
			if (t.GetFrame(1).GetMethod().Name=="PerformControlAction") 
			{
				throw new GARRORIO.Common.Exceptions.FormatException("Selvkald i PerformControlAction. Skyldes sikkert manglende support to Control type:"+type.ToString());
			}
			WaitControlEnabled((Control)control);
			if (typeof(ListView).IsAssignableFrom(type)) {
				PerformControlAction((ListView)control, controlAction);
				return;
			}
			if (typeof(TreeView).IsAssignableFrom(type)) {
				PerformControlAction((TreeView)control, controlAction);
				return;
			}
			if (typeof(DataGrid).IsAssignableFrom(type)) {
				PerformControlAction((DataGrid)control, controlAction);
				return;
			}
            PerformStandardAction((Control)control, controlAction);
		}

		/// <summary>
		/// Searches the direct children first, then descends into each child in order and returns
		/// the first match found, or null. So a direct child named X wins over a deeper X inside an
		/// earlier sibling.
		/// </summary>
		private Control MatchControl(Control control, string Name)
		{
			Control result=null;
			foreach (Control controlMatch in control.Controls) 
			{
				if (controlMatch.Name == Name) {
					result=controlMatch;
					break;
				}
			}
			if (result==null) foreach (Control controlMatch in control.Controls) 
			{
				if (controlMatch.Controls!=null)
                {
                    result = MatchControl(controlMatch, Name);
                }
                if (result != null)
                {
                    break;
                }
			}
			return result;
		}

		/// <summary>
		/// HandleError throws, so a missing control never reaches PerformControlAction.
		/// </summary>
		private void MatchControlAction(Control dialog, GARRORIO.Common.Automation.ControlAction controlAction)
		{
			Control control = MatchControl(dialog,controlAction.name);
			if (control == null)
			{
				HandleError("Kontrollen " + controlAction.name + " findes ikke i " + dialog.Name);
			}
			PerformControlAction(control , controlAction);
		}
		/// <summary>
		/// Every detected failure ends here: the message is logged, automation is disabled for
		/// later dialogs, and an AutomationException is thrown to the caller.
		/// </summary>
		private void HandleError(string message)
		{
			GARRORIO.Common.Functions.Writeline("Automation:: "+message);
			GARRORIO.Common.Functions.Writeline("Automation:: Slår automation fra.");
			Enabled=false;
			throw new GARRORIO.Common.Exceptions.AutomationException(message);
		}
		/// <summary>
		/// Tells whether the condition's value is found on the control or, failing that, inside it.
		/// A ListView matches if any item's text equals the looked-up value, a DataGrid if the
		/// named column of its current row does, and any other control if one of its descendants
		/// matches, checked recursively.
		/// </summary>
		private Boolean FindMatchCond(Control control, GARRORIO.Common.Automation.MatchCond action)
		{
			Boolean result=false;
			PropertyInfo propertyInfo=control.GetType().GetProperty(action.PropertyName);
			if (propertyInfo!=null) {
				result=(propertyInfo.GetValue(control, null).ToString()==valueLookup(
					action.propertyValue));
			}
            if (!result)
            {
                if ((control.Controls != null) || (control.Controls.Count > 0))
                {
                    if (typeof(ListView).IsAssignableFrom(control.GetType()))
                    {
                        ListView listView = (ListView)control;
                        String value = valueLookup(action.propertyValue);
                        foreach (ListViewItem item in listView.Items)
                        {
                            result = result || item.Text == value;
                            if (result)
                            {
                                break;
                            }
                        }
                    }
                    else if (typeof(DataGrid).IsAssignableFrom(control.GetType()))
                    {
                        String value = valueLookup(action.propertyValue);
                        DataGrid dataGrid = (DataGrid)control;
                        DataTable dataTable = (DataTable)dataGrid.DataSource;
                        DataRow dataRow = dataTable.Rows[dataGrid.CurrentRowIndex];
                        result = result || dataRow[action.propertyName].ToString() == value;
                    }
                    else
                    {

                        foreach (Control controlMatch in control.Controls)
                        {
                            result = result || FindMatchCond(controlMatch, action);
                            if (result)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return result;
		}

		/// <summary>
		/// Runs one scripted action. dialog is the dialog being automated and control is the scope
		/// in which names are looked up. Returns -1 after a Next action and 0 otherwise.
		/// Collection, MatchCond and ModeCond stop their own loop on a nonzero result and pass it
		/// up, so a Next ends the script.
		/// </summary>
		private int PerformAction(Control dialog, Control control, Object action)
		{
			int result=0;
			Type type=action.GetType();
			if (typeof(GARRORIO.Common.Automation.Display).IsAssignableFrom(type)) {
				GARRORIO.Common.Automation.Display display=(GARRORIO.Common.Automation.Display)action;
                if (display.focusSpecified && display.focus == GARRORIO.Common.Automation.DisplayFocus.first)
                {
                    dialog.Focus();
                }
			    // The form is shown only when it is hidden or minimized, so repeated Display
			    // actions do not redisplay it.
			    if ((!form.Visible)||(form.WindowState==System.Windows.Forms.FormWindowState.Minimized)) {
                    GARRORIO.Common.Functions.Writeline("Automation:: Fyrer vis dialog event på "+dialog.Name);
				    form.DisplayDialog();
                }
                _isLastDialogDisplayed = true;
            } else if (typeof(GARRORIO.Common.Automation.HideDisplay).IsAssignableFrom(type)) {
                if ((form.Visible)&&form.WindowState!=System.Windows.Forms.FormWindowState.Minimized) {
                    GARRORIO.Common.Functions.Writeline("Automation:: Minimere wizarden"+dialog.Name);
					form.HideDialog();
                }
			} else if (typeof(GARRORIO.Common.Automation.ControlAction).IsAssignableFrom(type)) {
				MatchControlAction(dialog, (GARRORIO.Common.Automation.ControlAction)action);
			} else if (typeof(GARRORIO.Common.Automation.Next).IsAssignableFrom(type)) {
                // The Next button is refreshed and awaited. It is clicked when the form is
                // visible; otherwise the form's next step is called directly if a wizard dialog is
                // current.
                form.AdjustButtons();
                WaitControlEnabled(form.btnNext);
				if ((form.Visible) && (form.btnNext.Enabled)) {
					form.btnNext.PerformClick();
                } else if (form.CurrentWizardDialog!=null) {
					form.NextButtonClick();
				}
				// Returning -1 tells the caller to stop processing the remaining actions of the
				// current dialog.
				result=-1;
			} else if (typeof(GARRORIO.Common.Automation.Delay).IsAssignableFrom(type)) {
				Application.DoEvents();
				// Pending window messages are handled before the pause; delayValue is in
				// milliseconds.
				System.Threading.Thread.Sleep(((GARRORIO.Common.Automation.Delay)action).delayValue);
			} else if (typeof(GARRORIO.Common.Automation.AssertMessage).IsAssignableFrom(type)) {
				// The comparison ignores case, and only the expected text is trimmed.
				_mainControl.Enabled=true; 
				if (((GARRORIO.Common.Automation.AssertMessage)action).titleValue.ToLower().Trim() != _dialogMessage.Title.ToLower()) 
				{
					HandleError("Overskiften på beskeden ("+_dialogMessage.Title+")svarede ikke til det forventet"+((GARRORIO.Common.Automation.AssertMessage)action).titleValue);
				}
				_messageControl.Visible=false;
			} else if (typeof(GARRORIO.Common.Automation.IterateOver).IsAssignableFrom(type)) {
				GARRORIO.Common.Automation.IterateOver iterateOver=(GARRORIO.Common.Automation.IterateOver)action;
				// Several of the blocks below can apply in turn, each checking the type of the
				// matched control. Each pass selects one entry and runs the nested actions. Their
				// results are not checked, so a Next inside does not stop the iteration.
				Control match=MatchControl(control, ((GARRORIO.Common.Automation.IterateOver)action).name);

				if ((typeof(TreeView).IsAssignableFrom(match.GetType())) && (((TreeView)match).Nodes.Count>0))
				{
					TreeView treeview = (TreeView)match;
					foreach (TreeNode node in treeview.Nodes)
					{
						treeview.SelectedNode=node;
						foreach (object auto in iterateOver.ActionList)
						{
							PerformAction(dialog, control, auto);
						}
					}
				}

                if ((typeof(ComboBox).IsAssignableFrom(match.GetType())) && (((ComboBox)match).Items.Count > 0))
                {
                    ComboBox comboBox = (ComboBox)match;
                    foreach (object item in comboBox.Items)
                    {
                        comboBox.SelectedItem = item;
                        foreach (object auto in iterateOver.ActionList)
                        {
                            PerformAction(dialog, control, auto);
                        }
                    }
                }

				if ((typeof(DataGrid).IsAssignableFrom(match.GetType()))   && (typeof(DataTable).IsAssignableFrom(((DataGrid)match).DataSource.GetType())))
				{
					DataTable table = (DataTable)((DataGrid)match).DataSource;
					for (Int32 i=0;i<table.Rows.Count;i++) 
					{
						((DataGrid)match).Select(i);
						foreach (object auto in iterateOver.ActionList)
						{
							PerformAction(dialog, control, auto);
						}
						((DataGrid)match).UnSelect(i);
					}
				}

				if ((typeof(ListView).IsAssignableFrom(match.GetType())) && (((ListView)match).Items.Count>0))
				{
					ListView listview=(ListView)match;
					foreach (ListViewItem item in listview.Items) 
					{
						// Clearing first keeps exactly one item selected per pass.
						listview.SelectedItems.Clear();
						item.Selected=true;
						foreach (object auto in iterateOver.ActionList)
						{
							PerformAction(dialog, control, auto);
						}
					}
				}
			} else if (typeof(GARRORIO.Common.Automation.SelectAll).IsAssignableFrom(type)) {
				GARRORIO.Common.Automation.SelectAll selectAll=(GARRORIO.Common.Automation.SelectAll)action;
				Control match=MatchControl(control, selectAll.name);
				// All items are selected at once, and the nested actions run a single time.
				if ((typeof(ListView).IsAssignableFrom(match.GetType())) && (((ListView)match).Items.Count>0))
				{
					ListView listview=(ListView)match;
					listview.SelectedItems.Clear();
					foreach (ListViewItem item in listview.Items) 
					{
						item.Selected=true;
					}
					foreach (object auto in selectAll.ActionList)
					{
						PerformAction(dialog, control, auto);
					}
				}
			} else if (typeof(GARRORIO.Common.Automation.Collection).IsAssignableFrom(type)) {
				GARRORIO.Common.Automation.Collection group=(GARRORIO.Common.Automation.Collection)action;
				// Read through the Dialog type for its name and action list. Nested actions keep
				// the same dialog but use the matched control as their lookup scope.
				Control match = MatchControl(control, ((GARRORIO.Common.Automation.Dialog)group).name);
				foreach (object auto in ((GARRORIO.Common.Automation.Dialog)group).ActionList)
				{
					result=PerformAction(dialog, match, auto);
					if (result!=0) break;
				}
			} else if (typeof(GARRORIO.Common.Automation.MatchCond).IsAssignableFrom(type)) {
				if (type.GetProperty("propertyName")!=null) {
					String value=type.GetProperty("propertyName").GetValue(action, null).ToString();
				}
				GARRORIO.Common.Automation.MatchCond matchCond=(GARRORIO.Common.Automation.MatchCond)action;
				Control match = MatchControl(control, ((GARRORIO.Common.Automation.Dialog)matchCond).name);
				// The condition's Evaluate method decides from the match result whether the nested
				// actions run; they keep the current scope.
				if (matchCond.Evaluate(FindMatchCond(match, matchCond))) {
					foreach (object auto in ((GARRORIO.Common.Automation.Dialog)matchCond).ActionList)
					{
						result=PerformAction(dialog, control, auto);
						if (result!=0) break;
					}
				}
			} else if (typeof(GARRORIO.Common.Automation.ModeCond).IsAssignableFrom(type)) {
				GARRORIO.Common.Automation.ModeCond matchCond=(GARRORIO.Common.Automation.ModeCond)action;
				// The nested actions run when two things hold. Presence of the variable, under its
				// own name or as v_ plus the lower-case name, must equal cond. Either no value is
				// required, or the entry under the exact name equals the looked-up value. Example:
				// cond true, name Mode, value A, and a session holding Mode = A: both parts hold
				// and the actions run.
				if (
					(
						(
							(_globalValue.ContainsKey(matchCond.VariableName)) ||
							(_globalValue.ContainsKey("v_"+matchCond.VariableName.ToLower()))
							) == matchCond.cond
						) &&
					(
						(matchCond.VariableValue==null) ||
						((_globalValue.ContainsKey(matchCond.VariableName)) && 
						(_globalValue[matchCond.VariableName].ToString()==valueLookup(matchCond.VariableValue)))
						)
					)
					{
					foreach (object auto in ((GARRORIO.Common.Automation.Dialog)matchCond).ActionList)
					{
						result =PerformAction(dialog, control, auto);
						if (result!=0) break;
					}
				}
			} else if (typeof(GARRORIO.Common.Automation.SetVariable).IsAssignableFrom(type)) {
				GARRORIO.Common.Automation.SetVariable setVariable=(GARRORIO.Common.Automation.SetVariable)action;
				// Adds or overwrites the variable with the looked-up value. Only names starting
				// with v_ can later be used as [!name!] tokens.
				if (_globalValue.ContainsKey(setVariable.variableName)) {
					_globalValue[setVariable.variableName]=valueLookup(setVariable.variableValue);	
				} else {
					_globalValue.Add(setVariable.variableName,valueLookup(setVariable.variableValue));	
				}

			} else {
				HandleError("Ukendt automation type:"+type.ToString());
			}
			return result;
		}

		/// <summary>
		/// Called for each dialog the wizard shows. Without a script for this plugin and control
		/// name, or with automation disabled, the dialog is simply shown. Otherwise the script runs
		/// with the control as both dialog and lookup scope, stopping at the first nonzero result.
		/// </summary>
		public void PerformDialogAction(string PluginID, Control control)
		{
			_isLastDialogDisplayed = false;
			GARRORIO.Common.Automation.Dialog dialog = _automationConfig.GetDialogConfig(PluginID, control.Name);
			if ((dialog==null) || (Enabled==false)) 
			{
				GARRORIO.Common.Functions.Writeline("Automation:: Almindelig visning af control:"+control.Name);
				if (!_form.Visible) {
					_form.DisplayDialog();
				}
			} else 
			{
				GARRORIO.Common.Functions.Writeline("Automation:: Automatisk kørsel af control:"+control.Name);
				GARRORIO.Common.Functions.Writeline("Automation:: "+dialog.ToString());
				if (_automationConfig.GetPlugin(PluginID).AutoNext) 
				{
					// With AutoNext, a Next is appended to the returned dialog's action list so
					// the wizard moves on after the script.
					dialog.ActionList.Add(new GARRORIO.Common.Automation.Next());
				}
				foreach (Object auto in dialog.ActionList)
				{
					if (PerformAction(control, control, auto)!=0) break;
				}
			}
		}
    }
}
