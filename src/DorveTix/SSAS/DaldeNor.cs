/*
 * Maps an XML setup document onto plain objects through XmlSerializer. CubeSetup is the root and
 * holds one data source, one backup/restore file and one report server element, plus wrapped
 * arrays of cubes and roles; each cube in turn holds wrapped arrays of perspectives, measure
 * groups and dimensions. Every scalar setting is kept as attribute text and is not parsed here.
 * The serializer reads and writes only the arrays. The List properties are copies built from those
 * arrays on each get, and the Dictionary properties are lookups rebuilt from those copies on each
 * get.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorveTix.SSAS
{
    using System.Xml.Serialization;

    /// <summary>
    /// The root element takes the class name, CubeSetup, with an empty namespace, and its child
    /// elements are unqualified, so the document carries no namespace at all.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class CubeSetup
    {

        /// <summary>
        /// Serialized as a single DataSource child element; if the element is absent when reading,
        /// this property stays null.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("DataSource", typeof(SetupDataSource), Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SetupDataSource DataSource
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("BackupRestoreFile", typeof(SetupBackupRestoreFile), Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SetupBackupRestoreFile BackupRestoreFile
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("ReportServer", typeof(SetupReportServer), Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SetupReportServer ReportServer
        {
            get;
            set;
        }

        /// <summary>
        /// The XML uses a wrapper named CubeLists whose items are CubeList elements, so those
        /// names, not the property name, must match the document; null items are not written
        /// because IsNullable is false.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("CubeLists", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("CubeList", typeof(SetupCube), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public SetupCube[] Cubes
        {
            get;
            set;
        }

        /// <summary>
        /// Read from a RoleList wrapper with Role items; a document with no RoleList leaves this
        /// array null, which the RoleList property below cannot copy.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("RoleList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Role", typeof(SetupRole), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public SetupRole[] Roles
        {
            get;
            set;
        }

        /// <summary>
        /// Returns a new list copied from Cubes on every get, so adding to or removing from the
        /// returned list leaves Cubes unchanged; assign the edited list back through the setter to
        /// keep the change. Reading while Cubes is null throws ArgumentNullException, and so does
        /// setting null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public List<SetupCube> CubeList
        {
            get
            {
                return new List<SetupCube>(this.Cubes);
            }
            set
            {
                Cubes = value.ToArray();
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public List<SetupRole> RoleList
        {
            get
            {
                return new List<SetupRole>(this.Roles);
            }
            set
            {
                Roles = value.ToArray();
            }
        }

        /// <summary>
        /// Builds a fresh dictionary keyed by CubeID on every access, so hold on to the result when
        /// doing many lookups. Two cubes with the same CubeID, for example both "Sales", make
        /// ToDictionary throw ArgumentException, and a cube without a CubeID attribute gives a null
        /// key, which throws ArgumentNullException.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Dictionary<string, SetupCube> CubeIndex
        {
            get
            {
                return CubeList.ToDictionary(x => x.CubeID, x => x);
            }
        }
    }

    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class SetupBackupRestoreFile
    {
        /// <summary>
        /// Excluded from serialization, so it stays null after reading XML until the caller assigns
        /// an owner object.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public object Parent;

        /// <summary>
        /// Written as an attribute named "path" in lower case; attribute names are matched
        /// case-sensitively when reading.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute]
        public string path
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FileName
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One cube entry; its three child collections follow the same pattern as CubeSetup, with a
    /// serialized array plus a copying list and a rebuilt index.
    /// </summary>
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class SetupCube
    {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public object Parent;

        /// <summary>
        /// Read from a PerspectiveList wrapper with Perspective items.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("PerspectiveList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Perspective", typeof(SetupPerspective), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public SetupPerspective[] Perspectives
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public List<SetupPerspective> PerspectiveList
        {
            get
            {
                return new List<SetupPerspective>(this.Perspectives);
            }
            set
            {
                Perspectives = value.ToArray();
            }
        }

        /// <summary>
        /// Read from a MeasureGroupList wrapper with MeasureGroup items.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("MeasureGroupList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("MeasureGroup", typeof(SetupMeasureGroup), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public SetupMeasureGroup[] MeasureGroups
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public List<SetupMeasureGroup> MeasureGroupList
        {
            get
            {
                return new List<SetupMeasureGroup>(this.MeasureGroups);
            }
            set
            {
                MeasureGroups = value.ToArray();
            }
        }

        /// <summary>
        /// Read from a DimensionList wrapper with Dimension items.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("DimensionList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Dimension", typeof(SetupDimension), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public SetupDimension[] Dimensions
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public List<SetupDimension> DimensionList
        {
            get
            {
                return new List<SetupDimension>(this.Dimensions);
            }
            set
            {
                Dimensions = value.ToArray();
            }
        }

        /// <summary>
        /// Used as the key of CubeSetup.CubeIndex, so it has to be present and unique across all
        /// CubeList elements for that index to build.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CubeID
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PluginID
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Version
        {
            get;
            set;
        }

        /// <summary>
        /// Keyed by perspective Name; like CubeIndex, it is rebuilt on every get and throws on a
        /// duplicate or missing name.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Dictionary<string, SetupPerspective> PerspectiveIndex
        {
            get
            {
                return PerspectiveList.ToDictionary(x => x.Name, x => x);
            }
        }

        /// <summary>
        /// Keyed by measure group ID; two MeasureGroup elements both with ID "M1" make this getter
        /// throw ArgumentException.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Dictionary<string, SetupMeasureGroup> MeasureGroupIndex
        {
            get
            {
                return MeasureGroupList.ToDictionary(x => x.ID, x => x);
            }
        }

        /// <summary>
        /// Keyed by dimension ID, with the same rebuild on each access and the same failure on
        /// duplicate keys.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Dictionary<string, SetupDimension> DimensionIndex
        {
            get
            {
                return DimensionList.ToDictionary(x => x.ID, x => x);
            }
        }
    }

    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class SetupPerspective
    {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public object Parent;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Kept as the raw attribute text; nothing here converts it to a boolean.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string visible
        {
            get;
            set;
        }
    }

    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class SetupMeasureGroup
    {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public object Parent;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DSVID
        {
            get;
            set;
        }

        /// <summary>
        /// Drillthrough and Factless also hold raw attribute text, so any interpretation happens
        /// wherever they are read.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Drillthrough
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Factless
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PluginID
        {
            get;
            set;
        }
    }

    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class SetupDimension
    {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public object Parent;

        /// <summary>
        /// Stored as the attribute text exactly as it appears in the XML.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PC
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Datatype
        {
            get;
            set;
        }
    }

    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class SetupDataSource
    {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public object Parent;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ModelName
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the connection string attribute verbatim; it is neither checked nor parsed during
        /// deserialization.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ConnectionString
        {
            get;
            set;
        }
    }

    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class SetupReportServer
    {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public object Parent;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string path
        {
            get;
            set;
        }

        /// <summary>
        /// url and type are lower-case attribute names and must appear that way in the XML.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string url
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type
        {
            get;
            set;
        }
    }

    /// <summary>
    /// A role pairs one CubePermision element with wrapped lists of ADItem entries and
    /// CubeAccessItem entries.
    /// </summary>
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class SetupRole
    {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public object Parent;

        /// <summary>
        /// The element name comes verbatim from this attribute, so the XML must spell CubePermision
        /// the same way.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("CubePermision", typeof(SetupCubePermision), Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SetupCubePermision CubePermision
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlArrayAttribute("ADItemList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("ADItem", typeof(SetupADItem), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public SetupADItem[] ADItems
        {
            get;
            set;
        }

        /// <summary>
        /// Has the same copy semantics as CubeSetup.CubeList: edits to the returned list are lost
        /// unless it is assigned back, and a null ADItems throws on get.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public List<SetupADItem> ADItemList
        {
            get
            {
                return new List<SetupADItem>(this.ADItems);
            }
            set
            {
                ADItems = value.ToArray();
            }
        }

        /// <summary>
        /// The CubeAccessList wrapper with CubeAccessItem children maps to the property
        /// CubeAccesss.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("CubeAccessList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("CubeAccessItem", typeof(SetupCubeAccessItem), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public SetupCubeAccessItem[] CubeAccesss
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public List<SetupCubeAccessItem> CubeAccessList
        {
            get
            {
                return new List<SetupCubeAccessItem>(this.CubeAccesss);
            }
            set
            {
                CubeAccesss = value.ToArray();
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name
        {
            get;
            set;
        }
    }

    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class SetupCubePermision
    {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public object Parent;

        /// <summary>
        /// The permission flags are stored as attribute strings with no conversion.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FullControl
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ProcessDataBase
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ReadDefinition
        {
            get;
            set;
        }
    }

    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class SetupADItem
    {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public object Parent;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name
        {
            get;
            set;
        }
    }

    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class SetupCubeAccessItem
    {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public object Parent;

        /// <summary>
        /// Access, LocalCube, Process and ID are all raw attribute strings, and nothing here checks
        /// that ID matches a cube.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Access
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LocalCube
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Process
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID
        {
            get;
            set;
        }
    }
}
