// Stand-in for SQL Server Analysis Services (SSAS) / AMO (not Microsoft's library), written for this
// project: a database as XML, the form of the stand-in's database files and of its backup files.
//
// <Database ID Name [LastProcessed]>
//   <DataSource ID Name ConnectionString/>
//   <DataSourceView ID Name><Schema>(the DataSet's XML schema, xs:schema)</Schema></DataSourceView>
//   <Dimension ID Name Type UnknownMember StorageMode [AttributeAllMemberName] [DataSourceViewID]>
//     <Attribute ID Name Usage OrderBy Type AttributeHierarchyVisible MembersWithData [NamingTemplate]>
//       <KeyColumn TableID ColumnID [DataType]/>   <NameColumn TableID ColumnID [DataType]/>
//   <Cube ID Name [Description]>
//     <ErrorConfiguration KeyNotFound/>
//     <CubeDimension ID Name DimensionID/>
//     <MeasureGroup ID Name>
//       <RegularDimension CubeDimensionID><Attribute AttributeID Type/></RegularDimension>
//       <ReferenceDimension CubeDimensionID IntermediateCubeDimensionID IntermediateGranularityAttributeID>
//         <Attribute AttributeID Type/></ReferenceDimension>
//     <Perspective ID Name><MeasureGroup ID/><Dimension CubeDimensionID><Attribute ID/></Dimension></Perspective>
//     <StandardAction ID Name Caption Expression/>
//     <DrillThroughAction ID Name Caption><Column CubeID CubeDimensionID AttributeID Type/></DrillThroughAction>
//     <CubePermission ID Name RoleID Read Write ReadSourceData ReadDefinition Process>
//       <DimensionPermission CubeDimensionID Read><AttributePermission ID/></DimensionPermission>
//   <Role ID Name><Member Name/></Role>
//   <DatabasePermission ID Name RoleID Read ReadDefinition Process Administer/>
// Enumeration values are written by name; a missing attribute means the default.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.AnalysisServices
{
    /// <summary>
    /// Turns a whole Database into one XML element and back, and does the same for a server's role
    /// list. Write and its Write helpers emit each collection as child elements, omitting null
    /// values. Read first clears every collection of the given database and then refills it from
    /// the element, so a section missing from the XML leaves that collection empty. Missing
    /// enumeration attributes read as the enum's default, and missing flags read as the value
    /// passed to B. ReadServerRoles puts an Administrators role first when no role of that name, in
    /// any letter case, was read.
    /// </summary>
    internal static class DatabaseXml
    {
        /// <summary>The role every server has.</summary>
        internal const string AdministratorsRole = "Administrators";

        internal static XElement Write(Database db)
        {
            XElement e = Named("Database", db);
            if (db.LastProcessed.HasValue)
            {
                e.Add(new XAttribute("LastProcessed", db.LastProcessed.Value.ToString("o")));
            }
            foreach (DataSource source in db.DataSources)
            {
                e.Add(Named("DataSource", source, A("ConnectionString", source.ConnectionString)));
            }
            foreach (DataSourceView view in db.DataSourceViews)
            {
                e.Add(Named("DataSourceView", view, new XElement("Schema", WriteSchema(view.Schema))));
            }
            foreach (Dimension dimension in db.Dimensions)
            {
                e.Add(WriteDimension(dimension));
            }
            foreach (Cube cube in db.Cubes)
            {
                e.Add(WriteCube(cube));
            }
            foreach (Role role in db.Roles)
            {
                e.Add(WriteRole(role));
            }
            foreach (DatabasePermission permission in db.DatabasePermissions)
            {
                e.Add(Named("DatabasePermission", permission, A("RoleID", permission.RoleID), A("Read", permission.Read),
                    A("ReadDefinition", permission.ReadDefinition), A("Process", permission.Process), A("Administer", permission.Administer)));
            }
            return e;
        }

        /// <summary>Replaces everything in db by what the element holds.</summary>
        internal static void Read(XElement e, Database db)
        {
            if (e == null || e.Name != "Database")
            {
                throw new InvalidDataException("Not a database of the SSAS stand-in.");
            }
            db.ID = S(e, "ID");
            db.Name = S(e, "Name");
            string processed = S(e, "LastProcessed");
            db.LastProcessed = processed == null ? (DateTime?)null : DateTime.Parse(processed, null, System.Globalization.DateTimeStyles.RoundtripKind);
            db.DataSources.Clear();
            db.DataSourceViews.Clear();
            db.Dimensions.Clear();
            db.Cubes.Clear();
            db.Roles.Clear();
            db.DatabasePermissions.Clear();
            foreach (XElement x in e.Elements("DataSource"))
            {
                db.DataSources.AddNamed(SetNames(new DataSource { ConnectionString = S(x, "ConnectionString") }, x));
            }
            foreach (XElement x in e.Elements("DataSourceView"))
            {
                DataSourceView view = SetNames(new DataSourceView(), x);
                view.Schema = ReadSchema(x.Element("Schema"));
                db.DataSourceViews.AddNamed(view);
            }
            foreach (XElement x in e.Elements("Dimension"))
            {
                db.Dimensions.AddNamed(ReadDimension(x));
            }
            foreach (XElement x in e.Elements("Cube"))
            {
                db.Cubes.AddNamed(ReadCube(x));
            }
            foreach (XElement x in e.Elements("Role"))
            {
                db.Roles.AddNamed(ReadRole(x));
            }
            foreach (XElement x in e.Elements("DatabasePermission"))
            {
                db.DatabasePermissions.AddNamed(SetNames(new DatabasePermission
                {
                    RoleID = S(x, "RoleID"),
                    Read = En<ReadAccess>(x, "Read"),
                    ReadDefinition = En<ReadDefinitionAccess>(x, "ReadDefinition"),
                    Process = B(x, "Process", false),
                    Administer = B(x, "Administer", false)
                }, x));
            }
        }

        internal static XElement WriteServerRoles(string serverName, RoleCollection roles)
        {
            XElement e = new XElement("Server", A("Name", serverName));
            foreach (Role role in roles)
            {
                e.Add(WriteRole(role));
            }
            return e;
        }

        /// <summary>The server roles of the element (which may be null), with Administrators always there.</summary>
        internal static List<Role> ReadServerRoles(XElement e)
        {
            List<Role> roles = new List<Role>();
            bool administrators = false;
            if (e != null)
            {
                foreach (XElement x in e.Elements("Role"))
                {
                    Role role = ReadRole(x);
                    administrators |= string.Equals(role.Name, AdministratorsRole, StringComparison.OrdinalIgnoreCase);
                    roles.Add(role);
                }
            }
            if (!administrators)
            {
                roles.Insert(0, new Role { ID = AdministratorsRole, Name = AdministratorsRole });
            }
            return roles;
        }

        /// <summary>Takes every copy of the ID out of the list.</summary>
        internal static void RemoveIds(IdCollection ids, string id)
        {
            List<string> gone = new List<string>();
            foreach (string item in ids)
            {
                if (string.Equals(item, id, StringComparison.OrdinalIgnoreCase))
                {
                    gone.Add(item);
                }
            }
            foreach (string item in gone)
            {
                ids.Remove(item);
            }
        }

        private static XElement WriteDimension(Dimension dimension)
        {
            XElement e = Named("Dimension", dimension, A("Type", dimension.Type), A("UnknownMember", dimension.UnknownMember),
                A("StorageMode", dimension.StorageMode), A("AttributeAllMemberName", dimension.AttributeAllMemberName),
                A("DataSourceViewID", dimension.Source == null ? null : dimension.Source.DataSourceViewID));
            foreach (DimensionAttribute attribute in dimension.Attributes)
            {
                XElement a = Named("Attribute", attribute, A("Usage", attribute.Usage), A("OrderBy", attribute.OrderBy),
                    A("Type", attribute.Type), A("AttributeHierarchyVisible", attribute.AttributeHierarchyVisible),
                    A("MembersWithData", attribute.MembersWithData), A("NamingTemplate", attribute.NamingTemplate));
                foreach (DataItem item in attribute.KeyColumns)
                {
                    a.Add(WriteDataItem("KeyColumn", item));
                }
                if (attribute.NameColumn != null)
                {
                    a.Add(WriteDataItem("NameColumn", attribute.NameColumn));
                }
                e.Add(a);
            }
            return e;
        }

        private static Dimension ReadDimension(XElement e)
        {
            Dimension dimension = SetNames(new Dimension
            {
                Type = En<DimensionType>(e, "Type"),
                UnknownMember = En<UnknownMemberBehavior>(e, "UnknownMember"),
                StorageMode = En<DimensionStorageMode>(e, "StorageMode"),
                AttributeAllMemberName = S(e, "AttributeAllMemberName")
            }, e);
            if (S(e, "DataSourceViewID") != null)
            {
                dimension.Source = new DataSourceViewBinding(S(e, "DataSourceViewID"));
            }
            foreach (XElement x in e.Elements("Attribute"))
            {
                DimensionAttribute attribute = SetNames(new DimensionAttribute
                {
                    Usage = En<AttributeUsage>(x, "Usage"),
                    OrderBy = En<OrderBy>(x, "OrderBy"),
                    Type = En<AttributeType>(x, "Type"),
                    AttributeHierarchyVisible = B(x, "AttributeHierarchyVisible", true),
                    MembersWithData = En<MembersWithData>(x, "MembersWithData"),
                    NamingTemplate = S(x, "NamingTemplate")
                }, x);
                foreach (XElement k in x.Elements("KeyColumn"))
                {
                    attribute.KeyColumns.Add(ReadDataItem(k));
                }
                if (x.Element("NameColumn") != null)
                {
                    attribute.NameColumn = ReadDataItem(x.Element("NameColumn"));
                }
                dimension.Attributes.AddNamed(attribute);
            }
            return dimension;
        }

        private static XElement WriteDataItem(string name, DataItem item)
        {
            return new XElement(name, A("TableID", item.TableID), A("ColumnID", item.ColumnID), A("DataType", item.DataType));
        }

        private static DataItem ReadDataItem(XElement e)
        {
            return S(e, "DataType") == null
                ? new DataItem(S(e, "TableID"), S(e, "ColumnID"))
                : new DataItem(S(e, "TableID"), S(e, "ColumnID"), En<OleDbType>(e, "DataType"));
        }

        private static XElement WriteCube(Cube cube)
        {
            XElement e = Named("Cube", cube, A("Description", cube.Description));
            if (cube.ErrorConfiguration != null)
            {
                e.Add(new XElement("ErrorConfiguration", A("KeyNotFound", cube.ErrorConfiguration.KeyNotFound)));
            }
            foreach (CubeDimension dimension in cube.Dimensions)
            {
                e.Add(Named("CubeDimension", dimension, A("DimensionID", dimension.DimensionID)));
            }
            foreach (MeasureGroup group in cube.MeasureGroups)
            {
                XElement g = Named("MeasureGroup", group);
                foreach (MeasureGroupDimension dimension in group.Dimensions)
                {
                    ReferenceMeasureGroupDimension reference = dimension as ReferenceMeasureGroupDimension;
                    XElement d = reference == null
                        ? new XElement("RegularDimension", A("CubeDimensionID", dimension.CubeDimensionID))
                        : new XElement("ReferenceDimension", A("CubeDimensionID", dimension.CubeDimensionID),
                            A("IntermediateCubeDimensionID", reference.IntermediateCubeDimensionID),
                            A("IntermediateGranularityAttributeID", reference.IntermediateGranularityAttributeID));
                    foreach (MeasureGroupAttribute attribute in dimension.AttributeList)
                    {
                        d.Add(new XElement("Attribute", A("AttributeID", attribute.AttributeID), A("Type", attribute.Type)));
                    }
                    g.Add(d);
                }
                e.Add(g);
            }
            foreach (Perspective perspective in cube.Perspectives)
            {
                XElement p = Named("Perspective", perspective);
                foreach (string id in perspective.MeasureGroups)
                {
                    p.Add(new XElement("MeasureGroup", A("ID", id)));
                }
                foreach (PerspectiveDimension dimension in perspective.Dimensions)
                {
                    p.Add(new XElement("Dimension", A("CubeDimensionID", dimension.CubeDimensionID), Ids("Attribute", dimension.Attributes)));
                }
                e.Add(p);
            }
            foreach (Action action in cube.Actions)
            {
                StandardAction standard = action as StandardAction;
                DrillThroughAction drillThrough = action as DrillThroughAction;
                if (standard != null)
                {
                    e.Add(Named("StandardAction", action, A("Caption", action.Caption), A("Expression", standard.Expression)));
                }
                else if (drillThrough != null)
                {
                    XElement a = Named("DrillThroughAction", action, A("Caption", action.Caption));
                    foreach (CubeAttributeBinding column in drillThrough.Columns)
                    {
                        a.Add(new XElement("Column", A("CubeID", column.CubeID), A("CubeDimensionID", column.CubeDimensionID),
                            A("AttributeID", column.AttributeID), A("Type", column.Type)));
                    }
                    e.Add(a);
                }
            }
            foreach (CubePermission permission in cube.CubePermissions)
            {
                XElement p = Named("CubePermission", permission, A("RoleID", permission.RoleID), A("Read", permission.Read),
                    A("Write", permission.Write), A("ReadSourceData", permission.ReadSourceData),
                    A("ReadDefinition", permission.ReadDefinition), A("Process", permission.Process));
                foreach (CubeDimensionPermission dimension in permission.DimensionPermissions)
                {
                    p.Add(new XElement("DimensionPermission", A("CubeDimensionID", dimension.CubeDimensionID), A("Read", dimension.Read),
                        Ids("AttributePermission", dimension.AttributePermissions)));
                }
                e.Add(p);
            }
            return e;
        }

        private static Cube ReadCube(XElement e)
        {
            Cube cube = SetNames(new Cube { Description = S(e, "Description") }, e);
            XElement errors = e.Element("ErrorConfiguration");
            if (errors != null)
            {
                cube.ErrorConfiguration = new ErrorConfiguration { KeyNotFound = En<ErrorOption>(errors, "KeyNotFound") };
            }
            foreach (XElement x in e.Elements("CubeDimension"))
            {
                cube.Dimensions.Add(SetNames(new CubeDimension { DimensionID = S(x, "DimensionID") }, x));
            }
            foreach (XElement x in e.Elements("MeasureGroup"))
            {
                MeasureGroup group = SetNames(new MeasureGroup(), x);
                foreach (XElement d in x.Elements())
                {
                    MeasureGroupDimension dimension;
                    if (d.Name == "ReferenceDimension")
                    {
                        dimension = new ReferenceMeasureGroupDimension
                        {
                            CubeDimensionID = S(d, "CubeDimensionID"),
                            IntermediateCubeDimensionID = S(d, "IntermediateCubeDimensionID"),
                            IntermediateGranularityAttributeID = S(d, "IntermediateGranularityAttributeID")
                        };
                    }
                    else if (d.Name == "RegularDimension")
                    {
                        dimension = new RegularMeasureGroupDimension(S(d, "CubeDimensionID"));
                    }
                    else
                    {
                        continue;
                    }
                    foreach (XElement a in d.Elements("Attribute"))
                    {
                        dimension.AttributeList.Add(S(a, "AttributeID")).Type = En<MeasureGroupAttributeType>(a, "Type");
                    }
                    group.Dimensions.Add(dimension);
                }
                cube.MeasureGroups.AddNamed(group);
            }
            foreach (XElement x in e.Elements("Perspective"))
            {
                Perspective perspective = SetNames(new Perspective(), x);
                foreach (XElement m in x.Elements("MeasureGroup"))
                {
                    perspective.MeasureGroups.Add(S(m, "ID"));
                }
                foreach (XElement d in x.Elements("Dimension"))
                {
                    PerspectiveDimension dimension = new PerspectiveDimension(S(d, "CubeDimensionID"));
                    ReadIds(d, "Attribute", dimension.Attributes);
                    perspective.Dimensions.Add(dimension);
                }
                cube.Perspectives.AddNamed(perspective);
            }
            foreach (XElement x in e.Elements())
            {
                if (x.Name == "StandardAction")
                {
                    cube.Actions.Add(SetNames(new StandardAction { Caption = S(x, "Caption"), Expression = S(x, "Expression") }, x));
                }
                else if (x.Name == "DrillThroughAction")
                {
                    DrillThroughAction action = SetNames(new DrillThroughAction { Caption = S(x, "Caption") }, x);
                    foreach (XElement c in x.Elements("Column"))
                    {
                        action.Columns.Add(new CubeAttributeBinding
                        {
                            CubeID = S(c, "CubeID"),
                            CubeDimensionID = S(c, "CubeDimensionID"),
                            AttributeID = S(c, "AttributeID"),
                            Type = En<AttributeBindingType>(c, "Type")
                        });
                    }
                    cube.Actions.Add(action);
                }
            }
            foreach (XElement x in e.Elements("CubePermission"))
            {
                CubePermission permission = SetNames(new CubePermission
                {
                    RoleID = S(x, "RoleID"),
                    Read = En<ReadAccess>(x, "Read"),
                    Write = En<WriteAccess>(x, "Write"),
                    ReadSourceData = En<ReadSourceDataAccess>(x, "ReadSourceData"),
                    ReadDefinition = En<ReadDefinitionAccess>(x, "ReadDefinition"),
                    Process = B(x, "Process", false)
                }, x);
                foreach (XElement d in x.Elements("DimensionPermission"))
                {
                    CubeDimensionPermission dimension = permission.DimensionPermissions.Add(S(d, "CubeDimensionID"));
                    dimension.Read = En<ReadAccess>(d, "Read");
                    ReadIds(d, "AttributePermission", dimension.AttributePermissions);
                }
                cube.CubePermissions.AddNamed(permission);
            }
            return cube;
        }

        private static XElement WriteRole(Role role)
        {
            XElement e = Named("Role", role);
            foreach (RoleMember member in role.Members)
            {
                e.Add(new XElement("Member", A("Name", member.Name)));
            }
            return e;
        }

        private static Role ReadRole(XElement e)
        {
            Role role = SetNames(new Role(), e);
            foreach (XElement x in e.Elements("Member"))
            {
                role.Members.Add(new RoleMember(S(x, "Name")));
            }
            return role;
        }

        /// <summary>The DataSet's XML schema (tables, columns, extended properties, relations).</summary>
        private static XElement WriteSchema(DataSet schema)
        {
            if (schema == null)
            {
                return null;
            }
            using (StringWriter writer = new StringWriter())
            {
                schema.WriteXmlSchema(writer);
                return XElement.Parse(writer.ToString());
            }
        }

        private static DataSet ReadSchema(XElement e)
        {
            DataSet schema = new DataSet();
            XElement xsd = e == null ? null : e.Elements().FirstOrDefault();
            if (xsd != null)
            {
                using (System.Xml.XmlReader reader = xsd.CreateReader())
                {
                    schema.ReadXmlSchema(reader);
                }
            }
            return schema;
        }

        private static IEnumerable<XElement> Ids(string name, IdCollection ids)
        {
            List<XElement> elements = new List<XElement>();
            foreach (string id in ids)
            {
                elements.Add(new XElement(name, A("ID", id)));
            }
            return elements;
        }

        private static void ReadIds(XElement e, string name, IdCollection ids)
        {
            foreach (XElement x in e.Elements(name))
            {
                ids.Add(S(x, "ID"));
            }
        }

        private static XElement Named(string name, NamedComponent component, params object[] content)
        {
            return new XElement(name, A("ID", component.ID), A("Name", component.Name), content);
        }

        private static T SetNames<T>(T component, XElement e) where T : NamedComponent
        {
            component.ID = S(e, "ID");
            component.Name = S(e, "Name");
            return component;
        }

        /// <summary>An attribute, or null (left out) when the value is null.</summary>
        private static XAttribute A(string name, object value)
        {
            if (value == null)
            {
                return null;
            }
            return new XAttribute(name, value is bool ? ((bool)value ? "true" : "false") : value.ToString());
        }

        private static string S(XElement e, string name)
        {
            return (string)e.Attribute(name);
        }

        private static bool B(XElement e, string name, bool missing)
        {
            string value = S(e, name);
            return value == null ? missing : bool.Parse(value);
        }

        private static T En<T>(XElement e, string name) where T : struct
        {
            string value = S(e, name);
            return value == null ? default(T) : (T)Enum.Parse(typeof(T), value, true);
        }
    }
}
