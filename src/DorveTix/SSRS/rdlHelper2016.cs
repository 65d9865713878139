using System.Xml;
using System.Collections;

namespace DorveTix.SSRS
{
    /// <summary>
    /// Helper methods for manipulating a SQL 2016 RDL document: laid out as 2010, in the 2016 namespace.
    /// </summary>
    public class rdlHelper2016 : rdlHelper2010
    {
        #region Constructors
        public rdlHelper2016(XmlDocument doc, Hashtable dynDims, Hashtable dimTypes, XmlNamespaceManager xn, string logoFilePath, string logSQL, string logQueryParams, string logRapportParams)
            : base(doc, dynDims, dimTypes, xn, logoFilePath, logSQL, logQueryParams, logRapportParams)
        {
            _namespaceURI = "http://schemas.microsoft.com/sqlserver/reporting/2016/01/reportdefinition";
        }
        #endregion
    }
}
