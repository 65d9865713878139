using System;
using System.Collections;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Principal;
using System.Collections.Generic;
using GARRORIO.Common;
using GARRORIO.Domain.InfoClasses;
using GARRORIO.Framework.Interface;
using Microsoft.SqlServer.Management.Smo;
using GARRORIO.Interfaces.DataAccess;
using GARRORIO.ServiceFacade;

namespace GARRORIO.DataAccess.Common
{
	/// <summary>
	/// Summary description for UserDAO.
	/// </summary>
	public class UserDAO : IUserDAO
	{
		/// <summary>
		/// Maps the cn of each group whose LDAP path contains CN=Builtin to that path. It stays
		/// null until the first group lookup and is never rebuilt afterwards, even if that first
		/// search filled it only partly.
		/// </summary>
		private Hashtable _buildInAccountList;

		#region Constructors
		public UserDAO()
		{
		}
		#endregion
	

		/// <summary>
		/// Keeps SQL-authentication logins that are not members of sysadmin, so Windows logins and
		/// administrators are left out. The login name fills both name fields of the returned info.
		/// </summary>
		public System.Collections.IList GetSQLUsers(GARRORIO.Framework.Interface.IDataWarehouseInfo datawarehouseInfo)
		{
			System.Collections.ArrayList result = new System.Collections.ArrayList();

			GARRORIO.Framework.Interface.ISQLServer sqlServer;

			sqlServer = GARRORIO.ServiceFacade.ServiceLocator.DatabaseServerHelper().GetSQLServer(datawarehouseInfo.ServerInfo, true);

			foreach (Login login in (sqlServer.NativeSQLServerObject as Server).Logins)
			{
				if (login.LoginType == LoginType.SqlLogin && login.IsMember("sysadmin") == false)
					result.Add(new GARRORIO.Domain.InfoClasses.DataWarehouseUserInfo(login.Name, login.Name, DatawareHouseUserType.SqlUser, sqlServer.SQLServerInfo));
			}
			
			return result;
		}

		/// <summary>
		/// Returns only the groups from GetAllWinNTGroups, each typed Group. Its name comes from
		/// the "Name" property, or from the entry name with "CN=" removed when that property is
		/// empty.
		/// </summary>
		public System.Collections.IList GetWindowsUsersAndGroups()
		{
			// Local variables
			ArrayList result = new ArrayList();

			ArrayList localSamNames = new ArrayList();
			ArrayList remoteSamNames = new ArrayList();

			IList allWinNTGroups; 

			// Extract the info.
			allWinNTGroups = GetAllWinNTGroups();

			foreach (DirectoryEntry dEntry in allWinNTGroups)
			{
				IDataWarehouseUserInfo newInfo = new DataWarehouseUserInfo(DatawareHouseUserType.Group);
				PropertyValueCollection fullName = dEntry.Properties["Name"];
				if (fullName.Value != null)
				{
					newInfo.FullName = fullName.Value.ToString();
				}
				else
				{
					newInfo.FullName = dEntry.Name.Replace("CN=","");
				}
				newInfo.LoginName = dEntry.Path;
				newInfo.LoginName = newInfo.LoginName.Replace("WinNT:","").Replace("LDAP://","");
				newInfo.LoginName = newInfo.LoginName.Replace("//","").Replace("/","\\");

				result.Add(newInfo);
			}

			return result;
		}

		public System.Collections.IList GetWindowsGroups()
		{
			// Local variables
			ArrayList result = new ArrayList();

			IList allWinNTGroups; 

			// Extract the info.
			allWinNTGroups = GetAllWinNTGroups();

			foreach (DirectoryEntry dEntry in allWinNTGroups)
			{
				DataWarehouseUserInfo newInfo = new DataWarehouseUserInfo(DatawareHouseUserType.Group);
				newInfo.FullName = dEntry.Name;
				newInfo.LoginName = dEntry.Path;
				newInfo.LoginName = newInfo.LoginName.Replace("WinNT:","").Replace("LDAP://","");
				newInfo.LoginName = newInfo.LoginName.Replace("//","").Replace("/","\\");

				// fjern domain.
				int indexPlus = newInfo.LoginName.IndexOf('\\') ;
				// Drops leading segments while more than one backslash remains, so "DOM\PC\Admins"
				// becomes "PC\Admins". A name that starts with a backslash gives indexPlus 0,
				// which ends the loop at once.
				while(indexPlus>0 && indexPlus<newInfo.LoginName.LastIndexOf('\\'))
				{
					newInfo.LoginName = newInfo.LoginName.Remove(0, indexPlus+1);
					indexPlus = newInfo.LoginName.IndexOf('\\') ;
				}

				result.Add(newInfo);
			}

			return result;
		}

		public System.Collections.IList GetWindowsUsers()
		{
            // Local variables
            ArrayList result = new ArrayList();

            IList allWinNTUsers;

            // Extract the info.
            allWinNTUsers = GetAllWinNTUsers();

            foreach (DirectoryEntry dEntry in allWinNTUsers)
            {
                IDataWarehouseUserInfo newInfo = new DataWarehouseUserInfo(DatawareHouseUserType.Windows);
                // Users read "FullName" rather than the "Name" property that groups use, with the
                // same fallback to the entry name.
                PropertyValueCollection fullName = dEntry.Properties["FullName"];

                if (fullName.Value != null)
                {
                    newInfo.FullName = fullName.Value.ToString();
                }
                else
                {
                    newInfo.FullName = dEntry.Name.Replace("CN=", "");
                }
                newInfo.LoginName = dEntry.Path;
                newInfo.LoginName = newInfo.LoginName.Replace("WinNT:", "").Replace("LDAP://", "");
                newInfo.LoginName = newInfo.LoginName.Replace("//", "").Replace("/", "\\");

                // With more than two parts, only the first segment is removed: "DOM\PC\jdoe"
                // becomes "PC\jdoe". Four parts leave three, unlike the group loop, which keeps
                // stripping.
                string[] domainNameParts = newInfo.LoginName.Split(new char[] { '\\' });
                int allParts = domainNameParts.GetLength(0);

                // fjern domain, hvis mere end 2 dele.
                if (allParts > 2)
                {
                    // fjern domain
                    int indexPlus = newInfo.LoginName.IndexOf('\\');
                    string replacement = newInfo.LoginName.Substring(0, indexPlus + 1);
                    // Replace removes every occurrence of the prefix text, not only the leading
                    // one.
                    newInfo.LoginName = newInfo.LoginName.Replace(replacement, "");
                }

                result.Add(newInfo);
            }

            return result;
		}


		private System.Collections.IList GetAllWinNTUsers()
		{
			// Local variables
			string NETBIOSDomainName;
			IList users = new ArrayList();
			
			// Extract the info.
			NETBIOSDomainName = FindNetBIOSNameForCurrentUser();

			DirectoryEntry aBuiltinGroup = new DirectoryEntry("WinNT://" + NETBIOSDomainName);
			aBuiltinGroup.Children.SchemaFilter.Add("user");

			foreach(DirectoryEntry c in aBuiltinGroup.Children)
			{
				users.Add(c);
			}

			return users;
		}

		/// <summary>
		/// Takes the text before the last backslash of the current Windows identity as the domain.
		/// It then searches the configuration naming context for entries that carry a NETBIOSName
		/// and adopts the directory's casing when a name matches case-insensitively. If the LDAP
		/// lookup fails, the error is logged and the casing from the login name is returned.
		/// </summary>
		public string FindNetBIOSNameForCurrentUser()
		{
			// Local variables
			string netBIOSDomainName="";
			string whole_domain = WindowsIdentity.GetCurrent().Name.ToString();

			// A name without a domain (a local account outside Windows) belongs to this machine.
			netBIOSDomainName = whole_domain.Contains("\\") ? whole_domain.Substring(0, whole_domain.LastIndexOf("\\")) : Environment.UserDomainName;

		    // This changes anything only if the domain part itself held a backslash.
		    netBIOSDomainName= netBIOSDomainName.Replace("\\","/");

			try
			{
                // Get AD tree
                DirectoryEntry rootDSE = new DirectoryEntry("LDAP://rootDSE");
                string configurationNamingContext = rootDSE.Properties["configurationNamingContext"].Value.ToString();

                DirectoryEntry deRootDSE = new DirectoryEntry("LDAP://" + configurationNamingContext);
				DirectorySearcher dsSearcher = new DirectorySearcher(deRootDSE);

                // define search criterion to find netbios names
                dsSearcher.Filter = "(NETBIOSName=*)";
                dsSearcher.PropertiesToLoad.Add("dnsroot");
                dsSearcher.PropertiesToLoad.Add("ncname");
                dsSearcher.PropertiesToLoad.Add("NETBIOSName");

				// Iterate trough search results
				foreach (SearchResult sr in dsSearcher.FindAll())
				{
					// Indexing [0] throws when a result lacks one of these properties. Control
					// then jumps to the catch and keeps any casing matched so far.
					string tempDomainName = sr.Properties["dnsroot"][0].ToString();
					string tempncname = sr.Properties["ncname"][0].ToString();
					string tempNetBIOSDomainName = sr.Properties["NETBIOSName"][0].ToString();

					if (netBIOSDomainName.ToLower() == tempNetBIOSDomainName.ToLower())
					{
						netBIOSDomainName = tempNetBIOSDomainName;
					}
				}
			}
			catch(Exception e)
			{
				System.Console.WriteLine("Fejl i forsøg på at tilgå configurationNamingContext i Ad'et"+e.Message);
				System.Console.WriteLine("Hvilket betyder at casingen på domainet afhænger af login. Hvilket kan give fejl.");
                ExceptionLogging.Log(e);
			}
            // this function is here to return the netbiosdomain name, to be used in the ldap://;
            // no changes should therefore be in harcoding, casing or no others, because this method is/must
            // be used together with WinNT:// (windows attached method). the netbiosdomain name must match
            // the computers netbiosdomain name. if the casing is wrong, the next function that call this 
            // function will either give an error, or fail silently or to the alternate domain.
            return netBIOSDomainName;
        }

        // Collects all the local and domain groups
        private IList GetAllWinNTGroups()
		{
			// Local variables
			IList localGroups = new ArrayList();
			string NETBIOSDomainName;

			// Extract the info.
			NETBIOSDomainName = FindNetBIOSNameForCurrentUser();

			// The search runs once per instance. A COMException is logged and leaves the table
			// non-null, so later calls use whatever entries were added before the failure.
			if (_buildInAccountList == null)
			{
				// Build in static list.
                DirectorySearcher objSearchADAM = new DirectorySearcher(new DirectoryEntry("LDAP://" + NETBIOSDomainName));

				objSearchADAM.Filter = "(objectClass=group)";
				objSearchADAM.PropertiesToLoad.Add("cn");
				objSearchADAM.PropertiesToLoad.Add("objectClass");
				objSearchADAM.PropertiesToLoad.Add("sAMAccountName");

				_buildInAccountList = new Hashtable();
				try
				{
					foreach ( SearchResult resEnt in objSearchADAM.FindAll())
					{
						// to avoid duplicated keys.
						if (resEnt.Path.IndexOf ("CN=Builtin") > -1)
						{
							_buildInAccountList.Add(resEnt.Properties["cn"][0], resEnt.Path);
						}
					}
				} 
				catch (System.Runtime.InteropServices.COMException ex)
				{
					ExceptionLogging.Log(ex);
				}
			}

			// Tjekker winNT for navne der ikke allerede er blevet defineret.
			DirectoryEntry localDirectory = new DirectoryEntry("WinNT://" + NETBIOSDomainName);
			localDirectory.Children.SchemaFilter.Add("group");
			
			foreach(DirectoryEntry group in localDirectory.Children)
			{
				// Hashtable uses its default comparer, so group names must match the cached cn
				// values exactly, including case.
				if (_buildInAccountList.ContainsKey(group.Name) == false)
				{
                    localGroups.Add(group);
				}
			}
						
			return localGroups;
		}

		private System.Collections.IList GetAllWinNTUserAndGroups()
		{
			// Local variables
			string NETBIOSDomainName;
			IList result = new ArrayList();

			// Extract the info.
			NETBIOSDomainName = FindNetBIOSNameForCurrentUser();

			DirectoryEntry aBuiltinGroup = new DirectoryEntry("WinNT://" + NETBIOSDomainName);
			aBuiltinGroup.Children.SchemaFilter.Add("group");
			aBuiltinGroup.Children.SchemaFilter.Add("user");

            // If GetAllWinNTGroups has already filled the cache, this search and its filter are
            // skipped entirely.
            if (_buildInAccountList == null)
            {
                // Build in static list.
                DirectorySearcher objSearchADAM = new DirectorySearcher(new DirectoryEntry("LDAP://" + NETBIOSDomainName));

                objSearchADAM.Filter = "(objectClass=group)(!userAccountControl:1.2.840.113556.1.4.803:=2)";
                objSearchADAM.PropertiesToLoad.Add("cn");
                objSearchADAM.PropertiesToLoad.Add("objectClass");
                objSearchADAM.PropertiesToLoad.Add("sAMAccountName");

                _buildInAccountList = new Hashtable();

                foreach (SearchResult resEnt in objSearchADAM.FindAll())
                {
                    if (resEnt.Path.IndexOf("CN=Builtin") > -1 )
                    {
                        // Unlike in GetAllWinNTGroups, no catch surrounds this loop, so a
                        // directory error here reaches the caller.
                        _buildInAccountList.Add(resEnt.Properties["cn"][0], resEnt.Path);
                    }
                }
            }

			foreach(DirectoryEntry c in aBuiltinGroup.Children)
			{
				// Only a SchemaClassName of exactly "Group" counts as a group. Every other class,
				// including "User", is added without checking.
				if (c.SchemaClassName=="Group")
                {
                    if (_buildInAccountList.ContainsKey(c.Name) == false)
                    {
                        result.Add(c);
                    }
				}
				else
				{
					result.Add(c);
				}
			}

			return result;
		}


		/*******************************************************
		 * Help method.
		 *******************************************************/
		public bool UserExists(ArrayList list, string login)
		{
			// Local variables
			bool alreadyConnected = false;

			// Scans the whole list with no early exit and compares LoginName by exact,
			// case-sensitive equality. An item that is not an IDataWarehouseUserInfo throws
			// InvalidCastException, and an empty list returns false.
			foreach (object item in list)
			{
				IDataWarehouseUserInfo info = (IDataWarehouseUserInfo)item;
				if (info.LoginName == login) alreadyConnected = true;
			}

			return alreadyConnected;
		}


	}
}
