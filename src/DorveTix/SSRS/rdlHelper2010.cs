using System.Xml;
using System.Collections;

namespace DorveTix.SSRS
{
    /// <summary>
    /// Helper methods for manipulating a SQL 2008 R2 (2010 schema) RDL document. It is laid out as
    /// 2008 (Tablix), but the body, page and width sit in Report/ReportSections/ReportSection.
    /// </summary>
    public class rdlHelper2010 : rdlHelper2008
    {
        #region Control SQL version
        protected const string ReportSection = "/nm:Report/nm:ReportSections/nm:ReportSection";

        /// <summary>
        /// The 2008 paths, with the paths that start at the report's body, page or width moved into
        /// the report section.
        /// </summary>
        protected override void SetXpathValues()
        {
            base.SetXpathValues();
            XpathTablxs = XpathTablxs.Replace("/nm:Report/nm:Body", ReportSection + "/nm:Body");
            XpathReport_Page = ReportSection + "/nm:Page";
            XpathReport_Body = ReportSection + "/nm:Body";
            XpathReport_Width = ReportSection + "/nm:Width";
            XpathCornerTablxs = XpathCornerTablxs.Replace("/nm:Report/nm:Body", ReportSection + "/nm:Body");
        }
        #endregion
        #region Constructors
        public rdlHelper2010(XmlDocument doc, Hashtable dynDims, Hashtable dimTypes, XmlNamespaceManager xn, string logoFilePath)
            : base(doc, dynDims, dimTypes, xn, logoFilePath)
        {
            _namespaceURI = "http://schemas.microsoft.com/sqlserver/reporting/2010/01/reportdefinition";
        }
        public rdlHelper2010(XmlDocument doc, Hashtable dynDims, Hashtable dimTypes, XmlNamespaceManager xn, string logoFilePath, string logSQL, string logQueryParams, string logRapportParams)
            : base(doc, dynDims, dimTypes, xn, logoFilePath, logSQL, logQueryParams, logRapportParams)
        {
            _namespaceURI = "http://schemas.microsoft.com/sqlserver/reporting/2010/01/reportdefinition";
        }
        #endregion
    }
}
