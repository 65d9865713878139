/*
 * A WinForms base control that copies values between dialog controls and a keyed string store
 * reached through PluginInfo. A derived dialog sets PluginInfo, then calls SetInfoData or
 * GetInfoData with a key and a control. The control overloads pick a conversion by control type
 * and pass the result to the string overloads, which write through the store's indexer or read
 * after a ConstainsKey check. Lists are joined and split with '#' by default. Only the existence
 * checks test for a missing store, so PluginInfo must be set before any set, add or get call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GARRORIO.Common;
using GARRORIO.Framework.Interface;

namespace GARRORIO.Framework.Classes
{
    /// <summary>
    /// Base UserControl that allows access to the plugin info data
    /// </summary>
    public class GARRORIOBaseDialog : UserControl
    {
        /// <summary>
        /// Null until a derived class assigns PluginInfo.
        /// </summary>
        private ILDVPluginInfo _pluginInfo;
        private IContainer components;

        /// <summary>
        /// PluginInfo property
        /// 
        /// When this property is set it fills the "variable" _PluginInfo
        /// </summary>
        protected ILDVPluginInfo PluginInfo
        {
            get { return _pluginInfo; }
            set { _pluginInfo = value; }
        }

        #region Automation scripting

        /// <summary>
        /// Recursively builds a brace-nested outline of control names: a container opens a block
        /// and calls itself with four more spaces of indent, and a leaf ends with ';'. With indent
        /// "    ", a panel p1 holding textbox t1 gives "    p1", "    {", "        t1;", "    }",
        /// each on its own line.
        /// </summary>
        private string ListControlNames(ControlCollection CC, string indent)
        {
            string s = "";
            foreach (Control c in CC)
            {
                s = s + indent + c.Name;
                if (c.Controls != null && c.Controls.Count > 0)
                {
                    s = s + "\r\n" + indent + "{\r\n";
                    s = s + ListControlNames(c.Controls, "    " + indent);
                    s = s + indent + "}\r\n";
                }
                else
                    s = s + ";\r\n";
            }
            return (s);
        }

        /// <summary>
        /// Double click for GARRORIOBaseDialog
        /// 
        /// This show the controls inside this control. Use for Automation scripting
        /// </summary>
        protected void GARRORIOBaseDialog_DoubleClick(object sender, EventArgs e)
        {
            // Wraps the child outline in this control's own name and braces so the whole tree
            // shows in one message box.
            Functions.ShowMessageBox(this, this.Name + "\r\n{\r\n" + ListControlNames(this.Controls, "    ") + "}\r\n", "Info til Automation scripting", MessageBoxIcon.Information);
        }
        #endregion

        #region InfoData functions

        /// <summary>
        /// Test if key is in PluginInfo collection
        /// </summary>
        /// <param name="infoKey">The key to test</param>
        /// <returns>True if the key was found else false</returns>
        protected bool ExistsInfoDataKey(string infoKey)
        {
            bool bResult = false;

            if (_pluginInfo != null)
            {
                bResult = _pluginInfo.ConstainsKey(infoKey);
            }

            return (bResult);
        }

        /// <summary>
        /// Testkey and content
        /// 
        /// Combined function for ExistsInfoDataKey and test if content isn't empty
        /// </summary>
        /// <param name="infoKey">The key to test</param>
        /// <returns>True if the key was found and the content wasn't empty, else false</returns>
        protected bool ExistsInfoData(string infoKey)
        {
            bool bResult = false;

            if (ExistsInfoDataKey(infoKey))
            {
                // A key that exists but holds an empty value counts as absent here.
                bResult = !_pluginInfo.IsNullOrEmpty(infoKey);
            }

            return (bResult);
        }



        #region Set value
        protected void SetInfoData(string infoKey, Control control)
        {
            // Matching uses IsAssignableFrom, so subclasses of each listed control take the same
            // branch, and controls of any other type write nothing.
            Type ctlType = control.GetType();

            if (typeof(TextBox).IsAssignableFrom(ctlType))
            {
                SetInfoData(infoKey, ((TextBox)control).Text);
            }
            else if (typeof(ComboBox).IsAssignableFrom(ctlType))
            {
                // Hvis der er valgt noget så brug det, ellers brug Text
                if (((ComboBox)control).SelectedIndex > -1)
                {
                    // A selected item is stored through its ToString; otherwise the typed free
                    // text is stored.
                    SetInfoData(infoKey, ((ComboBox)control).SelectedItem.ToString());
                }
                else
                {
                    SetInfoData(infoKey, ((ComboBox)control).Text);
                }
            }
            else if (typeof(RichTextBox).IsAssignableFrom(ctlType))
            {
                string sOrg = ((RichTextBox)control).Rtf;
                // NUL characters are stripped from the RTF before storing, and again when it is
                // read back.
                sOrg = sOrg.Replace("\0", "");
                SetInfoData(infoKey, sOrg);
            }
            else if (typeof(TrackBar).IsAssignableFrom(ctlType))
            {
                SetInfoData(infoKey, ((TrackBar)control).Value.ToString());
            }
            else if (typeof(DateTimePicker).IsAssignableFrom(ctlType))
            {
                // The "s" format gives a culture-independent yyyy-MM-ddTHH:mm:ss string, which
                // GetInfoData later reads back with DateTime.Parse.
                SetInfoData(infoKey, ((DateTimePicker)control).Value.ToString("s"));
            }
            else if (typeof(RadioButton).IsAssignableFrom(ctlType))
            {
                // Only a checked radio writes, and it stores its own Name. Radios that share one
                // key therefore leave the checked button's name, and GetInfoData checks the radio
                // whose Name matches.
                if (((RadioButton)control).Checked)
                {
                    SetInfoData(infoKey, ((RadioButton)control).Name);
                }
            }
            else if (typeof(CheckBox).IsAssignableFrom(ctlType))
            {
                SetInfoData(infoKey, (((CheckBox)control).Checked ? "true" : "false"));
            }
            else if (typeof(CheckedListBox).IsAssignableFrom(ctlType))
            {
                // The cast selects the IEnumerable overload, so each checked item's ToString is
                // joined with '#'.
                SetInfoData(infoKey, (IEnumerable)((CheckedListBox)control).CheckedItems);
            }
        }

        protected void SetInfoData(string infoKey, string infoValue)
        {
            // The indexer creates the key or overwrites its value.
            _pluginInfo[infoKey] = infoValue;
        }

        protected void SetInfoData(string infoKey, string[] infoValueList, string splitchar)
        {
            // For example {"a","b"} with "#" gives "a#b". Values that contain the separator cannot
            // be told apart again when split.
            string sText = string.Join(splitchar, infoValueList);
            SetInfoData(infoKey, sText);
        }

        protected void SetInfoData(string infoKey, string[] infoValueList)
        {
            SetInfoData(infoKey, infoValueList, "#");
        }

        protected void SetInfoData(string infoKey, List<string> infoValueList)
        {
            SetInfoData(infoKey, infoValueList.ToArray());
        }

        protected void SetInfoData(string infoKey, IEnumerable infoValueList)
        {
            List<string> values = new List<string>();
            foreach (object o in infoValueList)
                values.Add(o.ToString());
            SetInfoData(infoKey, values);
        }

        protected void SetInfoData(string infoKey, ArrayList infoValueList)
        {
            // ArrayList.ToArray(typeof(string)) needs every element to be a string.
            SetInfoData(infoKey, (string[])infoValueList.ToArray(typeof(string)));
        }
        #endregion

        #region Add value
        protected void AddInfoData(string infoKey, string infoValue)
        {
            // Adds only when the key is missing, so an existing value is kept, even an empty one.
            if (!ExistsInfoDataKey(infoKey))
            {
                _pluginInfo[infoKey] = infoValue;
            }
        }

        protected void AddInfoData(string infoKey, string[] infoValueList, string splitchar)
        {
            string sText = string.Join(splitchar, infoValueList);
            AddInfoData(infoKey, sText);
        }

        protected void AddInfoData(string infoKey, string[] infoValueList)
        {
            AddInfoData(infoKey, infoValueList, "#");
        }

        protected void AddInfoData(string infoKey, List<string> infoValueList)
        {
            AddInfoData(infoKey, infoValueList.ToArray());
        }

        protected void AddInfoData(string infoKey, ArrayList infoValueList)
        {
            AddInfoData(infoKey, (string[])infoValueList.ToArray(typeof(string)));
        }
        #endregion

        #region Get value
        protected void GetInfoData(string infoKey, Control control)
        {
            Type ctlType = control.GetType();

            // Each branch reverses the matching SetInfoData branch.
            if (typeof(TextBox).IsAssignableFrom(ctlType))
            {
                ((TextBoxBase)control).Text = GetInfoData(infoKey);
            }
            else if (typeof(ComboBox).IsAssignableFrom(ctlType))
            {
                ((ComboBox)control).SelectedItem = GetInfoData(infoKey);

                // Hvis der ikke er valgt noget så brug Text
                if (((ComboBox)control).SelectedIndex == -1 && ((ComboBox)control).DropDownStyle == ComboBoxStyle.DropDown)
                {
                    ((ComboBox)control).Text = GetInfoData(infoKey);
                }
            }
            else if (typeof(RichTextBox).IsAssignableFrom(ctlType))
            {
                string s = GetInfoData(infoKey);
                s = s.Replace("\0", "");
                ((RichTextBox)control).Rtf = s;
            }
            else if (typeof(TrackBar).IsAssignableFrom(ctlType))
            {
                // The stored number is clamped to the trackbar range. With Minimum 0 and Maximum
                // 10, "15" becomes 10 and "-3" becomes 0. The value must be an integer string for
                // int.Parse.
                int iMax = ((TrackBar)control).Maximum;
                int iMin = ((TrackBar)control).Minimum;
                ((TrackBar)control).Value = Math.Max(Math.Min(int.Parse(GetInfoData(infoKey)), iMax), iMin);
            }
            else if (typeof(DateTimePicker).IsAssignableFrom(ctlType))
            {
                ((DateTimePicker)control).Value = DateTime.Parse(GetInfoData(infoKey));
            }
            else if (typeof(RadioButton).IsAssignableFrom(ctlType))
            {
                ((RadioButton)control).Checked = (GetInfoData(infoKey) == ((RadioButton)control).Name);
            }
            else if (typeof(CheckBox).IsAssignableFrom(ctlType))
            {
                ((CheckBox)control).Checked = Functions.ParseBool(GetInfoData(infoKey).ToLower(), false);
            }
            else if (typeof(CheckedListBox).IsAssignableFrom(ctlType))
            {
                CheckedListBox ctrlCheckedList = ((CheckedListBox)control);
                // Splits on '#', the same default separator the set overloads use.
                string[] items = GetInfoData(infoKey).Split('#');
				List<string> oList = new List<string>(items);

				for (int i = 0; i < ctrlCheckedList.Items.Count; i++)
                {
                    // Items are cast to string, so the list must hold strings. Empty items are
                    // always unchecked.
                    if (!string.IsNullOrEmpty((string)ctrlCheckedList.Items[i]))
                    {
                        string si = ctrlCheckedList.Items[i].ToString();
                        // List.Contains is an exact, case-sensitive match against the stored
                        // entries.
                        ctrlCheckedList.SetItemChecked(i, oList.Contains(si));
                    }
                    else
                        ctrlCheckedList.SetItemChecked(i, false);
                }
            }
        }

        protected string GetInfoData(string infoKey)
        {
            string sResult = "";

            // A missing key yields an empty result instead of an indexer lookup.
            if (PluginInfo.ConstainsKey(infoKey))
            {
                sResult = PluginInfo[infoKey];
            }

            return (sResult);
        }

        protected string[] GetInfoDataList(string infoKey, char splitchar)
        {
            // Split on an empty string returns one empty element, so a missing key gives a
            // one-item array here.
            string[] sResult = GetInfoData(infoKey).Split(splitchar);

            return (sResult);
        }

        protected string[] GetInfoDataList(string infoKey)
        {
            string[] sResult = null;

            // Returns null when the key is missing or empty, unlike the overload above.
            if (ExistsInfoData(infoKey))
            {
                sResult = GetInfoDataList(infoKey, '#');
            }

            return (sResult);
        }
        #endregion

        #region Set og get with Replace og Trim

        protected string GetReplaceInfoData(string infoKey, string searchValue, string replaceValue)
        {
            // Replaces every occurrence in the stored value. A missing key is treated as empty.
            return (GetInfoData(infoKey).Replace(searchValue, replaceValue));
        }

        protected void SetReplaceInfoData(string infoKey, string searchValue, string replaceValue)
        {
            // Read, replace, then write back. This creates the key when it was missing.
            string sValue = GetReplaceInfoData(infoKey, searchValue, replaceValue);
            SetInfoData(infoKey, sValue);
        }
        #endregion
        #endregion

        public GARRORIOBaseDialog()
        {
            // Sets the default name and 792 by 454 size that derived dialogs start from.
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit Dispose, not from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Lets UserControl release its handle and child controls after our own cleanup.
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.Name = "GARRORIOBaseDialog";
            this.Size = new Size(792, 454);
        }
    }
}
