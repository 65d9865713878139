/*
 * Parses tool command lines of the form "/Name:Value" and exposes the connection settings and the
 * errors found. Setup drives the sequence. ParseArgs fills the Arguments list and records
 * duplicate names. The properties are then read from that list by case-insensitive lookups.
 * ValidateArgs adds errors for missing required values. AnyErrors and Errors only report what
 * ArgErrorList holds after Setup, so they are empty until Setup has run.
 */
using System;
using System.Collections.Generic;
using GARRORIO.Framework.Interface;

namespace GARRORIO.Framework.Classes
{
    /// <summary>
    /// Værktøjernes argumenter ("/Navn:Værdi"), læst og tjekket som FenroRen.AppArguments (SolteVel)
    /// gør det: /Server:, /EDVDatabase:, /ErWindowsLogin:[True|False], /Login:, /Password:, /Debug:[True|False].
    /// </summary>
    public class UtilityArgument : IUtilityArguments
    {
        #region Arguments
        //Variabler
        private bool _ErWindowsLogin;
        /// <summary>
        /// Errors are only ever appended, from both parsing and validation, and Errors joins them
        /// in the order they were found.
        /// </summary>
        private List<String> ArgErrorList = new List<String>();
        /// <summary>
        /// A list rather than a dictionary, so a repeated name is kept as a second entry; lookups
        /// return the first entry.
        /// </summary>
        private List<KeyValuePair<String, String>> Arguments = new List<KeyValuePair<String, String>>();

        //Properties
        public string ServerName { get; private set; }
        public string EDVDatabaseName { get; private set; }
        public string Login { get; private set; }
        public string Password { get; private set; }
        public bool DebugMode { get; private set; }
        public bool ErWindowsLogin
        {
            get { return this._ErWindowsLogin; }
            private set
            {
                this._ErWindowsLogin = value;
                if (this._ErWindowsLogin)
                {
                    // Windows login rydder login og password.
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

        /// <summary>
        /// True as soon as any duplicate or missing-value error was recorded.
        /// </summary>
        public bool AnyErrors { get { return this.ArgErrorList.Count > 0; } }
        public string Errors
        {
            get
            {
                // Each message gets a "; " suffix, so two errors give "A; B; " with a trailing
                // separator, and no errors give an empty string.
                string result = string.Empty;
                foreach (string ArgErrorItem in this.ArgErrorList)
                {
                    result = result + ArgErrorItem + "; ";
                }
                return result;
            }
        }

        public UtilityArgument() { }

        /// <summary>
        /// Læser argumenterne; fejlene står bagefter i Errors.
        /// </summary>
        public void Setup(string[] args)
        {
            string argumentStr = ParseArgs(args);
            this.ServerName = GetArgumentValue("Server");
            this.EDVDatabaseName = GetArgumentValue("EDVDatabase");
            // Før Login og Password, da setteren rydder dem.
            this.ErWindowsLogin = GetArgumentFlag("ErWindowsLogin");
            this.Login = GetArgumentValue("Login");
            this.Password = GetArgumentValue("Password");
            this.DebugMode = GetArgumentFlag("Debug");
            // Every occurrence of the password text in the echoed command line is masked. For
            // example, "/Login:sa /Password:pw" becomes "/Login:sa /Password:****".
            this.SuppliedArgs = string.IsNullOrEmpty(this.Password) ? argumentStr : argumentStr.Replace(this.Password, "****");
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
            // Login and Password are only required for SQL logins; with a Windows login, missing
            // values for them are not reported.
            if (!this.ErWindowsLogin)
            {
                if (string.IsNullOrEmpty(this.Login) || string.IsNullOrEmpty(this.Password))
                {
                    this.ArgErrorList.Add("Hvis ikke \"Integrated\" Windows login, skal parametrene \"Login\" og \"Password\" være tildelt værdier.");
                }
            }
        }
        #endregion

        #region Argument parser (som FenroRen.PrgArguments)
        /// <summary>
        /// Deler kommandolinjen ved '/' og hvert argument ved det første ':' (værdien må selv
        /// indeholde ':'); returnerer argumenterne som de blev givet.
        /// </summary>
        private string ParseArgs(string[] args)
        {
            // Joining with spaces and splitting on '/' means a '/' inside a value starts a new
            // argument. For example, "/Server:a/b" yields Server with value "a" and a name "b"
            // with an empty value.
            string[] argParts = string.Join(" ", args).Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string[] argStrArray = new string[argParts.Length];
            for (int i = 0; i < argParts.Length; i++)
            {
                int colon = argParts[i].IndexOf(':');
                string argName = (colon < 0 ? argParts[i] : argParts[i].Substring(0, colon)).Trim();
                // For example, "/Server: host:1433" yields the name "Server" and the value
                // "host:1433". An argument without ':' gets an empty value.
                string value = colon < 0 ? string.Empty : argParts[i].Substring(colon + 1).Trim();
                if (DoArgumentNameExists(argName))
                {
                    this.ArgErrorList.Add("Parameter \"/" + argName + ":\" er angivet mere end én gang.");
                }
                Arguments.Add(new KeyValuePair<String, String>(argName, value));
                // The echoed text is rebuilt from the trimmed parts, so the original spacing
                // between arguments is not preserved.
                argStrArray[i] = "/" + argParts[i].Trim();
            }
            return string.Join(" ", argStrArray);
        }

        private bool DoArgumentNameExists(string argName)
        {
            // Both sides are lower-cased, so "/server:" and "/Server:" count as the same name.
            return Arguments.Exists(x => x.Key.ToLower() == argName.ToLower());
        }

        private string GetArgumentValue(string argName)
        {
            // Navnet sammenlignes uden hensyn til store og små bogstaver; det første match vinder.
            return DoArgumentNameExists(argName) ? Arguments.Find(x => x.Key.ToLower() == argName.ToLower()).Value : string.Empty;
        }

        private bool GetArgumentFlag(string argName)
        {
            // Et flag uden værdi, eller med en ukendt værdi, er sandt; "0" og "false" er falsk.
            if (!DoArgumentNameExists(argName))
            {
                return false;
            }
            string value = GetArgumentValue(argName).ToLower();
            // For example, "/Debug:False" gives false, "/Debug:yes" gives true, and "/Debug" alone
            // has an empty value and so also gives true.
            return !(value.Equals("0") || value.Equals("false"));
        }
        #endregion
    }
}
