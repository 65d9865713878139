/*
 * Wizard page for picking the NS accounting datasets that go into the data warehouse, filtered by
 * the version group chosen in cbxVersion. On StartDisplay it rebuilds the version combo. When the
 * plugin was chosen in the last wizard run, it also reads the warehouse's stored version flag and
 * each chosen source's own version, and snapshots the sources already in the warehouse. If the
 * user adds a source whose name matches an existing one but with a different server, database or
 * version, ConfirmAddAccountRessource asks first. On Yes it records an old/new replacement pair
 * and removes the old source from the chosen list. EndDisplay on Next writes those pairs into
 * PluginInfo as indexed keys; returning via Previous puts the old sources back and blanks the
 * keys.
 */
using System.Windows.Forms;
using GARRORIO.Common;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces;
using GARRORIO.Interface.Common;
using System.Collections;
using GARRORIO.IxraVia.Common;
using GARRORIO.IxraVia.VersionConfig;
using GARRORIO.ServiceFacade;
using GARRORIO.Interfaces.DBHelper;
using System;
using System.Configuration;
using GARRORIO.Domain;


namespace GARRORIO.IxraVia.NS
{
    public class NSChooseAccountSourcesDialog : ChooseDataSetSourceDialog, ILDVDialog
    {
        /// <summary>
        /// Key prefixes for PluginInfo entries that carry replacement pairs.
        /// ApplyBusinessCentralSourceReplacements appends the pair index, so the first pair's old
        /// server goes under NSBCSourceReplacementOldServer0.
        /// </summary>
        private const string SourceReplacementOldServerKey = "NSBCSourceReplacementOldServer";
        private const string SourceReplacementOldDatabaseKey = "NSBCSourceReplacementOldDatabase";
        private const string SourceReplacementOldDataSetKey = "NSBCSourceReplacementOldDataSet";
        private const string SourceReplacementOldDataSetIdKey = "NSBCSourceReplacementOldDataSetID";
        private const string SourceReplacementNewServerKey = "NSBCSourceReplacementNewServer";
        private const string SourceReplacementNewDatabaseKey = "NSBCSourceReplacementNewDatabase";
        private const string SourceReplacementNewDataSetKey = "NSBCSourceReplacementNewDataSet";
        private const string SourceReplacementNewVersionKey = "NSBCSourceReplacementNewVersion";
        /// <summary>
        /// Holds the number of pairs written, which tells a reader how many indexed keys (0 to
        /// count-1) exist.
        /// </summary>
        private const string SourceReplacementCountKey = "NSBCSourceReplacementCount";

        /// <summary>
        /// Upper-cased server|database|name keys of the sources captured as already in the
        /// warehouse. They are cleared on each StartDisplay and rebuilt by
        /// CaptureExistingDataSetSources.
        /// </summary>
        private readonly ArrayList _existingDataSetSourceKeys = new ArrayList();
        /// <summary>
        /// Snapshot of the source objects chosen in the last wizard run. It is filled once and kept
        /// across StartDisplay calls, so later visits rebuild the keys from it rather than from the
        /// edited chosen list.
        /// </summary>
        private readonly ArrayList _existingDataSetSources = new ArrayList();
        /// <summary>
        /// Pairs in the order the user confirmed them; a pair's position in this list becomes its
        /// key suffix.
        /// </summary>
        private readonly ArrayList _businessCentralSourceReplacements = new ArrayList();
        /// <summary>
        /// Version token from the warehouse flag, or the configured default, set in StartDisplay.
        /// It stands in for the version of existing sources that have none of their own.
        /// </summary>
        private string _existingWarehouseVersion = string.Empty;
        /// <summary>
        /// Prepared is set once a pair is registered and gates the restore. Applied is set after
        /// the pairs are written to PluginInfo, so EndDisplay writes them only once until a restore
        /// resets both flags.
        /// </summary>
        private bool _businessCentralSourceReplacementPrepared;
        private bool _businessCentralSourceReplacementApplied;

        /// <summary>
        /// One confirmed swap: OldSource is the existing source taken out of the chosen list, and
        /// NewSource is the source picked in its place.
        /// </summary>
        private sealed class BusinessCentralSourceReplacement
        {
            public IDataSourceSetInfo OldSource;
            public IDataSourceSetInfo NewSource;
        }

        #region properties
        /// <summary>
        /// Compares the combo's displayed text, not the selected group's value.
        /// </summary>
        public bool isNSVersion50
        {
            get
            {
                return (cbxVersion.Text == "5.0");
            }
        }

        /// <summary>
        /// Chosen sources that carry a Business Central version token and whose
        /// server|database|name key was not captured as existing. It returns an empty list, not
        /// null, when nothing is chosen.
        /// </summary>
        public IList NewBusinessCentralDataSetSources
        {
            get
            {
                var result = new ArrayList();
                if (_chosenDataSetSourceInfo == null || _chosenDataSetSourceInfo.DataSetSources == null)
                    return result;

                foreach (IDataSourceSetInfo dataSetSource in _chosenDataSetSourceInfo.DataSetSources)
                {
                    if (IsBusinessCentralDataSetSource(dataSetSource) && !_existingDataSetSourceKeys.Contains(GetDataSetSourceKey(dataSetSource)))
                        result.Add(dataSetSource);
                }

                return result;
            }
        }

        public string NSVersion
        {
            get
            {
                // Without version configuration or chosen sources, this falls back to the selected
                // group's value, or to NS3.60 when nothing is selected.
                if (_versionConfig == null || _chosenDataSetSourceInfo == null || _chosenDataSetSourceInfo.DataSetSources == null)
                    return ((Group)cbxVersion.SelectedItem)?.groupValue ?? "NS3.60";

                // Maps each chosen source's version to its group through VersionGroupRelation and
                // collects distinct group values in first-seen order. Sources without a version
                // are skipped, and only the first relation matching a version is used.
                var groupValues = new ArrayList();
                foreach (object dataSetSourceObj in _chosenDataSetSourceInfo.DataSetSources)
                {
                    var dataSetSource = (IDataSourceSetInfo)dataSetSourceObj;
                    string version = dataSetSource.DataSetSourceVersion;
                    if (string.IsNullOrEmpty(version))
                        continue;

                    foreach (Relation relation in _versionConfig.VersionGroupRelation)
                    {
                        if (relation.versionid != version)
                            continue;

                        Group group = _versionConfig.GetGroupByID(relation.groupid);
                        if (group != null && !string.IsNullOrEmpty(group.groupValue) && !groupValues.Contains(group.groupValue))
                            groupValues.Add(group.groupValue);
                        break;
                    }
                }

                // When no source version maps to a group, the same fallback as above applies.
                if (groupValues.Count == 0)
                    return ((Group)cbxVersion.SelectedItem)?.groupValue ?? "NS3.60";

                // Joins the values with commas; for example, sources mapped to groups NS4.0 and
                // BC21.0 give "NS4.0,BC21.0", the comma format StartDisplay also splits.
                var result = new System.Text.StringBuilder();
                foreach (string groupValue in groupValues)
                {
                    if (result.Length > 0)
                        result.Append(",");
                    result.Append(groupValue);
                }
                return result.ToString();
            }
        }
        #endregion properties

        #region constructor
        public NSChooseAccountSourcesDialog(string NSPluginIdentityName, IStateController stateController) : base(NSPluginIdentityName, stateController)
        {
            // Only the exact string "true" presets the combo text to the configured default token
            // and shows the combo.
            if (ConfigurationManager.AppSettings.Get("NSLockTokenEnabled") == "true")
            {
                string defaultToken = ConfigurationManager.AppSettings.Get("NSDefaultToken");
                cbxVersion.Text = defaultToken;
                cbxVersion.Visible = true;
            }

            // NS-specific server logic, used by ListAccountsOnChosenServer to open the bound SQL
            // server.
            _databaseServerLogic = ServiceLocator.DatabaseServerLogicNS();

            ShowLogo("Setup/NS_58x58px.png", 58, 58);
            label_Heading.Text = "Vælg regnskaber";
            label_Explanation.Text = "Vælg de regnskaber, der skal med i datavarehuset.";

            // Fills the %dataset% placeholder in the inherited captions and upper-cases each
            // caption's first character.
            lbl_chooseDatasets.Text = lbl_chooseDatasets.Text.Replace("%dataset%", "regnskaber");
            lbl_chooseDatasets.Text = lbl_chooseDatasets.Text.Substring(0, 1).ToUpper() + lbl_chooseDatasets.Text.Substring(1, lbl_chooseDatasets.Text.Length - 1);
            lbl_choosenDatasets.Text = lbl_choosenDatasets.Text.Replace("%dataset%", "regnskaber");
            lbl_choosenDatasets.Text = lbl_choosenDatasets.Text.Substring(0, 1).ToUpper() + lbl_choosenDatasets.Text.Substring(1, lbl_choosenDatasets.Text.Length - 1);
        }
        #endregion constructor

        #region eventhandlers
        /// <summary>
        /// Relists the server's sources only while versioning is on. StartDisplay detaches this
        /// handler while it fills the combo, so those changes do not trigger a listing.
        /// </summary>
        protected override void cbxVersion_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (UsingVersioning)
            {
                ListAccountsOnChosenServer();
            }
        }

        /// <summary>
        /// The base class calls this before adding a picked source. It asks only when the name
        /// matches an existing source still in the chosen list and the server, database or version
        /// differs. No rejects the add; Yes records a replacement and removes the existing source.
        /// Every other case is accepted without a prompt.
        /// </summary>
        protected override bool ConfirmAddAccountRessource(IDataSourceSetInfo dataSetSourceInfo)
        {
            IDataSourceSetInfo existingDataSetSource = FindExistingDataSetSource(dataSetSourceInfo.DataSetSourceName);
            if (existingDataSetSource != null && IsDifferentDataSetSource(existingDataSetSource, dataSetSourceInfo))
            {
                DialogResult result = MessageBox.Show(
                    this,
                    "Datasættet findes allerede i GARRORIO'et. Vil du skifte server/version for dette regnskab?"
                    + "\r\n\r\nEksisterende: " + FormatDataSetSourceWithVersion(existingDataSetSource)
                    + "\r\nNy: " + FormatDataSetSourceWithVersion(dataSetSourceInfo),
                    "Skift server/version",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning);

                if (result != DialogResult.Yes)
                    return false;

                RegisterBusinessCentralSourceReplacement(existingDataSetSource, dataSetSourceInfo);
            }

            return true;
        }

        /// <summary>
        /// A source counts as already present only if Equals matches and the versions are equal
        /// ignoring case, with null treated as empty. The same source at another version therefore
        /// returns false.
        /// </summary>
        protected override bool AccountSourceExists(IList accountSources, IDataSourceSetInfo dataSetSourceInfo)
        {
            foreach (IDataSourceSetInfo accountSource in accountSources)
            {
                if (accountSource.Equals(dataSetSourceInfo))
                {
                    if (string.Equals(accountSource.DataSetSourceVersion ?? string.Empty,
                                      dataSetSourceInfo.DataSetSourceVersion ?? string.Empty,
                                      StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Adds no check of its own beyond the base validation.
        /// </summary>
        public override bool ValidateTermination(GARRORIODialogDirection direction)
        {
            if (!base.ValidateTermination(direction))
                return false;

            return true;
        }

        /// <summary>
        /// On Next, writes pending replacements to PluginInfo; the Applied flag keeps a second Next
        /// from writing them again. Any other direction writes nothing.
        /// </summary>
        public override void EndDisplay(GARRORIODialogDirection direction)
        {
            if (direction == GARRORIODialogDirection.Next && _businessCentralSourceReplacements.Count > 0 && !_businessCentralSourceReplacementApplied)
                ApplyBusinessCentralSourceReplacements();

            base.EndDisplay(direction);
        }

        public override void BindAccountSources()
        {
            base.BindAccountSources();
        }

        /// <summary>
        /// Does nothing when no group is selected. Otherwise it points the account-source helper at
        /// the bound server and loads only the NS sources in the selected group's versions. The
        /// base overload then binds the result.
        /// </summary>
        protected override void ListAccountsOnChosenServer()
        {
            if (cbxVersion.SelectedItem != null)
            {
                ISQLServerInfo boundSQLServerInfo = GetBoundSQLServerInfo();
                IAccountSourceHelper accountSourceHelper = ServiceLocator.AccountSourceHelper();
                accountSourceHelper.DBServer = _databaseServerLogic.GetSQLServer(boundSQLServerInfo, true);

                //Hent kun versionerne af den valgte group
                string configuredVersions = GetSelectedVersionsString();

                _lstAccountSourcesOnChosenServer = accountSourceHelper.GetNSDataSetSources(configuredVersions, PluginInfo.SkipRightsCheck(accountSourceHelper.DBServer.Name));

                ListAccountsOnChosenServer(boundSQLServerInfo);
            }
        }

        /// <summary>
        /// Returnerer en string med versionerne på formatet: "NS3.60,NS4.0,NS4.3,NS.5.0"
        /// </summary>
        /// <returns></returns>
        private string GetSelectedVersionsString()
        {
            // The as cast yields null for a non-Group item, so the method returns an empty string
            // instead of throwing.
            Group selectedGroup = cbxVersion.SelectedItem as Group;
            if (selectedGroup == null) return string.Empty;

            return _versionConfig.GetVersions(selectedGroup);
        }


        #endregion eventhandlers

        #region ILDVDialog Members
        public override void StartDisplay(GARRORIODialogDirection direction)
        {
            // Detached first so that clearing, filling and selecting the combo below do not fire
            // ListAccountsOnChosenServer; it is reattached near the end.
            cbxVersion.SelectedIndexChanged -= new EventHandler(cbxVersion_SelectedIndexChanged);
            cbxVersion.Enabled = true;
            UsingVersioning = true;
            // Only the keys are reset here; the source snapshot survives for
            // CaptureExistingDataSetSources.
            _existingDataSetSourceKeys.Clear();
            cbxVersion.Items.Clear();

            base.StartDisplay(direction);
            // Coming back from the next page undoes the swaps before the version data is rebuilt,
            // so the old sources are in the chosen list again.
            if (direction == GARRORIODialogDirection.Previous)
                RestoreBusinessCentralSourceReplacement();

            string DefaultToken = ConfigurationManager.AppSettings.Get("NSDefaultToken");

            if (UsingVersioning)
            {
                cbxVersion.DisplayMember = "label";
                cbxVersion.ValueMember = "groupid";
                foreach (Group gr in _versionConfig.VersionGroup)
                {
                    cbxVersion.Items.Add(gr);
                }
            }

            // Starts as the configured default token. It is replaced by the warehouse's NSVersion
            // flag when the plugin was chosen in the last run, and an empty flag value means
            // NS3.60.
            string autoVersion = DefaultToken;
            if (((GARRORIO.Framework.Interface.ILDVCommonInfo)PluginInfo).ChosenInLastWizardRun)
            {
                //Der skal først hentes information for den.
                var ISQLServer = ServiceLocator.DatabaseServerHelper().GetSQLServer(_stateController.SQLServerInfo, _stateController.DataWarehouseInfo.DataWarehouseEDVName, _stateController.DataWarehouseInfo.DataWarehouseDMName);
                String SqlCommand = Const.SQL_SELECT_FLAG;
                SqlCommand = Functions.AddSQLParameter(SqlCommand, "#Flag#", "NSVersion");

                // Only the first returned row is read; its varchar value may hold several
                // comma-separated version tokens.
                Hashtable DatabaseRow = ISQLServer.DatabaseEDV.ExecuteWithResults(SqlCommand);
                if (!String.IsNullOrEmpty(((Hashtable)DatabaseRow[0])["FlagVarcharVaerdi"].ToString()))
                {
                    autoVersion = ((Hashtable)DatabaseRow[0])["FlagVarcharVaerdi"].ToString();
                }
                else
                {
                    autoVersion = "NS3.60";
                }
            }

            _existingWarehouseVersion = autoVersion;
            ArrayList existingVersionGroup = new ArrayList();

            // When a dimension-set SQL is configured, each chosen source's version is read from
            // its own database, and an empty version column is taken as NS3.60. Any exception,
            // such as an unreachable server, is swallowed and leaves that source's version
            // unchanged.
            foreach (IDataSourceSetInfo ds in _chosenDataSetSourceInfo.DataSetSources)
            {
                if ((PluginInfo.DataSetDimensionSetSQL != null) && (PluginInfo.DataSetDimensionSetSQL.Length > 0))
                {
                    try
                    {
                        ISQLServer DBServer = ServiceLocator.DatabaseServerHelper().GetSQLServer(ds.SQLServerInfo, true);

                        String SqlCommand = Functions.AddSQLParameter(Const.SQL_NS_HENT_VERSIONSINFO, "#DataSetName#", ds.DataSetSourceName);

                        ISQLDatabase database = DBServer.GetSQLDatabase(ds.DatabaseName);
                        if (database != null)
                        {
                            Hashtable DatabaseRow = database.ExecuteWithResults(SqlCommand);
                            if (!String.IsNullOrEmpty(((Hashtable)DatabaseRow[0])["Version No_"].ToString()))
                            {
                                ds.DataSetSourceVersion = ((Hashtable)DatabaseRow[0])["Version No_"].ToString();
                            }
                            else if (String.IsNullOrEmpty(((Hashtable)DatabaseRow[0])["Version No_"].ToString()))
                            {
                                ds.DataSetSourceVersion = "NS3.60"; // hvis Version No_ ikke har nogen værdi, så definér Navision som 3.6
                            }

                            if (!existingVersionGroup.Contains(ds.DataSetSourceVersion))
                            {
                                existingVersionGroup.Add(ds.DataSetSourceVersion);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Snapshots the last run's sources as the existing ones before the combo is narrowed,
            // since CanAddBusinessCentralSourceToExistingWarehouse needs them.
            if (((GARRORIO.Framework.Interface.ILDVCommonInfo)PluginInfo).ChosenInLastWizardRun)
            {
                CaptureExistingDataSetSources();
            }

            if (((GARRORIO.Framework.Interface.ILDVCommonInfo)PluginInfo).ChosenInLastWizardRun)
            {
                // Several tokens mean a mixed-version warehouse. All groups are offered and the
                // first token's group is preselected, so "NS4.0,BC21.0" selects NS4.0.
                string[] versionStr = autoVersion.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (versionStr.Length > 1)
                {
                    // Da autoVersion er i formatet "NS3.60,NS4.0,NS4.3,NS.5.0" bliver versionerne først parset ud, så
                    // cbxVersion bliver populeret med dem.
                    cbxVersion.Items.Clear();

                    foreach (Group gr in _versionConfig.VersionGroup)
                    {
                        cbxVersion.Items.Add(gr);
                    }

                    Group foundVersionGroup = _versionConfig.GetGroupByValue(versionStr[0].Trim());
                    if (foundVersionGroup != null)
                    {
                        cbxVersion.SelectedItem = foundVersionGroup;
                    }
                    cbxVersion.Enabled = true;
                }
                else if (CanAddBusinessCentralSourceToExistingWarehouse())
                {
                    PopulateExistingWarehouseVersionGroups();
                }
                else
                {
                    // Otherwise the combo is limited to the group matching autoVersion.
                    cbxVersion.Items.Clear();
                    cbxVersion.Items.Add(_versionConfig.GetGroupByValue(autoVersion));
                }
            }

            // A new setup with no chosen sources starts on the default token's group; if sources
            // are already chosen, the current selection is kept so mixed versions can be picked.
            if (!((GARRORIO.Framework.Interface.ILDVCommonInfo)PluginInfo).ChosenInLastWizardRun)
            {
                //muliggør at man kan vælge blandede versioner af regnskaber
                if (_chosenDataSetSourceInfo.DataSetSources == null || _chosenDataSetSourceInfo.DataSetSources.Count == 0)
                {
                    cbxVersion.SelectedItem = _versionConfig.GetGroupByValue(autoVersion);
                }
            }

            // With no selection yet, picks index 0 when there is exactly one item, otherwise index
            // 1.
            if (cbxVersion.SelectedIndex == -1)
            {
                cbxVersion.SelectedIndex = (cbxVersion.Items.Count == 1) ? 0 : 1;
            }

            cbxVersion.SelectedIndexChanged += new EventHandler(cbxVersion_SelectedIndexChanged);

            //reset gammel fejlbesked, når show kaldes
            errMessage.SetError(dgChosenAccountSources, "");
            removeDataSetSources.Clear();
            base.BindAccountSources();
        }

        /// <summary>
        /// All six conditions must hold: chosen in the last run, neither a new EDV nor a new
        /// datamart, at least one captured existing source, a group for the warehouse version, and
        /// that version being a single non-BC NS token.
        /// </summary>
        private bool CanAddBusinessCentralSourceToExistingWarehouse()
        {
            return ((GARRORIO.Framework.Interface.ILDVCommonInfo)PluginInfo).ChosenInLastWizardRun
                && !_stateController.DataWarehouseInfo.CreateNewEDV
                && !_stateController.DataWarehouseInfo.CreateNewDatamart
                && _existingDataSetSources.Count > 0
                && _versionConfig.GetGroupByValue(_existingWarehouseVersion) != null
                && IsNavisionVersion(_existingWarehouseVersion);
        }

        /// <summary>
        /// "NS5.0" is true; "NS26.0" (a BC token), "BC21.0" and "NS4.0,NS5.0" are false.
        /// </summary>
        private static bool IsNavisionVersion(string version)
        {
            return !string.IsNullOrEmpty(version)
                && version.IndexOf(',') == -1
                && version.StartsWith("NS", StringComparison.OrdinalIgnoreCase)
                && !IsBusinessCentralVersionToken(version);
        }

        private static bool IsBusinessCentralVersionGroup(Group group)
        {
            return group != null && IsBusinessCentralVersionToken(group.groupValue);
        }

        private static bool IsBusinessCentralDataSetSource(IDataSourceSetInfo dataSetSourceInfo)
        {
            return dataSetSourceInfo != null && IsBusinessCentralVersionToken(dataSetSourceInfo.DataSetSourceVersion);
        }

        /// <summary>
        /// Any token starting with BC counts, plus the three NS-prefixed tokens NS26.0, NS27.0 and
        /// NS28.0, all compared ignoring case.
        /// </summary>
        private static bool IsBusinessCentralVersionToken(string version)
        {
            return !string.IsNullOrEmpty(version) && (
                version.StartsWith("BC", StringComparison.OrdinalIgnoreCase)
                || string.Equals(version, "NS26.0", StringComparison.OrdinalIgnoreCase)
                || string.Equals(version, "NS27.0", StringComparison.OrdinalIgnoreCase)
                || string.Equals(version, "NS28.0", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Searches only captured sources still in the chosen list, so a source already swapped out
        /// is not found again. Names match after trimming and ignoring case.
        /// </summary>
        private IDataSourceSetInfo FindExistingDataSetSource(string dataSetSourceName)
        {
            foreach (IDataSourceSetInfo existingDataSetSource in _existingDataSetSources)
            {
                if (_chosenDataSetSourceInfo.DataSetSources.Contains(existingDataSetSource)
                    && string.Equals(NormalizeDataSetName(existingDataSetSource.DataSetSourceName), NormalizeDataSetName(dataSetSourceName), StringComparison.OrdinalIgnoreCase))
                    return existingDataSetSource;
            }

            return null;
        }

        /// <summary>
        /// Server and database are compared ignoring case. The existing side uses its effective
        /// version but the new side its raw version, so a new source with a null version differs
        /// from any non-null existing version.
        /// </summary>
        private bool IsDifferentDataSetSource(IDataSourceSetInfo existingDataSetSource, IDataSourceSetInfo newDataSetSource)
        {
            return !string.Equals(existingDataSetSource.SQLServerName, newDataSetSource.SQLServerName, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(existingDataSetSource.DatabaseName, newDataSetSource.DatabaseName, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(GetEffectiveDataSetSourceVersion(existingDataSetSource), newDataSetSource.DataSetSourceVersion, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Sources whose version was never read, for example because the query in StartDisplay
        /// failed, fall back to the warehouse version.
        /// </summary>
        private string GetEffectiveDataSetSourceVersion(IDataSourceSetInfo dataSetSourceInfo)
        {
            if (!string.IsNullOrEmpty(dataSetSourceInfo.DataSetSourceVersion))
                return dataSetSourceInfo.DataSetSourceVersion;

            return _existingWarehouseVersion;
        }

        /// <summary>
        /// The new source's later position in the chosen list is what
        /// RestoreBusinessCentralSourceReplacement uses to put the old one back.
        /// </summary>
        private void RegisterBusinessCentralSourceReplacement(IDataSourceSetInfo oldSource, IDataSourceSetInfo newSource)
        {
            var replacement = new BusinessCentralSourceReplacement();
            replacement.OldSource = oldSource;
            replacement.NewSource = newSource;
            _businessCentralSourceReplacements.Add(replacement);

            _chosenDataSetSourceInfo.DataSetSources.Remove(oldSource);
            _businessCentralSourceReplacementPrepared = true;
        }

        /// <summary>
        /// Lists the warehouse's current group first, then every BC group in configuration order,
        /// and keeps the current group selected.
        /// </summary>
        private void PopulateExistingWarehouseVersionGroups()
        {
            Group existingVersionGroup = _versionConfig.GetGroupByValue(_existingWarehouseVersion);
            cbxVersion.Items.Clear();
            if (existingVersionGroup != null)
                cbxVersion.Items.Add(existingVersionGroup);

            foreach (Group group in _versionConfig.VersionGroup)
            {
                if (IsBusinessCentralVersionGroup(group))
                    cbxVersion.Items.Add(group);
            }

            if (existingVersionGroup != null)
                cbxVersion.SelectedItem = existingVersionGroup;
        }

        /// <summary>
        /// The first call, with an empty snapshot, copies the chosen sources and their keys. Later
        /// calls only rebuild the keys from the snapshot, because StartDisplay clears the keys but
        /// not the snapshot. A duplicate key is added once.
        /// </summary>
        private void CaptureExistingDataSetSources()
        {
            if (_existingDataSetSources.Count > 0)
            {
                foreach (object dataSetSourceObj in _existingDataSetSources)
                {
                    string key = GetDataSetSourceKey((IDataSourceSetInfo)dataSetSourceObj);
                    if (!_existingDataSetSourceKeys.Contains(key))
                        _existingDataSetSourceKeys.Add(key);
                }
                return;
            }

            foreach (IDataSourceSetInfo dataSetSource in _chosenDataSetSourceInfo.DataSetSources)
            {
                string key = GetDataSetSourceKey(dataSetSource);
                if (!_existingDataSetSourceKeys.Contains(key))
                    _existingDataSetSourceKeys.Add(key);

                _existingDataSetSources.Add(dataSetSource);
            }
        }

        /// <summary>
        /// Writes the count, then eight indexed values per pair; with two pairs, for example, the
        /// old server names go to the OldServer0 and OldServer1 keys.
        /// </summary>
        private void ApplyBusinessCentralSourceReplacements()
        {
            SetSourceReplacementInfo(SourceReplacementCountKey, _businessCentralSourceReplacements.Count.ToString());

            for (int i = 0; i < _businessCentralSourceReplacements.Count; i++)
            {
                var replacement = (BusinessCentralSourceReplacement)_businessCentralSourceReplacements[i];
                SetSourceReplacementInfo(GetIndexedReplacementKey(SourceReplacementOldDataSetIdKey, i), replacement.OldSource.DataSetSourceID.ToString());
                SetSourceReplacementInfo(GetIndexedReplacementKey(SourceReplacementOldServerKey, i), replacement.OldSource.SQLServerName);
                SetSourceReplacementInfo(GetIndexedReplacementKey(SourceReplacementOldDatabaseKey, i), replacement.OldSource.DatabaseName);
                SetSourceReplacementInfo(GetIndexedReplacementKey(SourceReplacementOldDataSetKey, i), replacement.OldSource.DataSetSourceName);
                SetSourceReplacementInfo(GetIndexedReplacementKey(SourceReplacementNewServerKey, i), replacement.NewSource.SQLServerName);
                SetSourceReplacementInfo(GetIndexedReplacementKey(SourceReplacementNewDatabaseKey, i), replacement.NewSource.DatabaseName);
                SetSourceReplacementInfo(GetIndexedReplacementKey(SourceReplacementNewDataSetKey, i), replacement.NewSource.DataSetSourceName);
                SetSourceReplacementInfo(GetIndexedReplacementKey(SourceReplacementNewVersionKey, i), replacement.NewSource.DataSetSourceVersion);
            }

            _businessCentralSourceReplacementApplied = true;
        }

        /// <summary>
        /// Puts each old source back at the index of its new source; if the new source is no longer
        /// listed, the old one is not reinserted. Keys are cleared before the pair list is emptied
        /// because ClearSourceReplacementInfo loops over that list's count.
        /// </summary>
        private void RestoreBusinessCentralSourceReplacement()
        {
            if (!_businessCentralSourceReplacementPrepared)
                return;

            foreach (BusinessCentralSourceReplacement replacement in _businessCentralSourceReplacements)
            {
                int index = _chosenDataSetSourceInfo.DataSetSources.IndexOf(replacement.NewSource);
                if (index >= 0)
                {
                    _chosenDataSetSourceInfo.DataSetSources.RemoveAt(index);
                    _chosenDataSetSourceInfo.DataSetSources.Insert(index, replacement.OldSource);
                }
            }

            ClearSourceReplacementInfo();
            _businessCentralSourceReplacements.Clear();
            _businessCentralSourceReplacementPrepared = false;
            _businessCentralSourceReplacementApplied = false;
        }

        /// <summary>
        /// Lists the key as non-persistable only once, so repeated writes do not add it twice.
        /// </summary>
        private void SetSourceReplacementInfo(string key, string value)
        {
            PluginInfo[key] = value;
            if (!PluginInfo.NonPersistableInfo.Contains(key))
                PluginInfo.NonPersistableInfo.Add(key);
        }

        /// <summary>
        /// Blanks the count, every indexed key for the current pairs, and the unindexed base keys.
        /// </summary>
        private void ClearSourceReplacementInfo()
        {
            SetSourceReplacementInfo(SourceReplacementCountKey, string.Empty);

            for (int i = 0; i < _businessCentralSourceReplacements.Count; i++)
            {
                SetSourceReplacementInfo(GetIndexedReplacementKey(SourceReplacementOldDataSetIdKey, i), string.Empty);
                SetSourceReplacementInfo(GetIndexedReplacementKey(SourceReplacementOldServerKey, i), string.Empty);
                SetSourceReplacementInfo(GetIndexedReplacementKey(SourceReplacementOldDatabaseKey, i), string.Empty);
                SetSourceReplacementInfo(GetIndexedReplacementKey(SourceReplacementOldDataSetKey, i), string.Empty);
                SetSourceReplacementInfo(GetIndexedReplacementKey(SourceReplacementNewServerKey, i), string.Empty);
                SetSourceReplacementInfo(GetIndexedReplacementKey(SourceReplacementNewDatabaseKey, i), string.Empty);
                SetSourceReplacementInfo(GetIndexedReplacementKey(SourceReplacementNewDataSetKey, i), string.Empty);
                SetSourceReplacementInfo(GetIndexedReplacementKey(SourceReplacementNewVersionKey, i), string.Empty);
            }

            SetSourceReplacementInfo(SourceReplacementOldServerKey, string.Empty);
            SetSourceReplacementInfo(SourceReplacementOldDatabaseKey, string.Empty);
            SetSourceReplacementInfo(SourceReplacementOldDataSetKey, string.Empty);
            SetSourceReplacementInfo(SourceReplacementNewServerKey, string.Empty);
            SetSourceReplacementInfo(SourceReplacementNewDatabaseKey, string.Empty);
            SetSourceReplacementInfo(SourceReplacementNewDataSetKey, string.Empty);
            SetSourceReplacementInfo(SourceReplacementNewVersionKey, string.Empty);
        }

        private static string GetIndexedReplacementKey(string key, int index)
        {
            return key + index.ToString();
        }

        private static string FormatDataSetSource(IDataSourceSetInfo source)
        {
            return source.SQLServerName + " / " + source.DatabaseName + " / " + source.DataSetSourceName;
        }

        private static string FormatDataSetSourceWithVersion(IDataSourceSetInfo source)
        {
            return FormatDataSetSource(source) + " / " + (source.DataSetSourceVersion ?? string.Empty);
        }

        private static string NormalizeDataSetName(string dataSetName)
        {
            return (dataSetName ?? string.Empty).Trim();
        }

        /// <summary>
        /// Identity used to tell existing sources from newly added ones: server, database and name,
        /// invariantly upper-cased and joined with '|'. For example, srv, Db, Firma gives
        /// "SRV|DB|FIRMA". The version is not part of the key, so a re-versioned source keeps its
        /// key.
        /// </summary>
        private static string GetDataSetSourceKey(IDataSourceSetInfo dataSetSourceInfo)
        {
            return (dataSetSourceInfo.SQLServerName ?? string.Empty).ToUpperInvariant()
                + "|" + (dataSetSourceInfo.DatabaseName ?? string.Empty).ToUpperInvariant()
                + "|" + (dataSetSourceInfo.DataSetSourceName ?? string.Empty).ToUpperInvariant();
        }

        /// <summary>
        /// Splits a '#'-delimited list and returns the last BC token, or empty if there is none;
        /// "#NS5.0#BC14.0#BC21.0#" gives "BC21.0".
        /// </summary>
        private string GetFallbackVersionToken(string configuredVersionList)
        {
            if (string.IsNullOrEmpty(configuredVersionList))
                return string.Empty;

            string[] parts = configuredVersionList.Split('#');
            string fallback = string.Empty;
            foreach (string part in parts)
            {
                if (string.IsNullOrEmpty(part))
                    continue;

                if (IsBusinessCentralVersionToken(part))
                    fallback = part;
            }
            if (!string.IsNullOrEmpty(fallback))
                return fallback;

            return string.Empty;
        }

        /// <summary>
        /// A BCS prefix becomes BC plus the major part, so "BCS21.3" gives "BC21.0". The method
        /// then looks for a whole '#'-delimited entry matching the version as is, then with NS
        /// prefixed, then with BC prefixed. For example, "5.0" with "#NS5.0#" in the list gives
        /// "NS5.0". If nothing matches, the normalized version is returned.
        /// </summary>
        private string ResolveConfiguredVersionToken(string sourceVersionText, string configuredVersionList)
        {
            string sourceVersion = Functions.GetVersionNoMainParts(sourceVersionText);
            if (string.IsNullOrEmpty(sourceVersion))
                return sourceVersion;

            if (sourceVersion.StartsWith("BCS", StringComparison.OrdinalIgnoreCase))
            {
                string[] parts = sourceVersion.Substring(3).Split('.');
                sourceVersion = "BC" + parts[0] + ".0";
            }

            if (configuredVersionList.IndexOf("#" + sourceVersion + "#") > -1)
                return sourceVersion;

            if (!sourceVersion.StartsWith("NS", StringComparison.OrdinalIgnoreCase) && configuredVersionList.IndexOf("#NS" + sourceVersion + "#") > -1)
                return "NS" + sourceVersion;

            if (!sourceVersion.StartsWith("BC", StringComparison.OrdinalIgnoreCase) && configuredVersionList.IndexOf("#BC" + sourceVersion + "#") > -1)
                return "BC" + sourceVersion;

            return sourceVersion;
        }

        #endregion ILDVDialog Members

        #region Designer
        /// <summary>
        /// Only sets the form name; the inherited grid, logo and error provider are wrapped in
        /// BeginInit/EndInit while layout is suspended.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(dgChosenAccountSources)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pbxLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(errMessage)).BeginInit();
            this.SuspendLayout();

            // 
            // NSChooseAccountSourcesDialog
            // 
            this.Name = "NSChooseAccountSourcesDialog";
            ((System.ComponentModel.ISupportInitialize)(dgChosenAccountSources)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pbxLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(errMessage)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion Designer
    }
}
