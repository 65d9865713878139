/*
 * Turns the program's command-line words into named values and checks them. PrgArguments joins the
 * words, splits them on slashes into name:value pairs and offers case-insensitive lookups.
 * AppArguments reads the server, database, login and debug settings through those lookups and
 * masks the password in a copy of the command line. It also collects validation messages, which
 * callers read through AnyErrors and Errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenroRen
{
    #region Arguments
    /// <summary>
    /// Settings for one run, filled and validated entirely in the constructor.
    /// </summary>
    public class AppArguments
    {
        //Variabler
        private bool _ErWindowsLogin;
        /// <summary>
        /// Validation messages in the order they were found; an empty list means the arguments are
        /// usable.
        /// </summary>
        public List<String> ArgErrorList;
        //Properties 
        public string ServerName { get; private set; }
        public string EDVDatabaseName { get; private set; }
        public string DatamartDatabaseName { get; set; }
        public string Login { get; private set; }
        public string Password { get; private set; }
        public bool DebugMode { get; private set; }
        public bool ErWindowsLogin
        {
            get { return this._ErWindowsLogin; }
            // Turning Windows login on clears Login and Password. The constructor reads the flag
            // before those two, so values supplied on the command line still stand afterwards.
            set
            {
                this._ErWindowsLogin = value;
                if (this._ErWindowsLogin)
                {
                    this.Login = ""; this.Password = "";
                }
            }
        }
        public string SuppliedArgs { get; private set; }
        public string AppArgumentsUsages
        {
            get
            {
                return " \"/Server:[Sql serverNavn]\" \"/EDVDatabase:[EDV-databaseNavn]\" \"/ErWindowsLogin:[True|False]\" \"[/Login:[Sql loginNavn]]\" \"[/Password:[Sql Password]]\" \"[/Debug:[True|False]]\" ";
            }
        }

        public bool AnyErrors { get { return this.ArgErrorList.Count > 0; } }
        /// <summary>
        /// Puts "; " after each message, e.g. messages a and b give "a; b; ".
        /// </summary>
        public string Errors
        {
            get
            {
                string result = string.Empty;
                foreach (string ArgErrorItem in this.ArgErrorList)
                {
                    result = result + ArgErrorItem + "; ";
                }
                return result;
            }
        }
        /// <summary>
        /// Missing arguments come back as empty strings, not null, so later checks need no null
        /// handling. A repeated argument name makes the PrgArguments constructor throw.
        /// </summary>
        public AppArguments(string[] args)
        {
            this.ArgErrorList = new List<string>();
            FenroRen.PrgArguments argParser = new PrgArguments(args);
            this.ServerName = argParser.GetArgumentValue("Server");
            this.EDVDatabaseName = argParser.GetArgumentValue("EDVDatabase");
            this.ErWindowsLogin = argParser.GetArgumentFlag("ErWindowsLogin");
            this.Login = argParser.GetArgumentValue("Login");
            this.Password = argParser.GetArgumentValue("Password");
            this.DebugMode = argParser.GetArgumentFlag("Debug");
            // Replaces every occurrence of the password text in the rebuilt command line, e.g.
            // "/Login:sa /Password:pw" becomes "/Login:sa /Password:****".
            this.SuppliedArgs = string.IsNullOrEmpty(this.Password) ? argParser.ArgumentStr : argParser.ArgumentStr.Replace(this.Password, "****");
            this.ValidateArgs();
        }

        private void ValidateArgs()
        {
            //SQL Server
            if (string.IsNullOrEmpty(this.ServerName))
            {
                this.ArgErrorList.Add("Mangler værdi for parameter \"/Server:\".");
            }
            //EDV database
            if (string.IsNullOrEmpty(this.EDVDatabaseName))
            {
                this.ArgErrorList.Add("Mangler værdi for parameter \"/EDVDatabase:\".");
            }
            // Without Windows login, both Login and Password must be non-empty. A single message
            // covers either one missing.
            if (!this.ErWindowsLogin)
            {
                if (string.IsNullOrEmpty(this.Login) || string.IsNullOrEmpty(this.Password))
                {
                    this.ArgErrorList.Add("Hvis ikke \"Integrated\" Windows login, skal parametrene \"Login\" og \"Password\" være tildelt værdier.");
                }
            }
        }
    }
    #endregion

    #region Generel argument handler (PrgArguments)
    /// <summary>
    /// Parses arguments of the form /Name:Value, where the value may itself contain colons, such as
    /// a path.
    /// </summary>
    public class PrgArguments
    {
        public Dictionary<string, string> Arguments = new Dictionary<string, string>();
        public string ArgumentStr = string.Empty;
        public PrgArguments(string[] args)
        {
            string CommandLine = string.Join(" ", args);
            // Splitting the joined line on '/' cuts a value that contains a slash into a separate
            // argument. Empty pieces, e.g. before a leading slash, are dropped.
            string[] argParts = CommandLine.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string[] argStrArray = new string[argParts.Length];
            for (int i = 0; i < argParts.Length; i++)
            {
                string[] argValue = argParts[i].Split(new char[] { ':' });
                string argName = string.Empty;
                string value = string.Empty;
                if (argValue.Length >= 2)
                {
                    // An empty trim array makes TrimStart and TrimEnd remove white space. This
                    // strips the space the join left before the next slash, e.g. "Server:srv "
                    // ends as value srv.
                    argValue[0] = argValue[0].TrimStart(new char[] { });
                    argValue[0] = argValue[0].TrimEnd(new char[] { });
                    argValue[1] = argValue[1].TrimStart(new char[] { });
                    //obs da en stiangivelse kan indeholde et ':'
                    argValue[argValue.Length - 1] = argValue[argValue.Length - 1].TrimEnd(new char[] { });
                    argParts[i] = argValue[0];
                    argName = argValue[0];
                    value = string.Empty;
                    // Rejoins every piece after the name with ':', so "Path:C:\x" gives name Path
                    // and value C:\x. Only the first and last pieces were trimmed.
                    for (int j = 1; j < argValue.Length; j++)
                    {
                        argParts[i] = argParts[i] + ":" + argValue[j];
                        value = value + (j == 1 ? "" : ":") + argValue[j];
                    }
                }
                else if (argValue.Length == 1)
                {
                    // A piece with no colon, e.g. "Debug", becomes a name with an empty value,
                    // which GetArgumentFlag reads as true.
                    argName = argValue[0].Trim();
                    value = string.Empty;
                }
                // Dictionary.Add throws on a name repeated with the same case, so giving an
                // argument twice fails the whole parse.
                Arguments.Add(argName, value);
                argStrArray[i] = "/" + argParts[i];
            }
            // ArgumentStr is the normalised command line, e.g. "/Server:srv /EDVDatabase:db",
            // which is used for logging.
            this.ArgumentStr = string.Join(" ", argStrArray);
        }

        /// <summary>
        /// Compares names without regard to case and returns the first match seen. Gives an empty
        /// string when the name is absent.
        /// </summary>
        public string GetArgumentValue(string argName)
        {
            string result = string.Empty;
            foreach (KeyValuePair<string, string> item in this.Arguments)
            {
                if (item.Key.ToLower() == argName.ToLower())
                {
                    result = item.Value;
                    break;
                }
            }
            return result;
        }
        public bool DoArgumentNameExists(string argName)
        {
            bool result = false;
            foreach (KeyValuePair<string, string> item in this.Arguments)
            {
                if (item.Key.ToLower() == argName.ToLower())
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// An absent name gives false. A name with no value, "1" or "true" gives true, and "0" or
        /// "false" gives false. Any other value, e.g. "yes", leaves the result true.
        /// </summary>
        public bool GetArgumentFlag(string argName)
        {
            bool result = false;
            foreach (KeyValuePair<string, string> item in this.Arguments)
            {
                if (item.Key.ToLower() == argName.ToLower())
                {
                    result = true;
                    if (string.IsNullOrEmpty(item.Value))
                        break;
                    if (item.Value.Equals("1") || item.Value.ToLower().Equals("true"))
                    {
                        result = true; break;
                    }
                    else if (item.Value.Equals("0") || item.Value.ToLower().Equals("false"))
                    {
                        result = false; break;
                    }
                    else break;
                }
            }
            return result;
        }
    }
    #endregion
}
