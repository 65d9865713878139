using System;
using GARRORIO.Common;
using System.Windows.Forms;

namespace GARRORIO.Framework.Interface
{
    /// <summary>
    /// Indeholder information om en specifik SQL server.
    /// </summary>
    [Serializable]
    public class SQLServerInfo : ISQLServerInfo
    {
        private String _strServerName;
        private Boolean _blnIntegratedSecurity;
        private String _strLoginName;
        private String _strLoginPassword;
        #region Constructors
        public SQLServerInfo()
        {
            _strServerName = "";
            _blnIntegratedSecurity = false;
            _strLoginName = "";
            _strLoginPassword = "";
        }

        public SQLServerInfo(String serverName)
        {
            _strServerName = serverName;
            // Giving only a server name means Windows integrated login, so no user name or
            // password is stored.
            _blnIntegratedSecurity = true;
            _strLoginName = "";
            _strLoginPassword = "";
        }

        public SQLServerInfo(String serverName, String loginName, String loginPassword)
        {
            _strServerName = serverName;
            _blnIntegratedSecurity = false;
            _strLoginName = loginName;
            _strLoginPassword = loginPassword;
        }
        #endregion Constructors


        #region Public Properties

        /// <summary>
        /// Navnet på SQL serveren.
        /// </summary>
        public String ServerName
        {
            get { return _strServerName; }
            set { _strServerName = value; }
        }

        /// <summary>
        /// Accessor til at læse om SQL serveren har Integrated Security.
        /// </summary>
        public Boolean IntegratedSecurity
        {
            get { return _blnIntegratedSecurity; }
            set { _blnIntegratedSecurity = value; }
        }

        /// <summary>
        /// SQL bruger navn.
        /// </summary>
        public String LoginName
        {
            get { return (_strLoginName); }
            set { _strLoginName = value; }
        }

        /// <summary>
        /// SQL bruger password.
        /// </summary>
        public String LoginPassword
        {
            get { return _strLoginPassword; }
            set { _strLoginPassword = value; }
        }
        #endregion

        public override String ToString()
        {
            return ServerName;
        }

        /// <summary>
        /// The hash comes from object identity while Equals compares values, so two equal instances
        /// can land in different hash buckets.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            ISQLServerInfo item = obj as ISQLServerInfo;
            if (item == null)
                return false;
            // Server and login names compare case-insensitively but the password compares exactly.
            // An obj that does not implement ISQLServerInfo is never equal; the string properties
            // must be non-null, because they are not checked for null.
            return ServerName.ToUpper() == item.ServerName.ToUpper() && IntegratedSecurity == item.IntegratedSecurity && LoginName.ToUpper() == item.LoginName.ToUpper() && LoginPassword == item.LoginPassword;
        }

    }
}
