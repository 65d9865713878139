/*
 * Lets the user give each source dimension of the chosen plugins' data sets a reporting name, as
 * one step of a wizard driven by an IStateController. StartDisplay takes the chosen plugin infos,
 * BindData turns every dimension into a row of a DimensionMap table with a sequential MapID, and
 * two shared collections hold the state: mNameList (the reusable names) and mNewNames (MapID to
 * assigned name). Names already stored in an existing EDV database are preloaded and their rows
 * locked. The plugin combo cascades into the data set combo and then the map list, where names are
 * assigned. Moving forward requires every row to be named, and EndDisplay writes the names back
 * into the plugins' dimension hashtables.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Framework.Classes;
using GARRORIO.Interface.Common;

using GARRORIO.Common;

using GARRORIO.ServiceFacade;

namespace GARRORIO.InternalPlugins.InternalEndPlugin
{
	public partial class DimensionMappingDialog : GARRORIOBaseDialog, ILDVDialog
	{		
        #region ILDVDialog Implementation

        /// <summary>
        /// A new info object carrying the dialog title is built on every read.
        /// </summary>
        public GARRORIODialogInfo GARRORIODialogInfo { get { return new GARRORIODialogInfo("Dimensionsnavngivning"); } }

		/// <summary>
		/// Nothing has to happen before the dialog is left.
		/// </summary>
		public void PreEndDisplay(GARRORIODialogDirection direction) {}

		public void EndDisplay(GARRORIODialogDirection direction)
		{
		  // Only forward navigation writes names back, so going backwards leaves the plugin
		  // hashtables as they were.
		  if (direction == GARRORIODialogDirection.Forward)
          {
              // GetBoundData looks up a name for every row in mNewNames, which is the condition
              // ValidateTermination checks in the forward direction.
              GetBoundData();                          // gem dataSet
              _stateController.ChosenPluginInfos = _chosenPluginInfos;
          }
		}

       // trækker informationer ud, det er tilføjet til dette plugin af et eller flere andre plugins
       // herefter populeres lister osv.
		public void StartDisplay(GARRORIODialogDirection direction) 
        {
            // The order matters: BindData walks _chosenPluginInfos, populateDialog reads the table
            // BindData built, and refreshDimNames shows the mNameList BindData filled.
            _chosenPluginInfos = _stateController.ChosenPluginInfos;
            BindData();                   // pak stateinfo ud til visuelt brug i dialogen
            populateDialog(mDataSet);
            refreshDimNames();
        }

       /// <summary>
       /// Kontrollerer om den bruger som er i denne dialog har mappet alle sine kildenavne til nye navne
       /// </summary>
       /// <param name="direction"></param>
       /// <returns></returns>
		public bool ValidateTermination(GARRORIODialogDirection direction) 
        {
            // Going back needs no check, so unnamed rows are allowed there.
            if (direction == GARRORIODialogDirection.Backwards) 
            {
                return true;
            }
            else 
            {
                // mNewNames keys are always MapIDs of rows, so equal counts mean every row has a
                // name; with 5 rows and names for MapIDs 0 to 3, 4 != 5 and the warning is shown.
                bool lAllOk = (mDataSet.Tables[cDataTableName].Rows.Count == mNewNames.Keys.Count);

                if (!lAllOk) {
                    GARRORIO.Common.Functions.ShowMessageBox(this, "Nogle kildenavne mangler at blive navngivet", "Mapning af kildenavne er ikke godkendt", MessageBoxIcon.Warning);
                }
                return lAllOk;
            }
        }
        #endregion

        /// <summary>
        /// Set once in the constructor and used for plugin infos, warehouse info and SQL server
        /// info.
        /// </summary>
        private IStateController _stateController;

		public DimensionMappingDialog(IStateController stateController) 
        {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            _stateController = stateController;
		}

		/// <summary>
		/// Replaced by populateDialog and filled by BindData; its DimensionMap table is the source
		/// every list in the dialog is built from.
		/// </summary>
		private DataSet mDataSet = new DataSet();			// in the mdi in the dialog compared to the database, but with local names
		/// <summary>
		/// Keys are MapIDs as strings, values are the assigned reporting names with their original
		/// casing; a row without an entry has no name.
		/// </summary>
		private Hashtable mNewNames = new Hashtable();	
        /// <summary>
        /// Keys are lowercased names and values the names as typed, so "Patient" and "patient"
        /// cannot both exist; the SortedList orders lvxDimNames by the lowercase key.
        /// </summary>
        private SortedList mNameList = new SortedList();

        /// <summary>
        /// Maps server:database:dataset:plugin:source name to the name already stored in the EDV; a
        /// key present here locks the row in BindData and sends its name to "MappedName" in
        /// GetBoundData.
        /// </summary>
        private Hashtable _OldNameList = new Hashtable();
        private IChosenPluginInfos _chosenPluginInfos; 

		/// <summary>
		/// Column names of the DimensionMap table; the schema is built in BindData and read by
		/// every method that touches rows, and cLocked holds "T" or "F".
		/// </summary>
		private const string cMapID = "MapID";
		private const string cNewName = "NewName";
		private const string cDataSourceServer = "DataSourceServer";		// kildesystem
		private const string cDataSourceDatabase = "DataSourceDatabase";		// database i kildesystem
		private const string cDataSource = "Plugin";
		private const string cDataSet = "DataSet";
		private const string cNameAtSource = "NameAtSource";
		private const string cDataTableName = "DimensionMap";
        private const string cLocked = "Locked";
        /// <summary>
        /// Locked map items get this ForeColor, and lvxMaps_SelectedIndexChanged recognises locked
        /// items by this same colour to deselect them.
        /// </summary>
        private Color cLockedColor = Color.LightGray;

        public void populateDialog(DataSet dataSet) 
		{
			// StartDisplay passes mDataSet itself, so this assignment keeps the same object.
			mDataSet = dataSet;								// make this datma globally available
			DataTable lDataTable = mDataSet.Tables[cDataTableName];		// and this data as a table, where to find the details

			// populate list 1
			cbbDataSource.Items.Clear();
			// Collects each distinct plugin name once, regardless of how many rows it has.
			foreach(DataRow lRow in lDataTable.Rows) 
			{
				// Setting Sorted after filling sorts the items already added, and changing
				// SelectedIndex from -1 to 0 raises SelectedIndexChanged, which cascades into the
				// data set combo and the map list.
				if (!cbbDataSource.Items.Contains(lRow[cDataSource].ToString())) 
				{
					cbbDataSource.Items.Add(lRow[cDataSource].ToString());
				}
			}
		
			// Sortér alfanumerisk
			cbbDataSource.Sorted = true;
            // Vis første element

            if (cbbDataSource.Items.Count > 0) 
				cbbDataSource.SelectedIndex = 0;
						
			// Sæt fokus på navneeditboksen
			tbxName.Focus();
		} 

		/// <summary>
		/// Dette sker for at sikre at mDataSet, der sendes tilbage til klient-plugintet indeholder den nyeste information.
		/// </summary>
		private void StoreCurrentValues() 
		{
            // Copies assigned names from mNewNames into the NewName column; rows without an entry
            // keep their current value.
            DataTable lDataTable = mDataSet.Tables[cDataTableName];
			if (lDataTable != null) 
			{
                foreach (DataRow row in lDataTable.Rows) 
				{
					if (mNewNames.ContainsKey(row[cMapID].ToString())) 
					{
						row[cNewName] = mNewNames[row[cMapID].ToString()];
					}
				}
			}
		}

		/// <summary>
		/// Builds a label such as "Sales (SRV1, DB1)"; it is both the data set combo item and the
		/// key PopulateMapValues matches rows with, so both sides must use this one method.
		/// </summary>
		private string DataSetIdentifier(DataRow row) 
		{
			return row[cDataSet].ToString() + " (" + row[cDataSourceServer].ToString() + ", " + row[cDataSourceDatabase].ToString() + ")";
		} 

		private void PopulateMapValues() 
		{
            DataTable lDataTable = mDataSet.Tables[cDataTableName];

            // Without a selection in both combos the map list is left untouched.
            if (cbbDataSet.SelectedIndex > -1 && cbbDataSource.SelectedIndex > -1) 
			{
                lvxMaps.Items.Clear();
                foreach (DataRow row in lDataTable.Rows)
                {
                    System.Windows.Forms.ListViewItem lListItem;
                    string lDataSetName = DataSetIdentifier(row);
                    // Only rows of the selected plugin and data set are listed.
                    if (cbbDataSource.Items[cbbDataSource.SelectedIndex].ToString() == row[cDataSource].ToString() &&
                         cbbDataSet.Items[cbbDataSet.SelectedIndex].ToString() == lDataSetName)
                    {

                        // The first column shows the assigned name, or stays empty while the row
                        // has none.
                        if (mNewNames.ContainsKey(row[cMapID].ToString()))
                            lListItem = new System.Windows.Forms.ListViewItem(mNewNames[row[cMapID].ToString()].ToString());
                        else
                            lListItem = new System.Windows.Forms.ListViewItem();

                        // Column order is 0 = new name, 1 = MapID (zero width in the designer), 2
                        // = source name; other methods read SubItems by these positions.
                        lListItem.SubItems.Add(row[cMapID].ToString());
                        lListItem.SubItems.Add(row[cNameAtSource].ToString());


                        // Locked rows stay visible but greyed, and lvxMaps_SelectedIndexChanged
                        // refuses to select them.
                        if (row[cLocked].ToString() == "T")
                            lListItem.ForeColor = cLockedColor;

                        lvxMaps.Items.Add(lListItem);
                    }
                }
			}
		}

        /// <summary>
        /// Tilføj et dimensionsnavn til den fælles dimensionsnavnliste
        /// </summary>
        /// <param name="strName">Navnet der ønskes tilføjet listen</param>
        private void addName(string strName) 
		{
			// Duplicates are checked case-insensitively, so adding "Patient" when "patient" exists
			// does nothing; after adding, syncNames may assign the new name to matching rows.
			if (!mNameList.ContainsKey(strName.ToLower())) 
			{
				mNameList.Add(strName.ToLower(), strName);
				syncNames();
				refreshDimNames();
			}
		}
		
		private void removeName(string strName)
		{
			// After removal syncNames drops the name from every row that used it, and those rows
			// show empty again.
			if (mNameList.ContainsKey(strName.ToLower())) 
			{
				mNameList.Remove(strName.ToLower());	
				syncNames();	
                refreshDimNames();
			}
		}

        /// <summary>
        /// Kontrolér at alle dimensioner også refererer til et eksisterende navn i dimensionsnavnlisten, og at
        /// alle navne i dimensionsnavnlisten bliver anvendt.
        /// </summary>
		private void syncNames() 
		{			
			// Runs over every row of the table, not only those of the selected data set.
			foreach(DataRow row in mDataSet.Tables[cDataTableName].Rows)
			{
				// ContainsValue compares the exact stored string, so a row keeps its name only
				// while that exact value is still in the list.
				if(mNewNames.ContainsKey(row[cMapID].ToString()) && !mNameList.ContainsValue(mNewNames[row[cMapID].ToString()])) 
				{
					mNewNames.Remove(row[cMapID].ToString());
				}
				
				// The source name is lowercased and each non-word character becomes "_", so
				// "Patient Id" becomes "patient_id", the same form as an mNameList key.
				string lNameAtSource = Regex.Replace(row[cNameAtSource].ToString().ToLower(), "\\W", "_");			// regulerer, så _ alltid anvendes (regex:"not char")
				// Auto-assignment only fills rows without a name, so a name chosen by the user is
				// never replaced here.
				if (mNameList.ContainsKey(lNameAtSource) && !mNewNames.ContainsKey(row[cMapID].ToString())) 
				{
                    mNewNames.Add(row[cMapID].ToString(), mNameList[lNameAtSource]);
				}
			}
		}
		
		private void refreshDimNames() 
		{
			// The name list is rebuilt in mNameList key order, which is alphabetical by lowercase
			// form.
			lvxDimNames.Items.Clear();
		
			foreach(string Name in mNameList.Values) 
			{			
				lvxDimNames.Items.Add(Name);
			}

			// opdater også tilknyttede kildenavne
			foreach(System.Windows.Forms.ListViewItem lListItem in lvxMaps.Items) 
			{
				// MapID text consists of digits, so lowering it does not change the key used on
				// the next line.
				if (mNewNames.ContainsKey(lListItem.SubItems[1].Text.ToLower())) 
				{
					lListItem.SubItems[0].Text = mNewNames[lListItem.SubItems[1].Text].ToString();
				}
				else 
				{
					lListItem.SubItems[0].Text = "";
				}
			}
		}

		private void RefeshButtons() 
		{
			// Renaming needs exactly one name and one map row, copying needs any map row, and
			// removing needs one name.
			btnRename.Enabled = (lvxDimNames.SelectedItems.Count == 1) && (lvxMaps.SelectedItems.Count == 1);
			btnCopyName.Enabled = (lvxMaps.SelectedItems.Count > 0);
			btnRemoveDimName.Enabled = (lvxDimNames.SelectedItems.Count == 1);
		}

		private void btnCopyName_Click(object sender, System.EventArgs e)
		{
			foreach(ListViewItem lListItem in lvxMaps.SelectedItems)
			{
				// The source name keeps its case but non-word characters become "_", so "Patient
				// Id" gives "Patient_Id", whose lowercase key matches what syncNames derives for
				// that row and lets the add assign it automatically.
				tbxName.Text = Regex.Replace(lListItem.SubItems[2].Text, "\\W", "_");
				// Running the add button's handler applies its validation to each copied name.
				btnAddDimName.PerformClick();
			}
		}

        /// <summary>
        /// Tilføj et dimensionsnavn til den samlede dimensionsnavnliste
        /// </summary>
        private void btnAddDimName_Click(object sender, System.EventArgs e)
        {
            // \w+ allows letters, digits and underscore only; the second pattern requires a first
            // character that is not a digit.
            Regex lAlphaNumeric = new Regex(@"^(\w)+$");				// Skal kun indeholde almindelige tegn 
            Regex lStartsWithNumber = new Regex(@"^(\D)");			// må ikke begynde med ciffer

            if (!lAlphaNumeric.IsMatch(tbxName.Text))
            {
                //Tilføj advarsel
                System.Windows.Forms.MessageBox.Show("Kunne ikke tilføje navn, da navnet kun må indeholde almindelige bogstaver, tal og _","Fejl ved indtasting af navn"
                                                      ,System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);

            }

            // Empty text has no first character and fails this check too, so it returns before
            // anything is added; "9abc" is rejected here as well.
            if (!lStartsWithNumber.IsMatch(tbxName.Text))
            {
                //Tilføj advarsel
                System.Windows.Forms.MessageBox.Show("Kunne ikke tilføje navn, da navnet ikke må starte med et tal","Fejl ved indtasting af navn"
                                                      , System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);

                return;
            }

            //tilføj navnet til liste
            addName(tbxName.Text);
            // The box is cleared even when addName ignored a duplicate.
            tbxName.Text = "";
        }

		private void btnRemoveDimName_Click(object sender, System.EventArgs e)
		{
			if (lvxDimNames.SelectedItems.Count == 1) 
			{
                // Removing a name unassigns it from every row that uses it, which the question
                // warns about.
                String Sproc = "Ønsker du sletter samtlige navngivne dimensioner med navnet: " + lvxDimNames.SelectedItems[0].Text + " ?";
                DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(Sproc, "Du er ved at slette et dimensionsnavn"
                                                    , System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);

                if (dialogResult == DialogResult.Yes)
                {
                    // The removed name is put back into the text box, so it can be edited and
                    // added again.
                    tbxName.Text = lvxDimNames.SelectedItems[0].Text;
                    removeName(lvxDimNames.SelectedItems[0].Text);
                }
			}
		}

		private void cbbDataSource_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			DataTable lDataTable = mDataSet.Tables[cDataTableName];

			// Lists each distinct data set label of the selected plugin once; setting
			// SelectedIndex to 0 then raises cbbDataSet_SelectedIndexChanged and refills the map
			// list.
			cbbDataSet.Items.Clear();
			foreach(DataRow lRow in lDataTable.Rows) 
			{
				string lDataSetName = DataSetIdentifier(lRow);
				if (cbbDataSource.Items[cbbDataSource.SelectedIndex].ToString() == lRow[cDataSource].ToString() &&
					!cbbDataSet.Items.Contains(lDataSetName) ) 
				{
					cbbDataSet.Items.Add(lDataSetName);
				}
			}
		
			// Sortér alfanumerisk
			cbbDataSet.Sorted = true;
			// Vis første element
			if (cbbDataSet.Items.Count > 0) cbbDataSet.SelectedIndex = 0;
		}

		private void cbbDataSet_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The refilled map list has no selection, so the buttons are updated after it.
			PopulateMapValues();
			RefeshButtons();
		}

		private void btnRename_Click(object sender, System.EventArgs e)
		{
			// måden de er lavet på, kan man godt lave flere af hvert slags, men kun det øverste i hver liste er effektivt
			if ((lvxDimNames.SelectedItems.Count == 1) && (lvxMaps.SelectedItems.Count == 1)) 
			{
				System.Windows.Forms.ListViewItem lMapItem = lvxMaps.SelectedItems[0];
				System.Windows.Forms.ListViewItem lNameItem = lvxDimNames.SelectedItems[0];
				
				// det nye navn skal være unikt pr. datakilde, altså skal hverken dimensions-, tabel- eller feltnavne
				// være identiske med nogle eksisterende
				bool lIsOk = true;
				// Uniqueness is checked only among the items in lvxMaps, that is within the
				// selected plugin and data set, and by exact, case-sensitive text; the same name
				// is allowed in another data set.
				foreach(ListViewItem lListItem in lvxMaps.Items) 
				{
					// The selected item is included, so giving a row the name it already has is
					// also rejected.
					lIsOk &= lListItem.SubItems[0].Text != lNameItem.Text;
				}
				if (lIsOk) 
				{	
					// Both the visible column and mNewNames are updated, keyed by the hidden MapID
					// column.
					lMapItem.SubItems[0].Text = lNameItem.Text;
					if (!mNewNames.ContainsKey(lMapItem.SubItems[1].Text)) 
					{
						mNewNames.Add(lMapItem.SubItems[1].Text, lNameItem.Text);
					}
					else 
					{
                        mNewNames[lMapItem.SubItems[1].Text] = lNameItem.Text;
					}
				}
				else 
				{

                    System.Windows.Forms.MessageBox.Show("Kunne ikke omnavngive dimensionsnavn. Navne skal være unikke per datasæt","Fejl ved navngivning af dimension"
                     , System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
				}
			}
			else 
			{
                System.Windows.Forms.MessageBox.Show("Kunne ikke omnavngive dimensionsnavn. Vælg præcist et navn og en dimension"
                                                       , "Fejl ved navngivning af dimension", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
			}
		}

		private void lvxMaps_SelectedIndexChanged(object sender, System.EventArgs e)
		{		
			// Locked items are deselected as soon as they are selected, so they can never be
			// renamed or copied.
			foreach(ListViewItem lListItem in lvxMaps.SelectedItems)
			{
				if (lListItem.ForeColor == cLockedColor) 
				{
				  lListItem.Selected = false;
				  // Focus is removed only when no selection remains.
				  if (lvxMaps.SelectedItems.Count == 0)
				  {
					lListItem.Focused = false;}
				}
			}
			RefeshButtons();
		}

		private void lvxDimNames_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			RefeshButtons();
		}

		private void tbxName_TextChanged(object sender, System.EventArgs e)
		{
			// Each change is cleaned: trailing non-word characters are dropped and inner ones
			// become "_", so a pasted "Patient Id-" becomes "Patient_Id".
			if (tbxName.Text.Length > 0)
			{
				Regex lAlphaNumeric = new Regex(@"^(\w)+$");
				string lCleanName = "";
				if (!lAlphaNumeric.IsMatch(tbxName.Text))
				{
					lCleanName = tbxName.Text;
					// Clear and AppendText raise TextChanged again, but the text then is empty or
					// already matches \w+, so the cleaning stops; AppendText leaves the caret at
					// the end.
					tbxName.Clear();
					// A space or hyphen typed at the end is removed at once, so only pasted text
					// with inner special characters ends up with underscores.
					lCleanName = Regex.Replace(lCleanName, @"\W+$", "");		// fjern afsluttende specialtegn
					lCleanName = Regex.Replace(lCleanName, @"\W", "_");
					tbxName.AppendText(lCleanName);
				}
			}
		}

        private void GetBoundData()
        {
            DataTable lDataTable = null;
            int lTableIndex = mDataSet.Tables.IndexOf(cDataTableName);      // til senere store værdier i dinamiske arraystrukturer
            // Maps each row's unique key to its assigned name, so the pass over the plugin
            // structure below can find each dimension's name.
            Hashtable NewNameHistory = new Hashtable();

            if (lTableIndex > -1)                                 // the table was found
            {
                lDataTable = mDataSet.Tables[lTableIndex];
            }

            foreach (DataRow _localRow in lDataTable.Rows)
            {
                string lDataSourceServer = _localRow[cDataSourceServer].ToString();      //kildesystem
                string lDataSourceDatabase = _localRow[cDataSourceDatabase].ToString();    //database i kildesystem
                string lDataSetName = _localRow[cDataSet].ToString();         //datasæt i kildesystem
                string lNameAtSource = _localRow[cNameAtSource].ToString();      // kildesystemets navn for dimensionen (eks. Klinisk_Rekvireringsatrubiut__21)
                string lIDSource = _localRow[cDataSource].ToString();           // kildesystemets id (eks. Plugin.4)
                // Every row must have an entry in mNewNames; Hashtable returns null for a missing
                // key, and ToString on null throws.
                string lNewName = mNewNames[_localRow[cMapID].ToString()].ToString();  // det nye navn der skal mappes til
                string lMapUniqueKey = lDataSourceServer + ":" + lDataSourceDatabase + ":" + lDataSetName + ":" + lIDSource + ":" + lNameAtSource;
                // Hashtable.Add throws on a duplicate key, so no two rows may share server,
                // database, data set, plugin and source name.
                NewNameHistory.Add(lMapUniqueKey, lNewName);
            }

            // Walks the same plugin, data source and dimension structure as BindData and builds
            // keys the same way, so each lookup below finds the name stored for that dimension.
            foreach (ILDVPluginInfo lPluginInfo in _chosenPluginInfos.ChosenPluginInfosAll)
            {
                if (lPluginInfo.ChosenDataSetSourcesInfos != null && lPluginInfo.ChosenDataSetSourcesInfos.DataSetSources != null)
                {
                    foreach (IDataSourceSetInfo lDataSource in lPluginInfo.ChosenDataSetSourcesInfos.DataSetSources)
                    {
                        if (lDataSource.DataSetSourceDimensionSet.DimmensionSet.Count > 0)
                        {
                            foreach (DictionaryEntry checkLocationDictionary in lDataSource.DataSetSourceDimensionSet.DimmensionSet)
                            {
                                string lDataSourceServer = lDataSource.SQLServerName;   // server
                                string lDataSourceDatabase = lDataSource.DatabaseName;  // database
                                string lDataSetName = lDataSource.DataSetSourceName;     // datasæt
                                string lNameAtSource = ((Hashtable)checkLocationDictionary.Value)["Code"].ToString(); // kildesystem
                                string lIDSource = lPluginInfo.IdentityName;  // kildesystemets id
                                string lMapUniqueKey = lDataSourceServer + ":" + lDataSourceDatabase + ":" + lDataSetName + ":" + lIDSource + ":" + lNameAtSource;
                                string lMappedName = NewNameHistory[lMapUniqueKey].ToString();

                                // Dimensions not yet in the EDV get their name under "NewName",
                                // which BindData reads back on the next StartDisplay; those
                                // already in the EDV get it under "MappedName".
                                if (!_OldNameList.ContainsKey(lMapUniqueKey))
                                {
                                    // Hashtable.Add throws on an existing key, so each branch adds
                                    // the key or overwrites the existing value.
                                    if (!((Hashtable)lDataSource.DataSetSourceDimensionSet.DimmensionSet[checkLocationDictionary.Key]).ContainsKey(cNewName))
                                        ((Hashtable)lDataSource.DataSetSourceDimensionSet.DimmensionSet[checkLocationDictionary.Key]).Add(cNewName, lMappedName);
                                    else
                                        ((Hashtable)lDataSource.DataSetSourceDimensionSet.DimmensionSet[checkLocationDictionary.Key])[cNewName] = lMappedName;
                                }
                                else
                                {
                                    if (!((Hashtable)lDataSource.DataSetSourceDimensionSet.DimmensionSet[checkLocationDictionary.Key]).ContainsKey("MappedName"))
                                        ((Hashtable)lDataSource.DataSetSourceDimensionSet.DimmensionSet[checkLocationDictionary.Key]).Add("MappedName", lMappedName);
                                    else
                                        ((Hashtable)lDataSource.DataSetSourceDimensionSet.DimmensionSet[checkLocationDictionary.Key])["MappedName"] = lMappedName;

                                }
                            }
                        }
                    }
                }
            }

        }

        private void BindData()
        {
            if (mDataSet == null)
                mDataSet = new DataSet();

            DataTable _localTable;
            int lTableIndex = mDataSet.Tables.IndexOf(cDataTableName);      // til senere store værdier i dinamiske arraystrukturer

            DataRow lRow;
            // The schema is created only the first time; afterwards the existing table is reused
            // and only its rows are rebuilt.
            if (lTableIndex > -1)                                         // det datasæt der skal flettes med brugerdata, findes i forvejen
                _localTable = mDataSet.Tables[lTableIndex];
            else
            {
                _localTable = new DataTable(cDataTableName);

                mDataSet.Tables.Add(_localTable);                           // gør tabellen med i datasæt

					#region omstændelig kode tilføjet for at sikre streng-datatyper
					// MapID is Int32 while every other column, Locked included, is a string.
					DataColumn lColumn = new DataColumn();
					lColumn.DataType = Type.GetType("System.Int32");
					lColumn.ColumnName = cMapID;
					_localTable.Columns.Add(lColumn);		
            
					lColumn = new DataColumn();
					lColumn.DataType = Type.GetType("System.String");
					lColumn.ColumnName = cNewName;
					_localTable.Columns.Add(lColumn);		

					lColumn = new DataColumn();
					lColumn.DataType = Type.GetType("System.String");
					lColumn.ColumnName = cDataSourceServer;
					_localTable.Columns.Add(lColumn);		
				
					lColumn = new DataColumn();
					lColumn.DataType = Type.GetType("System.String");
					lColumn.ColumnName = cDataSourceDatabase;
					_localTable.Columns.Add(lColumn);		

					lColumn = new DataColumn();
					lColumn.DataType = Type.GetType("System.String");
					lColumn.ColumnName = cDataSource;
					_localTable.Columns.Add(lColumn);		
				
					lColumn = new DataColumn();
					lColumn.DataType = Type.GetType("System.String");
					lColumn.ColumnName = cDataSet;
					_localTable.Columns.Add(lColumn);		
						                            
					lColumn = new DataColumn();
					lColumn.DataType = Type.GetType("System.String");
					lColumn.ColumnName = cNameAtSource;
					_localTable.Columns.Add(lColumn);	

                    lColumn = new DataColumn();
                    lColumn.DataType = Type.GetType("System.String");
                    lColumn.ColumnName = cLocked;
                    _localTable.Columns.Add(lColumn);	
            
					foreach (DataColumn col in _localTable.Columns) {
						col.AllowDBNull = true;
					}
					#endregion
				}
            // Rows and both name collections are rebuilt on each StartDisplay, so earlier names
            // survive only through the NewName values GetBoundData wrote into the plugin
            // hashtables.
            _localTable.Rows.Clear();						// måske ikke nødvendigt, men tager ikke meget mere tid at rulle igennem
        
            mNameList.Clear();
            mNewNames.Clear();

            // MapIDs count from 0 across all plugins and data sources, so each row has a unique
            // MapID that also serves as its mNewNames key.
            int lMapValueID = 0;        // key-værdi til at referere mapningerne i plugins og state
            _localTable.Rows.Clear();

            IDataWarehouseInfo lDataWarehouseInfo = _stateController.DataWarehouseInfo;

		    // For an existing EDV the stored mappings are read from its database and locked; a new
		    // EDV has none.
		    if (!lDataWarehouseInfo.CreateNewEDV)
		    {
                    _OldNameList.Clear();
                    ISQLServer _CurrentTargetSQLServerObject =
                        ServiceLocator.DatabaseServerHelper().GetSQLServer(_stateController.SQLServerInfo, lDataWarehouseInfo.SelectedEDVName,
                        lDataWarehouseInfo.SelectedDatamartName);

                    // Each entry's value is a Hashtable of column name to value for one stored
                    // mapping.
                    Hashtable lExistingDimensionMaps = _CurrentTargetSQLServerObject.DatabaseEDV.ExecuteWithResults(Const.SQL_EDV_HENT_DIMENSION_MAPNING);

                    foreach (DictionaryEntry lDimMap in lExistingDimensionMaps)
                    {
                        string lDataSourceServer = ((Hashtable)lDimMap.Value)["ServerNavn"].ToString();  
                        // "(LOCAL)" in any casing is replaced by the target server's name before
                        // the key is built, so it matches keys made from plugin server names.
                        if (lDataSourceServer.ToUpper() == "(LOCAL)")
                        {
                            lDataSourceServer = _CurrentTargetSQLServerObject.Name;
                        }

                        string lDataSourceDatabase = ((Hashtable)lDimMap.Value)["DatabaseNavn"].ToString();
                        string lDataSetName = ((Hashtable)lDimMap.Value)["DatasaetNavn"].ToString();
                        string lNameAtSource = ((Hashtable)lDimMap.Value)["OriginalDimensionsNavn"].ToString();
                        string lDataSource = ((Hashtable)lDimMap.Value)["PluginNavn"].ToString();
                        string lNewName = ((Hashtable)lDimMap.Value)["NytDimensionsNavn"].ToString();

                        // Den aktuelle, fx MarkTrawl_patient
                        // Disse skulle gerne være unikke, da en identisk linje per datasæt/database per plugin unikt specificerer dimensionsmapningen
                        string lMapUniqueKey = lDataSourceServer + ":" + lDataSourceDatabase + ":" + lDataSetName + ":" + lDataSource + ":" + lNameAtSource;
                        // Only the first stored mapping for a key is kept.
                        if (!_OldNameList.ContainsKey(lMapUniqueKey))
                        {
                            _OldNameList.Add(lMapUniqueKey, lNewName);
                        }
                    }
            }
                else
                {
                    _OldNameList.Clear();
                }

		    foreach (ILDVPluginInfo lPluginInfo in _chosenPluginInfos.ChosenPluginInfosAll)
		    {
		        if (lPluginInfo.ChosenDataSetSourcesInfos != null && lPluginInfo.ChosenDataSetSourcesInfos.DataSetSources != null)
		        {
		            foreach (IDataSourceSetInfo lDataSource in lPluginInfo.ChosenDataSetSourcesInfos.DataSetSources)
		            {
		                if (lDataSource.DataSetSourceDimensionSet.DimmensionSet.Count > 0)
		                {
		                    foreach (DictionaryEntry checkLocationDictionary in lDataSource.DataSetSourceDimensionSet.DimmensionSet)
		                    {
		                        string lDataSourceServer    =  lDataSource.SQLServerName;   // server
		                        string lDataSourceDatabase  =  lDataSource.DatabaseName;  // database
		                        string lDataSetName         =  lDataSource.DataSetSourceName;     // datasæt
		                        string lNameAtSource        = ((Hashtable)checkLocationDictionary.Value)["Code"].ToString(); // kildesystem
		                        string lIDSource            = lPluginInfo.IdentityName;  // kildesystemets id
		                        string lNewName = "";

		                        // Den aktuelle, fx MarkTrawl_patient
		                        // Disse skulle gerne være unikke, da en identisk linje per datasæt/database per plugin unikt specificerer dimensionsmapningen
		                        string lMapUniqueKey = lDataSourceServer + ":" + lDataSourceDatabase + ":" + lDataSetName + ":" + lIDSource + ":" + lNameAtSource;

		                        lRow = _localTable.NewRow();

		                        // A NewName already stored in the dimension's hashtable seeds the
		                        // row, usually from an earlier forward pass through GetBoundData.
		                        if (((Hashtable)checkLocationDictionary.Value).ContainsKey(cNewName))
		                            lNewName = ((Hashtable)checkLocationDictionary.Value)[cNewName].ToString();
						
		                        // An EDV name overrides that seed and locks the row; every other
		                        // row is marked "F".
		                        if (_OldNameList.ContainsKey(lMapUniqueKey))
		                        {
		                            lNewName = _OldNameList[lMapUniqueKey].ToString();
		                            lRow[cLocked] = "T";
		                        }
		                        else
		                            lRow[cLocked] = "F";

		                        // Empty names stay out of mNewNames, so the row counts as unnamed
		                        // in ValidateTermination.
		                        if (lNewName != "")
		                        {		
		                            // Every name in use is also added once to mNameList, compared
		                            // case-insensitively.
		                            mNewNames.Add(lMapValueID.ToString(), lNewName);

                                    if (!mNameList.ContainsKey(lNewName.ToLower()))
	                                    mNameList.Add(lNewName.ToLower(), lNewName );
		                        }
		                        
		                        // rækkens data
		                        lRow[cNewName] = lNewName;
		                        lRow[cMapID] = lMapValueID++;
		                        lRow[cDataSourceServer] = lDataSourceServer;
		                        lRow[cDataSourceDatabase] = lDataSourceDatabase;
		                        lRow[cDataSource] = lIDSource;
		                        lRow[cDataSet] = lDataSetName;
		                        lRow[cNameAtSource] = lNameAtSource;
                                
		                        _localTable.Rows.Add(lRow);
		                    }

		                    // Runs after the dimensions of each data source are added, auto-naming
		                    // every row so far whose normalised source name is already in the name
		                    // list.
		                    this.syncNames();			
		                }	
		            }							
		        }
		    }
        }

        /// <summary>
        /// Bound to the heading's Click event and does nothing.
        /// </summary>
        private void lblHeading_Click(object sender, EventArgs e)
        {
        
        }
	}
}
