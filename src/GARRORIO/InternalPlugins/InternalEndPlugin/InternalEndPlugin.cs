/*
 * Runs the last stage of a setup wizard. It supplies six dialogs in a fixed order, pre-fills
 * contact fields from the datamart and EDV databases and from Active Directory, and in PostProcess
 * writes the collected values, flags, update folders and bundled packages to those databases.
 * _pluginInfo is the shared store: LoadConfiguration and the dialogs fill its keys, and
 * PostProcess reads them into SQL. Any method that sends messages needs SetPluginManager to have
 * run first, and dialog navigation needs GetFirstDialog or GetLastDialog to have set the index.
 * PrepareDatawarehouse runs the plugin's XML scripts and sets SQLServer, which every later
 * database step uses.
 */
using System;
using System.Collections;
using System.Data;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using System.Xml.Linq;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.Interfaces.Info.JobSchedule;
using GARRORIO.Interfaces.Plugin;
using GARRORIO.ServiceFacade;

namespace GARRORIO.InternalPlugins.InternalEndPlugin
{
    /// <summary>
    /// Instance state lives across calls: the dialog index, the SQL server handle and the two
    /// result objects. Each call returns the same result object, so a caller holding an earlier
    /// result sees later changes.
    /// </summary>
    public class InternalEndPlugin : ILDVPlugin, IPluginInternal
	{
        #region Fields
        /// <summary>
        /// Holds the dialogs in the order they are shown. CanCancel treats the last two entries as
        /// steps that can't be cancelled.
        /// </summary>
        ArrayList _dialogs;
        IStateController _stateController;
        /// <summary>
        /// Position of the current dialog in _dialogs. It is -1 until GetFirstDialog or
        /// GetLastDialog sets it, and GetNextDialog only increments it while a later dialog exists.
        /// </summary>
        int _intCurrentDialogIndex;
		/// <summary>
		/// Null until SetPluginManager runs. CancelRender, PostProcess and
		/// PluginManager_PluginMessage dereference it.
		/// </summary>
		IWizardPluginManager _pluginManager;
		GARRORIOPluginInfo _pluginInfo;
		/// <summary>
		/// Both result objects are created once in the constructor and returned on every call.
		/// _postProcessResult.Exceptions therefore still holds exceptions from earlier PostProcess
		/// runs.
		/// </summary>
		GARRORIOPluginRenderResult _renderResult;
		GARRORIOPluginPostProcessResult _postProcessResult;
		/// <summary>
		/// Set only through the SQLServer property, mainly by PrepareDatawarehouse. It stays null
		/// until then, and LoadConfiguration checks for that before reading.
		/// </summary>
		ISQLServer _server;
        #endregion

        #region Constructors

        /// <summary>
        /// Plugin info is created and reset before the dialogs are built, because
        /// ContactInformationDialog receives this same _pluginInfo object.
        /// </summary>
        public InternalEndPlugin(GARRORIOState state)
		{
			_pluginManager = null;

            _stateController = new GARRORIO.Domain.StateController.StateController(state);
			_pluginInfo = new GARRORIOPluginInfo();

			InitPluginInfoInfo();

			// The first dialog depends on Configuration.ADLegacyMode. bool.Parse accepts only true
			// or false in any casing; any other text throws and the constructor fails.
			_dialogs = new ArrayList();

			// NOTE!!! ved at ændre på dialog rækkefølger skal du også ændre på UserSetupDialog.SendMessage hvor den forventer en bestemt
			// rækkefølge for at korrigerer streng der skal vises ved opgavebeskrivelsen nu skal der oprettes Admin bruger.
			if (bool.Parse(Configuration.ADLegacyMode))
			{
				_dialogs.Add(new UserSetupDialog(_stateController));
			} 
			else
			{
				_dialogs.Add(new UserSetupDialog_new(_stateController));
			}
			_dialogs.Add(new ScheduleDatawarehouseUpdateDialog(_stateController));
			_dialogs.Add(new ContactInformationDialog(_pluginInfo, _stateController));
			_dialogs.Add(new ConfirmDialog(_stateController));
			_dialogs.Add(new InstallModulesDialog(_stateController));
			_dialogs.Add(new InstallationStatusDialog(_stateController));

			// -1 means no dialog is chosen yet, and GetDialog rejects it until GetFirstDialog or
			// GetLastDialog runs.
			_intCurrentDialogIndex = -1;
			_renderResult = new GARRORIOPluginRenderResult();
			_postProcessResult = new GARRORIOPluginPostProcessResult();
		}

		/// <summary>
		/// Resets each of the nine contact and GUID keys to an empty string and leaves other keys
		/// alone. LoadConfiguration calls it again so values from an earlier load don't remain when
		/// the database has none.
		/// </summary>
		private void InitPluginInfoInfo()
		{
			PluginInfo["tbxInstitution"] = "";
			PluginInfo["tbxContactPerson"] = "";
			PluginInfo["cbxHostingSupplier"] = "";
			PluginInfo["tbxOperatingResponsible"] = "";
			PluginInfo["tbxContactEmail"] = "";
			PluginInfo["tbxContactMobile"] = "";
			PluginInfo["cbxPurpose"] = "";
			PluginInfo["tbxDatamartGUID"] = "";
			PluginInfo["tbxEdvGUID"] = "";
        }

        #endregion

        /// <summary>
        /// Returns the domain part of the current Windows login, spelled as Active Directory spells
        /// the NetBIOS name when the directory can be read. Example: login CORP\ann with a
        /// directory entry NETBIOSName=Corp gives "Corp", since the match ignores case; with no
        /// directory the result stays "CORP".
        /// </summary>
        private string FindNetBIOSNameForCurrentUser()
        {
            string res = "";
            string name = WindowsIdentity.GetCurrent().Name.ToString();
            // Takes everything before the last backslash, so the account name itself is dropped. A
            // name without a domain (a local account outside Windows) belongs to this machine.
            res = name.Contains("\\") ? name.Substring(0, name.LastIndexOf("\\")).Replace("\\", "/") : Environment.UserDomainName;

            try
            {
                // Reads the configuration partition's name from RootDSE, then lists under it every
                // object that carries a NETBIOSName.
                using (DirectoryEntry rootDSE = new DirectoryEntry("LDAP://rootDSE"))
                {
                    string configNC = rootDSE.Properties["configurationNamingContext"].Value.ToString();

                    using (DirectoryEntry searchRoot = new DirectoryEntry("LDAP://" + configNC))
                    using (DirectorySearcher searcher = new DirectorySearcher(searchRoot))
                    {
                        searcher.Filter = "(NETBIOSName=*)";
                        searcher.PropertiesToLoad.Add("dnsroot");
                        searcher.PropertiesToLoad.Add("ncname");
                        searcher.PropertiesToLoad.Add("NETBIOSName");

                        foreach (SearchResult result in searcher.FindAll())
                        {
                            string dnsRoot =
                            result.Properties["dnsroot"][0].ToString()
                            ;
                            string ncName =
                                result.Properties["ncname"][0].ToString();
                            string netbiosName =
                                result.Properties["NETBIOSName"][0].ToString();
                            // Only the casing changes: res takes the directory's spelling of the
                            // same name.
                            if (res.ToLower() == netbiosName.ToLower())
                            {
                                res = netbiosName;
                            }
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // Any failure in the lookup, such as an unreachable directory, is logged. res then
                // keeps the login's casing or the last match.
                Console.WriteLine("Fejl i forsøg på at tilgå configurationNamingContext i Ad'et" + e.Message);
                Console.WriteLine("Hvilket betyder at casingen på domainet afhænger af login. Hvilket kan give fejl.");
                ExceptionLogging.Log(e);
            }
            return res;
        }

        /// <summary>
        /// Escapes the characters that have meaning in an LDAP search filter as a backslash plus
        /// two hex digits. Backslash is replaced first so the backslashes added by later
        /// replacements aren't escaped again. Example: a(b)* becomes a\28b\29\2a.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
        }

        /// <summary>
        /// Looks up the current user's directory entry by account name and returns its display
        /// values, each defaulting to an empty string. The domain from
        /// FindNetBIOSNameForCurrentUser is the LDAP bind target.
        /// </summary>
        private void GetCurrentUserInfoFromActiveDirectory(out string userInit, out string userFullName, out string userMail, out string phoneNumber, out string userCompany, out string userDepartment)
        {
            string name = WindowsIdentity.GetCurrent().Name.ToString();

            string domain = FindNetBIOSNameForCurrentUser();

            // Takes the text after the last backslash. With no backslash LastIndexOf gives -1, so
            // the substring starts at 0 and the whole login is used.
            userInit = name.Substring(name.LastIndexOf("\\") + 1);

            phoneNumber = string.Empty;

            userFullName = string.Empty;

            userMail = string.Empty;

            userCompany = string.Empty;

            userDepartment = string.Empty;

            using (DirectoryEntry entry = new DirectoryEntry("LDAP://" + domain))
            using (DirectorySearcher searcher = new DirectorySearcher(entry))
            {
                // Escaping the account name keeps its characters from changing the meaning of the
                // filter.
                searcher.Filter = "(&(ObjectCategory=Person)(objectClass=user)(SAMAccountName=" + EscapeLdapFilterValue(userInit) + "))";
                searcher.PropertiesToLoad.Add("cn");
                searcher.PropertiesToLoad.Add("userPrincipalName");
                searcher.PropertiesToLoad.Add("mail");
                searcher.PropertiesToLoad.Add("company");
                searcher.PropertiesToLoad.Add("department");
                searcher.PropertiesToLoad.Add("homephone");
                searcher.PropertiesToLoad.Add("mobile");
                searcher.PropertiesToLoad.Add("telephoneNumber");

                // Search and read failures are swallowed, so the caller gets whatever was assigned
                // before the failure, at least the empty defaults.
                try
                {
                    // If several entries match, each value comes from the last result that has it.
                    foreach (SearchResult result in searcher.FindAll())
                    {
                        if (result.Properties.Contains("cn"))
                        {
                            userFullName = result.Properties["cn"][0].ToString();
                        }
                        // mail is preferred; userPrincipalName fills in when the entry has no mail
                        // attribute.
                        if (result.Properties.Contains("mail"))
                        {
                            userMail = result.Properties["mail"][0].ToString();
                        }
                        else if (result.Properties.Contains("userPrincipalName"))
                        {
                            userMail = result.Properties["userPrincipalName"][0].ToString();
                        }

                        if (result.Properties.Contains("company"))
                        {
                            userCompany = result.Properties["company"][0].ToString();
                        }

                        if (result.Properties.Contains("department"))
                        {
                            userDepartment = result.Properties["department"][0].ToString();
                        }

                        // Phone preference is mobile, then telephoneNumber, then homephone; only
                        // the first one present is used.
                        if (result.Properties.Contains("mobile"))
                        {
                            phoneNumber = result.Properties["mobile"][0].ToString();
                        }
                        else if (result.Properties.Contains("telephoneNumber"))
                        {
                            phoneNumber = result.Properties["telephoneNumber"][0].ToString();
                        }
                        else if (result.Properties.Contains("homephone"))
                        {
                            phoneNumber = result.Properties["homephone"][0].ToString();
                        }
                    }// end foreach 
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns the dialog at the current index and throws InvariantException when the index is
        /// outside 0..Count-1, for example -1 before GetFirstDialog. The as-cast yields null for an
        /// entry that isn't an ILDVDialog.
        /// </summary>
        private ILDVDialog GetDialog()
        {
            if (_intCurrentDialogIndex < 0 || _intCurrentDialogIndex > (_dialogs.Count - 1))
            {
                throw new InvariantException("Index _intCurrentDialogIndex out of range.");
            }
            return _dialogs[_intCurrentDialogIndex] as ILDVDialog;
        }

        #region ILDVPlugin Members

        public GARRORIOPluginInfo PluginInfoCopyFromState
        {
            // This plugin's entry in the state, found by IdentityName.
            get { return (GARRORIOPluginInfo)_stateController.ChosenPluginInfos.GetSpecificPluginInfo(PluginInfo.IdentityName); }
        }

        /// <summary>
        /// Setting this replaces _pluginInfo, but ContactInformationDialog keeps the object it
        /// received in the constructor.
        /// </summary>
        public GARRORIOPluginInfo PluginInfo
		{
			get
			{
				return _pluginInfo;
			}
			set
			{
				_pluginInfo = value;
			}
		}

		/// <summary>
		/// Assigned by PrepareDatawarehouse. PostProcess and LoadConfiguration use it for their
		/// flag and SQL calls.
		/// </summary>
		public virtual ISQLServer SQLServer
		{
			get
			{
				return _server;
			}
			set
			{
				_server = value;
			}
		}

		public void StartRender()
		{
		}

		/// <summary>
		/// Validate returns true, so every call reports success on the same _renderResult object.
		/// </summary>
		public GARRORIOPluginRenderResult EndRender()
		{
			_renderResult.RunSucceeded = Validate();

			return _renderResult;
		}

		/// <summary>
		/// Marks the render as failed and asks the plugin manager to roll back the update
		/// transaction for the server and data warehouse held in the state. It needs
		/// SetPluginManager to have run, since _pluginManager starts null.
		/// </summary>
		public GARRORIOPluginRenderResult CancelRender()
		{
			_renderResult.RunSucceeded = false;
			_pluginManager.CheckUpdateTransaction(_stateController.SQLServerInfo, _stateController.DataWarehouseInfo, TransactionAction.ROLLBACK);

			return _renderResult;
		}

		/// <summary>
		/// Writes the wizard's results in this order: end configuration, data warehouse scripts,
		/// EDV and DM flags, update folders and bundled packages, the internal plugin row for a new
		/// datamart, the DM info row, the LDAPServer flag, the EDV info row, and optionally an
		/// immediate job run. Failures in the scripts, flags, package block, plugin row or
		/// LDAPServer flag land in the outer catch, which stores the exception and sets
		/// RunSucceeded to false. Failures in the two info rows and the job start are only logged.
		/// </summary>
		public GARRORIOPluginPostProcessResult PostProcess()
		{

			_pluginManager.SendMessage(1, _pluginInfo.DisplayName + "::Postprocess " + DateTime.Now.ToString());

			IDataWarehouseConfigLogic dataWarehouseConfigLogic = ServiceLocator.DataWarehouseInternalPluginConfigLogic();

			_pluginManager.SendMessage(1, "Gemmer job til opdatering af datavarehus");
			// This call sits outside the try, so an exception here reaches the caller instead of
			// being stored in _postProcessResult.
			dataWarehouseConfigLogic.SaveEndConfiguration(_pluginInfo, _stateController);

			try
			{
                // Runs both script sets, including POSTUPDATE for existing databases, and sets
                // SQLServer to the server that every later step uses.
                PrepareDatawarehouse(true, true, true);

				// Prepare DB flags
                IDatabaseServerLogic databaseServerLogic = ServiceLocator.DatabaseServerLogicInternal();

				this.SQLServer.SetFlagEDV("GARRORIOOvervaagningsURL", Configuration.GARRORIOOvervaagningsURL, false, true);
				this.SQLServer.SetFlagDM("GARRORIOOvervaagningsURL", Configuration.GARRORIOOvervaagningsURL, false, true);
				this.SQLServer.SetFlagEDV("GARRORIOAutoOpdateringsURL", Configuration.GARRORIOAutoOpdateringsURL, false, true);
				this.SQLServer.SetFlagEDV("ThumbPrint", Configuration.ThumbPrint, false, true);
				string updateFolder = Configuration.GARRORIOAutoOpdateringsMappe;
				this.SQLServer.SetFlagEDV("GARRORIOAutoOpdateringsMappe", updateFolder, false, true);
				// The two auto-update switches pass an empty string and a bit that is true only
				// when the setting trims to exactly "1": " 1 " gives true, "true" gives false.
				this.SQLServer.SetFlagEDV("GARRORIOAutoOpdateringUdfoer", "", Configuration.GARRORIOAutoOpdateringUdfoer.Trim() == "1", false);
				this.SQLServer.SetFlagEDV("GARRORIOAutoOpdateringDebug", "", Configuration.GARRORIOAutoOpdateringDebug.Trim() == "1", false);

				string userAccount = string.Empty;
				bool? dummyFlag;
				// The account name stored in the EDV flag ServiceBrugerNavn is the account given
				// full control of the update folder below.
				this.SQLServer.GetFlagEDV("ServiceBrugerNavn", out userAccount, out dummyFlag);
				this.CreateDirectoryWithUserSecurity(updateFolder, userAccount);
				// The System subfolder receives the bundled system files copied below.
				string systemUpdateFolder = Path.Combine(updateFolder, "System");
				if (!Directory.Exists(systemUpdateFolder))
				{
					Directory.CreateDirectory(systemUpdateFolder);
				}

				// Bundled packages live in a Pakker folder next to the running executable; when
				// that folder is absent, this block does nothing.
				string updatePackageFolder = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Pakker");
				try
				{
					DirectoryInfo packageDirInfo = new DirectoryInfo(updatePackageFolder);
					if (packageDirInfo.Exists)
					{
						string systemPackageFolder = Path.Combine(updatePackageFolder, "System");
						if (Directory.Exists(systemPackageFolder))
						{
							// The refresh is all-or-nothing: one missing or older target file
							// makes every system file be copied. Example: with three files where
							// only one target is older than its source, all three are overwritten.
							bool doReplace = false;
							DirectoryInfo systemPackageDirInfo = new DirectoryInfo(systemPackageFolder);
							foreach (FileInfo systemPackageFileInfo in systemPackageDirInfo.GetFiles())
							{
								FileInfo systemUpdateFileInfo = new FileInfo(Path.Combine(systemUpdateFolder, systemPackageFileInfo.Name));
								doReplace = doReplace || !systemUpdateFileInfo.Exists || systemUpdateFileInfo.LastWriteTimeUtc < systemPackageFileInfo.LastWriteTimeUtc;
							}
							if (doReplace)
							{
								foreach (FileInfo systemPackageFileInfo in systemPackageDirInfo.GetFiles())
								{
									string destinationFileName = Path.Combine(systemUpdateFolder, systemPackageFileInfo.Name);
									systemPackageFileInfo.CopyTo(destinationFileName, true);
									// Gives the copy the source's creation time. The comparison
									// above uses last write times.
									File.SetCreationTimeUtc(destinationFileName, systemPackageFileInfo.CreationTimeUtc);
								}
							}
						}

						//Pluginpakker der skal ligge i udgangspunktet
						foreach (FileInfo packageFileInfo in packageDirInfo.GetFiles("*.xml"))
						{
							///Hent xml data og find navnet på den uudpakkede zip fil
							string zipFileName = packageFileInfo.FullName;
							// Pairs each XML descriptor with the zip of the same base name, e.g.
							// abc.xml with abc.zip. A descriptor without its zip is skipped.
							zipFileName = zipFileName.Substring(0, zipFileName.LastIndexOf('.'));
							zipFileName = zipFileName + ".zip";

							FileInfo zipFileInfo = new FileInfo(zipFileName);
							if (zipFileInfo.Exists)
							{
								// Only the first ProgramPakkeVersionList element is read, since
								// the loop breaks after it. A missing or empty child leaves its
								// field at the default: empty string, false, DateTime.MinValue or
								// 0. Text the bool, date or int casts can't convert throws, and
								// the catch below turns that into a FatalSystemException.
								XDocument xmlDoc = XDocument.Load(packageFileInfo.FullName);
								string pluginNavn = string.Empty,
									programPakkeNavn = string.Empty,
									programPakkeType = string.Empty,
									programPakkeVersion = string.Empty,
									versionsType = string.Empty,
									garrorioVersion = string.Empty,
									programPakkeMappe = string.Empty,
									zipNavn = string.Empty,
									udpakMappe = string.Empty;
								
								bool senesteProduktionsVersion = false;
								DateTime frigivetDato = DateTime.MinValue;
								int udpakPrioritet = 0;
								foreach (XElement frigivelseElement in xmlDoc.Descendants("ProgramPakkeVersionList"))
								{
									pluginNavn = frigivelseElement.Elements("PluginNavn").Any() ? 
										(frigivelseElement.Element("PluginNavn").IsEmpty ? string.Empty : frigivelseElement.Element("PluginNavn").Value) : 
										string.Empty;
									programPakkeNavn = frigivelseElement.Elements("ProgramPakkeNavn").Any() ? 
										(frigivelseElement.Element("ProgramPakkeNavn").IsEmpty ? string.Empty : frigivelseElement.Element("ProgramPakkeNavn").Value) : 
										string.Empty;
									programPakkeType = frigivelseElement.Elements("ProgramPakkeType").Any() ? 
										(frigivelseElement.Element("ProgramPakkeType").IsEmpty ? string.Empty : frigivelseElement.Element("ProgramPakkeType").Value) : 
										string.Empty;
									programPakkeVersion = frigivelseElement.Elements("ProgramPakkeVersion").Any() ? 
										(frigivelseElement.Element("ProgramPakkeVersion").IsEmpty ? string.Empty : frigivelseElement.Element("ProgramPakkeVersion").Value) : 
										string.Empty;
									versionsType = frigivelseElement.Elements("VersionsType").Any() ? 
										(frigivelseElement.Element("VersionsType").IsEmpty ? string.Empty : frigivelseElement.Element("VersionsType").Value) :
										string.Empty;
									garrorioVersion = frigivelseElement.Elements("OverordnetGARRORIOVersion").Any() ? 
										(frigivelseElement.Element("OverordnetGARRORIOVersion").IsEmpty ? string.Empty : frigivelseElement.Element("OverordnetGARRORIOVersion").Value) :
										string.Empty;
									senesteProduktionsVersion = frigivelseElement.Elements("SenesteProduktionsVersion").Any() ? 
										(frigivelseElement.Element("SenesteProduktionsVersion").IsEmpty ? false : (bool)frigivelseElement.Element("SenesteProduktionsVersion")) :
										false;
									frigivetDato = frigivelseElement.Elements("FrigivetDato").Any() ? 
										(frigivelseElement.Element("FrigivetDato").IsEmpty ? DateTime.MinValue : (DateTime)frigivelseElement.Element("FrigivetDato")) :
										DateTime.MinValue;
									programPakkeMappe = frigivelseElement.Elements("ProgramPakkeMappe").Any() ? 
										(frigivelseElement.Element("ProgramPakkeMappe").IsEmpty ? string.Empty : frigivelseElement.Element("ProgramPakkeMappe").Value) :
										string.Empty;
									zipNavn = frigivelseElement.Elements("ProgramPakkeVersionFilNavn").Any() ?
										(frigivelseElement.Element("ProgramPakkeVersionFilNavn").IsEmpty ? string.Empty : frigivelseElement.Element("ProgramPakkeVersionFilNavn").Value) :
										string.Empty;
									udpakMappe = frigivelseElement.Elements("UdpakMappe").Any() ?
										(frigivelseElement.Element("UdpakMappe").IsEmpty ? string.Empty : frigivelseElement.Element("UdpakMappe").Value) :
										string.Empty;
									udpakPrioritet = frigivelseElement.Elements("UdpakPrioritet").Any() ?
										(frigivelseElement.Element("UdpakPrioritet").IsEmpty ? 0 : (int)frigivelseElement.Element("UdpakPrioritet")) :
										0;
									break;
								}

								//Er der fyldt data i xml filen, så indsæt det
								if (!string.IsNullOrEmpty(pluginNavn) && !string.IsNullOrEmpty(programPakkeNavn) && !string.IsNullOrEmpty(programPakkeType)
									&& !string.IsNullOrEmpty(programPakkeVersion) && !string.IsNullOrEmpty(programPakkeMappe))
								{
									//Kopier zip-pakken til den rigtige mappe
									string updateTargetFolder = Path.Combine(updateFolder, programPakkeMappe);
									// Five fields are required; versionsType, garrorioVersion,
									// zipNavn and udpakMappe may be empty. The target folder is
									// ProgramPakkeMappe under the update folder.
									if (!Directory.Exists(updateTargetFolder))
									{
										Directory.CreateDirectory(updateTargetFolder);
									}
									string zipTargetFile = Path.Combine(updateTargetFolder, zipNavn);
									// An existing zip at the target is never overwritten, but the
									// row below is inserted whether or not the copy happened.
									if (!File.Exists(zipTargetFile))
									{
										zipFileInfo.CopyTo(zipTargetFile, true);
									}

									//Lav et stk. sql til at indsætte pakken
									string sqlText = Const.SQL_EDV_GEM_PROGRAM_PAKKER;
									sqlText = Functions.AddSQLParameter(sqlText, "#PluginNavn#", pluginNavn);
									sqlText = Functions.AddSQLParameter(sqlText, "#ProgramPakkeNavn#", programPakkeNavn);
									sqlText = Functions.AddSQLParameter(sqlText, "#ProgramPakkeType#", programPakkeType);
									sqlText = Functions.AddSQLParameter(sqlText, "#ProgramPakkeVersion#", programPakkeVersion);
									sqlText = Functions.AddSQLParameter(sqlText, "#VersionsType#", versionsType);
									sqlText = Functions.AddSQLParameter(sqlText, "#OverordnetGARRORIOVersion#", garrorioVersion);
									sqlText = Functions.AddSQLParameterBoolean(sqlText, "#SenesteProduktionsVersion#", senesteProduktionsVersion);
									sqlText = Functions.AddSQLParameterDatetime(sqlText, "#FrigivetDato#", frigivetDato);
									sqlText = Functions.AddSQLParameter(sqlText, "#ProgramPakkeVersionFilNavn#", zipNavn);
									sqlText = Functions.AddSQLParameter(sqlText, "#ProgramPakkeMappe#", programPakkeMappe);
									sqlText = Functions.AddSQLParameter(sqlText, "#UdpakMappe#", udpakMappe);
									sqlText = Functions.AddSQLParameter(sqlText, "#UdpakPrioritet#", udpakPrioritet.ToString());
									// A new row starts as not fetched, not unpacked and not
									// executed. It is marked new as of now, with DateTime.MinValue
									// as its execution date.
									sqlText = Functions.AddSQLParameter(sqlText, "#StatusHentet#", "0");
									sqlText = Functions.AddSQLParameter(sqlText, "#StatusUdpakket#", "0");
									sqlText = Functions.AddSQLParameter(sqlText, "#ErNyPakke#", "1"); ;
									sqlText = Functions.AddSQLParameterDatetime(sqlText, "#DatoNyPakke#", DateTime.Now);
									sqlText = Functions.AddSQLParameter(sqlText, "#StatusUdfoert#", "0");
									sqlText = Functions.AddSQLParameterDatetime(sqlText, "#DatoUdfoert#", DateTime.MinValue);
									sqlText = Functions.AddSQLParameter(sqlText, "#StatusBeskrivelse#", "Wizard oprettet");

									// Runs directly on the EDV database, outside any named
									// transaction.
									SQLServer.DatabaseEDV.ExecuteImmediate(sqlText);
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Any file, XML or insert failure in the package block is reported at level 3
					// and rethrown as FatalSystemException, which the outer catch stores as the
					// PostProcess failure.
					this.PluginManager_PluginMessage(3, ex.Message);
					throw new FatalSystemException("Fejl ved oprettelse af systemkritiske foldere.", ex);
				}

				// Only a new datamart gets the internal plugin row. It stores the wizard's own
				// login with its password encrypted, and a Status other than "0" counts as failure.
				if (this._stateController.DataWarehouseInfo.CreateNewDatamart)
				{
					//Først sættes den interne plugin op
					string sqlText = Const.SQL_CREATE_LDVINTERNT_PLUGIN;
					sqlText = Functions.AddSQLParameter(sqlText, "#WizardLogin#", this.SQLServer.LoginName);
					sqlText = Functions.AddSQLParameter(sqlText, "#WizardPassword#", "Encrypted:" + GARRORIOCrypt.EncryptString(this.SQLServer.LoginPassword, "STORED_ACCOUNT_KEY_PLACEHOLDER"));
					sqlText = Functions.AddSQLParameter(sqlText, "#ErWizardWindowsLogin#", this.SQLServer.IntegratedSecurity ? "1" : "0");
					if ((this.SQLServer.DatabaseDM.ExecuteWithResults(sqlText)[0] as System.Collections.Hashtable)["Status"].ToString() != "0")
					{
						throw new SQLException("Kunne ikke gemme GARRORIOInternt Plugin opsætning");
					}
				}

                // The DM info write runs in its own named transaction. A failure is logged,
                // reported and rolled back, and PostProcess carries on and can still report
                // success.
                String Transaction = "InternalEndPlugin";
                try
                {
                    //Kør dm delen uden for bundet transaction
                    SQLServer.BeginTransaction(Transaction);
                    this.PluginManager_PluginMessage(2, Transaction);
			
					//Indsæt infoen om datavarehuset

					string sqlText = Const.SQL_DM_GEM_DATAVAREHUSINFO;
					sqlText = Functions.AddSQLParameter(sqlText, "#Institution#", this._pluginInfo.GetValueForSQL("tbxInstitution"));
					sqlText = Functions.AddSQLParameter(sqlText, "#Kontaktperson#", this._pluginInfo.GetValueForSQL("tbxContactPerson"));
					sqlText = Functions.AddSQLParameter(sqlText, "#DriftAnsvarlig#", this._pluginInfo.GetValueForSQL("tbxOperatingResponsible"));
					sqlText = Functions.AddSQLParameter(sqlText, "#KontaktEmail#", this._pluginInfo.GetValueForSQL("tbxContactEmail"));
					sqlText = Functions.AddSQLParameter(sqlText, "#KontaktMobil#", this._pluginInfo.GetValueForSQL("tbxContactMobile"));
					sqlText = Functions.AddSQLParameter(sqlText, "#Hostingsleverandoer#", this._pluginInfo.GetValueForSQL("cbxHostingSupplier"));
					sqlText = Functions.AddSQLParameter(sqlText, "#Formaal#", this._pluginInfo.GetValueForSQL("cbxPurpose"));
					sqlText = Functions.AddSQLParameter(sqlText, "#DatamartGUID#", this._pluginInfo.GetValueForSQL("tbxDatamartGUID"));
					sqlText = Functions.AddSQLParameter(sqlText, "#EdvGUID#", this._pluginInfo.GetValueForSQL("tbxEdvGUID"));
					sqlText = Functions.AddSQLParameter(sqlText, "#DatavarehusType#", "Datamart");
					sqlText = Functions.AddSQLParameter(sqlText, "#Servernavn#", this._stateController.DataWarehouseInfo.ServerInfo.ServerName);
					sqlText = Functions.AddSQLParameter(sqlText, "#DatamartDatabaseNavn#", this._stateController.DataWarehouseInfo.DataWarehouseDMName);
					sqlText = Functions.AddSQLParameter(sqlText, "#EdvDatabaseNavn#", this._stateController.DataWarehouseInfo.DataWarehouseEDVName);
					// The full SQL text, contact values included, is sent as a level-3 message
					// before it runs.
					PluginManager_PluginMessage(3, sqlText);
					SQLServer.DatabaseDM.ExecuteImmediate(sqlText);
					
					SQLServer.CommitTransaction(Transaction);
				}
				catch (Exception ex)
				{
					GARRORIO.Common.ExceptionLogging.Log(ex);
					PluginManager_PluginMessage(3, ex.Message);
					SQLServer.RollbackTransaction(Transaction);
					
				}

				string AD_server = "WinNT://localhost";
				try
				{
					DirectoryEntry entry = new DirectoryEntry("LDAP://RootDSE");
					AD_server = "LDAP://" + entry.Properties["defaultNamingContext"][0].ToString();
				}
				catch (Exception)
				{
				}

				System.Console.WriteLine("Gemmer: " + AD_server + " som System Flag:LDAPServer");
				//Indsæt AD_server , for at opdager service konti
				string sqlText1 = Const.SQL_UPDATE_FLAG;
				sqlText1 = Functions.AddSQLParameter(sqlText1, "#Flag#", "LDAPServer");
				sqlText1 = Functions.AddSQLParameter(sqlText1, "#Vaerdi#", AD_server);
				// Written to the DM database with no transaction and no local catch, so a failure
				// here ends PostProcess through the outer catch.
				SQLServer.DatabaseDM.ExecuteImmediate(sqlText1);
				
				//Kør edv delen uden for bundet transaction
				Transaction = "InternalEndPlugin";
				// Same pattern and transaction name as the DM write, now for the EDV with
				// DatavarehusType set to EDV. Failures are logged and rolled back without stopping
				// PostProcess.
				try
				{
					SQLServer.BeginTransaction(Transaction);
					this.PluginManager_PluginMessage(2, Transaction);
					//Indsæt infoen om datavarehuset på EDVen
					string sqlText = Const.SQL_EDV_GEM_DATAVAREHUSINFO;
					sqlText = Functions.AddSQLParameter(sqlText, "#Institution#", this._pluginInfo.GetValueForSQL("tbxInstitution"));
					sqlText = Functions.AddSQLParameter(sqlText, "#Kontaktperson#", this._pluginInfo.GetValueForSQL("tbxContactPerson"));
					sqlText = Functions.AddSQLParameter(sqlText, "#DriftAnsvarlig#", this._pluginInfo.GetValueForSQL("tbxOperatingResponsible"));
					sqlText = Functions.AddSQLParameter(sqlText, "#KontaktEmail#", this._pluginInfo.GetValueForSQL("tbxContactEmail"));
					sqlText = Functions.AddSQLParameter(sqlText, "#KontaktMobil#", this._pluginInfo.GetValueForSQL("tbxContactMobile"));
					sqlText = Functions.AddSQLParameter(sqlText, "#Hostingsleverandoer#", this._pluginInfo.GetValueForSQL("cbxHostingSupplier"));
					sqlText = Functions.AddSQLParameter(sqlText, "#Formaal#", this._pluginInfo.GetValueForSQL("cbxPurpose"));
					sqlText = Functions.AddSQLParameter(sqlText, "#DatamartGUID#", this._pluginInfo.GetValueForSQL("tbxDatamartGUID"));
					sqlText = Functions.AddSQLParameter(sqlText, "#EdvGUID#", this._pluginInfo.GetValueForSQL("tbxEdvGUID"));
					sqlText = Functions.AddSQLParameter(sqlText, "#DatavarehusType#", "EDV");
					sqlText = Functions.AddSQLParameter(sqlText, "#Servernavn#", this._stateController.DataWarehouseInfo.ServerInfo.ServerName);
					sqlText = Functions.AddSQLParameter(sqlText, "#DatamartDatabaseNavn#", this._stateController.DataWarehouseInfo.DataWarehouseDMName);
					sqlText = Functions.AddSQLParameter(sqlText, "#EdvDatabaseNavn#", this._stateController.DataWarehouseInfo.DataWarehouseEDVName);
					PluginManager_PluginMessage(3, sqlText);
					SQLServer.DatabaseEDV.ExecuteImmediate(sqlText);

					SQLServer.CommitTransaction(Transaction);
				}
				catch (Exception ex)
				{
					GARRORIO.Common.ExceptionLogging.Log(ex);
					PluginManager_PluginMessage(3, ex.Message);
					SQLServer.RollbackTransaction(Transaction);
				}

				//Start jobbet med det samme
				if (this._stateController.JobEDVScheduleInfo.RunNow)
				{
					try
					{
                        // A separate connection from the one SQLServer holds, used for
                        // master-database queries about the SQL Server Agent service.
                        ISQLServer isqlServer = ServiceLocator.DatabaseServerLogicInternal().GetSQLServer(_stateController.SQLServerInfo, true);

                        string serverName = this._stateController.SQLServerInfo.ServerName;
                        string instanceName = "";
                        // A server name of the form host/instance gives the instance suffix "$"
                        // plus the part after the slash, e.g. SRV/PROD gives $PROD. Without a
                        // slash the suffix is empty.
                        if (serverName.IndexOf("/") > -1)
                        {
                            string[] serverNames = serverName.Split('/');
                            instanceName = "$" + serverNames[1];
                        }

                        // Agent state is compared with the exact text "Running.". If it differs,
                        // one start request is sent and the state is read again.
                        Hashtable result = isqlServer.DatabaseMaster.ExecuteWithResults(GARRORIO.Common.Const.SQL_HENT_SERVICE_STATE_SQLSERVERAGENT.Replace("#instanceName#", instanceName));
                        //starter servicen hvis det er nødvendigt
                        if (((Hashtable)result[0])["state"].ToString() != "Running.")
                        {
                            //forsøger at starte sql service agent hvis den ikke lige er oppe.
                            isqlServer.DatabaseMaster.ExecuteWithResults(GARRORIO.Common.Const.SQL_HENT_XP_SERVICECONTROL_START.Replace("#instanceName#", instanceName));
                            result = isqlServer.DatabaseMaster.ExecuteWithResults(GARRORIO.Common.Const.SQL_HENT_SERVICE_STATE_SQLSERVERAGENT.Replace("#instanceName#", instanceName));
                        }
                        //sover lidt mens servicen kommer op.
                        int i = 0;
                        // Polls up to 11 more times, waiting 1 s, then 2 s, and so on up to 11 s,
                        // for a longest total wait of 66 seconds.
                        while (((Hashtable)result[0])["state"].ToString() != "Running." && i < 11)
                        {
                            i++;
                            System.Threading.Thread.Sleep(i * 1000);
                            result = isqlServer.DatabaseMaster.ExecuteWithResults(GARRORIO.Common.Const.SQL_HENT_SERVICE_STATE_SQLSERVERAGENT.Replace("#instanceName#", instanceName));
                        }

                        // The job runs only when the agent reports running. Otherwise the last
                        // state read is reported at level 1 and logged.
                        if (((Hashtable)result[0])["state"].ToString() == "Running.")
                        {
                            databaseServerLogic.RunJobNow(_stateController);
                        }
                        else
                        {
                            this._pluginManager.SendMessage(1, "Forsøg på afvikling af ETL job fejlede, da SQLAgent ikke kunne startes. SQLAgenten havde state:" + ((Hashtable)result[0])["state"].ToString());
                            GARRORIO.Common.ExceptionLogging.Log("Forsøg på afvikling af ETL job fejlede, da SQLAgent ikke kunne startes. SQLAgenten havde state:" + ((Hashtable)result[0])["state"].ToString());
                        }

                    }
					catch (Exception ex)
					{
						// Any error while checking the agent or running the job is reported and
						// logged without failing PostProcess.
						this._pluginManager.SendMessage(1, "Forsøg på afvikling af ETL job fejlede, kører SQLserver agenten?");
						this._pluginManager.SendMessage(2, "Logger fejl:" + ex.Message);
						GARRORIO.Common.ExceptionLogging.Log(ex.Message);
					}

				
				}

				_pluginManager.SendMessage(1, _pluginInfo.DisplayName + "::Postprocess færdig " + DateTime.Now.ToString());
				// Reached only when every step that can end PostProcess has passed.
				_postProcessResult.RunSucceeded = true;
			}

			catch (Exception ex)
			{
				// The exception is added to the result instead of being thrown; entries from
				// earlier calls stay in the list.
				_postProcessResult.Exceptions.Add(ex);
				_postProcessResult.RunSucceeded = false;
			}

			return _postProcessResult;
		}

		/// <summary>
		/// Makes sure the folder exists and, on Windows, gives Account full control with
		/// inheritance to subfolders and files. SetAccessRule replaces any allow rules that account
		/// already has on the folder rather than adding a second one.
		/// </summary>
		private void CreateDirectoryWithUserSecurity(string FileName, string Account)
		{
			// Create a new DirectoryInfo object.
			DirectoryInfo dInfo = new DirectoryInfo(FileName);
			if (!dInfo.Exists)
			{
				// Create the directory.
				dInfo.Create();
			}
			// Access rules are Windows': under Mono on another system they are not supported
			// (PlatformNotSupportedException), and the folder keeps the system's own rights.
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				return;
			}
			// Get a DirectorySecurity object that represents the 
			// current security settings.
			DirectorySecurity dSecurity = dInfo.GetAccessControl();
			// Add the FileSystemAccessRule to the security settings. 
			FileSystemAccessRule rule = new FileSystemAccessRule(Account,
				FileSystemRights.FullControl, InheritanceFlags.ContainerInherit |
				InheritanceFlags.ObjectInherit, PropagationFlags.None,
				AccessControlType.Allow);

			// Add the access control entry to the directory security descriptor.
			dSecurity.SetAccessRule(rule);
			// Set the new access settings.
			dInfo.SetAccessControl(dSecurity);
		}
		/// <summary>
		/// Returns true every time, so EndRender never reports a failed render.
		/// </summary>
		public bool Validate()
		{
			return true;
		}

		/// <summary>
		/// Accepts every server major version.
		/// </summary>
		public bool CheckServerMajorVersion(int serverMajorVersion)
		{
			return true;
		}

		/// <summary>
		/// Sets navigation to the first dialog; GetNextDialog and GetPreviousDialog move from here.
		/// </summary>
		public ILDVDialog GetFirstDialog()
		{
			_intCurrentDialogIndex = 0;
			return GetDialog();
		}

		/// <summary>
		/// Returns null at the last dialog and leaves the index unchanged.
		/// </summary>
		public ILDVDialog GetNextDialog()
		{
			if (MoreNextDialogs())
			{
				_intCurrentDialogIndex++;
				return GetDialog();
			}
			else
				return null;
		}

		/// <summary>
		/// Returns null at the first dialog (index 0) and leaves the index unchanged.
		/// </summary>
		public ILDVDialog GetPreviousDialog()
		{
			if (MorePreviousDialogs())
			{
				_intCurrentDialogIndex--;
				return GetDialog();
			}
			else
				return null;
		}

		/// <summary>
		/// Jumps to the last dialog, index Count-1, which is 5 with the six dialogs the constructor
		/// adds.
		/// </summary>
		public ILDVDialog GetLastDialog()
		{
			_intCurrentDialogIndex = _dialogs.Count - 1;
			return GetDialog();
		}

		public bool ContainsHelp
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Cancel is allowed only before the last two dialogs. With six dialogs, indices up to 3
		/// can cancel, while 4 and 5 (module install and installation status) cannot.
		/// </summary>
		public bool CanCancel
		{
			get
			{
				return (_intCurrentDialogIndex < _dialogs.Count - 2);
			}
		}

		public void Help()
		{
		}

		/// <summary>
		/// False once the index is at or past the last position.
		/// </summary>
		public bool MoreNextDialogs()
		{
			if (_intCurrentDialogIndex >= (_dialogs.Count - 1))
				return false;
			return true;
		}

		public bool MorePreviousDialogs()
		{
			if (_intCurrentDialogIndex == 0)
				return false;
			return true;
		}

		/// <summary>
		/// Stores the manager and passes it on to each dialog that implements IDialogInternal;
		/// other dialogs don't receive it.
		/// </summary>
		public void SetPluginManager(IWizardPluginManager pluginManager)
		{
			_pluginManager = pluginManager;

			// Send PluginManager videre til de underliggende dialoger
            foreach (ILDVDialog dialog in _dialogs)
			{
                if (dialog is IDialogInternal)
				{
                    (dialog as IDialogInternal).SetPluginManager(pluginManager);
				}
			}

		}

		/// <summary>
		/// Prepares existing databases, then fills _pluginInfo and both job schedules from them and
		/// from Active Directory. Scripts run only for databases not being created, in UPDATE mode
		/// without POSTUPDATE. If both databases are new, nothing runs here and SQLServer keeps its
		/// earlier value, possibly null, which skips both read blocks.
		/// </summary>
		public void LoadConfiguration(IWizardPluginManager pluginManager, IStateController stateController)
		{
			// Prepare databases before loading.
			// The first time for opening up the EDV for reading
			bool executeEDVScript = !stateController.DataWarehouseInfo.CreateNewEDV;
			// These two flags come from the stateController argument; the rest of the method reads
			// _stateController.
			bool executeDMScript = !stateController.DataWarehouseInfo.CreateNewDatamart;
			if (executeEDVScript | executeDMScript)
			{
				PrepareDatawarehouse(executeEDVScript, executeDMScript, false);
			}
			// Clears the nine keys so that only values read below remain.
			InitPluginInfoInfo();

            // Datamart delen
			if (this.SQLServer != null && this.SQLServer.DatabaseDM != null)
			{
				string sqlText = Const.SQL_DM_HENT_DATAVAREHUSINFO;
				Hashtable result;
                // `The Try Catch is to correct an error that occurres for some users when using the plugin on a test environment together with an old Webservice.
				try
				{
					result = SQLServer.DatabaseDM.ExecuteWithResults(sqlText);
				}
				catch (Exception)
				{
					result = new Hashtable();
				}
				// An empty result, including the empty table from a failed query, resets all nine
				// keys. Otherwise eight come from the first row, and tbxEdvGUID waits for the EDV
				// read.
				if (result.Count > 0)
				{
					Hashtable htResult = result[0] as Hashtable;
					_pluginInfo["tbxInstitution"] = Functions.GetHashTableValueAsString(htResult, "Institution");
					_pluginInfo["tbxContactPerson"] = Functions.GetHashTableValueAsString(htResult, "Kontaktperson");
					_pluginInfo["tbxOperatingResponsible"] = Functions.GetHashTableValueAsString(htResult, "DriftAnsvarlig");
					_pluginInfo["tbxContactEmail"] = Functions.GetHashTableValueAsString(htResult, "KontaktEmail");
					_pluginInfo["tbxContactMobile"] = Functions.GetHashTableValueAsString(htResult, "KontaktMobil");
					_pluginInfo["cbxHostingSupplier"] = Functions.GetHashTableValueAsString(htResult, "Hostingsleverandoer");
					_pluginInfo["cbxPurpose"] = Functions.GetHashTableValueAsString(htResult, "Formaal");
					_pluginInfo["tbxDatamartGUID"] = Functions.GetHashTableValueAsString(htResult, "DatamartGUID");
				}
				else
				{
					InitPluginInfoInfo();
				}

				// NextRunTime is set to DateTime.MaxValue first, so a schedule with no job id or
				// no matching row ends with MaxValue. A found row supplies Next_Run and Enabled,
				// where 1 means enabled.
				IJobScheduleInfo jobScheduleInfoDM = _stateController.JobDMScheduleInfo;
				if (jobScheduleInfoDM != null)
				{
					jobScheduleInfoDM.NextRunTime = DateTime.MaxValue;
				}
				if (jobScheduleInfoDM != null && jobScheduleInfoDM.JobId != null)
				{
					sqlText = Const.SQL_HENT_JOB_SCHEDULE_INFO;
					sqlText = Functions.AddSQLParameter(sqlText, "#jobid#", jobScheduleInfoDM.JobId);
					DataTable resultJobsDM = SQLServer.DatabaseDM.ExecuteWithResultsAsDataSet(sqlText).Tables[0];
					if (resultJobsDM.Rows.Count > 0)
					{
						DataRow data = resultJobsDM.Rows[0];
						jobScheduleInfoDM.NextRunTime = (DateTime)data["Next_Run"];
						jobScheduleInfoDM.Enabled = ((int)data["Enabled"] == 1);
					}
				}
				// The possibly updated schedule object is written back to the state controller,
				// null included.
				_stateController.JobDMScheduleInfo = jobScheduleInfoDM;
			}

			if (this.SQLServer != null && this.SQLServer.DatabaseEDV != null)
			{
				string sqlText = Const.SQL_EDV_HENT_DATAVAREHUSINFO;
				Hashtable result;
				// `The Try Catch is to correct an error that occurres for some users when using the plugin on a test environment together with an old Webservice.
				try
				{
					result = SQLServer.DatabaseEDV.ExecuteWithResults(sqlText);
				}
				catch (Exception)
				{
					result = new Hashtable();
				}
				if (result.Count > 0)
				{
					Hashtable htResult = result[0] as Hashtable;
					_pluginInfo["tbxEdvGUID"] = Functions.GetHashTableValueAsString(htResult, "EdvGUID");
				}
			}

			// Check for empty GUIDS
			_pluginInfo.AddInfoData("tbxDatamartGUID", Guid.NewGuid().ToString());
			// New GUIDs are offered for both keys on each load; whether they replace the values
			// read above depends on AddInfoData.
			_pluginInfo.AddInfoData("tbxEdvGUID", Guid.NewGuid().ToString());

			string userInit, phoneNumber, userFullName, userMail, userCompany, userDepartment;
			// Active Directory is queried on every load. Its name, mail, phone and department go
			// through AddInfoData after the database values were set.
			this.GetCurrentUserInfoFromActiveDirectory(out userInit, out userFullName, out userMail, out phoneNumber, out userCompany, out userDepartment);
			//Sæt værdierne på GUI'en
			_pluginInfo.AddInfoData("tbxContactPerson", userFullName);
			_pluginInfo.AddInfoData("tbxContactEmail", userMail);
			_pluginInfo.AddInfoData("tbxContactMobile", phoneNumber);
			_pluginInfo.AddInfoData("tbxInstitution", userDepartment);

			// A case-sensitive match of "Test" in the auto-update folder path switches to test
			// defaults. The institution becomes the first word of the full name, e.g. "Ann Berg"
			// gives "Ann", or an empty string when no name was found.
			if (Configuration.GARRORIOAutoOpdateringsMappe.Contains("Test"))
			{
					_pluginInfo.AddInfoData("tbxInstitution", userFullName.Split(' ')[0]);
					_pluginInfo.AddInfoData("cbxHostingSupplier", "Ej hostet");
					_pluginInfo.AddInfoData("cbxPurpose", Configuration.ContactInfoDebugPurpose);
				    _pluginInfo.AddInfoData("tbxContactMobile", Configuration.ContactInfoDebugContactMobile);
			}

            {
                // The EDV schedule follows the DM pattern but reads only Next_Run, not Enabled.
                IJobScheduleInfo jobScheduleInfoEDV = _stateController.JobEDVScheduleInfo;
                if (jobScheduleInfoEDV != null)
                {
                    jobScheduleInfoEDV.NextRunTime = DateTime.MaxValue;
                }
                if (jobScheduleInfoEDV != null && jobScheduleInfoEDV.JobId != null)
                {
                    string sqlText = Const.SQL_HENT_JOB_SCHEDULE_INFO;
                    sqlText = Functions.AddSQLParameter(sqlText, "#jobid#", jobScheduleInfoEDV.JobId);
                    DataTable resultJobsEDV = SQLServer.DatabaseEDV.ExecuteWithResultsAsDataSet(sqlText).Tables[0];
                    if (resultJobsEDV.Rows.Count > 0)
                    {
                        DataRow data = resultJobsEDV.Rows[0];
                        jobScheduleInfoEDV.NextRunTime = (DateTime)data["Next_Run"];
                    }
                }
                _stateController.JobEDVScheduleInfo = jobScheduleInfoEDV;
            }
		}

		/// <summary>
		/// Forwards to the plugin manager. It is also the MessageEvent handler for
		/// ConfigXMLFileDAO, so script progress messages need SetPluginManager to have run.
		/// </summary>
		private void PluginManager_PluginMessage(int level, string message)
		{
			_pluginManager.SendMessage(level, message);
		}

		#endregion

		/// <summary>
		/// Connects to the warehouse databases, runs the plugin's EDV and DM config XML scripts,
		/// commits, and disconnects, setting SQLServer to that server along the way. For each flag
		/// that is true, the database name comes from the DataWarehouse name; otherwise it comes
		/// from the Selected name.
		/// </summary>
		private void PrepareDatawarehouse(bool executeEDVScript, bool executeDMScript, bool doPostUpdate)
		{
			ISQLServer server = ServiceLocator.DatabaseServerHelper().GetSQLServer(_stateController.DataWarehouseInfo.ServerInfo,
				executeEDVScript ? _stateController.DataWarehouseInfo.DataWarehouseEDVName : _stateController.DataWarehouseInfo.SelectedEDVName,
				executeDMScript ? _stateController.DataWarehouseInfo.DataWarehouseDMName : _stateController.DataWarehouseInfo.SelectedDatamartName);
			SQLServer = server;

			// New databases are tagged with their warehouse type before the scripts run.
			if (_stateController.DataWarehouseInfo.CreateNewDatamart && server.DatabaseDM != null)
			{
				server.DatabaseDM.DataWareHouseType = DataWareHouseType.Datamart;
			}
			if (_stateController.DataWarehouseInfo.CreateNewEDV && server.DatabaseEDV != null)
			{
				server.DatabaseEDV.DataWareHouseType = DataWareHouseType.EDV;
			}

			// At least one requested script needs its database, or the server is disconnected and
			// InvariantException is thrown. Example: executeEDVScript true with DatabaseEDV null
			// and executeDMScript false leads to the throw.
			if ((server.DatabaseEDV != null & executeEDVScript) || (server.DatabaseDM != null & executeDMScript))
			{
				try
				{
					IConfigXMLFileDAO configXMLFileDAO = new ConfigXMLFileDAO();
					configXMLFileDAO.Message += new MessageEvent(PluginManager_PluginMessage);
					// Each script set runs in CREATE mode for a database being created and in
					// UPDATE mode otherwise. POSTUPDATE follows UPDATE only when doPostUpdate is
					// true, which PostProcess passes and LoadConfiguration does not.
					if (executeEDVScript)
					{
						configXMLFileDAO.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigEDVXMLFileLocation,
							_stateController.DataWarehouseInfo.CreateNewEDV ? ExecutionMode.CREATE : ExecutionMode.UPDATE, server.DatabaseEDV);
						if (!_stateController.DataWarehouseInfo.CreateNewEDV & doPostUpdate)
						{
							configXMLFileDAO.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigEDVXMLFileLocation, ExecutionMode.POSTUPDATE, server.DatabaseEDV);
						}
					}
					if (executeDMScript)
					{
						configXMLFileDAO.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigDMXMLFileLocation,
							_stateController.DataWarehouseInfo.CreateNewDatamart ? ExecutionMode.CREATE : ExecutionMode.UPDATE, server.DatabaseDM);
						if (!_stateController.DataWarehouseInfo.CreateNewDatamart & doPostUpdate)
						{
							configXMLFileDAO.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigDMXMLFileLocation, ExecutionMode.POSTUPDATE, server.DatabaseDM);
						}
					}
					// Commits the named transaction for the script work. The EDV Upgrade flag is
					// then set to 1 only on the LoadConfiguration path, where the EDV script ran
					// without post-update.
					server.CommitTransaction("ChkPreUpdateCodeExist_Internal");
					if (executeEDVScript && !doPostUpdate)
					{
						server.DatabaseEDV.ExecuteImmediate(Const.SQL_SYSTEM_GEMFLAG.Replace("#Flag#", "Upgrade").Replace("#BitVaerdi#", "1"));
					}
				}
				catch (Exception ex)
				{
					// On any script failure the same named transaction is rolled back and the
					// exception is rethrown to the caller.
					server.RollbackTransaction("ChkPreUpdateCodeExist_Internal");
					throw ex;
				}
			}
			else
			{
				server.Disconnect();
				throw new InvariantException("Der er ingen aktiv database");
			}
			// The server is disconnected after success as well, while SQLServer still refers to
			// it.
			server.Disconnect();
		}
	}
}
