/*
 * Supplies the Tablix-based XPath set used by the shared DynDim steps and passes its constructor
 * arguments straight to the base class.
 */
using System.Collections;
using System.Xml;


namespace DorveTix.SSRS
{
    /// <summary>
    /// Matrix object containes report.
    /// </summary>
    public class rdlHelper2008 : DorveTix.SSRS.rdlHelper
    {
        #region Constructors
        /// <summary>
        /// Both constructors only forward to the base, which calls SetXpathValues below before this
        /// body runs.
        /// </summary>
        public rdlHelper2008(XmlDocument doc, Hashtable dynDims, Hashtable dimTypes, XmlNamespaceManager xn, string logoFilePath)
            : base(doc, dynDims, dimTypes, xn, logoFilePath)
        {

        }
        public rdlHelper2008(System.Xml.XmlDocument doc, Hashtable dynDims, Hashtable dimTypes, XmlNamespaceManager xn, string logoFilePath, string logSQL, string logQueryParams, string logRapportParams)
            : base(doc, dynDims, dimTypes, xn, logoFilePath, logSQL, logQueryParams, logRapportParams)
        {

        }

        #endregion
        #region
        /// <summary>
        /// Assigns each XPath the base reads; the paths use the nm prefix registered by GetHelper.
        /// </summary>
        protected override void SetXpathValues()
        {
            XpathTablxs = "//nm:Tablix";
            TablxName = "Tablix";
            XpathCheck_TableLike = "nm:Tablix";
            // A tablix is treated as expandable only when it has a child TablixMember named
            // TablexColumnHeader.
            XpathCheck_Header = "nm:TablixMember[@Name='TablexColumnHeader']";
            XpathTablx_Row = "//nm:Tablix//nm:TablixBody/nm:TablixRows/nm:TablixRow";
            XpathRow_Cell = "./nm:TablixCells/nm:TablixCell";
            XpathCell_Colspan = "./nm:ColSpan";
            XpathCheck_DynDimCell = ".//nm:Textbox/nm:Value[contains(text(),'DynDim')]";
            XpathAny_Textbox = ".//nm:Textbox";
            XpathTablx_Columns = "//nm:Tablix/nm:TablixBody/nm:TablixColumns";
            XpathColumns_Column = "./nm:TablixColumn";
            // With SelectSingleNode this reads a textbox value from the first text run of its
            // first paragraph.
            XpathTextbox_Value = "./nm:Paragraphs/nm:Paragraph/nm:TextRuns/nm:TextRun/nm:Value";
            XpathReport_Page = "/nm:Report/nm:Page";
            XpathReport_Body = "//nm:Body";
            XpathReport_Width = "//nm:Body/nm:Width";
            // Templates for ReplaceDynTablx: any Tablix in a ReportItems whose Name starts with
            // Dyn but not Dyn86.
            XpathDynamicTablx = "//nm:ReportItems/nm:Tablix[starts-with(@Name,'Dyn') and not(starts-with(@Name,'Dyn86'))]";
            XpathDynamicTablxGroup = ".//nm:Group[starts-with(@Name,'Dyn')]";
            XpathCornerTablxs = "./nm:TablixCorner/nm:TablixCornerRows";
            // The parameter table is looked up only inside the GARRORIOParamRectangle rectangle in the
            // body. The same table elsewhere is not touched.
            XpathParamTable = "/nm:Report/nm:Body/nm:ReportItems/nm:Rectangle[@Name='GARRORIOParamRectangle']/nm:ReportItems/nm:Tablix[@Name='GARRORIOParamTablx']";
            XpathParamTable_Rows = "/nm:Report/nm:Body/nm:ReportItems/nm:Rectangle[@Name='GARRORIOParamRectangle']/nm:ReportItems/nm:Tablix[@Name='GARRORIOParamTablx']/nm:TablixBody/nm:TablixRows";
            // Built from the rows path, so the two stay consistent.
            XpathParamTable_Row = XpathParamTable_Rows + "/nm:TablixRow";

        }
        #endregion
    }
}
