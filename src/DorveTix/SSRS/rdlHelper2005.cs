/*
 * Version variant that overrides the matrix expansion and the system-info insertion called by the
 * shared DynDim steps in rdlHelper. The matrix override repeats row groupings, column groupings
 * and corner textboxes per dimension name with the same clone-then-rename pattern as the base. The
 * system-info override adds the systeminfo dataset and two tablix rows, and builds the dataset's
 * fields through its own InsertDatasetField.
 */
using System;
using System.Collections;
using System.Xml;


namespace DorveTix.SSRS
{
    /// <summary>
    /// Matrix object containes report.
    /// </summary>
    public partial class rdlHelper2005 : DorveTix.SSRS.rdlHelper
    {
        #region Specific methods for this version.

        /// <summary>
        /// Expands Matrix items directly under the body that hold a DynDim textbox value, skipping
        /// any whose Name ends in DynDim. For each name in _currentDynDims, each grouping still
        /// containing DynDim is cloned after itself unless the name is last and then renamed, so
        /// [A, B] yields groupings A then B.
        /// </summary>
        protected override void ReplaceReportMatrix()
        {
            foreach (XmlNode m in _doc.SelectNodes("/nm:Report/nm:Body/nm:ReportItems/nm:Matrix/.", _xn))
            {
                if (!(m.Attributes.GetNamedItem("Name").Value.ToString().EndsWith(_DynDim))
                    && m.SelectNodes(".//nm:ReportItems/nm:Textbox/nm:Value[contains(text(),'DynDim')]", _xn).Count > 0)
                {

                    // Row groupings are looked up anywhere inside the matrix; each name pass
                    // selects them again, so it sees the clone left by the previous name.
                    XmlNode RowGroupings = m.SelectSingleNode(".//nm:RowGroupings", _xn);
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

                    // Column groupings follow the same pattern, so the cloned column groups sit
                    // side by side in name order.
                    XmlNode ColumnGroupings = m.SelectSingleNode(".//nm:ColumnGroupings", _xn);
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

                    // Only textboxes in the first Rectangle inside the matrix Corner are repeated;
                    // a matrix without one keeps its corner.
                    XmlNode corner = m.SelectSingleNode(".//nm:Corner/nm:ReportItems/nm:Rectangle", _xn);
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
                                        // The clone is copied while the original's Left is moved
                                        // by its Width, then the original is restored: with Left
                                        // 0.5cm and Width 3cm the clone lands at 3.5cm, and the
                                        // next name's clone at 6.5cm.
                                        decimal CurrentLeft = cmTodecimal(rect.SelectSingleNode("./nm:Left", _xn).InnerText);
                                        decimal width = cmTodecimal(rect.SelectSingleNode("./nm:Width", _xn).InnerText);
                                        decimal newLeftTotal = CurrentLeft + width;
                                        rect.SelectSingleNode("./nm:Left", _xn).InnerText = decimalToCm(newLeftTotal);

                                        rects.InsertAfter(rect.CloneNode(true), rect);
                                        rect.SelectSingleNode("./nm:Left", _xn).InnerText = decimalToCm(CurrentLeft);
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
        /// When node holds a textbox with {DynServer-Rapport}, adds the systeminfo dataset, binds
        /// the tablix showing that placeholder to it and appends rows for the database server and
        /// report folder; otherwise it does nothing.
        /// </summary>
        protected override void InsertSystemInfo(XmlNode node)
        {
            XmlNode GARRORIOParamRectangle = _doc.SelectSingleNode("/nm:Report/nm:Body/nm:ReportItems/nm:Rectangle[@Name='GARRORIOParamRectangle']", _xn);

            if (node.SelectSingleNode(".//nm:Textbox[contains(.//nm:Value/text(),'{DynServer-Rapport}')]", _xn) != null)
            {
                // Indsæt nyt elementer i dokumentet
                XmlNode DataSets = _doc.SelectSingleNode("/nm:Report/nm:DataSets", _xn);

                // Checked by name, so the dataset is added once per document even if this runs
                // again.
                if (DataSets.SelectSingleNode("./nm:DataSet[@Name='systeminfo']", _xn) == null)
                {

                    // The dataset element is assembled by hand: a Name attribute of systeminfo,
                    // six string Fields, then a Query on the GARRORIO source.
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
                    // A verbatim string: its line breaks are whatever the source file stores,
                    // whereas the base class writes \r\n explicitly.
                    CommandText.InnerText =
                        @" SELECT isNull(Convert(nvarchar,ServerName),'') as ServerName
        ,isNull('$'+CASE InstansNavn WHEN '' THEN null ELSE Convert(varchar,InstansNavn) END,'') as InstansNavn
        ,isNull(DatamartNavn,'') as DatamartNavn
        ,isNull(DatamartVersion,'') as DatamartVersion
        ,isNull('-' + CASE DatamartHotfix WHEN '' THEN null ELSE DatamartHotfix END,'') as DatamartHotfix
        ,isNull(DatamartOpdateret,'') as DatamartOpdateret
 FROM System_Info
";
                    // rd:UseGenericDesigner is created in _rdnamespaceURI, the other new elements
                    // in _namespaceURI.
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
                XmlNode tblGrid = node.SelectSingleNode(".//" + TablxName + "[contains(.//nm:Value/text(),'{DynServer-Rapport}')]", _xn);

                // The tablix found by the placeholder is rebound to the new dataset, so the
                // Fields! expressions below read from it.
                tblGrid.SelectSingleNode("./nm:DataSetName", _xn).InnerText = "systeminfo";

                // The last tablix row is copied twice; each copy needs at least two textboxes,
                // index 0 for the label and 1 for the value.
                XmlNode row1 = tblGrid.SelectSingleNode(".//" + TablxName + "Row[last()]", _xn);
                XmlNode row2 = row1.CloneNode(true);
                XmlNode row3 = row1.CloneNode(true);

                #region row2
                XmlNodeList textboxesRow2 = row2.SelectNodes(".//nm:Textbox", _xn);
                // The new textboxes get fixed names, unlike the numbered names GetNextUniqueName
                // hands out elsewhere.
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
                // Globals!ReportFolder is the report expression for the folder that holds the
                // report.
                textboxesRow3[1].SelectSingleNode(".//nm:Value", _xn).InnerText = "=Globals!ReportFolder";
                #endregion

                // Both rows go after row1, then the row hierarchy gets a leaf clone at row1's and
                // row2's positions so leaves and body rows stay matched.
                row1.ParentNode.AppendChild(row2);
                row1.ParentNode.AppendChild(row3);
                CloneTablixRowHierarchyMember(tblGrid, true, row1);
                CloneTablixRowHierarchyMember(tblGrid, true, row2);

                //ret i højde

                decimal newHeight = new decimal(0.0);
                // The tablix Height becomes the sum of all row Heights, and each direct item of
                // node with a Top shifts by the growth: from 0.9cm to 1.5cm moves each by 0.6cm.
                foreach (XmlNode rowHeight in tblGrid.SelectNodes(".//" + TablxName + "Row//nm:Height", _xn))
                {
                    newHeight += cmTodecimal(rowHeight.InnerText);
                }

                if (tblGrid.SelectSingleNode("./nm:Height", _xn) != null)
                {
                    decimal prevHeigt = cmTodecimal(tblGrid.SelectSingleNode("./nm:Height", _xn).InnerText);
                    tblGrid.SelectSingleNode("./nm:Height", _xn).InnerText = decimalToCm(newHeight);

                    // Items are those directly under node's ReportItems, the tablix itself among
                    // them when it sits there.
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

                XmlNode GarrorioOpdateretDato = node.SelectSingleNode(".//" + TablxName + "Cell[contains(.//nm:Value/text(),'{DynGARRORIOUpdatedDate}')]", _xn);
                // The value goes into the last cell of the row whose cell shows
                // {DynGARRORIOUpdatedDate}. The placeholder label cell itself is left for the later
                // text replacement.
                GarrorioOpdateretDato.ParentNode.LastChild.SelectSingleNode(".//nm:Value", _xn).InnerText = "=Fields!DatamartOpdateret.Value";
            }
        }

        /// <summary>
        /// Has the same signature as the base InsertDatasetField; as it is not an override it hides
        /// the base method, and the calls in this class resolve to it. It builds a Field with a
        /// Name attribute, a DataField and an rd:TypeName and appends it to Fields.
        /// </summary>
        protected void InsertDatasetField(XmlNode Fields, string fieldNodeName, string dataFieldName, string type)
        {
            XmlNode newField = _doc.CreateNode(XmlNodeType.Element, "Field", _namespaceURI);
            XmlAttribute newFieldAttr = _doc.CreateAttribute("Name");
            newFieldAttr.Value = fieldNodeName;
            newField.Attributes.SetNamedItem(newFieldAttr);

            XmlNode newDataField = _doc.CreateNode(XmlNodeType.Element, "DataField", _namespaceURI);
            newDataField.InnerText = dataFieldName;
            newField.AppendChild(newDataField);

            // TypeName is created under the rd prefix in _rdnamespaceURI, the rest in
            // _namespaceURI.
            XmlNode newTypeName = _doc.CreateNode(XmlNodeType.Element, "rd:TypeName", _rdnamespaceURI);
            newTypeName.InnerText = type;
            newField.AppendChild(newTypeName);

            Fields.AppendChild(newField);
        }
        #endregion
    }
}
