/*
 * SLS version of the shared data set source dialog. It swaps in the SLS database server logic,
 * shows SLS wording and logo, and overrides how sources on the chosen server are listed.
 * ListAccountsOnChosenServer fetches the SLS data set sources from the bound server. It then
 * checks each already chosen source that has no dimension entries: it reads the source's current
 * version from its own database, or, when that database can't be reached, flags the source on the
 * chosen-sources grid and collects it in removeDataSetSources. Finally it hands the server info to
 * the base overload to show the result.
 */
using System.Collections;
using System.Windows.Forms;

using GARRORIO.Framework.Interface;
using GARRORIO.Common;
using GARRORIO.Interfaces.DBHelper;
using GARRORIO.ServiceFacade;
using GARRORIO.Interface.Common;

namespace GARRORIO.IxraVia.SLS
{
	/// <summary>
	/// Dialog for choosing the SLS data set sources.
	/// </summary>
	public class SLSChooseDataSetSourceDialog : ChooseDataSetSourceDialog, ILDVDialog
	{
		public SLSChooseDataSetSourceDialog(string SLSPluginIdentityName, IStateController stateController)
			: base(SLSPluginIdentityName, stateController)
		{
            // ListAccountsOnChosenServer uses this SLS-specific logic to reach the bound server.
            _databaseServerLogic = ServiceLocator.DatabaseServerLogicSLS();

			// View images
            ShowLogo("Setup/SLS_58x58.png",58,58);
			// Choose wording
            label_Heading.Text = "Vælg løngrupper";
            label_Explanation.Text = "Vælg de løngrupper, der skal med i datavarehuset.";
			// Any %dataset% marker in the label is replaced with the plural word and the first
			// character is upper-cased, so a text such as "vælg %dataset%" becomes "Vælg
			// løngrupper".
			this.lbl_chooseDatasets.Text = this.lbl_chooseDatasets.Text.Replace("%dataset%","løngrupper");
			// Upper-cases character 0 and appends the rest unchanged; Substring(1, Length-1) is
			// exactly the text after the first character.
			this.lbl_chooseDatasets.Text = this.lbl_chooseDatasets.Text.Substring(0,1).ToUpper() + this.lbl_chooseDatasets.Text.Substring(1,this.lbl_chooseDatasets.Text.Length-1);
			this.lbl_choosenDatasets.Text = this.lbl_choosenDatasets.Text.Replace("%dataset%","løngrupper");
			this.lbl_choosenDatasets.Text = this.lbl_choosenDatasets.Text.Substring(0,1).ToUpper() + this.lbl_choosenDatasets.Text.Substring(1,this.lbl_choosenDatasets.Text.Length-1);
		}

		#region Protected Methods

		/// <summary>
		/// Overrides the base listing so that the SLS helper call and the version check run before
		/// the base overload shows the sources.
		/// </summary>
		protected override void ListAccountsOnChosenServer()
		{
            ISQLServerInfo sLSOESServer = GetBoundSQLServerInfo();
            // Get Server information, and create/find server.
			IAccountSourceHelper accountSource = ServiceLocator.AccountSourceHelper();
            accountSource.DBServer = _databaseServerLogic.GetSQLServer(sLSOESServer, true);
            // Get data.
            this._lstAccountSourcesOnChosenServer = accountSource.GetSLSDataSetSources(GetInfoData("minversion"), PluginInfo.SkipRightsCheck(accountSource.DBServer.Name));

			#region Check if data sets are nonexisting and remove these from the set and save the removed DataSetSources in removeDataSetSources.

            // Cleared first so the list holds only the sources that failed on this call. Sources
            // are only collected here; they are not taken out of _chosenDataSetSourceInfo.
            this.removeDataSetSources.Clear();
            foreach (IDataSourceSetInfo dataSetSource in _chosenDataSetSourceInfo.DataSetSources)
            {
                // Only sources with no dimension entries are checked, and only when the plugin has
                // dimension-set SQL; with an empty DataSetDimensionSetSQL no source is checked or
                // collected.
                if (dataSetSource.DataSetSourceDimensionSet.DimmensionSet.Count == 0 && !string.IsNullOrEmpty(PluginInfo.DataSetDimensionSetSQL))
                {
                    try
                    {
                        ISQLDatabase db = ServiceLocator.DatabaseServerHelper().GetSQLServer(dataSetSource.SQLServerInfo, true).GetSQLDatabase(dataSetSource.DatabaseName);
                        // A null database means the named database was not found on the source's
                        // server, and it is handled like a failed connection.
                        if (db == null)
                        {
                            errMessage.SetError(this.dgChosenAccountSources, "Kunne ikke finde forventet datasæt:" + dataSetSource.DataSetSourceName + " i " + dataSetSource.DatabaseName);
                            removeDataSetSources.Add(dataSetSource);
                        }
                        else
                        {
                            // Stays empty if the version query fails or returns nothing; the
                            // source is then kept, but with an empty version.
                            string version = "";
                            try
                            {
                                string sql = Const.SQL_SLS_CURRENT_VERSION;
                                Hashtable result = db.ExecuteWithResults(sql);
                                // Only the entry under key 0 of the result table is read, and only
                                // its CurrentVersion value.
                                if (result.Count > 0)
                                {
                                    if (((Hashtable)result[0])["CurrentVersion"] != null)
                                    {
                                        version = ((Hashtable)result[0])["CurrentVersion"].ToString();
                                    }
                                }
                            }
                            catch
                            {
                            }
                            // Written back onto the chosen source itself.
                            dataSetSource.DataSetSourceVersion = version;
                        }
                    }
                    catch (System.Exception)
                    {
                        // Any failure reaching the server or the database gets the same grid error
                        // and collection as a missing database.
                        errMessage.SetError(this.dgChosenAccountSources, "Kunne ikke finde forventet datasæt:" + dataSetSource.DataSetSourceName + " i " + dataSetSource.DatabaseName);
                        removeDataSetSources.Add(dataSetSource);
                    }
                }
            }

			#endregion

			// Show data.
			ListAccountsOnChosenServer(sLSOESServer);
		}

		#endregion

    }
}
