/*
 * Supplies the 2008 report definition details for rdlHelper. Tables are Tablix elements, so most
 * XPath strings are built from TablxName. Page breaks use a PageBreak element with a BreakLocation
 * child, cell index steps ignore column spans, and ReplaceReportMatrix does nothing. The
 * constructors set the 2008 namespace URIs after the base constructor runs.
 */
using System.Xml;
using System.Collections;
using System.Text.RegularExpressions;

namespace DorveTix.SSRS
{
    /// <summary>
    /// Helper methods for manipulating a SQL 2008 RDL document.
    /// </summary>
    public class rdlHelper2008 : rdlHelper
    {
        #region Control SQL version
        /// <summary>
        /// Duplicate cells in a row are normally handled in CloneRow.
        /// In 2005 RDL we also have to handle it in this method to adjust 
        /// the spaning of 'colspan' cells. 
        /// </summary>
        /// <param name="ColSpan"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        protected override int CalcCellIndexWidth(XmlNode ColSpan, int i)
        {
            // Ignores ColSpan and always advances one cell, e.g. i = 3 gives 4.
            return 1 + i;
        }

        protected override void SetXpathValues()
        {
            // Changing TablxName changes most queries below. E.g. XpathTablx_Row becomes
            // ".//nm:TablixRows[1]/nm:TablixRow", which reads only the first TablixRows of a
            // tablix.
            TablxName = "nm:Tablix";
            XpathTablxs = "/nm:Report/nm:Body/nm:ReportItems/" + TablxName + "/.";
            XpathCheck_TableLike = ".//" + TablxName + "Corner";
            // Looks only in the first TablixRows of the body, for a textbox value beginning with
            // DynDim.
            XpathCheck_Header = @"./" + TablxName + @"Body/" + TablxName + @"Rows[1]/" + TablxName + @"Row/" + TablxName + @"Cells/" + TablxName + @"Cell/nm:CellContents/nm:Textbox//nm:Value[starts-with(text(),'DynDim')]";
            XpathTablx_Row = @".//" + TablxName + @"Rows[1]/" + TablxName + @"Row";
            XpathRow_Cell = @".//" + TablxName + @"Cells/" + TablxName + @"Cell";
            XpathCell_Colspan = @"./nm:CellContents/nm:ColSpan";
            XpathCheck_DynDimCell = ".//nm:Textbox[starts-with(@Name,'DynDim') or contains(.//nm:Value/text(),'DynDim')]";
            XpathAny_Textbox = @".//nm:Textbox";

            XpathTablx_Columns = @".//" + TablxName + "Columns";
            XpathColumns_Column = @"./" + TablxName + "Column";
            XpathTextbox_Value = @".//nm:Value";
            XpathReport_Page = "/nm:Report/nm:Page";
            XpathReport_Body = "/nm:Report/nm:Body";
            XpathReport_Width = "/nm:Report/nm:Width";
            XpathDynamicTablx = "//" + TablxName + "[starts-with(@Name,'Dyn')]";
            XpathDynamicTablxGroup = ".//nm:Group";
            // Matches top-level tablixes that have a TablixCorner child; the 2005 helper does not
            // set this string.
            XpathCornerTablxs = "/nm:Report/nm:Body/nm:ReportItems/" + TablxName + "[" + TablxName + "Corner]";
            XpathParamTable = @"//" + TablxName + "[@Name='ReportParamTable']";
            XpathParamTable_Rows = "//" + TablxName + "[@Name='ReportParamTable']/" + TablxName + "Body/" + TablxName + "Rows";
            // Parameter rows are those with any descendant whose text starts with "{DynParam}:".
            XpathParamTable_Row = "./" + TablxName + "Row[.//*[starts-with(text(),'{DynParam}:')]]";

        }

        protected override void CheckForPageBreak(XmlNode node)
        {
            // Ensures PageBreak/BreakLocation reads Start. A missing PageBreak is created with its
            // child, and an existing PageBreak without BreakLocation gets one, so repeated calls
            // leave one of each.
            XmlNode tmpNode;
            XmlNode tmpNode2;
            if (node.SelectSingleNode("./nm:PageBreak", _xn) == null)
            {
                tmpNode = _doc.CreateNode(XmlNodeType.Element, "PageBreak", _namespaceURI);
                tmpNode2 = _doc.CreateNode(XmlNodeType.Element, "BreakLocation", _namespaceURI);
                tmpNode.AppendChild(tmpNode2);
                tmpNode2.InnerText = "Start";
                node.AppendChild(tmpNode);
            }
            else
            {
                XmlNode xn = node.SelectSingleNode("./nm:PageBreak", _xn);
                if (xn.SelectSingleNode("./nm:BreakLocation", _xn) == null)
                {
                    XmlNode xn2 = _doc.CreateNode(XmlNodeType.Element, "BreakLocation", _namespaceURI);
                    xn.AppendChild(xn2);
                }
                xn.SelectSingleNode("./nm:BreakLocation", _xn).InnerText = "Start";
            }
        }

        /// <summary>
        /// Left empty, so this step changes nothing for 2008 reports.
        /// </summary>
        protected override void ReplaceReportMatrix()
        {
        }
        #endregion
        #region Constructors
        public rdlHelper2008(XmlDocument doc, Hashtable dynDims, Hashtable dimTypes, XmlNamespaceManager xn, string logoFilePath)
            : base(doc, dynDims, dimTypes, xn,logoFilePath)
        {
            // The 2008 report definition namespace replaces the 2005 one; the designer namespace
            // is the same in both helpers.
            _namespaceURI = "http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition";
            _rdnamespaceURI = "http://schemas.microsoft.com/SQLServer/reporting/reportdesigner";
        }
        public rdlHelper2008(XmlDocument doc, Hashtable dynDims, Hashtable dimTypes, XmlNamespaceManager xn, string logoFilePath, string logSQL, string logQueryParams, string logRapportParams)
            : base(doc, dynDims, dimTypes, xn, logoFilePath,logSQL,logQueryParams,logRapportParams)
        {
            // Same assignments as the shorter constructor; the three log values go to the base.
            _namespaceURI = "http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition";
            _rdnamespaceURI = "http://schemas.microsoft.com/SQLServer/reporting/reportdesigner";
        }
        #endregion
    }
}
