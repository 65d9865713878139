/*
 * Supplies the RDL helper for the 2005 schema with its constructors, its XPath set and its
 * page-break step. The constructors only pass their arguments on to the base class. SetXpathValues
 * fills the path properties that the base queries use, with "nm" as the prefix that the namespace
 * manager must map. CheckForPageBreak makes a node break before it starts.
 */
using System;
using System.Collections;
using System.Xml;


namespace DorveTix.SSRS
{
    // Repeats of members of rdlHelper2005.Setup.cs (the constructors, SetXpathValues and CheckForPageBreak), moved
    // here from rdlHelper2005.cs; the two files are one partial class and Setup's members are the ones built
    // (they match the base class), so this file stays out of the build.
    public partial class rdlHelper2005 : DorveTix.SSRS.rdlHelper
    {
        #region Constructors
        public rdlHelper2005(XmlDocument doc, Hashtable dynDims, Hashtable dimTypes, XmlNamespaceManager xn, string logoFilePath)
            : base(doc, dynDims, dimTypes, xn, logoFilePath)
        {

        }
        public rdlHelper2005(System.Xml.XmlDocument doc, Hashtable dynDims, Hashtable dimTypes, XmlNamespaceManager xn, string logoFilePath, string logSQL, string logQueryParams, string logRapportParams)
            : base(doc, dynDims, dimTypes, xn, logoFilePath, logSQL, logQueryParams, logRapportParams)
        {

        }

        #endregion
        #region Xpath values prived in this sub

        protected override void SetXpathValues()
        {
            XpathTablxs = "//nm:Table";
            TablxName = "Table";
            XpathCheck_TableLike = "nm:Table";
            XpathCheck_Header = "nm:TablexcolumnHeader";
            XpathTablx_Row = "//nm:Table//nm:Details/nm:TableRow";
            XpathRow_Cell = "./nm:TableCells/nm:TableCell";
            XpathCell_Colspan = "./nm:ColSpan";
            XpathCheck_DynDimCell = ".//nm:Textbox/nm:Value[contains(text(),'DynDim')]";
            XpathAny_Textbox = ".//nm:Textbox";
            XpathTablx_Columns = "//nm:Table/nm:TableColumns";
            XpathColumns_Column = "./nm:TableColumn";
            XpathTextbox_Value = "./nm:TextRuns/nm:TextRun/nm:Value";
            XpathReport_Page = "/nm:Report/nm:Page";
            XpathReport_Body = "//nm:Body";
            XpathReport_Width = "//nm:Body/nm:Width";
            // Matches report-level tables whose Name begins with "Dyn", except those that begin
            // with "Dyn86". So "DynSales" is matched and "Dyn86Sales" is not.
            XpathDynamicTablx = "//nm:ReportItems/nm:Table[starts-with(@Name,'Dyn') and not(starts-with(@Name,'Dyn86'))]";
            XpathDynamicTablxGroup = ".//nm:Group[starts-with(@Name,'Dyn')]";
            XpathCornerTablxs = "./nm:TablexCorner/nm:TablexCornerRows";
            XpathParamTable = "//nm:Table[@Name='GARRORIOParamTablx']";
            // This is built from XpathParamTable, so that property must be set first.
            // XpathParamTable_Row then ends in "/nm:TablxBody/nm:TablxRows/nm:TablxRow", after the
            // table's own path.
            XpathParamTable_Rows = XpathParamTable + "/nm:TablxBody/nm:TablxRows";
            XpathParamTable_Row = XpathParamTable_Rows + "/nm:TablxRow";
        }
        #endregion

        protected override void CheckForPageBreak(XmlNode node)
        {
            // An existing PageBreakAtStart is overwritten with "true" whatever it held, so calling
            // this twice still leaves only one element.
            if (node.SelectSingleNode("./nm:PageBreakAtStart", _xn) == null)
            {
                // The element is created in _namespaceURI so that later "./nm:PageBreakAtStart"
                // lookups find it and do not append a second one.
                XmlNode breakAtStart = _doc.CreateNode(XmlNodeType.Element, "PageBreakAtStart", _namespaceURI);
                breakAtStart.InnerText = "true";
                node.AppendChild(breakAtStart);
            }
            else
            {
                node.SelectSingleNode("./nm:PageBreakAtStart", _xn).InnerText = "true";
            }
        }
    }
}
