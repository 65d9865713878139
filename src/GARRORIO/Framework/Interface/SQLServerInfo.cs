/*
 * Holds one SQL Server's name and login settings as plain mutable properties behind
 * ISQLServerInfo, with constructors that preset either Windows integrated login or a SQL login.
 * Equals compares the settings by value, but GetHashCode keeps object identity, so two equal
 * instances may still hash differently.
 */
using System;
using GARRORIO.Common;

namespace GARRORIO.Framework.Interface
{
    [Serializable]
    public class SQLServerInfo : ISQLServerInfo
    {
        #region Attributter
        private string _strServerName;
        private bool _blnIntegratedSecurity;
        private string _strLoginName;
        private string _strLoginPassword;
        /// <summary>
        /// No constructor sets this, so it starts false, and Equals ignores it: infos differing
        /// only here compare equal.
        /// </summary>
        private bool _blnTrustServerCertificate;
        #endregion

        public SQLServerInfo()
        {
            _strServerName  = "";
            _blnIntegratedSecurity = false;
            _strLoginName = "";
            _strLoginPassword = "";
        }
        public SQLServerInfo(string serverName)
        {
            _strServerName = serverName;
            // A server name alone means integrated login, so the login name and password stay
            // empty.
            _blnIntegratedSecurity = true;
            _strLoginName = "";
            _strLoginPassword = "";
        }
        public SQLServerInfo(string serverName, string loginName, string loginPassword)
        {
            _strServerName = serverName;
            // An explicit login and password switch integrated security off.
            _blnIntegratedSecurity = false;
            _strLoginName = loginName;
            _strLoginPassword = loginPassword;
        }

        #region Egenskaber
        public string ServerName
        {
            get { return _strServerName; }
            set { _strServerName = value; }
        }
        public bool IntegratedSecurity
        {
            get { return _blnIntegratedSecurity; }
            set { _blnIntegratedSecurity = value; }
        }
        public string LoginName
        {
            get { return _strLoginName; }
            set { _strLoginName = value; }
        }
        public string LoginPassword
        {
            get { return _strLoginPassword; }
            set { _strLoginPassword = value; }
        }
        public bool TrustServerCertificate
        {
            get { return _blnTrustServerCertificate; }
            set { _blnTrustServerCertificate = value; }
        }
        #endregion
        public override string ToString()
        {
            return ServerName;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            // Any object implementing ISQLServerInfo can match, not only this class.
            ISQLServerInfo otherObject = obj as ISQLServerInfo;
            if (otherObject == null)
                return false;
            // Names compare case-insensitively, so "srv1" with login "sa" equals "SRV1" with "SA",
            // while passwords must match exactly; every string property must be non-null.
            return (ServerName.ToUpper() == otherObject.ServerName.ToUpper() && IntegratedSecurity == otherObject.IntegratedSecurity && LoginName.ToUpper() == otherObject.LoginName.ToUpper() && LoginPassword == otherObject.LoginPassword);
        }

    }
}
