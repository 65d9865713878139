using System;
using System.Collections.Generic;
using Microsoft.AnalysisServices;


namespace GARRORIO.Framework.Classes
{
    /// <summary>
    /// Denne klasse er lavet til bruge som hjælp til afvikling af ETL pakker. 
    /// Herunder fx oprettelse af databaser og tildeling af brugere til administratorrollen på Analysis Server. 
    /// </summary>
    public class SSASUtil
    {
		/// <summary>
        /// Servernavnet på den Analysis Server vi arbejder imod. 
        /// </summary>
        /// <value>The analysis server.</value>
        private string OLAPServer
        {
            get { return _server; }
            set { _server = value; }
        }
		
		private string _server = "";
		
        /// <summary>
        /// The name is not validated here. Each public method checks it before connecting.
        /// </summary>
        public SSASUtil(string serverName)
        {
            OLAPServer = serverName;
        }

        /// <summary>
        /// Denne funktion gør det muligt at tilføje nye/rette eksisterende Domain/Windowsbruger til rolle på Analysis Server.
        /// </summary>
        public void AddUser(string userName)
        {
            if (OLAPServer != null && OLAPServer != "")
            {
                using (Microsoft.AnalysisServices.Server s = new Microsoft.AnalysisServices.Server())
                {
                    bool IsConnected = false;
                    try
                    {
                        s.Connect(OLAPServer);
                        // When ConnectionInfo is null, the method returns without error and
                        // without adding the user.
                        IsConnected = (s.ConnectionInfo != null);
                    }
                    catch (Exception exc)
                    {
                        IsConnected = false;
                        // The connection error is kept as the inner exception.
                        throw new Exception("ERROR: could not connect to server:" + OLAPServer, exc);
                    }

                    if (IsConnected)
                    {
                        // Disconnect is only reached on success. On an exception, the using block
                        // still disposes the server object.
                        AddUser(s, userName);
                        s.Disconnect();
                    }
                }
            }
            else
            {
                throw new Exception("Fejl: Der skal angives et servernavn.");
            }
        }

        /// <summary>
        /// Listing databases.
        /// </summary>
        /// <param name="NameList">The name list.</param>
		/// <param name="IDList">The ID list.</param>
        public void ListDatabases(List<String> NameList, List<String> IDList)
        {
            if (OLAPServer != null && OLAPServer != "")
            {
                using (Microsoft.AnalysisServices.Server s = new Microsoft.AnalysisServices.Server())
                {
                    bool IsConnected = false;
                    try
                    {
                        s.Connect(OLAPServer);
                        IsConnected = (s.ConnectionInfo != null);
                    }
                    catch (Exception exc)
                    {
                        IsConnected = false;
                        throw new System.Exception("ERROR: could not connect to server:" + OLAPServer, exc);
                    }

                    if (IsConnected)
                    {
                        ListDatabases(s, NameList, IDList);
                        s.Disconnect();
                    }
                }
            }
            else
            {
                throw new System.Exception("Fejl: Der skal angives et servernavn.");
            }
        }

        /// <summary>
        /// Lister alle databaser på serveren sorteret efter navn.
        /// </summary>
        /// <param name="svr">The SVR.</param>
        /// <param name="NameList">The name list.</param>
        private void ListDatabases(Microsoft.AnalysisServices.Server svr, List<String> NameList, List<String> IDList)
        {
            // Database names serve as keys, so the two output lists stay aligned by index:
            // NameList[i] belongs to IDList[i]. Both lists are appended to, not cleared.
            Dictionary<String, String> tempBgdict = new Dictionary<String, String>();

            foreach (Database o in svr.Databases)
            {
                tempBgdict.Add(o.Name, o.ID);
            }

            List<String> names = new List<String>(tempBgdict.Keys);
            // Sorting is by name with the default culture comparison.
            names.Sort();

            foreach (String nm in names)
            {
                NameList.Add(nm);
                IDList.Add(tempBgdict[nm]);
            }
        }

        /// <summary>
        /// Denne funktion gør det muligt at tilføje nye/rette eksisterende Domain/Windowsbruger til rolle på Analysis Server.
        /// </summary>
        /// <param name="svr">The SVR.</param>
        /// <param name="userName">Name of the user.</param>
        private void AddUser(Microsoft.AnalysisServices.Server svr, string userName)
        {
            RoleMember user1 = new RoleMember(userName);

            Role role = svr.Roles.GetByName("Administrators");
            bool IsInRole = false;
            foreach (RoleMember RMbr in role.Members)
            {
                if (RMbr.Name.ToLower() == userName.ToLower())
                {
                    IsInRole = true;
                    break;
                }
            }

            // The server is updated only when a member was added. An existing member causes no
            // round trip.
            if (!IsInRole)
            {
                //
                // Adds the user to the role.
                //
                role.Members.Add(user1);
                //
                // Ensures that the role is updated on the server.
                //
                role.Update();
            }
        }

        /// <summary>
        /// Creates the database if not exists.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        public void CreateDatabaseIfNotExists(string databaseName)
        {
            if (string.IsNullOrEmpty(OLAPServer))
            {
                throw new Exception("Fejl: Der skal angives et servernavn.");
            }

            using (Server svr = new Server())
            {
                svr.Connect(OLAPServer);

                // Lookup is by name, while a new database gets the same string as both ID and
                // Name.
                Database db = svr.Databases.FindByName(databaseName);

                if (db == null)
                {
                    db = new Database();
                    db.ID = databaseName;
                    db.Name = databaseName;

                    svr.Databases.Add(db);
                    // Adding to the collection alone does not create the database. Update sends it
                    // to the server.
                    db.Update();
                }

                svr.Disconnect();
            }
        }
    }
}
