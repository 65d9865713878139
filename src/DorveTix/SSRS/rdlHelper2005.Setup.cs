/*
 * Supplies the 2005 report definition details for rdlHelper: XPath strings in which tables are
 * Table elements, the PageBreakAtStart form of page break, and the 2005 namespace URIs set in the
 * constructors.
 */
using System.Xml;
using System.Collections;

namespace DorveTix.SSRS
{
    /// <summary>
    /// Helper methods for manipulating a SQL 2005 RDL document.
    /// </summary>
    public partial class rdlHelper2005 : rdlHelper {
        #region Control SQL version
        /// <summary>
        /// Every query uses the nm prefix, which has to be bound in the XmlNamespaceManager given
        /// to the constructor. The header and dynamic-cell checks look for text or Name values
        /// starting with DynDim.
        /// </summary>
        protected override void SetXpathValues()
        {
            TablxName = "nm:Table";
            XpathTablxs = "/nm:Report/nm:Body/nm:ReportItems/nm:Table/.";
            XpathCheck_TableLike = ".//TablixCorner";
            // Checks only header rows, for a textbox value beginning with DynDim.
            XpathCheck_Header = @"./nm:Header/nm:TableRows/nm:TableRow/nm:TableCells/nm:TableCell/nm:ReportItems/nm:Textbox/nm:Value[starts-with(text(),'DynDim')]";
            XpathTablx_Row = @".//nm:TableRows/nm:TableRow";
            XpathRow_Cell = @"./nm:TableCells/nm:TableCell";
            XpathCell_Colspan = @"./nm:ColSpan";
            XpathCheck_DynDimCell = ".//nm:Textbox[starts-with(@Name,'DynDim') or contains(./nm:Value/text(),'DynDim')]";
            XpathAny_Textbox = @".//nm:Textbox";
            XpathColumns_Column = @"./nm:TableColumn";
            XpathTablx_Columns = @".//nm:TableColumns";
            XpathTextbox_Value = @"./nm:Value";
            XpathReport_Page = "/nm:Report";
            XpathReport_Body = "/nm:Report/nm:Body";
            XpathReport_Width = "/nm:Report/nm:Width";   
            XpathDynamicTablx = @"//nm:Table[starts-with(@Name,'Dyn')]";
            XpathDynamicTablxGroup = @".//nm:Grouping";
            XpathParamTable = @"//nm:Table[@Name='ReportParamTable']";
            XpathParamTable_Rows = XpathParamTable + @"//nm:TableRows";
            // Parameter rows are those with any descendant whose text starts with "{DynParam}:".
            XpathParamTable_Row = "./nm:TableRow[.//*[starts-with(text(),'{DynParam}:')]]";
        }


        protected override void CheckForPageBreak(XmlNode node)
        {
            // Ensures a PageBreakAtStart child set to true, creating it in the report namespace
            // when it is missing, so repeated calls leave one element.
            XmlNode tmpNode;
            if (node.SelectSingleNode("./nm:PageBreakAtStart", _xn) == null)
            {
                tmpNode = _doc.CreateNode(XmlNodeType.Element, "PageBreakAtStart", _namespaceURI);
                tmpNode.InnerText = "true";
                node.AppendChild(tmpNode);
            }
            else
            {
                node.SelectSingleNode("./nm:PageBreakAtStart", _xn).InnerText = "true";
            }
        }
        #endregion
        #region Constructors
        public rdlHelper2005(XmlDocument doc, Hashtable dynDims, Hashtable dimTypes, XmlNamespaceManager xn, string logoFilePath)
            : base(doc, dynDims, dimTypes, xn,logoFilePath)
        {
            // The base constructor runs first; the 2005 report definition and designer namespace
            // URIs are assigned afterwards.
            _namespaceURI = "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition";
            _rdnamespaceURI = "http://schemas.microsoft.com/SQLServer/reporting/reportdesigner";
        }
        public rdlHelper2005(XmlDocument doc, Hashtable dynDims, Hashtable dimTypes, XmlNamespaceManager xn, string logoFilePath, string logSQL, string logQueryParams, string logRapportParams)
            : base(doc, dynDims, dimTypes, xn, logoFilePath,logSQL,logQueryParams,logRapportParams)
        {
            // Same assignments as the shorter constructor; the three log values go to the base.
            _namespaceURI = "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition";
            _rdnamespaceURI = "http://schemas.microsoft.com/SQLServer/reporting/reportdesigner";
        }
        #endregion
    }
}
