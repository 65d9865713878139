/*
 * Adapts the shared data-set-source dialog for SLS and lets the user swap the server and database
 * behind one SLS data set that was already chosen in the last run, instead of adding a second
 * source for it. ConfirmAddAccountRessource records a confirmed swap in _sourceToReplace and
 * _replacementSource. ValidateTermination hides the old source while the base validates. On
 * Forward, EndDisplay applies the swap by writing old and new details to non-persistable
 * plugin-info keys and removing the old source from the chosen list; StartDisplay on Backward
 * undoes that. ResetPendingSLSSourceReplacementIfRemoved runs first in most steps and drops a swap
 * whose replacement the user has since removed, putting the old source back. Data sets and servers
 * are compared through normalised names.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using GARRORIO.Framework.Interface;
using GARRORIO.Framework.Common;
using GARRORIO.ServiceFacade;
using GARRORIO.Common;
using GARRORIO.Interface.Common;
using GARRORIO.Interfaces.DBHelper;

namespace GARRORIO.IxraVia.SLS
{
    public class SLSChooseDataSetSourceDialog : ChooseDataSetSourceDialog, ILDVDialog
    {
        /// <summary>
        /// Keys filled by ApplySLSSourceReplacement and emptied by ClearSourceReplacementInfo.
        /// SetSourceReplacementInfo marks every one of them non-persistable.
        /// </summary>
        private const string SourceReplacementOldServerKey = "SLSSourceReplacementOldServer";
        private const string SourceReplacementOldDatabaseKey = "SLSSourceReplacementOldDatabase";
        private const string SourceReplacementOldDataSetKey = "SLSSourceReplacementOldDataSet";
        private const string SourceReplacementNewServerKey = "SLSSourceReplacementNewServer";
        private const string SourceReplacementNewDatabaseKey = "SLSSourceReplacementNewDatabase";
        private const string SourceReplacementNewDataSetKey = "SLSSourceReplacementNewDataSet";
        private const string SourceReplacementNewVersionKey = "SLSSourceReplacementNewVersion";

        /// <summary>
        /// Existing source chosen in the last run that the pending swap will take out. It is set
        /// only together with _replacementSource.
        /// </summary>
        private IDataSourceSetInfo _sourceToReplace;
        /// <summary>
        /// Newly added source that takes the old one's place. Non-null means a swap is pending, and
        /// only one swap may be pending at a time.
        /// </summary>
        private IDataSourceSetInfo _replacementSource;
        /// <summary>
        /// True between ApplySLSSourceReplacement and a restore or reset. It stops the swap being
        /// applied twice.
        /// </summary>
        private bool _sourceReplacementApplied;
        /// <summary>
        /// Remembers whether the old source was flagged in removeDataSetSources, so a reset can put
        /// that flag back.
        /// </summary>
        private bool _sourceToReplaceWasInvalid;
        /// <summary>
        /// Snapshot of the sources chosen in the last run, taken on first display. Only sources in
        /// it can be replaced.
        /// </summary>
        private readonly ArrayList _existingDataSetSources = new ArrayList();

        public SLSChooseDataSetSourceDialog(string SLSPluginIdentityName, GARRORIO.Interface.Common.IStateController stateController)
            : base(SLSPluginIdentityName, stateController)
        {
            // SLS-specific server logic, used by ListAccountsOnChosenServer to open the chosen
            // server.
            _databaseServerLogic = GARRORIO.ServiceFacade.ServiceLocator.DatabaseServerLogicSLS();
            this.ShowLogo("Setup/SLS_58x58.png", 58, 58);

            this.label_Heading.Text = "Vælg løngrupper";
            this.label_Explanation.Text = "Vælg de løngrupper, der skal med i datavarehuset.";
            // Fills the placeholder in the inherited label text and upper-cases its first
            // character. Substring needs the label text to be non-empty.
            lbl_chooseDatasets.Text = lbl_chooseDatasets.Text.Replace("%dataset%", "løngrupper");
            lbl_chooseDatasets.Text = lbl_chooseDatasets.Text.Substring(0, 1).ToUpper() + lbl_chooseDatasets.Text.Substring(1, lbl_chooseDatasets.Text.Length - 1);
            lbl_choosenDatasets.Text = lbl_choosenDatasets.Text.Replace("%dataset%", "løngrupper");
            lbl_choosenDatasets.Text = lbl_choosenDatasets.Text.Substring(0, 1).ToUpper() + lbl_choosenDatasets.Text.Substring(1, lbl_choosenDatasets.Text.Length - 1);
        }

        public override void StartDisplay(GARRORIODialogDirection direction)
        {
            base.StartDisplay(direction);

            // The snapshot is taken once, because the Count guard keeps later displays from adding
            // again. It is taken only when the plugin was chosen last run and both the EDV and the
            // datamart are being upgraded rather than created.
            if (_existingDataSetSources.Count == 0 &&
                this.PluginInfo.ChosenInLastWizardRun &&
                !_stateController.DataWarehouseInfo.CreateNewEDV &&
                !_stateController.DataWarehouseInfo.CreateNewDatamart)
            {
                foreach (IDataSourceSetInfo dataSetSource in _chosenDataSetSourceInfo.DataSetSources)
                {
                    _existingDataSetSources.Add(dataSetSource);
                }
            }

            // Going back undoes an applied swap so the old source is listed again, then rebinds
            // the grid to the restored list.
            if (direction == GARRORIODialogDirection.Backward)
            {
                RestoreSLSSourceReplacement();
                base.BindAccountSources();
            }
        }

        /// <summary>
        /// Decides whether a candidate may be added. True accepts it, possibly as a confirmed
        /// replacement. False rejects it after a warning or a declined prompt.
        /// </summary>
        protected override bool ConfirmAddAccountRessource(IDataSourceSetInfo dataSetSourceInfo)
        {
            // Runs first so that a swap whose replacement was removed no longer counts as pending
            // at the one-swap-per-run check below.
            ResetPendingSLSSourceReplacementIfRemoved();

            // New warehouse, or nothing chosen last run: every candidate is a plain addition.
            if (!CanReplaceExistingSLSSource())
            {
                return true;
            }

            IDataSourceSetInfo existingSource;
            // Matches go by normalised data-set name only. For example, an existing "G1234567" and
            // a candidate "g12345" both become "12345" and match.
            int matchCount = GetExistingSLSSourceMatchCount(dataSetSourceInfo, out existingSource);

            if (matchCount == 0)
            {
                return true;
            }

            // More than one existing source with that name leaves no single source to replace, so
            // the add is refused.
            if (matchCount > 1)
            {
                Functions.ShowMessageBox(
                    this,
                    string.Format(
                        "Der findes flere eksisterende SLS-kilder for datasættet \"{0}\". Kilden kan derfor ikke udskiftes entydigt.",
                        NormalizeSLSDataSetSourceName(dataSetSourceInfo.DataSetSourceName)),
                    "Skift kilde til SLS-datasæt",
                    MessageBoxIcon.Warning);

                return false;
            }

            // Same server, database and name means the candidate is the existing source itself. It
            // is accepted unless it is already in the chosen list.
            if (IsSameSLSSource(existingSource, dataSetSourceInfo))
            {
                if (!IsSLSSourceChosen(dataSetSourceInfo))
                {
                    return true;
                }

                Functions.ShowMessageBox(
                    this,
                    "Denne løngruppe er allerede tilføjet.",
                    "Løngruppe tilføjet",
                    MessageBoxIcon.Warning);

                return false;
            }

            // A second replacement is refused while one is pending.
            if (_replacementSource != null)
            {
                Functions.ShowMessageBox(
                    this,
                    "Der kan kun skiftes kilde for ét eksisterende SLS-datasæt pr. Wizard-kørsel.",
                    "Skift kilde til SLS-datasæt",
                    MessageBoxIcon.Warning);

                return false;
            }

            // The prompt names the data set and shows the old and the new server and database.
            string message = string.Format(
                "Vil du skifte kilde for det eksisterende SLS-datasæt \"{0}\"?\r\n\r\nKilden på serveren \"{1}\" og databasen \"{2}\" erstattes med serveren \"{3}\" og databasen \"{4}\".",
                NormalizeSLSDataSetSourceName(dataSetSourceInfo.DataSetSourceName),
                existingSource.SQLServerName,
                existingSource.DatabaseName,
                dataSetSourceInfo.SQLServerName,
                dataSetSourceInfo.DatabaseName);

            if (MessageBox.Show(this, message, "Skift kilde til SLS-datasæt", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return false;
            }

            // Records the swap. The old source is taken off the invalid list so it is not reported
            // while it is being replaced, and whether it was on that list is kept for a later
            // reset.
            _sourceToReplace = existingSource;
            _replacementSource = dataSetSourceInfo;
            _sourceToReplaceWasInvalid = removeDataSetSources.Contains(existingSource);
            removeDataSetSources.Remove(existingSource);

            return true;
        }

        /// <summary>
        /// Before the base validates a Forward step with a pending swap, the old source is taken
        /// out of the chosen list so only the replacement is validated. The finally block puts it
        /// back at its old index whether the base returns or throws, so the list is only really
        /// changed when EndDisplay applies the swap.
        /// </summary>
        public override bool ValidateTermination(GARRORIODialogDirection direction)
        {
            ResetPendingSLSSourceReplacementIfRemoved();

            int sourceToReplaceIndex = -1;
            if (direction == GARRORIODialogDirection.Forward && IsPendingSLSSourceReplacementSelected())
            {
                removeDataSetSources.Remove(_sourceToReplace);
                sourceToReplaceIndex = _chosenDataSetSourceInfo.DataSetSources.IndexOf(_sourceToReplace);
                if (sourceToReplaceIndex >= 0)
                {
                    _chosenDataSetSourceInfo.DataSetSources.RemoveAt(sourceToReplaceIndex);
                }
            }

            try
            {
                return base.ValidateTermination(direction);
            }
            finally
            {
                // Reinserts only if the base did not put it back itself. The index is clamped to
                // the current count: an old index 2 in a list the base shrank to 1 item becomes 1.
                if (sourceToReplaceIndex >= 0 && !_chosenDataSetSourceInfo.DataSetSources.Contains(_sourceToReplace))
                {
                    int insertIndex = sourceToReplaceIndex;
                    if (insertIndex > _chosenDataSetSourceInfo.DataSetSources.Count)
                    {
                        insertIndex = _chosenDataSetSourceInfo.DataSetSources.Count;
                    }

                    _chosenDataSetSourceInfo.DataSetSources.Insert(insertIndex, _sourceToReplace);
                }
            }
        }

        public override void EndDisplay(GARRORIODialogDirection direction)
        {
            ResetPendingSLSSourceReplacementIfRemoved();

            // Applies the swap once, only on Forward and only when every condition in
            // CanApplySLSSourceReplacement holds. It runs before base.EndDisplay so the base sees
            // the list without the old source.
            if (direction == GARRORIODialogDirection.Forward && CanApplySLSSourceReplacement() && !_sourceReplacementApplied)
            {
                ApplySLSSourceReplacement();
            }

            base.EndDisplay(direction);
        }

        private bool CanReplaceExistingSLSSource()
        {
            // Same conditions under which StartDisplay takes the snapshot, plus a non-empty
            // snapshot.
            return this.PluginInfo.ChosenInLastWizardRun &&
                   !_stateController.DataWarehouseInfo.CreateNewEDV &&
                   !_stateController.DataWarehouseInfo.CreateNewDatamart &&
                   _existingDataSetSources.Count > 0;
        }

        /// <summary>
        /// Counts every snapshot source whose normalised name equals the candidate's. The out value
        /// holds the last match, so it identifies a single source only when the count is 1. It is
        /// null when the count is 0.
        /// </summary>
        private int GetExistingSLSSourceMatchCount(IDataSourceSetInfo candidate, out IDataSourceSetInfo matchingSource)
        {
            matchingSource = null;
            int matchCount = 0;
            string candidateDataSetName = NormalizeSLSDataSetSourceName(candidate.DataSetSourceName);

            foreach (IDataSourceSetInfo existingSource in _existingDataSetSources)
            {
                if (string.Equals(NormalizeSLSDataSetSourceName(existingSource.DataSetSourceName), candidateDataSetName, StringComparison.OrdinalIgnoreCase))
                {
                    matchingSource = existingSource;
                    matchCount++;
                }
            }

            return matchCount;
        }

        /// <summary>
        /// True when any chosen source has the same normalised server, database and data-set name
        /// as the candidate.
        /// </summary>
        private bool IsSLSSourceChosen(IDataSourceSetInfo candidate)
        {
            foreach (IDataSourceSetInfo chosenSource in _chosenDataSetSourceInfo.DataSetSources)
            {
                if (IsSameSLSSource(chosenSource, candidate))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsSameSLSSource(IDataSourceSetInfo existingSource, IDataSourceSetInfo candidate)
        {
            // Server and data-set names are normalised before comparing. The database name is only
            // compared case-insensitively.
            return string.Equals(NormalizeSLSServerName(existingSource.SQLServerName), NormalizeSLSServerName(candidate.SQLServerName), StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(existingSource.DatabaseName, candidate.DatabaseName, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(NormalizeSLSDataSetSourceName(existingSource.DataSetSourceName), NormalizeSLSDataSetSourceName(candidate.DataSetSourceName), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Local spellings and the warehouse's own server all map to "(LOCAL)", so "localhost", "."
        /// and that server name compare equal. Any other name is upper-cased, for example "srv1"
        /// becomes "SRV1". Null or empty becomes empty.
        /// </summary>
        private string NormalizeSLSServerName(string serverName)
        {
            if (string.IsNullOrEmpty(serverName))
            {
                return string.Empty;
            }

            string selectedServerName = _stateController.DataWarehouseInfo.ServerInfo.ServerName;
            if (string.Equals(serverName, "(local)", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(serverName, "localhost", StringComparison.OrdinalIgnoreCase) ||
                serverName == "." ||
                string.Equals(serverName, selectedServerName, StringComparison.OrdinalIgnoreCase))
            {
                return "(LOCAL)";
            }

            return serverName.ToUpperInvariant();
        }

        /// <summary>
        /// A leading "G" in either case is dropped and at most five characters are kept; the result
        /// is upper-cased. For example, "G12345678" becomes "12345" and "g12" becomes "12". Names
        /// without a leading G are only upper-cased, and null or empty becomes empty.
        /// </summary>
        private static string NormalizeSLSDataSetSourceName(string dataSetSourceName)
        {
            if (string.IsNullOrEmpty(dataSetSourceName))
            {
                return string.Empty;
            }

            string normalized = dataSetSourceName;
            if (normalized.StartsWith("G", StringComparison.OrdinalIgnoreCase))
            {
                normalized = normalized.Substring(1);
                if (normalized.Length > 5)
                {
                    normalized = normalized.Substring(0, 5);
                }
            }

            return normalized.ToUpperInvariant();
        }

        /// <summary>
        /// A swap is still wanted only while its replacement remains in the chosen list.
        /// </summary>
        private bool IsPendingSLSSourceReplacementSelected()
        {
            return _replacementSource != null &&
                   _chosenDataSetSourceInfo != null &&
                   _chosenDataSetSourceInfo.DataSetSources != null &&
                   _chosenDataSetSourceInfo.DataSetSources.Contains(_replacementSource);
        }

        private bool CanApplySLSSourceReplacement()
        {
            // Beyond a pending, still-chosen replacement, the old source must still be in the
            // snapshot and both names must still normalise to the same value.
            return CanReplaceExistingSLSSource() &&
                   _sourceToReplace != null &&
                   IsPendingSLSSourceReplacementSelected() &&
                   _existingDataSetSources.Contains(_sourceToReplace) &&
                   string.Equals(NormalizeSLSDataSetSourceName(_sourceToReplace.DataSetSourceName), NormalizeSLSDataSetSourceName(_replacementSource.DataSetSourceName), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Stores the old server, database and normalised name, and the new ones plus the new
        /// version, under the replacement keys. The old source then leaves the chosen list, so only
        /// the replacement stays.
        /// </summary>
        private void ApplySLSSourceReplacement()
        {
            SetSourceReplacementInfo(SourceReplacementOldServerKey, _sourceToReplace.SQLServerName);
            SetSourceReplacementInfo(SourceReplacementOldDatabaseKey, _sourceToReplace.DatabaseName);
            SetSourceReplacementInfo(SourceReplacementOldDataSetKey, NormalizeSLSDataSetSourceName(_sourceToReplace.DataSetSourceName));
            SetSourceReplacementInfo(SourceReplacementNewServerKey, _replacementSource.SQLServerName);
            SetSourceReplacementInfo(SourceReplacementNewDatabaseKey, _replacementSource.DatabaseName);
            SetSourceReplacementInfo(SourceReplacementNewDataSetKey, NormalizeSLSDataSetSourceName(_replacementSource.DataSetSourceName));
            SetSourceReplacementInfo(SourceReplacementNewVersionKey, _replacementSource.DataSetSourceVersion);

            _chosenDataSetSourceInfo.DataSetSources.Remove(_sourceToReplace);
            _sourceReplacementApplied = true;
        }

        /// <summary>
        /// Undoes only an applied swap. The old source goes back at the front, not at its former
        /// index, and the keys are emptied. _sourceToReplace and _replacementSource are kept, so
        /// the swap stays pending and is applied again on the next Forward.
        /// </summary>
        private void RestoreSLSSourceReplacement()
        {
            if (!_sourceReplacementApplied)
            {
                return;
            }

            // The Contains check keeps the old source from being listed twice.
            if (!_chosenDataSetSourceInfo.DataSetSources.Contains(_sourceToReplace))
            {
                _chosenDataSetSourceInfo.DataSetSources.Insert(0, _sourceToReplace);
            }

            ClearSourceReplacementInfo();
            _sourceReplacementApplied = false;
        }

        /// <summary>
        /// Does nothing when no swap is pending or its replacement is still chosen. Otherwise it
        /// puts the old source back at the front of the chosen list, restores its invalid flag,
        /// empties the keys and clears all swap state, so a new swap can be confirmed.
        /// </summary>
        private void ResetPendingSLSSourceReplacementIfRemoved()
        {
            if (_replacementSource == null || IsPendingSLSSourceReplacementSelected())
            {
                return;
            }

            if (_sourceToReplace != null && !_chosenDataSetSourceInfo.DataSetSources.Contains(_sourceToReplace))
            {
                _chosenDataSetSourceInfo.DataSetSources.Insert(0, _sourceToReplace);
            }

            if (_sourceToReplaceWasInvalid && !removeDataSetSources.Contains(_sourceToReplace))
            {
                removeDataSetSources.Add(_sourceToReplace);
            }

            ClearSourceReplacementInfo();
            _sourceToReplace = null;
            _replacementSource = null;
            _sourceReplacementApplied = false;
            _sourceToReplaceWasInvalid = false;
        }

        private void SetSourceReplacementInfo(string key, string value)
        {
            // Null is stored as empty. The key is registered as non-persistable only once, however
            // often it is set.
            this.PluginInfo[key] = value ?? string.Empty;
            if (!this.PluginInfo.NonPersistableInfo.Contains(key))
            {
                this.PluginInfo.NonPersistableInfo.Add(key);
            }
        }

        private void ClearSourceReplacementInfo()
        {
            SetSourceReplacementInfo(SourceReplacementOldServerKey, string.Empty);
            SetSourceReplacementInfo(SourceReplacementOldDatabaseKey, string.Empty);
            SetSourceReplacementInfo(SourceReplacementOldDataSetKey, string.Empty);
            SetSourceReplacementInfo(SourceReplacementNewServerKey, string.Empty);
            SetSourceReplacementInfo(SourceReplacementNewDatabaseKey, string.Empty);
            SetSourceReplacementInfo(SourceReplacementNewDataSetKey, string.Empty);
            SetSourceReplacementInfo(SourceReplacementNewVersionKey, string.Empty);
        }

        /// <summary>
        /// Lists the SLS data-set sources on the chosen server, filtered by the "minversion" info
        /// value and by a rights-check setting for that server. It then rebuilds
        /// removeDataSetSources by checking each chosen source that has no dimension-set entries
        /// while the plugin has a dimension-set SQL. Sources whose database is missing, or whose
        /// server or database cannot be opened, get an error on the grid and are flagged. Sources
        /// that open get their current version read.
        /// </summary>
        protected override void ListAccountsOnChosenServer()
        {
            ISQLServerInfo chosenServer = GetBoundSQLServerInfo();

            IAccountSourceHelper accountHelper = ServiceLocator.AccountSourceHelper();
            accountHelper.DBServer = _databaseServerLogic.GetSQLServer(chosenServer, true);
            _lstAccountSourcesOnChosenServer = accountHelper.GetSLSDataSetSources(base.GetInfoData("minversion"),base.PluginInfo.SkipRightsCheck(accountHelper.DBServer.Name));

            // Cleared on every listing, so flags from a previous server are recomputed from
            // scratch.
            removeDataSetSources.Clear();
            foreach (IDataSourceSetInfo dataSetSource in _chosenDataSetSourceInfo.DataSetSources)
            {
                if (dataSetSource.DataSetSourceDimensionSet.DimmensionSet.Count == 0 && !string.IsNullOrEmpty(this.PluginInfo.DataSetDimensionSetSQL))
                {
                    try
                    {
                        ISQLDatabase database = ServiceLocator.DatabaseServerHelper().GetSQLServer(dataSetSource.SQLServerInfo, true).GetSQLDatabase(dataSetSource.DatabaseName);
                        if (database == null)
                        {
                            errMessage.SetError(dgChosenAccountSources, "Kunne ikke finde forventet datasæt:" + dataSetSource.DataSetSourceName + " i " + dataSetSource.DatabaseName);
                            removeDataSetSources.Add(dataSetSource);
                        }
                        else
                        {
                            string _version = "";
                            try
                            {
                                string _sql = Const.SQL_SLS_CURRENT_VERSION;
                                Hashtable _version_table = database.ExecuteWithResults(_sql);

                                // The version is read from the "CurrentVersion" column of the
                                // result entry stored under key 0.
                                if (_version_table.Count != 0 && (_version_table[0] as Hashtable)["CurrentVersion"] != null)
                                {
                                    _version = (_version_table[0] as Hashtable)["CurrentVersion"].ToString();
                                }
                            }
                            catch
                            { }

                            // Empty when the version query throws, returns nothing or has a null
                            // value. A failed query does not flag the source.
                            dataSetSource.DataSetSourceVersion = _version;
                        }
                    }
                    catch (Exception)
                    {
                        errMessage.SetError(dgChosenAccountSources, "Kunne ikke finde forventet datasæt:" + dataSetSource.DataSetSourceName + " i " + dataSetSource.DatabaseName);
                        removeDataSetSources.Add(dataSetSource);
                    }
                }
            }

            // The overload that takes the server fills the grid with the sources loaded above.
            ListAccountsOnChosenServer(chosenServer);
        }

    }
}
