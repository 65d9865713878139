/*
 * Rewrites a Reporting Services report definition, held in one XmlDocument, so that items carrying
 * the DynDim placeholder are repeated once per dimension name and renamed. GetHelper chooses a
 * version subclass by searching the serialised XML for a report-definition namespace, and that
 * subclass fills the XPath properties the shared steps query. DynamicReplace narrows the dimension
 * names from the plugin lists, then runs the parameter, dataset, report-item, parameter-table,
 * logo and code steps in a fixed order on the same document, raising progress events between them.
 * The steps share _doc, _xn, _currentDynDims and _uniqueNameIndex, so DynamicReplace must set
 * _currentDynDims before any expansion step runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;
using System.Globalization;

using System.Drawing;

using PriteTec;

//https://msdn.microsoft.com/en-us/library/cc281914.aspx
namespace DorveTix.SSRS
{
    /// <summary>
    /// Matrix object containes report.
    /// </summary>
    public abstract class rdlHelper: IrdlHelper
    {
        #region fields
        /// <summary>
        /// The single document the steps edit in place; later steps query it again and so see the
        /// clones and renames made by earlier ones.
        /// </summary>
        protected XmlDocument _doc;
        /// <summary>
        /// Maps a plugin ID to an ArrayList of dimension names. DynamicReplace casts each entry to
        /// ArrayList and skips IDs whose entry is null.
        /// </summary>
        protected Hashtable _dynDims;
        /// <summary>
        /// Maps a dimension name to a boxed int. Where it is read it is unboxed with (int), which
        /// throws for a name without an entry; the value 0 selects the collapsed
        /// [Dim_DynDim].[DynDim] path in the MDX rewrite and in the dimension datasets.
        /// </summary>
        protected Hashtable _dimTypes;
        /// <summary>
        /// Sorted dimension names chosen by DynamicReplace. Expansion steps loop over it in this
        /// order and clone a template only for names that are not the last entry, so the number of
        /// copies matches the number of names.
        /// </summary>
        protected ArrayList _currentDynDims;
        /// <summary>
        /// Must map nm to the report-definition namespace and rd to the designer namespace; the
        /// XPath strings in this class use those prefixes, and GetHelper registers both.
        /// </summary>
        protected XmlNamespaceManager _xn;
        protected string _logoFilePath;
        protected string _pluginID;
        /// <summary>
        /// Logging SQL template; InsertloggingSQL fills its [mainBlock], [DatasetName], [RapportID]
        /// and [RapportVersion] tokens and stores the result as the main dataset's command text.
        /// </summary>
        protected string _logSQL;
        /// <summary>
        /// XML fragment that InsertloggingSQL appends as markup to the main dataset's
        /// QueryParameters; it must parse as XML in that position, or setting InnerXml throws.
        /// </summary>
        protected string _logQueryParams;
        /// <summary>
        /// XML fragment appended the same way to ReportParameters, when that element exists.
        /// </summary>
        protected string _logRapportParams;
        /// <summary>
        /// The placeholder replaced by a dimension name throughout. Replacement is a plain
        /// substring replace, so the longer form below becomes Dim followed by the name twice: with
        /// Region, DimDynDimDynDim turns into DimRegionRegion.
        /// </summary>
        protected const string _DynDim = "DynDim";
        protected const string _OLAPDynDim = "DimDynDimDynDim";
        /// <summary>
        /// Cache from a name stem to the highest numeric suffix GetNextUniqueName has handed out; a
        /// stem is filled from a document scan the first time it is seen and afterwards only
        /// counted up, for the life of this helper.
        /// </summary>
        protected Hashtable _uniqueNameIndex = new Hashtable();
        #endregion

        #region props
        /// <summary>
        /// Image bytes for the logo; when not null, ReplaceLogo measures this image instead of
        /// loading the file at _logoFilePath.
        /// </summary>
        public Byte[] Logo { get; set; }
        /// <summary>
        /// The XPath strings below are null in the base class; a version subclass assigns them in
        /// SetXpathValues, and the shared steps pass them to SelectNodes and SelectSingleNode
        /// together with _xn.
        /// </summary>
        protected string XpathTablxs { get; set; }
        /// <summary>
        /// Element name used to build tablix paths in InsertSystemInfo; appending Row or Cell gives
        /// the row and cell element names, such as TablixRow.
        /// </summary>
        protected string TablxName { get; set; }
        protected string XpathCheck_TableLike { get; set; }
        protected string XpathCheck_Header { get; set; }
        protected string XpathTablx_Row { get; set; }
        protected string XpathRow_Cell { get; set; }
        protected string XpathCell_Colspan { get; set; }
        protected string XpathCheck_DynDimCell { get; set; }
        protected string XpathAny_Textbox { get; set; }
        protected string XpathTablx_Columns { get; set; }
        protected string XpathColumns_Column { get; set; }
        protected string XpathTextbox_Value { get; set; }
        protected string XpathReport_Page { get; set; }
        protected string XpathReport_Body { get; set; }
        protected string XpathReport_Width { get; set; }
        protected string XpathDynamicTablx { get; set; }
        protected string XpathDynamicTablxGroup { get; set; }
        protected string XpathCornerTablxs { get; set; }
        protected string XpathParamTable { get; set; }
        protected string XpathParamTable_Rows { get; set; }
        protected string XpathParamTable_Row { get; set; }
        #endregion

        /// <summary>
        /// Pixels per centimetre, used in ReplaceLogo to turn the image's pixel size into cm when
        /// LogoPreserveSize is set; 96 divided by 2.54 gives this value.
        /// </summary>
        protected decimal _cm2px = 37.795275591m;
        public decimal cm2px { get { return _cm2px; } set { _cm2px = value; } }

        /// <summary>
        /// Offset in cm from the top of the body to the logo. ReplaceLogo writes it as the logo's
        /// Top and subtracts it from LogoHeight to get the image height.
        /// </summary>
        protected decimal _logoTopMargin = 0.0m;
        public decimal LogoTopMargin { get { return _logoTopMargin; } set { _logoTopMargin = value; } }

        /// <summary>
        /// Height in cm reserved for the logo, top margin included: a LogoHeight of 2.5 with a
        /// LogoTopMargin of 0.5 leaves a 2.0 cm image.
        /// </summary>
        protected decimal _logoHeight = 0.0m;
        public decimal LogoHeight { get { return _logoHeight; } set { _logoHeight = value; } }

        /// <summary>
        /// Least horizontal gap in cm kept beside the logo; ReplaceLogo also limits the image width
        /// to the page width minus twice this value.
        /// </summary>
        protected decimal _logoHorizontalMargin = 0.0m;
        public decimal LogoHorizontalMargin { get { return _logoHorizontalMargin; } set { _logoHorizontalMargin = value; } }

        protected string _logoPlacement = "Middle";
        public string LogoPlacement
        {
            get { return _logoPlacement; }
            // Normalises to Left, Right or Middle, the values ReplaceLogo tests. The two other
            // named inputs map to Left and Right, the three English values pass through, and
            // anything else, null included, falls back to Middle.
            set { switch (value) { case ("Venstre"): { _logoPlacement = "Left"; break; } case ("Højre"): { _logoPlacement = "Right"; break; } case ("Middle"): case ("Left"): case ("Right"): { _logoPlacement = value; break; } default: { _logoPlacement = "Middle"; break; } } }
        }

        protected bool _logoPreserveSize = false;
        /// <summary>
        /// When true, a logo whose natural height in cm is below the computed image height is drawn
        /// at its natural size instead of being scaled up.
        /// </summary>
        public bool LogoPreserveSize { get { return _logoPreserveSize; } set { _logoPreserveSize = value; } }

        /// <summary>
        /// Namespace URIs given to the elements that InsertSystemInfo, InsertDatasetField and
        /// CheckForPageBreak create; the rd URI is used for the rd-prefixed ones.
        /// </summary>
        protected string _namespaceURI = "";
        protected string _rdnamespaceURI = "";

        #region Constructors

        /// <summary>
        /// Stores the shared inputs and calls the virtual SetXpathValues. C# dispatches that call
        /// to the subclass override before the subclass constructor body runs, so an override can
        /// rely only on constants and field initializers. The default logging template is the
        /// [mainBlock] token between line breaks, so with this constructor the logging step puts
        /// back the main command text framed by line breaks.
        /// </summary>
        protected rdlHelper(XmlDocument doc, Hashtable dynDims, Hashtable dimTypes, XmlNamespaceManager xn, string logoFilePath)
        {
            _logoFilePath = logoFilePath;
            _doc = doc;
            _xn = xn;
            _dynDims = dynDims;
            _dimTypes = dimTypes;
            _logSQL = "\r\n[mainBlock]\r\n";
            _logQueryParams = "";
            _logRapportParams = "";
            SetXpathValues();
            Logo = null;
        }

        /// <summary>
        /// Same as the constructor above, but takes the logging SQL template and the two XML
        /// fragments that InsertloggingSQL splices into the report.
        /// </summary>
        protected rdlHelper(XmlDocument doc, Hashtable dynDims, Hashtable dimTypes, XmlNamespaceManager xn, string logoFilePath, string logSQL, string logQueryParams, string logRapportParams)
        {
            _logoFilePath = logoFilePath;
            _doc = doc;
            _xn = xn;
            _dynDims = dynDims;
            _dimTypes = dimTypes;
            _logSQL = logSQL;
            _logQueryParams = logQueryParams;
            _logRapportParams = logRapportParams;
            SetXpathValues();
            Logo = null;
        }

        /// <summary>
        /// Picks the helper by a plain substring search of the whole serialised XML for each
        /// namespace string, then registers the nm and rd prefixes on a manager built from the
        /// document's NameTable. The four tests are separate ifs, so when more than one string
        /// occurs the helper from the last matching block is returned, after AddNamespace has been
        /// called again for it. Throws when no string is found.
        /// </summary>
        public static IrdlHelper GetHelper(XmlDocument doc, Hashtable dynDims, Hashtable dimTypes, string logoFilePath)
        {
            IrdlHelper rdlHelper = null;

            XmlNamespaceManager xn = new XmlNamespaceManager(doc.NameTable);

            string NSString = "http://schemas.microsoft.com/sqlserver/reporting/2016/01/reportdefinition";
            if (doc.InnerXml.IndexOf(NSString) > -1)
            {
                xn.AddNamespace("nm", NSString);
                xn.AddNamespace("rd", "http://schemas.microsoft.com/SQLServer/reporting/reportdesigner");
                
                rdlHelper = new rdlHelper2010(doc, dynDims, dimTypes, xn, logoFilePath);
            }

            NSString = "http://schemas.microsoft.com/sqlserver/reporting/2010/01/reportdefinition";
            if (doc.InnerXml.IndexOf(NSString) > -1)
            {
                xn.AddNamespace("nm", NSString);
                xn.AddNamespace("rd", "http://schemas.microsoft.com/SQLServer/reporting/reportdesigner");

                rdlHelper = new rdlHelper2010(doc, dynDims, dimTypes, xn,logoFilePath);
            }

            NSString = "http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition";
            if (doc.InnerXml.IndexOf(NSString) > -1)
            {
                xn.AddNamespace("nm", NSString);
                xn.AddNamespace("rd", "http://schemas.microsoft.com/SQLServer/reporting/reportdesigner");

                rdlHelper = new rdlHelper2008(doc, dynDims, dimTypes, xn, logoFilePath);
            }

            NSString = "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition";
            if (doc.InnerXml.IndexOf(NSString) > -1)
            {
                xn.AddNamespace("nm", NSString);
                xn.AddNamespace("rd", "http://schemas.microsoft.com/SQLServer/reporting/reportdesigner");

                rdlHelper = new rdlHelper2005(doc, dynDims, dimTypes, xn, logoFilePath);
            }

            if (rdlHelper == null)
            {
                throw new Exception("Ukendt rdl format.");
            }

            return rdlHelper;
        }

        /// <summary>
        /// Same detection as the overload above, but as an else-if chain, so the first string found
        /// in the listed order decides; the logging template and fragments are handed to the chosen
        /// subclass.
        /// </summary>
        public static IrdlHelper GetHelper(XmlDocument doc, Hashtable dynDims, Hashtable dimTypes, string logoFilePath, string logSQL, string logQueryParams, string logRapportParams)
        {
            IrdlHelper rdlHelper;

            XmlNamespaceManager xn = new XmlNamespaceManager(doc.NameTable);

            if (doc.InnerXml.IndexOf("http://schemas.microsoft.com/sqlserver/reporting/2016/01/reportdefinition") > -1)
            {
                xn.AddNamespace("nm", "http://schemas.microsoft.com/sqlserver/reporting/2016/01/reportdefinition");
                xn.AddNamespace("rd", "http://schemas.microsoft.com/SQLServer/reporting/reportdesigner");
                rdlHelper = new rdlHelper2016(doc, dynDims, dimTypes, xn, logoFilePath, logSQL, logQueryParams, logRapportParams);
            }
            else if (doc.InnerXml.IndexOf("http://schemas.microsoft.com/sqlserver/reporting/2010/01/reportdefinition") > -1)
            {
                xn.AddNamespace("nm", "http://schemas.microsoft.com/sqlserver/reporting/2010/01/reportdefinition");
                xn.AddNamespace("rd", "http://schemas.microsoft.com/SQLServer/reporting/reportdesigner");
                rdlHelper = new rdlHelper2010(doc, dynDims, dimTypes, xn, logoFilePath, logSQL, logQueryParams, logRapportParams);
            }
            else if (doc.InnerXml.IndexOf("http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition") > -1)
            {
                xn.AddNamespace("nm", "http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition");
                xn.AddNamespace("rd", "http://schemas.microsoft.com/SQLServer/reporting/reportdesigner");
                rdlHelper = new rdlHelper2008(doc, dynDims, dimTypes, xn, logoFilePath, logSQL, logQueryParams, logRapportParams);
            }
            else if (doc.InnerXml.IndexOf("http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition") > -1)
            {
                xn.AddNamespace("nm", "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition");
                xn.AddNamespace("rd", "http://schemas.microsoft.com/SQLServer/reporting/reportdesigner");

                rdlHelper = new rdlHelper2005(doc, dynDims, dimTypes, xn, logoFilePath, logSQL, logQueryParams, logRapportParams);
            }
            else
            {
                throw new Exception("Ukendt rdl format");
            }

            return rdlHelper;
        }

        /// <summary>
        /// ReportProgressEvent is raised without a null check in DynamicReplace, DynamicReplaceVB
        /// and ReplaceReportItems, and ReportProgressMessageEvent in DynamicReplace when
        /// placeholders remain, so a caller must attach handlers before those calls or a
        /// NullReferenceException follows.
        /// </summary>
        public event ReportProgress ReportProgressEvent;
        public event ReportProgressMessage ReportProgressMessageEvent;
        #endregion
        
        /// <summary>
        /// Version hook that assigns the XPath properties; this base version leaves them null.
        /// </summary>
        protected virtual void SetXpathValues()
        {
        }

        #region Public methods
        /// <summary>
        /// Expands the whole report. The steps run in an order later ones rely on: parameters
        /// before their layout cells; datasets, which also add the logging parameters, before the
        /// parameter table that lists the parameters; placeholder text after the items are cloned;
        /// AdjustBodyHeight after the moves; and FixDataSets last, so it sees the final query
        /// parameters and command texts.
        /// </summary>
        public void DynamicReplace(ArrayList pluginIDList, string reportName, string reportID, string reportVersion,string folderName)
        {
            // The first plugin ID is kept, so an empty list throws here.
            _pluginID = (string)pluginIDList[0];
            _currentDynDims = new ArrayList();
            ArrayList allPrevious = new ArrayList();
            // Narrowing: the first plugin with a list sets both lists, and each later one keeps
            // only its names found in allPrevious, which holds every name kept so far. With A =
            // [X, Y] and B = [Y, Z] the result is [Y]; a third list [X] then gives [X], because
            // allPrevious still holds A's names. If the kept list becomes empty, the next plugin's
            // full list is taken afresh.
            foreach (string pluginID in pluginIDList)
            {
                ArrayList currentPlugin = (ArrayList)_dynDims[pluginID];
                
                if (currentPlugin != null) //hvis null skal vi bare fortstætte;
                {
                    
                    if (_currentDynDims.Count == 0)
                    {
                        allPrevious.AddRange((ArrayList)_dynDims[pluginID]);
                        _currentDynDims.AddRange((ArrayList)_dynDims[pluginID]);
                    }
                    else
                    {
                        _currentDynDims.Clear();
                        foreach (string curdim in (ArrayList)_dynDims[pluginID])
                        {
                            if (allPrevious.Contains(curdim))
                            {
                                _currentDynDims.Add(curdim);
                            }
                        }
                        allPrevious.AddRange(_currentDynDims);
                    }
                }
            }
            // ArrayList.Sort uses the default comparer, a culture-sensitive string comparison;
            // this order fixes the order of every set of clones below.
            _currentDynDims.Sort();
            ReportProgressEvent((decimal)0.0);
            // ReplaceReportParameters runs first so the layout step can clone the grid cells of
            // the DynDim parameters to match.
            ReplaceReportParameters();
            ReplaceReportParametersLayout();
            ReportProgressEvent((decimal)0.1);
            ReplaceDataSets(reportID, reportVersion);
            ReportProgressEvent((decimal)0.2);
            ReplaceReportItems();
            ReportProgressEvent((decimal)0.3);
            ReplaceReportParamTablx();
            ReportProgressEvent((decimal)0.4);
            ReplaceLogo();
            ReportProgressEvent((decimal)0.5);
            ReplaceCode();
            ReportProgressEvent((decimal)0.6);
            // Title, report ID, version and folder placeholders are filled in the page header, the
            // body and the page footer. A missing section yields a null node, which
            // ReplaceRecursive ignores.
            ReplaceRecursive(_doc.SelectSingleNode(XpathReport_Page + "/nm:PageHeader", _xn), "{DynTitel}", reportName);
            ReplaceRecursive(_doc.SelectSingleNode(XpathReport_Page + "/nm:PageHeader", _xn), "{DynRapportID}", reportID);
            ReplaceRecursive(_doc.SelectSingleNode(XpathReport_Page + "/nm:PageHeader", _xn), "{DynVersion}", reportVersion);
            ReplaceRecursive(_doc.SelectSingleNode(XpathReport_Page + "/nm:PageHeader", _xn), "{DynFolder}", folderName);
            ReplaceRecursive(_doc.SelectSingleNode(XpathReport_Body, _xn), "{DynTitel}", reportName);
            ReplaceRecursive(_doc.SelectSingleNode(XpathReport_Body, _xn), "{DynRapportID}", reportID);
            ReplaceRecursive(_doc.SelectSingleNode(XpathReport_Body, _xn), "{DynVersion}", reportVersion);
            ReplaceRecursive(_doc.SelectSingleNode(XpathReport_Body, _xn), "{DynFolder}", folderName);
            ReportProgressEvent((decimal)0.7);
            ReplaceRecursive(_doc.SelectSingleNode(XpathReport_Page + "/nm:PageFooter", _xn), "{DynTitel}", reportName);
            ReplaceRecursive(_doc.SelectSingleNode(XpathReport_Page + "/nm:PageFooter", _xn), "{DynRapportID}", reportID);
            ReplaceRecursive(_doc.SelectSingleNode(XpathReport_Page + "/nm:PageFooter", _xn), "{DynVersion}", reportVersion);
            ReplaceRecursive(_doc.SelectSingleNode(XpathReport_Page + "/nm:PageFooter", _xn), "{DynFolder}", folderName);
            ReportProgressEvent((decimal)0.8);

            // Leftover {Dyn text means a placeholder no step handled; it is written to the console
            // and reported through the message event, and processing carries on.
            if (_doc.InnerXml.IndexOf("{Dyn") > -1)
            {
                System.Console.WriteLine("Fejl: Der er stadig dyndim elementer i rapporten:" + reportName + ", dette burde ikke forkomme.");
                ReportProgressMessageEvent((decimal)0.8, "Fejl: Der er stadig dyndim elementer i rapporten, dette burde ikke forkomme.");
            }

            ReportProgressEvent((decimal)0.9);
            // Body height is recalculated after the logo and rectangle moves. InteractiveHeight
            // and InteractiveWidth, when present, are then copied from PageHeight and PageWidth.
            AdjustBodyHeight();
            if (_doc.SelectSingleNode(XpathReport_Page + "/nm:InteractiveHeight", _xn) != null)
            {
                _doc.SelectSingleNode(XpathReport_Page + "/nm:InteractiveHeight", _xn).InnerText = _doc.SelectSingleNode(XpathReport_Page + "/nm:PageHeight", _xn).InnerText;
            }
            if (_doc.SelectSingleNode(XpathReport_Page + "/nm:InteractiveWidth", _xn) != null)
            {
                _doc.SelectSingleNode(XpathReport_Page + "/nm:InteractiveWidth", _xn).InnerText = _doc.SelectSingleNode(XpathReport_Page + "/nm:PageWidth", _xn).InnerText;
            }
            ReportProgressEvent((decimal)1.0);

            // Runs after the final progress report and must come after ReplaceDataSets and
            // InsertloggingSQL, whose parameters and command text it renames.
            FixDataSets();
        }

        /// <summary>
        /// Only swaps the DynCode block for the standard library and reports completion; no DynDim
        /// expansion runs here.
        /// </summary>
        public void DynamicReplaceVB(System.Collections.ArrayList pluginIDList, string reportName, string reportID, string reportVersion)
        {
            ReplaceCode();
            ReportProgressEvent((decimal)1.0);
        }
        #endregion

        #region private and proctected methods
        /// <summary>
        /// Shorthand that replaces the DynDim placeholder with one dimension name inside xmlNode's
        /// subtree.
        /// </summary>
        protected void ReplaceRecursive(XmlNode xmlNode, string dynDimName)
        {
            ReplaceRecursive(xmlNode, _DynDim, dynDimName);
        }


        /// <summary>
        /// Plain substring replacement in xmlNode's subtree, text first, then attributes. oldValue
        /// is placed inside single quotes in both XPath strings, so it must not contain a single
        /// quote. A null node does nothing.
        /// </summary>
        protected void ReplaceRecursive(XmlNode xmlNode, string oldValue, string dynDimName)
        {
            if (xmlNode != null)
            {
                // Matches descendants, not xmlNode itself, whose first child text node contains
                // oldValue, since contains() reads only a node-set's first node. Setting InnerText
                // replaces the element's children with one text node holding the replaced text.
                foreach (XmlNode n in xmlNode.SelectNodes(".//*[contains(text(),'" + oldValue + "')]"))
                {
                    n.InnerText = n.InnerText.Replace(oldValue, dynDimName);
                }
                // This query includes xmlNode itself. An element qualifies when its first
                // attribute contains oldValue, again because contains() reads the first node, and
                // then all of its attributes are rewritten.
                foreach (XmlNode n in xmlNode.SelectNodes("descendant-or-self::*[contains(@*,'" + oldValue + "')]"))
                {
                    foreach (XmlAttribute att in n.Attributes)
                    {
                        att.InnerText = att.InnerText.Replace(oldValue, dynDimName);
                    }
                }
            }
        }

        /// <summary>
        /// Clones the parameter-grid cells whose ParameterName contains DynDim, one per dimension
        /// name, then moves cells that share a grid slot onto free slots. Nothing happens when the
        /// report has no ReportParametersLayout.
        /// </summary>
        protected void ReplaceReportParametersLayout()
        {
            XmlNode layout = _doc.SelectSingleNode("/nm:Report/nm:ReportParametersLayout", _xn);
            if (layout != null)
            {
                int rowIndex = 0;
                int colIndex = 0;
                int colSize = 0;
                int rowSize = 0;
                // Slots below are numbered col + colSize * row, using the grid's NumberOfColumns;
                // colSize stays 0 when there is no GridLayoutDefinition.
                XmlNode cellDefinitions = layout.SelectSingleNode("./nm:GridLayoutDefinition/nm:CellDefinitions", _xn);
                if (layout.SelectSingleNode("./nm:GridLayoutDefinition", _xn) != null)
                {
                    colSize = int.Parse(layout.SelectSingleNode("./nm:GridLayoutDefinition/nm:NumberOfColumns", _xn).InnerText);
                    rowSize = int.Parse(layout.SelectSingleNode("./nm:GridLayoutDefinition/nm:NumberOfRows", _xn).InnerText);
                }

                // The clone pattern used by the expansion steps: for each name except the last,
                // the template is cloned just after itself and the original renamed. The clone
                // still holds DynDim, so the next name's query finds it. With [A, B, C] a template
                // T yields A, B, C in document order, the last rename landing on T's final clone.
                foreach (string currentDynDim in _currentDynDims)
                {
                    foreach (XmlNode curCell in cellDefinitions.SelectNodes("./nm:CellDefinition[contains(./nm:ParameterName/text(),'DynDim')]", _xn))
                    {
                        if (_currentDynDims.LastIndexOf(currentDynDim) != _currentDynDims.Count - 1)
                        {
                            cellDefinitions.InsertAfter(curCell.CloneNode(true), curCell);
                        }
                        ReplaceRecursive(curCell, currentDynDim);
                    }
                }
                //Placerer på ubesatte steder.
                Dictionary<int, bool> registerdValues = new Dictionary<int, bool>();
                // Cells are visited in document order; the first cell at a slot keeps it and later
                // ones step right, wrapping to column 0 of the next row, until a slot is free.
                // Clones share their template's indices, so with 4 columns three cells at column 1
                // of row 0 end at columns 1, 2 and 3 when those are free.
                foreach (XmlNode CurCellDef in cellDefinitions.SelectNodes("./nm:CellDefinition", _xn))
                {
                    colIndex = int.Parse(CurCellDef.SelectSingleNode("./nm:ColumnIndex", _xn).InnerText);
                    rowIndex = int.Parse(CurCellDef.SelectSingleNode("./nm:RowIndex", _xn).InnerText);

                    if (!registerdValues.ContainsKey(colIndex + colSize * rowIndex))
                    {
                        registerdValues.Add(colIndex + colSize * rowIndex, true);
                        continue;
                    }

                    while (registerdValues.ContainsKey(colIndex + colSize * rowIndex))
                    {
                        colIndex++;
                        if (colIndex >= colSize)
                        {
                            colIndex = 0;
                            rowIndex++;
                        }
                    }
                    CurCellDef.SelectSingleNode("./nm:ColumnIndex", _xn).InnerText = ((int)colIndex).ToString();
                    CurCellDef.SelectSingleNode("./nm:RowIndex", _xn).InnerText = ((int)rowIndex).ToString();
                    // NumberOfRows is set from the row of each moved cell, so it grows when a
                    // moved cell wraps onto a new row.
                    layout.SelectSingleNode("./nm:GridLayoutDefinition/nm:NumberOfRows", _xn).InnerText = (rowIndex + 1).ToString();
                    registerdValues.Add(colIndex + colSize * rowIndex, true);
                }
            }
        }

        /// <summary>
        /// Expands report parameters per dimension: first those whose Name starts with DynDim, then
        /// those starting with DimDynDimDynDim, setting each one's Prompt to the name and a colon.
        /// Then ValidValues and DefaultValue entries that mention the placeholders are repeated per
        /// name inside their lists.
        /// </summary>
        protected void ReplaceReportParameters()
        {
            XmlNode para = _doc.SelectSingleNode("/nm:Report/nm:ReportParameters", _xn);
            if (para != null)
            {
                foreach (string currentDynDim in _currentDynDims)
                {

                    // starts-with on DynDim does not match names beginning DimDynDimDynDim, which
                    // is why the two name forms have separate loops.
                    foreach (XmlNode curPara in para.SelectNodes("./nm:ReportParameter[starts-with(@Name,'DynDim')]", _xn))
                    {
                        if (_currentDynDims.LastIndexOf(currentDynDim) != _currentDynDims.Count - 1)
                        {
                            para.InsertAfter(curPara.CloneNode(true), curPara);
                        }

                        ReplaceRecursive(curPara, currentDynDim);

                        if (curPara.SelectSingleNode("./nm:Prompt", _xn) != null)
                        {
                            // The Prompt becomes the name plus a colon, so Region gives Region:.
                            curPara.SelectSingleNode("./nm:Prompt", _xn).InnerText = currentDynDim + ":";
                        }
                    }
                }

                foreach (string currentDynDim in _currentDynDims)
                {

                    foreach (XmlNode curPara in para.SelectNodes("./nm:ReportParameter[starts-with(@Name,'DimDynDimDynDim')]", _xn))
                    {
                        if (_currentDynDims.LastIndexOf(currentDynDim) != _currentDynDims.Count - 1)
                        {
                            para.InsertAfter(curPara.CloneNode(true), curPara);
                        }

                        ReplaceRecursive(curPara, currentDynDim);

                        if (curPara.SelectSingleNode("./nm:Prompt", _xn) != null)
                        {
                            curPara.SelectSingleNode("./nm:Prompt", _xn).InnerText = currentDynDim + ":";
                        }
                    }
                }

                //Skal først udføres for nedeeennnn
                foreach (XmlNode parValidValuesValues in para.SelectNodes("./nm:ReportParameter/nm:ValidValues/nm:ParameterValues[.//*[contains(text(),'DimDynDimDynDim')]]", _xn))
                {

                    foreach (string currentDynDim in _currentDynDims)
                    {
                        // Within one ParameterValues list each matching ParameterValue is cloned
                        // after itself for every name but the last and then renamed with
                        // ReplaceRecursive.
                        foreach (XmlNode parValidValuesValue in parValidValuesValues.SelectNodes("./nm:ParameterValue[contains(./nm:Value/text(),'DimDynDimDynDim')]", _xn))
                        {
                            if (_currentDynDims.LastIndexOf(currentDynDim) != _currentDynDims.Count - 1)
                            {
                                parValidValuesValues.InsertAfter(parValidValuesValue.CloneNode(true), parValidValuesValue);
                            }
                            ReplaceRecursive(parValidValuesValue, currentDynDim);
                        }

                    }
                }

                foreach (XmlNode parDefaultValuesValues in para.SelectNodes("./nm:ReportParameter/nm:DefaultValue/nm:Values[.//*[contains(text(),'DimDynDimDynDim')]]", _xn))
                {
                    foreach (string currentDynDim in _currentDynDims)
                    {
                        foreach (XmlNode parDefaultValuesValue in parDefaultValuesValues.SelectNodes("./nm:Value[contains(text(),'DimDynDimDynDim')]", _xn))
                        {
                            if (_currentDynDims.LastIndexOf(currentDynDim) != _currentDynDims.Count - 1)
                            {
                                parDefaultValuesValues.InsertAfter(parDefaultValuesValue.CloneNode(true), parDefaultValuesValue);
                            }
                            // Default values are rewritten through InnerXml, replacing every
                            // DynDim in the Value element's markup rather than only in its first
                            // text node.
                            parDefaultValuesValue.InnerXml = parDefaultValuesValue.InnerXml.Replace(_DynDim, currentDynDim);
                        }
                    }
                }

                foreach (XmlNode parValidValuesValues in para.SelectNodes("./nm:ReportParameter/nm:ValidValues/nm:ParameterValues[.//*[contains(text(),'DynDim')]]", _xn))
                {

                    foreach (string currentDynDim in _currentDynDims)
                    {
                        foreach (XmlNode parValidValuesValue in parValidValuesValues.SelectNodes("./nm:ParameterValue[contains(./nm:Value/text(),'DynDim')]", _xn))
                        {
                            if (_currentDynDims.LastIndexOf(currentDynDim) != _currentDynDims.Count - 1)
                            {
                                parValidValuesValues.InsertAfter(parValidValuesValue.CloneNode(true), parValidValuesValue);
                            }
                            ReplaceRecursive(parValidValuesValue, currentDynDim);
                        }

                    }
                }

                foreach (XmlNode parDefaultValuesValues in para.SelectNodes("./nm:ReportParameter/nm:DefaultValue/nm:Values[.//*[contains(text(),'DynDim')]]", _xn))
                {
                    foreach (string currentDynDim in _currentDynDims)
                    {
                        foreach (XmlNode parDefaultValuesValue in parDefaultValuesValues.SelectNodes("./nm:Value[contains(text(),'DynDim')]", _xn))
                        {
                            if (_currentDynDims.LastIndexOf(currentDynDim) != _currentDynDims.Count - 1)
                            {
                                parDefaultValuesValues.InsertAfter(parDefaultValuesValue.CloneNode(true), parDefaultValuesValue);
                            }
                            parDefaultValuesValue.InnerXml = parDefaultValuesValue.InnerXml.Replace(_DynDim, currentDynDim);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies three rewrites in turn: the set after ON COLUMNS, NON EMPTY, the subselect after
        /// ON ROWS FROM, and the tuple after WHERE. Each returns its input unchanged when its
        /// marker text is absent.
        /// </summary>
        protected string ReplaceMDX(string MDX, string rapportID, string rapportVersion)
        {

            string ret = null;

            ret = MDX;
            ret = ReplaceMDXOnColumnsNonEmpty(ret);
            ret = ReplaceMDXOnRows(ret);
            ret = ReplaceMDXWhere(ret);

            return ret;
        }

        /// <summary>
        /// Expands a subselect chain: finds the first level whose SELECT ... FROM head mentions
        /// DynDim and nests one copy of that head per dimension name.
        /// </summary>
        protected string ReplaceMDXOnRowsDynDim(string MDX)
        {
            string ret = null;
            if (MDX.IndexOf("SELECT") > -1 && MDX.IndexOf(_DynDim) > -1)
            {
                // pre collects everything up to and including the first ON, COLUMNS and FROM after
                // SELECT, searched in that order and case-sensitively; tmp keeps the rest.
                string pre = MDX.Substring(0, MDX.IndexOf("SELECT") + 6);
                string tmp =
                    MDX.Substring(MDX.IndexOf("SELECT") + 6);
                pre = pre + tmp.Substring(0, tmp.IndexOf("ON") + 2);
                tmp = tmp.Substring(tmp.IndexOf("ON") + 2);
                pre = pre + tmp.Substring(0, tmp.IndexOf("COLUMNS") + 7);
                tmp = tmp.Substring(tmp.IndexOf("COLUMNS") + 7);
                pre = pre + tmp.Substring(0, tmp.IndexOf("FROM") + 4);
                tmp = tmp.Substring(tmp.IndexOf("FROM") + 4);

                string tmp2 = "";
                // With [A, B], '(SELECT {[DynDim]} ON COLUMNS FROM [Cube])' becomes ' (SELECT
                // {[A]} ON COLUMNS FROM (SELECT {[B]} ON COLUMNS FROM [Cube]))': each copy of pre
                // opens a parenthesis, so one ')' per name except the last is added to the tail.
                if (pre.IndexOf(_DynDim) > -1)
                {
                    foreach (string currentDynDim in _currentDynDims)
                    {
                        _ = (int)_dimTypes[currentDynDim];

                        tmp2 += " " + pre.Replace(_DynDim, currentDynDim);
                        if (_currentDynDims.IndexOf(currentDynDim) < _currentDynDims.Count - 1)
                        {
                            tmp += ")";
                        }
                    }

                    ret = tmp2 + tmp;
                }
                else
                {
                    // When this level has no DynDim in its head, the head is kept and the search
                    // recurses into the text after FROM.
                    ret = pre + ReplaceMDXOnRowsDynDim(tmp);
                }
            }
            else
            {

                ret = MDX;

            }
            return ret;
        }

        /// <summary>
        /// Finds the set right after the first 'ON COLUMNS, NON EMPTY', a 21-character marker,
        /// splits its outer braces into factors at top-level '*', repeats each factor that mentions
        /// DynDim once per name and joins them again with '*'. The while body runs once, as tmp is
        /// set to null at its end.
        /// </summary>
        protected string ReplaceMDXOnColumnsNonEmpty(string MDX)
        {
            string ret = null;
            if (MDX.IndexOf("ON COLUMNS, NON EMPTY") > -1)
            {
                string pre = MDX.Substring(0, MDX.IndexOf("ON COLUMNS, NON EMPTY") + 21);
                string tmp =
                    MDX.Substring(MDX.IndexOf("ON COLUMNS, NON EMPTY") + 21);
                while (tmp != null)
                {
                    string before;
                    string after;
                    int phase = 0;
                    ArrayList parameter = new ArrayList();
                    before = "";
                    after = "";
                    int bracketsInside = 0;

                    // Phase 0 expects '{'; the opening brace leaves the depth at 2, so depth 2
                    // means directly inside the outer braces. In phase 1 a '*' at depth 2 ends a
                    // factor, and the '}' that brings the depth back to 1 ends the last one. That
                    // brace moves the scan to phase 3 at once, so after starts with it and takes
                    // the rest.
                    foreach (char character in tmp.Trim().ToCharArray())
                    {
                        if (phase == 0 && character != '{')
                        {
                            phase = -1;
                        }
                        switch (character)
                        {
                            case ('{'):
                                {
                                    if (phase == 0)
                                    {
                                        phase = 1;
                                        bracketsInside = 1;
                                    }
                                    else
                                    {
                                        before += character.ToString();
                                    }
                                    bracketsInside++;
                                }
                                break;
                            case ('*'):
                                {
                                    if (phase == 1 && bracketsInside == 2)
                                    {
                                        parameter.Add(before);
                                        before = "";
                                    }
                                    else
                                    {
                                        before += character.ToString();
                                    }
                                }
                                break;

                            case ('}'):
                                {
                                    if (phase == 1)
                                    {
                                        bracketsInside--;
                                        if (bracketsInside == 1)
                                        {
                                            parameter.Add(before);
                                            before = "";

                                            phase = 2;
                                        }
                                        else
                                        {
                                            before += character.ToString();
                                        }

                                    }
                                }
                                break;
                            default:
                                {
                                    before += character.ToString();
                                    break;
                                }
                        }
                        if (character == '}' && phase == 2)
                        {
                            phase = 3;
                        }
                        if (phase == 3)
                        {
                            after += character.ToString();
                        }
                    }

                    before = "";

                    // With factors ' [T].[Y].Members ' and ' [Dim_DynDim].[DynDim].Members ' and
                    // names [A, B] of non-zero type, the set body becomes ' [T].[Y].Members *
                    // [Dim_A].[A].Members * [Dim_B].[B].Members '. For a name of type 0 the
                    // three-part [Dim_DynDim] level path is first collapsed to
                    // [Dim_DynDim].[DynDim].
                    foreach (string para in parameter)
                    {
                        if (para.IndexOf(_DynDim) > -1)
                        {
                            foreach (string currentDynDim in _currentDynDims)
                            {
                                if ((int)_dimTypes[currentDynDim] == 0)
                                {
                                    before = before + (string.IsNullOrEmpty(before) ? "" : "*") + para.Replace("[Dim_DynDim].[Dim_DynDim].[DynDim Niveau 02]", "[Dim_DynDim].[DynDim]").Replace(_DynDim, currentDynDim);
                                }
                                else
                                {
                                    before = before + (string.IsNullOrEmpty(before) ? "" : "*") + para.Replace(_DynDim, currentDynDim);
                                }
                            }
                        }
                        else
                        {
                            before = before + (string.IsNullOrEmpty(before) ? "" : "*") + para;
                        }
                    }

                    tmp = null;

                    // Trim dropped the set's leading whitespace, so the rebuilt '{' follows NON
                    // EMPTY directly.
                    ret = pre + "{" + before + after;
                }
            }
            else
            {
                ret = MDX;
            }

            return ret;
        }

        /// <summary>
        /// Handles the parenthesised subselect following 'ON ROWS FROM'. The +13 offset is one past
        /// the 12-character marker, so pre also keeps the next character, normally a space. The
        /// subselect, parentheses included, goes to before and is rewritten by
        /// ReplaceMDXOnRowsDynDim when it mentions DynDim; the rest goes to after.
        /// </summary>
        protected string ReplaceMDXOnRows(string MDX)
        {
            string ret = null;
            if (MDX.IndexOf("ON ROWS FROM") > -1)
            {
                string pre = MDX.Substring(0, MDX.IndexOf("ON ROWS FROM") + 13);
                string tmp =
                    MDX.Substring(MDX.IndexOf("ON ROWS FROM") + 13);
                while (tmp != null)
                {
                    string before;
                    string after;
                    int phase = 0;
                    ArrayList parameter = new ArrayList();
                    before = "";
                    after = "";
                    int bracketsInside = 0;

                    // Unlike the brace scan, the parentheses are kept in before: the first '('
                    // leaves depth 2, and the ')' that returns it to 1 is appended to before ahead
                    // of the switch to phase 3, so after begins with the character following it.
                    foreach (char character in tmp.Trim().ToCharArray())
                    {
                        if (phase == 0 && character != '(')
                        {
                            phase = -1;
                        }
                        switch (character)
                        {
                            case ('('):
                                {
                                    if (phase == 0)
                                    {
                                        phase = 1;
                                        bracketsInside = 1;
                                    }

                                    if (phase < 3)
                                    {
                                        before += character.ToString();
                                    }
                                    bracketsInside++;
                                }
                                break;

                            case (')'):
                                {
                                    if (phase == 1)
                                    {
                                        bracketsInside--;
                                        if (bracketsInside == 1)
                                        {
                                            phase = 2;
                                        }
                                        before += character.ToString();
                                    }

                                }
                                break;
                            default:
                                {
                                    if (phase < 3)
                                    {
                                        before += character.ToString();
                                    }
                                    break;
                                }
                        }
                        if (phase == 3)
                        {
                            after += character.ToString();
                        }
                        if (character == ')' && phase == 2)
                        {
                            phase = 3;
                        }
                    }
                    if (before.LastIndexOf(_DynDim) > -1)
                    {
                        before = ReplaceMDXOnRowsDynDim(before);
                    }

                    if (after.IndexOf("ON ROWS FROM") > -1)
                    {
                        tmp = after.Substring(after.IndexOf("ON ROWS FROM") + 13);
                    }
                    else
                    {
                        tmp = null;
                    }
                    ret = pre + before + after;
                }
            }
            else
            {

                ret = MDX;

            }

            return ret;
        }

        /// <summary>
        /// Splits the tuple after the first WHERE at top-level commas and repeats each member that
        /// mentions DynDim once per name. With names [A, B], '(a, [DynDim].&amp;[1])' becomes '(a,
        /// [A].&amp;[1], [B].&amp;[1])'. The while body runs once.
        /// </summary>
        protected string ReplaceMDXWhere(string MDX)
        {
            string ret = null;
            if (MDX.IndexOf("WHERE") > -1)
            {
                // The text goes through ParsingUtil.BalancedEscapeWord before WHERE is located,
                // and the result through UnEscapeWord with the same word, marker and substitute,
                // so the two calls must stay paired.
                MDX = ParsingUtil.BalancedEscapeWord(MDX, "where", "#", "hvor");

                string pre = MDX.Substring(0, MDX.IndexOf("WHERE") + 5);
                string tmp =
                    MDX.Substring(MDX.IndexOf("WHERE") + 5);
                while (tmp != null)
                {
                    string before;
                    string after;
                    int phase = 0;
                    ArrayList parameter = new ArrayList();
                    before = "";
                    after = "";
                    int bracketsInside = 0;

                    foreach (char character in tmp.Trim().ToCharArray())
                    {
                        if (phase == 0 && character != '(')
                        {
                            phase = -1;
                        }
                        switch (character)
                        {
                            case ('('):
                                {
                                    if (phase == 0)
                                    {
                                        phase = 1;
                                        bracketsInside = 1;
                                    }
                                    else
                                    {
                                        before += character.ToString();
                                    }
                                    bracketsInside++;
                                }
                                break;
                            case (','):
                                {
                                    if (phase == 1 && bracketsInside == 2)
                                    {
                                        parameter.Add(before);
                                        before = "";
                                    }
                                    else
                                    {
                                        before += character.ToString();
                                    }
                                }
                                break;

                            case (')'):
                                {
                                    if (phase == 1)
                                    {
                                        bracketsInside--;
                                        if (bracketsInside == 1)
                                        {
                                            parameter.Add(before);
                                            before = "";

                                            phase = 2;
                                        }
                                        else
                                        {
                                            before += character.ToString();
                                        }

                                    }
                                }
                                break;
                            default:
                                {
                                    before += character.ToString();
                                    break;
                                }
                        }
                        if (character == ')' && phase == 2)
                        {
                            phase = 3;
                        }
                        if (phase == 3)
                        {
                            after += character.ToString();
                        }
                    }

                    // before held the characters scanned after the tuple, so it is cleared and
                    // rebuilt from the collected members.
                    before = "";

                    foreach (string para in parameter)
                    {
                        if (para.IndexOf(_DynDim) > -1)
                        {
                            foreach (string currentDynDim in _currentDynDims)
                            {
                                before = before + (string.IsNullOrEmpty(before) ? "" : ",") + para.Replace(_DynDim, currentDynDim);
                            }
                        }
                        else
                        {
                            before = before + (string.IsNullOrEmpty(before) ? "" : ",") + para;
                        }
                    }

                    tmp = null;

                    ret = pre + "(" + before + after;
                    ret = ParsingUtil.UnEscapeWord(ret, "where", "#", "hvor");

                }
            }
            else
            {
                ret = MDX;
            }

            return ret;
        }

        /// <summary>
        /// Rewrites T-SQL whose text contains DynDim and SELECT through the ParsingUtil helpers,
        /// one UNION branch at a time.
        /// </summary>
        protected string ReplaceSQL(string SQL, string rapportID, string rapportVersion)
        {
            string ret = null;

            // Trimming and ParsingUtil.StripSQLComments happen before the DynDim test, and the
            // else branch returns this processed text, so SQL without DynDim also comes back in
            // that form.
            SQL = SQL.Trim();

            SQL = ParsingUtil.StripSQLComments(SQL);

            if (SQL.IndexOf(_DynDim) > -1 && SQL.ToUpper().IndexOf("SELECT") > -1)
            {
                // Six keywords are escaped before splitting and unescaped in the same order at the
                // end; each UnEscapeWord call uses the same word, marker and substitute as its
                // BalancedEscapeWord partner.
                SQL = ParsingUtil.BalancedEscapeWord(SQL, "where", "#", "hvor");
                SQL = ParsingUtil.BalancedEscapeWord(SQL, "from", "#", "fra");
                SQL = ParsingUtil.BalancedEscapeWord(SQL, "select", "#", "tag");
                SQL = ParsingUtil.BalancedEscapeWord(SQL, "group", "#", "gruppe");
                SQL = ParsingUtil.BalancedEscapeWord(SQL, "order", "#", "inddel");
                SQL = ParsingUtil.BalancedEscapeWord(SQL, "union", "#", "fælles");

                // Text before the first SELECT, found without regard to case, goes through
                // ReplaceDynamicInserts; the rest goes through BoxExpandedSQL and is then split at
                // UNION.
                string pre = SQL.Substring(0, SQL.ToUpper().IndexOf("SELECT"));

                SQL = ParsingUtil.BoxExpandedSQL(SQL.Substring(pre.Length), _DynDim);
                pre = ParsingUtil.ReplaceDynamicInserts(pre, _DynDim, _currentDynDims);

                // Substring(5) skips five characters, so a piece that itself starts with UNION
                // finds the next one. For 'SELECT a FROM t UNION SELECT b FROM u' the loop gives
                // 'SELECT a FROM t ' and 'UNION SELECT b FROM u', each passed to
                // ReplaceDynamicSelect and concatenated; ret starts null, and null plus a string
                // is that string.
                while (SQL.Length > 5 && SQL.Substring(5).ToUpper().IndexOf("UNION") > -1)
                {

                    string post = SQL.Substring(0, SQL.Substring(5).ToUpper().IndexOf("UNION") + 5);
                    SQL = SQL.Substring(post.Length);
                    ret += ParsingUtil.ReplaceDynamicSelect(post, _DynDim, _currentDynDims);
                }

                ret += ParsingUtil.ReplaceDynamicSelect(SQL, _DynDim, _currentDynDims);
                ret = pre + ret;
                ret = ParsingUtil.UnEscapeWord(ret, "where", "#", "hvor");
                ret = ParsingUtil.UnEscapeWord(ret, "from", "#", "fra");
                ret = ParsingUtil.UnEscapeWord(ret, "select", "#", "tag");
                ret = ParsingUtil.UnEscapeWord(ret, "group", "#", "gruppe");
                ret = ParsingUtil.UnEscapeWord(ret, "order", "#", "inddel");
                ret = ParsingUtil.UnEscapeWord(ret, "union", "#", "fælles");
            }
            else
            {
                ret = SQL;
            }
            return ret;
        }

        /// <summary>
        /// Splices the logging template into the GARRORIO dataset with the most query parameters, and
        /// adds the logging report parameters and their layout cells. It then repeats the
        /// parameter-logging line of dw_update once per dimension.
        /// </summary>
        protected void InsertloggingSQL(string rapportID,string rapportVersion)
        {
            XmlNode dataSets = _doc.SelectSingleNode("/nm:Report/nm:DataSets", _xn);
            XmlNode main = null;
            string SQLTxt = _logSQL;

            // Largest QueryParameters child count seen so far; a candidate must exceed it to be
            // chosen.
            int largestQueryParams = 0;
            //Hent datasættet med flest query parameters
            foreach (XmlNode dataSet in dataSets.SelectNodes("./nm:DataSet[not(starts-with(@Name,'DynDim'))]", _xn))
            {
                // Candidates use the GARRORIO data source, are not shared datasets and have Fields. A
                // candidate without QueryParameters is never chosen. On a tie the first dataset
                // found wins.
                if (dataSet.SelectSingleNode("./nm:Query/nm:DataSourceName[text()='GARRORIO']", _xn) != null
                    && dataSet.SelectSingleNode("./nm:SharedDataSet",_xn)==null
                    && dataSet.SelectSingleNode("./nm:Fields", _xn) != null
                )
                {
                    XmlNode queryParams = dataSet.SelectSingleNode("./nm:Query/nm:QueryParameters", _xn);
                    if (queryParams != null && largestQueryParams < queryParams.ChildNodes.Count)
                    {
                        main = dataSet;
                        largestQueryParams = queryParams.ChildNodes.Count;
                    }
                }
            }

            if (main != null)
            {

                // The main dataset's command text, already rewritten by ReplaceDataSets, replaces
                // [mainBlock]. Single quotes in the ID and version are doubled for SQL string
                // literals, so a'b becomes a''b; a null value makes String.Replace remove the
                // token.
                SQLTxt = SQLTxt.Replace("[mainBlock]", main.SelectSingleNode("./nm:Query/nm:CommandText", _xn).InnerText);
                SQLTxt = SQLTxt.Replace("[DatasetName]", ((XmlElement)main).Attributes.GetNamedItem("Name").Value);
                SQLTxt = SQLTxt.Replace("[RapportID]", rapportID == null ? null : rapportID.Replace("'", "''"));
                SQLTxt = SQLTxt.Replace("[RapportVersion]", rapportVersion == null ? null : rapportVersion.Replace("'", "''"));
                main.SelectSingleNode("./nm:Query/nm:CommandText", _xn).InnerText = SQLTxt;

                // Appending to InnerXml re-parses the element's whole content with the fragment
                // added.
                main.SelectSingleNode("./nm:Query/nm:QueryParameters", _xn).InnerXml +=
                    _logQueryParams;

                XmlNode rapParams = _doc.SelectSingleNode("/nm:Report/nm:ReportParameters", _xn);
                if (rapParams != null)
                {
                    rapParams.InnerXml += _logRapportParams;
                }
                
                int colSize = 0;
                int rowSize = 0;
                // The layout part needs a grid with CellDefinitions, which receives the logging
                // cells.
                XmlNode layout = _doc.SelectSingleNode("/nm:Report/nm:ReportParametersLayout", _xn);
                if (layout != null)
                {
                    XmlNode cellDefinitions = layout.SelectSingleNode("./nm:GridLayoutDefinition/nm:CellDefinitions", _xn);
                    if (layout.SelectSingleNode("./nm:GridLayoutDefinition", _xn) != null)
                    {
                        colSize = int.Parse(layout.SelectSingleNode("./nm:GridLayoutDefinition/nm:NumberOfColumns", _xn).InnerText);
                        rowSize = int.Parse(layout.SelectSingleNode("./nm:GridLayoutDefinition/nm:NumberOfRows", _xn).InnerText);
                    }

                    int colIndex = 0;
                    int rowIndex = 0;
                    Dictionary<int, bool> registerdValues = new Dictionary<int, bool>();
                    // The five logging cells all start at column 0 of row rowSize, the first row
                    // past the grid, and the placement loop below spreads them. Existing cells
                    // come first in document order and keep their slots; with 2 columns and 3 rows
                    // the new cells end at (0,3), (1,3), (0,4), (1,4) and (0,5), and NumberOfRows
                    // becomes 6.
                    cellDefinitions.InnerXml += "                <CellDefinition>\r\n          <ColumnIndex>0</ColumnIndex>\r\n          <RowIndex>" + rowSize.ToString() + "</RowIndex>\r\n          <ParameterName>LogRapportFolder</ParameterName>\r\n        </CellDefinition>\r\n"
                        + "          <CellDefinition>\r\n            <ColumnIndex>0</ColumnIndex>\r\n            <RowIndex>" + rowSize.ToString() + "</RowIndex>\r\n            <ParameterName>LogRapportNavn</ParameterName>\r\n          </CellDefinition>\r\n"
                        + "          <CellDefinition>\r\n            <ColumnIndex>0</ColumnIndex>\r\n            <RowIndex>" + rowSize.ToString() + "</RowIndex>\r\n            <ParameterName>LogUrl</ParameterName>\r\n          </CellDefinition>\r\n"
                        + "          <CellDefinition>\r\n            <ColumnIndex>0</ColumnIndex>\r\n            <RowIndex>" + rowSize.ToString() + "</RowIndex>\r\n            <ParameterName>LogBrugerNavn</ParameterName>\r\n          </CellDefinition>\r\n"
                        + "          <CellDefinition>\r\n            <ColumnIndex>0</ColumnIndex>\r\n            <RowIndex>" + rowSize.ToString() + "</RowIndex>\r\n            <ParameterName>LogBrugerSprog</ParameterName>\r\n          </CellDefinition>";

                    //Placerer på ubesatte steder.
                    foreach (XmlNode CurCellDef in cellDefinitions.SelectNodes("./nm:CellDefinition", _xn))
                    {
                        colIndex = int.Parse(CurCellDef.SelectSingleNode("./nm:ColumnIndex", _xn).InnerText);
                        rowIndex = int.Parse(CurCellDef.SelectSingleNode("./nm:RowIndex", _xn).InnerText);

                        if (!registerdValues.ContainsKey(colIndex + colSize * rowIndex))
                        {
                            registerdValues.Add(colIndex + colSize * rowIndex, true);
                            continue;
                        }

                        while (registerdValues.ContainsKey(colIndex + colSize * rowIndex))
                        {
                            colIndex++;
                            if (colIndex >= colSize)
                            {
                                colIndex = 0;
                                rowIndex++;
                            }
                        }
                        CurCellDef.SelectSingleNode("./nm:ColumnIndex", _xn).InnerText = ((int)colIndex).ToString();
                        CurCellDef.SelectSingleNode("./nm:RowIndex", _xn).InnerText = ((int)rowIndex).ToString();
                        layout.SelectSingleNode("./nm:GridLayoutDefinition/nm:NumberOfRows", _xn).InnerText = (rowIndex + 1).ToString();
                        registerdValues.Add(colIndex + colSize * rowIndex, true);
                    }
                }
            }
            //Del 2. Indsæt datasæt med kode til anvendtes DynDims
            XmlNode dwNewDS = null;
            // Part two works on the dataset named dw_update, if present.
            dwNewDS=dataSets.SelectSingleNode("./nm:DataSet[@Name='dw_update']", _xn);

            //Indsæt logging fra ny DW rapport til gammel DW repport.
            if (dwNewDS != null)
            {
                string lpBlock = "";
                string cmdText = dwNewDS.SelectSingleNode("./nm:Query/nm:CommandText", _xn).InnerText;
                // Split on '\r' only, so lines after the first keep their leading '\n'. The first
                // line containing System_GemRapportParameter becomes the template: in cmdText it
                // is replaced by the [LogParameterBlock] token, and lpBlock holds the line
                // followed by the token again.
                string[] lineOfSQL = cmdText.Split('\r');
                
                foreach (string curLineOfSQL in lineOfSQL)
                {
                    //Der står helt enkelt "'@LogBrugerNavn'", så der skal fjernes "'" til brug for dynamiske tabel.
                    if (curLineOfSQL.IndexOf("System_GemRapportParameter") > -1)
                    { 
                         
                        lpBlock = curLineOfSQL + "\r\n[LogParameterBlock]";
                        cmdText = cmdText.Replace(curLineOfSQL,"[LogParameterBlock]");
                        lpBlock = lpBlock.Replace("'@LogBrugerNavn'", "@LogBrugerNavn");
                        lpBlock = lpBlock.Replace("'@LogAfviklingstidspunkt'", "@LogAfviklingstidspunkt");
                        break;
                    }
                }
                
                // Only when dw_update has the query parameter @datasaetID_værdier is cmdText
                // written back; otherwise the dataset stays as it was.
                if (dwNewDS.SelectSingleNode("./nm:Query/nm:QueryParameters/nm:QueryParameter[@Name='@datasaetID_værdier']", _xn) != null)
                {
                    foreach (string curDyndim in _currentDynDims)
                    {
                        // Each name replaces the token with the template line for that name plus a
                        // new token, so with [A, B] the line appears for A, then for B; the last
                        // token is then removed. If no line matched, lpBlock is empty and the text
                        // is unchanged.
                        cmdText = cmdText.Replace("[LogParameterBlock]",lpBlock.Replace(_DynDim,curDyndim));
                    }
                    cmdText = cmdText.Replace("[LogParameterBlock]", "");
                    dwNewDS.SelectSingleNode("./nm:Query/nm:CommandText", _xn).InnerText = cmdText;
                }
            }
        }
        
        /// <summary>
        /// True only when the named dataset's DataSourceName text is exactly LDVOLAP. The name is
        /// put inside single quotes in the XPath, and an unknown name leaves the inner lookup on
        /// null, which throws.
        /// </summary>
        protected bool isOLAPDataSet(string datasetName)
        {
            XmlNode DS = _doc.SelectSingleNode("/nm:Report/nm:DataSets", _xn);
            XmlNode DataSourceName = DS.SelectSingleNode("./nm:DataSet[(@Name='" + datasetName + "')]", _xn).SelectSingleNode("./nm:Query/nm:DataSourceName", _xn);
            if (DataSourceName != null && DataSourceName.InnerText != "" && DataSourceName.InnerText == "LDVOLAP")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Expands datasets in three groups and then adds logging. Datasets whose Name starts with
        /// DynDim and those starting with DimDynDimDynDim are cloned per name; every dataset not
        /// starting with DynDim, renamed clones included, then has its DynDim fields and query
        /// parameters expanded and its command text rewritten as MDX or SQL.
        /// </summary>
        protected void ReplaceDataSets(string rapportID, string rapportVersion)
        {
            XmlNode DataSets = _doc.SelectSingleNode("/nm:Report/nm:DataSets", _xn);

            foreach (string currentDynDim in _currentDynDims)
            {
                foreach (XmlNode dataSet in DataSets.SelectNodes("./nm:DataSet[starts-with(@Name,'DynDim')]", _xn))
                {
                    if (_currentDynDims.LastIndexOf(currentDynDim) != _currentDynDims.Count - 1)
                    {
                        DataSets.InsertAfter(dataSet.CloneNode(true), dataSet);
                    }

                    XmlNode DynCommandText = dataSet.SelectSingleNode("./nm:Query/nm:CommandText", _xn);
                    // BoxExpandedSQL runs before the rename, while the text still holds DynDim; an
                    // empty command text is left alone.
                    if (DynCommandText.InnerText.Trim() != "")
                    {
                        DynCommandText.InnerText = ParsingUtil.BoxExpandedSQL(DynCommandText.InnerText, _DynDim);
                    }
                    ReplaceRecursive(dataSet, currentDynDim);

                }
            }
            //dim datasets
            foreach (string currentDynDim in _currentDynDims)
            {
                foreach (XmlNode dataSet in DataSets.SelectNodes("./nm:DataSet[starts-with(@Name,'DimDynDimDynDim')]", _xn))
                {
                    if (_currentDynDims.LastIndexOf(currentDynDim) != _currentDynDims.Count - 1)
                    {
                        DataSets.InsertAfter(dataSet.CloneNode(true), dataSet);
                    }

                    XmlNode DynCommandText = dataSet.SelectSingleNode("./nm:Query/nm:CommandText", _xn);
                    // For a name of type 0 the [Dim_DynDim].[Dim_DynDim] pair is collapsed to
                    // [Dim_DynDim].[DynDim] before ReplaceRecursive turns both remaining parts
                    // into the name.
                    if (DynCommandText.InnerText.Trim() != "" && (int)_dimTypes[currentDynDim] == 0)
                    {
                        DynCommandText.InnerText = DynCommandText.InnerText.Replace("[Dim_DynDim].[Dim_DynDim]", "[Dim_DynDim].[DynDim]");
                    }
                    ReplaceRecursive(dataSet, currentDynDim);

                }
            }

            //GARRORIO datasets
            foreach (XmlNode dataSet in DataSets.SelectNodes("./nm:DataSet[not(starts-with(@Name,'DynDim'))]", _xn))
            {
                XmlNode Fields = dataSet.SelectSingleNode("./nm:Fields", _xn);

                // Fields and command text are handled only for datasets with Fields; the query
                // parameters further down are expanded for every dataset.
                if (Fields != null)
                {
                    foreach (string currentDynDim in _currentDynDims)
                    {

                        foreach (XmlNode curField in Fields.SelectNodes("./nm:Field[starts-with(@Name,'DynDim')]", _xn))
                        {
                            if (_currentDynDims.LastIndexOf(currentDynDim) != _currentDynDims.Count - 1)
                            {
                                Fields.InsertAfter(curField.CloneNode(true), curField);
                            }
                            ReplaceRecursive(curField, currentDynDim);
                        }

                    }
                    XmlNode DataSourceName = dataSet.SelectSingleNode("./nm:Query/nm:DataSourceName", _xn);
                    XmlNode CommandText = dataSet.SelectSingleNode("./nm:Query/nm:CommandText", _xn);
                    // Datasets on the LDVOLAP source take the MDX chain; any other dataset with
                    // non-empty text goes through ReplaceSQL.
                    if (DataSourceName != null && DataSourceName.InnerText != "" && DataSourceName.InnerText == "LDVOLAP")
                    {
                        if (CommandText.InnerText.Trim() != "")
                        {
                            CommandText.InnerText = ReplaceMDX(CommandText.InnerText, rapportID, rapportVersion);
                        }
                    }
                    else if (CommandText != null && CommandText.InnerText.Trim() != "")
                    {

                        CommandText.InnerText = ReplaceSQL(CommandText.InnerText, rapportID, rapportVersion);

                    }
                }
                //QueryParameters of QueryParameters bruges til GARRORIO og MDX (queries)
                XmlNode QueryParameters = dataSet.SelectSingleNode("./nm:Query/nm:QueryParameters", _xn);
                if (QueryParameters != null)
                {
                    foreach (string currentDynDim in _currentDynDims)
                    {

                        foreach (XmlNode curField in QueryParameters.SelectNodes("./nm:QueryParameter[contains(@Name,'DynDim')]", _xn))
                        {
                            if (_currentDynDims.LastIndexOf(currentDynDim) != _currentDynDims.Count - 1)
                            {
                                QueryParameters.InsertAfter(curField.CloneNode(true), curField);
                            }
                            ReplaceRecursive(curField, currentDynDim);
                        }
                        foreach (XmlNode curField in QueryParameters.SelectNodes("./nm:QueryParameter[contains(@Name,'DimDynDimDynDim')]", _xn))
                        {
                            if (_currentDynDims.LastIndexOf(currentDynDim) != _currentDynDims.Count - 1)
                            {
                                QueryParameters.InsertAfter(curField.CloneNode(true), curField);
                            }
                            ReplaceRecursive(curField, currentDynDim);
                        }
                    }

                }
            }

            // Logging comes last, so it splices in the rewritten command text and adds the logging
            // report parameters before ReplaceReportParamTablx lists the parameters.
            InsertloggingSQL(rapportID, rapportVersion);

        }

        /// <summary>
        /// Fixer datasets i forhold til BI-201608-DEFECT-014
        /// </summary>
        protected void FixDataSets()
        {
            // Per dataset, renames query parameters whose name is a prefix, ignoring case, of
            // another parameter's name, so the shorter name no longer prefixes the longer. With
            // @Area and @AreaName at positions 0 and 1, @Area becomes @zZ0_Area in QueryParameters
            // and in the command text, while @AreaName stays.
            foreach (XmlNode curDs in _doc.SelectSingleNode("/nm:Report/nm:DataSets", _xn).SelectNodes("./nm:DataSet", _xn))
            {
                string dsName = curDs.Attributes["Name"].Value;
                List<string> parameterList = new List<string>();
                Dictionary<string, string> replaceDic = new Dictionary<string, string>();

                string replaceParam = string.Empty;
                XmlNode queryParams = curDs.SelectSingleNode("./nm:Query/nm:QueryParameters", _xn);
                if (queryParams != null)
                {
                    //Lav liste over parametre
                    foreach (XmlNode curField in queryParams.SelectNodes("./nm:QueryParameter", _xn))
                    {
                        string paramName = curField.Attributes["Name"].Value;
                        parameterList.Add(paramName);
                    }

                    // Evaluer om de er statring with hinanden, Hvis så tjekker om de slutter med logisk operator 
                    foreach (XmlNode curField in queryParams.SelectNodes("./nm:QueryParameter", _xn))
                    {
                        string paramName = curField.Attributes["Name"].Value;
                        replaceParam = string.Empty;                    
                        foreach (string curParam in parameterList)
                        {
                            // StartsWith here ignores case, so @area also counts as a prefix of
                            // @AreaName; identical names do not count, since the test skips equal
                            // strings.
                            if (paramName != curParam && curParam.StartsWith(paramName, StringComparison.InvariantCultureIgnoreCase))
                            {
                                replaceParam = paramName;
                                break;
                            }
                        }
                        if (replaceParam != string.Empty && !replaceDic.ContainsKey(replaceParam))
                        {
                            int index = parameterList.IndexOf(replaceParam); 
                            // The first character is dropped and @ put back, so the key equals the
                            // parameter's name only when it starts with @. index is its position
                            // in the list, which keeps the new names distinct.
                            replaceParam = replaceParam.Remove(0, 1);
                            replaceDic.Add("@" + replaceParam, "@zZ" + index + "_" + replaceParam);
                        }
                    }

                    //Skider det ind i binding dokumentet. 
                    foreach (string curKey in replaceDic.Keys)
                    {
                        // The parameter is found by the key inside single quotes and renamed; each
                        // renaming is written to the console.
                        queryParams.SelectSingleNode("./nm:QueryParameter[@Name = '"+curKey+"']", _xn).Attributes["Name"].Value = replaceDic[curKey];
                        System.Console.WriteLine("Erstatter " + curKey + " med " + replaceDic[curKey]+ " på ds:" +dsName);
                    }

                    //Erstat de rigtige steder i Sql Skriptet, 
                    if (replaceDic.Count > 0)
                    {
                        XmlNode cmdText = curDs.SelectSingleNode("./nm:Query/nm:CommandText", _xn);
                        cmdText.InnerText =  ReplaceSnabelAParams(cmdText.InnerText, replaceDic);
                    }
                }
            }
            
       }

        /// <summary>
        /// Evaluer om de er statring with hinanden, Hvis så tjekker om de slutter med logisk operator 
        /// </summary>
        /// <param name="tsql"></param>
        /// <param name="replaceDic"></param>
        /// <returns></returns>
        protected string ReplaceSnabelAParams(string tsql, Dictionary<string, string> replaceDic)
        {
            string returnTsql = string.Empty;
            // Split on '@' so each piece after the first starts right after an @. A piece is
            // renamed only when it starts with a key and the key is followed by the end of the
            // piece or by a character that is not a letter, digit or underscore. With key @Area,
            // '@Area)' becomes '@zZ0_Area)' while '@AreaName' is kept. This key test is
            // case-sensitive, and the first matching key in the dictionary's enumeration order
            // wins.
            string[] replaceSplit = tsql.Split('@');

            int curIndex = 0;
            foreach (string replaceStr in replaceSplit)
            {
                if (curIndex == 0)
                {
                    returnTsql += replaceStr;
                }
                else
                {
                    string fullCurrent = "@" + replaceStr;
                    foreach (string curKey in replaceDic.Keys)
                    {
                        if (fullCurrent.StartsWith(curKey))
                        {
                            if (fullCurrent.Length == curKey.Length)
                            {
                                fullCurrent = replaceDic[curKey];
                                break;
                            }
                            char nextChar = fullCurrent.Substring(curKey.Length, 1).ToCharArray()[0];
                            if (!Char.IsLetterOrDigit(nextChar) && nextChar != '_')
                            {
                                fullCurrent = replaceDic[curKey] + fullCurrent.Substring(curKey.Length, fullCurrent.Length - curKey.Length);
                                break;
                            }
                        }                       
                    }                    
                    returnTsql += fullCurrent;
                }
                curIndex++;
            }
            return returnTsql;
        }
        
        /// <summary>
        /// Runs the dynamic tablix copies first, then tablix expansion with corners, drillthrough
        /// parameters and matrices, with two progress reports between them.
        /// </summary>
        protected void ReplaceReportItems()
        {
            ReplaceDynTablx();
            ReportProgressEvent((decimal)0.23);

            ReplaceReportTablx();

            ReportProgressEvent((decimal)0.26);

            ReplaceDrillthrough();
            ReplaceReportMatrix();
        }

        protected void ReplaceReportList()
        {
            // Ikke suppoteret
        }

        protected void ReplaceReportGraph()
        {
            //Ikke supporteret
        }

        /// <summary>
        /// Handles a tablix that matches XpathCheck_TableLike and has a DynDim textbox value: row
        /// hierarchy groups are nested per name, column hierarchy groups repeated side by side, and
        /// the DynDim corner cell repeated in each corner row.
        /// </summary>
        protected void ReplaceReportCornerTablx(XmlNode tableNode)
        {
            if (tableNode.SelectSingleNode(XpathCheck_TableLike, _xn) != null && tableNode.SelectNodes(".//nm:Textbox//nm:Value[contains(text(),'DynDim')]", _xn).Count > 0)
            {
                //Row hierarchi
                XmlNode rowHierarchy = tableNode.SelectSingleNode(".//nm:TablixRowHierarchy/.", _xn);
                if (rowHierarchy != null)
                {
                    foreach (XmlNode tablixMemberWithGroup in rowHierarchy.SelectNodes(".//nm:TablixMembers/nm:TablixMember/nm:Group[contains(@Name ,'DynDim')]", _xn))
                    {
                        if (tablixMemberWithGroup.InnerXml.Contains(_DynDim))
                        {
                            XmlNode curTablixMember = tablixMemberWithGroup.ParentNode;
                            foreach (string currentDynDim in _currentDynDims)
                            {
                                // The parent TablixMembers is cloned before the rename, so the
                                // clone still holds DynDim. For names other than the last it is
                                // placed inside the current member after its TablixHeader and the
                                // loop steps into it, nesting the groups: [A, B, C] gives A
                                // containing B containing C.
                                XmlNode clone = curTablixMember.ParentNode.CloneNode(true);
                                ReplaceRecursive(curTablixMember, currentDynDim);

                                if (_currentDynDims.LastIndexOf(currentDynDim) != _currentDynDims.Count - 1)
                                {
                                    XmlNode tablixHeader = curTablixMember.SelectSingleNode("./nm:TablixHeader", _xn);
                                    curTablixMember.InsertAfter(clone, tablixHeader);
                                }
                                curTablixMember = clone.SelectSingleNode("./nm:TablixMember", _xn);
                            }
                        }
                    }
                }

                //kolonne hierarchi
                XmlNode columnHierarchy = tableNode.SelectSingleNode(".//nm:TablixColumnHierarchy", _xn);
                if (columnHierarchy != null)
                {
                    // Column groups are cloned as next siblings, so the names end up side by side
                    // in list order.
                    foreach (string currentDynDim in _currentDynDims)
                    {
                        // Members are looked up under the column hierarchy found here.
                        foreach (XmlNode tablixMemberWithGroup in columnHierarchy.SelectNodes("./nm:TablixMembers/nm:TablixMember/nm:Group[contains(@Name ,'DynDim')]", _xn))
                        {
                            if (tablixMemberWithGroup.InnerXml.Contains(_DynDim))
                            {
                                XmlNode curTablixMember = tablixMemberWithGroup.ParentNode;

                                if (_currentDynDims.LastIndexOf(currentDynDim) != _currentDynDims.Count - 1)
                                {
                                    curTablixMember.ParentNode.InsertAfter(curTablixMember.CloneNode(true), curTablixMember);
                                }
                                ReplaceRecursive(curTablixMember, currentDynDim);

                            }
                        }
                    }
                }

                //tableix corner.

                XmlNode cornerParent = tableNode.SelectSingleNode(".//nm:TablixCorner", _xn);
                if (cornerParent != null)
                {
                    //find index.
                    int indexOfDynDim = -1;
                    // Finds the 1-based position of the first corner cell holding a DynDim value,
                    // scanning rows until one has such a cell.
                    foreach (XmlElement curCornerRow in cornerParent.SelectNodes("./nm:TablixCornerRows/nm:TablixCornerRow", _xn))
                    {
                        indexOfDynDim = -1;
                        int cureColDynDimCell = 0;
                        foreach (XmlElement cornerCell in curCornerRow.SelectNodes("./nm:TablixCornerCell", _xn))
                        {
                            cureColDynDimCell++;
                            if (cornerCell.SelectNodes(XpathCheck_DynDimCell, _xn).Count > 0)
                            {
                                indexOfDynDim = cureColDynDimCell;
                                break;
                            }
                        }

                        if (indexOfDynDim > 0)
                        {
                            break;
                        }
                    }

                    if (indexOfDynDim > -1)
                    {
                        //skriv ud.
                        foreach (string currentDynDim in _currentDynDims)
                        {
                            // For each name the cell at indexOfDynDim in every corner row is
                            // cloned after itself unless the name is last, and its textboxes
                            // renamed; indexOfDynDim then moves one to the right onto that clone
                            // for the next name.
                            foreach (XmlNode curCornerRow in cornerParent.SelectNodes("./nm:TablixCornerRows/nm:TablixCornerRow", _xn))
                            {
                                XmlNode cornerTargetCell = curCornerRow.SelectSingleNode("./nm:TablixCornerCell[" + indexOfDynDim + "]", _xn);
                                if (_currentDynDims.LastIndexOf(currentDynDim) != _currentDynDims.Count - 1)
                                {
                                    cornerTargetCell.ParentNode.InsertAfter(cornerTargetCell.CloneNode(true), cornerTargetCell);
                                }

                                foreach (XmlNode cornerTargetTextbox in cornerTargetCell.SelectNodes(XpathAny_Textbox, _xn))
                                {
                                    cornerTargetTextbox.Attributes.GetNamedItem("Name").Value = cornerTargetTextbox.Attributes.GetNamedItem("Name").Value.Replace(_DynDim, currentDynDim);
                                    // GetNextUniqueName strips the trailing digits and appends the
                                    // next free number, which keeps textbox names unique across
                                    // clones; rd:DefaultName follows the new name.
                                    cornerTargetTextbox.Attributes.GetNamedItem("Name").Value = GetNextUniqueName(cornerTargetTextbox.Attributes.GetNamedItem("Name").Value);
                                    if (cornerTargetTextbox.SelectSingleNode("./rd:DefaultName", _xn) != null)
                                    {
                                        cornerTargetTextbox.SelectSingleNode("./rd:DefaultName", _xn).InnerText = cornerTargetTextbox.Attributes.GetNamedItem("Name").Value;
                                    }
                                    if (cornerTargetTextbox.SelectSingleNode(XpathTextbox_Value, _xn).InnerText != "")
                                    {
                                        cornerTargetTextbox.SelectSingleNode(XpathTextbox_Value, _xn).InnerText = cornerTargetTextbox.SelectSingleNode(XpathTextbox_Value, _xn).InnerText.Replace(_DynDim, currentDynDim);
                                    }
                                }
                            }
                            indexOfDynDim++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Expands Matrix items directly under the body that hold a DynDim textbox value and whose
        /// Name does not end in DynDim: row and column groupings are repeated per name and the
        /// DynDim corner textboxes are repeated side by side.
        /// </summary>
        protected virtual void ReplaceReportMatrix()
        {
            foreach (XmlNode matrix in _doc.SelectNodes("/nm:Report/nm:Body/nm:ReportItems/nm:Matrix/.", _xn))
            {
                if (!(matrix.Attributes.GetNamedItem("Name").Value.ToString().EndsWith(_DynDim))
                    && matrix.SelectNodes(".//nm:ReportItems/nm:Textbox/nm:Value[contains(text(),'DynDim')]", _xn).Count > 0)
                {

                    //RowGroupings.
                    XmlNode RowGroupings = matrix.SelectSingleNode(".//nm:RowGroupings", _xn);
                    if (RowGroupings != null)
                    {
                        foreach (string dynDimName in _currentDynDims)
                        {
                            foreach (XmlNode RowGrouping in RowGroupings.SelectNodes("./nm:RowGrouping", _xn))
                            {
                                if (RowGrouping.InnerXml.Contains(_DynDim))
                                {
                                    if (_currentDynDims.LastIndexOf(dynDimName) != _currentDynDims.Count - 1)
                                    {
                                        RowGroupings.InsertAfter(RowGrouping.CloneNode(true), RowGrouping);
                                    }
                                    ReplaceRecursive(RowGrouping, dynDimName);
                                }
                            }
                        }
                    }
                    //ColGroupings.
                    XmlNode ColumnGroupings = matrix.SelectSingleNode(".//nm:ColumnGroupings", _xn);
                    if (ColumnGroupings != null)
                    {
                        foreach (string dynDimName in _currentDynDims)
                        {
                            foreach (XmlNode ColumnGrouping in ColumnGroupings.SelectNodes("./nm:ColumnGrouping", _xn))
                            {
                                if (ColumnGrouping.InnerXml.Contains(_DynDim))
                                {
                                    if (_currentDynDims.LastIndexOf(dynDimName) != _currentDynDims.Count - 1)
                                    {
                                        ColumnGroupings.InsertAfter(ColumnGrouping.CloneNode(true), ColumnGrouping);
                                    }
                                    ReplaceRecursive(ColumnGrouping, dynDimName);
                                }
                            }
                        }
                    }
                    //corner.
                    XmlNode corner = matrix.SelectSingleNode(".//nm:Corner/nm:ReportItems/nm:Rectangle", _xn);
                    if (corner != null)
                    {
                        XmlNode rects = corner.SelectSingleNode("./nm:ReportItems", _xn);
                        foreach (string dynDimName in _currentDynDims)
                        {
                            foreach (XmlNode rect in rects.SelectNodes("./nm:Textbox", _xn))
                            {
                                if (rect.InnerXml.Contains(_DynDim))
                                {
                                    if (_currentDynDims.LastIndexOf(dynDimName) != _currentDynDims.Count - 1)
                                    {
                                        // The clone must sit one width to the right: the
                                        // original's Left is set to Left + Width, the clone is
                                        // copied with that value, and the original's Left is
                                        // restored. With Left 1.0cm and Width 2.5cm the clone gets
                                        // 3.5cm; the next name works on that clone, whose own
                                        // clone gets 6.0cm.
                                        decimal currentLeft = cmTodecimal(rect.SelectSingleNode("./nm:Left", _xn).InnerText);
                                        decimal width = cmTodecimal(rect.SelectSingleNode("./nm:Width", _xn).InnerText);
                                        decimal newLeftTotal = currentLeft + width;
                                        rect.SelectSingleNode("./nm:Left", _xn).InnerText = decimalToCm(newLeftTotal);

                                        rects.InsertAfter(rect.CloneNode(true), rect);
                                        rect.SelectSingleNode("./nm:Left", _xn).InnerText = decimalToCm(currentLeft);
                                    }
                                    ReplaceRecursive(rect, dynDimName);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For drillthrough parameters named exactly DynDim, each name but the last gets a deep
        /// copy inserted before the template and renamed, and the last name renames the template.
        /// With [A, B, C] the order is A, B, C, with C where the template stood.
        /// </summary>
        protected virtual void ReplaceDrillthrough()
        {
            foreach (XmlNode drillthrough in _doc.SelectNodes("//nm:Drillthrough/.", _xn))
            {
                XmlNode paraDynDim = drillthrough.SelectSingleNode("./nm:Parameters/nm:Parameter[@Name='DynDim']", _xn);
                XmlNode newDynDim = null;

                if (paraDynDim != null)
                {
                    foreach (string currentDynDim in _currentDynDims)
                    {
                        if (paraDynDim != null)
                        {
                            if (_currentDynDims.LastIndexOf(currentDynDim) != _currentDynDims.Count - 1)
                            {
                                newDynDim = paraDynDim.Clone();
                                paraDynDim.ParentNode.InsertBefore(newDynDim, paraDynDim);
                            }
                            else
                            {
                                newDynDim = paraDynDim;
                            }
                            ReplaceRecursive(newDynDim, currentDynDim);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the 1-based column at which a cell ends: i plus its ColSpan, or plus 1 without
        /// one. Cells spanning 1, 2 and 1 columns end at 1, 3 and 4.
        /// </summary>
        protected virtual int CalcCellIndexWidth(XmlNode ColSpan, int i)
        {
            int currentCellIndexInTablx = i;
            if (ColSpan == null)
            {
                currentCellIndexInTablx++;
            }
            else
            {
                currentCellIndexInTablx += int.Parse(ColSpan.InnerText);
            }
            return currentCellIndexInTablx;
        }

        /// <summary>
        /// Returns the end column of the first cell holding a DynDim textbox value, in the first
        /// row that has one, or -1 when none does. With spans 1 and 2 and DynDim in the second cell
        /// the result is 3.
        /// </summary>
        protected int CalcIndexColumn(XmlNode tableNode)
        {
            int searchIndex = -1;
            //han firndet row med dynDim.
            foreach (XmlElement curCell in tableNode.SelectNodes(XpathTablx_Row, _xn))
            {
                int curCellIndex = 0;
                foreach (XmlElement cell in curCell.SelectNodes(XpathRow_Cell, _xn))
                {
                    XmlNode ColSpanNode = cell.SelectSingleNode(XpathCell_Colspan, _xn);
                    curCellIndex = CalcCellIndexWidth(ColSpanNode, curCellIndex);

                    if (cell.SelectNodes(XpathCheck_DynDimCell, _xn).Count > 0)
                    {
                        searchIndex = curCellIndex;
                        break;
                    }
                }
                if (searchIndex > 0)
                {
                    break;
                }
            }
            return searchIndex;
        }

        /// <summary>
        /// In each row, walks the cells to the one ending exactly at copyColumnIndex; a row in
        /// which a wider cell spans across that column is skipped. The found cell is cloned after
        /// itself unless dynDimName is last, then its textboxes get unique names and their values
        /// the name.
        /// </summary>
        protected void ReplaceTablxRows(XmlNode tableNode,int copyColumnIndex, string dynDimName)
        {
            foreach (XmlNode curRow in tableNode.SelectNodes(XpathTablx_Row, _xn))
            {
                XmlNode foundNode = null;
                int cureIndexWidth = 0;
                foreach (XmlNode curCell in curRow.SelectNodes(XpathRow_Cell, _xn))
                {
                    XmlNode ColSpanNode = curCell.SelectSingleNode(XpathCell_Colspan, _xn);
                    cureIndexWidth = CalcCellIndexWidth(ColSpanNode, cureIndexWidth);
                    if (cureIndexWidth == copyColumnIndex)
                    {
                        foundNode = curCell;
                        break;
                    }
                    else if (cureIndexWidth > copyColumnIndex)
                    {
                        break;
                    }
                }
                if (cureIndexWidth == copyColumnIndex)
                {
                    if (_currentDynDims.LastIndexOf(dynDimName) != _currentDynDims.Count - 1)
                    {
                        foundNode.ParentNode.InsertAfter(foundNode.CloneNode(true), foundNode);
                    }

                    foreach (XmlNode curTextbox in foundNode.SelectNodes(XpathAny_Textbox, _xn))
                    {
                        curTextbox.Attributes.GetNamedItem("Name").Value = curTextbox.Attributes.GetNamedItem("Name").Value.Replace(_DynDim, dynDimName);
                        curTextbox.Attributes.GetNamedItem("Name").Value = GetNextUniqueName(curTextbox.Attributes.GetNamedItem("Name").Value);

                        if (curTextbox.SelectSingleNode("./rd:DefaultName", _xn) != null)
                        {
                            curTextbox.SelectSingleNode("./rd:DefaultName", _xn).InnerText = curTextbox.Attributes.GetNamedItem("Name").Value;
                        }

                        if (curTextbox.SelectSingleNode(XpathTextbox_Value, _xn).InnerText != "")
                        {
                            curTextbox.SelectSingleNode(XpathTextbox_Value, _xn).InnerText = curTextbox.SelectSingleNode(XpathTextbox_Value, _xn).InnerText.Replace(_DynDim, dynDimName);
                        }
                    }

                }
            }
        }

        protected void ReplaceTablxColumns(XmlNode tableNode, int copyColumnIndex, string dynDimName)
        {
            foreach (XmlNode curTablx in tableNode.SelectNodes(XpathTablx_Columns, _xn))
            {

                //Replace i columns.
                XmlNode foundColumn = curTablx.SelectSingleNode(XpathColumns_Column + "[" + copyColumnIndex.ToString() + "]", _xn);


                // The TablixColumn at the 1-based copyColumnIndex is cloned after itself unless
                // the name is last, keeping the column widths in step with the cells cloned in
                // ReplaceTablxRows.
                if (_currentDynDims.LastIndexOf(dynDimName) != _currentDynDims.Count - 1)
                {
                    curTablx.InsertAfter(foundColumn.CloneNode(true), foundColumn);
                }

                ReplaceRecursive(foundColumn, dynDimName);
            }
        }

        /// <summary>
        /// For each tablix with a TablixMember named TablexColumnHeader, finds the DynDim column
        /// and expands cells, column widths and column hierarchy leaves together. copyColumnIndex
        /// advances by one per name so the next name works on the clone just placed to the right:
        /// with the DynDim column at 3 and [A, B], A stays at 3 and B is at 4.
        /// </summary>
        protected void ReplaceReportTablx()
        {
            //Den skal gennemløbe alle tablx, for at se om den skal nyde noget med en dyndim i sig.

            /*för tablx spørge om 
             * udføre en recursiv funktion på header
             * spørge på tablxROW. hvor dyndim kolonnen står.
             * derefter kopiere den.
             * og indsætte den i samme rækkefølge som for dyndimmen.
             */
            foreach (XmlNode curTablx in _doc.SelectNodes(XpathTablxs, _xn))
            {
                //Nye Serveres opdagelser (ikke nævnt ssr 2005) Kan have en hierkai.
                if (curTablx.SelectNodes(XpathCheck_Header, _xn).Count > 0)
                {
                    int copyColumnIndex = CalcIndexColumn(curTablx);

                    if (copyColumnIndex > -1)
                    {
                        foreach (string dynDimName in _currentDynDims)
                        {
                            ReplaceTablxRows(curTablx, copyColumnIndex, dynDimName);
                            ReplaceTablxColumns(curTablx, copyColumnIndex, dynDimName);
                            TablixColumnHierarchy(curTablx,dynDimName, copyColumnIndex);
                            copyColumnIndex++;
                        }
                    }
                }


                // The corner step runs whether or not the header check above matched.
                if (curTablx.SelectSingleNode(XpathCheck_TableLike, _xn) != null)
                {
                    //så skal der skrives ud i header.
                    ReplaceReportCornerTablx(curTablx);
                }
            }
        }
        
        /// <summary>
        /// Leaf members of the column hierarchy, those with no child TablixMembers, line up with
        /// body columns, so index - 1 picks the leaf for the 1-based column. XmlNodeList returns
        /// null for an index past its end, which the check below handles.
        /// </summary>
        protected void TablixColumnHierarchy(XmlNode tableNode, string dynDimName, int index)
        {
            XmlNode foundTablixMemberNoHierki = tableNode.SelectNodes("./nm:TablixColumnHierarchy//nm:TablixMember[not(nm:TablixMembers)]", _xn)[index-1];
            if (foundTablixMemberNoHierki != null)
            {
                if (_currentDynDims.LastIndexOf(dynDimName) != _currentDynDims.Count - 1)
                {
                    foundTablixMemberNoHierki.ParentNode.InsertAfter(foundTablixMemberNoHierki.CloneNode(true), foundTablixMemberNoHierki);
                }
                ReplaceRecursive(foundTablixMemberNoHierki, dynDimName);
            }
        }

        #region Tablix row hirarchy
        /// <summary>
        /// Leder efter in Tablix rad hierarci og kloner vores elemtn.
        /// </summary>
        /// <param name="tableNode"></param>
        /// <param name="clone"></param>
        /// <param name="rowNode"></param>
        protected void CloneTablixRowHierarchyMember(XmlNode tableNode, bool clone, XmlNode rowNode)
        {
            // The row's 1-based position is one plus the count of its preceding siblings. The row
            // hierarchy leaf at that position is cloned after itself when clone is true, so leaves
            // stay matched to body rows; nothing happens when there are fewer leaves.
            int index = 1;
            for (XmlNode curRow = rowNode.PreviousSibling; curRow != null; curRow = curRow.PreviousSibling)
            {
                index ++;
            }
            XmlNodeList tablixMemberList = tableNode.SelectNodes("./nm:TablixRowHierarchy//nm:TablixMember[not(nm:TablixMembers)]", _xn);
            if (tablixMemberList.Count > index-1)
            {
                XmlNode tablixMember = tablixMemberList[index - 1];
                if (clone)
                {

                    tablixMember.ParentNode.InsertAfter(tablixMember.CloneNode(true), tablixMember);
                }
            }
        }
        /// <summary>
        /// Counterpart of the clone above: removes the row hierarchy leaf at a 1-based index, and
        /// does nothing when the index is past the last leaf.
        /// </summary>
        protected void RemoveTablixRowHierarchyMember(XmlNode tableNode, int index)
        {
            XmlNodeList tablixMemberList = tableNode.SelectNodes("./nm:TablixRowHierarchy//nm:TablixMember[not(nm:TablixMembers)]", _xn);
            if (tablixMemberList.Count > index - 1)
            {
                XmlNode tablixMember = tablixMemberList[index - 1];
                tablixMember.ParentNode.RemoveChild(tablixMember);
            }
        }
        #endregion 

        /// <summary>
        /// Returns the stem of itemType, trailing digits removed, followed by a number one higher
        /// than any already used. With Textbox3 and Textbox7 in the document,
        /// GetNextUniqueName("Textbox12") returns Textbox8 and a second call Textbox9. After the
        /// first scan only the cache is counted up, so names added later by other means are not
        /// seen.
        /// </summary>
        protected string GetNextUniqueName(string itemType)
        {
            int suffix = 0;
            
            itemType = System.Text.RegularExpressions.Regex.Replace(itemType, @"\d+$", "", System.Text.RegularExpressions.RegexOptions.Singleline);
            if (_uniqueNameIndex.ContainsKey(itemType))
            {
                suffix = (int)_uniqueNameIndex[itemType];
            }            
            else
            {
                //Henter type Elementer.
                _uniqueNameIndex.Add(itemType, suffix);
                // translate upper-cases the stem's characters in each Name so starts-with works
                // without regard to case; the regex then counts only names that are the stem
                // followed by digits alone.
                foreach (XmlNode n in _doc.SelectNodes(@"//*[starts-with(translate(@Name,'" + itemType.ToLower() + @"','" + itemType.ToUpper() + @"'),'" + itemType.ToUpper() + @"')]", _xn))
                {
                    string curNodeName = n.Attributes.GetNamedItem("Name").Value;
                    if (System.Text.RegularExpressions.Regex.IsMatch(curNodeName, "^" + itemType + @"\d+$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline))
                    {
                        curNodeName = System.Text.RegularExpressions.Regex.Replace(curNodeName, "^" + itemType, "", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                        suffix = Math.Max(int.Parse(curNodeName),suffix);
                    }
                }
            }

            _uniqueNameIndex[itemType] = ++suffix;
            return itemType + suffix.ToString();
        }
        
        /// <summary>
        /// Formats with at least one and at most six decimals and a cm suffix; a comma decimal
        /// separator from the current culture becomes a point. 3 gives 3.0cm and 2.125 gives
        /// 2.125cm.
        /// </summary>
        protected string decimalToCm(decimal decimalValue)
        {
            return (decimalValue.ToString("0.0#####") + "cm").Replace(",", ".");
        }
        /// <summary>
        /// Removes cm and parses with en-US number rules, so 2.5cm gives 2.5. A length in any other
        /// unit keeps its suffix and fails to parse.
        /// </summary>
        protected decimal cmTodecimal(string cmValue)
        {
            System.Globalization.CultureInfo uk = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
            return decimal.Parse(cmValue.Replace("cm",""), uk.NumberFormat);
        }

        /// <summary>
        /// Repeats the first tablix matching XpathDynamicTablx once per name, stacked vertically.
        /// Copies for every name but the last are inserted before the template, and the last name
        /// reuses the template itself.
        /// </summary>
        protected void ReplaceDynTablx()
        {
            XmlNode templateDynTablx = _doc.SelectSingleNode(XpathDynamicTablx, _xn);
            XmlNode newNode = null;

            if (templateDynTablx != null)
            {
                decimal topPos = 0.0m;
                decimal Height = 0.0m;

                foreach (string currentDynDim in _currentDynDims)
                {
                    decimal curH = 0.0m;
                    if (templateDynTablx != null)
                    {

                        if (_currentDynDims.LastIndexOf(currentDynDim) != _currentDynDims.Count - 1)
                        {
                            newNode = templateDynTablx.Clone();
                            templateDynTablx.ParentNode.InsertBefore(newNode, templateDynTablx);
                        }
                        else
                        {
                            newNode = templateDynTablx;
                        }


                        // Only Dyn in the tablix Name is replaced, so DynTablix1 with Region
                        // becomes RegionTablix1.
                        newNode.Attributes.GetNamedItem("Name").Value = newNode.Attributes.GetNamedItem("Name").Value.Replace("Dyn", currentDynDim);
                        
                        //Textbox.
                        foreach (XmlNode curTextBox in newNode.SelectNodes(".//nm:Textbox", _xn))
                        {
                            // Textbox, group and toggle names without DynDim get the name's list
                            // index appended (_0, _1 and so on), so copies do not share names and
                            // each toggle still names a textbox in its own copy.
                            if (curTextBox.Attributes.GetNamedItem("Name").Value.IndexOf(_DynDim) == -1)
                            {
                                curTextBox.Attributes.GetNamedItem("Name").Value += "_" + _currentDynDims.IndexOf(currentDynDim);
                            }
                        }

                        // Groupper.
                        //BI-201608-Defect-005 Kolidering i newNode.Attributes.GetNamedItem("Name").Value navn.
                        foreach (XmlNode curGroup in newNode.SelectNodes(XpathDynamicTablxGroup, _xn))
                        {
                            if (curGroup.Attributes.GetNamedItem("Name").Value.IndexOf(_DynDim) == -1)
                            {
                                curGroup.Attributes.GetNamedItem("Name").Value += "_" + _currentDynDims.IndexOf(currentDynDim);
                            }
                        }

                        //VisibilityItems
                        foreach (XmlNode curToggle in newNode.SelectNodes(".//nm:ToggleItem", _xn))
                        {
                            if (curToggle.InnerText.IndexOf(_DynDim) == -1)
                            {
                                curToggle.InnerText += "_" + _currentDynDims.IndexOf(currentDynDim);
                            }
                        }

                        ReplaceRecursive(newNode, currentDynDim);
                        // Top moves by the copy's height times its list index: with the template
                        // at 2cm, 3cm high, and [A, B, C] the copies sit at 2, 5 and 8cm. Height
                        // comes from the tablix's own Height or else the first descendant Height.
                        decimal currentTopPos = cmTodecimal(newNode.SelectSingleNode("./nm:Top", _xn).InnerText);
                        topPos = currentTopPos;
                        if (newNode.SelectSingleNode("./nm:Height", _xn) != null)
                        {
                            curH = cmTodecimal(newNode.SelectSingleNode("./nm:Height", _xn).InnerText);
                        }
                        else
                        {
                            curH = cmTodecimal(newNode.SelectSingleNode(".//nm:Height", _xn).InnerText);
                        }
                        Height = curH * _currentDynDims.IndexOf(currentDynDim);
                        newNode.SelectSingleNode("./nm:Top", _xn).InnerText = (currentTopPos + Height).ToString().Replace(",", ".") + "cm";
                    }

                    // For each inserted copy, siblings whose Top lies below topPos + Height move
                    // down by one copy height, so items under the template move down once per
                    // extra copy.
                    if (newNode != templateDynTablx)
                    {
                        for (XmlNode curNode = templateDynTablx.ParentNode.FirstChild; curNode != null; curNode = curNode.NextSibling)
                        {
                            if (curNode.SelectSingleNode("./nm:Top", _xn) != null)
                            {
                                decimal currentBodyTop = cmTodecimal(curNode.SelectSingleNode("./nm:Top", _xn).InnerText);
                                if (currentBodyTop > topPos + Height)
                                {
                                    curNode.SelectSingleNode("./nm:Top", _xn).InnerText = (currentBodyTop + curH).ToString().Replace(",", ".") + "cm";
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the parameter table in the parameter rectangle with one row per report parameter,
        /// then sizes the rectangle, adds the system info rows and places the rectangle below the
        /// other body items. Nothing happens without that table.
        /// </summary>
        protected void ReplaceReportParamTablx()
        {
            XmlNode paramTablx = _doc.SelectSingleNode(XpathParamTable_Rows, _xn);
            if (paramTablx != null)
            {
                string paraName = "hello world";
                XmlNodeList parameters = _doc.SelectNodes("/nm:Report/nm:ReportParameters/nm:ReportParameter", _xn);
                // Per parameter, the first row of the table is cloned after itself along with its
                // row hierarchy leaf in the Tablix two levels up, and then the first row's two
                // textboxes are renamed and given the parameter's prompt and a display expression
                // for its value.
                for (int i = 0; i < parameters.Count; i++)
                {
                    XmlNode parameter = parameters.Item(i);
                    paraName = parameter.Attributes.GetNamedItem("Name").Value;

                    
                    XmlNode headerRow = paramTablx.SelectSingleNode(XpathParamTable_Row, _xn);

                    paramTablx.InsertAfter(headerRow.CloneNode(true), headerRow);


                    //herarci.
                    CloneTablixRowHierarchyMember(paramTablx.ParentNode.ParentNode, true, headerRow);

                    XmlNode textBox1 = headerRow.SelectSingleNode(XpathRow_Cell + "[1]//nm:Textbox", _xn);
                    XmlNode textBox2 = headerRow.SelectSingleNode(XpathRow_Cell + "[2]//nm:Textbox", _xn);

                    textBox1.Attributes.GetNamedItem("Name").Value = textBox1.Attributes.GetNamedItem("Name").Value.Replace(_DynDim, paraName);
                    textBox1.Attributes.GetNamedItem("Name").Value = GetNextUniqueName(textBox1.Attributes.GetNamedItem("Name").Value);
                    if (textBox1.SelectSingleNode("./rd:DefaultName", _xn) != null)
                    {
                        textBox1.SelectSingleNode("./rd:DefaultName", _xn).InnerText = textBox1.SelectSingleNode("./rd:DefaultName", _xn).InnerText.Replace(_DynDim, paraName);
                    }

                    if (parameter.SelectSingleNode("./nm:Prompt", _xn) != null)
                    {
                        textBox1.SelectSingleNode(XpathTextbox_Value, _xn).InnerText = parameter.SelectSingleNode("./nm:Prompt", _xn).InnerText;
                    }
                    else
                    {
                        // Without a Prompt the label shows the parameter name in brackets.
                        textBox1.SelectSingleNode(XpathTextbox_Value, _xn).InnerText = "[" + parameter.Attributes.GetNamedItem("Name").Value + "]";
                    }

                    textBox2.Attributes.GetNamedItem("Name").Value = textBox2.Attributes.GetNamedItem("Name").Value.Replace(_DynDim, paraName);
                    textBox2.Attributes.GetNamedItem("Name").Value = GetNextUniqueName(textBox2.Attributes.GetNamedItem("Name").Value);
                    if (textBox2.SelectSingleNode("./rd:DefaultName", _xn) != null)
                    {
                        textBox2.SelectSingleNode("./rd:DefaultName", _xn).InnerText = textBox2.SelectSingleNode("./rd:DefaultName", _xn).InnerText.Replace(_DynDim, paraName);
                    }

                    if (parameter.SelectSingleNode(".//nm:MultiValue", _xn) != null && parameter.SelectSingleNode(".//nm:MultiValue", _xn).InnerText == "true")
                    {

                        // Multi-value parameters filled from a dataset get an expression listing
                        // labels, and for non-OLAP datasets also values, when fewer than 51 are
                        // chosen.
                        if (parameter.SelectSingleNode("./nm:ValidValues/nm:DataSetReference/nm:DataSetName", _xn) != null)
                        {
                            string refDataSet = parameter.SelectSingleNode("./nm:ValidValues/nm:DataSetReference/nm:DataSetName", _xn).InnerText;
                            if (isOLAPDataSet(refDataSet))
                            {
                                textBox2.SelectSingleNode(XpathTextbox_Value, _xn).InnerText =
                                    "=Iif(Parameters!DynDim.IsMultiValue,\r\n"
                                    + "Iif(Parameters!DynDim.Count=CountRows(\"DynDim\"),\r\n"
                                    + "Iif(Parameters!DynDim.Count<51, \"Alle \" + Str(CountRows(\"DynDim\")) + \" værdier valgt:\" + Join(Parameters!DynDim.Label,\", \"), \"Alle \" + Str(CountRows(\"DynDim\")) + \" værdier valgt.\"),\r\n"
                                    + "Iif(Parameters!DynDim.Count<51, Str(Parameters!DynDim.Count) + \" af \" + Str(CountRows(\"DynDim\")) + \" værdier: \" + Join(Parameters!DynDim.Label,\", \"),\r\n"
                                    + "Str(Parameters!DynDim.Count) + \" af \" + Str(CountRows(\"DynDim\")) + \" værdier: (\" + Join(Parameters!DynDim.Label,\", \") +\")\") ),\r\n"
                                    + "Parameters!DynDim.Value)";

                            }
                            else
                            {
                                textBox2.SelectSingleNode(XpathTextbox_Value, _xn).InnerText =
                                    "=Iif(Parameters!DynDim.IsMultiValue,\r\n"
                                    + "Iif(Parameters!DynDim.Count=CountRows(\"DynDim\"),\r\n"
                                    + "Iif(Parameters!DynDim.Count<51, \"Alle \" + Str(CountRows(\"DynDim\")) + \" værdier valgt:\" + Join(Parameters!DynDim.Label,\", \")+ \" (\" + Join(Parameters!DynDim.Value,\", \")+ \")\", \"Alle \" + Str(CountRows(\"DynDim\")) + \" værdier valgt.\"),\r\n"
                                    + "Iif(Parameters!DynDim.Count<51, Str(Parameters!DynDim.Count) + \" af \" + Str(CountRows(\"DynDim\")) + \" værdier: \" + Join(Parameters!DynDim.Label,\", \")+ \" (\" + Join(Parameters!DynDim.Value,\", \")+ \")\",\r\n"
                                    + "Str(Parameters!DynDim.Count) + \" af \" + Str(CountRows(\"DynDim\")) + \" værdier: (\" + Join(Parameters!DynDim.Value,\", \") +\")\") ),\r\n"
                                    + "Parameters!DynDim.Value)";
                            }

                            // CountRows is pointed at the referenced dataset before DynDim becomes
                            // the parameter name; in the other order CountRows would name the
                            // parameter instead of the dataset.
                            textBox2.SelectSingleNode(XpathTextbox_Value, _xn).InnerText = textBox2.SelectSingleNode(XpathTextbox_Value, _xn).InnerText.Replace("CountRows(\"DynDim\")", "CountRows(\"" + refDataSet + "\")");
                            textBox2.SelectSingleNode(XpathTextbox_Value, _xn).InnerText = textBox2.SelectSingleNode(XpathTextbox_Value, _xn).InnerText.Replace(_DynDim, parameter.Attributes.GetNamedItem("Name").Value);
                        }
                        else
                        {
                            // Multi-value parameters without a dataset reference show their values
                            // joined with commas.
                            textBox2.SelectSingleNode(XpathTextbox_Value, _xn).InnerText = "=Join(Parameters!" + parameter.Attributes.GetNamedItem("Name").Value + ".Value,\", \")";
                        }
                    }
                    else
                    {
                        //boolean betragter ikke isMultiValue
                        switch (parameter.SelectSingleNode(".//nm:DataType", _xn).InnerText.ToLower())
                        {
                            case ("integer"):
                                textBox2.SelectSingleNode(XpathTextbox_Value, _xn).InnerText = "=Parameters!" + parameter.Attributes.GetNamedItem("Name").Value +
                                                                                              ".Label +\" (\" + CInt(Parameters!" + parameter.Attributes.GetNamedItem("Name").Value + ".Value).ToString()+\")\"";
                                break;
                            case ("datetime"):
                                textBox2.SelectSingleNode(XpathTextbox_Value, _xn).InnerText = "=CDate(Parameters!" + parameter.Attributes.GetNamedItem("Name").Value +
                                                                                              ".Value).ToString(\"dd MMM yyyy\")";
                                break;
                            case ("float"):
                                textBox2.SelectSingleNode(XpathTextbox_Value, _xn).InnerText = "=Parameters!" + parameter.Attributes.GetNamedItem("Name").Value +
                                                                                             ".Label +\" (\" + CDbl(Parameters!" + parameter.Attributes.GetNamedItem("Name").Value + ".Value).ToString(\"N2\") + \")\"";
                                break;
                            case ("string"):
                                textBox2.SelectSingleNode(XpathTextbox_Value, _xn).InnerText = "=Parameters!" + parameter.Attributes.GetNamedItem("Name").Value +
                                                                                              ".Label +\" (\" + Parameters!" + parameter.Attributes.GetNamedItem("Name").Value + ".Value + \")\"";


                                break;
                            case ("boolean"):

                                textBox2.SelectSingleNode(XpathTextbox_Value, _xn).InnerText = "=Parameters!" + parameter.Attributes.GetNamedItem("Name").Value +
                                                                                              ".Label +\" (\" + Parameters!" + parameter.Attributes.GetNamedItem("Name").Value + ".Value.ToString()+\")\"";

                                break;
                            default:
                                textBox2.SelectSingleNode(XpathTextbox_Value, _xn).InnerText = "=CStr(Parameters!" + parameter.Attributes.GetNamedItem("Name").Value + ".Value)";
                                break;

                        }
                    }
                }

                //Clone selve,
                XmlNode toCopy = paramTablx.SelectSingleNode(XpathParamTable_Row, _xn);

                // The first row is removed together with the row hierarchy leaf at its position,
                // which is counted as in CloneTablixRowHierarchyMember.
                int index = 1;
                for (XmlNode curRow = toCopy.PreviousSibling; curRow != null; curRow = curRow.PreviousSibling)
                {
                    index ++;
                }
                RemoveTablixRowHierarchyMember(paramTablx.ParentNode.ParentNode, index);
                paramTablx.RemoveChild(toCopy);

                decimal newHeight = new decimal(0.0);
                XmlNode _HeigtSingle = null;
                // The total adds the first Height found once per Height element under the rows, so
                // four Heights with the first at 0.6cm give 2.4cm. _HeigtSingle is a detached copy
                // of that first Height, later reused as the rectangle's Height.
                foreach (XmlNode rowHeight in paramTablx.SelectNodes(".//nm:Height", _xn))
                {
                    if (_HeigtSingle == null)
                    {
                        _HeigtSingle = rowHeight.CloneNode(true);
                    }
                    newHeight += cmTodecimal(_HeigtSingle.InnerText);
                }

                XmlNode GARRORIOParamRectangle = _doc.SelectSingleNode("//nm:Rectangle[@Name='GARRORIOParamRectangle']", _xn);

                // System info rows are added and the three label placeholders filled inside the
                // rectangle, which is then made to start on a new page.
                InsertSystemInfo(GARRORIOParamRectangle);
                ReplaceRecursive(GARRORIOParamRectangle, "{DynServer-Rapport}", "Server / Rapport navn:");
                ReplaceRecursive(GARRORIOParamRectangle, "{DynGARRORIOUpdatedDate}", "GARRORIO opdateret pr.:");
                ReplaceRecursive(GARRORIOParamRectangle, "{DynRenderTime}", "Dannet dato:");
                CheckForPageBreak(GARRORIOParamRectangle);

                // The rectangle height is the row total plus the table's Top inside it; the Height
                // element is added when the rectangle has none.
                decimal currentTop = cmTodecimal(_doc.SelectSingleNode(XpathParamTable + "/nm:Top", _xn).InnerText);
                _HeigtSingle.InnerText = decimalToCm(newHeight + currentTop);

                if (GARRORIOParamRectangle.SelectSingleNode("./nm:Height", _xn) == null)
                {
                    GARRORIOParamRectangle.AppendChild(_HeigtSingle);
                }
                else
                {
                    GARRORIOParamRectangle.SelectSingleNode("./nm:Height", _xn).InnerText = _HeigtSingle.InnerText;
                }
                // Places the rectangle below the other body items now that its height is known.
                AdjustRectangleTop();

            }
        }
        /// <summary>
        /// When node holds a textbox with {DynServer-Rapport}, adds a systeminfo dataset once,
        /// binds the tablix holding that placeholder to it, appends two rows for the database
        /// server and report folder, grows the tablix, shifts node's items by the growth and points
        /// the updated-date cell at the dataset.
        /// </summary>
        protected virtual void InsertSystemInfo(XmlNode node)
        {

            //Hvis rectrangle ikke findes, eller kan findes

            XmlNode GARRORIOParamRectangle = _doc.SelectSingleNode(@".//nm:Rectangle[@Name='GARRORIOParamRectangle']", _xn);
            
            //Hvis der eksistere, i rapporten. 
            if (node.SelectSingleNode(@".//nm:Textbox[contains(.//nm:Value/text(),'{DynServer-Rapport}')]", _xn) != null)
            {
                //Indsæt nyt elementer i dokumentet
                XmlNode DataSets = _doc.SelectSingleNode("/nm:Report/nm:DataSets", _xn);

                // Checked by name, so the dataset is added once per document.
                if (DataSets.SelectSingleNode("./nm:DataSet[@Name='systeminfo']", _xn) == null)
                {
                    
                    // Built by hand: Fields with six string fields, then a Query on the GARRORIO
                    // source selecting from System_Info, with rd:UseGenericDesigner set to true.
                    XmlNode newDataSetElelm = _doc.CreateNode(XmlNodeType.Element, "", "DataSet", _namespaceURI);
                    XmlAttribute newDataSetAttr = _doc.CreateAttribute("Name");
                    newDataSetAttr.Value = "systeminfo";
                    newDataSetElelm.Attributes.SetNamedItem(newDataSetAttr);

                    XmlNode Fields = _doc.CreateNode(XmlNodeType.Element, "Fields", _namespaceURI);

                    InsertDatasetField(Fields, "ServerName", "ServerName", "System.String");
                    InsertDatasetField(Fields, "InstansNavn", "InstansNavn", "System.String");
                    InsertDatasetField(Fields, "DatamartNavn", "DatamartNavn", "System.String");
                    InsertDatasetField(Fields, "DatamartVersion", "DatamartVersion", "System.String");
                    InsertDatasetField(Fields, "DatamartHotfix", "DatamartHotfix", "System.String");
                    InsertDatasetField(Fields, "DatamartOpdateret", "DatamartOpdateret", "System.String");

                    XmlNode Query = _doc.CreateNode(XmlNodeType.Element, "Query", _namespaceURI);
                    XmlNode DataSourceName = _doc.CreateNode(XmlNodeType.Element, "DataSourceName", _namespaceURI);
                    DataSourceName.InnerText = "GARRORIO";
                    XmlNode CommandText = _doc.CreateNode(XmlNodeType.Element, "CommandText", _namespaceURI);
                    CommandText.InnerText = " SELECT isNull(Convert(nvarchar,ServerName),'') as ServerName\r\n"
                        + "        ,isNull('$'+CASE InstansNavn WHEN '' THEN null ELSE Convert(varchar,InstansNavn) END,'') as InstansNavn\r\n"
                        + "        ,isNull(DatamartNavn,'') as DatamartNavn\r\n"
                        + "        ,isNull(DatamartVersion,'') as DatamartVersion\r\n"
                        + "        ,isNull('-' + CASE DatamartHotfix WHEN '' THEN null ELSE DatamartHotfix END,'') as DatamartHotfix\r\n"
                        + "        ,isNull(DatamartOpdateret,'') as DatamartOpdateret\r\n"
                        + " FROM System_Info\r\n";
                    XmlNode UseGenericDesigner = _doc.CreateNode(XmlNodeType.Element, "rd:UseGenericDesigner", _rdnamespaceURI);
                    UseGenericDesigner.InnerText = "true";

                    Query.AppendChild(DataSourceName);
                    Query.AppendChild(CommandText);
                    Query.AppendChild(UseGenericDesigner);

                    newDataSetElelm.AppendChild(Fields);
                    newDataSetElelm.AppendChild(Query);
                    DataSets.AppendChild(newDataSetElelm);
                }

                // Indsæt kode til tablix.
                XmlNode tblGrid = node.SelectSingleNode(@".//" + TablxName + "[contains(.//nm:Value/text(),'{DynServer-Rapport}')]", _xn);

                tblGrid.SelectSingleNode("./nm:DataSetName", _xn).InnerText = "systeminfo";

                // The last row is the model for both new rows; each needs at least two textboxes,
                // index 0 for the label and 1 for the value.
                XmlNode row1 = tblGrid.SelectSingleNode(".//" + TablxName + "Row[last()]", _xn);
                XmlNode row2 = row1.CloneNode(true);
                XmlNode row3 = row1.CloneNode(true);

                #region row2
                XmlNodeList textboxesRow2 = row2.SelectNodes(".//nm:Textbox", _xn);
                textboxesRow2[0].Attributes.GetNamedItem("Name").Value = "DatabaseServer_1";
                textboxesRow2[0].SelectSingleNode(".//nm:Value", _xn).InnerText = "Databaseserver:";
                textboxesRow2[1].Attributes.GetNamedItem("Name").Value = "DatabaseServer_2";
                textboxesRow2[1].SelectSingleNode(".//nm:Value", _xn).InnerText = "=Fields!ServerName.Value & Fields!InstansNavn.Value & \" (\" & Fields!DatamartNavn.Value & \") \" & Fields!DatamartVersion.Value & Fields!DatamartHotfix.Value";
                #endregion
                #region row3
                XmlNodeList textboxesRow3 = row3.SelectNodes(".//nm:Textbox", _xn);
                textboxesRow3[0].Attributes.GetNamedItem("Name").Value = "RapportFolder_1";
                textboxesRow3[0].SelectSingleNode(".//nm:Value", _xn).InnerText = "Rapport folder:";
                textboxesRow3[1].Attributes.GetNamedItem("Name").Value = "RapportFolder_2";
                textboxesRow3[1].SelectSingleNode(".//nm:Value", _xn).InnerText = "=Globals!ReportFolder";
                #endregion

                row1.ParentNode.AppendChild(row2);
                row1.ParentNode.AppendChild(row3);
                // Row hierarchy leaves are cloned at row1's and row2's positions, keeping one leaf
                // per body row after the two appends.
                CloneTablixRowHierarchyMember(tblGrid, true, row1);
                CloneTablixRowHierarchyMember(tblGrid, true, row2);

                //ret i højde

                decimal newHeight = new decimal(0.0);
                // The new height is the sum of every Height under the rows. When the tablix has
                // its own Height it is replaced, and each direct item of node with a Top moves by
                // the difference: from 1.2cm to 1.8cm moves each by 0.6cm.
                foreach (XmlNode rowHeight in tblGrid.SelectNodes(".//" + TablxName + "Row//nm:Height", _xn))
                {
                    newHeight += cmTodecimal(rowHeight.InnerText);
                }

                if (tblGrid.SelectSingleNode("./nm:Height", _xn) != null)
                {
                    decimal prevHeigt = cmTodecimal(tblGrid.SelectSingleNode("./nm:Height", _xn).InnerText);
                    tblGrid.SelectSingleNode("./nm:Height", _xn).InnerText = decimalToCm(newHeight);

                    foreach (XmlNode curNode in node.SelectNodes("./nm:ReportItems/*", _xn))
                    {
                        XmlNode tempTop = curNode.SelectSingleNode("./nm:Top", _xn);
                        if (tempTop != null)
                        {
                            decimal currentBodyTop = cmTodecimal(tempTop.InnerText);
                            tempTop.InnerText = decimalToCm(currentBodyTop + (newHeight - prevHeigt));
                        }
                    }
                }

                // Opdater værdi felt

                XmlNode GarrorioOpdateretDato = node.SelectSingleNode(@".//" + TablxName + @"Cell[contains(.//nm:Value/text(),'{DynGARRORIOUpdatedDate}')]", _xn);
                // The value is written to the last cell of the row that holds the
                // {DynGARRORIOUpdatedDate} label.
                GarrorioOpdateretDato.ParentNode.LastChild.SelectSingleNode(@".//nm:Value", _xn).InnerText = "=Fields!DatamartOpdateret.Value";

            }
        }

        /// <summary>
        /// Builds a Field with a Name attribute, a DataField child and an rd:TypeName child and
        /// appends it, so fields keep call order.
        /// </summary>
        protected void InsertDatasetField(XmlNode Fields,string fieldNodeName, string dataFieldName, string type)
        {
            XmlNode newField = _doc.CreateNode(XmlNodeType.Element, "Field", _namespaceURI);
            XmlAttribute newFieldAttr = _doc.CreateAttribute("Name");
            newFieldAttr.Value = fieldNodeName;
            newField.Attributes.SetNamedItem(newFieldAttr);
            
            XmlNode newDataField = _doc.CreateNode(XmlNodeType.Element,"DataField",_namespaceURI);
            newDataField.InnerText = dataFieldName;
            newField.AppendChild(newDataField);

            XmlNode newTypeName = _doc.CreateNode(XmlNodeType.Element, "rd:TypeName", _rdnamespaceURI);
            newTypeName.InnerText = type;
            newField.AppendChild(newTypeName);

            Fields.AppendChild(newField);
        }

        /// <summary>
        /// Sets PageBreakAtStart to true, appending the element at the end of node when absent.
        /// </summary>
        protected virtual void CheckForPageBreak(XmlNode node)
        {
            if (node.SelectSingleNode(@"./nm:PageBreakAtStart", _xn) == null)
            {
                XmlNode breakAtStart = _doc.CreateNode(XmlNodeType.Element, "PageBreakAtStart", _namespaceURI);
                breakAtStart.InnerText = "true";
                node.AppendChild(breakAtStart);
            }
            else
            {
                node.SelectSingleNode(@"./nm:PageBreakAtStart", _xn).InnerText = "true";
            }
        }

        /// <summary>
        /// Sizes and places the image named image2, or imageLogo when there is none, and pushes
        /// down the body items under it. The image is measured from the Logo bytes when set,
        /// otherwise from the file at _logoFilePath.
        /// </summary>
        protected void ReplaceLogo()
        {
            XmlNode bodyNode = _doc.SelectSingleNode("//nm:Body", _xn);
            decimal highBody = cmTodecimal(bodyNode.SelectSingleNode("./nm:Height", _xn).InnerText);
            decimal widthOfWholePage = cmTodecimal(_doc.SelectSingleNode(XpathReport_Width, _xn).InnerText);
            decimal widthOfPage = cmTodecimal(bodyNode.SelectSingleNode(XpathReport_Page + "/nm:PageWidth", _xn).InnerText);
            decimal widthOfLeftMargin = cmTodecimal(bodyNode.SelectSingleNode(XpathReport_Page + "/nm:LeftMargin", _xn).InnerText);
            decimal widthOfRightMargin = cmTodecimal(bodyNode.SelectSingleNode(XpathReport_Page + "/nm:RightMargin", _xn).InnerText);

            XmlNode logoNode = _doc.SelectSingleNode("//nm:Image[@Name='image2']", _xn);
            if (logoNode == null)
            {
                logoNode = _doc.SelectSingleNode("//nm:Image[@Name='imageLogo']", _xn);
            }
            if (logoNode != null)
            {
                System.Drawing.Image logoImage;
                if (Logo != null)
                {
                    logoImage = System.Drawing.Image.FromStream(new System.IO.MemoryStream(Logo));
                }
                else
                {
                    logoImage = System.Drawing.Image.FromFile(_logoFilePath);
                }


                // imgW holds the top margin and imgH the image height, LogoHeight minus that
                // margin. The width keeps the image's aspect ratio, capped at the page width minus
                // two horizontal margins: a 400 x 100 px image with top margin 0.5 and LogoHeight
                // 2.5 gets imgH 2.0 and picW 8.0cm on a 21cm page with horizontal margin 1.
                decimal imgW = LogoTopMargin;
                decimal imgH = LogoHeight - imgW;
                decimal picW = Math.Min((decimal)logoImage.Size.Width / logoImage.Size.Height * imgH, widthOfPage - 2.0m * LogoHorizontalMargin);
                decimal reportItemHeight = imgH;

                if (LogoPreserveSize)
                {
                    // Natural size is pixels over cm2px: a 100 px tall image is about 2.65cm, not
                    // below 2.0, so the scaled size stays; one 50 px tall, about 1.32cm, would be
                    // drawn at its natural size.
                    if ((decimal)logoImage.Size.Height / cm2px < imgH)
                    {
                        imgH = (decimal)logoImage.Size.Height / cm2px;
                        picW = Math.Min((decimal)logoImage.Size.Width / cm2px, widthOfPage - 2.0m * LogoHorizontalMargin);
                    }
                }

                // Middle centres the logo within the page width minus both page margins, never
                // nearer the edge than LogoHorizontalMargin: page 21, margins 2 and 2 and width 8
                // give Left 4.5cm. Left uses the margin; Right sets it against the right side.
                decimal picL = Math.Max((widthOfPage - (picW + widthOfLeftMargin + widthOfRightMargin)) / 2.0m, LogoHorizontalMargin);
                if (LogoPlacement == "Left")
                {
                    picL = LogoHorizontalMargin;
                }
                if (LogoPlacement == "Right")
                {
                    picL = Math.Max(widthOfPage - (picW + LogoHorizontalMargin + widthOfLeftMargin + widthOfRightMargin), LogoHorizontalMargin);
                }


                decimal logoNodeHeight = cmTodecimal(logoNode.SelectSingleNode("./nm:Height", _xn).InnerText);
                // A missing Top is added as 0.0cm at the start of the logo's content.
                if (logoNode.SelectSingleNode("./nm:Top", _xn) == null)
                {
                    logoNode.InnerXml = "\r\n               <Top>0.0cm</Top>" + logoNode.InnerXml;
                }
                // Body items below the old logo bottom (Top + Height + 0.001) are pushed by the
                // gap between the new bottom, top margin plus computed image height, and the old
                // one: an old logo at 0 with height 1.5 and a new one at 0.5 with height 2.0 push
                // them 1.0cm.
                decimal curTopLogo = cmTodecimal(logoNode.SelectSingleNode("./nm:Top", _xn).InnerText);

                //det kan godt være vi skal dytte det hele ned.
                PushItemsDown("//nm:Body/nm:ReportItems/*", logoNodeHeight + curTopLogo + 0.001m, reportItemHeight + imgW - (logoNodeHeight + curTopLogo));

                logoNode.SelectSingleNode("./nm:Top", _xn).InnerText = decimalToCm(imgW);
                logoNode.SelectSingleNode("./nm:Width", _xn).InnerText = decimalToCm(picW);
                logoNode.SelectSingleNode("./nm:Left", _xn).InnerText = decimalToCm(picL);
                logoNode.SelectSingleNode("./nm:Height", _xn).InnerText = decimalToCm(imgH);
                // Value gets the file name after the last backslash of _logoFilePath, also when
                // the image was measured from the Logo bytes.
                logoNode.SelectSingleNode("./nm:Value", _xn).InnerText = _logoFilePath.Substring(_logoFilePath.LastIndexOf(@"\") + 1);
            }
        }

        /// <summary>
        /// Sets the body Height to the lowest bottom (Top + Height) among direct body items having
        /// both: items at 0 + 2.5 and 3 + 4 give 7.0cm, which can be less than before. With no such
        /// item the height is kept.
        /// </summary>
        protected void AdjustBodyHeight()
        {
            XmlNode body = _doc.SelectSingleNode("//nm:Body",_xn);
            decimal curBodyHeight = cmTodecimal(body.SelectSingleNode("./nm:Height", _xn).InnerText);
            decimal minUsedHeight = 0.0m;
            foreach (XmlNode curNode in _doc.SelectNodes("//nm:Body/nm:ReportItems/*", _xn))
            {
                if (curNode.SelectSingleNode("./nm:Top", _xn) != null && curNode.SelectSingleNode("./nm:Height", _xn) != null)
                {
                    decimal currentBodyTop = cmTodecimal(curNode.SelectSingleNode("./nm:Top", _xn).InnerText);
                    decimal currentBodyHeight = cmTodecimal(curNode.SelectSingleNode("./nm:Height", _xn).InnerText);
                    minUsedHeight = Math.Max(minUsedHeight, currentBodyTop + currentBodyHeight);
                }
            }
            if (minUsedHeight == 0.0m)
            {
                minUsedHeight = curBodyHeight;
            }
            body.SelectSingleNode("./nm:Height", _xn).InnerText = decimalToCm(minUsedHeight);
        }

        /// <summary>
        /// Runs only when the last rectangle in the body is GARRORIOParamRectangle. It is moved to just
        /// below the lowest other item. If no other item has a size, it keeps its current Top.
        /// </summary>
        protected void AdjustRectangleTop()
        {
            // The last Rectangle among the body items is the one examined; other items are
            // compared by Name, and items without a Name count as other items.
            XmlNode GARRORIOParamRectangle = _doc.SelectSingleNode("//nm:Body/nm:ReportItems/nm:Rectangle[last()]", _xn);
            if (GARRORIOParamRectangle.Attributes.GetNamedItem("Name").Value == "GARRORIOParamRectangle")
            {
                decimal curBodyHeight = cmTodecimal(GARRORIOParamRectangle.SelectSingleNode("./nm:Top", _xn).InnerText);
                decimal minUsedHeight = 0.0m;

                foreach (XmlNode curNode in _doc.SelectNodes("//nm:Body/nm:ReportItems/*", _xn))
                {
                    if (curNode.Attributes.GetNamedItem("Name") == null || curNode.Attributes.GetNamedItem("Name").Value != "GARRORIOParamRectangle")
                    {
                        if (curNode.SelectSingleNode("./nm:Top", _xn) != null && curNode.SelectSingleNode("./nm:Height", _xn) != null)
                        {
                            decimal currentBodyTop = cmTodecimal(curNode.SelectSingleNode("./nm:Top", _xn).InnerText);
                            decimal currentBodyHeight = cmTodecimal(curNode.SelectSingleNode("./nm:Height", _xn).InnerText);
                            minUsedHeight = Math.Max(minUsedHeight, currentBodyTop + currentBodyHeight);
                        }
                    }
                }
                if (minUsedHeight == 0.0m)
                {
                    minUsedHeight = curBodyHeight;
                }
                GARRORIOParamRectangle.SelectSingleNode("./nm:Top", _xn).InnerText = decimalToCm(minUsedHeight);
            }
        }
        
        /// <summary>
        /// Adds downLength to the Top of each node from XPath whose Top is strictly greater than
        /// cut; a negative downLength moves them up.
        /// </summary>
        protected void PushItemsDown(string XPath,decimal cut, decimal downLength)
        { 
            foreach (XmlNode curNode in _doc.SelectNodes(XPath, _xn))
            {
                if (curNode.SelectSingleNode("./nm:Top", _xn) != null)
                {
                    decimal currentBodyTop = cmTodecimal(curNode.SelectSingleNode("./nm:Top", _xn).InnerText);
                    if (currentBodyTop > cut)
                    {
                        curNode.SelectSingleNode("./nm:Top", _xn).InnerText = decimalToCm(currentBodyTop + downLength);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the span from the first ' dyncode marker, in any case, to the end of the line
        /// holding the last marker with the contents of stdlib.vb, keeping the code before and
        /// after. The relative path is resolved against the process's current directory. Code A, a
        /// marker line, then B becomes A, the library, then B, separated by line breaks.
        /// </summary>
        protected void ReplaceCode()
        {
            XmlNode code = _doc.SelectSingleNode("//nm:Code", _xn);

            if (code != null && code.InnerText.ToLower().IndexOf("' dyncode") > -1)
            {
                int startPos = code.InnerText.ToLower().IndexOf("' dyncode");
                int endPos = code.InnerText.ToLower().IndexOf("\n", code.InnerText.ToLower().LastIndexOf("' dyncode"));
                // If the last marker line has no newline, everything from the first marker to the
                // end is replaced.
                if (endPos == -1)
                {
                    endPos = code.InnerText.Length;
                }

                string stdCode = code.InnerText.Substring(0, startPos);
                string scriptCode = code.InnerText.Substring(endPos, code.InnerText.Length - endPos);

                //stdlib
                StreamReader sr = new StreamReader("stdlib.vb");
                string txt = sr.ReadToEnd();
                sr.Close();


                code.InnerText = stdCode + (stdCode == "" ? "" : "\r\n") + txt + (scriptCode == "" ? "" : "\r\n") + scriptCode;
                
            }
        }
        #endregion
    }
}
